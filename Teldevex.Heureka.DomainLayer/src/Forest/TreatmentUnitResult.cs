using System;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Information about a <see cref="TreatmentUnit"/> that is to be stored in a <see cref="PredictionUnit"/>. 
    /// </summary>
    /// <remarks>
    /// To avoid duplication of data, as a lots of data about a <see cref="TreatmentUnit"/> are visible in the <see cref="PredictionUnit"/>, it seems
    /// most natural to only store a few values, such as the <see cref="Guid"/> and the <see cref="Description"/> of the <see cref="TreatmentUnit"/>.
    /// </remarks>
    public class TreatmentUnitInfo
    {
        /// <summary>
        /// Null means no impediment value is known.
        /// </summary>
        private double? _impedimentFraction;

        /// <summary>
        /// StandRegisterId and parentGuid are nullable because a TreatmentUnit need not come from a
        /// stand register or have a parent.
        /// </summary>
        public TreatmentUnitInfo(Guid guid, string description, Area owningArea, DateTime date, double areaFactor, Guid? parentGuid, SetAsideType? setAsideType, int? standRegisterId)
        {
            OwningArea = owningArea;
            Guid = guid;
            Description = description;
            Date = date;
            ParentGuid = parentGuid;
            AdjustedAreaFactor = areaFactor;
            SetAsideType = setAsideType;
            StandRegisterId = standRegisterId;
        }

        /// <summary>
        /// With calculateSiteIndex false SiteIndex stays 0, which skips reading tu.SiteData.
        /// </summary>
        public TreatmentUnitInfo(TreatmentUnit tu, bool calculateSiteIndex = true) : 
            this(tu.TreatmentUnitGuid, tu.Description, tu.OwningArea, tu.Date, 
                tu.AdjustedAreaFactor, tu.ParentTreatmentUnitGuid, tu.SetAsideType, tu.StandObjectData?.StandRegisterId)
        {
            ImpedimentFraction = tu.Impediment;
            if (calculateSiteIndex)
            {
                SiteIndex = tu.SiteData.SiteIndex;
            }
        }

        public Area OwningArea { get; private set; }

        public Guid Guid { get; private set; }

        public Guid? ParentGuid { get; private set; }

        public SetAsideType? SetAsideType { get; private set; }

        public string Description { get; private set; }

        public DateTime Date { get; private set; }

        public double AdjustedAreaFactor { get; private set; }

        public double? ImpedimentFraction
        {
            get => _impedimentFraction;
            set => _impedimentFraction = value;
        }

        public double SiteIndex { get; set; }

        public int? StandRegisterId { get; set; }
    }

    /// <summary>
    /// Decorating attribute to distinguish one ore more key columns from the others
    /// </summary>
    /// <remarks>
    /// When pivoting the TreatmentUnitResult, it is possible to replace the key column with one or more discriminator columns. How
    /// many such columns shal be replacing depend on the number and type of attributes in the <see cref="TreatmentUnitResult" />
    /// that are decorated with this atribute.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property), CLSCompliant(false)]
    public class TreatmentUnitResultAdditionalKeyColumnAttribute : Attribute
    {
        /// <summary>
        /// The flag lets a property carry the attribute and still be marked as not being an extra
        /// key column.
        /// </summary>
        private readonly bool _isAdditionalKeyColumn;
        public TreatmentUnitResultAdditionalKeyColumnAttribute(bool isAdditionalKeyColumn)
        {
            _isAdditionalKeyColumn = isAdditionalKeyColumn;
        }

        public bool IsAdditionalKeyColumn => _isAdditionalKeyColumn;
    }
}
