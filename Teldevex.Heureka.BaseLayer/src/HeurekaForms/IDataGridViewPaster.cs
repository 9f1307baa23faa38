/*
 * Adds an empty row to the DataGridView passed as sender.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public interface IDataGridViewPaster
    {
        void AddEmptyRow(DataGridView sender);
    }
}
