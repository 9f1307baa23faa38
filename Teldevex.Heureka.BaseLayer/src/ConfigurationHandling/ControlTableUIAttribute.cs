/*
 * Class-level attribute naming the menu builder type, which the constructor requires, and an
 * optional validator type, set as a named argument and otherwise left null.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class ControlTableUIAttribute : Attribute
    {
        private Type _menuBuilderType;
        private Type _validatorType;

        public Type MenuBuilderType
        {
            get { return _menuBuilderType; }
            set { _menuBuilderType = value; }
        }

        public Type ValidatorType
        {
            get { return _validatorType; }
            set { _validatorType = value; }
        }

        public ControlTableUIAttribute(Type menuBuilderType)
        {
            _menuBuilderType = menuBuilderType;
        }
    }
}
