/*
 * Writes one CSV row per tree for a single period: a fixed set of attributes followed by optional
 * extra columns. The first overload gathers the fixed values into parallel arrays indexed like the
 * tree list, then appends caller-supplied arrays read at the same index. The second overload turns
 * named Tree properties into string arrays through reflection, adds them to the optional columns
 * and hands off to the first overload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Teldevex.Heureka.DomainLayer;

namespace Teldevex.Heureka.DomainLayer.Forest;

internal static class DebugTreePrinter
{

    /// <summary>
    /// Maps an array's runtime type to a reader that boxes the element at an index, so arrays of
    /// different element types can be written through one call.
    /// </summary>
    private static readonly Dictionary<Type, Func<Array, int, object>> arrayCastingOperations = new()
    {
        { typeof(double[]), (arr, i) => ((double[])arr)[i] },
        { typeof(float[]), (arr, i) => ((float[])arr)[i] },
        { typeof(int[]), (arr, i) => ((int[])arr)[i] },
        { typeof(string[]), (arr, i) => ((string[])arr)[i] },
        { typeof(Enum[]), (arr, i) => arr.GetValue(i) },
    };

    private static Type castingKey(Type arrayType)
    {
        Type elementType = arrayType.GetElementType();
        return elementType != null && elementType.IsEnum ? typeof(Enum[]) : arrayType;
    }

    /// <summary>
    /// Every array in optionalArraysDict is read at each tree index, so it must hold at least
    /// trees.Count entries in tree-list order. The extra columns appear in the dictionary's
    /// enumeration order.
    /// </summary>
    public static void DebugTreelistToCsv(IList<Tree> trees, int period, string outputPath, IDictionary<string, Array> optionalArraysDict = null)
    {
        if (optionalArraysDict == null)
        {
            optionalArraysDict = new Dictionary<string, Array>();
        }
        IList<Array> values = new List<Array>();
        // declare default collections
        var practiceArr = new double[trees.Count];
        var HArr = new double[trees.Count];

        var VArr = new double[trees.Count];
        var DArr = new double[trees.Count];
        var HDArr = new double[trees.Count];       
        var DUBarr = new double[trees.Count];
        var pStemHighstumpArr = new double[trees.Count];
        var barkThicknessArr = new double[trees.Count];
        var BAArr = new double[trees.Count];
        var cropTreeArr = new double[trees.Count];
        var stemsArr = new double[trees.Count];
        var heightFromArr = new double[trees.Count];
        var speciesArr = new int[trees.Count];

        // Assign all known values in Tree to array
        for (int i = 0; i < trees.Count; i++)
        {
            var tree = trees[i];
            var treeCategory = tree.TreeCategoryArray[period];

            // skip if tree is not in stand period
            if (tree.StemsArray[period] <= 0.0000001)
                continue;

            // Diameter under bark: for example, diameter 25 and bark thickness 1.2 give 23.8.
            var dub = tree.DiameterArray[period] - tree.BarkThicknessArray[period];

            var pStemHighstump = tree.StemsHighStumpArray[period] / (tree.StemsHarvestedArray[period]);

            // Write all known observations to whichever arrays with known values
            practiceArr[i] = tree.AgeTotal;
            // AgeTotal and Height do not depend on the period and are written under the AgeTotal
            // and HeightFromDouble headers; the Height column holds HeightArray for the period.
            HArr[i] = tree.Height;
            DUBarr[i] = dub;
            pStemHighstumpArr[i] = pStemHighstump;
            VArr[i] = tree.VolumeArray[period];
            DArr[i] = tree.DiameterArray[period];
            HDArr[i] = tree.HeightArray[period];
            barkThicknessArr[i] = tree.BarkThicknessArray[period];
            BAArr[i] = tree.BasalAreaArray[period];
            cropTreeArr[i] = tree.CropTreeProbablityResidualArray[period];
            stemsArr[i] = tree.StemsArray[period];
            speciesArr[i] = (int)tree.SpeciesGroup;
        }

        StringBuilder optionalHeaders = new();
        foreach (var item in optionalArraysDict)
        {
            var name = item.Key;
            optionalHeaders.Append(", " + name);
            values.Add(item.Value);
        }

        using (var outputFile = new StreamWriter(outputPath))
        {
            // The header order must match the interpolated row below, field for field.
            StringBuilder headers = new("Volume,Diameter,Height,DiameterUnderBark,PStemsHighStump,BarkThickness,BasalArea,CropTree,Stems, AgeTotal, HeightFromDouble, species");
            headers.Append(optionalHeaders);
            outputFile.WriteLine(headers);
            for (int i = 0; i < trees.Count; i++)
            {
                StringBuilder rowEntries = new StringBuilder();
                rowEntries.Append(FormattableString.Invariant($"{VArr[i]},{DArr[i]},{HDArr[i]},{DUBarr[i]},{pStemHighstumpArr[i]},{barkThicknessArr[i]},{BAArr[i]},{cropTreeArr[i]},{stemsArr[i]}, {practiceArr[i]},{HArr[i]},{speciesArr[i]}"));

                foreach (var item in values)
                {
                    // An optional array whose type has no reader is read through Array.GetValue, so
                    // every row keeps one field per header.
                    if (arrayCastingOperations.ContainsKey(item.GetType()))
                    {
                        var typeCaster = arrayCastingOperations[item.GetType()];
                        rowEntries.Append(FormattableString.Invariant($", {typeCaster.Invoke(item, i)}"));
                    }
                    else
                    {
                        rowEntries.Append(FormattableString.Invariant($", {item.GetValue(i)}"));
                    }
                }
                outputFile.WriteLine(rowEntries);
            }
        }
    }

    /// <summary>
    /// Reached only when propertyNames is passed explicitly, because a call with four or fewer
    /// arguments binds to the first overload, which needs no defaulted parameter.
    /// </summary>
    public static void DebugTreelistToCsv(IList<Tree> trees, int period, string outputPath, IDictionary<string, Array> optionalArraysDict = null, string[] propertyNames = null)
    {
        if (propertyNames == null)
        {
            DebugTreelistToCsv(trees, period, outputPath, optionalArraysDict);
            return;
        }

      foreach (var propertyName in propertyNames)
        {
            // Names are matched case-sensitively against the public properties of Tree; an unknown
            // name is reported on the console and skipped.
            var propInfo = typeof(Tree).GetProperty(propertyName);
            if ( propInfo == null)
            {
                Console.WriteLine("No such property");
                continue;

            }
            if (optionalArraysDict == null)
            {
                optionalArraysDict = new Dictionary<string, Array>();
            }

            var propArr = new string[trees.Count];
            // Assign all known values in Tree to array
            for (int i = 0; i < trees.Count; i++)
            {
                // An array property contributes its element at the period index, and a scalar
                // property its own value. Everything is turned into strings, so the first overload
                // always finds string[] in its type map.
                if (propInfo.PropertyType.IsArray)
                {

                    if (propInfo.GetValue(trees[i]) is Array propArray)
                    {
                        var typeCaster = arrayCastingOperations[castingKey(propArray.GetType())];
                        propArr[i] = FormattableString.Invariant($"{typeCaster.Invoke(propArray, period)}");

                    }
                }
                else
                    propArr[i] = FormattableString.Invariant($"{propInfo.GetValue(trees[i])}");           
            }
            // Entries go into the caller's dictionary, so it still holds these columns after the
            // call. Add throws if the name is already present, for example when a property is
            // listed twice or a caller key equals a property name.
            optionalArraysDict.Add(propertyName, propArr);
        }

        DebugTreelistToCsv(trees, period, outputPath, optionalArraysDict);
    }

}
