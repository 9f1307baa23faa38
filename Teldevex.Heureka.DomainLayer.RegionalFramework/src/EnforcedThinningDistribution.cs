using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Used in editor for enforced thinning.
    /// </summary>
    [Serializable]
    public class EnforcedThinningDistribution : ICloneable, ISerializable
    {
        #region TYPES

        /// <summary>
        /// Class 0 is chosen by dominant height and the other classes by relative age; order must
        /// match AgeClassUpperLimits and the first index of Distribution.
        /// </summary>
        public enum AgeClassBoundary
        {
            [Description("Dom height <= 11 m")]
            DominantHeightUpTo11,
            [Description("-0,50")]
            Class1,
            [Description("-0,90")]
            Class2,
            [Description("-1,10")]
            Class3,
            [Description("1,11+")]
            Class4
        }

        /// <summary>
        /// The limit Description shows as -1,10 while BasalAreaUpperLimits uses 1 at this position.
        /// </summary>
        public enum BasalAreaClassBoundary
        {
            [Description("-0,50")]
            Class0,
            [Description("-0,75")]
            Class1,
            [Description("-1,10")]
            Class2,
            [Description("-1,25")]
            Class3,
            [Description("1,26+")]
            Class4
        }
        #endregion TYPES

        #region FIELDS
        private const int currentSerializationVersion = 1;
        /// <summary>
        /// Jagged matrix [age class][basal-area class] of allowed area shares, as fractions.
        /// </summary>
        private double[][] _distribution;
        private static int ageArrayLength = Enum.GetValues(typeof(AgeClassBoundary)).Length;
        private static int basalAreaArrayLength = Enum.GetValues(typeof(BasalAreaClassBoundary)).Length;

        #endregion FIELDS

        #region CONSTRUCTORS
        /// <summary>
        /// Constructs this object with default settings.
        /// </summary>
        public EnforcedThinningDistribution()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// Constructs this object as a deep copy of an existing EnforcedThinningDistribution.
        /// </summary>
        /// <param name="original">The object to copy.</param>
        public EnforcedThinningDistribution(EnforcedThinningDistribution original)
        {
            initializeDistributionMatrix();
            for (int i = 0; i < _distribution.Length; i++)
            {
                for (int j = 0; j < _distribution[i].Length; j++)
                {
                    _distribution[i][j] = original._distribution[i][j];
                }
            }
        }

        /// <summary>
        /// Constructs this object from serialized data.
        /// </summary>
        protected EnforcedThinningDistribution(SerializationInfo info, StreamingContext context)
        {
            int version = 0;
            if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
            {
                version = info.GetInt32("Version");
            }

            // Any version other than the current one gets default values.
            if (version != currentSerializationVersion)
            {
                SetDefaultValues();
                return;
            }


            using (var reader = SerializationReader.GetReader(info))
            {
                try
                {
                    if (reader.Eof())
                    {
                        SetDefaultValues();
                    }
                    else
                    {
                        //Thinning distribution
                        int thinningDistributionAgeLength = reader.ReadInt32();
                        int thinningDistributionBALength = reader.ReadInt32();
                        // Stored dimensions must equal the current enum sizes; otherwise defaults
                        // are used.
                        if (thinningDistributionAgeLength != ageArrayLength || thinningDistributionBALength != basalAreaArrayLength)
                        {
                            SetDefaultValues();
                        }
                        else
                        {
                            initializeDistributionMatrix();
                            for (int i = 0; i < ageArrayLength; i++)
                            {
                                for (int j = 0; j < basalAreaArrayLength; j++)
                                {
                                    // Values are read row by row, age first, matching the write
                                    // order in GetObjectData.
                                    _distribution[i][j] = reader.ReadDouble();
                                }
                            }
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    // A truncated stream gives defaults, replacing the partly filled matrix.
                    SetDefaultValues();
                }
            }
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES
        [ReadOnly(true), Browsable(false)]
        public static List<double> AgeClassUpperLimits
        {
            get
            {
                // Index 0 is never used for relative age: EnforcedThinning checks limits from
                // index 1 and uses dominant height for class 0.
                return new List<double>(new double[] { double.MinValue, 0.5, 0.9, 1.1, double.MaxValue });
            }
        }
        [ReadOnly(true), Browsable(false)]
        public static List<double> BasalAreaUpperLimits
        {
            get
            {
                // Limits on RGD; a value below the limit at index i gets class i, and the last is
                // open-ended.
                return new List<double>(new double[] { 0.5, 0.75, 1, 1.25, double.MaxValue });
            }
        }
        #endregion PROPERTIES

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
            if (!(obj is EnforcedThinningDistribution rps))
            {
                return false;
            }

            if (_distribution.Length != rps._distribution.Length)
            {
                return false;
            }

            for (int i = 0; i < _distribution.Length; i++)
            {
                // Rows are compared element by element.
                if (!_distribution[i].SequenceEqual(rps._distribution[i]))
                {
                    return false;
                }
            }

            return true;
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
        /// Gets the maximum share of area for enforced thinning per age class and basal area class.
        /// </summary>
        [Description("The maximum share of area for performing enforced thinning. Specified on dominant height, relative age and relative basal area difference (RGD), in percentage.")]
        [Editor(typeof(EnforcedThinningSettingsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double[][] Distribution
        {
            get { return _distribution; }
        }
        #endregion PROPERTIES


        #region ISERIALIZABLE

        private void initializeDistributionMatrix()
        {
            _distribution = new double[ageArrayLength][];
            for (int i = 0; i < ageArrayLength; i++)
            {
                _distribution[i] = new double[basalAreaArrayLength];
            }
        }

        public void SetDefaultValues()
        {
            initializeDistributionMatrix();
            // Rows are age classes and columns basal-area classes; 0.05 allows 5 % of that class's
            // area.
            _distribution[0][0] = 0.05;
            _distribution[0][1] = 0.10;
            _distribution[0][2] = 0.10;
            _distribution[0][3] = 0.05;
            _distribution[0][4] = 0.06;

            _distribution[1][0] = 0.05;
            _distribution[1][1] = 0.10;
            _distribution[1][2] = 0.10;
            _distribution[1][3] = 0.05;
            _distribution[1][4] = 0.04;

            _distribution[2][0] = 0.05;
            _distribution[2][1] = 0.10;
            _distribution[2][2] = 0.10;
            _distribution[2][3] = 0.05;
            _distribution[2][4] = 0.04;

            _distribution[3][0] = 0.05;
            _distribution[3][1] = 0.05;
            _distribution[3][2] = 0.05;
            _distribution[3][3] = 0.06;
            _distribution[3][4] = 0.06;

            _distribution[4][0] = 0.05;
            _distribution[4][1] = 0.05;
            _distribution[4][2] = 0.05;
            _distribution[4][3] = 0.03;
            _distribution[4][4] = 0.06;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public EnforcedThinningDistribution Clone()
        {
            return new EnforcedThinningDistribution(this);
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
                // Dimensions are written first so the reader can reject data from a different
                // class layout.
                writer.Write(ageArrayLength);
                writer.Write(basalAreaArrayLength);
                for (int i = 0; i < ageArrayLength; i++)
                {
                    for (int j = 0; j < basalAreaArrayLength; j++)
                    {
                        writer.Write(_distribution[i][j]);
                    }
                }

                writer.AddToInfo(info);
            }
        }
        #endregion ISERIALIZABLE

        object ICloneable.Clone()
        {
            return this.Clone();
        }

    }
}
