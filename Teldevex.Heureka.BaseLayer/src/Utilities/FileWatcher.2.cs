/*
 * Watches individual files for writes by sharing one FileSystemWatcher per directory, and raises
 * Changed with the user data supplied for that file. Watch registers a file under its directory,
 * creating and enabling that directory's watcher on first use. FileWatcher_Changed looks the file
 * up by name and forwards the event only when the file's last-write time is more than one second
 * past the stored time, then stores the new time. Both methods lock the same object because
 * watcher events arrive on other threads.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class FileWatcher
    {
        /// <summary>
        /// Keyed by full directory path; each entry holds its directory's watcher and per-file
        /// entries keyed by file name.
        /// </summary>
        private Dictionary<string, FileWatchInfo> _fileWatchers = new Dictionary<string, FileWatchInfo>();
        private readonly object _syncRoot = new object();

        public delegate void FileWatcherEventHandler(object sender, FileSystemEventArgs e, object userData);
        public event FileWatcherEventHandler Changed;

        public void Watch(string path, object userData)
        {
            var fi = new FileInfo(path);
            FileWatchInfo fw = null;
            lock (_syncRoot)
            {
            if (!_fileWatchers.TryGetValue(fi.Directory.FullName, out fw))
            {
                fw = new FileWatchInfo();
                fw.Watcher = new FileSystemWatcher();
                fw.Watcher.Path = fi.Directory.FullName;
                fw.Watcher.Filter = "*";
                fw.Watcher.NotifyFilter = NotifyFilters.LastWrite;
                fw.Watcher.Changed += FileWatcher_Changed;
                fw.Entries = new Dictionary<string, Entry>();
                _fileWatchers.Add(fi.Directory.FullName, fw);
            }

            var fe = new Entry();
            fe.LastModified = fi.LastWriteTime;
            fe.UserData = userData;
            // Add throws when the same file is watched twice.
            fw.Entries.Add(fi.Name, fe);
            fw.Watcher.EnableRaisingEvents = true;
            }
        }

        void FileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            var fi = new FileInfo(e.FullPath);
            Entry fe = null;
            lock (_syncRoot)
            {
            // Events come only from watchers created in Watch, so the directory key is present.
            // Changes to unregistered files in that directory are ignored.
            if (_fileWatchers[fi.Directory.FullName].Entries.TryGetValue(fi.Name, out fe))
            {
                // For example, with a stored time of 10:00:00.0, a write at 10:00:00.8 is ignored
                // and one at 10:00:01.5 is raised. This filters repeated notifications from a
                // single save.
                if (fe.LastModified.AddSeconds(1).CompareTo(fi.LastWriteTime) < 0)
                {
                    Changed?.Invoke(sender, e, fe.UserData);
                    fe.LastModified = fi.LastWriteTime;
                }
            }
            }
        }

        class FileWatchInfo
        {
            public FileSystemWatcher Watcher;
            public Dictionary<string, Entry> Entries;
        }

        class Entry
        {
            public DateTime LastModified;
            public object UserData;
        }
    }
}
