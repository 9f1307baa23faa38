/*
 * Represents one dead tree read from a database row: its species, size measurements, position,
 * decay class, up to four top diameter and part length values, and the prediction unit it belongs
 * to. The SQL text returns columns in the order of DBCol, and the constructor reads each column by
 * that enum's ordinal, so query and enum have to stay in step. Clone copies a tree under a new
 * GUID and can move the copy to another prediction unit.
 */
using System;
using System.Data;
using log4net;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.UtilityClasses;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class DeadTree : ICloneable
    {
        /// <summary>
        /// Column order must match DBCol one to one because the constructor indexes the record by
        /// (int)DBCol; for example Position is the seventh column and DBCol.Position is 6. The
        /// query returns Position minus one, and that shifted value is what the constructor casts
        /// to DeadWoodPositionType.
        /// </summary>
        internal static readonly string SqlSelectDeadTree =
            "SELECT DeadTreeGUID, ReferenceUnitGUID, SpeciesCode, Height, " +
            "Diameter, DeadTree.Stems, (Position-1) As Position, DecayClass, HeightToBreak, TopDiameter1, " +
            "TopDiameter2, TopDiameter3, TopDiameter4, PartLength1, PartLength2, PartLength3, " +
            "PartLength4, OriginalId, SpeciesType.SpeciesGroup " +
            "FROM DeadTree INNER JOIN SpeciesType ON DeadTree.SpeciesCode = SpeciesType.Species";

        /// <summary>
        /// Keeps the same column order as SqlSelectDeadTree so the same constructor can read its
        /// rows, with Height always NULL, so trees read through it keep a height of 0.
        /// </summary>
        [Obsolete]
        internal static readonly string SqlSelectInvDeadTree =
            " SELECT InvTreeDead.[TreeDeadGUID], InvTreeDead.[ReferenceUnitGUID],   InvTreeDead.[SpeciesCode], NULL AS Height,  InvTreeDead.[Diameter], InvTreeDead.[Stems], InvTreeDead.[Position], InvTreeDead.[DecayClass], InvTreeDead.[HeightToBreak],  InvTreeDead.[TopDiameter1], InvTreeDead.[TopDiameter2], InvTreeDead.[TopDiameter3], InvTreeDead.[TopDiameter4],  InvTreeDead.[PartLength1], InvTreeDead.[PartLength2], InvTreeDead.[PartLength3], InvTreeDead.[PartLength4],  InvTreeDead.[TreeId] AS OriginalId,  SpeciesType.SpeciesGroup   FROM InvTreeDead   INNER JOIN SpeciesType ON InvTreeDead.SpeciesCode = SpeciesType.Species ";

        /// <summary>
        /// Ordinals are the zero-based column positions in the select statements; reordering
        /// members or columns on one side only makes the constructor read the wrong fields.
        /// </summary>
        public enum DBCol
        {
            DeadTreeGuid,
            ReferenceUnitID,
            Species,
            Height,
            Diameter,
            NumStems,
            Position,
            DecayClass,
            HeightToBreak,
            TopDiameter1,
            TopDiameter2,
            TopDiameter3,
            TopDiameter4,
            PartLength1,
            PartLength2,
            PartLength3,
            PartLength4,
            OriginalId,
            SpeciesGroup
        }

        #region Variables

        private Guid _deadTreeGuid;
        private float _diameter; //Measured in cm
        private float _stems;
        private float _heightToBreak;
        private float _height;
        private float _volume;
        private int _originalId;
        private DeadWoodPositionType? _position;
        private DecayClassType? _decayClass;
        private SpeciesCode _species;
        private SpeciesGroupCode _speciesGroup;
        private PredictionUnit _pUnit;
        private TreatmentUnit _tUnit;

        #endregion

        #region Constructor
        /// <summary>
        /// p must not be null, since its TreatmentUnit is read first. Each nullable column is read
        /// only when it is not DBNull; otherwise the field keeps its default: 0 for measurements
        /// and OriginalId, null for Position and DecayClass, and 0 in the array slots.
        /// </summary>
        public DeadTree(PredictionUnit p, IDataRecord recDeadTree)
        {
            _pUnit = p;
            _tUnit = p.TreatmentUnit;
            _deadTreeGuid = recDeadTree.GetGuid((int)DBCol.DeadTreeGuid);
            _species = (SpeciesCode)recDeadTree.GetInt32((int)DBCol.Species);
            _speciesGroup = (SpeciesGroupCode)recDeadTree.GetInt32((int)DBCol.SpeciesGroup);

            // Diameter and Height go through GetFloat, which expects the reader to supply
            // single-precision values, while the other numeric columns go through Convert and
            // accept any convertible numeric type.
            if (!recDeadTree.IsDBNull((int)DBCol.Diameter))
                _diameter = recDeadTree.GetFloat((int)DBCol.Diameter);
            if (!recDeadTree.IsDBNull((int)DBCol.Height))
                _height = recDeadTree.GetFloat((int)DBCol.Height);

            
            if (!recDeadTree.IsDBNull((int)DBCol.NumStems))
            {
                _stems = (float)Convert.ToDouble(recDeadTree.GetValue((int)DBCol.NumStems));
            }
            else
            {
                // A NULL stem count becomes 1 rather than the default 0.
                _stems = 1f;    
            }

            if (!recDeadTree.IsDBNull((int)DBCol.Position))
                _position = (DeadWoodPositionType) recDeadTree.GetInt32((int) DBCol.Position);
            if (!recDeadTree.IsDBNull((int)DBCol.DecayClass))
                _decayClass = (DecayClassType)recDeadTree.GetInt32((int)DBCol.DecayClass);
            if (!recDeadTree.IsDBNull((int)DBCol.HeightToBreak))
                _heightToBreak = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.HeightToBreak));

            // These writes rely on _topDiameter and _partLength already holding four-element
            // arrays; field initializers run before the constructor body, so their later position
            // in the class does not matter.
            if (!recDeadTree.IsDBNull((int)DBCol.TopDiameter1))
                _topDiameter[0] = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.TopDiameter1));
            if (!recDeadTree.IsDBNull((int)DBCol.TopDiameter2))
                _topDiameter[1] = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.TopDiameter2));
            if (!recDeadTree.IsDBNull((int)DBCol.TopDiameter3))
                _topDiameter[2] = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.TopDiameter3));
            if (!recDeadTree.IsDBNull((int)DBCol.TopDiameter4))
                _topDiameter[3] = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.TopDiameter4));

            if (!recDeadTree.IsDBNull((int)DBCol.PartLength1))
                _partLength[0] = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.PartLength1));
            if (!recDeadTree.IsDBNull((int)DBCol.PartLength2))
                _partLength[1] = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.PartLength2));
            if (!recDeadTree.IsDBNull((int)DBCol.PartLength3))
                _partLength[2] = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.PartLength3));
            if (!recDeadTree.IsDBNull((int)DBCol.PartLength4))
                _partLength[3] = Convert.ToSingle(recDeadTree.GetValue((int) DBCol.PartLength4));
            if (!recDeadTree.IsDBNull((int) DBCol.OriginalId))
                _originalId = recDeadTree.GetInt32((int) DBCol.OriginalId);
        }
        #endregion

        /// <summary>
        /// The copy gets a new GUID so that it can be stored as a separate record. The top diameter
        /// and part length arrays are copied, so changing an element
        /// through one tree does not show in the other.
        /// </summary>
        public DeadTree Clone()
        {
            // MemberwiseClone copies every field, so the copy shares the same PredictionUnit and
            // TreatmentUnit references as the original; only the GUID and the two arrays are
            // replaced below.
            DeadTree ret = (DeadTree)this.MemberwiseClone();
            ret._deadTreeGuid = Guid.NewGuid();
            ret._partLength = (float[])_partLength.Clone();
            ret._topDiameter = (float[])_topDiameter.Clone();
            return ret;
        }

        public DeadTree Clone(PredictionUnit p)
        {
            // Builds the plain copy first, then takes both the prediction unit and its treatment
            // unit from p, so the two stay consistent.
            DeadTree ret = Clone();
            ret._tUnit = p.TreatmentUnit;
            ret._pUnit = p;
            return ret;
        }

        #region ICloneable Members

        /// <summary>
        /// Gives ICloneable callers the same copy as the public Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region Properties

        public float Diameter 
        {
            get { return _diameter; }
            set { _diameter = value; }
        }

        public float Stems
        {
            get { return _stems; }
            set { _stems = value; }
        }
        public float HeightToBreak
        {
            get { return _heightToBreak; }
        }

        /// <summary>
        /// Returns the internal array itself, so a caller writing an element changes this tree
        /// directly; a clone made earlier keeps its own values.
        /// </summary>
        public float[] TopDiameter
        {
            get { return _topDiameter; }
        }

        public float[] PartLength
        {
            get { return _partLength; }
        }

        public int OriginalId { get { return _originalId; } }

        public DeadWoodPositionType? Position 
        { 
            get { return _position; } 
            set { _position = value; } 
        }

        public DecayClassType? DecayClass
        {
            get { return _decayClass; }
            set { _decayClass = value; }
        }

        public SpeciesCode Species 
        { 
            get { return _species; }
            set { _species = value; }
        }

        public SpeciesGroupCode SpeciesGroup
        {
            get { return _speciesGroup; }
            set { _speciesGroup = value; }
        }


        private float[] _topDiameter = new float[4];
        private float[] _partLength = new float[4];

        public PredictionUnit PredictionUnit
        {
            get { return _pUnit; }
        }

        public float Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Not set by the constructor, so it is 0 until a caller assigns it.
        /// </summary>
        public float Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        #endregion
    }

}
