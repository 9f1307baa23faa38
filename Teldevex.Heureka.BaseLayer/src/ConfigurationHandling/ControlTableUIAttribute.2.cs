/*
 * Class-level marker for control tables that names a menu builder type, required by the
 * constructor, and an optional validator type set as a named argument.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ControlTableUIAttribute:Attribute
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
    

        /// <summary>
        /// The validator type stays null unless given as a named argument.
        /// </summary>
        public ControlTableUIAttribute(Type menuBuilderType)
        {
            _menuBuilderType = menuBuilderType;
        }
        
    }
}
