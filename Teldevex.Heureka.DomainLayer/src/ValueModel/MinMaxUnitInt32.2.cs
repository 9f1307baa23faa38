/*
 * Holds an integer minimum and maximum together with a unit string, and exposes both bounds as
 * overridden properties marked with the Unit attribute.
 */
using System;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof( DefaultValueObjectConverter))]
    public class MinMaxUnitInt32 : MinMaxInt32
    {
        /// <summary>
        /// Unit text given at construction; it may be null because the constructor defaults it.
        /// </summary>
        private string _unit;

        public MinMaxUnitInt32(int min, int max, string unit= null) : base(min, max) { _unit = unit; }

        #region Min
        [Unit()]
        public override int Min { get; set; }
        #endregion

        #region Max        
        [Unit()]
        public override int Max { get; set; }
        #endregion

        /// <summary>
        /// Deserialization constructor; all restoring is left to the base class.
        /// </summary>
        protected MinMaxUnitInt32(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
