/*
 * Identifies an image by pairing an ImageList with an index into it.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public interface IContentImage
    {
        ImageList ImageList { get; }
        int ImageIndex { get; }
    }
}
