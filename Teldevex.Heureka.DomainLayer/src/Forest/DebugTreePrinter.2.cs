/*
 * Writes a list of trees to a CSV file for one period: a fixed set of per-tree measures, followed
 * by any extra columns the caller supplies. The public method first turns named Tree properties
 * into string columns by reflection and adds them to the extra-column dictionary, then hands
 * everything to the private writer. The writer copies the fixed measures into parallel arrays
 * indexed like the tree list. It builds the header from the fixed names plus the dictionary keys
 * and writes one row per tree, reading extra values through the casting table or Array.GetValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    static class DebugTreePrinter
    {
        /// <summary>
        /// Maps an array's runtime type to a reader returning element i boxed; arrays of any other
        /// runtime type have no entry and are read through Array.GetValue in rows or throw in the
        /// reflection path.
        /// </summary>
        private static readonly Dictionary<Type, Func<Array, int, object>> arrayCastingOperations =
        new Dictionary<Type, Func<Array, int, object>>
        {
            { typeof(double[]), (arr, i) => ((double[])arr)[i] },
            { typeof(float[]), (arr, i) => ((float[])arr)[i] },
            { typeof(int[]), (arr, i) => ((int[])arr)[i] },
            { typeof(string[]), (arr, i) => ((string[])arr)[i] },
            { typeof(Enum[]), (arr, i) => arr.GetValue(i) }
        };

        /// <summary>
        /// Gives the casting-table key for an array type. Any array whose element type is an enum
        /// maps to the single Enum[] entry, and every other array type is its own key, so a
        /// double[] finds its reader and a long[] finds none.
        /// </summary>
        private static Type castingKey(Type arrayType)
        {
            Type elementType = arrayType.GetElementType();
            return elementType != null && elementType.IsEnum ? typeof(Enum[]) : arrayType;
        }
    
        private static void debugTreelistToCsv(IList<Tree> trees, int period, string outputPath, IDictionary<string, Array> optionalArraysDict = null)
        {
            if (optionalArraysDict == null)
            {
                optionalArraysDict = new Dictionary<string, Array>();
            }
        
            IList<Array> optionalArraysList = new List<Array>();
        
            // Parallel columns indexed like trees; entries for skipped trees keep their default
            // zero, so every tree still gets a row.
            double[] treeAge = new double[trees.Count];
            double[] treeHeightFromDouble = new double[trees.Count];
            double[] treeVolume = new double[trees.Count];
            double[] treeDiameter = new double[trees.Count];
            double[] treeHeight = new double[trees.Count];
            double[] treeDUB = new double[trees.Count];
            double[] treePheightTrees = new double[trees.Count];
            double[] treeBarkThickness = new double[trees.Count];
            double[] treeBasalArea = new double[trees.Count];
            double[] treeCropTree = new double[trees.Count];
            double[] treeStems = new double[trees.Count];
            int[] treeSpeciesGroup = new int[trees.Count];
        
            for (int i = 0; i < trees.Count; ++i)
            {
                Tree tmpTree = trees[i];
                int category = tmpTree.TreeCategoryArray[period];
                // Trees whose stem count in period is at most 1e-7 are skipped and end up as an
                // all-zero row.
                if (tmpTree.StemsArray[period] > 0.0000001)
                {
                    float diameter = tmpTree.DiameterArray[period] - (float)tmpTree.BarkThicknessArray[period];
                    // This is float division, so a zero harvested count puts NaN or infinity in
                    // the column instead of throwing.
                    float pstems = tmpTree.StemsHighStumpArray[period] / tmpTree.StemsHarvestedArray[period];
                    // Age and height here come from the tree's scalar properties, not from the
                    // period arrays.
                    treeAge[i] = tmpTree.AgeTotal;
                    treeHeightFromDouble[i] = tmpTree.Height;
                    treeDUB[i] = diameter;
                    treePheightTrees[i] = pstems;
                    treeVolume[i] = tmpTree.VolumeArray[period];
                    treeDiameter[i] = tmpTree.DiameterArray[period];
                    treeHeight[i] = tmpTree.HeightArray[period];
                    treeBarkThickness[i] = tmpTree.BarkThicknessArray[period];
                    treeBasalArea[i] = tmpTree.BasalAreaArray[period];
                    treeCropTree[i] = tmpTree.CropTreeProbablityResidualArray[period];
                    treeStems[i] = tmpTree.StemsArray[period];
                    treeSpeciesGroup[i] = (int)tmpTree.SpeciesGroup;
                }
            } // for i

            StringBuilder sb_optionalProps = new StringBuilder();
            // Header names and column arrays come from the same single enumeration, so the header
            // order matches the order in which values are appended to each row.
            foreach (var item in optionalArraysDict)
            {
                var propName = item.Key;
                sb_optionalProps.Append(", " + propName);
                optionalArraysList.Add(item.Value);
            }

            // The StreamWriter creates or overwrites the file, and disposing it at the end of the
            // block flushes all rows.
            using (StreamWriter textWriter = new StreamWriter(outputPath))
            {
                StringBuilder sb_headers = new StringBuilder("Volume,Diameter,Height,DiameterUnderBark,PStemsHighStump,BarkThickness,BasalArea,CropTree,Stems, AgeTotal, HeightFromDouble, species");

                sb_headers.Append(sb_optionalProps);

                textWriter.WriteLine(sb_headers);
      
                // Each extra array is indexed by j, so it needs at least trees.Count elements, or
                // IndexOutOfRangeException is thrown mid-file.
                for (int j = 0; j < trees.Count; j++)
                {
                    StringBuilder sb = new StringBuilder();
                    // Values are formatted with the invariant culture, so a decimal comma never
                    // shifts the CSV columns.
                    sb.Append(String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},{7},{8}, {9},{10},{11}", treeVolume[j], treeDiameter[j], treeHeight[j],
                                treeDUB[j], treePheightTrees[j], treeBarkThickness[j],
                                treeBasalArea[j], treeCropTree[j], treeStems[j], treeAge[j], treeHeightFromDouble[j], treeSpeciesGroup[j]));


                    foreach (var item in optionalArraysList)
                    {
                        // Optional arrays of unmapped types are read through Array.GetValue, so the
                        // row keeps one field per header.
                        if (arrayCastingOperations.ContainsKey(castingKey(item.GetType())))
                        {
                            var castFunction = arrayCastingOperations[castingKey(item.GetType())];
                            sb.Append(string.Format(CultureInfo.InvariantCulture, ", {0}", castFunction(item, j)));
                        }
                        else
                        {
                            sb.Append(string.Format(CultureInfo.InvariantCulture, ", {0}", item.GetValue(j)));
                        }
                    } // for
              
              textWriter.WriteLine(sb);
        } // for j
      } // using
    } // debugTreelistToCsv

        /// <summary>
        /// Adds one string column for each named public Tree property, then writes the CSV; with no
        /// names the call passes straight to the writer.
        /// </summary>
        public static void DebugTreelistToCsv(IList<Tree> trees, int period, string outputPath, IDictionary<string, Array> optionalArraysDict = null, string[] propertyNames = null)
        { 

            if (propertyNames == null)
            {
                debugTreelistToCsv(trees, period, outputPath, optionalArraysDict);
                return;
            }
            foreach (string propName in propertyNames)
            {
                // Unknown names print a console message and add no column, and the remaining names
                // are still processed.
                PropertyInfo propertyInfo = typeof(Tree).GetProperty(propName);
                
                if (propertyInfo == null)
                {
                    Console.WriteLine("No such property");
                    continue;
                }

                // A dictionary passed in by the caller is filled in place. Add throws
                // ArgumentException if a name appears twice or is already a key.
                if (optionalArraysDict == null)
                {
                    optionalArraysDict = new Dictionary<string, Array>();
                }

                string[] stringArray = new string[trees.Count];
                for (int i = 0; i < trees.Count; i++)
                {
                    // Array properties give the element at period, so an array shorter than period
                    // + 1 throws IndexOutOfRangeException.
                    if (propertyInfo.PropertyType.IsArray)
                    {
                        Array val = propertyInfo.GetValue(trees[i]) as Array;
                        // A null array leaves the entry null, which string.Format later writes as
                        // an empty field.
                        if (val != null)
                        {
                            var arrCast = arrayCastingOperations[castingKey(val.GetType())];
                            stringArray[i] = Convert.ToString(arrCast(val, period), CultureInfo.InvariantCulture);
                        }
                        continue;
                    }
                    // Non-array properties are written as their current value, not the value for
                    // period; a null value gives an empty field.
                    stringArray[i] = Convert.ToString(propertyInfo.GetValue(trees[i]), CultureInfo.InvariantCulture);
                }
                // Every reflected column is stored as a string[], so the writer reads it through
                // the string[] entry of the casting table.
                optionalArraysDict.Add(propName, stringArray);
                
            }
            

            // The extra columns follow any entries the caller already put in the dictionary, in
            // the dictionary's enumeration order.
            debugTreelistToCsv(trees, period, outputPath, optionalArraysDict);
        }
   
    }
} // Teldevex.Heureka.DomainLayer.Forest
