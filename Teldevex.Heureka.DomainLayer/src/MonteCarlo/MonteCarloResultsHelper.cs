/*
 * Turns a set of Monte Carlo result tables, one per run and all shaped like the first, into
 * per-column summary tables. Each table's leading skipColumns columns are treated as row keys and
 * copied from the first table. Every later column becomes its own output table: either the run
 * values side by side, or mean, minimum, maximum, standard deviation and a 95% Student-t
 * confidence half-width across runs. Missing cells and values that cannot be converted to double
 * count as 0 in both outputs.
 */
using System;
using System.Data;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.Statistics;

namespace Teldevex.Heureka.DomainLayer.MonteCarlo
{
    public static class MonteCarloResultsHelper
    {
        /// <summary>
        /// Row j of every input table is taken to describe the same item as row j of the first
        /// table. Every table needs at least as many rows as the first and a cell at each column
        /// index; skipColumns must not exceed the first table's column count.
        /// </summary>
        public static DataTable[] GenerateConfidenceIntervalTables(DataTable[] resultsDataTables, int skipColumns = 0)
        {
            if (resultsDataTables.Length == 0)
            {
                return new DataTable[0];
            }

            DataTable sampleTable = resultsDataTables[0];

            int monteCarloColumns = sampleTable.Columns.Count - skipColumns;
            // Example: 2 key columns and 3 value columns give 3 output tables, each with the 2 key
            // columns plus 5 statistic columns.
            DataTable[] finalDataTables = new DataTable[monteCarloColumns];

            for (int i = 0; i < monteCarloColumns; i++)
            {
                DataTable dataTable = finalDataTables[i] = new DataTable();

                for (int j = 0; j < skipColumns; j++)
                {
                    dataTable.Columns.Add(sampleTable.Columns[j].ColumnName, sampleTable.Columns[j].DataType);
                }

                int column = i + skipColumns;

                dataTable.Columns.Add("Mean " + sampleTable.Columns[column].ColumnName, typeof(double));
                dataTable.Columns.Add("Lowest value", typeof(double));
                dataTable.Columns.Add("Highest value", typeof(double));
                dataTable.Columns.Add("Standard Deviation", typeof(double));
                dataTable.Columns.Add("Confidence Interval (+/-)", typeof(double));

                for (int j = 0; j < sampleTable.Rows.Count; j++)
                {
                    DataRow newRow = dataTable.NewRow();

                    // One sample per run for this row and column.
                    double[] samples = new double[resultsDataTables.Length];

                    double lowestValue = 0, highestValue = 0;
                    for (int k = 0; k < resultsDataTables.Length; k++)
                    {
                        // Null cells are counted as 0, not skipped, so they lower the mean and can
                        // pull the lowest value down to 0.
                        if (resultsDataTables[k].Rows[j][column] == DBNull.Value)
                        {
                            samples[k] = 0d;
                        }
                        else
                        {
                            double cell;
                            if (resultsDataTables[k].Rows[j][column] is double)
                            {
                                cell = (double)resultsDataTables[k].Rows[j][column];
                                samples[k] = cell;
                            }
                            else
                            {
                                try
                                {
                                    cell = Convert.ToDouble(resultsDataTables[k].Rows[j][column]);
                                }
                                catch (InvalidCastException)
                                {
                                    // Only conversion failures signalled by InvalidCastException
                                    // fall back to 0.
                                    cell = 0d;
                                }
                                samples[k] = cell;
                            }
                        }

                        // The first run seeds both extremes, so the initial zeros never win the
                        // Min or Max.
                        if (k == 0)
                        {
                            lowestValue = highestValue = samples[k];
                        }
                        else
                        {
                            lowestValue = Math.Min(lowestValue, samples[k]);
                            highestValue = Math.Max(highestValue, samples[k]);
                        }
                    }

                    for (int k = 0; k < skipColumns; k++)
                    {
                        newRow[k] = sampleTable.Rows[j][k];
                    }

                    // Item1 is the mean, Item2 the standard deviation of the run samples.
                    var meanStd = samples.MeanStandardDeviation();
                    // The interval uses the run count as sample size; with a single run it comes
                    // out as 0 (see getConfidenceInterval).
                    double confidenceInterval = getConfidenceInterval(resultsDataTables.Length, meanStd.Item2, 0.95);

                    newRow[skipColumns] = meanStd.Item1;
                    newRow[skipColumns + 1] = lowestValue;
                    newRow[skipColumns + 2] = highestValue;
                    newRow[skipColumns + 3] = meanStd.Item2;
                    newRow[skipColumns + 4] = confidenceInterval;

                    dataTable.Rows.Add(newRow);
                }
            }

            return finalDataTables;
        }

        /// <summary>
        /// Pivots the runs instead of summarising them: each value column gets a table holding the
        /// key columns followed by one column per run, named "Monte Carlo #0", "Monte Carlo #1" and
        /// so on, in input order.
        /// </summary>
        public static DataTable[] GenerateDataTables(DataTable[] resultsDataTables, int skipColumns = 0)
        {
            if (resultsDataTables.Length == 0)
            {
                return new DataTable[0];
            }

            DataTable sampleTable = resultsDataTables[0];

            int monteCarloColumns = sampleTable.Columns.Count - skipColumns;
            DataTable[] finalDataTables = new DataTable[monteCarloColumns];

            for (int i = 0; i < monteCarloColumns; i++)
            {
                DataTable dataTable = finalDataTables[i] = new DataTable();

                for (int j = 0; j < skipColumns; j++)
                {
                    dataTable.Columns.Add(sampleTable.Columns[j].ColumnName, sampleTable.Columns[j].DataType);
                }

                int column = i + skipColumns;

                for (int k = 0; k < resultsDataTables.Length; k++)
                {
                    // The run column takes the source column's DataType, while the cells written
                    // below are doubles or 0d.
                    dataTable.Columns.Add("Monte Carlo #" + k, sampleTable.Columns[column].DataType);
                }

                for (int j = 0; j < sampleTable.Rows.Count; j++)
                {
                    DataRow newRow = dataTable.NewRow();

                    for (int k = 0; k < skipColumns; k++)
                    {
                        newRow[k] = sampleTable.Rows[j][k];
                    }

                    for (int k = 0; k < resultsDataTables.Length; k++)
                    {
                        if (resultsDataTables[k].Rows[j][column] == DBNull.Value)
                        {
                            newRow[skipColumns + k] = 0d;
                        }
                        else
                        {
                            try
                            {
                                newRow[skipColumns + k] = (resultsDataTables[k].Rows[j][column] is double) ? 
                                    (double)resultsDataTables[k].Rows[j][column] :
                                    Convert.ToDouble(resultsDataTables[k].Rows[j][column]);
                            }
                            catch (InvalidCastException)
                            {
                                newRow[skipColumns + k] = 0d;
                            }
                        }
                    }

                    dataTable.Rows.Add(newRow);
                }
            }

            return finalDataTables;
        }

        /// <summary>
        /// Returns the half-width of a two-sided interval: |t quantile at (1 - p) / 2 with samples
        /// - 1 degrees of freedom| * std / sqrt(samples). Example: 10 samples, std 2, p 0.95 gives
        /// |InvCDF(0.025)| about 2.262, so 2.262 * 2 / 3.162, about 1.431.
        /// </summary>
        private static double getConfidenceInterval(int samples, double std, double p)
        {
            // With fewer than two samples the degrees of freedom are 0 or below, the parameter set
            // is invalid and 0 is returned instead of a quantile.
            if (!StudentT.IsValidParameterSet(0, 1, (samples - 1)))
            {
                return 0;
            }

            // Equivalent to: T.Dist.2T(alpha,samples-1)*std/sqrt(samples);
            return Math.Abs(StudentT.InvCDF(0, 1, (samples - 1), (1 - p) * 0.5)) * std / Math.Sqrt(samples);
        }
    }
}
