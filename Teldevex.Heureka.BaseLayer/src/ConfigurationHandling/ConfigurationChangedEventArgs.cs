/*
 * Event data that pairs a configuration key with its value; both are set once in the constructor
 * and cannot be set from outside.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling {
	public class ConfigurationChangedEventArgs : EventArgs {
		public string Key { get; private set; }

		public object Value { get; private set; }

		public ConfigurationChangedEventArgs(string key, object value) {
			this.Key = key;
			this.Value = value;
		}

	}
}
