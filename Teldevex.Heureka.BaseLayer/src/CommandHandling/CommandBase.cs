/*
 * Abstract base for commands where subclasses implement Do, undo is unsupported by default, and
 * the description falls back to ToString unless overridden.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
	/// <summary>
	/// Summary description for CommandBase.
	/// </summary>
	public abstract class CommandBase : ICommand
	{
		#region ICommand Members

		public abstract void Do();
		public virtual void Undo()
		{
			throw new Exception("The method or operation is not implemented.");
		}
		public virtual string GetDescription()
		{
			return this.ToString();
		}
		public virtual bool SupportsUndo()
		{
			// Override this together with Undo when a command can be reverted.
			return false;
		}

		#endregion
	}
}
