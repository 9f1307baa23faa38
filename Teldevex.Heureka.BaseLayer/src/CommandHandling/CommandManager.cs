/*
 * Keeps an undo stack and a redo stack of commands. Commands enter the undo stack either through
 * ExecuteCommand or automatically from property-change events of subscribed objects. Undo moves
 * the top command to the redo stack and reverts it, and Redo moves it back and reapplies it. Every
 * stack change raises Changed, and one lock guards both stacks.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
    /// <summary>
    /// Makes it possible to save a stack of commands to be able to redo and undo
    /// </summary>
    public class CommandManager
    {
        /// <summary>
        /// The top of commandStack is the next command to undo; the top of undoneCommandStack is
        /// the next to redo.
        /// </summary>
        private Stack<ICommand> commandStack = new Stack<ICommand>();
        private Stack<ICommand> undoneCommandStack = new Stack<ICommand>();

        private readonly object _lock = new object();


        private event EventHandler _changed;
        public event EventHandler Changed
        {
            add { _changed += value; }
            remove { _changed -= value; }
        }

        public void Reset()
        {
            lock (_lock)
            {
                commandStack.Clear();
                undoneCommandStack.Clear();
                NotifyChanged();
            }
        }

        /// <summary>
        /// Subscribes so that each ExtendedPropertyChanged raised by the object is wrapped in a
        /// ChangePropertyCommand and recorded without running Do, since the change has already
        /// happened.
        /// </summary>
        public void AddAutomaticCommand(IUndoablePropertyChanged objectToHandleCommandsFor)
        {
            if (objectToHandleCommandsFor != null)
            {
                objectToHandleCommandsFor.ExtendedPropertyChanged += ExtendedPropertyChanged;
            }
        }

        public void RemoveAutomaticCommand(IUndoablePropertyChanged objectToHandleCommandsFor)
        {
            if (objectToHandleCommandsFor != null)
            {
                objectToHandleCommandsFor.ExtendedPropertyChanged -= ExtendedPropertyChanged;
            }
        }

        public string UndoDescription()
        {
            lock (_lock)
            {
                return commandStack.Count > 0 ? commandStack.Peek().GetDescription() : string.Empty;
            }
        }

        public string RedoDescription()
        {
            lock (_lock)
            {
                return undoneCommandStack.Count > 0 ? undoneCommandStack.Peek().GetDescription() : string.Empty;
            }
        }

        public bool IsUndoPossible()
        {
            lock (_lock)
            {
                return commandStack.Count > 0;
            }
        }

        public bool IsRedoPossible()
        {
            lock (_lock)
            {
                return undoneCommandStack.Count > 0;
            }
        }

        /// <summary>
        /// Do runs outside the lock, and the command is recorded only after Do returns, so a Do
        /// that throws leaves the stacks unchanged.
        /// </summary>
        public void ExecuteCommand(ICommand cmd)
        {
            cmd.Do();
            lock (_lock)
            {
                addCommand(cmd);
            }
        }

        public void Undo()
        {
            lock (_lock)
            {
                if (commandStack.Count > 0)
                {
                    // The command is pushed onto the redo stack before Undo is called, so if Undo
                    // throws it stays redoable rather than undoable; the lock is held during the
                    // call and while Changed handlers run.
                    ICommand cmd = commandStack.Pop();
                    undoneCommandStack.Push(cmd);
                    cmd.Undo();
                    NotifyChanged();
                }
            }
        }
        public void Redo()
        {
            lock (_lock)
            {
                if (undoneCommandStack.Count > 0)
                {
                    ICommand cmd = undoneCommandStack.Pop();
                    commandStack.Push(cmd);
                    cmd.Do();
                    NotifyChanged();
                }
            }
        }

        private void NotifyChanged() => _changed?.Invoke(this, EventArgs.Empty);

        private void ExtendedPropertyChanged(IUndoablePropertyChanged sender, ExtendedPropertyChangedEventArgs args)
        {
            lock (_lock)
            {
                ChangePropertyCommand cmd = new ChangePropertyCommand(sender, args);
                addCommand(cmd);
            }
        }

        private void addCommand(ICommand cmd)
        {
            // Commands that don't support undo are dropped here and leave the redo history intact;
            // any other new command clears the redo stack, because redoing after a fresh change
            // would replay outdated values.
            if (cmd.SupportsUndo())
            {
                commandStack.Push(cmd);
                undoneCommandStack.Clear();
                NotifyChanged();
            }
        }
    }
}
