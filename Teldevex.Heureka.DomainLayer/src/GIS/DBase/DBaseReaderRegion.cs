using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Globalization;
using System.IO;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.GIS.DBase
{
    public class DBaseReaderRegion
    {
        private string _decimalSeparator;
       
        private List<DBaseProperty> _listAttribute;        
        private const char FIELDTYPE_CONSTANT_CHAR = '_';
        /// <summary>
        /// Keeps the current thread's decimal separator, although GetData does not use it.
        /// </summary>
        public DBaseReaderRegion()
        {            
            CultureInfo objSavedCulture = Thread.CurrentThread.CurrentCulture.Clone()as CultureInfo;
            _decimalSeparator = objSavedCulture.NumberFormat.NumberDecimalSeparator;
        }

        public List<DBaseProperty> GetAttributeList
        {
            get { return _listAttribute; }
        }

        /// <summary>
        /// Each record gives one DBaseFieldRegion whose Region is the number that the requested
        /// fields, joined in order, make up; a record where they make up no number throws.
        /// </summary>
        public List<DBaseFieldRegion> GetData(string dBasePathFileName, List<DBaseProperty> listOfFieldName)
        {
            Stream streamReader = null;
            BinaryReader binReader;
            DBaseInfo DBaseInfo = new DBaseInfo();
            UInt32 numberOfRecords;
            string[] attributes = new string[listOfFieldName.Count];
            _listAttribute = new List<DBaseProperty>();
            DBaseProperty dBaseAttribute;
            List<DBaseFieldRegion> listDBaseFieldRegion = new List<DBaseFieldRegion>();
            try
            {
                // The stream is also closed in the catch block if an exception is thrown before Close.
                streamReader = File.Open(dBasePathFileName, FileMode.Open, FileAccess.Read);
                binReader = new BinaryReader(streamReader, Encoding.GetEncoding(1252));              


                /*
                 *  Header record [Start]
                 *  Offset 00 - Den 4 bytes lång visar timmen och datum när skapanre av filen skapades
                 *  Offset +01  1 byte = YEAR
                 *  Offset +02  1 byte = MONTH
                 *  Offset +03  1 byte = Day
                */

                byte skip;
                skip = binReader.ReadByte(); // Time one hour
                skip = binReader.ReadByte(); // Time two hour
                skip = binReader.ReadByte(); // Time one minute
                skip = binReader.ReadByte(); // Time two minute

                byte[] b;
                //4 byte Number of Records 
                b = binReader.ReadBytes(4);
                numberOfRecords = BitConverter.ToUInt32(b, 0);
                
                //Anger var på stack i bytes ska man starta från för att läsa data 2*16 bit
                b = binReader.ReadBytes(2);
                ushort LengthOfHeaderStructure = System.BitConverter.ToUInt16(b, 0);
                DBaseInfo.LengthOfHeaderStructure = LengthOfHeaderStructure;

                //Ger längden på varje r7ad i DBase filen som medsvarar en AttributeInformation
                b = binReader.ReadBytes(2);
                ushort LengthOfEachRecord = BitConverter.ToUInt16(b, 0);
                DBaseInfo.LengthOfEachRecord = LengthOfEachRecord;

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
                        dBaseAttribute = new DBaseProperty();
                        string fieldName = _getFieldName(binReader);
                        dBaseAttribute.FieldName = fieldName;

                        char fieldType = (char)(binReader.ReadByte());
                        dBaseAttribute.FieldType = fieldType;


                        b = binReader.ReadBytes(4);
                        int FieldAddress = BitConverter.ToInt32(b, 0);
                        dBaseAttribute.FieldAddress = FieldAddress;

                        byte FieldLength = binReader.ReadByte();
                        dBaseAttribute.FieldLength = FieldLength;

                        byte FieldDecimal = binReader.ReadByte();
                        dBaseAttribute.FieldDecimal = FieldDecimal;


                        // Fyll ut med bytes till 32 bytes
                        b = binReader.ReadBytes(14);


                        dBaseAttribute.FieldPosition = i;
                        _listAttribute.Add(dBaseAttribute);
                    }
                    DBaseInfo.AttributeList = _listAttribute;
               
                // FIELDTERM CHARACTER
                skip = binReader.ReadByte(); // 13 bytes

            

                DBaseFieldRegion fieldData;
                
                //Kollar alla records i DBase
                for (int loop = 0; loop < (long)numberOfRecords; loop++)
                {
                    fieldData = new DBaseFieldRegion();
                    // Reads the deletion flag byte. Unlike DBaseReader, zero bytes between records
                    // are not skipped here.
                    skip = binReader.ReadByte();

                    //Kollar alla attribut i records
                    for (int j = 0; j < numberOfColumns; j++)
                    {
                        // Get field properties
                        string sourceField = _listAttribute[j].FieldName;
                        // Zero-length fields are not skipped, and their value is read as 0 bytes.
                        byte getLengthOfField = _listAttribute[j].FieldLength;
                        char sourceFieldType = _listAttribute[j].FieldType;

                        // Find match between listOfFieldName and sourceField name.
                        // Finding: 1) target field name from listOfFieldName (listOfFieldName:s position)
                        // 	  2) target field name from listOfFieldName (in string type)
                        int indexOfTarget = int.MinValue;
                        string newTargetFieldName = string.Empty;

                        for (int k = 0; k < listOfFieldName.Count; k++)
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
                        if (sourceField == newTargetFieldName)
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

                    validPos(attributes, listOfFieldName);

                    string d = string.Empty;
                    for (int j = 0; j < listOfFieldName.Count; j++)
                    {
                        if (listOfFieldName[j].FieldType == FIELDTYPE_CONSTANT_CHAR)
                        {
                            d = d + listOfFieldName[j].FieldValue;
                        }
                        else
                        {
                            if (listOfFieldName[j].PadWithZero)
                            {
                                d = d + (attributes[j] ?? string.Empty).Trim().PadLeft(Convert.ToInt32(listOfFieldName[j].FieldLength), '0');
                            }
                            else
                            {
                                d = d + (attributes[j] ?? string.Empty).Trim();
                            }
                        }
                    }

                    // listDBaseFieldRegion is the return variable. It includes the output data
                    fieldData.Region = Convert.ToInt32(d);
                    listDBaseFieldRegion.Add(fieldData);

                }

                streamReader.Close();
            }

            catch (Exception exc)
            { if (streamReader != null) streamReader.Close(); throw exc; }
            return listDBaseFieldRegion;
        }

        /// <summary>
        /// Validar så att textattribut med samma namn men olika längd inte hamnar i olika index.
        /// 
        /// Om två index i listOfFieldName innehåller samma namn kopieras de inlästa attributen till båda index.
        /// </summary>
        /// <param name="attributes">Utsträng av attribut inlästa från shape-filen.</param>
        /// <param name="listOfFieldName"></param>
        private void validPos(string[] attributes, List<DBaseProperty> listOfFieldName)
        {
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
        /// Accepts a plain decimal or a form like "1.5E+03" after the separator is replaced, taking the exponent after
        /// 'e' and its sign, then the mantissa before that. It looks for 'e' in either case, and
        /// the result is formatted in the current culture.
        /// </summary>
        private string ConvertFloatToString(string value)
        {
            value = Teldevex.Heureka.BaseLayer.Utilities.InputHelper.ReplaceDecimalSeparator(value.Trim()).ToLowerInvariant();
            if (value.LastIndexOf('e') < 0)
                return Convert.ToDouble(value).ToString();
            int pos = Convert.ToInt32(value.Substring(value.LastIndexOf('e') + 1));
            return ((Convert.ToDouble(value.Substring(0, value.LastIndexOf('e'))) * Math.Pow(10, pos))).ToString();
        }


        
        private string _getFieldName(BinaryReader binReader)
        {
            byte j;
            StringBuilder strBld = new StringBuilder();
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

        private string _getFieldValue(BinaryReader binReader, int fieldLength)
        {
            StringBuilder strBld = new StringBuilder();
            for (int i = 0; i < fieldLength; i++)
            {
                strBld.Append((char)binReader.ReadByte());
            }
            return strBld.ToString();

        }
    }
}
