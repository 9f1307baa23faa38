/*
 * Records one property change of an IUndoablePropertyChanged object as a command. Do writes the
 * captured new value and Undo writes the old one, each through the property's public setter found
 * by reflection and bracketed by the sender's BeginUndo and EndUndo calls.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
    public class ChangePropertyCommand : ICommand
    {
        private readonly IUndoablePropertyChanged _sender;
        private readonly ExtendedPropertyChangedEventArgs _args;

        public ChangePropertyCommand(IUndoablePropertyChanged sender, ExtendedPropertyChangedEventArgs args)
        {
            _sender = sender;
            _args = args;
        }

        public void Do() => changeSenderValue(_args.NewValue);

        public void Undo() => changeSenderValue(_args.OldValue);

        /// <summary>
        /// Looks up the property named by _args.Method and yields null when no such property or no
        /// public setter exists.
        /// </summary>
        private MethodInfo getMethodInfo() => _sender.GetType().GetProperty(_args.Method)?.GetSetMethod();

        public string GetDescription()
        {
            var att = (DescriptionAttribute)Attribute.GetCustomAttribute(_sender.GetType(), typeof(DescriptionAttribute));
            return $"Change {_args.Method} in {att?.Description ?? _sender.GetType().Name}";
        }
        public bool SupportsUndo() => true;

        private void changeSenderValue(object value)
        {
            try
            {
                // EndUndo sits in finally, so it runs even if the setter throws; with no setter
                // nothing is written, but both calls still happen.
                _sender.BeginUndo();
                var methodInfo = getMethodInfo();
                if (methodInfo != null)
                {
                    methodInfo.Invoke(_sender, new object[] { value });
                }
            }
            finally
            {
                _sender.EndUndo();
            }
        }
    }
}
