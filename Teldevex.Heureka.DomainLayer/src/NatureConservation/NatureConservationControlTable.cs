/*
 * The nature conservation settings of a forest domain: the share of each stand set aside as a
 * conservation patch when areas are cloned and split, and how the set-aside units that come out
 * of it (inner-stand patches and edge zones) are treated in the simulation: which treatment
 * (none or selection felling) they may get, from which area up, whether their program depends
 * on the parent stand's program, and whether the first generation simply repeats the parent's
 * treatments. The table lives in the domain settings category (SetAsideTreatmentHandler and
 * the clone-and-split worker read it from ForestDomain.DomainSettingsCategory).
 * Defaults: no patch (0 %), no treatment, no minimum area, dependent on the parent, first
 * generation not copied from the parent; with these the set-aside units are left untreated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.NatureConservation
{
    [TypeConverter(typeof(PropertySorter))]
    [ControlTable(Category = ControlCategoryType.DomainSettingsCategory)]
    [Description("Nature Conservation")]
    [HelpPage("ControlTable_NatureConservation", HelpPageType.Help)]
    public class NatureConservationControlTable : ControlTable, ICloneable
    {
        /// <summary>
        /// These category names are the group headings the property grid shows, so renaming one
        /// changes what users see; the PropertyOrder values leave gaps (1, 10 to 13, 20 to 23) so
        /// each group's properties stay together.
        /// </summary>
        private const string CATEGORY_PATCH = "Set-aside patch";
        private const string CATEGORY_INNER = "Set-aside within stand";
        private const string CATEGORY_EDGE = "Set-aside edge zone";

        /// <summary>
        /// The initial values must match the DefaultValue attributes below (None, true, and zero or
        /// false elsewhere), as the grid compares against DefaultValue to tell a changed value from
        /// a default and to reset it.
        /// </summary>
        private double _areaProportion;
        private TreatmentType _innerStandTreatmentType = TreatmentType.None;
        private double _innerStandMinArea;
        private bool _innerStandDependent = true;
        private bool _innerStandTreatAsParentFirstGeneration;
        private TreatmentType _edgeZoneTreatmentType = TreatmentType.None;
        private double _edgeZoneMinArea;
        private bool _edgeZoneDependent = true;
        private bool _edgeZoneTreatAsParentFirstGeneration;

        [Description("Share of each stand's area (0-1) that is set aside as a nature conservation patch when the stands of the domain are split")]
        [Category(CATEGORY_PATCH)]
        [DefaultValue(0d)]
        [DisplayName("Area Proportion")]
        [PropertyOrder(1)]
        public double AreaProportion
        {
            get { return _areaProportion; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Out-of-range values throw and leave the stored proportion unchanged; both bounds
                // are allowed, so 0 means no patch and 1 sets aside the whole stand.
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException(nameof(AreaProportion), value, "The area proportion must lie between 0 and 1.");
                ChangeProperty(ref _areaProportion, value);
            }
        }

        /// <summary>
        /// The setter accepts any TreatmentType; only the property's type converter narrows what
        /// the grid offers.
        /// </summary>
        [Description("Treatment allowed in set-aside patches within stands (None or Selection)")]
        [Category(CATEGORY_INNER)]
        [DefaultValue(TreatmentType.None)]
        [DisplayName("Treatment Type")]
        [TypeConverter(typeof(SetAsideTreatmentTypeConverter))]
        [PropertyOrder(10)]
        public TreatmentType InnerStandTreatmentType
        {
            get { return _innerStandTreatmentType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ChangeProperty(ref _innerStandTreatmentType, value); }
        }

        [Description("Smallest area (ha) of a set-aside patch within a stand that is treated; 0 means no limit")]
        [Category(CATEGORY_INNER)]
        [DefaultValue(0d)]
        [DisplayName("Minimum Area")]
        [PropertyOrder(11)]
        public double InnerStandMinArea
        {
            get { return _innerStandMinArea; }
            // Unlike AreaProportion, negative input is clamped and not rejected: a value of -2 is
            // stored as 0, which means no limit.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ChangeProperty(ref _innerStandMinArea, Math.Max(0, value)); }
        }

        /// <summary>
        /// This flag and EdgeZoneDependent are what GetDependency turns into a DependencyType for
        /// the program generator.
        /// </summary>
        [Description("True when the program of a set-aside patch within a stand depends on the program of its parent stand")]
        [Category(CATEGORY_INNER)]
        [DefaultValue(true)]
        [DisplayName("Dependent on Parent")]
        [PropertyOrder(12)]
        public bool InnerStandDependent
        {
            get { return _innerStandDependent; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ChangeProperty(ref _innerStandDependent, value); }
        }

        /// <summary>
        /// This flag is kept apart from InnerStandDependent: a set-aside unit can depend on its
        /// parent stand without copying the parent's first-generation treatments.
        /// </summary>
        [Description("True when the first generation of a set-aside patch within a stand repeats the treatments of its parent stand")]
        [Category(CATEGORY_INNER)]
        [DefaultValue(false)]
        [DisplayName("Treat as Parent in First Generation")]
        [PropertyOrder(13)]
        public bool InnerStandTreatAsParentFirstGeneration
        {
            get { return _innerStandTreatAsParentFirstGeneration; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ChangeProperty(ref _innerStandTreatAsParentFirstGeneration, value); }
        }

        [Description("Treatment allowed in set-aside edge zones (None or Selection)")]
        [Category(CATEGORY_EDGE)]
        [DefaultValue(TreatmentType.None)]
        [DisplayName("Treatment Type")]
        [TypeConverter(typeof(SetAsideTreatmentTypeConverter))]
        [PropertyOrder(20)]
        public TreatmentType EdgeZoneTreatmentType
        {
            get { return _edgeZoneTreatmentType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ChangeProperty(ref _edgeZoneTreatmentType, value); }
        }

        [Description("Smallest area (ha) of a set-aside edge zone that is treated; 0 means no limit")]
        [Category(CATEGORY_EDGE)]
        [DefaultValue(0d)]
        [DisplayName("Minimum Area")]
        [PropertyOrder(21)]
        public double EdgeZoneMinArea
        {
            get { return _edgeZoneMinArea; }
            // Clamps in the same way as InnerStandMinArea, so a negative entry becomes 0 and no
            // limit applies.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ChangeProperty(ref _edgeZoneMinArea, Math.Max(0, value)); }
        }

        [Description("True when the program of a set-aside edge zone depends on the program of its parent stand")]
        [Category(CATEGORY_EDGE)]
        [DefaultValue(true)]
        [DisplayName("Dependent on Parent")]
        [PropertyOrder(22)]
        public bool EdgeZoneDependent
        {
            get { return _edgeZoneDependent; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ChangeProperty(ref _edgeZoneDependent, value); }
        }

        [Description("True when the first generation of a set-aside edge zone repeats the treatments of its parent stand")]
        [Category(CATEGORY_EDGE)]
        [DefaultValue(false)]
        [DisplayName("Treat as Parent in First Generation")]
        [PropertyOrder(23)]
        public bool EdgeZoneTreatAsParentFirstGeneration
        {
            get { return _edgeZoneTreatAsParentFirstGeneration; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ChangeProperty(ref _edgeZoneTreatAsParentFirstGeneration, value); }
        }

        /// <summary>
        /// The dependency of a set-aside type as the DependencyType the program generator shows.
        /// Units that are not set-asides are independent.
        /// </summary>
        public DependencyType GetDependency(SetAsideType setAsideType)
        {
            // Worked cases: WithinStand with InnerStandDependent true gives Dependent, and
            // EdgeZone with EdgeZoneDependent false gives Independent. Any other SetAsideType
            // value, including units that are not set-asides, gives Independent whatever the two
            // flags say.
            switch (setAsideType)
            {
                case SetAsideType.WithinStand: return _innerStandDependent ? DependencyType.Dependent : DependencyType.Independent;
                case SetAsideType.EdgeZone: return _edgeZoneDependent ? DependencyType.Dependent : DependencyType.Independent;
                default: return DependencyType.Independent;
            }
        }

        /// <summary>
        /// Selection felling settings are shown only where selection felling is chosen.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            // Starting from the base list keeps whatever the base already hides. The list is
            // rebuilt on every call from the current fields, so changing a treatment type takes
            // effect the next time the grid asks.
            var hide = new List<string>(base.GetPropertyNamesToHide());
            // A minimum area is hidden only while its treatment type is None, and it is shown for
            // every other type; the hidden value stays stored and is not reset.
            if (_innerStandTreatmentType == TreatmentType.None)
                hide.Add(nameof(InnerStandMinArea));
            if (_edgeZoneTreatmentType == TreatmentType.None)
                hide.Add(nameof(EdgeZoneMinArea));
            return hide;
        }

        public override int GetLatestVersion()
        {
            return 1;
        }

        public NatureConservationControlTable Clone()
        {
            // MemberwiseClone copies every field, all of them value types here, so the copy's
            // settings are independent of the original's; it also copies any delegate fields the
            // instance holds.
            var clone = (NatureConservationControlTable)MemberwiseClone();
            // ClearEventHandlers is called on the copy only, so the original keeps its own
            // handlers.
            clone.ClearEventHandlers();
            return clone;
        }

        object ICloneable.Clone()
        {
            // The explicit interface member returns the same typed clone for callers that only
            // know ICloneable.
            return Clone();
        }
    }
}
