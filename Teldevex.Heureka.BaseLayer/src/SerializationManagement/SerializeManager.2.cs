/*
 * Saves and loads T objects through Serializer<T> and keeps a recent-files list for each type in
 * the "RecentFiles" configuration store, keyed by the type's full name. Every Save and Load
 * overload makes the serializer call first and only then records the file, so a call that throws
 * leaves the history unchanged. Reading the history drops entries whose files no longer exist, and
 * the list is written back only when something was dropped. The fields and the event are static in
 * a generic class, so each closed type T has its own key and its own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement
{
    public class SerializeManager<T> where T : class
    {
        private static event EventHandler _historyChanged;

        private static ConfigurationStore _store = createStore();
        private static string _typeName = typeof(T).FullName;

        public static void Save(T item, string file)
        {
            Save(item, file, SerializationFormat.Binary);
        }

        /// <summary>
        /// The file name only goes into the history. The data itself is written through the given
        /// stream.
        /// </summary>
        public static void Save(T item, string file, FileStream stream)
        {
            Serializer<T>.Save(item, stream);
            updateHistory(file);
        }

        public static void Save(T item, string file, SerializationFormat format)
        {
            Serializer<T>.Save(item, file);
            updateHistory(file);
        }

        public static T Load(string file)
        {
            return Load(file, SerializationFormat.Binary);
        }

        public static T Load(string file, FileStream stream)
        {
            T item = Serializer<T>.Load(stream);
            updateHistory(file);
            return item;
        }

        public static T Load(string file, SerializationFormat format)
        {
            var item = Serializer<T>.Load(file);
            updateHistory(file);
            return item;
        }

        public static string[] GetHistory()
        {
            return getHistory().ToArray();
        }

        public static event EventHandler HistoryChanged
        {
            add { _historyChanged += value; }
            remove { _historyChanged -= value; }
        }

        private static void onHistoryChanged()
        {
            if (_historyChanged != null)
            {
                _historyChanged(null, EventArgs.Empty);
            }
        }

        private static ConfigurationStore createStore()
        {
            return Configuration.Instance.GetStore("RecentFiles");
        }

        private static void updateHistory(string filename)
        {
            RecentList recentFiles = getHistory();

            recentFiles.Add(filename);

            // The list is stored before the event fires, so handlers that read the history get the
            // updated list.
            _store.SetObject(_typeName, recentFiles);
            onHistoryChanged();
        }

        private static RecentList getHistory()
        {
            RecentList recentFiles = (RecentList)_store.GetObject(_typeName, new RecentList());

            var toRemove = new List<string>();
            // The loop iterates a copy and removes entries afterwards, so the list is never
            // changed while it is being enumerated.
            foreach (var s in recentFiles.ToArray())
            {
                if (!File.Exists(s))
                {
                    toRemove.Add(s);
                }
            }
            foreach (var s in toRemove)
            {
                recentFiles.Remove(s);
            }

            if (toRemove.Count > 0)
            {
                _store.SetObject(_typeName, recentFiles);
            }
            return recentFiles;
        }
    }
}
