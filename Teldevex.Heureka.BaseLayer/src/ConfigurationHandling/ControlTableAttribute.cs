/*
 * Class-level marker holding flags for how a control table type is handled. Without explicit
 * values a table is user-editable, added automatically, not limited to the default category, in
 * ControlCategory, and not excluded in Regwise, since the last flag keeps the Boolean default of
 * false.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class ControlTableAttribute : Attribute
    {
        private Boolean _defaultCategoryOnly;
        private Boolean _userEditable;
        private Boolean _addAutomatically;
        private ControlCategoryType _category;
        private Boolean _excludeInRegwise;

        public ControlTableAttribute()
        {
            DefaultCategoryOnly = false;
            UserEditable = true;
            AddAutomatically = true;
            // Assigns the field directly, which has the same effect as the Category setter.
            _category = ControlCategoryType.ControlCategory;
        }

        public Boolean AddAutomatically
        {
            get { return _addAutomatically; }
            set
            {
                _addAutomatically = value;
            }
        }

        public Boolean DefaultCategoryOnly
        {
            get { return _defaultCategoryOnly; }
            set
            {
                _defaultCategoryOnly = value;
            }
        }

        public ControlCategoryType Category
        {
            get { return _category; }
            set
            {
                _category = value;
            }
        }

        public Boolean UserEditable
        {
            get { return _userEditable; }
            set
            {
                _userEditable = value;
            }
        }
        public Boolean ExcludeInRegwise
        {
            get { return _excludeInRegwise; }
            set
            {
                _excludeInRegwise = value;
            }
        }
    }
}
