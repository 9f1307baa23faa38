using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    ///  Configuration are serializable
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    [Editor(typeof(NumberOfPlantsYoungForestEditor), typeof(UITypeEditor))]
    public class NumberOfPlantsYoungForestConfiguration : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        #region private properties

        private int _pineA;
        private double _pineB;
        private int _spruceA;
        private double _spruceB;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pineA">Pine A coefficient when calculating the number of plants after regeneration.</param>
        /// <param name="pineB">Pine B coefficient when calculating the number of plants after regeneration.</param>
        /// <param name="spruceA">Spruce A coefficient when calculating the number of plants after regeneration.</param>
        /// <param name="spruceB">Spruce B coefficient when calculating the number of plants after regeneration.</param>
        public NumberOfPlantsYoungForestConfiguration(int pineA, double pineB, int spruceA, double spruceB)
        {
            _pineA = pineA;
            _pineB = pineB;
            _spruceA = spruceA;
            _spruceB = spruceB;
        }

        /// <summary>
        /// Deserialization reads the same four names that GetObjectData writes. If a field is
        /// renamed, both sides must change together, because nameof ties the stored key to the
        /// field name.
        /// </summary>
        protected NumberOfPlantsYoungForestConfiguration(SerializationInfo info, StreamingContext context)
        {
            // With no info the fields keep their defaults of 0.
            if (info != null)
            {
                _pineA = info.GetInt32(nameof(_pineA));
                _pineB = info.GetDouble(nameof(_pineB));
                _spruceA = info.GetInt32(nameof(_spruceA));
                _spruceB = info.GetDouble(nameof(_spruceB));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// coefficient for the calculation of number of plants
        /// if Pine is the dominant
        /// </summary>
        [Description("Defines A coefficient in function for calculating number of species to plant, if dominating species is pine. Number of plants = A x SiteIndex (m) + B")]
        [DefaultValue(650)]
        public int PineA
        {
            get { return _pineA; }
            set { ChangeProperty(ref _pineA, value, nameof(PineA)); }
        }

        /// <summary>
        /// coefficient for the calculation of number of plants
        /// if Pine is the dominant
        /// </summary>
        [Description("B coefficient in function for calculating number of species to plant, if dominating species is pine. Number of plants = A x SiteIndex (m) + B")]
        [DefaultValue(82.5)]
        public double PineB
        {
            get { return _pineB; }
            set { ChangeProperty(ref _pineB, value, nameof(PineB)); }
        }

        /// <summary>
        /// coefficient for the calculation of number of plants
        /// if Spruce is the dominant
        /// </summary>
        [Description("A coefficient in function for calculating number of species to plant, if dominating species is spruce. Number of plants = A x SiteIndex (m) + B")]
        [DefaultValue(425)]
        public int SpruceA
        {
            get { return _spruceA; }
            set { ChangeProperty(ref _spruceA, value, nameof(SpruceA)); }
        }

        /// <summary>
        /// coefficient for the calculation of number of plants
        /// if Spruce is the dominant
        /// </summary>
        [Description("B coefficient in function for calculating number of species to plant, if dominating species is spruce. Number of plants = A x SiteIndex (m) + B")]
        [DefaultValue(65.5)]
        public double SpruceB
        {
            get { return _spruceB; }
            set { ChangeProperty(ref _spruceB, value, nameof(SpruceB)); }
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Lists the values in the order pine A, pine B, spruce A, spruce B, separated by "; ".
        /// </summary>
        public override string ToString()
        {
            return $"{_pineA}; {_pineB}; {_spruceA}; {_spruceB}";
        }

        /// <summary>
        /// Two configurations are equal when all four coefficients match, whatever their event
        /// subscribers. Any obj that is not this type, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is NumberOfPlantsYoungForestConfiguration))
            {
                return false;
            }

            // The doubles are compared exactly, so 82.5 and 82.50000001 are different.
            return
                _pineA.Equals(((NumberOfPlantsYoungForestConfiguration)obj).PineA) &&
                _pineB.Equals(((NumberOfPlantsYoungForestConfiguration)obj).PineB) &&
                _spruceA.Equals(((NumberOfPlantsYoungForestConfiguration)obj).SpruceA) &&
                _spruceB.Equals(((NumberOfPlantsYoungForestConfiguration)obj).SpruceB);
        }

        public override int GetHashCode()
        {
#pragma warning disable 659
            return base.GetHashCode();
#pragma warning restore 659
        }

        /// <summary>
        /// Returns a new instance that is a copy of the current instance.
        /// </summary>
        /// <returns>A new instance that is a copy of the current instance.</returns>
        public NumberOfPlantsYoungForestConfiguration Clone()
        {
            // MemberwiseClone copies the four values, and it would also copy the subscriber list.
            // Clearing the handlers keeps listeners of the original from receiving changes made to
            // the copy.
            NumberOfPlantsYoungForestConfiguration clone =
                (NumberOfPlantsYoungForestConfiguration) MemberwiseClone();
            clone.ClearEventHandlers();
            return clone;
        }

        /// <summary>
        /// When implemented by a class, returns a new object that is a copy
        /// of the current object.
        /// </summary>
        /// <returns>A duplicate of the current object with the same values in all properties.</returns>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Serialization

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes nothing when info is null. The constructor tolerates the same case.
            if (info != null)
            {
                info.AddValue(nameof(_pineA), _pineA);
                info.AddValue(nameof(_pineB), _pineB);
                info.AddValue(nameof(_spruceA), _spruceA);
                info.AddValue(nameof(_spruceB), _spruceB);
            }
        }

        #endregion
    }
}
