namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    /// <summary>
    /// Wraps an EnumComboBox.
    /// </summary>
    public class DataGridViewEnumComboBox
    {
        private EnumComboBox _comboBox;

        /// <summary>
        /// Initializes a new instance of the DataGridViewEnumComboBox class.
        /// </summary>
        /// <param name="comboBox">Combo box to wrap</param>
        public DataGridViewEnumComboBox(EnumComboBox comboBox)
        {
            // The reference is stored as given; a null argument is kept and is then returned by
            // ComboBox.
            this._comboBox = comboBox;
        }

        /// <summary>
        /// Gets the wrapped EnumComboBox
        /// </summary>
        public EnumComboBox ComboBox
        {
            // Returns the same instance passed to the constructor, so changes made through it
            // affect the caller's combo box.
            get { return this._comboBox; }
        }
    }
}
