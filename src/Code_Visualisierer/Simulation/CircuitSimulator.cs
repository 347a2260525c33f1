/*
 * Declares enums for simulator search outcomes and for the kinds of visual element the simulator
 * uses.
 */
namespace Code_Visualisierer.Simulation;

public enum SimulatorSearchOutcome { Satisfiable, Unsatisfiable, SearchLimit }

public enum SimulatorVisualKind
{
    Input,
    Signal,
    Gate,
    Inversion,
    InputLabel,
    OutputLabel,
    Decoration,
}
