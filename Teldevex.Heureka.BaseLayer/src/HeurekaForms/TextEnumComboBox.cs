/*
 * The value a TextAndComboBoxEditingControl hands its grid cell: the typed text and the enum
 * combo box whose selected values go with it.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class TextEnumComboBox
    {
        public TextEnumComboBox(string text, EnumComboBox enumComboBox)
        {
            Text = text;
            EnumComboBox = enumComboBox;
        }

        public string Text { get; set; }

        public EnumComboBox EnumComboBox { get; }
    }
}
