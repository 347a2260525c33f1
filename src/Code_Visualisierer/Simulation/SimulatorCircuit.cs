using LogicParser.Models;

namespace Code_Visualisierer.Simulation;

/// <summary>One diagram root together with its index and output name.</summary>
public sealed record SimulatorCircuit(int Index, string OutputName, LogicNodeBase Root);
