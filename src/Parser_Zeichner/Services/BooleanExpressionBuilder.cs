using System.Text;
using Parser_Zeichner.Helpers;
using Parser_Zeichner.Logging;
using Parser_Zeichner.Models;

namespace Parser_Zeichner.Services
{
    /// <summary>
    /// Builds Boolean expressions based on extracted data.
    /// </summary>
    public class BooleanExpressionBuilder
    {
        /// <summary>
        /// Builds Boolean expressions from the extracted data.
        /// </summary>
        /// <param name="extractedData">The list of extracted data models.</param>
        /// <param name="includeOperatingModeName">Whether to include the operating mode name in the expression.</param>
        /// <param name="expressionBuilder">The StringBuilder to which the expressions will be appended.</param>
        /// <param name="useOperatingModePriority">Whether to use operating mode priority.</param>
        /// <param name="usePriorityNumber">Whether to use priority numbers.</param>
        public void BuildBooleanExpressions(List<DataModel> extractedData, bool includeOperatingModeName, StringBuilder expressionBuilder, bool useOperatingModePriority, bool usePriorityNumber, BooleanExpressionFormatter? format = null)
        {
            // Exactly one of the two priority flags must be true.
            ValidateInput(extractedData, expressionBuilder, useOperatingModePriority, usePriorityNumber);

            // Every priority is checked before anything is appended, so a bad value leaves the
            // builder untouched. Only values above 2 are rejected; 0 and negatives pass.
            if (usePriorityNumber)
            {
                foreach (var dataModel in extractedData)
                {
                    ValidatePriority(GetPriorityFromDataModel(dataModel)); // Validate priority
                }
            }

            // Grouping uses the default case-sensitive string comparison.
            var outputGroups = extractedData.GroupBy(d => d.OutputName);

            foreach (var outputGroup in outputGroups)
            {
                var expression = ProcessOutputGroup(outputGroup, includeOperatingModeName, useOperatingModePriority, format);
                // Each output is written as "Name := expr" between blank lines.
                expressionBuilder.AppendLine($"\n{outputGroup.Key} := {expression}\n");
            }
        }

        /// <summary>
        /// Validates the input parameters for building Boolean expressions.
        /// </summary>
        /// <param name="extractedData">The list of extracted data models.</param>
        /// <param name="expressionBuilder">The StringBuilder for constructing expressions.</param>
        /// <param name="useOperatingModePriority">Whether to use operating mode priority.</param>
        /// <param name="usePriorityNumber">Whether to use priority numbers.</param>
        private void ValidateInput(List<DataModel> extractedData, StringBuilder expressionBuilder, bool useOperatingModePriority, bool usePriorityNumber)
        {
            if (extractedData == null || expressionBuilder == null)
            {
                Logger.Instance.Log("Extracted data or expression builder cannot be null.");
                throw new ArgumentNullException(extractedData == null ? nameof(extractedData) : nameof(expressionBuilder));
            }

            if (useOperatingModePriority == usePriorityNumber)
            {
                Logger.Instance.Log("Invalid priority settings. You must choose one: useOperatingModePriority or usePriorityNumber.");
                throw new InvalidOperationException("Either 'useOperatingModePriority' or 'usePriorityNumber' must be set to true, but not both.");
            }
        }

        /// <summary>
        /// Processes a group of data models and generates a Boolean expression.
        /// </summary>
        /// <param name="outputGroup">The group of data models to process.</param>
        /// <param name="includeOperatingModeName">Whether to include the operating mode name in the expression.</param>
        /// <param name="useOperatingModePriority">Whether to use operating mode priority.</param>
        /// <returns>The generated Boolean expression.</returns>
        private string ProcessOutputGroup(IGrouping<string, DataModel> outputGroup, bool includeOperatingModeName, bool useOperatingModePriority, BooleanExpressionFormatter? format)
        {
            var operatingModeGroups = outputGroup.Select(d => d.OperatingMode).Distinct().ToList();

            // With a single mode the priority setting plays no part, and all inputs are joined by
            // AND.
            if (operatingModeGroups.Count == 1)
            {
                return CreateExpressionForSingleOperatingMode(outputGroup, includeOperatingModeName, 1, format);
            }

            return ProcessGroupWithPriorities(outputGroup, includeOperatingModeName, useOperatingModePriority, format);
        }

        /// <summary>
        /// Processes a group of data models with multiple priorities and generates a combined Boolean expression.
        /// </summary>
        /// <param name="outputGroup">The group of data models to process.</param>
        /// <param name="includeOperatingModeName">Whether to include the operating mode name in the expression.</param>
        /// <param name="useOperatingModePriority">Whether to use operating mode priority.</param>
        /// <returns>The combined Boolean expression.</returns>
        private string ProcessGroupWithPriorities(IGrouping<string, DataModel> outputGroup, bool includeOperatingModeName, bool useOperatingModePriority, BooleanExpressionFormatter? format)
        {
            // The query is deferred, so the grouping runs again at each enumeration below. Under
            // operating-mode priority the keys are only 1 or 2.
            var groupedByPriority = outputGroup
                .GroupBy(d => useOperatingModePriority ? GetPriorityForOperatingMode(d.OperatingMode) : GetPriorityFromDataModel(d))
                .OrderBy(g => g.Key);

            foreach (var priorityGroup in groupedByPriority)
            {
                ValidatePriority(priorityGroup.Key); // Validate priority during grouping
            }

            var priorityExpressions = groupedByPriority
                .Select(g => CombineExpressions(g, includeOperatingModeName, g.Key, format))
                .ToList();

            // Priority levels ascend and are joined by AND. Example: "(X) AND (((A) AND (B1)) OR
            // ((C) AND (B2)))".
            return string.Join(" AND ", priorityExpressions.Where(e => !string.IsNullOrEmpty(e)));
        }

        /// <summary>
        /// Combines Boolean expressions for a specific priority level.
        /// </summary>
        /// <param name="priorityGroup">The group of data models grouped by priority.</param>
        /// <param name="includeOperatingModeName">Whether to include the operating mode name in the expression.</param>
        /// <param name="priority">The priority level.</param>
        /// <returns>The combined Boolean expression for the priority level.</returns>
        private string CombineExpressions(IGrouping<int, DataModel> priorityGroup, bool includeOperatingModeName, int priority, BooleanExpressionFormatter? format)
        {
            ValidatePriority(priority); // Ensure priority is valid

            var operatingModeExpressions = priorityGroup
                .GroupBy(d => d.OperatingMode)
                .Select(g => CreateExpressionForOperatingMode(g, includeOperatingModeName, priority, format))
                .ToList();

            // Modes are joined by AND at priority 1, and by OR at any other priority, 0 and
            // negatives included.
            var combinedExpression = operatingModeExpressions.Count > 1
                ? string.Join(priority == 1 ? " AND " : " OR ", operatingModeExpressions)
                : operatingModeExpressions.FirstOrDefault();

            // Together with the per-mode wrapping below, priority 2 gets double parentheses:
            // "(((A) AND (B1)) OR ((C) AND (B2)))". Any other OR-joined level is wrapped too, so
            // the AND between levels cannot split it.
            if (priority != 1 && !string.IsNullOrEmpty(combinedExpression))
            {
                combinedExpression = "(" + combinedExpression + ")";
            }

            return combinedExpression;
        }

        /// <summary>
        /// Creates a Boolean expression for a single operating mode.
        /// </summary>
        /// <param name="dataGroup">The group of data models for a single operating mode.</param>
        /// <param name="includeOperatingModeName">Whether to include the operating mode name in the expression.</param>
        /// <param name="priority">The priority level.</param>
        /// <returns>The Boolean expression for the operating mode.</returns>
        private string CreateExpressionForSingleOperatingMode(IEnumerable<DataModel> dataGroup, bool includeOperatingModeName, int priority, BooleanExpressionFormatter? format)
        {
            var expressions = dataGroup.Select(d => $"({format?.Logic(d) ?? d.LogicLink})").ToList();
            var operatingMode = dataGroup.First().OperatingMode;
            // The mode label is added unless the mode, with spaces removed, starts with the
            // priority-1 prefix, or when the caller asks for names. "B 0 Auto" counts as priority
            // 1.
            if (!operatingMode.Replace(" ", "").StartsWith(MatrixCharacteristics.Priority1_OperatingModeName, StringComparison.OrdinalIgnoreCase) || includeOperatingModeName)
            {
                expressions.Add($"({format?.Mode(dataGroup) ?? operatingMode})");
            }
            return string.Join(" AND ", expressions);
        }

        /// <summary>
        /// Creates a Boolean expression for a specific operating mode.
        /// </summary>
        /// <param name="operatingModeGroup">The group of data models for a specific operating mode.</param>
        /// <param name="includeOperatingModeName">Whether to include the operating mode name in the expression.</param>
        /// <param name="priority">The priority level.</param>
        /// <returns>The Boolean expression for the operating mode.</returns>
        private string CreateExpressionForOperatingMode(IGrouping<string, DataModel> operatingModeGroup, bool includeOperatingModeName, int priority, BooleanExpressionFormatter? format)
        {
            var operatingModeExpressions = operatingModeGroup.Select(d => $"({format?.Logic(d) ?? d.LogicLink})").ToList();
            // The label depends only on the priority number here, not on the mode name, so a
            // non-B0 mode at priority 1 also goes unlabelled.
            if (priority != 1 || includeOperatingModeName)
            {
                operatingModeExpressions.Add($"({format?.Mode(operatingModeGroup) ?? operatingModeGroup.Key})");
            }

            var operatingModeExpression = string.Join(" AND ", operatingModeExpressions);
            if (priority == 2)
            {
                operatingModeExpression = "(" + operatingModeExpression + ")";
            }

            return operatingModeExpression;
        }

        /// <summary>
        /// Validates that the given priority is within the allowed range.
        /// </summary>
        /// <param name="priority">The priority to validate.</param>
        /// <exception cref="InvalidOperationException">Thrown if the priority is greater than 2.</exception>
        private void ValidatePriority(int priority)
        {
            // Only the upper bound is checked.
            if (priority > 2)
            {
                Logger.Instance.Log($"Priority {priority} is not supported. Please use OperatingModePriority or change priority to 1 or 2.");
                throw new InvalidOperationException($"Priority {priority} is not supported. Please use OperatingModePriority or change priority to 1 or 2.");
            }
        }

        /// <summary>
        /// Gets the priority for a given operating mode.
        /// </summary>
        /// <param name="operatingMode">The operating mode to evaluate.</param>
        /// <returns>The priority level for the operating mode.</returns>
        private int GetPriorityForOperatingMode(string operatingMode)
        {
            // Any mode starting with the prefix, such as "B01", is priority 1; every other mode,
            // including an empty one, is 2.
            return operatingMode.Replace(" ", "").StartsWith(MatrixCharacteristics.Priority1_OperatingModeName, StringComparison.OrdinalIgnoreCase) ? 1 : 2;
        }

        /// <summary>
        /// Parses the priority from the data model.
        /// </summary>
        /// <param name="dataModel">The data model containing the priority.</param>
        /// <returns>The parsed priority as an integer.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the priority is invalid.</exception>
        private int GetPriorityFromDataModel(DataModel dataModel)
        {
            // This is only reached under priority numbers, where an empty or non-numeric priority
            // cell aborts the build. Parsing follows the current culture.
            if (!int.TryParse(dataModel.Priority, out var priority))
            {
                throw new InvalidOperationException($"Invalid priority '{dataModel.Priority}' in data model.");
            }
            return priority;
        }
    }
}
