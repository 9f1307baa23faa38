/*
 * Holds one stand's register rows for a layer, each row an object array, and can write them as
 * semicolon-separated text or copy them under a new stand id. Equality and hashing use only
 * StandId, so records with one id but different layers or rows count as equal in sets and
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{
  public class StandRegisterRecord : IEquatable<StandRegisterRecord>
  {
    private IList<Object[]> _data;

    public String StandId { get; private set; }
    public Int32 Layer { get; private set; }

    public IList<Object[]> Data
    {
      get
      {
        return _data;
      }
      set
      {
        _data = value;
      }
    }

    public StandRegisterRecord(String standId, Int32 layer, Object[] data)
    {
      Layer = layer;
      StandId = standId;

      // Passing null data gives a list holding one null row, not a null list.
      Data = new List<Object[]>() { data };
    }

    public bool Equals(StandRegisterRecord other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      return String.Equals(StandId, other.StandId);
    }

    public override bool Equals(Object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      if (obj.GetType() != GetType()) return false;

      return Equals((StandRegisterRecord)obj);
    }

    public override int GetHashCode()
    {
      if (StandId != null)
      {
        return StandId.GetHashCode();
      }

      return 0;
    }

    public String ToCsvString()
    {
      String result = "";

      Int32 count = Data.Count;

      for (Int32 i = 0; i < count; i++)
      {
        // Every field gets a trailing semicolon and null fields become empty, so row {"A", null,
        // 3} yields "A;;3;".
        result = Data[i].Aggregate(result, (current, item) => current + (item?.ToString() + ";"));
        
        if (i < count - 1)
        {
          result += Environment.NewLine;
        }
      }

      return result;
    }
    
    public StandRegisterRecord Clone(String standId, int standIdIndex)
    {
      var result = new StandRegisterRecord(standId, Layer, null);

      if( Data == null )
      {
        return result;
      }

      var itemCount = Data.Count;
      result.Data = new Object[itemCount][];

      for( var i = 0; i < itemCount; i++ )
      {
        // Each row is shallow-copied, so writing the new stand id at standIdIndex leaves the
        // source record's rows unchanged.
        result.Data[i] = Data[i].Clone() as Object[];
        result.Data[i][standIdIndex] = standId;
      }

      return result;
    }

  }
}
