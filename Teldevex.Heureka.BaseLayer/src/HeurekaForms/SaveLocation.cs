/*
 * Chooses whether something is saved with the project or saved globally.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum SaveLocation
    {
        Project,
        Global
    }
}
