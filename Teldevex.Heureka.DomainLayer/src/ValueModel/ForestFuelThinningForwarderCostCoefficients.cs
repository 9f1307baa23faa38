/*
 * Holds the seven forwarder coefficients read by the forest fuel thinning forwarding productivity
 * formula. They can be built directly or restored through ISerializable, where PropertySerializer
 * handles both directions. Equality compares all seven values, and Clone returns an independent
 * copy.
 */
using System;
using Teldevex.Heureka.BaseLayer.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// A class for holding coefficients for the forwarder cost functions used in ForestFuelThinning
    /// </summary>
    [Serializable]
    public class ForestFuelThinningForwarderCostCoefficients : ISerializable
    {

        /// <summary>
        /// The forwarding formula divides by this value in several terms, so it must be non-zero.
        /// </summary>
        [DisplayName("gv")]
        [Description("")]
        public double cGv { get; set; }
        /// <summary>
        /// vSkot and load size divide the terrain-transport term, and vLast divides the
        /// loaded-travel term. Zero makes the productivity infinite or undefined.
        /// </summary>
        [DisplayName("vSkot (m/min)")]
        public double cVskot { get; set; }
        [DisplayName("vLast (m/min)")]
        public double cVlast { get; set; }
        [DisplayName("Load Size (m3f biomass)")]
        public double cLoadSize { get; set; }
        [DisplayName("a")]
        public double cA { get; set; }
        [DisplayName("b")]
        public double cB { get; set; }
        [DisplayName("kc")]
        public double cKc { get; set; }

        public ForestFuelThinningForwarderCostCoefficients()
        {

        }

        /// <summary>
        /// This is the deserialization counterpart of GetObjectData. Both hand the property values
        /// to PropertySerializer.
        /// </summary>
        public ForestFuelThinningForwarderCostCoefficients(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Deserialize(this, info);
        }

        public ForestFuelThinningForwarderCostCoefficients(double gv, double vSkot, double vLast, double loadSize, double a, double b, double kc)
        {
            cGv = gv;
            cVskot = vSkot;
            cVlast = vLast;
            cLoadSize = loadSize;
            cA = a;
            cB = b;
            cKc = kc;
        }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }
        public override bool Equals(object obj)
        {
            var other = obj as ForestFuelThinningForwarderCostCoefficients;
            if (obj == null || other == null)
            {
                return false;
            }

            // Returns true only when all seven values match. Double.Equals treats NaN as equal to
            // NaN, so two sets holding NaN in the same place compare equal.
            if (cGv.Equals(other.cGv))
            {
                if (cVskot.Equals(other.cVskot))
                {
                    if (cVlast.Equals(other.cVlast))
                    {
                        if (cLoadSize.Equals(other.cLoadSize))
                        {
                            if (cA.Equals(other.cA)){
                                if (cB.Equals(other.cB))
                                {
                                    return cKc.Equals(other.cKc);
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        public override string ToString()
        {
            // Values are written in constructor order (gv, vSkot, vLast, loadSize, a, b, kc) using
            // current-culture number formatting.
            return string.Format("{0}; {1}; {2}; {3}; {4}; {5}; {6}", cGv, cVskot, cVlast, cLoadSize, cA, cB, cKc);
        }

        /// <summary>
        /// Deep copy object
        /// </summary>
        /// <returns></returns>
        public ForestFuelThinningForwarderCostCoefficients Clone()
        {
            // Every property is a double, so the member-wise copy shares no state with the
            // original.
            return (ForestFuelThinningForwarderCostCoefficients)MemberwiseClone();
        }

    }
}
