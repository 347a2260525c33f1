/*
 * Bundles the drawing settings for spacing, gate visuals, lines, symbols, text and circles into
 * one object. Each setting is typed by its interface and preset to its default implementation, so
 * any part can be replaced independently.
 */
using Code_Visualisierer.Zeichner_Modul.Config.Implementations;
using Code_Visualisierer.Zeichner_Modul.Config.Interfaces;

namespace LogicZeichner.Config
{
    public class DrawConfig
    {
        public ISpacingConfig Spacing { get; set; } = new SpacingConfig();
        public IGateVisualConfig Visual { get; set; } = new GateVisualConfig();
        public ILineConfig Lines { get; set; } = new LineConfig();
        public ISymbolConfig Symbols { get; set; } = new SymbolConfig();
        public ITextConfig Text { get; set; } = new TextConfig();
        public ICircleConfig Circle { get; set; } = new CircleConfig();
    }
}
