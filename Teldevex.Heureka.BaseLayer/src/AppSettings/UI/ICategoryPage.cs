/*
 * Lets a settings category expose the Windows Forms control that shows its page.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
    public interface ICategoryPage
    {
        Control CategoryPageControl { get; }
    }
}
