/*
 * Holds four double parameters, Alfa, Beta, Gamma and DefaultProduction, starting from fixed
 * defaults, and lets them be copied, serialized and compared by value. Setters pass each change
 * through the inherited ChangeProperty. The copy constructor, Clone and the serialization pair all
 * move the same four values. GetObjectData and the private serialization constructor must use the
 * same four keys, since each reads back exactly what the other wrote.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    [Serializable]
    [Editor(typeof(NormalProductionConfigurationEditor), typeof(UITypeEditor))]
    public class NormalProductionConfiguration : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<NormalProductionConfiguration>
    {
        #region private fields

        private double _alfa;
        private double _beta;
        private double _gamma;
        private double _default;

        #endregion

        #region constructors

        /// <summary>
        /// These defaults also fill any instance deserialized with a null info, because the
        /// serialization constructor chains here.
        /// </summary>
        public NormalProductionConfiguration()
        {
            _alfa = 164.16;
            _beta = 6.3582;
            _gamma = 2.8967;
            _default = 1.0;
        }

        /// <summary>
        /// Copies through the public getters, so a null original throws NullReferenceException.
        /// </summary>
        public NormalProductionConfiguration(NormalProductionConfiguration original)
        {
            _alfa = original.Alfa;
            _beta = original.Beta;
            _gamma = original.Gamma;
            _default = original.DefaultProduction;
        }

        /// <summary>
        /// Each GetValue throws SerializationException if a key written by GetObjectData is absent,
        /// so renaming a key breaks reading older streams.
        /// </summary>
        private NormalProductionConfiguration(SerializationInfo info, StreamingContext context) : this()
        {
            if (info != null)
            {
                _alfa = (double)info.GetValue("_alfa", typeof(double));
                _beta = (double)info.GetValue("_beta", typeof(double));
                _gamma = (double)info.GetValue("_gamma", typeof(double));
                _default = (double)info.GetValue("_default", typeof(double));
            }
        }

        #endregion

        #region public methods

        public double Alfa
        {
            get => _alfa;
            set => ChangeProperty(ref _alfa, value, "Alfa");
        }

        public double Beta
        {
            get => _beta;
            set => ChangeProperty(ref _beta, value, "Beta");
        }

        public double Gamma
        {
            get => _gamma;
            set => ChangeProperty(ref _gamma, value, "Gamma");
        }

        public double DefaultProduction
        {
            get => _default;
            set => ChangeProperty(ref _default, value, "DefaultProduction");
        }

        public override string ToString()
        {
            // Shows a fixed resource text instead of the parameter values, whatever they are.
            return Properties.Resources.ControlTableNestedPropertyText_Click_to_Edit;
        }

        /// <summary>
        /// All fields are doubles, so the copy shares no state with this instance.
        /// </summary>
        public NormalProductionConfiguration Clone()
        {
            return new NormalProductionConfiguration(this);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                info.AddValue("_alfa", _alfa, typeof(double));
                info.AddValue("_beta", _beta, typeof(double));
                info.AddValue("_gamma", _gamma, typeof(double));
                info.AddValue("_default", _default, typeof(double));
            }
        }

        /// <summary>
        /// Uses double.Equals, so NaN matches NaN, unlike ==, which keeps Equals consistent with
        /// GetHashCode.
        /// </summary>
        public bool Equals(NormalProductionConfiguration other)
        {
            if ((object)other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }

            return _alfa.Equals(other._alfa) && _beta.Equals(other._beta) && _gamma.Equals(other._gamma) &&
                   _default.Equals(other._default);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            // With this exact type check, a subclass instance never equals a base instance, even
            // with identical values.
            if (obj.GetType() != GetType()) { return false; }

            return Equals((NormalProductionConfiguration)obj);
        }

        public override int GetHashCode()
        {
            // Combines the four field hashes in the same order that Equals compares them.
            // Multiplying by 397 before each XOR means swapped values, such as Alfa and Beta
            // trading places, usually give different hashes.
            return ((_alfa.GetHashCode() * 397 ^ _beta.GetHashCode()) * 397 ^ _gamma.GetHashCode()) * 397 ^ _default.GetHashCode();
        }

        #endregion
    }
}
