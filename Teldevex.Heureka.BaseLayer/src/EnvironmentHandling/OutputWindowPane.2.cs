/*
 * Collects text lines for a named output pane and notifies the owning OutputWindow after each
 * append or clear. Writes and clears lock on the pane itself. While HaltOutput is set, lines are
 * buffered per writing thread instead of being appended. Clearing HaltOutput takes those buffers
 * out under the lock and replays them through OutputString outside it.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

#endregion

namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling {
    public class OutputWindowPane
    {
        private string _name;
        private OutputWindow _outputWindow;
        private List<string> _lines;
        /// <summary>
        /// Buffered lines keyed by managed thread id. The dictionary is created on the first halted
        /// write. Each thread's list keeps its own order.
        /// </summary>
        private IDictionary<int, IList<string>> _cachedLines;
        private bool _haltOutput;

        public string this[int index] => _lines[index];

        public int LineCount => _lines.Count;

        public string Name => _name;

        public override string ToString() {
            return _name;
        }

        public bool HaltOutput {
            get => _haltOutput;
            set {
                _haltOutput = value;
                if (!_haltOutput) {
                    IList<IList<string>> list = null;
                    lock (this) {
                        if (_cachedLines == null)
                            return;
                        // Rechecks the flag under the lock, because another thread may have set
                        // HaltOutput again after the assignment above.
                        if (!_haltOutput && _cachedLines.Count > 0) {
                            // Values are copied and the dictionary emptied under the lock, so the
                            // replay below runs unlocked. Each replayed line takes the lock again
                            // in OutputString. If output is halted again meanwhile, those lines
                            // are buffered again.
                            list = new List<IList<string>>((IEnumerable<IList<string>>) _cachedLines.Values);
                            _cachedLines.Clear();
                        }
                    }
                    if (list != null) {
                        foreach (IEnumerable<string> enumerable in list) {
                            foreach (string text in enumerable)
                                OutputString(text);
                        }
                    }
                }
            }
        }

        public void Activate() {
            OutputWindow.Instance.ActivePane = this;
        }

        public void Clear() {
            lock (this) {
                _lines.Clear();
                // The window is notified while the lock is still held, unlike in OutputString.
                _outputWindow.OnPaneCleared(this);
            }
        }

        public void OutputString(string text)
        {
            bool lockTaken;
            if (HaltOutput) {
                lockTaken = false;
                try {
                    Monitor.Enter(this, ref lockTaken);
                    int managedThreadId = Thread.CurrentThread.ManagedThreadId;
                    if (_cachedLines == null)
                        _cachedLines = new ConcurrentDictionary<int, IList<string>>();
                    if (!_cachedLines.TryGetValue(managedThreadId, out var list))
                        _cachedLines[managedThreadId] = (IList<string>) (list = new List<string>());
                    list?.Add(text);
                    return;
                } finally {
                    if (lockTaken)
                        Monitor.Exit(this);
                }
            }
            lockTaken = false;
            try {
                Monitor.Enter(this, ref lockTaken);
                _lines?.Add(text);
            } finally {
                if (lockTaken)
                    Monitor.Exit(this);
            }
            // Raised after the lock is released, once per appended line.
            _outputWindow.OnPaneUpdated(this);
        }

        public void OutputString(string format, params object[] args) {
            // string.Format runs first, so a malformed format throws before anything is written or
            // buffered.
            OutputString(string.Format(format, args));
        }

        internal OutputWindowPane(OutputWindow outputWindow, string name)
        {
            if (outputWindow == null)
                throw new ArgumentNullException(nameof(outputWindow));
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            _outputWindow = outputWindow;
            _name = name;
            _lines = new List<string>();
        }
    }
}
