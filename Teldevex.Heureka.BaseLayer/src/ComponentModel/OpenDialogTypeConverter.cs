/*
 * Shows an object-valued property as read-only text in the property grid. It replaces the
 * expandable converter of the value's type: the plain TypeConverter converts to text only and
 * offers no sub-properties, so the value is changed only through the property's dialog editor.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public class OpenDialogTypeConverter : TypeConverter
	{
	}
}
