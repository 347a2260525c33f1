using LogicParser.Models.Interfaces;
using System.Windows.Controls;

/// <summary>
/// Stellt ein AND-Gatter dar, bei negiertem Ausgang ein NAND-Gatter.
/// </summary>
public class AndGate : Gate
{
    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="AndGate"/> Klasse.
    /// </summary>
    /// <param name="numberOfInputs">Anzahl der Eingänge.</param>
    /// <param name="inputLabels">Liste der Eingangsbeschriftungen.</param>
    /// <param name="config">Zeichnen Konfigurationsdatei</param>
    /// <param name="isGateNegated">Falls das AND-Gatter ein NAND-Gatter ist</param>
    protected internal AndGate(int numberOfInputs, string[] inputLabels, LogicZeichner.Config.DrawConfig config, bool isGateNegated = false)
        : base(numberOfInputs, inputLabels, config, isGateNegated)
    {
    }

    /// <summary>
    /// Gibt das Gatter-Symbol aus der Konfiguration zurück.
    /// </summary>
    /// <returns>Das Gatter-Symbol als String.</returns>
    protected override string GetSymbolFromConfig()
    {
        // AND and NAND share this symbol; the negation shows only as the circle at the output.
        return Config.Symbols.AndGateSymbol;
    }
}
