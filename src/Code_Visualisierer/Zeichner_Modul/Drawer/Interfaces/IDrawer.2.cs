namespace Code_Visualisierer.Zeichner_Modul.Drawer.Interfaces
{
    /// <summary>
    /// Interface für Zeichnen-Methoden.
    /// </summary>
    public interface IDrawer
    {
        /// <summary>
        /// Zeichnet die Inhalte.
        /// </summary>
        void Draw();
    }
}
