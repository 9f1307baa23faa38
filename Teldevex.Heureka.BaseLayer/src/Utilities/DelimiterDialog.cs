/*
 * Offers the first four given characters in a drop-down list with the first preselected, and
 * exposes the chosen one after the button closes the form with an OK result.
 */
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public partial class DelimiterDialog : HeurekaForms.HeurekaForm
  {
    public DelimiterDialog(char[] mostCommonChars)
    {
      InitializeComponent();
      // The caller must pass at least one character, since index 0 must exist.
      comboBox1.DataSource = mostCommonChars.Take(4).ToList();
      comboBox1.SelectedIndex = 0;
    }

    public char SelectedDelimiter
    {
      get
      {
        return (char)comboBox1.SelectedValue;
      }
    }

    private void button1_Click(object sender, System.EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.OK;
      Close();
    }
  }
}
