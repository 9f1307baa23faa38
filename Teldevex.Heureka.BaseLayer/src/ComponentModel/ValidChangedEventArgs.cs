using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel 
{
	/// <summary>
	/// En klass som används som event arguments för att signalera om ett Valid-tillstånd ändrats.
	/// </summary>
	public class ValidChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are set only in the constructors.
		/// </summary>
		private bool _valid;
		private string _errorText;

		/// <summary>
		/// Nytt validerings-tillstånd.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return _valid;
			}
		}

		/// <summary>
		/// Ev. felmeddelande.
		/// </summary>
		public string Text
		{
			get
			{
				return _errorText;
			}
		}

		/// <summary>
		/// Skapar ett nytt <see cref="ValidChangedEventArgs"/>-objekt med angivet tillstånd.
		/// </summary>
		public ValidChangedEventArgs(bool isValid)
		{
			// Text stays null when this constructor is used.
			_valid = isValid;
		}

		/// <summary>
		/// Skapar ett nytt <see cref="ValidChangedEventArgs"/>-objekt med angivet tillstånd och felmeddelande.
		/// </summary>
		public ValidChangedEventArgs(bool isValid, string text)
		{
			_valid = isValid;
			_errorText = text;
		}
	}
}
