using System.Data;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// An axis class that wants customization of no class, the classes are already in the points of the coordinates so there is no
    /// need to have a class width. The points already consist of the class
    /// </summary>
    public class AxisClass
    {
        public double X;
        public double Y;
        public string AxisLabel;
    }

    /// <summary>
    /// Class containing necessary information to allow the user to select X axis. 
    /// </summary>
    public abstract class XAxisClassTemplate : IAxisTemplate
    {
        /// <summary>
        /// Default minimum value on the axis
        /// </summary>
        public abstract int DefaultMinValue { get; }
        /// <summary>
        /// Default class width value
        /// </summary>
        public abstract int DefaultClassWidth { get; }
        /// <summary>
        /// Default number of classes
        /// </summary>
        public abstract int DefaultNumClasses { get; }
        /// <summary>
        /// Whether this is a customizable class width
        /// </summary>
        public virtual bool CustomizableClassWidth => true;

        /// <summary>
        /// The name of the axis template
        /// </summary>
        public abstract string Name { get;  }

        /// <summary>
        /// Inherited from Base class. Get this axis' value from row.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public abstract object GetValue(DataRow row);


        /// <summary>
        /// Inherited from Base class. Get the properties used for this axis. Can be used in queries for getting more complex values.
        /// </summary>
        /// <returns></returns>
        public abstract PropertyInfo[] Properties { get; }

        /// <summary>
        /// Inherited from Base class. The axis label.
        /// </summary>
        public abstract string AxisLabel { get; }


        /// <summary>
        /// Return the actual classes marked for this axis class in some meaningful way.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public virtual AxisClass[] GetClasses(ClassWidthSettings settings)
        {
            // NumClasses sets the array length, so zero gives an empty axis and a negative value
            // throws.
            AxisClass[] c = new AxisClass[settings.NumClasses];
            for (int i = 0; i < settings.NumClasses; i++)
            {
                // Class i starts at MinValue + ClassWidth * i. With MinValue 1, width 10 and 3
                // classes, the starts are 1, 11 and 21, labelled "1-", "11-" and "21-". Only the
                // lower bound goes into the label, since the next class's start is its upper
                // bound.
                int val = settings.MinValue + settings.ClassWidth * i;
                c[i] = new AxisClass { AxisLabel = val + "-", X = val };
            }
            return c;
        }

        /// <summary>
        /// Return the index for the axis class x belongs to. Returns -1 if not part of any axis class.
        /// </summary>
        /// <param name="value">The class' value on this axis class</param>
        /// <param name="settings">The width settings used when displaying the info.</param>
        /// <returns></returns>
        public virtual int GetIndexForClassValue(object value, ClassWidthSettings settings)
        {
            // Only a boxed double passes this cast. A boxed int or decimal fails it and returns
            // -1, even when its value is numeric.
            var doubleVal = value as double?;
            if (doubleVal == null) return -1;

            // Values below MinValue clamp into class 0 and values past the last class clamp into
            // class NumClasses - 1, so a double value never returns -1. With MinValue 1 and
            // ClassWidth 10, the value 25 gives (25 - 1) / 10 = 2.4, which truncates to 2.
            return HMath.MinMax(0, (int)(((double)doubleVal - settings.MinValue) / settings.ClassWidth), settings.NumClasses - 1);
        }

        /// <summary>
        /// Gets the unit of the axis
        /// </summary>
        public virtual string Unit => null;

        /// <summary>
        /// Whether this axis needs a specific class for missing/null values
        /// </summary>
        public virtual bool IncludeMissingValuesClass => false;

        /// <summary>
        /// Returns the name of this axis.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }
    }
    
    /// <summary>
    /// Class containing necessary information to allow the user to select a Y axis.
    /// </summary>
    public abstract class YAxisClassTemplate : IAxisTemplate
    {
        /// <summary>
        /// Gets the mean value over X axis
        /// </summary>
        public abstract IAxisTemplate MeanValueOverAxis { get; }

        /// <summary>
        /// The name of the axis template
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Inherited from Base class. Get this axis' value from row.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="species"></param>
        /// <returns></returns>
        public abstract object GetValue(DataRow row, SpeciesGroupCode? species);
        public object GetValue(DataRow row)
        {
            return GetValue(row, null);
        }

        /// <summary>
        /// Inherited from Base class. Get the properties used for this axis. Can be used in queries for getting more complex values.
        /// </summary>
        /// <returns></returns>
        public abstract PropertyInfo[] Properties { get; }

        /// <summary>
        /// Inherited from Base class. The axis label.
        /// </summary>
        public abstract string AxisLabel { get; }

        /// <summary>
        /// Gets the unit of the axis
        /// </summary>
        public abstract string Unit { get; }
    }

    /// <summary>
    /// Alternative base class for class width axis. Adds an extra leading zeroclass for the axis
    /// </summary>
    public abstract class AdditionalZeroClassAxisTemplate : XAxisClassTemplate
    {
        /// <summary>
        /// Return the actual classes marked for this axis class in some meaningful way.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public override AxisClass[] GetClasses(ClassWidthSettings settings)
        {
            // The bare-land class is prepended only when MinValue is above zero. With a MinValue
            // of 0 or less, the first base class already starts at or below zero and covers it.
            if (settings.MinValue > 0)
            {
                AxisClass[] baseClasses = base.GetClasses(settings);
                AxisClass[] res = new AxisClass[baseClasses.Length + 1];
                for (int i = 0; i < baseClasses.Length; i++)
                {
                    // Base classes shift one place to the right so that index 0 is free for the
                    // bare-land class. This matches the +1 added in GetIndexForClassValue.
                    res[i + 1] = baseClasses[i];
                }
                res[0] = new AxisClass
                {
                    AxisLabel = Resources.AdditionalZeroClassAxisTemplate_Bareland,
                    X = 0
                };
                return res;
            }
            else
            {
                return base.GetClasses(settings);
            }
        }

        /// <summary>
        /// Return the index for the axis class x belongs to. Returns -1 if not part of any axis class.
        /// </summary>
        /// <param name="value">The class's value on this axis class</param>
        /// <param name="settings">The width settings used when displaying the info.</param>
        /// <returns></returns>
        public override int GetIndexForClassValue(object value, ClassWidthSettings settings)
        {
            // A null value falls through to index 0, so missing values are counted in the first
            // class rather than returning -1.
            if (value != null)
            {
                if (settings.MinValue > 0)
                {
                    var doubleVal = value as double?;
                    if (doubleVal == null) return -1; // unable to cast this axis class

                    // Values at or below double.Epsilon, including zero and negatives, skip this
                    // branch and land in the bare-land class at index 0. Larger values are shifted
                    // past it. A value such as 0.5 that falls below MinValue 1 clamps to base
                    // class 0 and so lands at index 1.
                    if (doubleVal > double.Epsilon)
                    {
                        return base.GetIndexForClassValue(value, settings) + 1;
                    }
                }
                else
                {
                    // With no bare-land class the index is not shifted, but a null value still
                    // returns 0 instead of -1.
                    return base.GetIndexForClassValue(value, settings);
                }
            }
            return 0;
        }

        /// <summary>
        /// Default minimum value on the axis
        /// </summary>
        public override int DefaultMinValue => 1;
        /// <summary>
        /// Default class width value
        /// </summary>
        public override int DefaultClassWidth => 10;
        /// <summary>
        /// Default number of classes
        /// </summary>
        public override int DefaultNumClasses => 10;
    }

    /// <summary>
    /// No validation takes place here. GetIndexForClassValue divides by ClassWidth, so a ClassWidth
    /// of 0 produces an infinite or NaN quotient before the clamp.
    /// </summary>
    public struct ClassWidthSettings
    {
        public int MinValue;
        public int NumClasses;
        public int ClassWidth;

        public ClassWidthSettings(int minValue, int numClasses, int classWidth)
        {
            MinValue = minValue;
            NumClasses = numClasses;
            ClassWidth = classWidth;
        }
    }
}
