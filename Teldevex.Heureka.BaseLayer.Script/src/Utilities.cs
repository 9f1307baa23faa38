using System;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Script {
	public static class Utilities {
		/// <summary>
		/// Only spaces trigger brackets. Other characters such as '.' are written unbracketed and
		/// lex back as separate tokens.
		/// </summary>
		public static string EncapsulateName(string name) {
			if (name.Contains(' ')) {
				return "[" + name + "]";
			} else {
				return name;
			}
		}
		public static string QualifiedNameFromComponents(string[] components) {
			return string.Join(".", components.Select(name => EncapsulateName(name)));
		}
	}
}
