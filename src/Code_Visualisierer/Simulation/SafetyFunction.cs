using System.Text.Json;
using System.Text.Json.Serialization;

namespace Code_Visualisierer.Simulation
{
    /// <summary>Einzelne sicherheitsgerichtete Funktion für die manuelle Simulation</summary>
    /// <param name="Ambiguous">true, wenn die Nummer im Katalog mehrfach vorkommt.</param>
    internal sealed record SafetyFunction(
        string Id,
        string Code,
        string Name,
        string Description,
        bool Ambiguous = false);

}
