/*
 * Spreads input pins evenly over a gate by cutting its height into n+1 equal gaps: two inputs at
 * top 100 with height 60 sit at 120 and 140.
 */
namespace LogicZeichner.Visualisierung.Calculators
{
    public static class InputPositionCalculator
    {
        public static double[] CalculateInputYPositions(int numberOfInputs, double y, double gateHeight)
        {
            double[] yPositions = new double[numberOfInputs];
            double spacing = gateHeight / (numberOfInputs + 1);

            for (int i = 0; i < numberOfInputs; i++)
            {
                yPositions[i] = y + (i + 1) * spacing;
            }

            return yPositions;
        }
    }
}
