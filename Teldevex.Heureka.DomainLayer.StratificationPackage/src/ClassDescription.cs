/*
 * Describes one way of splitting a result property into NumberOfClasses bands of equal ClassWidth,
 * and keeps that description in a row of the stratification's ClassDescription table. The factory
 * methods either fill a new detached row or wrap a loaded one, and the constructor builds the
 * per-class headers and conditions from the row. Each setter writes to the row, rebuilds the
 * headers and conditions, raises a notification and sets Changed. While Initializing is true,
 * rebuilding waits until EndInitialize. addRowToDataset and removeRowFromDataset attach the row to
 * the table or delete it from there.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
  public class ClassDescription : UndoablePropertyChangedBase
  {
    Stratification _stratification;
    ResultProperty _property;
    StratificationDataSet.ClassDescriptionRow _row;
    ReadOnlyCollection<string> _headers;
    List<ReadOnlyCollection<Condition>> _conditions;
    bool _changedDuringInitialization;

    /// <summary>
    /// Fills a new row from NewClassDescriptionRow with a fresh Guid, but does not add it to the
    /// table; addRowToDataset does that.
    /// </summary>
    internal static ClassDescription NewClassDescription(Stratification stratification, ResultProperty property, double classWidth, int numberOfClasses)
    {
      if (stratification == null)
        throw new ArgumentNullException("stratification");
      // Rejects zero and negative widths, and anything not above Double.Epsilon.
      if (classWidth <= Double.Epsilon)
        throw new ArgumentOutOfRangeException("classWidth");
      if (numberOfClasses < 1)
        throw new ArgumentOutOfRangeException("numberOfClasses");
      Stratification.ValidateStratificationProperty(property);
      var row = stratification.DataSet.ClassDescription.NewClassDescriptionRow();
      row.ClassGuid = Guid.NewGuid();
      row.PropertyName = property.Property.Name;
      row.Species = property.SpeciesString();
      row.ClassWidth = classWidth;
      row.NumberOfClasses = numberOfClasses;
      return new ClassDescription(stratification, row);
    }

    /// <summary>
    /// Trusts the stored width and class count as they are; only null arguments are checked.
    /// </summary>
    internal static ClassDescription LoadClassDescription(Stratification stratification, StratificationDataSet.ClassDescriptionRow row)
    {
      if (stratification == null)
        throw new ArgumentNullException("stratification");
      if (row == null)
        throw new ArgumentNullException("row");
      return new ClassDescription(stratification, row) ;
    }

    private ClassDescription(Stratification stratification, StratificationDataSet.ClassDescriptionRow row)
    {
      _stratification = stratification;
      if (row == null)
        throw new ArgumentNullException("row");
      // Rebuilds the property against StandObjectData from the name and species string stored in
      // the row.
      _property = ResultProperty.CreateResultProperty(typeof(StandObjectData), row.PropertyName, ResultProperty.FromSpeciesString(row.Species));
      _row = row;
      // Builds the headers and conditions now, so Headers and GetConditions have data as soon as
      // the object is made.
      generateHeadersAndConditions();
    }

    public ResultProperty Property
    {
      get { return _property; }
      set
      {
        Stratification.ValidateStratificationProperty(value);
        // Validation runs even for an equal value, but an equal property causes no rebuild,
        // notification or Changed flag.
        if (!value.Equals(_property))
        {
          _property = value;
          _row.Species = _property.SpeciesString();
          _row.PropertyName = _property.Property.Name;
          generateHeadersAndConditions();
          NotifyPropertyChanged("Property");
          Changed = true;
        }
      }
    }

    public Guid Guid
    {
      get { return _row.ClassGuid; }
    }

    public double ClassWidth
    {
      get { return _row.ClassWidth; }
      set
      {
        // The value is compared before the range check, so assigning the current value again
        // returns without validating.
        if (value != _row.ClassWidth)
        {
          if (value <= Double.Epsilon)
            throw new ArgumentOutOfRangeException("Class width must be positive");
          _row.ClassWidth = value;
          generateHeadersAndConditions();
          NotifyPropertyChanged("ClassWidth");
          Changed = true;
        }
      }
    }

    public int NumberOfClasses
    {
      get { return _row.NumberOfClasses; }
      set
      {
        if (value != _row.NumberOfClasses)
        {
          if (value < 1)
            throw new ArgumentOutOfRangeException("Number of classes must be positive");
          _row.NumberOfClasses = value;
          generateHeadersAndConditions();
          NotifyPropertyChanged("NumberOfClasses");
          Changed = true;
        }
      }
    }
    
    public ReadOnlyCollection<string> Headers
    {
      get { return _headers; }
    }

    /// <summary>
    /// classNo is zero-based, so it must lie in 0 to NumberOfClasses - 1.
    /// </summary>
    public ReadOnlyCollection<Condition> GetConditions(int classNo)
    {
      if (classNo < 0 || classNo >= _conditions.Count)
        throw new ArgumentOutOfRangeException("invalid class number");
      return _conditions [classNo];
    }

    protected override void StartInitialize()
    {
      _changedDuringInitialization = false;
    }

    protected override void EndInitialize()
    {
      if (_changedDuringInitialization)
        generateHeadersAndConditions();
    }

    /// <summary>
    /// Example with ClassWidth 10 and NumberOfClasses 3: class 0 gets only "&lt; 10", class 1 gets
    /// "&gt;= 10" and "&lt; 20", and class 2 gets only "&gt;= 20". The first and last classes are
    /// open-ended, so the classes together cover every value. With one class, that class gets no
    /// conditions and an empty header.
    /// </summary>
    private void generateHeadersAndConditions()
    {
      if (Initializing)
      {
        _changedDuringInitialization = true;
        return;
      }
      // New lists replace the old ones, so collections that were handed out earlier keep their old
      // contents.
      _conditions = new List<ReadOnlyCollection<Condition>>();
      var headers = new List<string>();
      for (int i = 0; i < NumberOfClasses; i++)
      {
        var conditions = new List<Condition>();
        var header = new System.Text.StringBuilder();
        
        if (i > 0)
        {
          // insert lower bound condition
          // The condition gets its species (null adds none) and its expression from the
          // constructor that makes both; the empty one has no expression.
          var lbc = new Condition(Guid.NewGuid(), Property.Property, Property.Species, OperatorSimple.GreaterThanOrEqual, null, null);
          lbc.Expression.ValueSimple = ClassWidth * i; 
          conditions.Add(lbc);
          header.Append(lbc.Expression.ToString());
        }
          
        if (i < NumberOfClasses-1)
        {
          // insert upper bound condition
          var ubc = new Condition(Guid.NewGuid(), Property.Property, Property.Species, OperatorSimple.LessThan, null, null);
          ubc.Expression.ValueSimple = ClassWidth * (i + 1); 
          conditions.Add(ubc);
          // The space separates the two bounds, so it is added only when a lower bound came first.
          if (i > 0)
            header.Append(" ");
          header.Append(ubc.Expression.ToString());
        }

        _conditions.Add(new ReadOnlyCollection<Condition>(conditions));
        headers.Add(header.ToString());
      }
      _headers = new ReadOnlyCollection<string>(headers);
    }

    internal void addRowToDataset() 
    {
      // The existence check stops the same row from being added twice.
      if (!rowExists())
        _stratification.DataSet.ClassDescription.AddClassDescriptionRow(_row);
    }

    private bool rowExists()
    {
      // A row marked deleted counts as absent, so it can be added again. Otherwise the table is
      // searched by its primary key, using this Guid.
      if (_row.RowState == System.Data.DataRowState.Deleted)
        return false;
      return _stratification.DataSet.ClassDescription.Rows.Contains(Guid);
    }

    internal void removeRowFromDataset()
    {
      // Deletes only a row that is present and not already deleted.
      if (rowExists()) 
        _row.Delete();
    }
  }
}
