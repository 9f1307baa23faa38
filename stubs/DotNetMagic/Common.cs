// Replacement for the Crownwood DotNetMagic library, written from the program's calls (not the
// library's code): the visual style that the forms and controls pass down, the form it is set on,
// and the namespaces that the program imports without using anything from them.
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Common
{
    /// <summary>The look a form or control asks for; the replacement draws every style alike.</summary>
    public enum VisualStyle
    {
        IDE,
        IDE2005,
        Plain,
        Office2003,
        Office2007,
        Office2007Blue,
        Office2007Silver,
        Office2007Black,
        VS2005
    }
}

namespace Crownwood.DotNetMagic.Forms
{
    /// <summary>A form that carries a visual style.</summary>
    public class DotNetMagicForm : Form
    {
        public virtual Common.VisualStyle Style { get; set; }
    }
}

namespace Crownwood.DotNetMagic.Menus
{
    // ImportDialog imports this namespace and uses nothing from it; a namespace exists only
    // through a type.
    internal static class NamespaceMarker { }
}

namespace DotNetMagic2025.Controls.PanelsEx
{
    // PostgresConfigurationPanel imports this namespace of the library's newer line and uses
    // nothing from it.
    internal static class NamespaceMarker { }
}
