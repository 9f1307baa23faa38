/*
 * Holds the settings for trees kept on a clearcut: basal area per mean height, species, years
 * until removal, a minimum basal area and the felling type. FinalFellingSeedTrees reads these to
 * decide applicability and to set the cutting intensity and removal year. Setters raise change
 * notifications through the base class. The type serializes itself by field name and, when reading
 * older data that lack some fields, falls back to defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

/// <summary>
/// This class holds information related to keeping trees in a clearcutting area.
/// </summary>
[Serializable, TypeConverter(typeof(DefaultValueObjectConverter))]
public class TreeRetention : UndoablePropertyChangedBase, ICloneable, ISerializable
{
    private double _minimumRetainedBasalArea;
    /// <summary>
    /// The default 0.25 applies only when the deserialization constructor gets null info; every
    /// other path sets the field explicitly.
    /// </summary>
    private double _basalAreaToHgvRatio = 0.25;
    private SpeciesGroupCode _retainedSpecies;

    private int _removalTime;

    private bool _retainDominantSpecies;
    private TypeOfFinalFelling _typeOfShelterWood;
    

    public TreeRetention(double basalAreaToHgvRatio, int removalTime, SpeciesGroupCode retainedSpecies, bool retainDominantSpecies, double minimumRetainedBasalArea, TypeOfFinalFelling typeOfShelterWood)
    {
        _basalAreaToHgvRatio = basalAreaToHgvRatio;
        _retainedSpecies = retainedSpecies;
        _removalTime = removalTime;
        _retainDominantSpecies = retainDominantSpecies;
        _minimumRetainedBasalArea = minimumRetainedBasalArea;
        _typeOfShelterWood = typeOfShelterWood;
    }

    /// <summary>
    /// _removalTime and _retainedSpecies must be present, since SerializationInfo.GetValue throws
    /// for a missing name. The other four fields are optional and fall back to false, 2, 0.25 and
    /// SeedTree.
    /// </summary>
    protected TreeRetention(SerializationInfo info, StreamingContext context)
    {
        if (info != null)
        {
            // The names are collected once so each optional field can be tested before it is read.
            IList<string> serializedNames = SerializationHelper.GetSerializedNames(info);

            _removalTime = (int)info.GetValue("_removalTime", typeof(int));
            // The species is stored as an int, matching GetObjectData.
            _retainedSpecies = (SpeciesGroupCode)info.GetValue("_retainedSpecies", typeof(int));

            if (serializedNames.Contains("_retainDominantSpecies"))
                _retainDominantSpecies = info.GetBoolean("_retainDominantSpecies");
            else
                _retainDominantSpecies = false;
            if (serializedNames.Contains("_minimumRetainedBasalArea"))
                _minimumRetainedBasalArea = info.GetDouble("_minimumRetainedBasalArea");
            else
                _minimumRetainedBasalArea = 2;//previous version so we set default value

            if (serializedNames.Contains("_basalAreaToHgvRatio"))
                _basalAreaToHgvRatio = info.GetDouble("_basalAreaToHgvRatio");
            else
                _basalAreaToHgvRatio = 0.25;

            //backward comp.
            if (serializedNames.Contains("_typeOfShelterWood"))
                _typeOfShelterWood = (TypeOfFinalFelling)info.GetValue("_typeOfShelterWood", typeof(int));
            else
                _typeOfShelterWood = TypeOfFinalFelling.SeedTree; // default value for previous seedtree option
        }
    }

    [Description("Retained basal area = This factor x Hgv")]
    public double BasalAreaToHgvRatio
    {
        get { return _basalAreaToHgvRatio; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set { this.ChangeProperty(ref _basalAreaToHgvRatio, value); }
    }

    [Description("After this number of years the retained trees will be removed")]
    public int RemovalTime
    {
        get { return _removalTime; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set { this.ChangeProperty(ref _removalTime, value); }
    }
    [Description("True if the dominant species on the stand should be retained, false if another species should be retained")]
    public bool RetainDominantSpecies
    {
        get { return _retainDominantSpecies; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set { this.ChangeProperty(ref _retainDominantSpecies, value); }
    }
    [Description("Minimum basal area to retain after final felling")]
    public double MinimumRetainedBasalArea
    {
        get { return _minimumRetainedBasalArea; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set { this.ChangeProperty(ref _minimumRetainedBasalArea, value); }
    }
    [Description("Defines which tree species will be retained")]
    public SpeciesGroupCode RetainedSpecies
    {
        get { return _retainedSpecies; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            // Stores the value first, then notifies with the old and new values.
            SpeciesGroupCode oldValue = _retainedSpecies;
            _retainedSpecies = value;
            NotifyPropertyChanged(oldValue, value);
        }
    }

    [Description("Type of shelterwood (seed tree or shelterwood)")]
    [Browsable(false)]
    public TypeOfFinalFelling TypeOfShelterWood
    {
        get { return _typeOfShelterWood; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            TypeOfFinalFelling oldValue = _typeOfShelterWood;
            _typeOfShelterWood = value;
            NotifyPropertyChanged(oldValue, value);
        }
    }
    /// <summary>
    /// Format is ratio;removal time;species, e.g. 0.25;10;Dominant Species, with the number
    /// formatted in the current culture. The minimum basal area and felling type are left out.
    /// </summary>
    public override string ToString()
    {
        string retainedSpeciesString = _retainDominantSpecies ? "Dominant Species" : _retainedSpecies.ToString();
        return string.Format("{0};{1};{2}", _basalAreaToHgvRatio, _removalTime, retainedSpeciesString);
    }

    /// <summary>
    /// Compares all six fields, including RetainedSpecies even when the dominant species is
    /// retained, so two retentions that act the same can still differ.
    /// </summary>
    public override bool Equals(object obj)
    {
        TreeRetention retention = obj as TreeRetention;
        if (retention == null)
            return false;
        return
            this._basalAreaToHgvRatio.Equals(retention.BasalAreaToHgvRatio) &&
            this._removalTime.Equals(retention.RemovalTime) &&
            this._retainedSpecies.Equals(retention.RetainedSpecies) &&
            this._retainDominantSpecies.Equals(retention._retainDominantSpecies) &&
            this._minimumRetainedBasalArea.Equals(retention._minimumRetainedBasalArea) &&
            this._typeOfShelterWood.Equals(retention._typeOfShelterWood);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Hides RetainedSpecies when the dominant species is retained, since getRetainedSpecies in
    /// FinalFellingSeedTrees ignores it then.
    /// </summary>
    protected override IList<string> GetPropertyNamesToHide()
    {
        if (_retainDominantSpecies)
            return new string[] { "RetainedSpecies" };

        return base.GetPropertyNamesToHide();
    }

    /// <summary>
    /// Shallow copy; ClearEventHandlers is called on the copy so it does not carry the original's
    /// handlers.
    /// </summary>
    public TreeRetention Clone()
    {
        TreeRetention clone = (TreeRetention)MemberwiseClone();
        clone.ClearEventHandlers();
        return clone;
    }

    #region ICloneable Members

    object ICloneable.Clone()
    {
        return this.Clone();
    }

    #endregion

    #region ISerializable Members

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        if (info != null)
        {
            info.AddValue("_basalAreaToHgvRatio", _basalAreaToHgvRatio, typeof(double));
            info.AddValue("_removalTime", _removalTime, typeof(int));
            info.AddValue("_retainedSpecies", _retainedSpecies, typeof(int));
            info.AddValue("_retainDominantSpecies", _retainDominantSpecies, typeof(bool));
            info.AddValue("_minimumRetainedBasalArea", _minimumRetainedBasalArea, typeof(double));
            
            info.AddValue("_typeOfShelterWood", _typeOfShelterWood, typeof(int));
        }
    }

    #endregion
}
