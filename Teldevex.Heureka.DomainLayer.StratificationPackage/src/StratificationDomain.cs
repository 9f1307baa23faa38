using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
  [Serializable()]
  public class StratificationDomain : Domain, IContingencyTableOwner, ISerializable
  {
    /// <summary>
    /// Written as "Version" by GetObjectData; the deserializing constructor rejects zero or
    /// negative values.
    /// </summary>
    private const int SERIALIZATION_VERSION = 1;
    /// <summary>
    /// Joins and splits value-list strings, so a value whose text contains ';' comes back as
    /// several items.
    /// </summary>
    private const char SPLIT_CHAR = ';';

    /// <summary>
    /// Stand whose property values GetValue reads; only CheckCondition sets it, and
    /// GetValue(Condition) throws while it is null.
    /// </summary>
    private StandObjectData _standBeingChecked;
    private ContingencyTable _table;
    private ReadOnlyCollection<StandObjectData> _stands;
    private Stratification _stratification;
    private StratificationDataSet.StratificationDomainRow _row;
    private bool _initializing;
    /// <summary>
    /// AddStratum and RemoveStratum switch AllowNew and AllowRemove on only around their own edits,
    /// resetting them in finally blocks.
    /// </summary>
    private ExtendedBindingList<Stratum> _strata = new ExtendedBindingList<Stratum>(false);

    /// <summary>
    /// Builds a new domain with a fresh, detached dataset row that addRowToDataset inserts later;
    /// its table copies the axes of any sibling domain flagged HasDefaultTable.
    /// </summary>
    public StratificationDomain(Stratification stratification, bool isDefault)
      : base(stratification)
    {
      if (stratification == null)
      {
        throw new ArgumentNullException("stratification");
      }

      _initializing = true;

      _stratification = stratification;
      _row = stratification.DataSet.StratificationDomain.NewStratificationDomainRow();

      _row.StratificationDomainGuid = Id;
      IsDefault = isDefault;

      // Must follow IsDefault, because the generated name is "Default" for the default domain and
      // "Domain N" otherwise.
      GenerateName(this.Stratification);

      // Needs _row already set, since it stores the new table's Guid in the row.
      createDefaultContingencyTable();

      // Attached last, so the IsDefault and name changes above do not write DomainData yet.
      PropertyChanged += StratificationDomain_PropertyChanged;
    }


    #region ISerializable Members

    /// <summary>
    /// Reads fields in exactly the order GetObjectData writes them, so a change to one needs the
    /// same change in the other; base(null) gives this copy no owner and leaves _row null.
    /// </summary>
    public StratificationDomain(SerializationInfo info, StreamingContext context)
      : base(null)
    {
      int version = info.GetInt32("Version");
      if (version <= 0)
      {
        throw new Exception("Invalid version");
      }

      using (SerializationReader reader = SerializationReader.GetReader(info))
      {
        Id = reader.ReadGuid();
        DomainNo = reader.ReadInt32();
        SetName(reader.ReadString());
        IsDefault = reader.ReadBoolean();
        UserDefinedName = reader.ReadBoolean();
        Active = reader.ReadBoolean();
        Comment = reader.ReadString();
        Excluded = reader.ReadBoolean();

        // Mirrors the writer's layout: a flag, the group count, then for each group its condition
        // count and conditions, each added to group i after its name is refreshed.
        bool contitionsOk = reader.ReadBoolean();
        if (contitionsOk)
        {
          int r = reader.ReadInt32();
          for (int i = 0; i < r; i++)
          {
            int c = reader.ReadInt32();
            for (int j = 0; j < c; j++)
            {
              Condition condition = (Condition)reader.ReadObject();
              condition.UpdateName();
              AddCondition(i, condition);
            }
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Restores a domain from an existing row: a temporary copy is deserialized from DomainData and
    /// its default flag, name, user-name flag and conditions are copied here, then the table and
    /// strata are loaded from the related rows.
    /// </summary>
    public StratificationDomain(Stratification stratification,
      StratificationDataSet.StratificationDomainRow row)
      : base(stratification)
    {
      if (stratification == null)
      {
        throw new ArgumentNullException("stratification");
      }

      if (row == null)
      {
        throw new ArgumentNullException("row");
      }

      _initializing = true;

      _stratification = stratification;
      _row = row;

      Id = _row.StratificationDomainGuid;
      // Runs the ISerializable constructor, so the temporary copy has no stratification and no
      // row.
      StratificationDomain d = readDomainFromBytes(row.DomainData);
      IsDefault = d.IsDefault;
      SetName(d.Name);
      UserDefinedName = d.UserDefinedName;
      // The property-change handler is not attached yet, so copying conditions here raises no
      // DomainData write from StratificationDomain_PropertyChanged.
      Conditions.AddRange(d.Conditions);

      loadContingencyTable();
      loadStrata();

      PropertyChanged += StratificationDomain_PropertyChanged;
      _initializing = false;
    }

    /// <summary>
    /// Throws InvalidCastException when the stream's root object is not a StratificationDomain.
    /// </summary>
    private StratificationDomain readDomainFromBytes(byte[] data)
    {
      using (MemoryStream mem = new MemoryStream(data))
      {
        BinaryFormatter formatter = new BinaryFormatter { Binder = new AllowedTypesBinder() };
        return (StratificationDomain)formatter.Deserialize(mem);
      }
    }

    /// <summary>
    /// Goes through GetObjectData, so only identity, name, flags and conditions are stored; table
    /// and strata live in their own rows.
    /// </summary>
    private byte[] getDomainBytes(StratificationDomain domain)
    {
      using (MemoryStream mem = new MemoryStream())
      {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(mem, domain);
        return mem.ToArray();
      }
    }

    public Stratification Stratification
    {
      get { return _stratification; }
    }

    public ContingencyTable Table
    {
      get { return _table; }
    }

    /// <summary>
    /// Null when there is no row or the column holds DBNull; the setter compares with lifted
    /// equality, so assigning the current value, including null over null, raises nothing.
    /// </summary>
    public int? PriorityNo
    {
      get
      {
        if (_row == null || _row.IsPriorityNoNull())
          return null;
        return _row.PriorityNo;
      }
      set
      {
        if (PriorityNo != value)
        {
          if (value.HasValue)
            _row.PriorityNo = value.Value;
          else
            _row.SetPriorityNoNull();

          NotifyPropertyChanged("PriorityNo");
          Changed = true;
        }
      }
    }

    /// <summary>
    /// At most one domain in the stratification keeps the default table: setting true first clears
    /// the flag on each other domain that has it, each raising its own notifications.
    /// </summary>
    public bool HasDefaultTable
    {
      get { return _row.HasDefaultTable; }
      set
      {
        if (value != HasDefaultTable)
        {
          if (value)
          {
            //Set other domains without default to false
            foreach (StratificationDomain d in _stratification.Domains)
            {
              if (d != this && d.HasDefaultTable)
              {
                d.HasDefaultTable = false;
              }
            }
          }
          _row.HasDefaultTable = value;
          NotifyPropertyChanged("HasDefaultTable");
          Changed = true;
        }
      }
    }

    /// <summary>
    /// Empty until SetStands runs.
    /// </summary>
    internal ReadOnlyCollection<StandObjectData> Stands
    {
      get
      {
        if (_stands == null)
        {
          _stands = new ReadOnlyCollection<StandObjectData>(new StandObjectData[] { });
        }

        return _stands;
      }
    }

    public IBindingList Strata
    {
      get { return _strata; }
    }

    /// <summary>
    /// Wraps the live list, so it reflects strata added or removed later.
    /// </summary>
    public ReadOnlyCollection<Stratum> StrataList
    {
      get
      {
        return new ReadOnlyCollection<Stratum>(_strata);
      }
    }

    public Stratum NewStratum()
    {
      return Stratum.NewStratum(this);
    }

    /// <summary>
    /// When stratum.Domain is this domain, the nested call finds the stratum already present and
    /// runs only the stratification step; that step is done only when this domain is already in the
    /// stratification's Domains.
    /// </summary>
    internal void AddStratum(Stratum stratum)
    {
      if (!_strata.Contains(stratum))
      {
        try
        {
          _strata.AllowNew = true;
          _strata.Add(stratum);
          stratum.Domain.AddStratum(stratum);
        }
        finally
        {
          _strata.AllowNew = false;
        }
      }
      if (_stratification.Domains.Contains(this))
      {
        _stratification.AddStratum(stratum);
      }
    }

    /// <summary>
    /// Order matters: cells are detached first, then the stratum's cells cleared, the stratum
    /// removed here and from the stratification, and finally its dataset row deleted.
    /// </summary>
    public void RemoveStratum(Stratum stratum)
    {
      if (_strata.Contains(stratum))
      {
        try
        {
          foreach (Cell c in _table)
          {
            if (c.Stratum == stratum)
              c.Stratum = null;
          }
          stratum.ClearCells();
          _strata.AllowRemove = true;
          _strata.Remove(stratum);
          _stratification.RemoveStratum(stratum);
          stratum.removeRowFromDataset();
        }
        finally
        {
          _strata.AllowRemove = false;
        }
      }
    }

    /// <summary>
    /// Removes a batch inside one AllowRemove window; dataset rows are removed even for strata not
    /// in this list, and the stratification is told once with the whole list.
    /// </summary>
    private void RemoveStratum(IList<Stratum> strata)
    {
      try
      {
        _strata.AllowRemove = true;
        foreach (Stratum stratum in strata)
        {
          if (_strata.Contains(stratum))
          {
            foreach (Cell c in _table)
            {
              if (c.Stratum == stratum)
                c.Stratum = null;
            }
            _strata.Remove(stratum);
          }
          stratum.removeRowFromDataset();
        }
      }
      finally
      {
        _strata.AllowRemove = false;
      }
      _stratification.RemoveStratum(strata);
    }

    #region Static functions
    /// <summary>
    /// Returns String.Empty when ValueSimple is null, otherwise the SOAP-serialized value as UTF-8
    /// text; FromValueSimpleString reverses it, returning null for empty input or any
    /// deserialization error.
    /// </summary>
    internal static string ValueSimpleString(Expression e)
    {
      if (e.ValueSimple == null)
      {
        return String.Empty;
      }

      MemoryStream mem = new MemoryStream();
      SoapFormatter fmt = new SoapFormatter();

      fmt.Serialize(mem, e.ValueSimple);

      return Encoding.UTF8.GetString(mem.ToArray());
    }

    private static object FromValueSimpleString(string s)
    {
      if (s.Length == 0)
        return null;

      byte[] bytes = Encoding.UTF8.GetBytes(s);

      try
      {
        return new SoapFormatter().Deserialize(new MemoryStream(bytes));
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Joins each value's ToString with ';', e.g. [1, 2, 3] gives "1;2;3"; FromValueListString
    /// turns that back into the strings "1", "2" and "3", not the original types.
    /// </summary>
    internal static string ValueListString(Expression e)
    {
      StringBuilder sb = new StringBuilder();
      bool first = true;
      foreach (object o in e.ValueList)
      {
        string s = o.ToString();
        if (!first)
          sb.Append(SPLIT_CHAR);

        sb.Append(s);
        first = false;
      }
      return sb.ToString();
    }

    /// <summary>
    /// Empty input yields an empty list rather than the single empty item Split would give.
    /// </summary>
    private static List<object> FromValueListString(string s)
    {
      if (s.Length == 0)
        return new List<object>();

      return new List<object>(s.Split(SPLIT_CHAR));

    }
    #endregion

    /// <summary>
    /// Each condition change re-serializes the whole domain into the row; _row is null only in the
    /// deserializing constructor, so conditions added there write nothing.
    /// </summary>
    protected override void ConditionsChanged(ListChangedType changeType)
    {
      if (_row != null)
      {
        _row.DomainData = getDomainBytes(this);
      }
      onPropertyChanged(new PropertyChangedEventArgs("Conditions"));
    }

    /// <summary>
    /// One more than the largest DomainNo among the stratification's domains, so 1, 2 and 5 give 6
    /// and gaps are not reused; without a stratification owner the result is 1.
    /// </summary>
    protected override int FindUniqueNumber(object owner)
    {
      Stratification stratification = owner as Stratification;
      int number = 0;
      if (stratification != null)
      {
        foreach (StratificationDomain domain in stratification.Domains)
        {
          number = Math.Max(number, domain.DomainNo);
        }
      }

      return number + 1;
    }

    public override ResultPropertyCollection RecentProperties
    {
      get { return _stratification.RecentProperties; }
    }

    public override void SetRecentProperties(IList<ResultProperty> properties)
    {
      _stratification.SetRecentProperties(properties);
    }

    protected override void Validate()
    {
      OnValidChanged(true, null);
    }

    /// <summary>
    /// Reads the condition's property by reflection from the stand set by CheckCondition.
    /// </summary>
    public override object GetValue(Condition condition)
    {
      if (_standBeingChecked == null)
      {
        throw new InvalidOperationException("Value cannot be retrieved");
      }
      return GetValue(condition.Property);
    }

    public override object GetValue(PropertyInfo info)
    {
      return info.GetValue(_standBeingChecked, null);
    }

    internal void SetStands(IList<StandObjectData> stands, bool load)
    {
      if (!load)
      {
        removeAutoGeneratedStratum();
      }

      if (stands == null)
      {
        _stands = new ReadOnlyCollection<StandObjectData>(new StandObjectData[0]);
      }
      else
      {
        _stands = new ReadOnlyCollection<StandObjectData>(new List<StandObjectData>(stands));
      }

      if (_stands.Count == 0)
      {
        foreach (Cell c in _table)
        {
          c.UpdateStrataValues(
            null /* items */,
            null /* productiveArea */,
            null /* maxProductiveArea */,
            null /* totalArea */,
            null /* stands */);
        }
      }
      else
      {
        // For each cell, every matching stand adds to the count, but only stands with a value add
        // to the sums; two matches with productive areas 4 and null give items 2, sum 4, max 4.
        foreach (Cell c in _table)
        {
          int items = 0;
          double sumProductiveArea = 0.0;
          double maxProductiveArea = 0.0;
          double sumTotalArea = 0.0;
          List<StandObjectData> matchedStands = new List<StandObjectData>();

          foreach (StandObjectData stand in _stands)
          {
            if (CheckCondition(stand, c))
            {
              matchedStands.Add(stand);
              items++;
              if (stand.ProductiveArea.HasValue)
              {
                sumProductiveArea += stand.ProductiveArea.Value;
                maxProductiveArea = Math.Max(maxProductiveArea, stand.ProductiveArea.Value);
              }
              if (stand.TotalArea.HasValue)
              {
                sumTotalArea += stand.TotalArea.Value;
              }
            }
          }

          c.UpdateStrataValues(items, sumProductiveArea, maxProductiveArea, sumTotalArea, matchedStands);
        }

        // Strata reload their stands only when there is at least one stand.
        foreach (Stratum stratum in _strata)
        {
          stratum.LoadStands(load);
        }
      }
    }

    /// <summary>
    /// Matches are collected before removal because removing from _strata while enumerating it
    /// would break the loop; BeginInit and EndInit bracket the removal, with EndInit in a finally
    /// block.
    /// </summary>
    private void removeAutoGeneratedStratum()
    {
      try
      {
        _stratification.BeginInit();
        List<Stratum> remove = new List<Stratum>();
        foreach (Stratum stratum in _strata)
        {
          if (stratum.AutoGenerated)
          {
            remove.Add(stratum);
          }
        }

        if (remove.Count > 0)
        {
          RemoveStratum(remove);
        }
      }
      finally
      {
        _stratification.EndInit();
      }

    }

    /// <summary>
    /// Evaluates the domain's own conditions against the stand.
    /// </summary>
    internal bool CheckCondition(StandObjectData stand)
    {
      _standBeingChecked = stand;
      return EvaluateConditions();
    }

    /// <summary>
    /// A stand with no value for an axis falls into that axis's first class: in column 0 with a
    /// null column value only row conditions apply, and in row 0 with a null row value only column
    /// conditions apply. In cell (0,0) with both values null the stand matches without any check.
    /// </summary>
    internal bool CheckCondition(StandObjectData stand, Cell cell)
    {
      _standBeingChecked = stand;
      ReadOnlyCollection<Condition> conditions = cell.GetConditions();
      if (cell.Column == 0 && GetValue(cell.GetColumnConditions()[0]) == null)
      {
        if (cell.Row == 0 && GetValue(cell.GetRowConditions()[0]) == null)
          return true;

        conditions = cell.GetRowConditions();
      }

      if (cell.Row == 0 && GetValue(cell.GetRowConditions()[0]) == null)
        conditions = cell.GetColumnConditions();

      return EvaluateConditions(conditions);
    }

    /// <summary>
    /// Leaves user-defined names untouched.
    /// </summary>
    protected override void GenerateName(object owner)
    {
      if (!UserDefinedName)
      {
        if (IsDefault)
        {
          SetName("Default");
          return;
        }
        SetName("Domain " + DomainNo);
      }
    }

    private void loadContingencyTable()
    {
      _table = ContingencyTable.LoadContingencyTable(
        this, _stratification, _row.StrataMatrixRow);
      _table.PropertyChanged += table_PropertyChanged;
    }

    private void loadStrata()
    {
      foreach (StratificationDataSet.StratumRow stratumRow in _row.GetStratumRows())
      {
        Stratum.LoadStratum(this, stratumRow);
      }
    }

    private void table_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (sender is Cell && e.PropertyName == "Stratum")
      {
        Cell cell = (Cell)sender;
        removeAutoGeneratedStratum();
        foreach (Stratum stratum in _strata)
        {
          stratum.LoadStands(false);
        }
        _strata.Changed(cell.Stratum);
      }
      if (sender is ContingencyTable)
      {
        removeAutoGeneratedStratum();
        SetStands(_stands, false);
        NotifyPropertyChanged("Table");
      }
      else
      {
        NotifyPropertyChanged(sender, e);
      }
    }

    /// <summary>
    /// Defaults are 3 MeanAge classes of width 15 by 5 Volume classes of width 50, replaced by the
    /// axes of the first domain found with HasDefaultTable.
    /// </summary>
    private void createDefaultContingencyTable()
    {
      ResultProperty rowProperty = ResultProperty.CreateResultProperty(typeof(StandObjectData), "MeanAge");
      double rowClassWidth = 15.0;
      int rowClasses = 3;

      ResultProperty columnProperty = ResultProperty.CreateResultProperty(typeof(StandObjectData), "Volume");
      double columnClassWidth = 50.0;
      int columnClasses = 5;

      foreach (StratificationDomain domain in _stratification.Domains)
      {
        if (domain.HasDefaultTable)
        {
          rowProperty = domain.Table.Row.Property;
          rowClassWidth = domain.Table.Row.ClassWidth;
          rowClasses = domain.Table.Row.NumberOfClasses;
          columnProperty = domain.Table.Column.Property;
          columnClassWidth = domain.Table.Column.ClassWidth;
          columnClasses = domain.Table.Column.NumberOfClasses;
          break;
        }
      }
      _table = ContingencyTable.NewContingencyTable(this, _stratification,
        rowProperty, rowClassWidth, rowClasses,
        columnProperty, columnClassWidth, columnClasses,
        null);
      _row.TableGuid = _table.Guid;

      _table.PropertyChanged += table_PropertyChanged;
    }

    /// <summary>
    /// Any change raised by a domain re-serializes this domain into DomainData.
    /// </summary>
    void StratificationDomain_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (sender is Domain)
      {
        _row.DomainData = getDomainBytes(this);
      }
    }

    /// <summary>
    /// Copies identity, owning stratification, table Guid, serialized domain and name into the row.
    /// </summary>
    internal void updateRowData()
    {
      _row.StratificationDomainGuid = Id;
      _row.StratificationGuid = _stratification.Guid;
      _row.TableGuid = this.Table.Guid;
      _row.DomainData = getDomainBytes(this);
      _row.Name = Name;
    }

    /// <summary>
    /// The table row goes in before the domain row and the strata rows after it; the domain row is
    /// added only when rowExists reports it absent.
    /// </summary>
    internal void addRowToDataset()
    {
      _initializing = true;

      _table.addRowToDataset();
      updateRowData();
      if (!rowExists())
      {
        _stratification.DataSet.StratificationDomain.AddStratificationDomainRow(_row);
      }

      foreach (Stratum stratum in _strata)
      {
        stratum.addRowToDataset();
      }

      _initializing = false;
    }

    /// <summary>
    /// A deleted row counts as absent; otherwise Id is looked up by the table's primary key.
    /// </summary>
    private bool rowExists()
    {
      if (_row.RowState == System.Data.DataRowState.Deleted)
        return false;

      return _stratification.DataSet.StratificationDomain.Rows.Contains(Id);
    }

    /// <summary>
    /// Undoes addRowToDataset in reverse order: cell assignments cleared, strata rows removed, the
    /// own row deleted if present, then the table row.
    /// </summary>
    internal void removeRowFromDataset()
    {
      foreach (Cell c in _table)
      {
        c.Stratum = null;
      }

      foreach (Stratum s in _strata)
      {
        s.removeRowFromDataset();
      }

      if (rowExists())
      {
        _row.Delete();
      }

      _table.removeRowFromDataSet();
    }

    #region ISerializable Members

    /// <summary>
    /// Field order must match the deserializing constructor; conditions are written as a non-null
    /// flag, the group count, then each group's count and conditions.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Version", SERIALIZATION_VERSION);
      using (SerializationWriter writer = SerializationWriter.GetWriter())
      {
        writer.Write(Id);
        writer.Write(DomainNo);
        writer.Write(Name);
        writer.Write(IsDefault);
        writer.Write(UserDefinedName);
        writer.Write(Active);
        writer.Write(Comment);
        writer.Write(Excluded);

        writer.Write(Conditions != null);
        if (Conditions != null)
        {
          writer.Write(Conditions.Count);
          foreach (IList<Condition> c in Conditions)
          {

            writer.Write(c.Count);
            foreach (Condition cc in c)
            {
              writer.WriteObject(cc);
            }
          }
        }
        writer.AddToInfo(info, null);
      }
    }

    #endregion
  }
}
