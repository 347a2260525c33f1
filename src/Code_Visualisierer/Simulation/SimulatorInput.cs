namespace Code_Visualisierer.Simulation;

/// <summary>A stable public identity for one machine input and control-program usage scope.</summary>
public readonly record struct SimulatorInput(int Scope, string Name);
