/*
 * Holds the user settings for the recreation model: soil damage options and dead wood class
 * limits, with defaults set in the constructor to match the ObjectDefaultValues attributes. Every
 * setter passes its value to the inherited ChangeProperty. GetPropertyNamesToHide reads the three
 * boolean flags to decide which dependent settings to hide, so toggling a flag shows or hides its
 * related properties. Clone gives a copy whose nested limit and coefficient objects are separate
 * instances.
 */
namespace Teldevex.Heureka.DomainLayer.Recreation {
	using Teldevex.Heureka.BaseLayer.CommandHandling; 
	using System;
	using System.Collections;
	using System.Collections.Generic; 
	using System.ComponentModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using Teldevex.Heureka.BaseLayer.ComponentModel;
	using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
	using Teldevex.Heureka.BaseLayer.Utilities;
	using Teldevex.Heureka.DomainLayer.Forest;

	#region ControlTable example in Add-On Development Manual 
	[TypeConverter(typeof(PropertySorter))]
	[ControlTable(Category = ControlCategoryType.ControlCategory)]
	[Description("Recreation")]
	[HelpPage("ControlTable_Recreation", HelpPageType.DataConfiguration)]
	public class RecreationControlTable : ControlTable, ICloneable {
		/// <summary>
		/// Backs AvoidSoilDamage; while false, SoilDamageCost is hidden.
		/// </summary>
		private bool _cautiousDrivingToReduceSoilDamages = false;
		private bool _excludeSoilDamageVariable = false;
		private int _soilDamageCost;
		private SoilDamageRecoveryCoefficients _soilDamageRecoveryCoefficients;

		/// <summary>
		/// Starts true, so both dead wood limit properties are hidden until it is turned off.
		/// </summary>
		private bool _ignoreDeadWood = true;
		private DeadWoodCategoryLimits _deadWoodStandingLimits;
		private DeadWoodCategoryLimits _deadWoodLyingLimits;

		/// <summary>
		/// Shared by the Category attributes so each group's properties carry one identical
		/// category name.
		/// </summary>
		private const string CATEGORY_SOIL_DAMAGE = "Soil damage";
		private const string CATEGORY_CATEGORY_LIMITS = "Dead wood category settings";

		public RecreationControlTable() {
			// Clone dereferences all three nested objects, so the constructor must create them;
			// the values equal the ObjectDefaultValues attributes on the properties.
			this.LimitsDeadWoodStanding = new DeadWoodCategoryLimits(1, 5, 15);
			this.LimitsDeadWoodLying = new DeadWoodCategoryLimits(1, 5, 15);
			this.SoilDamageRecoveryCoefficients = new SoilDamageRecoveryCoefficients(-0.1, -0.2, -0.23, -0.3);
		}

		/// <summary>
		/// When true, GetPropertyNamesToHide hides SoilDamageRecoveryCoefficients.
		/// </summary>
		[Description("Set to true to exclude soil damage variable from recreation model ")]
		[Category(CATEGORY_SOIL_DAMAGE)]
		[DefaultValue(false)]
		[DisplayName("Exclude Soil Damage Variable")]
		[PropertyOrder(11)]
		public bool ExcludeSoilDamageVariable {
			get {
				return this._excludeSoilDamageVariable;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._excludeSoilDamageVariable, value);
			}
		}


		[Description("Soil damage recovery coefficents used in \n\rRemaingDamage(t) = Damage(0)/exp(-C*t) \n\r   where \n\r   t = year, \n\r   t0 = operation year, \n\r   C = coefficient, and\n\r   Damage(t0) = Damage caused by the operation at time t0 ")]
		[Category(CATEGORY_SOIL_DAMAGE)]
		[ObjectDefaultValues(typeof(SoilDamageRecoveryCoefficients), -0.1, -0.2, -0.23, -0.3)]
		[DisplayName("Soil Damage Recovery Coefficients")]
		[PropertyOrder(12)]
		public SoilDamageRecoveryCoefficients SoilDamageRecoveryCoefficients {
			get {
				return this._soilDamageRecoveryCoefficients;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._soilDamageRecoveryCoefficients, value);
			}
		}

		/// <summary>
		/// When true, SoilDamageCost is no longer hidden.
		/// </summary>
		[Description(@"If the machine operator endeavours to minimize soil damages by more cautious driving, in order to reduce the impact on recreation values, an implicit additional cost can be assumed. This will have a positiv effect on the recreation index calculated. If set to false, no extra cost will be added, but the recreation index will be penalized.")]
		[Category(CATEGORY_SOIL_DAMAGE)]
		[DefaultValue(false)]
		[DisplayName("Cautious Driving")]
		[PropertyOrder(20)]
		public bool AvoidSoilDamage {
			get {
				return this._cautiousDrivingToReduceSoilDamages;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._cautiousDrivingToReduceSoilDamages, value);
			}
		}


		[Description("Cost for reducing soil damage (SEK/m3sk). Only calculated if Reduce Soil Damage is set to True")]
		[Category(CATEGORY_SOIL_DAMAGE)]
		[DefaultValue(10)]
		[DisplayName("Cost for Soil Damage Minimization")]
		[PropertyOrder(21)]
		public int SoilDamageCost {
			get {
				return this._soilDamageCost;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._soilDamageCost, value);
			}
		}

		/// <summary>
		/// Defaults to true; while true, LimitsDeadWoodStanding and LimitsDeadWoodLying are hidden.
		/// </summary>
		[Description("Exclude dead wood component from recreation model")]
		[Category(CATEGORY_CATEGORY_LIMITS)]
		[DefaultValue(true)]
		[DisplayName("Exclude Dead Wood")]
		[PropertyOrder(30)]
		public bool IgnoreDeadWood {
			get {
				return _ignoreDeadWood;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._ignoreDeadWood, value);
			}
		}

		[Description("Definition of occurrence classes (none, low, high) for standing dead trees, m3sk")]
		[Category(CATEGORY_CATEGORY_LIMITS)]
		[ObjectDefaultValues(typeof(DeadWoodCategoryLimits), 1d, 5d, 15d)]
		[DisplayName("Dead Tree Classes")]
		[PropertyOrder(31)]
		public DeadWoodCategoryLimits LimitsDeadWoodStanding {
			get {
				return this._deadWoodStandingLimits;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._deadWoodStandingLimits, value);
			}
		}

		[Description("Definition of occurrence classes (none, low, high) for dead wood on the ground, m3sk")]
		[Category(CATEGORY_CATEGORY_LIMITS)]
		[ObjectDefaultValues(typeof(DeadWoodCategoryLimits), 1d, 5d, 15d)]
		[DisplayName("Dead Wood Classes")]
		[PropertyOrder(32)]
		public DeadWoodCategoryLimits LimitsDeadWoodLying {
			get {
				return this._deadWoodLyingLimits;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				this.ChangeProperty(ref this._deadWoodLyingLimits, value);
			}
		}


		#region ICloneable Members
		public RecreationControlTable Clone() {
			// MemberwiseClone leaves the copy pointing at this instance's nested objects and
			// copies delegate fields, so handlers are cleared first.
			RecreationControlTable clone = (RecreationControlTable)this.MemberwiseClone();
			clone.ClearEventHandlers();
			//nested underlying clonables
			clone.LimitsDeadWoodStanding = this._deadWoodStandingLimits.Clone();
			clone.LimitsDeadWoodLying = this._deadWoodLyingLimits.Clone();
			clone.SoilDamageRecoveryCoefficients = this._soilDamageRecoveryCoefficients.Clone();
			return clone;
		}

		protected override IList<String> GetPropertyNamesToHide() {
			// Starts from the base list so inherited hidden names are kept.
			List<string> propertyNamesToHide = new List<string>(base.GetPropertyNamesToHide());

			// Names are matched as strings, so renaming a property needs the same change here.
			// With defaults (soil damage variable included, cautious driving off, dead wood
			// ignored) the list gains SoilDamageCost, LimitsDeadWoodStanding and
			// LimitsDeadWoodLying.
			if (this._excludeSoilDamageVariable) {
				propertyNamesToHide.Add("SoilDamageRecoveryCoefficients");
			}
			if (!this._cautiousDrivingToReduceSoilDamages) {
				propertyNamesToHide.Add("SoilDamageCost");
			}
			if (this._ignoreDeadWood) {
				propertyNamesToHide.Add("LimitsDeadWoodStanding");
				propertyNamesToHide.Add("LimitsDeadWoodLying");
			}

			// With nothing added and an empty base list, the base result is fetched again rather
			// than returning an empty array.
			if (propertyNamesToHide.Count > 0) {
				return propertyNamesToHide.ToArray();
			} else {
				return base.GetPropertyNamesToHide();
			}
		}

		public override int GetLatestVersion() {
			return 1;
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		#endregion
	}
	#endregion
}
