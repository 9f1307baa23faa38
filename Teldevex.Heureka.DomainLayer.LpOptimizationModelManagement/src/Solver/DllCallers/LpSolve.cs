using System;
using System.Runtime.InteropServices;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.DllCallers
{
    /// <summary>
    /// Static wrappers over the lp_solve 5.5 C API (lp_lib.h), the functions LpSolveSolver calls.
    /// The library is lpsolve55.dll on Windows (UnmanagedCode, put on PATH by the solver) and
    /// liblpsolve55.so under Mono, copied beside the program from Debian's lp-solve package.
    /// </summary>
    public static class LpSolve
    {
        /// <summary>
        /// DllImport needs a compile-time constant; the platform's name is resolved on the first call.
        /// </summary>
        private const string dllFileName = "lpsolve55";

        /// <summary>do_presolve flags of set_presolve.</summary>
        [Flags]
        public enum lpsolve_presolve
        {
            PRESOLVE_NONE = 0,
            PRESOLVE_ROWS = 1,
            PRESOLVE_COLS = 2,
        }

        /// <summary>Levels of set_verbose and read_XLI.</summary>
        public enum lpsolve_verbosity
        {
            NEUTRAL = 0,
            CRITICAL = 1,
            SEVERE = 2,
            IMPORTANT = 3,
            NORMAL = 4,
            DETAILED = 5,
            FULL = 6,
        }

        /// <summary>Return codes of solve.</summary>
        public enum lpsolve_return
        {
            NOMEMORY = -2,
            OPTIMAL = 0,
            SUBOPTIMAL = 1,
            INFEASIBLE = 2,
            UNBOUNDED = 3,
            DEGENERATE = 4,
            NUMFAILURE = 5,
            USERABORT = 6,
            TIMEOUT = 7,
            PRESOLVED = 9,
            PROCFAIL = 10,
            PROCBREAK = 11,
            FEASFOUND = 12,
            NOFEASFOUND = 13,
        }

        /// <summary>Message mask of put_msgfunc.</summary>
        [Flags]
        public enum lpsolve_msgmask
        {
            MSG_PRESOLVE = 1,
            MSG_LPFEASIBLE = 8,
            MSG_LPOPTIMAL = 16,
            MSG_MILPFEASIBLE = 128,
            MSG_MILPEQUAL = 256,
            MSG_MILPBETTER = 512,
        }

        /// <summary>Abort callback: a non-zero return stops the solve.</summary>
        public delegate byte ctrlcfunc(IntPtr lp, int userhandle);

        /// <summary>Message callback, called for the events of the mask.</summary>
        public delegate void msgfunc(IntPtr lp, int userhandle, lpsolve_msgmask message);

        /// <summary>Log callback, called with each line lp_solve reports.</summary>
        public delegate void logfunc(IntPtr lp, int userhandle, string buffer);

        [DllImport(dllFileName)]
        public static extern void lp_solve_version(ref int majorversion, ref int minorversion, ref int release, ref int build);

        [DllImport(dllFileName)]
        public static extern IntPtr make_lp(int rows, int columns);

        [DllImport(dllFileName)]
        public static extern void delete_lp(IntPtr lp);

        /// <summary>
        /// Reads a model through an external language interface (XLI) library; returns IntPtr.Zero
        /// when the XLI or the model cannot be read.
        /// </summary>
        [DllImport(dllFileName)]
        public static extern IntPtr read_XLI(string xliname, string modelname, string dataname, string options, int verbose);

        /// <summary>
        /// Reads a model in lp_solve's own LP format; returns IntPtr.Zero when it cannot be read.
        /// </summary>
        [DllImport(dllFileName)]
        public static extern IntPtr read_LP(string filename, int verbose, string lp_name);

        [DllImport(dllFileName)]
        public static extern void set_verbose(IntPtr lp, int verbose);

        [DllImport(dllFileName)]
        public static extern void set_mip_gap(IntPtr lp, byte absolute, double mip_gap);

        /// <summary>
        /// The C parameter is a long: 64 bits under Mono on Linux x64, where this library is served.
        /// </summary>
        [DllImport(dllFileName)]
        public static extern void set_timeout(IntPtr lp, long sectimeout);

        [DllImport(dllFileName)]
        public static extern void set_presolve(IntPtr lp, lpsolve_presolve do_presolve, int maxloops);

        [DllImport(dllFileName)]
        public static extern int get_presolveloops(IntPtr lp);

        [DllImport(dllFileName)]
        public static extern lpsolve_return solve(IntPtr lp);

        [DllImport(dllFileName)]
        public static extern double get_objective(IntPtr lp);

        [DllImport(dllFileName)]
        public static extern byte get_variables(IntPtr lp, [Out] double[] var);

        [DllImport(dllFileName)]
        public static extern int get_Ncolumns(IntPtr lp);

        [DllImport(dllFileName)]
        public static extern int get_Nrows(IntPtr lp);

        [DllImport(dllFileName)]
        public static extern int get_Norig_columns(IntPtr lp);

        [DllImport(dllFileName)]
        public static extern int get_Norig_rows(IntPtr lp);

        /// <summary>
        /// The name stays owned by lp_solve, so it is copied rather than freed by the marshaller.
        /// </summary>
        public static string get_row_name(IntPtr lp, int rownr)
        {
            return Marshal.PtrToStringAnsi(get_row_name_ptr(lp, rownr));
        }

        public static string get_col_name(IntPtr lp, int colnr)
        {
            return Marshal.PtrToStringAnsi(get_col_name_ptr(lp, colnr));
        }

        [DllImport(dllFileName, EntryPoint = "get_row_name")]
        private static extern IntPtr get_row_name_ptr(IntPtr lp, int rownr);

        [DllImport(dllFileName, EntryPoint = "get_col_name")]
        private static extern IntPtr get_col_name_ptr(IntPtr lp, int colnr);

        [DllImport(dllFileName)]
        public static extern void print_str(IntPtr lp, string str);

        [DllImport(dllFileName)]
        public static extern void put_logfunc(IntPtr lp, logfunc newlog, int loghandle);

        [DllImport(dllFileName)]
        public static extern void put_abortfunc(IntPtr lp, ctrlcfunc newctrlc, int ctrlchandle);

        [DllImport(dllFileName)]
        public static extern void put_msgfunc(IntPtr lp, msgfunc newmsg, int msghandle, int mask);
    }
}
