/*
 * Record models for fixed-position inventory data. Each mapped property carries an InventField
 * pair giving inclusive start and end positions, and properties marked InventIgnore carry none.
 * InventTreatmentUnit holds a list of InventReferenceUnit records. Each reference unit in turn
 * holds lists of stems, sample trees, main plants and bi plants, plus one plant record.
 * InventMainPlants and InventStems expose fixed-size arrays of nested slots through numbered
 * properties, and the nested MainPlant and StemData types number their own fields from 1 within a
 * slot; empty slots stay null and are left out by the enumerating properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Inventory.Models
{
    /// <summary>
    /// Twelve MainPlant slots laid out back to back from position 24, each five positions wide; for
    /// example, slot 3 covers 34 to 38 and slot 12 ends at 83.
    /// </summary>
    public class InventMainPlants : InventIdentity
    {
        /// <summary>
        /// Backing store for MainPlant1 to MainPlant12: index n-1 holds MainPlantn, and a slot
        /// stays null until it is assigned.
        /// </summary>
        private MainPlant[] _mainPlants;

        public InventMainPlants()
        {
            _mainPlants = new MainPlant[12];
        }

        [InventField(20, 21)]
        public int MainPlantsPostId { get; set; }

        /// <summary>
        /// Stored as read; nothing in this class ties it to how many slots are filled.
        /// </summary>
        [InventField(22, 23)]
        public int NumberOfMainPlants { get; set; }

        [InventField(24, 28)]
        public MainPlant MainPlant1 { get { return _mainPlants[0]; } set { _mainPlants[0] = value; } }

        [InventField(29, 33)]
        public MainPlant MainPlant2 { get { return _mainPlants[1]; } set { _mainPlants[1] = value; } }

        [InventField(34, 38)]
        public MainPlant MainPlant3 { get { return _mainPlants[2]; } set { _mainPlants[2] = value; } }

        [InventField(39, 43)]
        public MainPlant MainPlant4 { get { return _mainPlants[3]; } set { _mainPlants[3] = value; } }

        [InventField(44, 48)]
        public MainPlant MainPlant5 { get { return _mainPlants[4]; } set { _mainPlants[4] = value; } }

        [InventField(49, 53)]
        public MainPlant MainPlant6 { get { return _mainPlants[5]; } set { _mainPlants[5] = value; } }

        [InventField(54, 58)]
        public MainPlant MainPlant7 { get { return _mainPlants[6]; } set { _mainPlants[6] = value; } }

        [InventField(59, 63)]
        public MainPlant MainPlant8 { get { return _mainPlants[7]; } set { _mainPlants[7] = value; } }

        [InventField(64, 68)]
        public MainPlant MainPlant9 { get { return _mainPlants[8]; } set { _mainPlants[8] = value; } }

        [InventField(69, 73)]
        public MainPlant MainPlant10 { get { return _mainPlants[9]; } set { _mainPlants[9] = value; } }

        [InventField(74, 78)]
        public MainPlant MainPlant11 { get { return _mainPlants[10]; } set { _mainPlants[10] = value; } }

        [InventField(79, 83)]
        public MainPlant MainPlant12 { get { return _mainPlants[11]; } set { _mainPlants[11] = value; } }

        /// <summary>
        /// Yields only assigned slots, in slot order, so an unset slot in the middle is skipped
        /// rather than returned as null.
        /// </summary>
        public IEnumerable<MainPlant> MainPlants
        {
            get
            {
                return _mainPlants.Where((p) => p != null);
            }
        }
    }

    /// <summary>
    /// Fields 1-2 and 3-5 fill exactly the five positions of one MainPlantN slot.
    /// </summary>
    public class MainPlant
    {
        [InventField(1, 2)]
        public int SpeciesCode { get; set; }
        [InventField(3, 5)]
        public int Height { get; set; }
    }

    /// <summary>
    /// The field ranges are not contiguous; for example, positions 54 to 56, 63 to 68 and 82 to 84
    /// belong to no property.
    /// </summary>
    public class InventReferenceUnit : InventIdentity
    {        

        /// <summary>
        /// The child collections start empty rather than null, so records can be added without
        /// checks; PlantData is not created here and stays null until set.
        /// </summary>
        public InventReferenceUnit()
        {
            Stems = new List<InventStems>();
            SampleTrees = new List<InventSampleTree>();
            MainPlants = new List<InventMainPlants>();
            BiPlants = new List<InventBiPlants>();
        }


        [InventField(20, 23)]
        public int NumberOfTreeRows { get; set; }

        [InventField(24, 26)]
        public int NumberOfSampleTrees { get; set; }

        /// <summary>
        /// Several bool properties, this one included, span three positions, while the last two
        /// bool fields span a single position each.
        /// </summary>
        [InventField(27, 29)]
        public bool Klavgransyta { get; set; }

        [InventField(30, 32)]
        public int ImpedimentPercent { get; set; }

        [InventField(33, 35)]
        public int MeanAge { get; set; }

        [InventField(36, 38)]
        public int EvenAgedCode { get; set; }

        [InventField(39, 41)]
        public int ThinningHistory { get; set; }

        [InventField(42, 44)]
        public int QualityPine { get; set; }

        [InventField(45, 47)]
        public int QualitySpruce { get; set; }

        [InventField(48, 50)]
        public bool Peat { get; set; }

        [InventField(51, 53)]
        public int SoilMoistureCode { get; set; }

        [InventField(57, 59)]
        public int SiteIndex { get; set; }

        [InventField(60, 62)]
        public int SiteIndexSpecies { get; set; }

        [InventField(69, 70)]
        public bool SaplingPlot { get; set; }

        [InventField(71, 75)]
        public int Area { get; set; }

        [InventField(76, 78)]
        public int SurfaceType { get; set; }

        [InventField(79, 81)]
        public int Slope { get; set; }

        [InventField(85, 87)]
        public int Texture { get; set; }

        [InventField(88, 90)]
        public int Damage { get; set; }

        [InventField(91, 98)]
        public int GPSEast { get; set; }

        [InventField(99, 106)]
        public int GPSNorth { get; set; }

        [InventField(107, 109)]
        public int VegetationType { get; set; }

        [InventField(110, 112)]
        public int GroundLayer { get; set; }

        [InventField(113, 115)]
        public int SoilWater { get; set; }

        [InventField(116, 118)]
        public int SoilDepth { get; set; }

        [InventField(119, 121)]
        public bool Ditch { get; set; }

        [InventField(122, 124)]
        public int Grundforhallanden { get; set; }

        [InventField(125, 127)]
        public bool Lav10 { get; set; }

        /// <summary>
        /// Single-position fields; together with the next one they are the last mapped positions of
        /// the record.
        /// </summary>
        [InventField(128, 128)]
        public bool Naturvardesinventering { get; set; }

        [InventField(129, 129)]
        public bool Hanglavskog { get; set; }
        
        [InventIgnore]
        public ICollection<InventStems> Stems { get; set; }

        [InventIgnore]
        public ICollection<InventSampleTree> SampleTrees { get; set; }

        [InventIgnore]
        public InventReferenceUnitPlant PlantData { get; set; }

        [InventIgnore]
        public ICollection<InventMainPlants> MainPlants { get; set; }

        [InventIgnore]
        public ICollection<InventBiPlants> BiPlants { get; set; }
    }

    public class InventReferenceUnitPlant : InventIdentity
    {
        [InventField(20, 23)]
        public int NumberOfMainPlants { get; set; }

        [InventField(24, 26)]
        public int NumberOfBiPlantGroups { get; set; }

        [InventField(27, 29)]
        public int ImpedimentPercent { get; set; }

        [InventField(30, 32)]
        public int NumberOfMissingMainPlants { get; set; }

        [InventField(33, 35)]
        public int DistanceToMainPlant { get; set; }

        [InventField(36, 38)]
        public int RegenerationTreatment { get; set; }

        [InventField(39, 41)]
        public int CleaningTreatment { get; set; }

        [InventField(42, 44)]
        public int CleaningPeriod { get; set; }

        [InventField(45, 47)]
        public int NumberOfDeadMainPlants { get; set; }
    }

    /// <summary>
    /// Implements IInventItem directly, with its own identifying fields, instead of deriving from
    /// InventIdentity.
    /// </summary>
    public class InventRutdr : IInventItem
    {
        [InventField(1, 6)]
        public virtual int MapId { get; set; }

        [InventField(7, 11)]
        public virtual int DeptId { get; set; }

        /// <summary>
        /// Always reads -1 and ignores any assignment, since this record maps no treatment unit
        /// field.
        /// </summary>
        [InventIgnore]
        public virtual int TreatmentUnitId { get { return -1; }set{} }

        /// <summary>
        /// A single position wide, so it holds a single digit.
        /// </summary>
        [InventField(12, 12)]
        public virtual int RegisterId { get;set; }

        [InventField(16, 19)]
        public virtual int ProdArea { get; set; }

        [InventField(20, 25)]
        public virtual int ReprArea { get; set; }

        [InventField(26, 29)]
        public virtual int TotArea { get; set; }

        [InventField(30, 31)]
        public virtual int NumPlots { get; set; }

        [InventIgnore]
        public string DeptIdString
        {
            // Joins the two numbers with one space and no padding; for example, MapId 12 and
            // DeptId 5 give "12 5".
            get { return MapId.ToString() + " " + DeptId.ToString(); }
        }
    }

    

    public class InventSampleTree : InventIdentity
    {
        [InventField(20, 22)]
        public int SampleTreeType { get; set; }

        [InventField(23, 25)]
        public int Diameter { get; set; }

        [InventField(26, 27)]
        public int SpeciesCode { get; set; }

        [InventField(28, 28)]
        public int Status { get; set; }

        [InventField(29, 31)]
        public int Height { get; set; }

        [InventField(32, 34)]
        public int Quality { get; set; }

        [InventField(35, 37)]
        public int AgeBH { get; set; }

        [InventField(47, 49)]
        public int Damage { get; set; }
    }

    /// <summary>
    /// Nine StemData slots from position 24, each seven positions wide; for example, Stem9 covers
    /// 80 to 86.
    /// </summary>
    public class InventStems : InventIdentity
    {
        private StemData[] _stemDatas;
        public InventStems()
        {
            _stemDatas = new StemData[9];
        }

        [InventField(20, 21)]
        public int StemsPostId { get; set; }

        [InventField(22, 23)]
        public int NumberOfStems { get; set; }

        [InventField(24, 30)]
        public StemData Stem1 { get { return _stemDatas[0]; } set { _stemDatas[0] = value; } }

        [InventField(31, 37)]
        public StemData Stem2 { get { return _stemDatas[1]; } set { _stemDatas[1] = value; } }

        [InventField(38, 44)]
        public StemData Stem3 { get { return _stemDatas[2]; } set { _stemDatas[2] = value; } }

        [InventField(45, 51)]
        public StemData Stem4 { get { return _stemDatas[3]; } set { _stemDatas[3] = value; } }

        [InventField(52, 58)]
        public StemData Stem5 { get { return _stemDatas[4]; } set { _stemDatas[4] = value; } }
        
        [InventField(59, 65)]
        public StemData Stem6 { get { return _stemDatas[5]; } set { _stemDatas[5] = value; } }

        [InventField(66, 72)]
        public StemData Stem7 { get { return _stemDatas[6]; } set { _stemDatas[6] = value; } }

        [InventField(73, 79)]
        public StemData Stem8 { get { return _stemDatas[7]; } set { _stemDatas[7] = value; } }

        [InventField(80, 86)]
        public StemData Stem9 { get { return _stemDatas[8]; } set { _stemDatas[8] = value; } }

        /// <summary>
        /// Like MainPlants, this yields only assigned slots in order and skips nulls.
        /// </summary>
        public IEnumerable<StemData> StemDatas
        {
            get
            {
                return _stemDatas.Where((s) => s != null);
            }
        }


    }

    

    

    public class StemData
    {
        /// <summary>
        /// Leaves every field at its default so field mapping can fill it.
        /// </summary>
        public StemData()
        {            
        }

        /// <summary>
        /// Reads only the marker. Index 6 is the seventh character, just past numbered fields 1 to
        /// 6 but inside the seven-wide slot, so "012345P" gives true and a string of six or fewer
        /// characters gives false. The other fields are not parsed here.
        /// </summary>
        public StemData(string data)
        {
            SampleTree = data.Length > 6 && data[6] == 'P';
        }

        [InventField(1, 2)]
        public int SpeciesCode { get; set; }

        [InventField(3, 3)]
        public int Status { get; set; }

        [InventField(4, 6)]
        public int Diameter { get; set; }

        /// <summary>
        /// Has no InventField, so it is set only by the string constructor or by direct assignment.
        /// </summary>
        public bool SampleTree { get; set; }
    }

    /// <summary>
    /// Top-level record; its three Key properties together identify one instance.
    /// </summary>
    public class InventTreatmentUnit : IInventItem
    {
        public InventTreatmentUnit()
        {
            ReferenceUnits = new List<InventReferenceUnit>();
        }

        /// <summary>
        /// MapId, DeptId and TreatmentUnitId each carry the DataAnnotations Key attribute, forming
        /// a composite key.
        /// </summary>
        [Key]
        [InventField(1, 6)]
        public int MapId { get; set; }

        [Key]
        [InventField(7, 12)]
        public int DeptId { get; set; }

        [Key]
        [InventField(13, 14)]
        public int TreatmentUnitId { get; set; }

        [InventField(21, 22)]
        public int NumberOfPlots { get; set; }

        [InventField(23, 24)]
        public int PlotRadiusTree { get; set; }

        [InventField(25, 26)]
        public int PlotRadiusPlant { get; set; }

        [InventField(27, 30)]
        public int P1 { get; set; }

        [InventField(31, 34)]
        public int P2 { get; set; }

        [InventField(35, 38)]
        public int P3 { get; set; }

        [InventField(39, 42)]
        public int SurveyorCode { get; set; }

        [InventField(43, 46)]
        public int Area { get; set; }
        
        [InventField(47,50)]
        public int Latitude { get; set; }

        [InventField(51, 54)]
        public int Altitude { get; set; }

        [InventField(55, 58)]
        public int Spacing { get; set; }

        [InventField(59, 62)]
        public int Region { get; set; }

        [InventField(63, 66)]
        public int FertilizationYear { get; set; }

        /// <summary>
        /// The only DateTime field, six positions wide.
        /// </summary>
        [InventField(67, 72)]
        public DateTime InventoryDate { get; set; }

        [InventField(73, 76)]
        public int County { get; set; }
        
        /// <summary>
        /// Ignored for mapping, so it stays 0 until assigned.
        /// </summary>
        [InventIgnore]
        public int RepresentativeArea { get; set; }

        [InventIgnore]
        public ICollection<InventReferenceUnit> ReferenceUnits { get; set; }
        [InventIgnore]
        public string TreatmentUnitIdString
        {
            // Space-separated with no padding; for example, 12, 5 and 3 give "12 5 3".
            // DeptIdString below is the same without the third number and matches
            // InventRutdr.DeptIdString.
            get { return MapId.ToString() + " " + DeptId.ToString() + " " + TreatmentUnitId.ToString(); }
        }

        [InventIgnore]
        public string DeptIdString
        {
            get { return MapId.ToString() + " " + DeptId.ToString(); }
        }

        /// <summary>
        /// Ignored for mapping, so it is Guid.Empty until assigned.
        /// </summary>
        [InventIgnore]
        public Guid StratumStandObjectGuid { get; set; }
    }
}
