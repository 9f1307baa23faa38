/*
 * Base for x-axis templates that split treatment-unit values into equal-width classes set by
 * ClassWidthSettings. GetClasses builds the class list and GetIndexForClassValue places a value in
 * it, so both must get the same settings for indexes to match classes.
 */
using Teldevex.Heureka.DomainLayer;
using System;
using System.Linq.Expressions;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.ResultHandling;

public abstract class XAxisClassTemplate : IAxisTemplate
{

	public abstract int DefaultMinValue { get; }
	public abstract int DefaultClassWidth { get; }
	public abstract int DefaultNumClasses { get; }
	public abstract string Name { get; }

	public abstract object GetValue( TreatmentUnitEntity treatmentUnit );
	public abstract Expression<Func<TreatmentUnitEntity, object>>[] Properties { get; }
	public abstract string AxisLabel { get; }

	public virtual bool CustomizableClassWidth => true;

	public virtual AxisClass[] GetClasses( ClassWidthSettings settings )
	{
		AxisClass[] retval = new AxisClass[settings.NumClasses];
		for( int i = 0; i < settings.NumClasses; i++ )
		{
			// Class i starts at MinValue + ClassWidth * i, so min 1, width 10 and three classes
			// give the labels 1-, 11- and 21-.
			var value = settings.MinValue + settings.ClassWidth * i;
			retval[i] = new AxisClass {AxisLabel=value+"-", X=value};
		}
		return retval;
	}

	public virtual int GetIndexForClassValue( object value, ClassWidthSettings settings )
	{
		if( !( value is double ) )
			return -1;

		// Only boxed doubles are placed. For example, (25 - 1) / 10 = 2.4 truncates to index 2,
		// and the result is passed to HMath.MinMax with bounds 0 and NumClasses - 1.
		return HMath.MinMax( 0, ( int )( ( ( ( double )value ) - settings.MinValue ) / settings.ClassWidth ), settings.NumClasses - 1 );
	}

	public virtual string Unit => null;

	public virtual bool IncludeMissingValuesClass => false;

	public override string ToString()
	{
		return Name;
	}
}
