/*
 * Holds the five coefficients of the thinning priority score: Alfa for dominant height, Beta for
 * site index, Gamma1 and Gamma2 as deciduous-share weights, and DeciduousLimit as the share that
 * selects between them. Setters go through ChangeProperty, so edits pass through the undoable
 * property-change base. Copies are made field by field through the copy constructor or Clone.
 * Serialization writes each field under its own name, and the private constructor reads those same
 * names back.
 */
using System;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
	[Serializable()]
	[TypeConverter(typeof(DefaultValueObjectConverter))]
	[Editor(typeof(ThinningPriorityEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public class ThinningPriority : UndoablePropertyChangedBase, ICloneable, ISerializable
	{
		private double _alfa;
		private double _beta;
		private double _gamma1;
		private double _gamma2;
		private double _deciduousLimit;

		public ThinningPriority(double alfa, double beta, double gamma1, double gamma2, double deciduousLimit)
		{
			_alfa = alfa;
			_beta = beta;
			_gamma1 = gamma1;
			_gamma2 = gamma2;
			_deciduousLimit = deciduousLimit;
		}

		public ThinningPriority(ThinningPriority original)
		{
			_alfa = original.Alfa;
			_beta = original.Beta;
			_gamma1 = original.Gamma1;
			_gamma2 = original.Gamma2;
			_deciduousLimit = original.DeciduousLimit;
		}

		/// <summary>
		/// With null info every coefficient stays zero; the key names must match those written in
		/// GetObjectData.
		/// </summary>
		private ThinningPriority(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				_alfa = (double)info.GetValue("_alfa", typeof(double));
				_beta = (double)info.GetValue("_beta", typeof(double));
				_gamma1 = (double)info.GetValue("_gamma1", typeof(double));
				_gamma2 = (double)info.GetValue("_gamma2", typeof(double));
				_deciduousLimit = (double)info.GetValue("_deciduousLimit", typeof(double));
			}
		}
		[Description("Dominant Height Coefficient (Alfa)")]
		[DefaultValue(-0.01)]
		public double Alfa
		{
			get { return _alfa; }
			set { ChangeProperty(ref _alfa, value, "Alfa"); }
		}
		[Description("Site Index Coefficient (Beta)")]
		[DefaultValue(0.01)]
		public double Beta
		{
			get { return _beta; }
			set { ChangeProperty(ref _beta, value, "Beta"); }
		}
		[Description("Deciduous Proportion Coefficient 1 (Gamma1)")]
		[DefaultValue(0d)]
		public double Gamma1
		{
			get { return _gamma1; }
			set { ChangeProperty(ref _gamma1, value, "Gamma1"); }
		}
		[Description("Deciduous Proportion Coefficient 2 (Gamma2)")]
		[DefaultValue(0.1)]
		public double Gamma2
		{
			get { return _gamma2; }
			set { ChangeProperty(ref _gamma2, value, "Gamma2"); }
		}
		/// <summary>
		/// The ThinningPlanner priority score compares the broadleaf share of basal area with this
		/// value: below it Gamma2 is applied, and at or above it Gamma1 is applied.
		/// </summary>
		[Description("Deciduous Limit (%), if below this limit coefficient Gamma1 will be used, otherwise coefficient Gamma2 will be used")]
		[DefaultValue(0.7)]
		[TypeConverter(typeof(PercentTypeConverter))]
		public double DeciduousLimit
		{
			get { return _deciduousLimit; }
			set { ChangeProperty(ref _deciduousLimit, value, "DeciduousLimit"); }
		}

		public override string ToString()
		{
			return string.Format("{0}; {1}; {2}; {3}; {4}", _alfa, _beta, _gamma1, _gamma2, _deciduousLimit);
		}
		/// <summary>
		/// Two instances are equal only when all five coefficients match exactly as doubles; any
		/// non-ThinningPriority object compares unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is ThinningPriority))
				return false;

			return (_alfa == ((ThinningPriority)obj)._alfa)
				&& (_beta == ((ThinningPriority)obj)._beta)
				&& (_gamma1 == ((ThinningPriority)obj)._gamma1)
				&& (_gamma2 == ((ThinningPriority)obj)._gamma2)
				&& (_deciduousLimit == ((ThinningPriority)obj)._deciduousLimit);
				
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns an independent copy, so edits to the clone do not change this instance.
		/// </summary>
		public ThinningPriority Clone()
		{
			return new ThinningPriority(this);
		}
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#region ISerializable Members

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				info.AddValue("_alfa", _alfa, typeof(double));
				info.AddValue("_beta", _beta, typeof(double));
				info.AddValue("_gamma1", _gamma1, typeof(double));
				info.AddValue("_gamma2", _gamma2, typeof(double));
				info.AddValue("_deciduousLimit", _deciduousLimit, typeof(double));
			}
		}
		#endregion
	}
}
