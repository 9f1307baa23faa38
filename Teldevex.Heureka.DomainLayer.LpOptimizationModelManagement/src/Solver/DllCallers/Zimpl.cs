using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.DllCallers
{
    /// <summary>
    /// Zimpl reads a node-based model from source file input and convert to LP file output.
    /// </summary>
    internal class Zimpl
    {
        /// <summary>
        /// DllImport needs a compile-time constant, so this one relative path is shared by every
        /// import in this class. It is resolved only when the first native call is made.
        /// </summary>
        private const string dllFileName = @"./UnmanagedCode/zimpl.dll";

        /// <summary>
        /// General callback function prototype.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LogCallback(string message);

        /// <summary>
        /// <para>void register_log_handlers (void(*OutputHandler) (const char* fmt),</para>
        /// <para>                            void(* ErrorHandler) (const char* fmt))</para>
        /// <para>Registration of a log handler which is called when a warning is print (ErrorHandler) or an message printed (OutputHandler) </para>
        /// <para>to stdout: Function pointers to function that possesses a string argument. </para>
        /// </summary>
        [DllImport(dllFileName, SetLastError = true)]
        public static extern void register_log_handlers(IntPtr OutputHandler, IntPtr ErrorHandler);

        /// <summary>
        /// Takes no handle, so it cannot name a particular run.
        /// </summary>
        [DllImport(dllFileName, SetLastError = true)]
        public static extern void cancel();

        /// <summary>
        /// ZIMPL RUN
        /// <para>int run (int argc, const char* argv[])</para>
        /// <para>The wrapper function is exactly the same as main() but is callable. </para>
        /// </summary>
        [DllImport(dllFileName, SetLastError = true)]
        public static extern int run(int argc, string[] argv);
    }
}
