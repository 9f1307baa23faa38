/*
 * Holds the stand visualisation options of the production model control table: a hidden Spatial
 * switch, the ingrowth raster cell size and affecting radius, and the virtual plot radius and
 * smallest starting distance between trees. Setters pass values to the inherited ChangeProperty.
 * The ingrowth and plot size getters repair out-of-range stored values on read. While Spatial is
 * false, GetCategoryNamesToHide hides both the ingrowth and the virtual plot categories.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.DomainLayer.ProductionModel;

    [Description("Production Model")]
    [ControlTableAttribute(AddAutomatically = true, Category = ControlCategoryType.ControlCategory)]
    public class StandVisControlTable : ProductionModelControlTable
    {
        /// <summary>
        /// These are the category headings; GetCategoryNamesToHide uses the same constants, so a
        /// rename changes both places at once.
        /// </summary>
        private const string _SPATIAL_CATEGORY = "4. Growth";
        private const string _INGROWTH_CATEGORY = "5. Ingrowth calculations";
        private const string _VIRTUAL_PLOT_CATEGORY = "6. Virtual plot";

        private bool _spatial;
        private int _virtualPlotSize;
        private int _ingrowthRasterCellsize;
        private int _ingrowthAffectingRadius;
        private double _SmallestDistanceBetweenTrees;

        #region Constructors

        /// <summary>
        /// Fields start at the same values as the DefaultValue attributes; Spatial stays false, so
        /// the ingrowth and virtual plot groups begin hidden.
        /// </summary>
        public StandVisControlTable()
        {
            _virtualPlotSize = 5;
            _SmallestDistanceBetweenTrees = 0.5;
            _ingrowthRasterCellsize = 2;
            _ingrowthAffectingRadius = 5;
        }

        #endregion

        #region Properties


        
        /// <summary>
        /// Browsable(false) keeps this out of the property grid, yet its value decides which
        /// categories GetCategoryNamesToHide hides.
        /// </summary>
        [Description("Spatial growth model")]
        [Category(_SPATIAL_CATEGORY)]
        [DefaultValue(false)]
        [Browsable(false)]
        /// ------------------------------------------------------------------------------------
        public bool Spatial
        {
            get
            {
                return _spatial;
            }

            set
            {
                ChangeProperty(ref _spatial, value, "Spatial");
            }
        }

        [Description("Size of the raster for which the ingrowth calculation is made, cellside in m")]
        [Category(_INGROWTH_CATEGORY)]
        [DefaultValue(2)]
        /// ------------------------------------------------------------------------------------
        public int IngrowthRasterCellsize
        {
            get
            {
                // A stored value of zero or less is replaced by 1 on read and written straight to
                // the field without ChangeProperty; for example, after the setter stores -3 the
                // getter returns 1.
                if (_ingrowthRasterCellsize <= 0)
                {
                    _ingrowthRasterCellsize = 1;
                }
                return _ingrowthRasterCellsize;
            }
            set
            {
                ChangeProperty(ref _ingrowthRasterCellsize, value, "IngrowthRasterCellsize");
            }
        }

        [Description("Radius that affects the ingrowth of new trees (m). Must be at least 1 meter")]
        [Category(_INGROWTH_CATEGORY)]
        [DefaultValue(5)]
        /// ------------------------------------------------------------------------------------
        public int IngrowthAffectingRadius
        {
            get
            {
                // Same repair as the cell size: a radius of 0 or less reads back as 1.
                if (_ingrowthAffectingRadius <= 0)
                {
                    _ingrowthAffectingRadius = 1;
                }
                return _ingrowthAffectingRadius;
            }
            set
            {
                ChangeProperty(ref _ingrowthAffectingRadius, value, "IngrowthAffectingRadius");
            }
        }

        [Description("Size of virtual plot, radius in m, must be at least 5 meters")]
        [Category(_VIRTUAL_PLOT_CATEGORY)]
        [DefaultValue(5)]
        /// ------------------------------------------------------------------------------------
        public int VirtualPlotSize
        {
            get
            {
                // Values below 5 are raised to 5 on read, while the setter throws for them
                // instead; assigning 4 raises InvalidOperationException and leaves the field as it
                // was.
                if (_virtualPlotSize < 5)
                {
                    _virtualPlotSize = 5;
                }
                return _virtualPlotSize;
            }
            set
            {
                if (value < 5)
                    throw new InvalidOperationException("Radius must be at least 5 meters");
                ChangeProperty(ref _virtualPlotSize, value, "VirtualPlotSize");
            }
        }

        [Description("The smallest distance between simulated tree positions at startup, distance in m")]
        [Category(_VIRTUAL_PLOT_CATEGORY)]
        [DefaultValue(0.5)]
        /// ------------------------------------------------------------------------------------
        public double SmallestDistanceBetweenTrees
        {
            // No range check applies here, so zero or negative distances are stored as given.
            get { return _SmallestDistanceBetweenTrees; }
            set
            {
                ChangeProperty(ref _SmallestDistanceBetweenTrees, value, "SmallestDistanceBetweenTrees");
            }
        }
        #endregion
        #region Protected

        /// ------------------------------------------------------------------------------------
        protected override IList<string> GetCategoryNamesToHide()
        {
            // When Spatial is off, the base list is replaced rather than extended, so only these
            // two categories are hidden and the Growth category is not among them.
            if (!_spatial)
            {
                return new string[] { _VIRTUAL_PLOT_CATEGORY, _INGROWTH_CATEGORY };
            }
            else
            {
                return base.GetCategoryNamesToHide();
            }
        }
        #endregion
    }
}
