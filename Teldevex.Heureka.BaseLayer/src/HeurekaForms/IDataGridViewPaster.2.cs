/*
 * Declares a helper that appends an empty row to the given grid.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public interface IDataGridViewPaster
    {
        void AddEmptyRow(DataGridView sender);
    }
}
