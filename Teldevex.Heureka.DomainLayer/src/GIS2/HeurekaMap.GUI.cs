using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS2
{
    public partial class HeurekaMap
    {
    }
}
