using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.ComponentModel;


namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
	/// <summary>
	/// GUI control for thinning selection.
	/// </summary>
	[Serializable(), TypeConverter(typeof(DefaultValueObjectConverter))]
	public class SelectionControlParameters : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<SelectionControlParameters>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SelectionControlParameters()
		{
		}
		/// <summary>
		/// Preferred constructor.
		/// </summary>
		/// <param name="thinMoreDeciduousThanConifer">Thin more deciduous gives a larger share of the total thinning volume to deciduous trees. Value between -1 and 1.</param>
		/// <param name="thinMoreSpruceThanPine">Thin more spruce gives a larger share of the total thinning volume to spruce trees. Value between -1 and 1.</param>
		/// <param name="thinMoreFromAboveThanFromBelow">Thin from above trees according to "from above thinning" selection method. Value between -1 and 1.</param>
		/// <param name="thinMoreLargeWithinSmall">Thin relatively more large within small. Larger thinning grade distributed to the largest trees within the small class . Value between -1 and 1.</param>
		/// <param name="thinMoreLargeWithinLarge">Thin relatively more large within large. Larger thinning grade distributed to the largest trees within the large class. Value between -1 and 1.</param>
		public SelectionControlParameters(double thinMoreDeciduousThanConifer, double thinMoreSpruceThanPine, double thinMoreFromAboveThanFromBelow, double thinMoreLargeWithinSmall, double thinMoreLargeWithinLarge
			)
		{
			// The constructor writes the fields directly instead of going through the setters, so
			// no change notification or undo entry is raised during construction.
			_thinMoreDeciduousThanConifers = thinMoreDeciduousThanConifer;
			_thinMoreSpruceThanPine = thinMoreSpruceThanPine;
			_thinMoreFromAboveThanFromBelow = thinMoreFromAboveThanFromBelow;
			_thinMoreLargeWithinSmall = thinMoreLargeWithinSmall;
			_thinMoreLargeWithinLarge = thinMoreLargeWithinLarge;
		}
		/// <summary>
		/// Deserialization constructor.
		/// <remarks>Do NOT make this function public!!</remarks>
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected SelectionControlParameters(SerializationInfo info, StreamingContext context)
		{
			// With a null info, every parameter keeps its default of 0.
			if (info == null)
				return;
			int version = 0;
			// Data without a "Version" entry is read as version 0, the older named-field layout.
			if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
			{
				version = info.GetInt32("Version");
			}
			if (version < 1)
			{
				this._thinMoreDeciduousThanConifers = (double)info.GetValue("_paramDeciduousConifer", typeof(double));
				this._thinMoreSpruceThanPine = (double)info.GetValue("_paramSprucePine", typeof(double));
				// In version 0 the last three parameters were stored with the opposite sign, so
				// they are negated to match the current meaning of positive values.
				this._thinMoreFromAboveThanFromBelow = -1.0 * (double)info.GetValue("_paramThinThick", typeof(double));
				this._thinMoreLargeWithinSmall = -1.0 * (double)info.GetValue("_paramWithinThin", typeof(double));
				this._thinMoreLargeWithinLarge = -1.0 * (double)info.GetValue("_paramWithinThick", typeof(double));
			}
			else
			{
				// Version 1 reads the values back in the exact order GetObjectData writes them.
				// Reordering one side without the other swaps the parameters.
				using (SerializationReader reader = SerializationReader.GetReader(info))
				{
					this._thinMoreDeciduousThanConifers = reader.ReadDouble();
					this._thinMoreSpruceThanPine = reader.ReadDouble();
					this._thinMoreFromAboveThanFromBelow = reader.ReadDouble();
					this._thinMoreLargeWithinSmall = reader.ReadDouble();
					this._thinMoreLargeWithinLarge = reader.ReadDouble();
				}
			}
		}

		/// <summary>
		/// All five parameters are documented as valid between -1 and 1, but the setters store any
		/// value they are given.
		/// </summary>
		private double _thinMoreDeciduousThanConifers;
		/// <summary>
		/// Parameter for adjusting thinning grade of deciduous trees versus conifers. 0=Same proportion; >0: Thinning grade deciduous is larger; &lt;0 = Thinning grade conifers is larger. Valid value between -1 and 1. 
		/// </summary>
		[Description("Parameter for adjusting thinning grade of deciduous trees versus conifers. 0=Same proportion; >0: Thinning grade deciduous is larger; <0 = Thinning grade conifers is larger. Valid value between -1 and 1. ")]
		[DisplayName("Deciduous/Conifers")]
		public double ThinMoreDeciduousThanConifers { get { return _thinMoreDeciduousThanConifers; } set { ChangeProperty(ref _thinMoreDeciduousThanConifers, value); } }
		private double _thinMoreSpruceThanPine;
		/// <summary>
		/// Parameter for adjusting thinning grade of spruce versus pine. 0=Same proportion; 0+ = Spruce thinning grade is larger; &lt;0 = Pine thinning grade is larger. Valid value between -1 and 1. 
		/// </summary>
		[Description("Parameter for adjusting thinning grade of spruce versus pine. 0=Same proportion; 0+ = Spruce thinning grade is larger; <0 = Pine thinning grade is larger. Valid value between -1 and 1. ")]
		[DisplayName("Spruce/Pine")]
		public double ThinMoreSpruceThanPine { get { return _thinMoreSpruceThanPine; } set { ChangeProperty(ref _thinMoreSpruceThanPine, value); } }
		private double _thinMoreFromAboveThanFromBelow;
		/// <summary>
		/// Parameter for adjusting thinning form. 0: Uniform, >0: From above, &lt;0: From below. Valid value between -1 and 1.
		/// </summary>
		[Description("Parameter for adjusting thinning form. 0: Uniform, >0: From above, <0: From below. Valid value between -1 and 1.")]
		[DisplayName("From above/below")]
		public double ThinMoreFromAboveThanFromBelow { get { return _thinMoreFromAboveThanFromBelow; } set { ChangeProperty(ref _thinMoreFromAboveThanFromBelow, value); } }
		private double _thinMoreLargeWithinSmall;
		/// <summary>
		/// Parameter for distributing thinning grade among diameter classes 1 and 2. 0=Equal thinning grade, >0 = More of second smallest (class 2), &lt;0 = More of smallest (class 1). Classes are relative. Valid value between -1 and 1.
		/// </summary>
		[Description("Parameter for distributing thinning grade among diameter classes 1 and 2. 0=Equal thinning grade, >0 = More of second smallest (class 2), <0 = More of smallest (class 1). Classes are relative. Valid value between -1 and 1.")]
		[DisplayName("Second smallest/Smallest")]
		public double ThinMoreLargeWithinSmall { get { return _thinMoreLargeWithinSmall; } set { ChangeProperty(ref _thinMoreLargeWithinSmall, value); } }
		private double _thinMoreLargeWithinLarge;
		/// <summary>
		/// Parameter for adjusting the proportion between thinning grade among diameter classes 3 and 4 (of four). 0=Equal thinning grade, >0 = More of largest (class 4), &lt;0 = More of second largest (class 3). Classes are relative.
		/// </summary>
		[Description("Parameter for adjusting the proportion between thinning grade among diameter classes 3 and 4 (of four). 0=Equal thinning grade, >0 = More of largest (class 4), <0 = More of second largest (class 3). Classes are relative.")]
		[DisplayName("Largest/Second largest")]
		public double ThinMoreLargeWithinLarge { get { return _thinMoreLargeWithinLarge; } set { ChangeProperty(ref _thinMoreLargeWithinLarge, value); } }

		/// <summary>
		/// Implement IEquatable. Returns true if the supplied object is equal to this object, otherwise false.
		/// </summary>
		/// <param name="other">The Tree to compare with the curren object..</param>
		/// <returns>true if the supplied object is equal to this object, otherwise false</returns>
		public bool Equals(SelectionControlParameters other)
		{
			// Equality uses double.Equals, so comparison is exact. NaN equals NaN here, while
			// values that differ only by rounding count as different.
			return (object)other != null
			       && _thinMoreDeciduousThanConifers.Equals(other.ThinMoreDeciduousThanConifers)
			       && _thinMoreSpruceThanPine.Equals(other.ThinMoreSpruceThanPine)
			       && _thinMoreFromAboveThanFromBelow.Equals(other.ThinMoreFromAboveThanFromBelow)
			       && _thinMoreLargeWithinSmall.Equals(other.ThinMoreLargeWithinSmall)
			       && _thinMoreLargeWithinLarge.Equals(other.ThinMoreLargeWithinLarge);
		}


		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// ToString uses the current culture, so the decimal separator can vary between
			// machines.
			return string.Format("{0};{1};{2};{3};{4}", _thinMoreDeciduousThanConifers.ToString(), _thinMoreSpruceThanPine.ToString(), _thinMoreFromAboveThanFromBelow.ToString(), _thinMoreLargeWithinSmall.ToString(), _thinMoreLargeWithinLarge.ToString());
		}

		/// <summary>
		/// Determines whether the specified <see cref="object" />, is equal to this instance.
		/// See <a href="http://msdn.microsoft.com/en-us/library/ms173147%28v=VS.80%29.aspx?appId=Dev10IDEF1&amp;l=EN-US&amp;k=k%28SYSTEM.OBJECT.EQUALS%29;k%28TargetFrameworkMoniker-%22.NETFRAMEWORK%2cVERSION%3dV4.0%22%29;k%28DevLang-csharp%29&amp;rd=true">here</a>
		/// </summary>
		/// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			var soe = obj as SelectionControlParameters;
			if (soe != null)
				return Equals(soe);
			return false;
		}
		/// <summary>
		/// Returns a hash code for this instance.
		/// See <a href="http://msdn.microsoft.com/en-us/library/system.object.gethashcode%28v=vs.110%29.aspx">here</a>
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
		/// </returns>
		public override int GetHashCode()
		{
			// The hash comes from the base class and not from the five values compared in Equals.
			return base.GetHashCode();
		}

		/// <summary>
		/// Shallow copy the object.
		/// This is NOT 100% shallow memberwise copy as UI event handlers are removed in the copy.
		/// </summary>
		/// <returns>Shallow copy of object.</returns>
		public SelectionControlParameters Clone()
		{
			// MemberwiseClone copies all five doubles. Clearing the handlers keeps listeners
			// attached to the original from receiving the copy's changes.
			SelectionControlParameters _clone = (SelectionControlParameters)MemberwiseClone();
			_clone.ClearEventHandlers();
			return _clone;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Implements <see cref="ISerializable" />.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				return;
			// Version 1 marks the compact writer format. Raising it requires a matching branch in
			// the deserialization constructor.
			info.AddValue("Version", 1);
			using (var writer = SerializationWriter.GetWriter())
			{
				writer.Write(_thinMoreDeciduousThanConifers);
				writer.Write(_thinMoreSpruceThanPine);
				writer.Write(_thinMoreFromAboveThanFromBelow);
				writer.Write(_thinMoreLargeWithinSmall);
				writer.Write(_thinMoreLargeWithinLarge);
			
				// The buffered values reach info only through AddToInfo, so any new Write calls
				// must come before this line.
				writer.AddToInfo(info);
			}
		}
	}

}
