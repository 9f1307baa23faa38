/*
 * Holds three upper volume limits, in m3sk, that split dead wood amounts into none, low and high
 * classes. Each setter passes its new value to the inherited ChangeProperty instead of assigning
 * the field. GetObjectData and the protected deserialization constructor move the same three
 * doubles under matching keys, so the type round-trips through ISerializable-based formatters.
 * Clone and Equals treat the object as a value made of those three numbers.
 */
namespace Teldevex.Heureka.DomainLayer.Recreation {
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization;
	using Properties;
	using Teldevex.Heureka.BaseLayer.CommandHandling;
	using Teldevex.Heureka.BaseLayer.ComponentModel;
	using Teldevex.Heureka.DomainLayer.Forest;

	[Serializable]
	[TypeConverter(typeof(DefaultValueObjectConverter))]
	public class DeadWoodCategoryLimits : UndoablePropertyChangedBase, ICloneable, ISerializable {
		/// <summary>
		/// Upper limits per class; RecreationControlTable starts both standing and lying limits at
		/// 1, 5 and 15.
		/// </summary>
		private double _none;
		private double _low;
		private double _high;

		public DeadWoodCategoryLimits(
			double none,
			double low,
			double high
			) {
			this._none = none;
			this._low = low;
			this._high = high;
		}

		#region Deserialization constructor
		protected DeadWoodCategoryLimits(
						  SerializationInfo info,
						  StreamingContext context) {
			// With no info the fields keep their default of zero.
			if (info == null) {
				return;
			}

			// Keys must equal those written in GetObjectData; GetValue throws
			// SerializationException when a key is absent.
			this._none = (double)info.GetValue("_none", typeof(double));
			this._low = (double)info.GetValue("_low", typeof(double));
			this._high = (double)info.GetValue("_high", typeof(double));
		}
		#endregion

		[Description("Upper volume limit for classifying plot as having no dead wood in current position, m3sk")]
		public virtual double None {
			get {
				return this._none;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._none, value);
			}
		}

		[Description("Upper volume limit for classifying plot as having low amount of dead wood in current position, m3sk")]
		public virtual double Low {
			get {
				return this._low;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._low, value);
			}
		}

		[Description("Upper volume limit for classifying plot as having high amount of dead wood in current position, m3sk")]
		public virtual double High {
			get {
				return this._high;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._high, value);
			}
		}

		public override string ToString() {
			// Limits 1, 5, 15 format as "1;5;15", using the current culture's number format.
			return string.Format("{0};{1};{2}", this._none, this._low, this._high);
		}

		public override bool Equals(object obj) {
			// Null or any other type gives false; otherwise all three values must be equal.
			if (!(obj is DeadWoodCategoryLimits)) {
				return false;
			}
			return
				this._none.Equals(((DeadWoodCategoryLimits)obj).None) &&
				this._low.Equals(((DeadWoodCategoryLimits)obj).Low) &&
				this._high.Equals(((DeadWoodCategoryLimits)obj).High);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region ICloneable Members

		public DeadWoodCategoryLimits Clone() {
			DeadWoodCategoryLimits clone = (DeadWoodCategoryLimits)this.MemberwiseClone();
			// MemberwiseClone also copies delegate fields, so handlers are cleared on the copy.
			clone.ClearEventHandlers();
			return clone;
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		#endregion

		#region ISerializable Members
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(
			SerializationInfo info,
			StreamingContext context) {
			if (info == null) {
				return;
			}

			info.AddValue("_none", this._none, typeof(double));
			info.AddValue("_low", this._low, typeof(double));
			info.AddValue("_high", this._high, typeof(double));
		}
		#endregion
	}
}
