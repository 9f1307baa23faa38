using System;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer
{
	/// <summary>
	/// Control table for treatment program generation performance.
	/// </summary>
	/// <remarks>
	/// <para>The <c>PerformanceControlTable</c> sets how Heureka performs the treatment 
	/// program generation as for number of threads and number of prediction units used.</para>
	/// <para>
	/// The <see cref="ReducePredictionUnits"/> can be set to reduce the number of prediction units used in the simulation. In order to
	/// limit the reduction, <see cref="MaxPredictionUnits"/> can be set.
	/// </para>
	/// </remarks>
	public class PerformanceControlTable : ControlTable, ICloneable
	{
		private int _maxPredUnits;
		private double _PredUnitPercentage;
		private bool _reducePredictionUnits;
		private int _numberOfThreads;

		/// <summary>
		/// Creates the control table.
		/// </summary>
		public PerformanceControlTable()
		{
		}


		/// <summary>
		/// When running a project, this setting decides whether the number of 
		/// prediction units should be reduced in order to enhance the speed of analyzes.
		/// </summary>
		[Description("Reduce number of Prediction Units used in calculations")]
		[Category("Program Generation Performance")]
		[DefaultValue(true)]
		[DisplayName("Reduce Number of Prediction Units")]
        [Obsolete]
        public bool ReducePredictionUnits
		{
			get { return _reducePredictionUnits; }
			set { ChangeProperty(ref _reducePredictionUnits, value, "ReducePredictionUnits"); }
		}


		/// <summary>
		/// Max number of <c>PredictionUnit</c> remaining after the reduction. Indicates 
		/// upperlimit for <see cref="PredictionUnitPercentage"/>.
		/// </summary>
		[Description("Max number of Prediction Units to remain after reduction. Indicates upperlimit for PredictionUnitPercentage.")]
		[Category("Program Generation Performance")]
		[DefaultValue(20)]
		[DisplayName("Max Number of Prediction Units After Reduction")]
        [Obsolete]
        public int MaxPredictionUnits
		{
			get { return _maxPredUnits; }
			set { ChangeProperty(ref _maxPredUnits, value, "MaxPredictionUnits"); }
		}


		/// <summary>
		/// The percentage of <c>PredictionUnit</c> objects remaining after the reduction.
		/// </summary>
		/// <value>
		/// The percentage, stored as 0.0 - 1.0 where 1 is 100 percent.
		/// </value>
		/// <exception cref="ArgumentOutOfRangeException">if the value is less than 0 or greater than 1.</exception>
		[Description("Percentage of Prediction Units to remain after reduction (0-100). 40 = 40% remains")]
		[Category("Program Generation Performance")]
		[DefaultValue(1.0)]
		[TypeConverter(typeof(PercentTypeConverter))]
		[DisplayName("Proportion of Prediction Units After Reduction")]
        [Obsolete]
        public double PredictionUnitPercentage
		{
			get { return _PredUnitPercentage; }
			set 
			{
				// The value is a fraction from 0 to 1, so 0.4 keeps 40% of the prediction units.
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("PredUnitPercentage must be between 0 and 100");
				}
				ChangeProperty(ref _PredUnitPercentage, value, "PredictionUnitPercentage"); 
			}
		}

		/// <summary>
		/// The number of threads started when generating treatment programs. If this value is 0 the number of processor
		/// cores in the computer is used.
		/// </summary>
		[Description("Number of threads to create for treatment program generation. If this value is 0 the number of processor cores in your computer will be used.")]
		[Category("Program Generation Performance")]
		[DefaultValue(0)]
		[DisplayName("Number of Threads")]
        [Obsolete]
        public int NumberOfThreads
		{
			get { return _numberOfThreads; }
			set 
			{
				// Zero is allowed and means one thread per processor core.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", "NumberOfThreads must be 0 or greater");
				}
			    ChangeProperty(ref _numberOfThreads, value, "NumberOfThreads"); 
			}
		}

		/// <summary>
		/// Clones the object.
		/// </summary>
		public PerformanceControlTable Clone()
		{
			// MemberwiseClone also copies the change-notification subscribers.
			PerformanceControlTable copy = (PerformanceControlTable)this.MemberwiseClone();
			// Clears the handlers so that editing the copy does not notify listeners of the
			// original.
			copy.ClearEventHandlers();
			return copy;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public override int GetLatestVersion()
		{
			// Returns the schema version of this control table.
			return 1;
		}

	}//class
}//namespace
