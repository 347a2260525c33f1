/*
 * Turns extracted sheet rows into one boolean expression per output name, appended to a
 * caller-supplied StringBuilder as "Output => expression" blocks. When all rows of an output share
 * one operating mode, they are ANDed together with that mode. Otherwise the rows are grouped by
 * priority, which is either derived from the mode name (B0 modes are 1, all others 2) or parsed
 * from each row's Priority text. The priority groups are then ANDed in ascending order. Priorities
 * above 2 and unparseable priority text throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Parser_Zeichner.Logging;
using Parser_Zeichner.Models;

namespace Parser_Zeichner.Services
{
    public class BooleanExpressionBuilder
    {
        /// <summary>
        /// Exactly one priority source must be chosen; usePriorityNumber is only checked here,
        /// because the grouping elsewhere parses row priorities whenever useOperatingModePriority
        /// is false.
        /// </summary>
        public void BuildBooleanExpressions(List<DataModel> extractedData, bool includeOperatingModeName, StringBuilder expressionBuilder, bool useOperatingModePriority, bool usePriorityNumber)
        {
            ValidateInput(extractedData, expressionBuilder, useOperatingModePriority, usePriorityNumber);

            foreach (var outputGroup in extractedData.GroupBy(d => d.OutputName))
            {
                string result = ProcessOutputGroup(outputGroup, includeOperatingModeName, useOperatingModePriority);
                // The leading and trailing \n together with AppendLine's newline put a blank line
                // before and after each entry.
                expressionBuilder.AppendLine($"\n{outputGroup.Key} => {result}\n");
            }
        }

        private void ValidateInput(List<DataModel> extractedData, StringBuilder expressionBuilder, bool useOperatingModePriority, bool usePriorityNumber)
        {
            if (extractedData == null || expressionBuilder == null)
            {
                Logger.Instance.Log("Extracted data or expression builder cannot be null.");
                throw new ArgumentNullException(extractedData == null ? nameof(extractedData) : nameof(expressionBuilder));
            }

            // Equality rejects both flags true as well as both false.
            if (useOperatingModePriority == usePriorityNumber)
            {
                Logger.Instance.Log("Invalid priority settings. You must choose one: useOperatingModePriority or usePriorityNumber.");
                throw new InvalidOperationException("Either 'useOperatingModePriority' or 'usePriorityNumber' must be set to true, but not both.");
            }
        }

        private string ProcessOutputGroup(IGrouping<string, DataModel> outputGroup, bool includeOperatingModeName, bool useOperatingModePriority)
        {
            // For an output confined to one operating mode, priority grouping is skipped, so its
            // Priority values are never parsed or validated.
            var distinctOperatingModes = outputGroup.Select(d => d.OperatingMode).Distinct().ToList();

            if (distinctOperatingModes.Count == 1)
            {
                return CreateExpressionForSingleOperatingMode(outputGroup, includeOperatingModeName, 1);
            }
            else
            {
                return ProcessGroupWithPriorities(outputGroup, includeOperatingModeName, useOperatingModePriority);
            }
        }

        private string ProcessGroupWithPriorities(IGrouping<string, DataModel> outputGroup, bool includeOperatingModeName, bool useOperatingModePriority)
        {
            // Example with mode priority: "B0 1" becomes "B01" once spaces are removed and gets 1,
            // while "B1" gets 2. Groups are sorted so priority 1 comes first.
            var priorityGroups = outputGroup.GroupBy(d => useOperatingModePriority ? GetPriorityForOperatingMode(d.OperatingMode) : GetPriorityFromDataModel(d))
                                            .OrderBy(g => g.Key);

            foreach (var priorityGroup in priorityGroups)
            {
                ValidatePriority(priorityGroup.Key);
            }

            var priorityExpressions = priorityGroups.Select(g => CombineExpressions(g, includeOperatingModeName, g.Key)).ToList();
            // Empty group results are dropped before joining, so no dangling AND appears.
            return string.Join(" AND ", priorityExpressions.Where(e => !string.IsNullOrEmpty(e)));
        }

        /// <summary>
        /// Example: a priority 2 group with modes M1 (link a) and M2 (link b) yields "((a) AND
        /// (M1))" and "((b) AND (M2))", joined as "(((a) AND (M1)) OR ((b) AND (M2)))". Preceded by
        /// a priority 1 B0 group with link c, the final result is "(c) AND (((a) AND (M1)) OR ((b)
        /// AND (M2)))".
        /// </summary>
        private string CombineExpressions(IGrouping<int, DataModel> priorityGroup, bool includeOperatingModeName, int priority)
        {
            ValidatePriority(priority);

            var operatingModeExpressions = priorityGroup.GroupBy(d => d.OperatingMode)
                                                        .Select(g => CreateExpressionForOperatingMode(g, includeOperatingModeName, priority))
                                                        .ToList();

            // Modes at priority 1 must all hold together; at any other priority, including 0 or
            // negative, any one mode suffices.
            string combinedExpression = (operatingModeExpressions.Count > 1)
                ? string.Join(priority == 1 ? " AND " : " OR ", operatingModeExpressions)
                : operatingModeExpressions.FirstOrDefault();

            // The outer parentheses keep the OR alternatives together when this result is later
            // joined with " AND ", at priority 2 and at any other OR-joined level.
            if (priority != 1 && !string.IsNullOrEmpty(combinedExpression))
            {
                combinedExpression = $"({combinedExpression})";
            }

            return combinedExpression;
        }

        /// <summary>
        /// A mode starting with B0 (ignoring spaces and case, so "b0 2" matches) is left out unless
        /// includeOperatingModeName is set. Every other mode is always ANDed in, e.g. links x and y
        /// in mode "B3" give "(x) AND (y) AND (B3)".
        /// </summary>
        private string CreateExpressionForSingleOperatingMode(IEnumerable<DataModel> dataGroup, bool includeOperatingModeName, int priority)
        {
            var conditions = dataGroup.Select(d => $"({d.LogicLink})").ToList();
            // Groups produced by GroupBy are never empty, so First cannot fail here.
            string operatingMode = dataGroup.First().OperatingMode;

            if (!operatingMode.Replace(" ", "").StartsWith("B0", StringComparison.OrdinalIgnoreCase) || includeOperatingModeName)
            {
                conditions.Add($"({operatingMode})");
            }

            return string.Join(" AND ", conditions);
        }

        /// <summary>
        /// At priority 1 the mode name is omitted whatever its prefix, unless
        /// includeOperatingModeName is set.
        /// </summary>
        private string CreateExpressionForOperatingMode(IGrouping<string, DataModel> operatingModeGroup, bool includeOperatingModeName, int priority)
        {
            var conditions = operatingModeGroup.Select(d => $"({d.LogicLink})").ToList();

            if (priority != 1 || includeOperatingModeName)
            {
                conditions.Add($"({operatingModeGroup.Key})");
            }

            string expression = string.Join(" AND ", conditions);

            // If priority is 2, wrap the expression in parentheses
            if (priority == 2)
            {
                expression = $"({expression})";
            }

            return expression;
        }

        /// <summary>
        /// Only values above 2 are rejected; 0 and negative priorities pass and are treated as OR
        /// levels.
        /// </summary>
        private void ValidatePriority(int priority)
        {
            if (priority > 2)
            {
                Logger.Instance.Log($"Priority {priority} is not supported. Please use OperatingModePriority or change priority to 1 or 2.");
                throw new InvalidOperationException($"Priority {priority} is not supported. Please use OperatingModePriority or change priority to 1 or 2.");
            }
        }

        private int GetPriorityForOperatingMode(string operatingMode)
        {
            return operatingMode.Replace(" ", "").StartsWith("B0", StringComparison.OrdinalIgnoreCase) ? 1 : 2;
        }

        /// <summary>
        /// int.TryParse accepts surrounding whitespace, so " 2 " gives 2, while "" or "A" throws.
        /// </summary>
        private int GetPriorityFromDataModel(DataModel dataModel)
        {
            if (int.TryParse(dataModel.Priority, out int priority))
            {
                return priority;
            }

            throw new InvalidOperationException("Invalid priority '" + dataModel.Priority + "' in data model.");
        }
    }
}
