/*
 * Builds a dead-tree record tied to a prediction unit and its treatment unit from one of three
 * sources: a raw data record read by column ordinal, a stored DeadTreeEntity, or an InvTreeDead
 * inventory entity. Each constructor fills what its source provides and leaves the rest at
 * defaults, with stems falling back to 1. Top diameters and part lengths are kept in two fixed
 * four-slot arrays. The DBCol ordinals must follow the column order of the SELECT strings, because
 * the record constructor reads only by position. Clones get a fresh GUID and can be rebound to
 * another prediction unit.
 */
using System;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest;

public class DeadTree: ICloneable
{
    #region Private attributes

    /// <summary>
    /// Identity of this dead tree, taken from the source row or entity and replaced with a new GUID
    /// on every clone.
    /// </summary>
    private Guid _deadTreeGuid;
    private float _diameter;
    private float _stems;
    /// <summary>
    /// Has no setter, so only the constructors fill it; it stays 0 when the source has no value.
    /// </summary>
    private float _heightToBreak;
    private float _height;
    private float _volume;
    /// <summary>
    /// Stays 0 when the source has no OriginalId; on the inventory path it takes the tree id
    /// instead.
    /// </summary>
    private int _originalId;

    /// <summary>
    /// Nullable, so a missing position or decay class can be told apart from the first enum value.
    /// The record constructor leaves both null when the column is NULL, while both entity
    /// constructors start Position from Standing.
    /// </summary>
    private DeadWoodPositionType? _position;
    private DecayClassType? _decayClass;

    private SpeciesCode _species;
    private SpeciesGroupCode _speciesGroup;

    private PredictionUnit _pUnit;
    private TreatmentUnit _tUnit;

    #endregion Private attributes

    #region Public properties


    public float Diameter { get => _diameter; set => _diameter = value; }
    public float Stems { get => _stems; set => _stems = value; }
    public float HeightToBreak => _heightToBreak;
    /// <summary>
    /// Both properties return the backing arrays themselves, so a caller writing into them changes
    /// this tree.
    /// </summary>
    public float[] TopDiameter => _topDiameter;
    public float[] PartLength => _partLength;
    public int OriginalId => _originalId;
    public DeadWoodPositionType? Position { get => _position; set => _position = value; }
    public DecayClassType? DecayClass { get => _decayClass; set => _decayClass = value; }
    public SpeciesCode Species { get => _species; set => _species = value; }
    public SpeciesGroupCode SpeciesGroup { get => _speciesGroup; set => _speciesGroup = value; }
    public PredictionUnit PredictionUnit => _pUnit;

    public float Height { get => _height; set => _height = value; }
    public float Volume { get => _volume; set => _volume = value; }

    #endregion Public properties

    #region Private attributes

    /// <summary>
    /// One slot per numbered TopDiameter and PartLength column; a slot with no source value stays
    /// 0.
    /// </summary>
    float[] _topDiameter = new float[4];
    float[] _partLength = new float[4];
    #endregion Private attributes

    #region constructors

    /// <summary>
    /// Reads one row shaped like SqlSelectDeadTree by ordinal through DBCol, so the reader's column
    /// order must match the enum. The GUID, species and species group are read without null checks;
    /// every other column is optional.
    /// </summary>
    public DeadTree(PredictionUnit p, System.Data.IDataRecord recDeadTree)
	{

        _pUnit = p;
        _tUnit = p.TreatmentUnit;

        _deadTreeGuid = recDeadTree.GetGuid((int)DBCol.DeadTreeGuid);

        // SpeciesCode
        _species = (SpeciesCode)recDeadTree.GetInt32((int)DBCol.Species);
        // The group comes from the joined SpeciesType column here, not from SpeciesCodeConverter
        // as in the entity constructors.
        _speciesGroup = (SpeciesGroupCode)recDeadTree.GetInt32((int)DBCol.SpeciesGroup);

        if (!recDeadTree.IsDBNull((int)DBCol.Diameter))
            _diameter = recDeadTree.GetFloat((int)DBCol.Diameter);
        if (!recDeadTree.IsDBNull((int)DBCol.Height))
            _height = recDeadTree.GetFloat((int)DBCol.Height);
        // Stems is read through GetValue and Convert, so any numeric column type works. A NULL
        // count means one stem; for example, a row with NULL stems gives _stems = 1.
        if (!recDeadTree.IsDBNull((int)DBCol.NumStems))
            _stems = (float)Convert.ToDouble(recDeadTree.GetValue((int)DBCol.NumStems));
        else
            _stems = 1;

        // The SQL already subtracts 1 from Position, so a stored 2 arrives here as 1 before the
        // cast.
        if (!recDeadTree.IsDBNull((int)DBCol.Position))
            _position = (DeadWoodPositionType)recDeadTree.GetInt32((int)DBCol.Position);
        if (!recDeadTree.IsDBNull((int)DBCol.DecayClass))
            _decayClass = (DecayClassType)recDeadTree.GetInt32((int)DBCol.DecayClass);
        if (!recDeadTree.IsDBNull((int)DBCol.HeightToBreak))
            _heightToBreak = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.HeightToBreak));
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
            _partLength[3] = Convert.ToSingle(recDeadTree.GetValue((int)DBCol.PartLength4));
        if (!recDeadTree.IsDBNull((int)DBCol.OriginalId))
            _originalId = recDeadTree.GetInt32((int)DBCol.OriginalId);
    }

    // Validate/Clean/Default value of DeadTree in here.
    // Should not change DB, ideally not alter level, only for calculations.
    public DeadTree(PredictionUnit p, DeadTreeEntity entity)
    {
        _pUnit = p;
        _tUnit = p.TreatmentUnit;

        _deadTreeGuid = entity.DeadTreeGuid;

        // SpeciesCode
        _species = entity.SpeciesCode.ToValidEnumOrDefault(SpeciesCode.Unknown);
        // The group is derived from the species after validation, so an unrecognised code yields
        // the group of SpeciesCode.Unknown.
        _speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(_species);

        _diameter = entity.Diameter ?? 0;
        _height = entity.Height ?? 0; // default to 0 if null
        // Zero or negative stems count as one stem: 0 and -3 both give 1, while 2.5 stays 2.5.
        _stems = entity.Stems > 0 ? entity.Stems : 1; // default to 1 if 0 or less
        // Starts from Standing; when Position is non-null, the cast on the following lines
        // overwrites whatever this call produced.
        _position = entity.Position.ToValidEnumOrDefault(DeadWoodPositionType.Standing);
        if (entity.Position != null)
            _position = (DeadWoodPositionType)entity.Position;
        if (entity.DecayClass != null)
            _decayClass = (DecayClassType)entity.DecayClass;
        if (entity.HeightToBreak != null)
            _heightToBreak = (float)entity.HeightToBreak;
        if (entity.TopDiameter1 != null)
            _topDiameter[0] = (float)entity.TopDiameter1;
        if (entity.TopDiameter2 != null)
            _topDiameter[1] = (float)entity.TopDiameter2;
        if (entity.TopDiameter3 != null)
            _topDiameter[2] = (float)entity.TopDiameter3;
        if (entity.TopDiameter4 != null)
            _topDiameter[3] = (float)entity.TopDiameter4;
        if (entity.PartLength1 != null)
            _partLength[0] = (float)entity.PartLength1;
        if (entity.PartLength2 != null)
            _partLength[1] = (float)entity.PartLength2;
        if (entity.PartLength3 != null)
            _partLength[2] = (float)entity.PartLength3;
        if (entity.PartLength4 != null)
            _partLength[3] = (float)entity.PartLength4;
        if (entity.OriginalId != null)
            _originalId = (int)entity.OriginalId;
    }

    /// <summary>
    /// From inventory.
    /// </summary>        
    public DeadTree(PredictionUnit p, InvTreeDeadEntity entity)
    {
        _pUnit = p;
        _tUnit = p.TreatmentUnit;

        _deadTreeGuid = entity.TreeDeadGuid;

        // SpeciesCode
        _species = entity.SpeciesCode.ToValidEnumOrDefault(SpeciesCode.Unknown);
        _speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(_species);

        _diameter = entity.Diameter ?? 0;
        // Height is always 0 on this path, which matches the NULL AS Height column of the
        // inventory SELECT.
        _height = 0;
        // Only a null count becomes one stem here; unlike the DeadTreeEntity path, a stored 0 or a
        // negative value is kept as is.
        _stems = entity.Stems ?? 1;

        _position = entity.Position.ToValidEnumOrDefault(DeadWoodPositionType.Standing);
        if (entity.Position != null)
            _position = (DeadWoodPositionType)entity.Position;
        _decayClass = (DecayClassType)entity.DecayClass;
        if (entity.HeightToBreak != null)
            _heightToBreak = (float)entity.HeightToBreak;
        if (entity.TopDiameter1 != null)
            _topDiameter[0] = (float)entity.TopDiameter1;
        if (entity.TopDiameter2 != null)
            _topDiameter[1] = (float)entity.TopDiameter2;
        if (entity.TopDiameter3 != null)
            _topDiameter[2] = (float)entity.TopDiameter3;
        if (entity.TopDiameter4 != null)
            _topDiameter[3] = (float)entity.TopDiameter4;
        if (entity.PartLength1 != null)
            _partLength[0] = (float)entity.PartLength1;
        if (entity.PartLength2 != null)
            _partLength[1] = (float)entity.PartLength2;
        if (entity.PartLength3 != null)
            _partLength[2] = (float)entity.PartLength3;
        if (entity.PartLength4 != null)
            _partLength[3] = (float)entity.PartLength4;

        // The inventory tree id always becomes OriginalId, with no null check.
        _originalId = entity.TreeId;
    }
    /// <summary>
    /// Clone function to create new deadtree.
    /// </summary> 
    public DeadTree Clone()
    {
        // MemberwiseClone copies every field, including both units and the references to the two
        // arrays.
        var copy = (DeadTree)MemberwiseClone();
        
        copy._deadTreeGuid = Guid.NewGuid();
        // These assignments give the copy its own arrays, so the clone does not share its top
        // diameters and part lengths with the original.
        copy._partLength = (float[])_partLength.Clone();
        copy._topDiameter = (float[])_topDiameter.Clone();
        return copy;
    }
    /// <summary>
    /// Clone function to create new deadtree with a set prediction unit.
    /// </summary>
    /// <param name="p">Prediction unit</param>
    public DeadTree Clone(PredictionUnit p)
    {
        var copy = Clone();
        // Both units are replaced together, so the copy's treatment unit always matches its new
        // prediction unit.
        copy._tUnit = p.TreatmentUnit;
        copy._pUnit = p;

        return copy;
    }
    /// <summary>
    /// Explicit ICloneable implementation that forwards to the typed Clone, so it also issues a new
    /// GUID.
    /// </summary>
    object ICloneable.Clone()
    {
        return Clone();
    }
    #endregion constructors

    #region SQL

    /// <summary>
    /// The column order here defines the DBCol ordinals. Position is shifted down by one in SQL,
    /// and SpeciesGroup comes from the SpeciesType join, so the INNER JOIN drops rows whose species
    /// has no match.
    /// </summary>
    internal static readonly string SqlSelectDeadTree = @"SELECT DeadTreeGUID, ReferenceUnitGUID, SpeciesCode, Height, Diameter, DeadTree.Stems, (Position-1) As Position, DecayClass, HeightToBreak, TopDiameter1, TopDiameter2, TopDiameter3, TopDiameter4, PartLength1, PartLength2, PartLength3, PartLength4, OriginalId, SpeciesType.SpeciesGroup FROM DeadTree INNER JOIN SpeciesType ON DeadTree.SpeciesCode = SpeciesType.Species";

    /// <summary>
    /// Selects NULL as Height and renames TreeId to OriginalId, so inventory rows fit the same
    /// DBCol ordinals; unlike the main query, it does not shift Position.
    /// </summary>
    [Obsolete] internal static readonly string SqlSelectInvDeadTree = @" SELECT InvTreeDead.[TreeDeadGUID], InvTreeDead.[ReferenceUnitGUID],   InvTreeDead.[SpeciesCode], NULL AS Height,  InvTreeDead.[Diameter], InvTreeDead.[Stems], InvTreeDead.[Position], InvTreeDead.[DecayClass], InvTreeDead.[HeightToBreak],  InvTreeDead.[TopDiameter1], InvTreeDead.[TopDiameter2], InvTreeDead.[TopDiameter3], InvTreeDead.[TopDiameter4],  InvTreeDead.[PartLength1], InvTreeDead.[PartLength2], InvTreeDead.[PartLength3], InvTreeDead.[PartLength4],  InvTreeDead.[TreeId] AS OriginalId,  SpeciesType.SpeciesGroup   FROM InvTreeDead   INNER JOIN SpeciesType ON InvTreeDead.SpeciesCode = SpeciesType.Species ";

    /// <summary>
    /// Zero-based ordinals of the SELECT columns; for example, NumStems = 5 reads the sixth column,
    /// DeadTree.Stems. Adding a column to either query without updating this enum shifts every
    /// later read.
    /// </summary>
    public enum DBCol
    {
        DeadTreeGuid = 0,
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
    #endregion SQL

}
