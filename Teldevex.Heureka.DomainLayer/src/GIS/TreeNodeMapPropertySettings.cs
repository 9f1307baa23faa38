/*
 * Saves and restores the range nodes of a map-property tree view in an XML file under the user's
 * roaming application data folder. The tree is laid out as table nodes, their column nodes, and
 * TreeNodeMapProperty range nodes below those. Each range is a TreeNodeMapPropXML record, and all
 * records sit in one DictionarySerializable keyed by node Guid. SaveTable and SaveColumn read the
 * whole file, drop the records of the selected table or column, add records from the tree and
 * write the file back in full. RestoreTable and RestoreColumn clear range nodes from the tree and
 * rebuild them from the file, adding one color swatch per node to the caller's ImageList.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Drawing;

using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    public class TreeNodeMapPropertySettings
    {
        /// <summary>
        /// Reset by every public method and filled by the Save methods with each record they build.
        /// </summary>
        private List<TreeNodeMapPropXML> _treeNodeMapProperty;
        private DictionarySerializable<Guid, TreeNodeMapPropXML> _treeNodeMapPropertyDict;

        private const string FileName = "mapSettings.xml";
        /// <summary>
        /// The ApplicationData folder joined with a vendor folder and Application.ProductName;
        /// every read and write uses this directory.
        /// </summary>
        private string _defaultDirectory;

        public TreeNodeMapPropertySettings()
        {
                       
            this._defaultDirectory = Path.Combine(Environment.GetFolderPath(
                 Environment.SpecialFolder.ApplicationData), Path.Combine("Teldevex", Application.ProductName));
        }
             
        /// <summary>
        /// With a root table node, replaces every stored record of that table with the table's
        /// current range nodes. With a non-root node it only drops the record whose Guid equals
        /// selectedColumnNode's and adds nothing.
        /// </summary>
        public void SaveTable(TreeView treeView, TreeNode selectedTableNode, TreeNodeMapProperty selectedColumnNode)
        {
            this._treeNodeMapProperty = new List<TreeNodeMapPropXML>();
            this._treeNodeMapPropertyDict = new DictionarySerializable<Guid, TreeNodeMapPropXML>();
            List<Guid> changedGuid = new List<Guid>();
          
            // The stored file is loaded first so that records of other tables and columns survive
            // the rewrite.
            DictionarySerializable<Guid, TreeNodeMapPropXML> myDict = GetCurrentSetting(this._defaultDirectory);

            // uppdatera markerade nods
            if ((myDict != null) && (selectedTableNode.Parent != null))
            {
                foreach (Guid guid in myDict.Keys)
                {
                    String tmp = selectedColumnNode.Parent.Tag.ToString();
                    String tmp1 = selectedColumnNode.Tag.ToString();

                    // At most one key can equal the column node's Guid, so this collects zero or
                    // one key. Removal waits until afterwards because a dictionary cannot change
                    // while its keys are enumerated.
                    if (guid == selectedColumnNode.TreeNodeGUID)
                    {
                        changedGuid.Add(guid);
                    }
                }
                foreach (Guid guid in changedGuid)
                {
                    if (myDict.ContainsKey(guid))
                    {
                        myDict.Remove(guid);   // Raderar gamla endast modifierad 
                    }
                }
            }
            else if (myDict == null)
            {
                myDict = new DictionarySerializable<Guid, TreeNodeMapPropXML>();
            }
            else
            {
                // Every record whose TableName equals the table node's Tag text is dropped, so the
                // rebuild below replaces the whole table.
                foreach (TreeNodeMapPropXML xmlProperty in myDict.Values)
                {
                    if (xmlProperty.TableName == selectedTableNode.Tag.ToString())
                    {
                        changedGuid.Add(xmlProperty.TreeNodeGUID);
                    }
                }

                foreach (Guid guid in changedGuid)
                {
                    if (myDict.ContainsKey(guid))
                    {
                        myDict.Remove(guid);   // Raderar gamla
                    }
                }
            }

            // Only a root table node is re-recorded; every grandchild must be a
            // TreeNodeMapProperty, because foreach casts each one.
            if (selectedTableNode.Parent == null)
            {
                // endast dennya node
                List<TreeNodeMapPropXML> newEntries = new List<TreeNodeMapPropXML>();
                foreach (TreeNode treeNode in selectedTableNode.Nodes)
                {
                    newEntries = new List<TreeNodeMapPropXML>();
                    // The ContainsKey test skips Guids still stored under another table, and the
                    // TableName test keeps only nodes whose own TableName equals the table Tag.
                    foreach (TreeNodeMapProperty node in treeNode.Nodes)
                    {
                        
                        //Operate With Node
                        if (!myDict.ContainsKey(node.TreeNodeGUID) &&
                            (node.TableName == selectedTableNode.Tag.ToString()))
                        {
                            TreeNodeMapPropXML value = new TreeNodeMapPropXML
                            {
                                TableName = node.TableName,
                                ColumnName = node.ColumnName,
                                ImageColorA = node.ImageColor.A,
                                ImageColorR = node.ImageColor.R,
                                ImageColorG = node.ImageColor.G,
                                ImageColorB = node.ImageColor.B,
                                MinValue = node.MinValue,
                                MaxValue = node.MaxValue,
                                TreeNodeGUID = node.TreeNodeGUID
                            };
                            newEntries.Add(value);
                            this._treeNodeMapProperty.Add(value);
                        }
                    }

                    // The column's records are added after its loop, in reverse of tree order, so
                    // the ContainsKey test above ran before any of them was in the dictionary.
                    for (int i = newEntries.Count - 1; i >= 0; i--)
                    {
                        myDict.Add(newEntries[i].TreeNodeGUID, newEntries[i]);
                    }
                }
            }

            // The directory is created on the first save. StreamWriter then replaces any existing
            // file, so the dictionary written must hold every record worth keeping.
            if (!Directory.Exists(this._defaultDirectory))
            {
                Directory.CreateDirectory(this._defaultDirectory);
            }
            StreamWriter writer = new StreamWriter(Path.Combine(this._defaultDirectory, FileName));
            XmlSerializer serializer = new XmlSerializer(typeof(DictionarySerializable<Guid, TreeNodeMapPropXML>));
            serializer.Serialize(writer, myDict);
            writer.Close();
        }

        /// <summary>
        /// Replaces the stored records of one column with that column's current range nodes. For a
        /// column without a parent nothing is removed or added, and the file is only rewritten, as
        /// an empty dictionary if none existed.
        /// </summary>
        public void SaveColumn(TreeView treeView, TreeNodeMapProperty selectedColumnNode)
        {
            this._treeNodeMapProperty = new List<TreeNodeMapPropXML>();
            this._treeNodeMapPropertyDict = new DictionarySerializable<Guid, TreeNodeMapPropXML>();

            List<Guid> changedGuid = new List<Guid>();

            DictionarySerializable<Guid, TreeNodeMapPropXML> myDict = GetCurrentSetting(this._defaultDirectory);

            // uppdatera markerade noder i dict
            if ((myDict != null) && (selectedColumnNode.Parent != null))
            {
                foreach (TreeNodeMapPropXML xmlProperty in myDict.Values)
                {
                    String tmp = selectedColumnNode.Parent.Tag.ToString();
                    String tmp1 = selectedColumnNode.Tag.ToString();

                    // Old records are found by the Tag text of the column and its parent, while
                    // the new records below take TableName and ColumnName from the range nodes.
                    // Both must agree for the column to be replaced rather than added to.
                    if ((xmlProperty.TableName == selectedColumnNode.Parent.Tag.ToString()) &&
                        (xmlProperty.ColumnName == selectedColumnNode.Tag.ToString()))
                    {
                        changedGuid.Add(xmlProperty.TreeNodeGUID);
                    }
                }

                foreach (Guid guid in changedGuid)
                {
                    if (myDict.ContainsKey(guid))
                    {
                        myDict.Remove(guid);   // Raderar gamla
                    }
                }
            }
            else if (myDict == null)
            {
                myDict = new DictionarySerializable<Guid, TreeNodeMapPropXML>();
            }

            if (selectedColumnNode.Parent != null)
            {
                List<TreeNodeMapPropXML> newEntries = new List<TreeNodeMapPropXML>();
              
                newEntries = new List<TreeNodeMapPropXML>();
                // Unlike SaveTable, this records every child without a ContainsKey or TableName
                // test.
                foreach (TreeNodeMapProperty node in selectedColumnNode.Nodes)
                {
                    TreeNodeMapPropXML value = new TreeNodeMapPropXML
                    {
                        TableName = node.TableName,
                        ColumnName = node.ColumnName,
                        ImageColorA = node.ImageColor.A,
                        ImageColorR = node.ImageColor.R,
                        ImageColorG = node.ImageColor.G,
                        ImageColorB = node.ImageColor.B,
                        MinValue = node.MinValue,
                        MaxValue = node.MaxValue,
                        TreeNodeGUID = node.TreeNodeGUID
                    };
                    newEntries.Add(value);
                    this._treeNodeMapProperty.Add(value);
                }

                for (int i = newEntries.Count - 1; i >= 0; i--)
                {
                    myDict.Add(newEntries[i].TreeNodeGUID, newEntries[i]);
                }

            }

            if (!Directory.Exists(this._defaultDirectory))
            {
                Directory.CreateDirectory(this._defaultDirectory);
            }
            StreamWriter writer = new StreamWriter(Path.Combine(this._defaultDirectory, FileName));
            XmlSerializer serializer = new XmlSerializer(typeof(DictionarySerializable<Guid, TreeNodeMapPropXML>));
            serializer.Serialize(writer, myDict);
            writer.Close();
        }

        /// <summary>
        /// Rebuilds range nodes from the file. With a root table node it clears all range nodes
        /// under the table and recreates those whose stored TableName and ColumnName match the
        /// table and column Tag text. With a non-root node it clears the range nodes under
        /// selectedTableNode's children when selectedColumnNode has any children, and recreates
        /// nothing.
        /// </summary>
        public void RestoreTable(TreeView treeView, TreeNode selectedTableNode, TreeNodeMapProperty selectedColumnNode, ImageList imgList)
        {
            this._treeNodeMapProperty = new List<TreeNodeMapPropXML>();
            this._treeNodeMapPropertyDict = new DictionarySerializable<Guid, TreeNodeMapPropXML>();

            List<Guid> existingGuids = new List<Guid>();

            // A missing file acts as an empty store, so the tree is still cleared and nothing is
            // rebuilt.
            DictionarySerializable<Guid, TreeNodeMapPropXML> myDict = GetCurrentSetting(this._defaultDirectory);
            if (myDict == null)
                myDict = new DictionarySerializable<Guid, TreeNodeMapPropXML>();

            foreach (TreeNode treeNode in treeView.Nodes)
            {
                    
                foreach (TreeNode treeNode1 in treeView.Nodes)   //Loop thru TreeNode Collection
                {
                    foreach (TreeNodeMapProperty node in treeNode1.Nodes) //Loop thru Node Collection
                    {
                        if (myDict.ContainsKey(node.TreeNodeGUID))
                        {
                            node.TreeNodeGUID = node.TreeNodeGUID;
                        }
                    }
                }
            }

            // radera maskerade nodes i marked column
            if (selectedTableNode.Parent == null)
            {
                foreach (TreeNode treeNode in selectedTableNode.Nodes)
                {
                    foreach (TreeNodeMapProperty node in treeNode.Nodes)
                    {
                        // Each column node's Parent is selectedTableNode itself, so this compares
                        // the table's text with itself and every range node is collected.
                        if (treeNode.Parent.Text.ToString() == selectedTableNode.Text.ToString())
                        {
                            existingGuids.Add(node.TreeNodeGUID);
                        }
                    }

                }
            }
            else
            {
                foreach (TreeNodeMapProperty xmlProperty in selectedColumnNode.Nodes)
                {
                    existingGuids.Add(xmlProperty.TreeNodeGUID);
                }

            }

            // Radera markerade noder
            if (existingGuids.Count > 0)
            {
                // Clearing is all or nothing: when any Guid was collected, every range node under
                // every column of selectedTableNode is removed. Indexes run backwards because
                // Remove shifts the later nodes down.
                foreach (TreeNode treeNode in selectedTableNode.Nodes)
                {
                    for (int i = treeNode.Nodes.Count - 1; i >= 0; i--)
                    {
                        treeNode.Nodes[i].Remove();
                    }
                }
            }

            if (selectedTableNode.Parent == null)
            {
                foreach (TreeNode treeNode in selectedTableNode.Nodes)
                {

                    // Both Tags must be non-null, because ToString is called on them for each
                    // column.
                    String columnName = treeNode.Tag.ToString();
                    String tableName = selectedTableNode.Tag.ToString();
                
                    // Matching uses the column and table Tag texts against the stored names, the
                    // same Tag texts the Save methods match on.
                    foreach (TreeNodeMapPropXML storedProperty in myDict.Values)
                   {
                        if ((columnName == storedProperty.ColumnName) && (tableName == storedProperty.TableName))
                        {
                            TreeNodeMapProperty propNode = new TreeNodeMapProperty();
                            // Label and Tag are both "min - max" in the default double format; for
                            // example, 0 and 12.5 give "0 - 12.5" with the current culture's
                            // decimal separator.
                            propNode.Text = storedProperty.MinValue.ToString() + " - " + storedProperty.MaxValue.ToString();
                            propNode.Tag = (storedProperty.MinValue.ToString() + " - " + storedProperty.MaxValue.ToString());
                            propNode.MinValue = storedProperty.MinValue;
                            propNode.MaxValue = storedProperty.MaxValue;
                            propNode.ColumnName = storedProperty.ColumnName;
                            propNode.TableName = storedProperty.TableName;
                            // Each restored node appends a new swatch and points at it as the last
                            // image, so the ImageList grows by one image per node on every
                            // restore.
                            imgList.Images.Add(createColorImage(Color.FromArgb((int)storedProperty.ImageColorA, (int)storedProperty.ImageColorR,
                                                        (int)storedProperty.ImageColorG, (int)storedProperty.ImageColorB)));
                            propNode.ImageColor = Color.FromArgb((int)storedProperty.ImageColorA, (int)storedProperty.ImageColorR,
                                (int)storedProperty.ImageColorG, (int)storedProperty.ImageColorB);
                            propNode.ImageIndex = imgList.Images.Count - 1;
                            propNode.SelectedImageIndex = imgList.Images.Count - 1;
                            // The stored Guid is reused, which keeps the node tied to its record
                            // for the Guid-based removal in SaveTable.
                            propNode.TreeNodeGUID = storedProperty.TreeNodeGUID;
                            treeNode.Nodes.Add(propNode);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Removes all range nodes under the column. When the file exists, it recreates the records
        /// whose stored names equal the column node's own ColumnName and TableName properties
        /// rather than its Tag texts. Without a file the column is left empty.
        /// </summary>
        public void RestoreColumn(TreeView treeView, TreeNodeMapProperty selectedColumnNode, ImageList imgList)
        {
            this._treeNodeMapProperty = new List<TreeNodeMapPropXML>();
            this._treeNodeMapPropertyDict = new DictionarySerializable<Guid, TreeNodeMapPropXML>();

            List<Guid> existingGuids = new List<Guid>();

            DictionarySerializable<Guid, TreeNodeMapPropXML> myDict = GetCurrentSetting(this._defaultDirectory);

            foreach (TreeNodeMapProperty xmlProperty in selectedColumnNode.Nodes)
            {
                existingGuids.Add(xmlProperty.TreeNodeGUID);
            }

           // The Guids are only counted; a column with children is cleared entirely, working
           // backwards so that Remove does not shift pending indexes.
           if (existingGuids.Count > 0)
            {
                for (int i = selectedColumnNode.Nodes.Count - 1; i >= 0; i--)
                {
                    selectedColumnNode.Nodes[i].Remove();
                }
            }

            if (myDict != null)
            {
                foreach (TreeNodeMapPropXML storedProperty in myDict.Values)
                {
                    if ((selectedColumnNode.ColumnName == storedProperty.ColumnName) && 
                        (selectedColumnNode.TableName == storedProperty.TableName))
                    {
                        TreeNodeMapProperty propNode = new TreeNodeMapProperty();
                        propNode.Text = storedProperty.MinValue.ToString() + " - " + storedProperty.MaxValue.ToString();
                        propNode.Tag = (storedProperty.MinValue.ToString() + " - " + storedProperty.MaxValue.ToString());
                        propNode.MinValue = storedProperty.MinValue;
                        propNode.MaxValue = storedProperty.MaxValue;

                        propNode.ColumnName = storedProperty.ColumnName;
                        propNode.TableName = storedProperty.TableName;
                        imgList.Images.Add(createColorImage(Color.FromArgb((int)storedProperty.ImageColorA, (int)storedProperty.ImageColorR,
                                                    (int)storedProperty.ImageColorG, (int)storedProperty.ImageColorB)));
                        propNode.ImageColor = Color.FromArgb((int)storedProperty.ImageColorA, (int)storedProperty.ImageColorR,
                            (int)storedProperty.ImageColorG, (int)storedProperty.ImageColorB);
                        propNode.ImageIndex = imgList.Images.Count - 1;
                        propNode.SelectedImageIndex = imgList.Images.Count - 1;
                        propNode.TreeNodeGUID = storedProperty.TreeNodeGUID;
                        selectedColumnNode.Nodes.Add(propNode);
                      }
                }
            }
        }  

        /// <summary>
        /// Builds a 16 by 16 swatch: a white background, the color filled 14 pixels wide and 13
        /// high from (1,1), and a black outline from (1,1) to (15,15). The graphics objects are
        /// disposed here, but the returned bitmap is not.
        /// </summary>
        private Bitmap createColorImage(Color col)
        {
            int height = 16;

            Bitmap image = new Bitmap(height, height);
            using (Graphics gfx = Graphics.FromImage(image))
            using (SolidBrush brush = new SolidBrush(col))
            using (SolidBrush whiteBrush = new SolidBrush(Color.White))
            using (Pen pen = new Pen(Color.Black))
            {
                gfx.FillRectangle(whiteBrush, 0, 0, height, height);
                gfx.FillRectangle(brush, 1, 1, height - 2, height - 3);
                gfx.DrawRectangle(pen, 1, 1, height - 2, height - 2);
            }
            return image;

        }

        /// <summary>
        /// Returns null when the file does not exist, and each caller handles that by starting from
        /// an empty dictionary or by skipping the rebuild. Errors from deserializing a damaged file
        /// propagate to the caller.
        /// </summary>
        private DictionarySerializable<Guid, TreeNodeMapPropXML> GetCurrentSetting(string currentPath)
        {
        
            string fullPath = Path.Combine(this._defaultDirectory, FileName);
            if (File.Exists(fullPath))
            {
                DictionarySerializable<Guid, TreeNodeMapPropXML> myDict =
                       new DictionarySerializable<Guid, TreeNodeMapPropXML>();
                using (TextReader reader = new StreamReader(fullPath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DictionarySerializable<Guid, TreeNodeMapPropXML>));
                    myDict = (DictionarySerializable<Guid, TreeNodeMapPropXML>)serializer.Deserialize(reader);
                    reader.Close();
                }
                return myDict;
            }
            return null;
        }

        /// <summary>
        /// Reports whether the settings file exists without reading it.
        /// </summary>
        public bool SerialExist()
        {
            if (File.Exists(Path.Combine(this._defaultDirectory, FileName)))
                return true;
            return false;
        }

    }

    /// <summary>
    /// Holds one stored range: the node Guid, the range bounds, the legend color as four ARGB
    /// bytes, and the table and column names. XmlSerializer needs the public parameterless
    /// constructor and writes each property under the element name given.
    /// </summary>
    [XmlRoot("TreeNodeProperty")]
    public class TreeNodeMapPropXML
    {
        private Guid _treeNodeGUID;
        private double _minValue;
        private double _maxValue;
        private byte _imageColorA;
        private byte _imageColorR;
        private byte _imageColorG;
        private byte _imageColorB;
        private string _tableName;
        private string _columnName;


        public TreeNodeMapPropXML() { }

        [XmlElement("treeNodeGUID")]
        public Guid TreeNodeGUID
        {
            get { return this._treeNodeGUID; }
            set { this._treeNodeGUID = value; }
        }

        [XmlElement("minValue")]
        public double MinValue
        {
            get { return this._minValue; }
            set { this._minValue = value; }
        }

        [XmlElement("maxValue")]
        public double MaxValue
        {
            get { return this._maxValue; }
            set { this._maxValue = value; }
        }

        /// <summary>
        /// The color is kept as separate bytes and rebuilt with Color.FromArgb on restore.
        /// </summary>
        [XmlElement("imageColor-A")]
        public byte ImageColorA
        {
            get { return this._imageColorA; }
            set { this._imageColorA = value; }
        }

        [XmlElement("imageColor-R")]
        public byte ImageColorR
        {
            get { return this._imageColorR; }
            set { this._imageColorR = value; }
        }

        [XmlElement("imageColor-G")]
        public byte ImageColorG
        {
            get { return this._imageColorG; }
            set { this._imageColorG = value; }
        }

        [XmlElement("imageColor-B")]
        public byte ImageColorB
        {
            get { return this._imageColorB; }
            set { this._imageColorB = value; }
        }

        [XmlElement("tablename")]
        public string TableName
        {
            get { return this._tableName; }
            set { this._tableName = value; }
        }

        [XmlElement("columnName")]
        public string ColumnName
        {
            get { return this._columnName; }
            set { this._columnName = value; }
        }


    }
}
