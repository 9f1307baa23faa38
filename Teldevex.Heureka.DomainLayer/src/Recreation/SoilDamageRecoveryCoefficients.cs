/*
 * Holds four negative recovery coefficients for soil damage from stump extraction, final felling
 * with and without soil preparation, and thinning. Each setter rejects zero or positive values
 * before passing the value to the inherited ChangeProperty, while the constructors assign fields
 * directly without that check. GetObjectData and the deserialization constructor use the same four
 * keys, two of which differ from the field names. Clone and Equals treat the object as a value of
 * its four numbers.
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
	public class SoilDamageRecoveryCoefficients : UndoablePropertyChangedBase, ICloneable, ISerializable {
		private double _stumpExtraction;
		private double _finalFellingWithSoilPreperation;
		/// <summary>
		/// Backs the FinalFelling property.
		/// </summary>
		private double _finalFinalNoSoilPrep;
		private double _thinning;
		/// <summary>
		/// RemaingDamage(t) = Damage(0)/exp(-C*t)
		///     where
		///     t = year, 
		///		t0 = operation year,
		///		C = coefficient, and
		///		Damage = Damage caused by the operation at time t0
		/// </summary>
		public SoilDamageRecoveryCoefficients(
			double stumpExtraction,
			double finalFellingWithSoilPreperation,
			double finalFinalNoSoilPrep,
			double thinning
			) {
			this._stumpExtraction = stumpExtraction;
			this._finalFellingWithSoilPreperation = finalFellingWithSoilPreperation;
			this._finalFinalNoSoilPrep = finalFinalNoSoilPrep;
			this._thinning = thinning;
		}

		/// <summary>
		/// With the formula above a negative C makes exp(-C*t) grow with t, so remaining damage
		/// falls: for the default -0.1 after 10 years, Damage(0)/exp(1) leaves about 37% of the
		/// damage.
		/// </summary>
		[Description("Recovery coefficent (< 0) for stump extraction")]
		[DefaultValue(-0.1)]
		[DisplayName("Stump Extraction")]
		public double StumpExtraction {
			get {
				return this._stumpExtraction;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				// Zero is rejected too; C = 0 would give exp(0) = 1 and no recovery at all.
				if (value >= 0) {
					throw new ArgumentOutOfRangeException(Resources.Msg_val_must_be_less_than_zero);
				}

				this.ChangeProperty(ref this._stumpExtraction, value);
			}
		}

		[Description("Recovery coefficent (<0) for soil preparation")]
		[DefaultValue(-0.2)]
		[DisplayName("Soil Preparation")]
		public double FinalFellingWithSoilPreperation {
			get {
				return this._finalFellingWithSoilPreperation;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				if (value >= 0) {
					throw new ArgumentOutOfRangeException(Resources.Msg_val_must_be_less_than_zero);
				}

				this.ChangeProperty(ref this._finalFellingWithSoilPreperation, value);
			}
		}

		[Description("Recovery coefficent (< 0)for final felling")]
		[DefaultValue(-0.23)]
		[DisplayName("Final Felling")]
		public double FinalFelling {
			get {
				return this._finalFinalNoSoilPrep;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				if (value >= 0) {
					throw new ArgumentOutOfRangeException(Resources.Msg_val_must_be_less_than_zero);
				}

				this.ChangeProperty(ref this._finalFinalNoSoilPrep, value);
			}
		}

		[Description("Recovery coefficent (< 0) for final felling")]
		[DefaultValue(-0.3)]
		[DisplayName("Thinning")]
		public virtual double Thinning {
			get {
				return this._thinning;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				if (value >= 0) {
					throw new ArgumentOutOfRangeException(Resources.Msg_val_must_be_less_than_zero);
				}

				this.ChangeProperty(ref this._thinning, value);
			}
		}

		public override string ToString() {
			// Defaults format as "-0.1;-0.2;-0.23", using the current culture's number format.
			return string.Format("{0};{1};{2}", this._stumpExtraction, this._finalFellingWithSoilPreperation, this._finalFinalNoSoilPrep);
		}

		public override bool Equals(object obj) {
			// Null or another type gives false; all four values must match.
			if (!(obj is SoilDamageRecoveryCoefficients)) {
				return false;
			}
			return
				this._stumpExtraction.Equals(((SoilDamageRecoveryCoefficients)obj).StumpExtraction) &&
				this._finalFellingWithSoilPreperation.Equals(((SoilDamageRecoveryCoefficients)obj).FinalFellingWithSoilPreperation) &&
				this._finalFinalNoSoilPrep.Equals(((SoilDamageRecoveryCoefficients)obj).FinalFelling) &&
				this._thinning.Equals(((SoilDamageRecoveryCoefficients)obj).Thinning);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region ICloneable Members

		public SoilDamageRecoveryCoefficients Clone() {
			// All fields are doubles, so the shallow copy is independent; clearing handlers drops
			// copied delegate fields.
			SoilDamageRecoveryCoefficients clone = (SoilDamageRecoveryCoefficients)this.MemberwiseClone();
			clone.ClearEventHandlers();
			return clone;
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		#endregion

		#region ISerializable Members

		public SoilDamageRecoveryCoefficients(
	SerializationInfo info,
	StreamingContext context) {
			// With no info all four coefficients stay zero, outside the range the setters allow.
			if (info == null) {
				return;
			}

			this._stumpExtraction = (double)info.GetValue("_stumpExtraction", typeof(double));
			// Keys "_ffWithSoilPrep" and "_ffNoSoilPrep" differ from the field names and must stay
			// equal to those in GetObjectData; a missing key throws SerializationException.
			this._finalFellingWithSoilPreperation = (double)info.GetValue("_ffWithSoilPrep", typeof(double));
			this._finalFinalNoSoilPrep = (double)info.GetValue("_ffNoSoilPrep", typeof(double));
			this._thinning = (double)info.GetValue("_thinning", typeof(double));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(
			SerializationInfo info,
			StreamingContext context) {
			if (info == null) {
				return;
			}

			info.AddValue("_stumpExtraction", this._stumpExtraction, typeof(double));
			// These key names are the stored format; changing one stops the constructor from
			// reading data written with the old key.
			info.AddValue("_ffWithSoilPrep", this._finalFellingWithSoilPreperation, typeof(double));
			info.AddValue("_ffNoSoilPrep", this._finalFinalNoSoilPrep, typeof(double));
			info.AddValue("_thinning", this._thinning, typeof(double));
		}
		#endregion ISerializable Members

	}
}
