/*
 * A NOT gate that takes its symbol from the drawing configuration and always passes false as the
 * negation flag to the Gate base.
 */
using LogicParser.Nodes;
using LogicParser.Models; 
using LogicParser.Models.Interfaces;
using LogicZeichner.Config;
using System.Windows;

public class NotGate : Gate
{
    public NotGate(int numberOfInputs, string[] inputLabels, DrawConfig config)
        : base(numberOfInputs, inputLabels, config, false)
    {
    }
    
    protected override string GetSymbolFromConfig()
    {
        return Config.Symbols.NotGateSymbol;
    }
}
