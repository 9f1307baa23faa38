/*
 * Runs the native ZIMPL translator in-process to turn a model file into an LP file, routing its
 * log messages to the Optimization output pane. The constructor converts two managed delegates
 * into native function pointers, RunZimpl registers them only for the length of one run, and the
 * static handlers filter the messages and forward them.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.DllCallers;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    public class ZimplRuntime
    {
        private static OutputWindowPane _pane;

        /// <summary>
        /// These delegates are kept in fields so they stay alive while native code holds the
        /// pointers made from them.
        /// </summary>
        private Zimpl.LogCallback _outputCallback;
        private Zimpl.LogCallback _errorCallback;
        private IntPtr _outputFP;
        private IntPtr _errorFP;

        public ZimplRuntime()
        {
            _pane = OutputWindow.Instance.GetPane("Optimization");
            _outputCallback = OutputHandler;
            _errorCallback = ErrorHandler;
            _outputFP = Marshal.GetFunctionPointerForDelegate(_outputCallback);
            _errorFP = Marshal.GetFunctionPointerForDelegate(_errorCallback);
        }

        public string ReadZimplFileAndExportToLp(string problemFileName)
        {
            var lpName = Path.ChangeExtension(problemFileName, @"lp");
            // Deleting any earlier LP file first means the existence check below reports only
            // output from this run. For example, model.zpl maps to model.lp.
            File.Delete(lpName);

            // This is an argv-style array with an empty program-name slot first and a null
            // terminator. The terminator is not counted, so run receives a count of 6.
            var arguments = new []
            {
                @"", problemFileName, "-t", "lp", "-l", "128", null
            };

            RunZimpl(arguments);

            return File.Exists(lpName) ? lpName : string.Empty;
        }


        private void RunZimpl(string[] arguments)
        {
            Zimpl.register_log_handlers(_outputFP, _errorFP);
            Zimpl.run(arguments.Length - 1, arguments);
            Zimpl.register_log_handlers(IntPtr.Zero, IntPtr.Zero);
        }

        public void Cancel()
        {
            Zimpl.cancel();
        }
        

        private static void ErrorHandler(string message)
        {
            if(string.IsNullOrEmpty(message))
                return;

            _pane.OutputString(@"ZIMPL: " + message);
        }

        private static void OutputHandler(string message)
        {
            if(string.IsNullOrEmpty(message))
                return;

            // Only lines starting with the localized Reading or Writing text, or with "*** ",
            // reach the pane, and all other output is dropped.
            if (!(new[] { global::MultiLang.ml.ml_string(138, "Reading"), global::MultiLang.ml.ml_string(139, "Writing"), "*** " }).Any(s => message.StartsWith(s)))
                return;

            _pane.OutputString(@"ZIMPL: " + message.TrimEnd());
        }
    }
}
