/*
 * Holds one coefficient set for the exponential per-stem harvester time model. Qc multiplies exp
 * of a weighted sum, and each other property weights one stand variable. Instances come from the
 * positional constructor, from PropertySerializer during deserialization, or from copying.
 * Equality is checked by reflection over the readable and writable properties, so a new property
 * is included automatically.
 */
using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// A class for holding coefficients for the cost functions used in ForestFuelThinning
    /// </summary>
    [Serializable]
    public class HarvestCoefficients : ISerializable, ICloneable
    {

        /// <summary>
        /// Qc multiplies the exponentiated sum rather than adding to it. A value of 1 leaves the
        /// time unchanged, and 0 makes it zero.
        /// </summary>
        [DisplayName("Log bias")]
        public double Qc { get; set; }

        [DisplayName("Constant")]
        public double cConstant { get; set; }

        [DisplayName("StemThinningGrade (%)")]
        public double cThinGradeStems { get; set; }

        [DisplayName("BasalAreaThinningGrade (%)")]
        public double cThinningGrade { get; set; }

        [DisplayName("StemsHarvested (per ha)")]
        public double cStemsHarv { get; set; }

        [DisplayName("Sqrt(StemsHarvested)")]
        public double cSqrtHarvStems { get; set; }

        [DisplayName("VolumeHarvested (m3sk/ha)")]
        public double cVolHarv { get; set; }

        [DisplayName("ThinningRatio (Dg harvest/Dg before)")]
        public double cThinRatio { get; set; }

        /// <summary>
        /// Multiplied by the corridor width, an integer that defaults to 1 when no cost control
        /// table is set.
        /// </summary>
        [DisplayName("CorridorWidthCorrection")]
        public double cCorrW2 { get; set; }

        [DisplayName("Stems (before harvest, per ha)")]
        public double cStems { get; set; }

        /// <summary>
        /// Multiplies 1/(stems²), so the term fades quickly as stand density rises. For example,
        /// 1000 stems gives a factor of 1e-6.
        /// </summary>
        [DisplayName("1/Stems²")]
        public double cInvStems2 { get; set; }

        [DisplayName("1/Stems")]
        public double cInvStems { get; set; }

        [DisplayName("MeanStemVolume (m³sk/tree)")]
        public double cMeanStemVol { get; set; }

        [DisplayName("MeanStemVolume²")]
        public double cMeanStemVol2 { get; set; }

        [DisplayName("Sqrt(MeanStemVolume)")]
        public double cSqrtMeanStemVol { get; set; }

        [DisplayName("Hgv (m)")]
        public double cMeanHeight { get; set; }

        [DisplayName("Dgv (cm)")]
        public double dDgv { get; set; }

        [DisplayName("Hgv / Dgv")]
        public double cMeanHeightDivDgv { get; set; }

        [DisplayName("Dg (cm)")]
        public double cDg { get; set; }

        /// <summary>
        /// Multiplies the ratio Dgv / Dg, which is 1 when the two diameters are equal.
        /// </summary>
        [DisplayName("Dgv / Dg")]
        public double cDgvDivDg { get; set; }

        [DisplayName("Pine proportion (%)")]
        public double cPineProp { get; set; }



        /// <summary>
        /// Leaves every coefficient at 0. With Qc 0, the model returns a time of 0 for any stand.
        /// </summary>
        public HarvestCoefficients()
        {

        }

        public HarvestCoefficients(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Deserialize(this, info);
        }



        /// <summary>
        /// Arguments are positional. The 18th parameter (ha_div_Dbha) sets cMeanHeightDivDgv, and
        /// the 19th (dbhb) sets cDg, which is not the order in which the properties are declared.
        /// Swapping these changes results silently.
        /// </summary>
        public HarvestCoefficients(double qc, double constant, double thIntStem, double thIntBA, double extNha, double sqrtExtNha, double extVolHa, double thQuota, double corrW2,
            double N, double invN2, double invN, double MStemVol, double MStemVol2, double sqrtMStemVol, double ha, double dbha, double ha_div_Dbha, double dbhb, double dbha_div_Dbhb, double pineProp)
        {
            Qc = qc;

            cConstant = constant;

            cThinGradeStems = thIntStem;

            cThinningGrade = thIntBA;
            cStemsHarv = extNha;
            cSqrtHarvStems = sqrtExtNha;
            cVolHarv = extVolHa;
            cThinRatio = thQuota;

            cCorrW2 = corrW2;

            cStems = N;
            cInvStems2 = invN2;
            cInvStems = invN;
            cMeanStemVol = MStemVol;
            cMeanStemVol2 = MStemVol2;
            cSqrtMeanStemVol = sqrtMStemVol;
            cMeanHeight = ha;

            dDgv = dbha;
            cMeanHeightDivDgv = ha_div_Dbha;
            cDg = dbhb;
            cDgvDivDg = dbha_div_Dbhb;

            cPineProp = pineProp;
        }


        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is HarvestCoefficients))
            {
                return false;
            }


            // Each readable and writable public property of this instance is read from both
            // objects and compared as boxed doubles. Two NaN values therefore count as equal, and
            // any single difference returns false.
            foreach (var prop in GetType().GetProperties().Where(x => x.CanRead && x.CanWrite))
            {
                object comVal = prop.GetValue(this, null);
                object objVal = prop.GetValue(obj, null);
                if (!comVal.Equals(objVal))
                {
                    return false;
                }
            }

            return true;
        }



        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }

        /// <summary>
        /// The explicit interface member forwards to the typed Clone, so both return the same kind
        /// of copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Deep copy object
        /// </summary>
        /// <returns></returns>
        public HarvestCoefficients Clone()
        {
            // All properties are doubles, so the member-wise copy can be changed without affecting
            // the original.
            return (HarvestCoefficients)MemberwiseClone();
        }

    }
}
