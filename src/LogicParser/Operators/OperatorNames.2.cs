/*
 * Holds the five logic operator names, AND, OR, NAND, NOR and NOT, as string constants.
 */
namespace LogicParser.Operators
{
    public static class OperatorNames
    {
        public const string AND = "AND";
        public const string OR = "OR";
        public const string NAND = "NAND";
        public const string NOR = "NOR";
        public const string NOT = "NOT";
        public const string NodePrefix="";
    }
}
