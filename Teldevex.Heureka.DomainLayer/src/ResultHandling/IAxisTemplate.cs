using System.Linq.Expressions;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;


using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
  /// <summary>
  /// One axis of a result chart; GetValue pulls this axis's value from a treatment unit.
  /// </summary>
  public interface IAxisTemplate
  {
    #region properties

    /// <summary>
    /// Localizable marks display text that is translated; GetValue does not depend on it.
    /// </summary>
    [Localizable(true)]
    string Name { get; }

    object GetValue(TreatmentUnitEntity treatmentUnit);
    Expression<Func<TreatmentUnitEntity, object>>[] Properties { get; }

    [Localizable(true)]
    string AxisLabel { get; }

    [Localizable(true)]
    string Unit { get; }

    #endregion
  }
}
