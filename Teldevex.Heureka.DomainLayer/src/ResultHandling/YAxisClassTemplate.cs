/*
 * Contract for y-axis templates that read a value from a treatment unit, optionally for one
 * species group, and supply a name, label and unit for display.
 */
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Linq.Expressions;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ResultHandling;

public abstract class YAxisClassTemplate : IAxisTemplate
{
	public abstract IAxisTemplate MeanValueOverAxis { get; }
	public abstract string Name { get; }
	/// <summary>
	/// The single-argument overload forwards with a null species, so callers with no species get
	/// the override's null-species result.
	/// </summary>
	public object GetValue( TreatmentUnitEntity treatmentUnit ) => GetValue(treatmentUnit, null);
	public abstract object GetValue( TreatmentUnitEntity treatmentUnit, SpeciesGroupCode? species );
	public abstract Expression<Func<TreatmentUnitEntity, object>>[] Properties { get; }
	public abstract string AxisLabel { get; }
	public abstract string Unit { get; }
}
