namespace LogicParser.Operators;

/// <summary>Canonical operator names used by parser and diagram.</summary>
public static class OperatorNames
{
    /// <summary>
    /// These are compile-time constants, so changing one requires recompiling every assembly that
    /// uses it.
    /// </summary>
    public const string AND = "AND";
    public const string OR = "OR";
    public const string NAND = "NAND";
    public const string NOR = "NOR";
    public const string NOT = "NOT";

    public const string NodePrefix = "";
}
