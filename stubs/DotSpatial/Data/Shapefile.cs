// Part of the DotSpatial replacement: a feature set read from a polygon shapefile, with the
// dBASE field definitions of its attribute table (name, type letter, length, decimals and the
// field's byte offset in a record).
using System.Data;

namespace DotSpatial.Data
{
    public class PolygonShapefile : FeatureSet
    {
        public PolygonShapefile() : base(FeatureType.Polygon)
        {
        }

        public AttributeTable Attributes { get; } = new AttributeTable();
    }

    /// <summary>The dBASE table of a shapefile: its field definitions in file order.</summary>
    public class AttributeTable
    {
        public List<Field> Columns { get; } = new List<Field>();
    }

    /// <summary>A dBASE field: a data column with its file definition.</summary>
    public class Field : DataColumn
    {
        public Field(string columnName, char typeCharacter, int length, byte decimalCount)
            : base(columnName)
        {
            TypeCharacter = typeCharacter;
            Length = length;
            DecimalCount = decimalCount;
        }

        public char TypeCharacter { get; set; }
        public int Length { get; set; }
        public byte DecimalCount { get; set; }

        /// <summary>Byte offset of the field in a record; the record's first byte is its deletion flag.</summary>
        public int DataAddress { get; set; }
    }
}
