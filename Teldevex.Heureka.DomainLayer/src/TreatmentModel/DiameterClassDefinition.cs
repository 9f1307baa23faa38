using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
	/// <summary>
	/// Utility class containing diameter classes. Used by various cuttings for instance.
	/// Class limits should always be increasing (i.e. [10,15], [15,20], [20,25]...)
	/// </summary>
	[Serializable]
	public class DiameterClassDefinition : BindingList<MinMaxInt32>, ISerializable, ICloneable, IEquatable<DiameterClassDefinition>
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public DiameterClassDefinition()
		{
			// The default is ten 5 cm classes from open-below up to 5 cm through 45 cm and above.
			// For example i=0 gives (0,5) and i=9 gives (45,0).
			LoadDefaults();
		}

		/// <summary>
		/// Constructor,given another enumerable of min and max -> class.
		/// </summary>
		/// <param name="classes">List of MinMaxInt32 where MinMaxInt32.Min defines the lower limit and MinMaxInt32.Max defines the upper limit. 
		/// If either is 0, no value is assumed, i.e. a lower limit of 0 means no lower limit. An upper limit of zero also means no upper limit.</param>
		public DiameterClassDefinition(IEnumerable<MinMaxInt32> classes)
		{
			foreach (MinMaxInt32 diameterClass in classes)
			{
				Add(diameterClass);
			}
		}

		/// <summary>
		/// Constructor to load from serialization.
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Serialization context</param>
		public DiameterClassDefinition(SerializationInfo info, StreamingContext context)
		{
			using (SerializationReader reader = SerializationReader.GetReader(info))
			{
				int size = reader.ReadInt32();
				for (int ix = 0; ix < size; ix++)
				{
					MinMaxInt32 limits = (MinMaxInt32)reader.ReadObject();
					Add(limits);
				}
			}
		}

		/// <summary>
		/// Resets all the limits to the defaults
		/// </summary>
		public void LoadDefaults()
		{
			Clear();
			for (int i = 0; i < 10; i++)
			{
				// A zero limit means unbounded on that side.
				Add(new MinMaxInt32(i == 0 ? 0 : i * 5, i == 9 ? 0 : (i + 1) * 5));
			}
		}

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			using (SerializationWriter writer = SerializationWriter.GetWriter())
			{
				writer.Write(Count);
				foreach (MinMaxInt32 limits in this)
				{
					writer.WriteObject(limits);
				}
				writer.AddToInfo(info);
			}
		}

		#endregion

		/// <summary>
		/// Gets the class index which a the given diameter belongs to
		/// </summary>
		/// <param name="diameter"></param>
		/// <returns></returns>
		public int GetIndexOfClass(double diameter)
		{
			return GetIndexOfClass(diameter, out MinMaxInt32 _);
		}

		/// <summary>
		/// Gets the class index and the range for the given diameter.
		/// </summary>
		/// <param name="diameter"></param>
		/// <param name="range">the range object of the class, or null if no match was found</param>
		/// <returns>the class index, or -1, if no match was found</returns>
		public int GetIndexOfClass(double diameter, out MinMaxInt32 range)
		{
			for (int ix = 0; ix < Count; ix++)
			{
				MinMaxInt32 currentRange = this[ix];
				// Classes are checked in list order and the first match wins. Shared boundaries
				// are inclusive, so a diameter of exactly 15 falls in [10,15], not [15,20].
				if ((currentRange.Min == 0 || currentRange.Min <= diameter) && (currentRange.Max == 0 || currentRange.Max >= diameter))
				{
					range = currentRange;
					return ix;
				}
			}
			// When no class matches, range is null and the result is -1.
			range = null;
			return -1;
		}

		/// <summary>
		/// This dude is a clone
		/// </summary>
		/// <returns></returns>
		public DiameterClassDefinition Clone()
		{
			// The parameterless constructor loads the defaults. They are cleared from
			// the clone before the copied classes are added.
			DiameterClassDefinition clone = new DiameterClassDefinition();
			clone.Clear();
			foreach (MinMaxInt32 limits in this)
			{
				clone.Add(limits.Clone());
			}
			return clone;
		}
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Sees if this object is equal to another diameter class definition
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(DiameterClassDefinition other)
		{
			// Equality compares Min and Max pairwise in order, so the same classes in another
			// order are not equal.
			if (Count != other.Count) return false;
			for (int ix = 0; ix < Count; ix++)
			{
				if (this[ix].Min != other[ix].Min || this[ix].Max != other[ix].Max)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Determinal equality
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			DiameterClassDefinition other = obj as DiameterClassDefinition;
			return other != null && Equals(other);
		}

		/// <summary>
		/// Determines hash code
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The hash is built from each element's ToString in order. It matches Equals only as
			// far as MinMaxInt32.ToString reflects Min and Max.
			return string.Join(" ", this.Select(t => t.ToString())).GetHashCode();
		}

		public override string ToString()
		{
			Func<MinMaxInt32, string> minMaxInt32ToDiameterStr = (MinMaxInt32 o) =>
			{
				if (o.Min == 0 && o.Max == 0)
				{
					return "of any diameter";
				}
				if (o.Min == 0)
				{
					return "<= " + o.Max + " cm";
				}
				if (o.Max == 0)
				{
					return ">= " + o.Min + " cm";
				}
				return o.Min + " - " + o.Max + " cm";
			};
			return string.Join(", ", this.Select(minMaxInt32ToDiameterStr));
		}
	}
}
