/*
 * Turns dBASE attribute records into DBaseField objects whose Description joins the requested
 * fields. The records come either from a .dbf file parsed byte by byte or from the attribute table
 * of a DotSpatial polygon shapefile. Both paths first collect one DBaseProperty per source column
 * into _listAttribute. For each record they then store matching values in an array parallel to
 * listOfFieldName, let validPos copy values between entries that share a name, and concatenate the
 * entries with constants, zero-padding and optional spaces. An optional objectIdField supplies
 * ObjectId. The file path is a lazy iterator; the dataset path builds the whole list at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Teldevex.Heureka.DomainLayer.GIS.Data;
using DotSpatial.Data;
using System.Data;
using System.Globalization;

namespace Teldevex.Heureka.DomainLayer.GIS.DBase
{
    public class DBaseReader
    {
        /// <summary>
        /// Column descriptors of the source read last, in source column order; every GetData call
        /// replaces this list, so GetAttributeList reflects only the most recent read.
        /// </summary>
        private List<DBaseProperty> _listAttribute;
        /// <summary>
        /// FieldType that marks an entry of listOfFieldName as a constant: its FieldValue is
        /// written into the Description in place of a column value.
        /// </summary>
        private const char FIELDTYPE_CONSTANT_CHAR = '_';

        public List<DBaseProperty> GetAttributeList
        {
            get { return _listAttribute; }
        }

        /// <summary>
        /// Reads no ObjectId, since no objectIdField is passed on.
        /// </summary>
        public IEnumerable<DBaseField> GetData(string dBasePathFileName, List<DBaseProperty> listOfFieldName, bool spaceBetweenFields)
        {
            return GetData(dBasePathFileName, listOfFieldName, spaceBetweenFields, null);
        }

        /// <summary>
        /// This is an iterator method, so nothing here runs until the first MoveNext, not even
        /// reading listOfFieldName.Count or opening the file. A missing file or a null list
        /// therefore fails on first enumeration, not at the call. The file stays open while the
        /// caller enumerates and is closed by the using blocks when enumeration ends or the
        /// enumerator is disposed.
        /// </summary>
        public IEnumerable<DBaseField> GetData(string dBasePathFileName, List<DBaseProperty> listOfFieldName, bool spaceBetweenFields, DBaseProperty objectIdField)
        {
            // DBaseInfo keeps its values in static fields, so the assignments below overwrite the
            // header data shared by every DBaseInfo instance.
            DBaseInfo dBaseInfo = new DBaseInfo();
            // One slot per entry of listOfFieldName, in the same order; it is created once per
            // call and reused for every record, and each record's matching columns overwrite their
            // slots.
            string[] attributes = new string[listOfFieldName.Count];

            _listAttribute = new List<DBaseProperty>();
            
            using (FileStream streamReader = File.Open(dBasePathFileName, FileMode.Open, FileAccess.Read))
            {
                // Code page 1252 governs PeekChar below; field bytes are turned into chars by
                // _getFieldValue without it.
                using (BinaryReader binReader = new BinaryReader(streamReader, Encoding.GetEncoding(1252)))
                {
                    /*
                     *  Header record [Start]
                     *  Offset 00 - Den 4 bytes lång visar timmen och datum när skapanre av filen skapades
                     *  Offset +01  1 byte = YEAR
                     *  Offset +02  1 byte = MONTH
                     *  Offset +03  1 byte = Day
                    */
                    byte skip;
                    // The first four header bytes are read only to move the stream to the record
                    // count at offset 4.
                    skip = binReader.ReadByte();    // Time one hour
                    skip = binReader.ReadByte();    // Time two hour
                    skip = binReader.ReadByte();    // Time one minute
                    skip = binReader.ReadByte();    // Time two minute

                    //4 byte Number of Records 
                    byte[] b = binReader.ReadBytes(4);
                    // The header fields follow at fixed offsets: the record count at 4, the header
                    // length at 8 and the record length at 10. The 20 skipped bytes then bring the
                    // stream to offset 32, where the field descriptors start.
                    uint numberOfRecords = BitConverter.ToUInt32(b, 0);
                    //Anger var på stack i bytes ska man starta från för att läsa data 2*16 bit
                    b = binReader.ReadBytes(2);
                    ushort LengthOfHeaderStructure = BitConverter.ToUInt16(b, 0);

                    dBaseInfo.LengthOfHeaderStructure = LengthOfHeaderStructure;

                    //Ger längden på varje r7ad i DBase filen som medsvarar en AttributeInformation
                    b = binReader.ReadBytes(2);
                    ushort LengthOfEachRecord = BitConverter.ToUInt16(b, 0);

                    dBaseInfo.LengthOfEachRecord = LengthOfEachRecord;

                    //Kopieringsbara pekare ska läggas till denna punkt?
                    b = binReader.ReadBytes(20);


                    //Field Descriptor array
                    //Antalet fält i DBAse tabellen
                    int numberOfColumns = ((Convert.ToInt32(LengthOfHeaderStructure) - 1) / 32) - 1;


                    /*
                     * Byte Kopiering Start             
                     */
                    for (int i = 0; i < numberOfColumns; i++)
                    {
                        // The header holds 32 bytes, 32 bytes per field descriptor and one
                        // terminator byte, so numberOfColumns is (header length - 1) / 32 - 1; a
                        // header length of 97 gives 96 / 32 - 1 = 2. Each iteration consumes
                        // exactly one 32-byte descriptor: 11 name bytes, type, 4-byte address,
                        // length, decimal count and 14 skipped bytes.
                        DBaseProperty dBaseAttribute = new DBaseProperty();
                        string fieldName = _getFieldName(binReader);
                        dBaseAttribute.FieldName = fieldName;

                        char fieldType = Convert.ToChar(binReader.ReadByte());
                        dBaseAttribute.FieldType = fieldType;

                        b = binReader.ReadBytes(4);
                        int FieldAddress = BitConverter.ToInt32(b, 0);
                        dBaseAttribute.FieldAddress = FieldAddress;

                        byte FieldLength = binReader.ReadByte();
                        dBaseAttribute.FieldLength = FieldLength;

                        byte FieldDecimal = binReader.ReadByte();
                        dBaseAttribute.FieldDecimal = FieldDecimal;


                        // Fyll ut med bytes till 32 bytes längd
                        b = binReader.ReadBytes(14);

                        // FieldPosition is the column's order in the file, counted from 0.
                        dBaseAttribute.FieldPosition = i;
                        _listAttribute.Add(dBaseAttribute);
                    }
                    // DBaseInfo copies the list, so later changes to _listAttribute do not reach
                    // it.
                    dBaseInfo.AttributeList = _listAttribute;


                    // Is here to position to LengthOfHeaderStructure pointer. / Terminator = 13bytes
                    skip = binReader.ReadByte();
                 

                    DBaseField fieldData = new DBaseField();

                    //Kollar alla records i DBase
                    for (int loop = 0; loop < (long)numberOfRecords; loop++)
                    {
                        fieldData = new DBaseField();
                        // The first byte of every record is read but not inspected, so each of the
                        // numberOfRecords records yields a DBaseField.
                        skip = binReader.ReadByte();

                        //Kollar alla attribut i records
                        int j;                        
                        
                        // Columns are visited in file order, and every column with nonzero length
                        // has its bytes read even when it was not requested, so the stream always
                        // ends at the start of the next column.
                        for (j = 0; j < numberOfColumns; j++)
                        {
                            // Get field properties
                            string sourceField = _listAttribute[j].FieldName;                            
                            byte getLengthOfField = _listAttribute[j].FieldLength;
                            
                            // A column of length 0 occupies no bytes in the record, so skipping it
                            // before any read keeps the stream aligned.
                            if (getLengthOfField == 0)
                                continue;

                            char sourceFieldType = _listAttribute[j].FieldType;

                            // Find match between listOfFieldName and sourceField name.
                            // Finding: 1) target field name from listOfFieldName (listOfFieldName:s position)
                            // 	  2) target field name from listOfFieldName (in string type)
                            int indexOfTarget = -1;
                            string newTargetFieldName = string.Empty;
                            
                            int k;
                            // String equality here is ordinal and case-sensitive. Only the first
                            // entry with this name receives the value; validPos later copies it to
                            // later entries with the same name.
                            for (k = 0; k < listOfFieldName.Count; k++)
                            {
                                if (sourceField == listOfFieldName[k].FieldName)
                                {
                                    indexOfTarget = k;
                                    newTargetFieldName = listOfFieldName[k].FieldName;
                                    break;
                                }
                            }

                            // read data from the current field in bytes reader and convert to string
                            string getValueOfField = _getFieldValue(binReader, getLengthOfField);


                            // If field is exist add field to output data (setAttributeValue[])

                            {
                                // Check if this field should be added to the feature row.
                                if (objectIdField != null && sourceField == objectIdField.FieldName)
                                {
                                    // ObjectId is cleared first, so a value that Convert.ToInt32
                                    // rejects (blank, non-numeric or beyond int range) leaves it
                                    // null; surrounding spaces are accepted, so "   42" gives 42.
                                    fieldData.ObjectId = null;

                                    try
                                    {
                                        fieldData.ObjectId = Convert.ToInt32(getValueOfField);
                                    }
                                    catch(FormatException ){}
                                    catch(OverflowException){}
                                }

                                // An 'F' column is normalised by ConvertFloatToString, which
                                // throws on text it cannot parse; values of every other type are
                                // only trimmed.
                                if (indexOfTarget >= 0 && sourceField == newTargetFieldName)
                                {
                                    if (sourceFieldType == 'F')
                                    {
                                        attributes[indexOfTarget] = ConvertFloatToString(getValueOfField);
                                    }
                                    else
                                    {
                                        attributes[indexOfTarget] = Convert.ToString(getValueOfField).Trim();
                                    }
                                }
                            }
                        }

                        validPos(attributes, listOfFieldName);

                        // Entries are joined in listOfFieldName order. Constants add their
                        // FieldValue. PadWithZero entries are left-padded with '0' to FieldLength,
                        // so "7" with length 3 gives "007" while longer values stay whole. All
                        // other entries add the trimmed value.
                        string d = string.Empty;
                        for (j = 0; j < listOfFieldName.Count; j++)
                        {
                            if (listOfFieldName[j].FieldType == FIELDTYPE_CONSTANT_CHAR)
                            {
                                d = d + listOfFieldName[j].FieldValue;
                            }
                            else
                            {
                                if (listOfFieldName[j].PadWithZero)
                                {                                    
                                    d = d + attributes[j].Trim().PadLeft(Convert.ToInt32(listOfFieldName[j].FieldLength), '0');
                                }
                                else
                                {
                                    d = d + attributes[j].Trim();
                                }
                            }

                            // A space follows every entry except the last; the Trim below then
                            // removes leading or trailing spaces left by empty values or
                            // constants.
                            if (spaceBetweenFields && j < listOfFieldName.Count - 1)
                            {
                                d = d + " ";
                            }
                        }

                        fieldData.Description = d.Trim();

                        // Control returns to the caller here with the stream just past this
                        // record; reading resumes only when the next item is requested.
                        yield return fieldData;

                        // Zero bytes between records are consumed before the next record's first
                        // byte; PeekChar gives -1 at the end of the stream, which ends this loop.
                        while(binReader.PeekChar() == 0)
                        {
                            binReader.ReadChar(); //Ospecificerad läsning
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Eager counterpart for an in-memory dataset; no ObjectId is read.
        /// </summary>
        public List<DBaseField> GetData(IDataSet dataset, List<DBaseProperty> listOfFieldName, bool spaceBetweenFields)
        {
            return GetData(dataset,listOfFieldName, spaceBetweenFields, null);
        }

        /// <summary>
        /// Works on the DataTable that DotSpatial has already loaded, so no byte layout is parsed
        /// here; any dataset that is not a PolygonShapefile gives an empty list.
        /// </summary>
        public List<DBaseField> GetData(IDataSet dataset, List<DBaseProperty> listOfFieldName, bool spaceBetweenFields, DBaseProperty objectIdField)
        {
            List<DBaseField> listOfDBaseField = new List<DBaseField>();
            // _listAttribute is replaced even when the dataset is rejected below, which leaves
            // GetAttributeList empty in that case.
            _listAttribute = new List<DBaseProperty>();
            string[] attributes = new string[listOfFieldName.Count];

            PolygonShapefile dataSetPolygon = dataset as PolygonShapefile;

            if (dataSetPolygon == null)
            {
                return listOfDBaseField;
            }

            // Descriptors come from the shapefile's columns, in column order; FieldDecimal and
            // FieldPosition are left unset.
            foreach (Field field in dataSetPolygon.Attributes.Columns)
            {
                DBaseProperty dBaseProp = new DBaseProperty();
                dBaseProp.FieldName = field.ColumnName;
                dBaseProp.FieldLength = (byte)field.Length;
                dBaseProp.FieldType = field.TypeCharacter;
                dBaseProp.FieldAddress = field.DataAddress;

                _listAttribute.Add(dBaseProp);
            }


            // Unlike the file path, columns of length 0 are not skipped, and every value is
            // fetched from the row by column name; DBNull values become empty strings through
            // ToString.
            foreach (DataRow row in dataSetPolygon.DataTable.Rows)
            {
                DBaseField fieldData = new DBaseField();
                foreach (DBaseProperty property in _listAttribute)
                {
                    string sourceField = property.FieldName;
                    char sourceFieldType = property.FieldType;
                    // Find match between listOfFieldName and sourceField name.
                    // Finding: 1) target field name from listOfFieldName (listOfFieldName:s position)
                    // 	  2) target field name from listOfFieldName (in string type)

                    int indexOfTarget = int.MinValue;
                    // indexFound, not indexOfTarget, decides whether a value is stored.
                    bool indexFound = false;
                    for (int i = 0; i < listOfFieldName.Count; i++)
                    {
                        if (sourceField == listOfFieldName[i].FieldName)
                        {
                            indexOfTarget = i;
                            indexFound = true;
                            break;
                        }
                    }

                    string getValueOfField = row[sourceField].ToString();

                    if (objectIdField != null && sourceField == objectIdField.FieldName)
                    {
                        fieldData.ObjectId = null;

                        try
                        {
                            fieldData.ObjectId = Convert.ToInt32(getValueOfField);
                        }
                        catch (FormatException) { }
                        catch (OverflowException) { }
                    }

                    // If field is exist add field to output data (setAttributeValue[])
                    if (indexFound)
                    {
                        if (sourceFieldType == 'F')
                        {
                            attributes[indexOfTarget] = ConvertFloatToString(getValueOfField);
                        }
                        else
                        {
                            attributes[indexOfTarget] = Convert.ToString(getValueOfField).Trim();
                        }

                    }
                }

                // From here the Description is built exactly as in the file overload.
                validPos(attributes, listOfFieldName);

                string d = string.Empty;
                for (int i = 0; i < listOfFieldName.Count; i++)
                {
                    if (listOfFieldName[i].FieldType == FIELDTYPE_CONSTANT_CHAR)
                    {
                        d = d + listOfFieldName[i].FieldValue;
                    }
                    else
                    {
                        if (listOfFieldName[i].PadWithZero)
                        {
                            d = d + attributes[i].Trim().PadLeft(Convert.ToInt32(listOfFieldName[i].FieldLength), '0');
                        }
                        else
                        {
                            d = d + attributes[i].Trim();
                        }
                    }

                    if (spaceBetweenFields && i < listOfFieldName.Count - 1)
                    {
                        d = d + " ";
                    }
                }

                fieldData.Description = d.Trim();
                
                listOfDBaseField.Add(fieldData);
            }

            return listOfDBaseField;
        }

        /// <summary>
        /// Validates so that textattributes with equal names but different attribute length does
        /// not attribute both of the attribute's names.
        /// 
        /// To get around that the string attribute is being copied to both name attribute indexes.
        /// </summary>
        /// <param name="attributes">Output string array of the attributes found in shape-file.</param>
        /// <param name="listOfFieldName"></param>
        private void validPos(string[] attributes, List<DBaseProperty> listOfFieldName)
        {
            // For each entry, collects every index with the same FieldName and copies that entry's
            // value, if it is not null, into all of them. Take entries A, B, A with A's value
            // stored only at index 0 by the first-match lookup: at i = 0 the value goes to indices
            // 0 and 2, so both A entries print it. An entry whose value is null copies nothing.
            for (int i = 0; i < listOfFieldName.Count; i++)
            {
                // Find all indices equal to the treated attribute name.
                DBaseProperty attributeName = listOfFieldName[i];
                List<int> equals = new List<int>();
                for (int j = 0; j < listOfFieldName.Count; j++)
                {
                    if (listOfFieldName[j].FieldName == attributeName.FieldName)
                    {
                        equals.Add(j);
                    }
                }

                // If there are more than 1 index equal to the attribute.
                if (equals.Count > 1)
                {
                    for (int j = 0; j < equals.Count; j++)
                    {
                        if (attributes[i] != null)
                        {
                            attributes[equals[j]] = attributes[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A comma becomes a dot, and the text is parsed as an invariant decimal that may use
        /// exponent form and printed back invariantly, so " 3,25" gives "3.25" whatever the current
        /// culture.
        /// </summary>
        private string ConvertFloatToString(string value)
        {   decimal output;
            
            if (Decimal.TryParse(value.Replace(",", ".").Trim().ToUpper(), 
                NumberStyles.Float, CultureInfo.InvariantCulture, out output))
            {
                return output.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                    // Any text that does not parse, including an all-blank field, ends the read
                    // with this exception.
                    throw new Exception("Could not convert float to string");
            }
        }


        private string _getFieldName(BinaryReader binReader)
        {
            byte j;
            StringBuilder strBld = new StringBuilder();
            // Always consumes the 11 name bytes of a descriptor and drops every zero byte rather
            // than stopping at the first, so the reader stays on the type byte that follows.
            for (int i = 0; i <= 10; i++)
            {
                j = binReader.ReadByte();
                if (j != 0)
                    strBld.Append((char)j);
                else
                    continue;
            }
            return strBld.ToString();
        }

        private string _getFieldValue(BinaryReader binReader,int fieldLength)
        {
            StringBuilder strBld = new StringBuilder();            
            // Reads exactly fieldLength bytes; each byte becomes the char with the same numeric
            // value, and the text is returned untrimmed.
            for (int i = 0; i < fieldLength; i++)
            {
                strBld.Append((char)binReader.ReadByte());
            }
            return strBld.ToString();
            
        }
    }
}
