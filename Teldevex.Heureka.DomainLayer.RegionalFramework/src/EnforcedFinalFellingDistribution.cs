using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Used in editor for enforced final felling.
    /// </summary>
    [Serializable]
    public class EnforcedFinalFellingDistribution : ICloneable, ISerializable
    {

        #region FIELDS

        private const int currentSerializationVersion = 1;

        /// <summary>
        /// Keys are age classes in relative age; values are the largest share of area allowed in
        /// that class, as fractions (0.05 is 5 %).
        /// </summary>
        private DictionarySerializable<AgeClassBoundary, double> _distribution =
            new DictionarySerializable<AgeClassBoundary, double>();

        #endregion FIELDS

        #region CONSTRUCTORS
        /// <summary>
        /// Constructs this object with default settings.
        /// </summary>
        public EnforcedFinalFellingDistribution()
        {
            // The parameterless constructor always starts from the fixed defaults, so a new
            // instance has one entry for every age class.
            SetDefaultValues();
        }

        /// <summary>
        /// Constructs this object as a deep copy of an existing EnforcedFinalFellingDistribution.
        /// </summary>
        /// <param name="original">The object to copy.</param>
        public EnforcedFinalFellingDistribution(EnforcedFinalFellingDistribution original)
        {
            _distribution = new DictionarySerializable<AgeClassBoundary, double>();
            // Copies key by key into a fresh dictionary, so editing the copy never changes the
            // original's entries.
            foreach (AgeClassBoundary key in original.Distribution.Keys)
            {
                _distribution.Add(key, original.Distribution[key]);
            }
        }

        /// <summary>
        /// Constructs this object from serialized data.
        /// </summary>
        protected EnforcedFinalFellingDistribution(SerializationInfo info, StreamingContext context)
        {
            int version = 0;
            if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
            {
                version = info.GetInt32("Version");
            }

            // Data with no version, or with any version other than the current one, is ignored and
            // the dictionary is filled with defaults.
            if (version != currentSerializationVersion)
            {
                SetDefaultValues();
                return;
            }


            using (var reader = SerializationReader.GetReader(info))
            {
                try
                {
                    // An empty stream falls back to defaults instead of leaving the dictionary
                    // empty.
                    if (reader.Eof())
                    {
                        SetDefaultValues();
                    }
                    else
                    {
                        int numberOfBoundaries = reader.ReadInt32();
                        // A stored count that differs from the number of enum members means the
                        // enum has changed since saving, so the stored values are dropped in
                        // favour of defaults.
                        if (numberOfBoundaries != Enum.GetValues(typeof(AgeClassBoundary)).Length)
                        {
                            SetDefaultValues();
                        }
                        else
                        {
                            // The stream holds all keys first and then all values, so both are
                            // read into arrays before pairing them by index.
                            var keys = new AgeClassBoundary[numberOfBoundaries];
                            var values = new double[numberOfBoundaries];
                            for (int k = 0; k < numberOfBoundaries; k++)
                            {
                                keys[k] = (AgeClassBoundary)reader.ReadInt32();
                            }
                            for (int v = 0; v < numberOfBoundaries; v++)
                            {
                                values[v] = reader.ReadDouble();
                            }
                            for (int i = 0; i < numberOfBoundaries; i++)
                            {
                                // A duplicate key in the stream makes Add throw, and that
                                // exception is not caught here.
                                _distribution.Add(keys[i], values[i]);
                            }
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    // A truncated stream gives defaults; entries already added are removed by
                    // SetDefaultValues.
                    SetDefaultValues();
                }
            }
        }

        #endregion CONSTRUCTORS


        #region TYPES

        [ReadOnly(true), Browsable(false)]
        public static List<double> AgeClassUpperLimits
        {
            get
            {
                // Upper limits of relative age, one for each AgeClassBoundary member in the same
                // order; the last is open-ended. A new list is returned on every call, so callers
                // may change it freely.
                return new List<double>(new double[] { 0.5, 0.7, 0.9, 1.1, 1.3, 1.5, double.MaxValue });
            }
        }

        /// <summary>
        /// The order of the members must match AgeClassUpperLimits, and the integer values are what
        /// gets serialized, so reordering them breaks saved data.
        /// </summary>
        public enum AgeClassBoundary
        {
            [Description("-0,50")]
            AgeClass0,
            [Description("-0,70")]
            AgeClass1,
            [Description("-0,90")]
            AgeClass2,
            [Description("-1,10")]
            AgeClass3,
            [Description("-1,30")]
            AgeClass4,
            [Description("-1,50")]
            AgeClass5,
            [Description("1,51+")]
            AgeClass6
        }
   #endregion TYPES


        #region METHODS
        /// <summary>
        /// Returns a string that represents the current <see cref="T:System.ValueType"></see>.
        /// </summary>
        /// <returns>
        /// A string that represents the current <see cref="T:System.ValueType"></see>.
        /// </returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Only the entry count is compared directly; the last step depends on how
            // DictionarySerializable implements Equals.
            if (!(obj is EnforcedFinalFellingDistribution rps))
            {
                return false;
            }

            if (_distribution.Count != rps._distribution.Count)
            {
                return false;
            }

            return _distribution.Equals(rps._distribution);
        }
        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion METHODS


        #region PROPERTIES
        /// <summary>
        /// Gets the maximum share of area in each age class.
        /// </summary>
        [Description("The maximum share of area in each ageclass (relative age), in percentage.")]
        [Editor(typeof(EnforcedFinalFellingSettingsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public DictionarySerializable<AgeClassBoundary, double> Distribution
        {
            get { return _distribution; }
        }
        #endregion PROPERTIES


        #region ISERIALIZABLE

        /// <summary>
        /// Clears the dictionary first so it can be called on an instance that is already filled,
        /// for example after a partial read.
        /// </summary>
        public void SetDefaultValues()
        {
            _distribution.Clear();
            _distribution.Add(AgeClassBoundary.AgeClass0, 0);
            _distribution.Add(AgeClassBoundary.AgeClass1, 0.03);
            _distribution.Add(AgeClassBoundary.AgeClass2, 0.05);
            _distribution.Add(AgeClassBoundary.AgeClass3, 0.05);
            _distribution.Add(AgeClassBoundary.AgeClass4, 0.05);
            _distribution.Add(AgeClassBoundary.AgeClass5, 0.05);
            _distribution.Add(AgeClassBoundary.AgeClass6, 0.05);
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>) for this serialization.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", currentSerializationVersion);
            using (var writer = SerializationWriter.GetWriter())
            {
                // Writes the count, then every key as an int, then every value. This is the layout
                // the deserializing constructor reads back, relying on Keys and Values being
                // enumerated in the same order.
                writer.Write(_distribution.Count);
                foreach (AgeClassBoundary key in _distribution.Keys)
                {
                    writer.Write((int)key);
                }
                foreach (double value in _distribution.Values)
                {
                    writer.Write(value);
                }

                writer.AddToInfo(info);
            }
        }
        #endregion ISERIALIZABLE

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public EnforcedFinalFellingDistribution Clone()
        {
            return new EnforcedFinalFellingDistribution(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
