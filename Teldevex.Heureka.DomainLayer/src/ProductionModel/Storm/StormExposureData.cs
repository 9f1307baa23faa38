/*
 * Serializable value record of a county code and the two inputs, Apatch and Ffor, that
 * StormConfigurationHandler turns into a county exposure value. It writes itself with a version
 * number and three named fields, and the protected constructor reads them back. Equality compares
 * all three values, cloning copies them into a new instance, and ToString builds a fixed-width
 * text line.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

using System.Globalization;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Storm
{
    [Serializable]
	public class StormExposureData : ISerializable, IEquatable<StormExposureData>, ICloneable
	{
        #region Public Constructors
        public StormExposureData(int c, double a, double f)
		{
			County = c;
			Apatch = a;
			Ffor = f;
		}
        #endregion

        #region Serialization

        /// <summary>
        /// A null info leaves all three properties at 0.
        /// </summary>
        protected StormExposureData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                return;
            int currentVersion = info.GetInt32("Version");

            County = info.GetInt32("_county");
            Apatch = info.GetDouble("_apatch");
            Ffor = info.GetDouble("_ffor");
        }

        /// <summary>
        /// A parameterless constructor is what BindingList&lt;T&gt;.AddNew needs to create a row
        /// when no AddingNew handler supplies one.
        /// </summary>
        public StormExposureData()
        {
            
        }
        #region ISerializable Members

       
        public int County { get; set; }
        public double Apatch { get; set; }
        public double Ffor { get; set; }
        /// <summary>
        /// Used for serializing instances of this class. 
        /// Properties that should be serialized must be set here.
        /// Remeber that all referenced casses also must be serializable.
        /// </summary>
        /// <param name="info">Properties collection</param>
        /// <param name="context">Other data</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the ones read in the protected constructor.
            info.AddValue("Version", 1);
            info.AddValue("_county", County);
            info.AddValue("_apatch", Apatch);
            info.AddValue("_ffor", Ffor);
        }
        #endregion

        #endregion

        #region IEquatable<StormExposureData> Members

        public bool Equals(StormExposureData other)
        {
            // double.Equals is used, so two NaN values compare equal, unlike with ==.
            if (other != null &&
                this.County.Equals(other.County) &&
                this.Apatch.Equals(other.Apatch) &&
                this.Ffor.Equals(other.Ffor)
                )
                return true;
            return false;
        }

        #endregion

        #region ICloneable Members

        public StormExposureData Clone()
        {
            // All three members are value types, so the copy shares nothing with the original.
            return new StormExposureData(this.County,this.Apatch,this.Ffor);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ToString
        public override string ToString()
        {
            // County uses invariant digits padded to width 6, so 5 becomes " 5    "; the two
            // doubles use N3, which follows the current culture's separators.
            return String.Join(" ", new string[]{
                String.Format("County: {0}", County.ToString(CultureInfo.InvariantCulture).PadLeft(2).PadRight(6)),
                String.Format("Apatch: {0:N3}", Apatch).PadRight(16),
                String.Format("Ffor: {0:N3}", Ffor).PadRight(16)
            });
        }
        #endregion
    }
}
