/*
 * Stores the two coefficients of a linear per-ton cost model for harvest residue extraction as an
 * editable object. A0 is the constant and A1 is the per-metre factor. Setters pass the property
 * name to the base class's ChangeProperty. The type also provides value equality, cloning, and
 * custom serialization whose keys pair the deserialization constructor with GetObjectData.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable()]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    public class HarvestResidueExtractionCostCoefficients : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        private double _a0;
        private double _a1;

        /// <summary>
        /// The DefaultValue attributes on A0 and A1 are metadata only and assign nothing; the
        /// fields hold exactly what is passed here.
        /// </summary>
        public HarvestResidueExtractionCostCoefficients(double a0, double a1)
        {
            _a0 = a0;
            _a1 = a1;
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        protected HarvestResidueExtractionCostCoefficients(SerializationInfo info, StreamingContext context)
        {
            // With no info, both coefficients stay at 0.
            if (info == null) return;

            // These keys must match the ones GetObjectData writes, because GetDouble throws when a
            // key is absent.
            _a0 = info.GetDouble("_a0");
            _a1 = info.GetDouble("_a1");
        }

        [Description("Constant (A0). Cost per ton = A0 + A1*terrainTransportDistance ")]
        [DefaultValue(362.3)]
        public double A0
        {
            get { return _a0; }
            set { ChangeProperty(ref _a0, value, "A0"); }
        }

        /// <summary>
        /// With the default values and a distance of 200 m, a ton costs 362.3 + 0.1879 * 200 =
        /// 399.88.
        /// </summary>
        [Description("Terrain transport distance (m). Cost per ton = A0 + A1*terrainTransportDistance ")]
        [DefaultValue(0.1879)]
        public double A1
        {
            get { return _a1; }
            set { ChangeProperty(ref _a1, value, "A1"); }
        }

        public override string ToString()
        {
            // Formats with the current culture, so the decimal separator can vary, as in 362,3;
            // 0,1879.
            return string.Format("{0}; {1}", _a0, _a1);
        }
        public override bool Equals(object obj)
        {
            // Rejects null and other types; instances of derived types pass this check.
            if (!(obj is HarvestResidueExtractionCostCoefficients))
                return false;

            // Coefficients are compared exactly, so values that differ only by rounding count as
            // unequal.
            if ((_a0 != ((HarvestResidueExtractionCostCoefficients)obj)._a0 ||
                _a1 != ((HarvestResidueExtractionCostCoefficients)obj)._a1))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region ICloneable Members

        public HarvestResidueExtractionCostCoefficients Clone()
        {
            // MemberwiseClone copies both doubles, and ClearEventHandlers is then called on the
            // copy before it is returned.
            var coeffs = (HarvestResidueExtractionCostCoefficients)this.MemberwiseClone();
            coeffs.ClearEventHandlers();
            return coeffs;
        }
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
        #region ISerializable Members
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) return;

            info.AddValue("_a0", _a0);
            info.AddValue("_a1", _a1);
            
        }
        #endregion

    }
}
