/*
 * Static trace helpers that write a message to System.Diagnostics.Trace when the shared
 * "HeurekaTrace" switch allows its level. Because of [Conditional("DEBUG")], builds without DEBUG
 * drop the calls to these methods, including the evaluation of their arguments. The Level setter
 * and the switch getter are not conditional.
 */
namespace Teldevex.Heureka.BaseLayer.ErrorHandling
{
    using System.Diagnostics;
    using System.Windows.Forms;

    public class HeurekaTrace
    {
        /// <summary>
        /// A TraceSwitch takes its starting level from the application's configuration under this
        /// name, and is Off when none is configured.
        /// </summary>
        static private TraceSwitch _switch = new TraceSwitch("HeurekaTrace", "Application Tracing");

        /// <summary>
        /// Private so no instance can be made; every member is static.
        /// </summary>
        private HeurekaTrace()
        {
        }

        public static TraceLevel Level
        {
            // Write-only; the current level is read through getTraceSwitch.
            set
            {
                _switch.Level = value;
            }
        }

        public static TraceSwitch getTraceSwitch => _switch;

        [Conditional("DEBUG")]
        public static void TraceError(string message)
        {
            // TraceError is true at levels Error, Warning, Info and Verbose.
            Trace.WriteLineIf(_switch.TraceError, message);
        }

        [Conditional("DEBUG")]
        public static void TraceError(string message, params object[] args)
        {
            // The message is formatted before the switch is checked, so formatting runs even when
            // the level is off; placeholders that don't match args throw FormatException.
            Trace.WriteLineIf(_switch.TraceError, string.Format(message, args));
        }

        [Conditional("DEBUG")]
        public static void TraceWarning(string message)
        {
            Trace.WriteLineIf(_switch.TraceWarning, message);
        }

        [Conditional("DEBUG")]
        public static void TraceWarning(string message, params object[] args)
        {
            Trace.WriteLineIf(_switch.TraceWarning, string.Format(message, args));
        }
        
        [Conditional("DEBUG")]
        public static void TraceInfo(string message)
        {
            Trace.WriteLineIf(_switch.TraceInfo, message);
        }

        [Conditional("DEBUG")]
        public static void TraceInfo(string message, params object[] args)
        {
            Trace.WriteLineIf(_switch.TraceInfo, string.Format(message, args));
        }
        
        [Conditional("DEBUG")]
        public static void TraceVerbose(string message)
        {
            // TraceVerbose is true only at the highest level, Verbose.
            Trace.WriteLineIf(_switch.TraceVerbose, message);
        }

        [Conditional("DEBUG")]
        public static void TraceVerbose(string message, params object[] args)
        {
            Trace.WriteLineIf(_switch.TraceVerbose, string.Format(message, args));
        }
    }
}
