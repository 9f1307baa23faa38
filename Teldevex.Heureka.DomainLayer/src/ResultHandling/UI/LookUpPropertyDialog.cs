/*
 * Shows the definitions of a look-up property (for example the control categories or forest
 * domains a result column refers to) as stored for one simulation, in a LookUpPropertyControl.
 */
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class LookUpPropertyDialog : HeurekaForm
    {
        public LookUpPropertyDialog(Simulation simulation, PropertyInfo property)
        {
            var lookUpPropertyControl = new LookUpPropertyControl { Dock = DockStyle.Fill };
            var closeButton = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(lookUpPropertyControl);
            Controls.Add(closeButton);
            AcceptButton = closeButton;
            Text = property.Name;
            StartPosition = FormStartPosition.CenterParent;
            lookUpPropertyControl.LoadProperty(simulation, property);
        }
    }
}
