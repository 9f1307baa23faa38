using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	[TypeConverter (typeof (SpeciesCollectionConverter<double>))]
	[Serializable]
	public sealed class SpeciesCollection : SpeciesCollectionBase<double>, System.ICloneable
	{
		/// <summary> Initializes all species to 1(one). </summary>
		public static readonly SpeciesCollection One = new SpeciesCollection (1);

		/// <summary> Initializes all species to 0 (zero). </summary>
		public static readonly SpeciesCollection Zero = new SpeciesCollection ();

		/// <summary> Initializes a new instance with all species initialized to 0 (zero). </summary>
		public SpeciesCollection () : base ()
		{
		}

		/// <summary> Initializes a new instance with all species initialized to the same value. </summary>
		/// <param name="val"> Value of all species items. </param>
		public SpeciesCollection (double val) : base (val)
		{
		}

		/// <summary> Initializes a new instance as a copy of another instance. </summary>
		/// <param name="original"> Instance to copy. </param>
		public SpeciesCollection (SpeciesCollection original) : base (original)
		{
		}

		/// <summary> Initializes a new instance from lists of species and values. </summary>
		/// <param name="species"> Array of species keys. </param>
		/// <param name="values"> Array of species values </param>
		public SpeciesCollection (SpeciesGroupCode[] species, double[] values) : base (species, values)
		{
		}

		/// <summary> Initializes a new instance from a serialized instance. </summary>
		/// <param name="info"> Serialization info. </param>
		/// <param name="context"> Serialization context. </param>
		private SpeciesCollection (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
		}

		/// <summary> Multiplies all items with a real number. </summary>
		/// <param name="factor"> Real number to multiply with. </param>
		public void Multiply (double factor)
		{
			// Loops by index over the fixed species count, so every instance has the same number
			// of slots in the same order.
			for (int i = 0; i < SpeciesCount; ++i)
				Values[i] *= factor;
		}

		/// <summary> Multiplies each item with the corresponding items in an other SpeciesColleciton instance and a multiplication factor. </summary>
		/// <param name="col"> Collection to multiply with. </param>
		/// <param name="factor"> Real number to multiply with. </param>
		public void Multiply (SpeciesCollection col, double factor)
		{
			// Index access on col assumes it has the same species layout as this instance; with
			// col = One and factor 2, every value doubles.
			for (int i = 0; i < SpeciesCount; ++i)
				Values[i] *= col[i] * factor;
		}

		/// <summary> Gets the sum of all items. </summary>
		/// <returns> The sum of all items. </returns>
		public double GetTotal ()
		{
			double sum = 0;
			for (int i = 0; i < SpeciesCount; ++i)
				sum += Values[i];
			return sum;
		}

		/// <summary> Adds the values of the items in an other SpeciesColleciton instance to the ones in this instance. </summary>
		/// <param name="col"> SpeciesCollection to add to this instance. </param>
		public void Add (SpeciesCollection col)
		{
			// Pairs values by index, relying on the shared species ordering of all instances.
			for (int i = 0; i < SpeciesCount; ++i)
				Values[i] += col.Values[i];
		}

		/// <summary> Adds the values of the items in an other SpeciesColleciton instance (multiplied with a real number) to the ones in this instance. </summary>
		/// <param name="col"> SpeciesCollection to add to this instance. </param>
		/// <param name="factor"> Real number to multiplu the values with. </param>
		public void Add (SpeciesCollection col, double factor)
		{
			for (int i = 0; i < SpeciesCount; ++i)
				Values[i] += col.Values[i] * factor;
		}

		/// <summary> Gets the key of the species with the highest value. </summary>
		/// <returns> The key value of an item in the SpeciesCollection. </returns>
		public SpeciesGroupCode GetSpeciesWithHighestValue ()
		{
			// Only strictly positive values can win: if every value is zero or negative the result
			// stays Unknown, and on ties the first key in Keys order is kept.
			SpeciesGroupCode res = SpeciesGroupCode.Unknown;
			double highestVal = 0;

			foreach (SpeciesGroupCode sp in Keys)
			{
				double val = this[sp];
				if (val > highestVal)
				{
					res = sp;
					highestVal = val;
				}
			}
			return res;
		}

		/// <summary>
		///     Adds each pair of corresponding items in 2 SpeciesCollection instances and stores the results in a third.
		/// </summary>
		/// <param name="c1"> One SpeciesCollection instance. </param>
		/// <param name="c2"> The other SpeciesCollection instance. </param>
		/// <returns> A new SpeciesCollection instance. </returns>
		public static SpeciesCollection operator + (SpeciesCollection c1, SpeciesCollection c2)
		{
			var setSum = new SpeciesCollection ();
			for (int i = 0; i < SpeciesCount; ++i)
				setSum.Values[i] = c1.Values[i] + c2.Values[i];
			return setSum;
		}

		/// <summary>
		///     Subtracts each pair of corresponding items in 2 SpeciesCollection instances and stores the results in a third.
		/// </summary>
		/// <param name="c1"> One SpeciesCollection instance to base the result on. </param>
		/// <param name="c2"> The other SpeciesCollection instance to subtract. </param>
		/// <returns> A new SpeciesCollection instance. </returns>
		public static SpeciesCollection operator - (SpeciesCollection c1, SpeciesCollection c2)
		{
			var setSum = new SpeciesCollection ();
			for (int i = 0; i < SpeciesCount; ++i)
				setSum.Values[i] = c1.Values[i] - c2.Values[i];
			return setSum;
		}

		/// <summary>
		///     Multiplies each pair of corresponding items in 2 SpeciesCollection instances and stores the results in a third.
		/// </summary>
		/// <param name="c1"> One SpeciesCollection instance. </param>
		/// <param name="c2"> The other SpeciesCollection instance. </param>
		/// <returns> A new SpeciesCollection instance. </returns>
		public static SpeciesCollection operator * (SpeciesCollection c1, SpeciesCollection c2)
		{
			var setSum = new SpeciesCollection ();
			for (int i = 0; i < SpeciesCount; ++i)
				setSum.Values[i] = c1.Values[i] * c2.Values[i];
			return setSum;
		}

		/// <summary>
		///     Multiplies all items in a SpeciesCollections instance with a real number and store the results in a third.
		/// </summary>
		/// <param name="c1"> One SpeciesCollection instance. </param>
		/// <param name="factor"> The real number to multiply with. </param>
		/// <returns> A new SpeciesCollection instance. </returns>
		public static SpeciesCollection operator * (SpeciesCollection c1, double factor)
		{
			var setSum = new SpeciesCollection ();
			for (int i = 0; i < SpeciesCount; ++i)
				setSum.Values[i] = c1.Values[i] * factor;
			return setSum;
		}

		/// <summary>
		///     Divides each pair of corresponding items in 2 SpeciesCollection instances and stores the results in a third.
		/// </summary>
		/// <param name="c1"> One SpeciesCollection instance to divide. </param>
		/// <param name="c2"> The other SpeciesCollection instance to divide with. </param>
		/// <returns> A new SpeciesCollection instance. </returns>
		public static SpeciesCollection operator / (SpeciesCollection c1, SpeciesCollection c2)
		{
			var setSum = new SpeciesCollection ();
			for (int i = 0; i < SpeciesCount; ++i)
				setSum.Values[i] = (c2.Values[i] > 0) ? c1.Values[i] / c2.Values[i] : 0;
			return setSum;
		}

		/// <summary>
		///     Divides all pairs of corresponding items in a SpeciesCollection instance with a real number and stores the results in a second.
		/// </summary>
		/// <param name="col"> The SpeciesCollection instance to divide. </param>
		/// <param name="divisor"> The real number to divide with. </param>
		/// <returns> A new SpeciesCollection instance. </returns>
		public static SpeciesCollection operator / (SpeciesCollection col, double divisor)
		{
			var setSum = new SpeciesCollection ();
			for (int i = 0; i < SpeciesCount; ++i)
				setSum.Values[i] = (divisor > 0) ? col.Values[i] / divisor : 0;
			return setSum;
		}

		/// <summary> Makes a new SpeciesCollection instance with items having copied values of this instance. </summary>
		/// <returns> A new instance with the same values as this one. </returns>
		public SpeciesCollection Clone ()
		{
			return new SpeciesCollection (this);
		}

		/// <summary> Makes a copy of this and divides each item with the total sulm of all items. </summary>
		/// <returns> A new instance with the same proportional distribution of items as this one. </returns>
		public SpeciesCollection Normalize ()
		{
			double total = GetTotal ();
			// An exact total of 1 or 0 returns an unchanged copy, so an all-zero collection stays
			// zero; for any other total each value is divided by it, so {2, 6} becomes {0.25, 0.75}.
			if (total.Equals (1) || total.Equals (0))
				return Clone ();

			SpeciesCollection copy = new SpeciesCollection ();
			foreach (SpeciesGroupCode sp in Keys)
				copy[sp] = this[sp] / total;

			return copy;
		}

		#region ICloneable Members

		/// <summary>
		/// The explicit interface method forwards to the typed Clone so both paths return the same
		/// independent copy.
		/// </summary>
		object System.ICloneable.Clone ()
		{
			return Clone ();
		}

		#endregion
	}
}
