using System;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Script {
	public static class Utilities {
		/// <summary>
		/// Brackets every name that would not lex back as one name token: one that does not start
		/// with a letter or holds anything but letters, digits and '_' (a space, '.', '-', ...).
		/// </summary>
		public static string EncapsulateName(string name) {
			if (!char.IsLetter(name.FirstOrDefault()) || name.Any(c => !char.IsLetterOrDigit(c) && c != '_')) {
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
