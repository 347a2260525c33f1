/*
 * Single-method contract for a component that renders through Draw.
 */
namespace Code_Visualisierer.Zeichner_Modul.Drawer.Interfaces
{
    public interface IDrawer
    {
        void Draw();
    }
}
