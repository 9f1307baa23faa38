/*
 * Tells whether a value came from a built-in default or from the database, and DefaultValue is 0.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Treatment;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public enum DataSource { DefaultValue, Database }

}
