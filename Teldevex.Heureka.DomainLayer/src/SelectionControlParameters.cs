using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System.Runtime.CompilerServices;

/// <summary>
/// Thinning selection control parameters
/// </summary>
[Serializable]
[TypeConverter(typeof(DefaultValueObjectConverter))]
public class SelectionControlParameters : UndoablePropertyChangedBase, ICloneable, ISerializable
{
    /// <summary>
    /// Five weights steering thinning. The descriptions give -1 to 1 as the valid range, but the
    /// setters and constructors store any value.
    /// </summary>
    private double _thinMoreDeciduousThanConifers;
    private double _thinMoreSpruceThanPine;
    private double _thinMoreFromAboveThanFromBelow;
    private double _thinMoreLargeWithinSmall;
    private double _thinMoreLargeWithinLarge;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="thinMoreDeciduousThanConifer">Parameter for relative thinning grade of deciduous vs conifers. -X to X</param>
    /// <param name="thinMoreSpruceThanPine">Parameter for relative thinning grade of spruce vs pine. -X to X</param>
    /// <param name="thinMoreFromAboveThanFromBelow">Parameter for relative thinning grade from above or below. -X to X</param>
    /// <param name="thinMoreLargeWithinSmall">Parameter for relative thinning grade among diameter classes 1 and 2. </param>
    /// <param name="thinMoreLargeWithinLarge">Parameter for relative grade among diameter classes 3 and 4 (of 4).</param>
    public SelectionControlParameters(double thinMoreDeciduousThanConifer, double thinMoreSpruceThanPine, double thinMoreFromAboveThanFromBelow, double thinMoreLargeWithinSmall, double thinMoreLargeWithinLarge) {
        _thinMoreDeciduousThanConifers = thinMoreDeciduousThanConifer;
        _thinMoreSpruceThanPine = thinMoreSpruceThanPine;
        _thinMoreFromAboveThanFromBelow = thinMoreFromAboveThanFromBelow;
        _thinMoreLargeWithinSmall = thinMoreLargeWithinSmall;
        _thinMoreLargeWithinLarge = thinMoreLargeWithinLarge;
    }

    /// <summary>
    /// Deserializing constructor
    /// </summary>
    protected SelectionControlParameters(SerializationInfo info, StreamingContext context) {
        if (info == null)
            return;
        int version = 0;
        // Saves without a "Version" entry are treated as version 0.
        IList<string> names = SerializationHelper.GetSerializedNames(info);
        if (names.Contains("Version"))
            version = info.GetInt32("Version");
        
        // Version 0 stored fields under older names.
        if (version < 1) {
            _thinMoreDeciduousThanConifers = (double)info.GetValue("_paramDeciduousConifer", typeof(double));
            _thinMoreSpruceThanPine = (double)info.GetValue("_paramSprucePine", typeof(double));
            // The last three old values are negated, so old saves stored these weights with the
            // opposite sign. For example, an old _paramThinThick of 0.5 loads as -0.5 here.
            _thinMoreFromAboveThanFromBelow = -1.0 * (double)info.GetValue("_paramThinThick", typeof(double));
            _thinMoreLargeWithinSmall = -1.0 * (double)info.GetValue("_paramWithinThin", typeof(double));
            _thinMoreLargeWithinLarge = -1.0 * (double)info.GetValue("_paramWithinThick", typeof(double));
            return;
        }

        // From version 1 on, the fields are read in a fixed sequence. This order must match the
        // writes in GetObjectData exactly.
        using (SerializationReader reader = SerializationReader.GetReader(info)) {
            _thinMoreDeciduousThanConifers = reader.ReadDouble();
            _thinMoreSpruceThanPine = reader.ReadDouble();
            _thinMoreFromAboveThanFromBelow = reader.ReadDouble();
            _thinMoreLargeWithinSmall = reader.ReadDouble();
            _thinMoreLargeWithinLarge = reader.ReadDouble();
        }

    }
    /// <summary>
    /// Relative parameter for adjusting thinning grade of deciduous trees vs conifers.
    /// </summary>
    /// <remarks>0=Same proportion; >0: Thinning grade deciduous is higher; &lt;0 = Thinning grade conifers is higher. </remarks>
    [DisplayName("Deciduous/Conifers"), Description("Parameter for adjusting thinning grade of deciduous trees versus conifers. 0=Same proportion; >0: Thinning grade deciduous is larger; <0 = Thinning grade conifers is larger. Valid value between -1 and 1. ")]
    public double ThinMoreDeciduousThanConifers
    {
        get { return _thinMoreDeciduousThanConifers; }
        // Each setter goes through ChangeProperty from the undoable base class, so edits take part
        // in undo and change notification.
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { ChangeProperty(ref _thinMoreDeciduousThanConifers, value); }
    }
    /// <summary>
    /// Relative parameter for adjusting thinning grade of spruce vs pine.
    /// </summary>
    /// <remarks>0=Same proportion; 0+ = Spruce thinning grade is higher; &lt;0 = Pine thinning grade is higher. </remarks>
    [DisplayName("Spruce/Pine"), Description("Parameter for adjusting thinning grade of spruce versus pine. 0=Same proportion; 0+ = Spruce thinning grade is larger; <0 = Pine thinning grade is larger. Valid value between -1 and 1. ")]
    public double ThinMoreSpruceThanPine
    {
        get { return _thinMoreSpruceThanPine; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { ChangeProperty(ref _thinMoreSpruceThanPine, value); }
    }
    /// <summary>
    /// Relative parameter for adjusting thinning grade of large DBH versus small DBH.
    /// </summary>
    /// <remarks>0=Same proportion; 0+ = More at or from above; &lt;0 = More at or from below</remarks>
    [DisplayName("From above/below"), Description("Parameter for adjusting thinning form. 0: Uniform, >0: From above, <0: From below. Valid value between -1 and 1.")]
    public double ThinMoreFromAboveThanFromBelow
    {
        get { return _thinMoreFromAboveThanFromBelow; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { ChangeProperty(ref _thinMoreFromAboveThanFromBelow, value); }
    }
    /// <summary>
    /// Relative parameter for adjusting grade among thinned trees for diameter class 1 and 2.
    /// </summary>
    [DisplayName("Second smallest/Smallest"), Description("Parameter for distributing thinning grade among diameter classes 1 and 2. 0=Equal thinning grade, >0 = More of second smallest (class 2), <0 = More of smallest (class 1). Classes are relative. Valid value between -1 and 1.")]
    public double ThinMoreLargeWithinSmall
    {
        get { return _thinMoreLargeWithinSmall; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { ChangeProperty(ref _thinMoreLargeWithinSmall, value); }
    }
    /// <summary>
    /// Relative parameter for adjusting grade among thinned trees for DBH class 3 and 4.
    /// </summary>
    [DisplayName("Largest/Second largest"), Description("Parameter for adjusting the proportion between thinning grade among diameter classes 3 and 4 (of four). 0=Equal thinning grade, >0 = More of largest (class 4), <0 = More of second largest (class 3). Classes are relative.")]
    public double ThinMoreLargeWithinLarge
    {
        get { return _thinMoreLargeWithinLarge; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { ChangeProperty(ref _thinMoreLargeWithinLarge, value); }
    }

    #region ToString, Equals, GetHashCode
    /// <summary>
    /// Returns a string representing the thinning control parameters (semicolon separated)
    /// </summary>
    public override string ToString() {
        // Uses the current culture's number format, so the decimal separator can differ between
        // machines.
        return String.Format("{0};{1};{2};{3};{4}",_thinMoreDeciduousThanConifers.ToString(),
            _thinMoreSpruceThanPine.ToString(),
            _thinMoreFromAboveThanFromBelow.ToString(),
            _thinMoreLargeWithinSmall.ToString(),
            _thinMoreLargeWithinLarge.ToString());
    }

    public override bool Equals(object obj)
    {
        if (!(obj is SelectionControlParameters))
            return false;
        // Two objects are equal when all five weights match exactly, compared with double.Equals.
        return _thinMoreDeciduousThanConifers.Equals(((SelectionControlParameters)obj).ThinMoreDeciduousThanConifers) &&
            _thinMoreSpruceThanPine.Equals(((SelectionControlParameters)obj).ThinMoreSpruceThanPine) &&
            _thinMoreFromAboveThanFromBelow.Equals(((SelectionControlParameters)obj).ThinMoreFromAboveThanFromBelow) &&
            _thinMoreLargeWithinSmall.Equals(((SelectionControlParameters)obj).ThinMoreLargeWithinSmall) && 
            _thinMoreLargeWithinLarge.Equals(((SelectionControlParameters)obj).ThinMoreLargeWithinLarge);
    }

    public override int GetHashCode()
    {
        // The hash comes from the base class, not from the five weights that Equals compares.
        return base.GetHashCode();
    }

    #endregion


    #region ICloneable Members

    public SelectionControlParameters Clone() {
        // Copying member by member is enough here, because all five fields are doubles.
        SelectionControlParameters newObj = (SelectionControlParameters)this.MemberwiseClone();
        // The copy would otherwise share subscribers with the original. Clearing them makes sure
        // changes to the copy don't notify the original's listeners.
        newObj.ClearEventHandlers();
        return newObj;
    }

    object ICloneable.Clone()
    {
        return Clone();
    }

    #endregion

    #region ISerializable Members
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true), System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
        if (info == null)
            return;

        // Version 1 marks the positional format that the reading constructor expects after the
        // version check.
        info.AddValue("Version", 1);
        using (SerializationWriter writer = SerializationWriter.GetWriter()) {
            writer.Write(_thinMoreDeciduousThanConifers);
            writer.Write(_thinMoreSpruceThanPine);
            writer.Write(_thinMoreFromAboveThanFromBelow);
            writer.Write(_thinMoreLargeWithinSmall);
            writer.Write(_thinMoreLargeWithinLarge);

            // The values are added to info only here, after all five have been written. Adding a
            // sixth field needs a new version number and a matching read in the same position.
            writer.AddToInfo(info);
        }
    }

    #endregion
}
