using System;


namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    /// <summary>
    /// Used for the control table Class in the extended property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ControlTableAttribute : Attribute
    {
        private bool _defaultCategoryOnly;
        private bool _userEditable;
        private bool _addAutomatically;
        private ControlCategoryType _category;
        private bool _excludeInRegwise;

        /// <summary>
        /// Defaults: editable, added automatically, not limited to the default category,
        /// ControlCategory type, and included in exports.
        /// </summary>
        public ControlTableAttribute()
        {
            this.DefaultCategoryOnly = false;
            this.UserEditable = true;
            this.AddAutomatically = true;
            _category = ControlCategoryType.ControlCategory;
        }

        public bool AddAutomatically
        {
            get { return _addAutomatically; }
            set { _addAutomatically = value; }
        }


        public bool DefaultCategoryOnly
        {
            get { return _defaultCategoryOnly; }
            set { _defaultCategoryOnly = value; }
        }

        public ControlCategoryType Category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// Be allowed to edit the control table from the property grid
        /// </summary>
        public bool UserEditable
        {
            get { return _userEditable; }
            set { _userEditable = value; }
        }
        /// <summary>
        /// Exclude in regwise exports. That means the user will have to edit this in Heureka but the columns
        /// will not be exported to regwise. Typical example: Name columns and regwise columns
        /// </summary>
        public bool ExcludeInRegwise
        {
            get { return _excludeInRegwise; }
            set { _excludeInRegwise = value; }
        }
    }
}
