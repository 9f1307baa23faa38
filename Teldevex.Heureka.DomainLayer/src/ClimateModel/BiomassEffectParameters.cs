/*
 * Holds one set of the climate biomass effect parameters: three required values a, b and c, plus
 * three optional CO2 values that stay null when not given. The object is immutable after
 * construction. It takes part in .NET binary serialization through ISerializable: GetObjectData
 * writes a version number and the six values under fixed keys, and the serialization constructor
 * reads the same keys back.
 */
using System;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    /// <summary>
    /// Parameters of the climate biomass effect, with optional CO2 parameters
    /// </summary>
    [Serializable]
    public class BiomassEffectParameters : ISerializable
    {
        private readonly double _a, _b, _c;
        private readonly double? _aCo2, _bCo2, _cCo2;

        public double a { get { return _a; } }

        public double b { get { return _b; } }

        public double c { get { return _c; } }

        public double? aCarbonDioxide { get { return _aCo2; } }

        public double? bCarbonDioxide { get { return _bCo2; } }

        public double? cCarbonDioxide { get { return _cCo2; } }

        public BiomassEffectParameters(
          double a, double b, double c,
          double? aCo2 = null, double? bCo2 = null, double? cCo2 = null)
        {
            _a = a;
            _b = b;
            _c = c;
            _aCo2 = aCo2;
            _bCo2 = bCo2;
            _cCo2 = cCo2;
        }

        /// <summary>
        /// Written under the "Version" key so the reading constructor can tell which keys the
        /// stream carries.
        /// </summary>
        private const int Version = 1;

        /// <summary>
        /// Constructor used by serialization
        /// </summary>
        public BiomassEffectParameters(
            SerializationInfo info, StreamingContext context)
        {
            var version = info.GetInt32("Version");
            // A stream whose version is below 1 leaves every field at its default: 0 for a, b and
            // c and null for the CO2 values.
            if (version >= 1)
            {
                _a = info.GetDouble("a");
                _b = info.GetDouble("b");
                _c = info.GetDouble("c");
                // The CO2 values are read with GetValue and cast to double? because they may have
                // been stored as null; GetDouble is used only for the three required values.
                _aCo2 = (double?)info.GetValue("aco2",typeof(double?));
                _bCo2 = (double?)info.GetValue("bco2", typeof(double?));
                _cCo2 = (double?)info.GetValue("cco2", typeof(double?));
            }
        }

        public void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // The keys written here must match the ones read in the serialization constructor
            // exactly; renaming one makes existing streams unreadable.
            info.AddValue("Version", Version);
            info.AddValue("a", _a);
            info.AddValue("b", _b);
            info.AddValue("c", _c);
            info.AddValue("aco2", _aCo2);
            info.AddValue("bco2", _bCo2);
            info.AddValue("cco2", _cCo2);
        }

    }
}
