/*
 * Puts a bare-land class at X = 0 in front of the equal-width classes whenever MinValue is above
 * zero, and shifts every computed index by one to match. Null values always map to index 0. The
 * defaults are min 1, width 10 and ten classes.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public abstract class AdditionalZeroClassAxisTemplate : XAxisClassTemplate
	{
		public override AxisClass[] GetClasses(ClassWidthSettings settings)
		{
			// With the defaults this gives eleven classes: bare land, then 1-, 11- up to 91-.
			if( settings.MinValue > 0 ) // See workaround for bug: 1 / 15741
			{
				AxisClass[] classesBase = base.GetClasses(settings);
				AxisClass[] classes = new AxisClass[classesBase.Length + 1];
				for( int i = 0; i < classesBase.Length; i++ )
					classes[i + 1] = classesBase[i];

				classes[0] = new AxisClass { AxisLabel = Resources.AdditionalZeroClassAxisTemplate_Bareland, X = 0 };
				return classes;
			}
			return base.GetClasses(settings);
		}

		public override int GetIndexForClassValue(object value, ClassWidthSettings settings)
		{
			if( value != null )
			{
				// See workaround for bug: 1 / 15741
				if( settings.MinValue > 0 )
				{
					double valueAsNumber;
					// Floats are accepted here and widened, while the base method takes only
					// doubles.
					if( ( value is double ) || ( value is float ) )
						valueAsNumber = Convert.ToDouble(value);
					else
						return -1;

					// Zero and negative values fall into the bare-land class. A value of 25 with
					// the defaults gets base index 2 plus one, which is 3.
					if( valueAsNumber > double.Epsilon )
						return base.GetIndexForClassValue(valueAsNumber, settings) + 1;
					else
						return 0; // Return the index of the artificial zero class
				}
				return base.GetIndexForClassValue(value, settings); // Default bahaviour
			}
			else
				return 0; // Values that are null are considered bareland
		}

		public override int DefaultMinValue { get { return 1; } }
		public override int DefaultClassWidth { get { return 10; } }
		public override int DefaultNumClasses { get { return 10; } }
	}
}
