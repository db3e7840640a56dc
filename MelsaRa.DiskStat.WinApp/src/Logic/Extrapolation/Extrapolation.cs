namespace MelsaRa.DiskStat.WinApp.Logic.Extrapolation
{
    public static class Extrapolation
    {
        /// <summary>
        /// The value at x of the least-squares line through the points of data, given as pairs
        /// (x0, y0, x1, y1, ...), of which not all x are equal.
        /// </summary>
        public static double calculateLinearRegression(double[] data, double x)
        {
            int n = data.Length / 2;
            double sumX = 0, sumY = 0, sumXX = 0, sumXY = 0;
            for (int i = 0; i < n; i++)
            {
                double xi = data[2 * i], yi = data[2 * i + 1];
                sumX += xi;
                sumY += yi;
                sumXX += xi * xi;
                sumXY += xi * yi;
            }

            double slope = (n * sumXY - sumX * sumY) / (n * sumXX - sumX * sumX);
            return (sumY - slope * sumX) / n + slope * x;
        }
    }
}
