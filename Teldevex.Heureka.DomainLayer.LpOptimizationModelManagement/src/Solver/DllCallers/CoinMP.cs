using System;
using System.Runtime.InteropServices;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.DllCallers
{
    /// <summary>
    /// Static wrappers over the CoinMP C API (CBC/CLP), the functions CoinOrSolver calls. The library
    /// is CoinMP.dll in UnmanagedCode; where it is missing the first call throws
    /// DllNotFoundException to the solver's caller.
    /// </summary>
    public static class CoinMP
    {
        /// <summary>
        /// DllImport needs a compile-time constant; the platform's name is resolved on the first call.
        /// </summary>
        private const string dllFileName = "CoinMP";

        /// <summary>File types of CoinReadFile.</summary>
        public enum CoinFileMode
        {
            Log_File = 0,
            Basis_File = 1,
            MipStart_File = 2,
            Mps_File = 3,
            Lp_File = 4,
        }

        /// <summary>Primary status of an LP solved by CLP.</summary>
        public enum CoinClpSolutionStatus
        {
            Optimal = 0,
            PrimalInfeasible = 1,
            DualInfeasible = 2,
            StoppedOnIterations = 3,
            StoppedDueToErrors = 4,
            StoppedByUser = 5,
        }

        /// <summary>
        /// Real options of the branch and bound, set through CoinSetRealOption. The option numbers
        /// belong to the CoinMP build in UnmanagedCode, which this tree does not hold.
        /// </summary>
        public enum CoinMipRealOptions
        {
            Allowable_Gap,
            Allowable_ratioGap,
            Gap_Update_Interval,
        }

        /// <summary>Time limits, set through CoinSetRealOption.</summary>
        public enum CoinExtraRealOptions
        {
            Time_Limit_Total,
            Time_Limit_CPU_Branch_and_Bound,
        }

        public delegate int CoinMsgLogCallback(string MessageStr, IntPtr UserParam);

        public delegate int CoinLpIterCallback(int IterCount, double ObjectValue, int IsFeasible, double InfeasValue, IntPtr UserParam);

        public delegate int CoinMipNodeCallback(int IterCount, int MipNodeCount, double BestBound, double BestInteger, int IsMipImproved, IntPtr UserParam);

        [DllImport(dllFileName)]
        public static extern int CoinInitSolver(string LicenseStr);

        [DllImport(dllFileName)]
        public static extern double CoinGetVersion();

        [DllImport(dllFileName)]
        public static extern IntPtr CoinCreateProblem(string ProblemName);

        [DllImport(dllFileName)]
        public static extern int CoinReadFile(IntPtr hProb, int FileType, string ReadFilename);

        [DllImport(dllFileName)]
        public static extern int CoinSetRealOption(IntPtr hProb, int OptionID, double RealValue);

        [DllImport(dllFileName)]
        public static extern int CoinOptimizeProblem(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern int CoinUnloadProblem(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern int CoinGetSolutionStatus(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern int CoinGetSecondarySolutionStatus(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern double CoinGetObjectValue(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern double CoinGetMipBestBound(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern int CoinGetSolutionValues(IntPtr hProb, [Out] double[] Activity, [Out] double[] ReducedCost, [Out] double[] SlackValues, [Out] double[] ShadowPrice);

        [DllImport(dllFileName)]
        public static extern int CoinGetColCount(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern int CoinGetRowCount(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern int CoinGetIntegerCount(IntPtr hProb);

        [DllImport(dllFileName)]
        public static extern int CoinGetBinaryCount(IntPtr hProb);

        /// <summary>
        /// The name stays owned by CoinMP, so it is copied rather than freed by the marshaller.
        /// </summary>
        public static string CoinGetColName(IntPtr hProb, int col)
        {
            return Marshal.PtrToStringAnsi(coinGetColName(hProb, col));
        }

        [DllImport(dllFileName, EntryPoint = "CoinGetColName")]
        private static extern IntPtr coinGetColName(IntPtr hProb, int col);

        [DllImport(dllFileName)]
        public static extern int CoinRegisterMsgLogCallback(IntPtr hProb, CoinMsgLogCallback MsgLogCB, IntPtr UserParam);

        [DllImport(dllFileName)]
        public static extern int CoinRegisterLPIterCallback(IntPtr hProb, CoinLpIterCallback LPIterCB, IntPtr UserParam);

        [DllImport(dllFileName)]
        public static extern int CoinRegisterMipNodeCallback(IntPtr hProb, CoinMipNodeCallback MipNodeCB, IntPtr UserParam);
    }
}
