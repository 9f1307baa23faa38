/*
 * A form whose constructor only runs the designer setup, which applies its resources. It holds no
 * controls or logic of its own.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling.UI
{
    public partial class ConfigureDefaultPathsDialog : Form
    {
        public ConfigureDefaultPathsDialog()
        {
            InitializeComponent();
        }
    }
}
