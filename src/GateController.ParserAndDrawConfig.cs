/*
 * Holds one parser and one draw configuration per GateController, shared by all its drawing calls.
 */
using System.Windows.Controls;
using Code_Visualisierer.Helpers;
using Code_Visualisierer.Simulation;
using LogicParser.Models;
using LogicParser.Models.Interfaces;

public partial class GateController
{
    private readonly LogicParser.ParserTeil.Parser _parser = new();
    private readonly LogicZeichner.Config.DrawConfig _drawConfig = new();
}
