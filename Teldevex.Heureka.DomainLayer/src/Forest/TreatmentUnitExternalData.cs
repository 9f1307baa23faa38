/*
 * Turns one database row into a snapshot of externally supplied treatment-unit attributes. The
 * constructor reads each column by its fixed position, given by the DBCol enum, and checks for
 * database null before each typed read. A null column leaves its nullable property null. Integer
 * codes are cast straight to their enum types. The attributes carry names, descriptions and units
 * for display. LandUse is the only property with a public setter; every other value can be set
 * only while the row is being read.
 */
using System;
using System.Data;

using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    [Description("TreatmentUnit External Data")]
    public class TreatmentUnitExternalData
    {

        /// <summary>
        /// Each value is the zero-based column ordinal in the record passed to the constructor, so
        /// the query must return its columns in exactly this order. If the query columns or these
        /// numbers are reordered without the other, the wrong field is read, or a typed getter
        /// fails on a column of a different type.
        /// </summary>
        public enum DBCol
        {
            TreatmentUnitGuid = 0,
            TreatmentCategory = 1,
            LandUse = 2,
            IsReserve = 3,
            IsMontane = 4,
            TerrTrspDist = 5,
            OtherLandUse = 6,
            OtherLandUseDegree = 7,
            NeighborLandUse = 8,
            NeighborDistance = 9,
            LandUseBefore = 10,
            DateOfLandUseChange = 11,
            NFILandUse = 12,
            MeanHeight = 13,
            IsPermanent = 14,
            BilberryCover = 15,
            HeatherCover = 16,
            CowberryCover = 17,
            CarbonNitrogenRatio = 18,
        }

        /// <summary>
        /// Browsable(false) hides this value from property displays. Unlike the other properties it
        /// is not nullable, so a null column leaves it at its default value.
        /// </summary>
        [Description("Treatment Unit Guid")]
        [DisplayName("Treatment Unit Guid")]
        [Browsable(false)]
        public Guid TreatmentUnitGuid { get; private set; }

        [Description("Treatment Category")]
        [DisplayName("Treatment Category")]
        public ExternalTreatmentCategoryType? TreatmentCategory { get; private set; }
        /// <summary>
        /// The public setter lets callers overwrite the land use read from the row after
        /// construction.
        /// </summary>
        [Description("Land Use")]
        [DisplayName("Land Use")]
        public LandUseCode? LandUse { get; set; }
        [Description("Land Use Before")]
        [DisplayName("Land Use Before")]
        public LandUseCode? LandUseBefore { get; private set; }
        [Description("Date of Land Use Change")]
        [DisplayName("Date of Land Use Change")]
        public DateTime? DateOfLandUseChange { get; private set; }
        [Description("Is Reserve")]
        [DisplayName("Is Reserve")]
        public bool? IsReserve { get; private set; }
        [Description("Is Montane")]
        [DisplayName("Is Montane")]
        public bool? IsMontane { get; private set; }
        [Description("Distance to road")]
        [DisplayName("Distance to road")]
        [Unit("m")]
        public double? TerrTrspDist { get; private set; }
        /// <summary>
        /// Kept as a raw integer, while OtherLandUseDegree is cast to an enum.
        /// </summary>
        [Description("Other Land Use")]
        [DisplayName("Other Land Use")]
        public int? OtherLandUse { get; private set; }
        [Description("Other Land Use Degree")]
        [DisplayName("Other Land Use Degree")]
        public OtherLandUseDegree? OtherLandUseDegree { get; private set; }
        [Description("Neighbor Land Use")]
        [DisplayName("Neighbor Land Use")]
        public LandUseForestand? NeighborLandUse { get; private set; }
        [Description("Distance to closest neighbor")]
        [DisplayName("Neighbor Distance")]
        [Unit("m")]
        public double? NeighborDistance { get; private set; }
        [Description("National Forest Inventory LandUse")]
        [DisplayName("NFI Land Use")]
        public NFILandUse? NFILandUse { get; private set; }
        [Description("Mean Height")]
        [DisplayName("Mean Height")]
        [Unit("m")]
        public double? MeanHeight { get; private set; }
        [Description("Indicates if permanent")]
        [DisplayName("Is permanent")]
        public bool? IsPermanent { get; private set; }
        /// <summary>
        /// The Unit attribute gives this as a proportion of area, but nothing here enforces a 0 to
        /// 1 range.
        /// </summary>
        [Description("Bilberry cover")]
        [DisplayName("Bilberry cover")]
        [Unit("proportion of area")]
        public double? BilberryCover { get; private set; }
        [Description("Heather cover")]
        [DisplayName("Heather cover")]
        [Unit("proportion of area")]
        public double? HeatherCover { get; private set; }
        [Description("Cowberry cover")]
        [DisplayName("Cowberry cover")]
        [Unit("proportion of area")]
        public double? CowberryCover { get; private set; }
        [Description("The ratio of carbon:nitrogen in the humus soil layer")]
        [DisplayName("Carbon nitrogen ratio")]
        [Unit("C:N")]
        public double? CarbonNitrogenRatio { get; private set; }



        /// <summary>
        /// Reads the record's current row, so a reader must already be positioned on a row before
        /// this is called. Each column is tested with IsDBNull first because the typed getters
        /// cannot return a database null.
        /// </summary>
        public TreatmentUnitExternalData(IDataRecord recExternalData)
        {
            if (!recExternalData.IsDBNull((int)DBCol.TreatmentUnitGuid))
            {

                TreatmentUnitGuid = recExternalData.GetGuid((int)DBCol.TreatmentUnitGuid);
            }                  

            if (!recExternalData.IsDBNull((int)DBCol.TreatmentCategory))
            {

                // The enum cast does no range check. For example, a stored 99 with no matching
                // member is kept as an undefined ExternalTreatmentCategoryType value rather than
                // rejected.
                TreatmentCategory = (ExternalTreatmentCategoryType)recExternalData.GetInt32((int) DBCol.TreatmentCategory);
            }
            if (!recExternalData.IsDBNull((int)DBCol.LandUse))
            {

                LandUse = (LandUseCode)recExternalData.GetInt32((int)DBCol.LandUse);
            }
            if (!recExternalData.IsDBNull((int)DBCol.IsReserve))
            {

                // The column must hold a boolean-typed value for GetBoolean to succeed. An integer
                // flag column is not converted here.
                IsReserve = recExternalData.GetBoolean((int)DBCol.IsReserve);
            }
            if (!recExternalData.IsDBNull((int)DBCol.IsMontane))
            {

                IsMontane = recExternalData.GetBoolean((int)DBCol.IsMontane);
            }

            if (!recExternalData.IsDBNull((int)DBCol.TerrTrspDist))
            {

                TerrTrspDist = recExternalData.GetDouble((int)DBCol.TerrTrspDist);
            }

            if (!recExternalData.IsDBNull((int)DBCol.OtherLandUse))
            {

                // Stored as a plain integer, so no cast is applied.
                OtherLandUse = recExternalData.GetInt32((int)DBCol.OtherLandUse);
            }
            if (!recExternalData.IsDBNull((int)DBCol.OtherLandUseDegree))
            {

                // Like the other enum casts, undefined codes pass through unchecked.
                OtherLandUseDegree = (OtherLandUseDegree)recExternalData.GetInt32((int)DBCol.OtherLandUseDegree);
            }
            if (!recExternalData.IsDBNull((int)DBCol.NeighborLandUse))
            {

                NeighborLandUse = (LandUseForestand)recExternalData.GetInt32((int)DBCol.NeighborLandUse);
            }
            if (!recExternalData.IsDBNull((int)DBCol.NeighborDistance))
            {

                NeighborDistance = recExternalData.GetDouble((int)DBCol.NeighborDistance);
            }

            // Columns are read by ordinal, so reading LandUseBefore after NeighborDistance, out of
            // enum order, does not matter.
            if (!recExternalData.IsDBNull((int)DBCol.LandUseBefore))
            {

                LandUseBefore = (LandUseCode)recExternalData.GetInt32((int)DBCol.LandUseBefore);
            }
            if (!recExternalData.IsDBNull((int)DBCol.DateOfLandUseChange))
            {

                // The value is taken as returned by the reader. No time zone or kind is applied.
                DateOfLandUseChange = recExternalData.GetDateTime((int)DBCol.DateOfLandUseChange);
            }
            if (!recExternalData.IsDBNull((int)DBCol.NFILandUse))
            {

                // The property and its enum type share the name NFILandUse, so this cast names the
                // type.
                NFILandUse = (NFILandUse)recExternalData.GetInt32((int)DBCol.NFILandUse);
            }
            if (!recExternalData.IsDBNull((int)DBCol.MeanHeight))
            {

                MeanHeight = recExternalData.GetDouble((int)DBCol.MeanHeight);
            }
            if (!recExternalData.IsDBNull((int)DBCol.IsPermanent))
            {

                IsPermanent = recExternalData.GetBoolean((int)DBCol.IsPermanent);
            }
            // BilberryCover, HeatherCover and CowberryCover are read in the same way and stay null
            // independently of one another.
            if (!recExternalData.IsDBNull((int)DBCol.BilberryCover))
            {

                BilberryCover = recExternalData.GetDouble((int)DBCol.BilberryCover);
            }
            if (!recExternalData.IsDBNull((int)DBCol.HeatherCover))
            {

                HeatherCover = recExternalData.GetDouble((int)DBCol.HeatherCover);
            }
            if (!recExternalData.IsDBNull((int)DBCol.CowberryCover))
            {

                CowberryCover = recExternalData.GetDouble((int)DBCol.CowberryCover);
            }
            if (!recExternalData.IsDBNull((int)DBCol.CarbonNitrogenRatio))
            {

                // This is the highest ordinal used (18), so the record must provide at least 19
                // columns.
                CarbonNitrogenRatio = recExternalData.GetDouble((int)DBCol.CarbonNitrogenRatio);
            }

        }
    }
}
