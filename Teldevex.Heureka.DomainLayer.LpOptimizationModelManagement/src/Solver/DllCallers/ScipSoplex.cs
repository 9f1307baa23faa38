/*
 * Wraps a native SCIP/SoPlex library through P/Invoke. Most native entry points are private and
 * return a ScipErrorCode; a public wrapper of the same name passes that code to
 * exceptionWrapperCall, which turns anything other than SCIP_OKAY into a ScipSoplexException. Most
 * calls take the problem handle that AllocateProblem returns, and FreeProblem releases it.
 * Solution values are read by having the library print the best solution to a text file, which is
 * then parsed into a name-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Globalization;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.DllCallers
{
    public class ScipSoplex
    {
        // ****************************************
        // CONSTANTS
        // ****************************************

        public static string ObjectiveVariableString { get { return "[OBJECTIVE VARIABLE]"; } }

        /// <summary>
        /// Relative path used by every DllImport in the class; DllFileName exposes the same path.
        /// </summary>
        private const string dllFileName = "./UnmanagedCode/SCIP_SoPlex.dll";

        public static string DllFileName
        {
            get { return dllFileName; }
        }

        [DllImport(dllFileName)]
        public static extern double ScipVersion();

        // ****************************************
        // ERROR HANDLING
        // ****************************************
        private static void exceptionWrapperCall(ScipErrorCode error)
        {
            if (error != ScipErrorCode.SCIP_OKAY)
            {
                throw new ScipSoplexException(error);
            }
        }

        [DllImport(dllFileName, EntryPoint = "AllocateProblem")]
        private static extern ScipErrorCode allocateProblem(out IntPtr scip);

        [DllImport(dllFileName, EntryPoint = "FreeProblem")]
        private static extern ScipErrorCode freeProblem(ref IntPtr scip);

        [DllImport(dllFileName, EntryPoint = "ReadProblem")]
        private static extern ScipErrorCode readProblem(IntPtr scip, string filename);

        [DllImport(dllFileName, EntryPoint = "SolveProblem")]
        private static extern ScipErrorCode solveProblem(IntPtr scip);

        /// <summary>
        /// Returned as is, without going through exceptionWrapperCall.
        /// </summary>
        [DllImport(dllFileName)]
        public static extern ScipStatus GetSolvingStatus(IntPtr scip);

        public static void AllocateProblem(out IntPtr scip)
        {
            exceptionWrapperCall(allocateProblem(out scip));
        }

        public static void FreeProblem(ref IntPtr scip)
        {
            exceptionWrapperCall(freeProblem(ref scip));
        }

        public static void ReadProblem(IntPtr scip, string filename)
        {
            exceptionWrapperCall(readProblem(scip, filename));
        }

        public static void SolveProblem(IntPtr scip)
        {
            exceptionWrapperCall(solveProblem(scip));
        }

        [DllImport(dllFileName, EntryPoint = "GetBestSolution")]
        private static extern ScipErrorCode getBestSolution(IntPtr scip, out IntPtr sol);

        [DllImport(dllFileName, EntryPoint = "PrintBestSolution")]
        private static extern ScipErrorCode printBestSolution(IntPtr scip, string filename);

        /// <summary>
        /// The out flag marks an infinite objective; the public overload below maps it onto double
        /// infinities.
        /// </summary>
        [DllImport(dllFileName)]
        private static extern double GetObjectiveValue(IntPtr scip, IntPtr sol, out int infinity);
        
        [DllImport(dllFileName)]
        private static extern int GetSolutionVariablesCount(IntPtr scip);

        /// <remarks>
        /// Does not work very well with managed code. Memory management problems resulting in AccessViolationException and
        /// ExecutionEngineException. Works fine with unmanaged code though!
        /// </remarks>
        [Obsolete("Does not work very well with managed code. Memory management problems resulting in AccessViolationException and ExecutionEngineException. Works fine with unmanaged code though!")]
        [DllImport(dllFileName)]
        private static extern double GetSolutionVariable(IntPtr scip, IntPtr sol, int varIndex, [MarshalAs(UnmanagedType.LPStr)]StringBuilder sb, int maxVariableNameLength, out int infinityIndicator, out int unknownIndicator);

        public static void GetBestSolution(IntPtr scip, out IntPtr sol)
        {
            exceptionWrapperCall(getBestSolution(scip, out sol));
        }

        public static void PrintBestSolution(IntPtr scip, string filename)
        {
            exceptionWrapperCall(printBestSolution(scip, filename));
        }

        /// <summary>
        /// A positive flag yields PositiveInfinity and a negative flag NegativeInfinity, whatever
        /// the native value; zero keeps the native value. Example: native 12.5 with flag -1 gives
        /// NegativeInfinity.
        /// </summary>
        public static double GetObjectiveValue(IntPtr scip, IntPtr sol)
        {
            int infinity;
            double result = GetObjectiveValue(scip, sol, out infinity);
            if (infinity > 0)
            {
                result = Double.PositiveInfinity;
            }
            if (infinity < 0)
            {
                result = Double.NegativeInfinity;
            }

            return result;
        }

        /// <summary>
        /// Prints the best solution to tempFileName, then reads it line by line, splitting on
        /// spaces with empty entries dropped. A line starting with "objective value" is stored
        /// under ObjectiveVariableString from its third token; any other line is stored under its
        /// first token from its second token. A later line with the same name overwrites the
        /// earlier value.
        /// </summary>
        public static void GetSolutionVariables(IntPtr scip, string tempFileName, out Dictionary<string, double> variables)
        {
            variables = null;
            // A failing native print throws here, before the file check below.
            PrintBestSolution(scip, tempFileName);
            if (!File.Exists(tempFileName))
            {
                throw new ScipSoplexException(ScipErrorCode.SCIP_NOFILE);
            }

            // An existing file with no parseable lines yields an empty dictionary.
            variables = new Dictionary<string, double>();
            using (StreamReader scipFile = File.OpenText(tempFileName))
            {
                string line;
                var objectiveTag = "objective value";
                while ((line = scipFile.ReadLine()) != null)
                {
                    var splitLine = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var valueSet = false;
                    string variableName = null;
                    double variableValue = 0;
                    int position;
                    // Example: "objective value: 42.5" splits into "objective", "value:", "42.5",
                    // so position 2 gives 42.5; "x1 3 (obj:2)" gives x1 = 3 from position 1.
                    if (line.StartsWith(objectiveTag))
                    {
                        variableName = ObjectiveVariableString;
                        position = 2;
                    }
                    else
                    {
                        variableName = splitLine[0];
                        position = 1;
                    }
                    // "+infinity" and "-infinity" map to the double infinities. Anything else is
                    // parsed with en-GB rules (period decimal, comma group separator, exponent
                    // allowed), and a token that fails to parse leaves the line out. Example:
                    // "1.5e3" becomes 1500.
                    if (splitLine[position] == "+infinity")
                    {
                        valueSet = true;
                        variableValue = Double.PositiveInfinity;
                    }
                    else if (splitLine[position] == "-infinity")
                    {
                        valueSet = true;
                        variableValue = Double.NegativeInfinity;
                    }
                    else if (Double.TryParse(splitLine[position], NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo("en-GB"), out variableValue))
                    {
                        valueSet = true;
                    }

                    if (valueSet)
                    {
                        variables[variableName] = variableValue;
                    }
                }
            }
        }

        [DllImport(dllFileName)]
        public static extern void PrintErrorMessage(ScipErrorCode errorCode, string filename);

        /// <summary>
        /// These three set solver parameters on the handle; each public wrapper below reports a
        /// failing code as a ScipSoplexException.
        /// </summary>
        [DllImport(dllFileName, EntryPoint = "SetTimeLimit")]
        private static extern ScipErrorCode setTimeLimit(IntPtr scipPtr, Double timeLimit);

        [DllImport(dllFileName, EntryPoint = "SetMipGap")]
        private static extern ScipErrorCode setMipGap(IntPtr scipPtr, Double gap);

        [DllImport(dllFileName, EntryPoint = "SetAbsoluteMipGap")]
        private static extern ScipErrorCode setAbsoluteMipGap(IntPtr scipPtr, Double gap);

        public static void SetTimeLimit(IntPtr scip, Double timeLimit)
        {
            exceptionWrapperCall(setTimeLimit(scip, timeLimit));
        }

        public static void SetMipGap(IntPtr scipPtr, Double gap)
        {
            exceptionWrapperCall(setMipGap(scipPtr, gap));
        }

        public static void SetAbsoluteMipGap(IntPtr scipPtr, Double gap)
        {
            exceptionWrapperCall(setAbsoluteMipGap(scipPtr, gap));
        }
    }

    /// <summary>
    /// Thrown by the wrappers for a failing native code. The base constructor gets no message, so
    /// the code is available only through ErrorCode.
    /// </summary>
    public class ScipSoplexException : Exception
    {
        /// <summary>
        /// Null when built with the parameterless constructor, otherwise the native code passed in.
        /// </summary>
        private ScipErrorCode? _error;

        public ScipSoplexException()
        {
        }

        public ScipSoplexException(ScipErrorCode error)
            : base()
        {
            _error = error;
        }

        public ScipErrorCode? ErrorCode
        {
            get { return _error; }
        }
    }
}
