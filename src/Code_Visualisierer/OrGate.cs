/*
 * An OR gate that differs from its Gate base only in the symbol it reads from the drawing
 * configuration; inputs, labels and negation go straight to the base constructor.
 */
using LogicParser.Nodes;
using LogicParser.Models;
using LogicParser.Models.Interfaces;
using LogicZeichner.Config;
using System.Windows;

namespace Code_Visualisierer
{
    public class OrGate : Gate
    {
        public OrGate(int numberOfInputs, string[] inputLabels, DrawConfig config, bool isGateNegated = false)
            : base(numberOfInputs, inputLabels, config, isGateNegated)
        {
        }
        
        protected override string GetSymbolFromConfig()
        {
            return Config.Symbols.OrGateSymbol;
        }
       
    }
}
