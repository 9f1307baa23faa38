/*
 * Holds a named set of four harvest coefficient groups (processing, moving, felling and boom) plus
 * a Default flag. The name-only constructor fills any missing group from
 * DefaultHarvestCoefficients, while the parameterless, full and deserialization constructors leave
 * groups as given. Serialization goes both ways through PropertySerializer. Clone and Equals work
 * group by group, so both expect all four groups to be set.
 */
using Teldevex.Heureka.BaseLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable]
    public class ForestFuelCustomCoefficients : ISerializable, ICloneable
    {
        // Properties for serialization and deserialization
        public string Name { get; set; }
        public HarvestCoefficients CProc { get; set; }
        public HarvestCoefficients CMoveTree { get; set; }
        public HarvestCoefficients CFellTree { get; set; }
        public HarvestCoefficients CBoomTree { get; set; }
        public bool Default { get; set; }

        public ForestFuelCustomCoefficients()
        { }

        public ForestFuelCustomCoefficients( string name)
        {
            Name = name;
            // All four groups are still null here, so each one receives its default.
            initDefaultCoefficents();
        }

        // Deserialization constructor
        public ForestFuelCustomCoefficients(SerializationInfo info, StreamingContext context)
        {
            // Properties come only from the stored data; no defaults are applied, so a group
            // missing there stays null.
            PropertySerializer.Deserialize(this, info);
        }
        public ForestFuelCustomCoefficients(string name, HarvestCoefficients cProc, HarvestCoefficients cMoveTree,
        HarvestCoefficients cFellTree, HarvestCoefficients cBoomTree)
        {
            Name = name;
            CProc = cProc;
            CMoveTree = cMoveTree;
            CFellTree = cFellTree;
            CBoomTree = cBoomTree;
        }

        /// <summary>
        /// Only null groups are replaced, so groups already set are kept.
        /// </summary>
        private void initDefaultCoefficents() {
            if (CProc == null) { CProc = DefaultHarvestCoefficients.DefaultProcessingTimeCoefficients(); }
            if (CMoveTree == null) { CMoveTree = DefaultHarvestCoefficients.DefaultDrivingTimeCoefficients(); }
            if (CFellTree == null) { CFellTree = DefaultHarvestCoefficients.DefaultFellingCoefficients(); }
            if (CBoomTree == null) { CBoomTree = DefaultHarvestCoefficients.DefaultBoomCoefficients(); }
        }

        // Serialization method
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }

        public ForestFuelCustomCoefficients Clone() {
            // MemberwiseClone copies Name and Default; each group reference is then replaced by
            // that group's own Clone result.
            ForestFuelCustomCoefficients cloned = (ForestFuelCustomCoefficients)this.MemberwiseClone();
            cloned.CProc = CProc.Clone();
            cloned.CFellTree = CFellTree.Clone();
            cloned.CMoveTree = CMoveTree.Clone();
            cloned.CBoomTree = CBoomTree.Clone();
            return cloned;
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override string ToString()
        {
            // Falls back to the type name when Name is null.
            return this.Name??base.ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is ForestFuelCustomCoefficients))
            {
                return false;
            }

            ForestFuelCustomCoefficients other = obj as ForestFuelCustomCoefficients;
            // Default is not compared, so two sets that differ only in that flag are equal; a null
            // group on this instance throws here.
            return this.Name == other.Name &&
                   this.CBoomTree.Equals(other.CBoomTree) &&
                   this.CFellTree.Equals(other.CFellTree) &&
                   this.CMoveTree.Equals(other.CMoveTree) &&
                   this.CProc.Equals(other.CProc);
        }
    }
}
