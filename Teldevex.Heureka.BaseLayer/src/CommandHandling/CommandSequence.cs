using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
	/// <summary>
	/// Används för att strukturera upp en serie kommandon som måste göras i en viss ordning. 
	/// ICommand-konceptet används för att kunna hantera en lista med "undos" och "redos".
	/// </summary>
	public class CommandSequence : ICommand
	{
		#region Fields (2) 

		private List<ICommand> _commands;
		private string _description;

		#endregion Fields 

		#region Constructors (2) 

		/// <summary>
		/// Konstruktör som ej accepterar null som indata.
		/// </summary>
		/// <param name="description">En beskrivning som sammanfattar (en) action(s).</param>
		/// <param name="commands">En array med Icommand-objkt.</param>
		public CommandSequence(string description, params ICommand[] commands)
		{
			// Copies the array, so later changes to it do not affect the sequence; a null array
			// throws ArgumentNullException.
			_commands = new List<ICommand>(commands);
			_description = description;
		}

		/// <summary>
		/// Konstruktör som ej accepterar null som indata.
		/// </summary>
		/// <param name="commands">En array med Icommand-objkt.</param>
		public CommandSequence(params ICommand[] commands)
		{
			_commands = new List<ICommand>(commands);
			_description = "Command Sequence";
		}

		#endregion Constructors 

		#region Methods (4) 

		/// <summary>
		/// Lägg till ett nytt kommando till listan med kommandon som man vill göra.
		/// </summary>
		/// <param name="command">Ett Icommand-objkt.</param>
		public void AddCommand(ICommand command)
		{
			_commands.Add(command);
		}
		/// <summary>
		/// Utför datamodifikationen.
		/// </summary>
		public void Do()
		{
			// Runs in insertion order; if a command throws, the ones before it stay done and the
			// rest are skipped.
			foreach (ICommand command in _commands)
			{
				command.Do();
			}
		}
		#region ICommand Members

		/// <summary>
		/// Gör datamodifikationen ogjord.
		/// </summary>
		public void Undo()
		{
			// Reverse order: later commands may rely on state set by earlier ones, so they are
			// undone first.
			for (int i = _commands.Count - 1; i >= 0; i--)
			{
				_commands[i].Undo();
			}
		}
		/// <summary>
		/// Hämta en beskrivande text av denna modifikation.
		/// </summary>
		public string GetDescription()
		{
			return _description;
		}
		/// <summary>
		/// Kan denna modifikation göras ogjord?
		/// </summary>
		public bool SupportsUndo()
		{
			// One command without undo makes the whole sequence non-undoable; an empty sequence
			// reports true.
			foreach (ICommand command in _commands)
			{
				if (!command.SupportsUndo())
				{
					return false;
				}
			}
			return true;
		}

		#endregion
		#endregion Methods 
	}
}
