/*
 * Reads a delimited text file of stand and alternative proportions and stores it as a new
 * optimization of a simulation. The optimization gets the next free number and a model holding a
 * single optimal solver result. The delimiter is guessed from the header line. The second header
 * then chooses one of two layouts: one row per stand and alternative, or one column per
 * alternative. Rows are added to the optimization while parsing, but SaveOptimization runs only
 * after the whole file is read. Any parse or validation error therefore leaves nothing saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement
{
    /// <summary>
    /// Imports solutions as optimizations of a simulation
    /// </summary>
    public static class OptimizationImporter
    {
        /// <summary>
        /// Buffers one parsed alternative and its share so a stand's proportions can be summed
        /// before any row is added.
        /// </summary>
        struct AltProp
        {
            public int Alternative;
            public double Proportion;

            public AltProp(int alt, double prop)
            {
                Alternative = alt;
                Proportion = prop;
            }
        }


        /// <summary>
        /// Import optimization form csv-file
        /// </summary>
        public static void Import(Simulation simulation, string optimizationName, string optimizationFilePath)
        {
            var model = new Model(false);
            var solverResult = new SolverResult(null, true, Solver.SolverStatus.Optimal)
            {
                Status = "OPTIMAL"
            };
            model.SolverResults.Add(solverResult);

            var oldOptimizations = simulation.GetOptimizations();
            // Existing numbers 1, 2 and 5 give 6. A simulation without optimizations gives 1.
            var newOptimizationNo = (oldOptimizations.Any() ? oldOptimizations.Max(x => x.OptimizationNo) : 0) + 1;
            Optimization optimization = new Optimization(simulation, newOptimizationNo, optimizationName, null, null, DateTime.Now, model);

            
            using (StreamReader reader = File.OpenText(optimizationFilePath))
            {
                var firstLine = reader.ReadLine();
                char delim = CommonCharHelper.GetCommonCharInString(firstLine);

                // A null first line means the file is empty.
                if (firstLine == null)
                {
                    throw new ArgumentException("Unable to read file header, reached end of file.");
                }
                var headers = firstLine.Split(delim);

                // Check if it is one alternative per row or each alternative in separate colums, the second header is "alternative" if it is alternative per row
                if(headers[1].Trim().Equals("alternative", StringComparison.InvariantCultureIgnoreCase))
                {
                    importOneAlternativePerRow(reader, headers, delim, optimization);
                }
                else
                {
                    importOneColumnPerAlternative(reader, headers, delim, optimization);
                }
            }

            simulation.SaveOptimization(optimization);
        }

        private static void importOneAlternativePerRow(StreamReader stream, string[] header, char delim, Optimization optimization)
        {
            // Groups the rows by stand ID, so one stand may be spread over any lines of the file.
            var stands = new Dictionary<Guid, ICollection<AltProp>>();
            string line;
            while ((line = stream.ReadLine()) != null)
            {
                // With a non-comma delimiter, decimal commas are turned into dots so the
                // invariant-culture parse reads "0,5" as 0.5.
                if (delim != ',')
                {
                    line = line.Replace(",", ".");
                }

                var cols = line.Split(delim);
                Guid standId = Guid.Parse(cols[0]);
                Int32 alternative = Int32.Parse(cols[1]);
                // A missing third column means the stand is given wholly to that alternative.
                var proportion = cols.Length > 2 ? Double.Parse(cols[2], CultureInfo.InvariantCulture) : 1.0;
                ICollection<AltProp> props;
                if (!stands.TryGetValue(standId, out props))
                {
                    props = stands[standId] = new List<AltProp>();
                }
                props.Add(new AltProp(alternative, proportion));
            }

            foreach (var stand in stands)
            {
                // Proportions of 0.6 and 0.4 pass. Proportions of 0.6 and 0.3 differ from 1 by 0.1
                // and throw. Repeated alternatives for a stand are kept as separate rows and
                // counted in the sum.
                if (Math.Abs(1 - stand.Value.Sum(v => v.Proportion)) > 0.001)
                {
                    throw new Exception(string.Format(Resources.OptimizationImporter_Invalid_proportion, stand.Key));
                }

                foreach (var v in stand.Value)
                {
                    var result = new OptimizationRow(optimization, stand.Key, v.Alternative, v.Proportion);
                    optimization.AddOptimizationResult(result);
                }
            }
        }


        /// <summary>
        /// Unlike the per-row layout, this layout does not check that a stand's proportions add up
        /// to 1.
        /// </summary>
        private static void importOneColumnPerAlternative(StreamReader stream, string[] header, char delim, Optimization optimization)
        {
            string line;

            // Maps each data column to its alternative number. For the header "stand;3;7", alts is
            // {3, 7}, and column 2 belongs to alternative 7. A header cell that is not an integer
            // throws FormatException.
            int[] alts = new int[header.Length-1];
            for (int altIx = 1; altIx < header.Length; altIx++)
            {
                alts[altIx - 1] = Int32.Parse(header[altIx]); 
            }

            while ((line = stream.ReadLine()) != null)
            {
                if (delim != ',')
                {
                    line = line.Replace(",", ".");
                }

                var cols = line.Split(delim);
                Guid standId = Guid.Parse(cols[0]);

                for (int colIx = 1; colIx < cols.Length; colIx++)
                {
                    double proportion = 0.0;
                    // An empty cell counts as a proportion of zero.
                    if (cols[colIx].Length > 0)
                        proportion = Double.Parse(cols[colIx], CultureInfo.InvariantCulture);

                    // double.Epsilon is the smallest positive double, so only positive shares
                    // create rows. Zero and negative shares are skipped.
                    if (proportion > double.Epsilon)
                    {
                        var result = new OptimizationRow(optimization, standId, alts[colIx - 1], proportion);
                        optimization.AddOptimizationResult(result);
                    }
                }

                
            }
        }
    }
}
