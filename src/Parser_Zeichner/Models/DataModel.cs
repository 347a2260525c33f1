/*
 * One output's settings: name, logic link, operating mode and priority, all required at creation,
 * plus a set of safety-function ids compared by exact ordinal text.
 */
using System;
using System.Collections.Generic;

namespace Parser_Zeichner.Models
{
    public class DataModel
    {
        public required string OutputName { get; set; }
        public required string LogicLink { get; set; }
        public HashSet<string> SafetyFunctionIds { get; } = new HashSet<string>(StringComparer.Ordinal);
        public required string OperatingMode { get; set; }
        public required string Priority { get; set; }
    }
}
