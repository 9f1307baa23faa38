using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement;
public class SerializeManager<T> where T : class {
	private static ConfigurationStore _store = createStore();
	private static string _typeName = typeof(T).FullName;

	private static event EventHandler _historyChanged;

	/// <summary>
	/// Save file to [path] and notify the HistoryChanged event.
	/// </summary>
	public static void Save(T item, string file) {
		Save(item, file, SerializationFormat.Binary);
	}

	/// <summary>
	/// Save file using [stream] and notify the HistoryChanged event.
	/// </summary>
	public static void Save(T item, string file, FileStream stream) {
		Serializer<T>.Save(item, stream);
		updateHistory(file);
	}

	/// <summary>
	/// Save file to [path] and notify the HistoryChanged event.
	/// </summary>
	public static void Save(T item, string file, SerializationFormat format) {
		Serializer<T>.Save(item, file);
		updateHistory(file);
	}

	/// <summary>
	/// Load file using [path] and notify the HistoryChanged event.
	/// </summary>
	public static T Load(string file) {
		return Load(file, SerializationFormat.Binary);
	}

	/// <summary>
	/// Load file using [stream] and notify the HistoryChanged event.
	/// </summary>
	public static T Load(string file, FileStream stream) {
		T retval = Serializer<T>.Load(stream);
		updateHistory(file);
		return retval;
	}

	/// <summary>
	/// Load file using [path] and notify the HistoryChanged event.
	/// </summary>
	public static T Load(string file, SerializationFormat format) {
		T retval = Serializer<T>.Load(file);
		updateHistory(file);
		return retval;
	}

	/// <summary>
	/// Get history of files by type of [T] serialized.
	/// </summary>
	public static string[] GetHistory() {
		return getHistory().ToArray();
	}

	/// <summary>
	/// Invoked when the history of files changed.
	/// </summary>
	public static event EventHandler HistoryChanged {
		add {
			_historyChanged += value;
		}
		remove {
			_historyChanged -= value;
		}
	}

	/// <summary>
	/// Raise the HistoryChanged event if it has any subscribers
	/// </summary>
	private static void onHistoryChanged() {
		//Check if any event subscribers exist
		if (_historyChanged != null) {
			//Raise event
			_historyChanged(null, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Create Store for recent files list.
	/// </summary>
	/// <returns></returns>
	private static ConfigurationStore createStore() {
		return Configuration.Instance.GetStore("RecentFiles");
	}

	/// <summary>
	/// Update history with new filename.
	/// </summary>
	/// <param name="filename">filename to be added to recent list.</param>
	private static void updateHistory(string filename) {
		RecentList rlist = getHistory();
		rlist.Add(filename);
		_store.SetObject(_typeName, rlist);
		onHistoryChanged();
	}

	/// <summary>
	/// Load recent filenames.
	/// </summary>
	private static RecentList getHistory() {
		RecentList rlist = _store.GetObject<RecentList>(_typeName, new RecentList());
		List<string> badFiles = new List<string>();
		foreach (string file in rlist.ToArray()) {
			if (!File.Exists(file)) {
				badFiles.Add(file);
			}
		}
		foreach (string file in badFiles) {
			rlist.Remove(file);
		}
		if (badFiles.Count > 0) {
			_store.SetObject(_typeName, rlist);
		}
		return rlist;
	}
}
