using System.Data;

using Teldevex.Heureka.DomainLayer.Common;
using Teldevex.Heureka.BaseLayer.Localization;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
  /// <summary>
  /// One axis of a result chart; GetValue pulls this axis's value from a result row.
  /// </summary>
  public interface IAxisTemplate
  {
    #region properties

    /// <summary>
    /// Localizable marks display text that is translated; GetValue does not depend on it.
    /// </summary>
    [Localizable(true)]
    string Name { get; }

    object GetValue(DataRow row);
    PropertyInfo[] Properties { get; }

    [Localizable(true)]
    string AxisLabel { get; }

    [Localizable(true)]
    string Unit { get; }

    #endregion
  }
}
