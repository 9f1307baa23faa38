/*
 * Reports writes to single files by sharing one FileSystemWatcher per directory, keyed by full
 * directory path. Each watched file has an entry holding its last seen write time and the caller's
 * user data. Watch creates or reuses the directory watcher and registers the file; the watcher's
 * handler finds the entry and raises Changed with that data. Both take _syncRoot, because watcher
 * events arrive on other threads while Watch may run.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  /// <summary>
  /// A file watcher for monitoring changes on a designated file.
  /// </summary>
  public class FileWatcher
  {
    public delegate void FileWatcherEventHandler(object sender, FileSystemEventArgs e, object userData);
    public event FileWatcherEventHandler Changed;

    public void Watch(string path, object userData)
    {
      FileInfo fi = new FileInfo(path);
      FileWatchInfo fileWatchInfo = null;

      lock (_syncRoot)
      {
      if (!_fileWatchers.TryGetValue(fi.Directory.FullName, out fileWatchInfo))
      {
        fileWatchInfo = new FileWatchInfo();

        fileWatchInfo.Watcher = new FileSystemWatcher();
        fileWatchInfo.Watcher.Path = fi.Directory.FullName;
        fileWatchInfo.Watcher.Filter = "*";
        fileWatchInfo.Watcher.NotifyFilter = NotifyFilters.LastWrite;
        fileWatchInfo.Watcher.Changed += FileWatcher_Changed;

        fileWatchInfo.Entries = new Dictionary<string, Entry>();

        _fileWatchers.Add(fi.Directory.FullName, fileWatchInfo);
      }

      Entry entry = new Entry();
      entry.LastModified = fi.LastWriteTime;
      entry.UserData = userData;

      // Watching the same file twice throws, as Dictionary.Add rejects a duplicate name.
      fileWatchInfo.Entries.Add(fi.Name, entry);

      fileWatchInfo.Watcher.EnableRaisingEvents = true;
      }
    }

    private void FileWatcher_Changed(object sender, FileSystemEventArgs e)
    {
      FileInfo fi = new FileInfo(e.FullPath);

      Entry entry;
      lock (_syncRoot)
      {
      if (_fileWatchers[fi.Directory.FullName].Entries.TryGetValue(fi.Name, out entry))
      {
        // Writes within one second of the stored time are dropped: a stored 10:00:00.5 skips a
        // write at 10:00:01.2 but fires for one at 10:00:02.
        if (entry.LastModified.AddSeconds(1).CompareTo(fi.LastWriteTime) < 0)
        {
          Changed?.Invoke(sender, e, entry.UserData);
         
          entry.LastModified = fi.LastWriteTime;
        }
      }
      }
    }

    #region Private

    private class FileWatchInfo
    {
      public FileSystemWatcher Watcher;
      public Dictionary<string, Entry> Entries;
    }

    private class Entry
    {
      public DateTime LastModified;
      public object UserData;
    }

    private Dictionary<string, FileWatchInfo> _fileWatchers = new Dictionary<string, FileWatchInfo>();
    private readonly object _syncRoot = new object();

    #endregion Private
  }
}
