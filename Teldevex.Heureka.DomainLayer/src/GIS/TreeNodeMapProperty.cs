/*
 * Tree node that carries map settings (colour, value range, table and column names and a GUID) and
 * can be written to XML through the element names given on each property.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    [XmlRoot(ElementName = "TreeNodeMapProperty", IsNullable = false)]
    public class TreeNodeMapProperty : TreeNode
    {
        private Color _ImageColor;
        private double _minValue;
        private double _maxValue;
        private string _tableName;
        private string _columnName;
        private Guid _treeNodeGUID;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the node when reading
        /// XML.
        /// </summary>
        public TreeNodeMapProperty()
        {

        }

        [XmlElement("treeNodeGUID")]
        public Guid TreeNodeGUID
        {
            get { return _treeNodeGUID; }
            set { _treeNodeGUID = value; }
        }

        [XmlElement("imageColor")]
        public Color ImageColor
        {
            get { return _ImageColor; }
            set { _ImageColor = value; }
        }
        /// <summary>
        /// No check keeps MinValue at or below MaxValue; each is stored as set.
        /// </summary>
        [XmlElement("minValue")]
        public double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        [XmlElement("maxValue")]
        public double MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        /// <summary>
        /// Table and column names are stored as given and may be null.
        /// </summary>
        [XmlElement("tableName")]
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        [XmlElement("columnName")]
        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }
    }
}
