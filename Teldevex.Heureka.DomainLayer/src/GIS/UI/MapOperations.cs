/*
 * Map interaction modes; None is first, so it takes the default value zero.
 */
using System.Windows.Forms;
using Microsoft.SqlServer.Types;
using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	public enum MapOperations { None, Pan, ZoomIn, ZoomOut, SelectItem, SelectArea }
}
