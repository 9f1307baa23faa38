/*
 * A WinForms tree node that also carries a map property: its GUID, an image color, a minimum and
 * maximum value, and the table and column the value comes from. The public properties carry
 * XmlElement names for XmlSerializer, which needs the parameterless constructor. Every accessor
 * stores or returns its field as given.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Xml.Linq;
using functional = System.Func<System.Xml.Linq.XElement, object[], System.Xml.Linq.XElement>;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// With IsNullable false, XmlSerializer writes no xsi:nil root for a null instance.
    /// </summary>
    [XmlRoot(ElementName = "TreeNodeMapProperty", IsNullable = false)]
    public class TreeNodeMapProperty : TreeNode
    {
        private Color _ImageColor;
        private double _minValue;
        private double _maxValue;
        private String _tableName;
        private String _columnName;
        private Guid _treeNodeGUID;
        public TreeNodeMapProperty()
        { }

        [XmlElement("treeNodeGUID")]
        public Guid TreeNodeGUID
        {
            get { return _treeNodeGUID; }
            set { _treeNodeGUID = value; }
        }
        [XmlElement("imageColor")]
        public Color ImageColor
        {
            get
            {
                return _ImageColor;
            }
            set
            {
                _ImageColor = value;
            }
        }
        /// <summary>
        /// MinValue and MaxValue are not checked against each other, so nothing keeps the minimum
        /// at or below the maximum.
        /// </summary>
        [XmlElement("minValue")]
        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
            }
        }
        [XmlElement("maxValue")]
        public double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
            }
        }
        /// <summary>
        /// TableName and ColumnName are plain strings and are not checked against any schema here.
        /// </summary>
        [XmlElement("tableName")]
        public String TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }
        [XmlElement("columnName")]
        public String ColumnName
        {
            get
            {
                return _columnName;
            }
            set
            {
                _columnName = value;
            }
        }
    }
}
