/*
 * Reads delimited text from a file or stream as Latin-1 and yields each row as an array of fields.
 * The constructor reads the first line at once and, unless a delimiter is given, picks one from
 * it. ReadLines then decides whether that line is a header, builds a map from file columns to the
 * caller's column list, and passes every row through it. Without a column list, rows come back as
 * split. Call SetLookupDictionary before the first row is fetched for it to take effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class CsvReader : IDisposable
    {
        /// <summary>
        /// AutoDetectHeader is resolved afresh on each ReadLines call; the stored value stays as
        /// given.
        /// </summary>
        private readonly CsvHeaderMode _headerMode;
        /// <summary>
        /// Either the header row or the first data row, and also the sample for delimiter and
        /// header detection. It is null when the stream is empty.
        /// </summary>
        private readonly string _firstLine;
        /// <summary>
        /// Target column names; mapped rows have one slot per entry, in this order. The caller's
        /// array is used directly, so its entries are trimmed in place.
        /// </summary>
        private readonly string[] _columnHeaders;
        private StreamReader _reader;
        /// <summary>
        /// Keys are upper-cased on storage and on lookup, giving case-insensitive matches. Values
        /// are slot indexes into the column list and must be in range, since parseRow writes to
        /// that slot.
        /// </summary>
        private IDictionary<string, int> _lookupDictionary;

        /// <summary>
        /// Read on every split, so changing it after construction changes how later lines and the
        /// header are split.
        /// </summary>
        public char Delimiter { get; set; }

        /// <summary>
        /// The filename overloads open the file read-only with FileShare.ReadWrite, so other
        /// processes may keep it open for writing. The enum overloads use the enum's value names as
        /// the column list, and a null or non-enum type means no mapping.
        /// </summary>
        public CsvReader(string filename, Type enumType= null, CsvHeaderMode headerMode= CsvHeaderMode.AutoDetectHeader, char? delimiter= null) : this(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), ParseEnumValues(enumType), headerMode, delimiter) { }
        
        public CsvReader(string filename, string[] columnHeaders = null, CsvHeaderMode headerMode= CsvHeaderMode.AutoDetectHeader, char? delimiter= null) : this(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), columnHeaders, headerMode, delimiter) { }

        public CsvReader(Stream stream, Type enumType = null, CsvHeaderMode headerMode = CsvHeaderMode.AutoDetectHeader, char? delimiter = null) : this(stream, ParseEnumValues(enumType), headerMode, delimiter) { }

        /// <summary>
        /// The reader owns the stream: on any failure here the stream is disposed before
        /// rethrowing, and Dispose closes it later through the StreamReader.
        /// </summary>
        public CsvReader(Stream stream, string[] columnHeaders = null, CsvHeaderMode headerMode = CsvHeaderMode.AutoDetectHeader, char? delimiter = null)
        {
            try
            {
                _reader = new StreamReader(stream, Encoding.GetEncoding("iso-8859-1"));
                _firstLine = _reader.ReadLine();
                _columnHeaders = columnHeaders;
                _headerMode = headerMode;
                Delimiter = delimiter ?? autoDetectDelimiter();

                // GetKeyWithHighestValue yields '\0' when the first line holds no candidate
                // character, so ';' is the fallback.
                if(Delimiter == '\0')
                    Delimiter = ';';
            }
            catch
            {
                stream?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Nothing here runs until the first row is requested. All rows share the one underlying
        /// reader, so a second enumeration continues after the rows already read. The first line is
        /// yielded again only in data mode.
        /// </summary>
        public IEnumerable<string[]> ReadLines()
        {
            if(_columnHeaders != null)
                cleanupColumnHeaders();

            CsvHeaderMode headerMode = _headerMode;
            if(headerMode == CsvHeaderMode.AutoDetectHeader)
                headerMode = autoDetectHeaderMode();
            
            // Stays null without a column list, so parseRow returns the raw split fields.
            int[] columnMapping= null;
            if(_columnHeaders != null)
                    columnMapping = getColumnMappings(headerMode);

            // The constructor already consumed the first line, so in data mode it is parsed here
            // ahead of the rest; in header mode it is skipped.
            if(headerMode == CsvHeaderMode.FirstLineIsData) 
                yield return parseRow(_firstLine, columnMapping);

            string l;
            while((l = _reader.ReadLine()) != null)
                yield return parseRow(l, columnMapping);
        }

        /// <summary>
        /// Replaces any earlier dictionary. Its file header names take precedence over name
        /// matching in findColumnHeader.
        /// </summary>
        public void SetLookupDictionary(IDictionary<string, int> dict)
        {
            _lookupDictionary = new Dictionary<string, int>();
            foreach (var pair in dict)
                _lookupDictionary[pair.Key.ToUpper()]= pair.Value;
        }

        /// <summary>
        /// The index is the file column; the value is the slot in the column list, or -1 to drop
        /// the column. The length comes from the first line's field count. Example: with columns
        /// Name and Age, the header 'age;name;x' gives 1, 0, -1.
        /// </summary>
        private int[] getColumnMappings(CsvHeaderMode headerMode)
        {
            string[] headers= getHeaders();
            int[] mapping= new int[headers.Length];

            // Without a header line, file columns map to target slots by position; columns past
            // the known headers are dropped.
            if(headerMode == CsvHeaderMode.FirstLineIsData)
            {
                for(int i= 0; i < mapping.Length; i++)
                    mapping[i]= i < _columnHeaders.Length ? i : -1;
            }
            else
            {
                for (int i = 0; i < headers.Length; i++)
                    mapping[i] = findColumnHeader(headers[i]);
            }
            return mapping;
        }

        /// <summary>
        /// Tries the lookup dictionary, then an exact case-insensitive name, then a prefix in
        /// either direction, so 'Desc' matches 'Description'. The first column-list entry that
        /// matches wins.
        /// </summary>
        private int findColumnHeader(string header)
        {
            int intValue;
            if(_lookupDictionary != null && _lookupDictionary.TryGetValue(header.ToUpper(), out intValue))
                return intValue;

            for(int i= 0; i < _columnHeaders.Length; i++)
            {
                if(header.Equals(_columnHeaders[i], StringComparison.InvariantCultureIgnoreCase))
                    return i;
            }

            for(int i= 0; i < _columnHeaders.Length; i++)
            {
                if(_columnHeaders[i].StartsWith(header, StringComparison.InvariantCultureIgnoreCase) || header.StartsWith(_columnHeaders[i], StringComparison.InvariantCultureIgnoreCase))
                    return i;
            }

            return -1;
        }
        
        /// <summary>
        /// Slots with no matching field stay empty strings, not null. If two file columns map to
        /// one slot, the later one wins.
        /// </summary>
        private string[] parseRow(string line, int[] columnMappings)
        {
            var cols= splitLineOnDelimiter(line);

            if(columnMappings == null)
                return cols;

            var res= new string[_columnHeaders.Length];

            for(int i= 0; i < _columnHeaders.Length; i++)
                res[i]= string.Empty;

            // Fields past the first line's columns have no mapping and are dropped.
            for(int i= 0; i < cols.Length; i++)
            {
                if(i < columnMappings.Length && columnMappings[i] >= 0)
                    res[columnMappings[i]]= cols[i];
            }

            return res;
        }

        private static string[] ParseEnumValues(Type enumType)
        {
            if(enumType== null || !enumType.IsEnum)
                return null;

            return Enum.GetValues(enumType).Cast<object>().Select(o => o.ToString()).ToArray();
        }

        private void cleanupColumnHeaders()
        {
            if(_columnHeaders == null)
                return;

            for(int i= 0; i < _columnHeaders.Length; i++)
                _columnHeaders[i]= _columnHeaders[i].Trim();
        }
        
        private string[] getHeaders()
        {
            return splitLineOnDelimiter(_firstLine);
        }
        
        /// <summary>
        /// Splits on Delimiter outside quotes and trims each field. Quote characters are dropped
        /// and only toggle quoting, so the line a;"b;c" gives a and b;c. A trailing field is kept
        /// only if it is non-empty after trimming: 'a;b;' gives a and b.
        /// </summary>
        private string[] splitLineOnDelimiter(string input )
        {
            bool quote = false;
            var buffer = new StringBuilder();
            var list = new List<string>();
            // Holds 0 at the start of a field and -1 once a character or quote has been taken.
            int fieldIndex = 0;
            
            foreach (char c in input)
            {  
                // A field's leading whitespace is skipped unless it is the delimiter, but a space
                // is always skipped, so with a space delimiter a run of spaces acts as one
                // separator.
                if (fieldIndex == 0 && Char.IsWhiteSpace(c) && (c != Delimiter || c == ' ')) continue;
                
                if (c == '"')
                {
                    quote = !quote;
                    fieldIndex = -1;
                    continue;
                }

                if (c == Delimiter && !quote)
                {
                    list.Add(buffer.ToString().Trim());
                    buffer.Clear();
                    fieldIndex = 0;
                    continue;
                }
                
                fieldIndex = -1;
                buffer.Append(c);
            }

            if(buffer.ToString().Trim().Length > 0)
                list.Add(buffer.ToString().Trim());

            return list.ToArray();
        }

        /// <summary>
        /// Counts ; , tab | and space in the first line. Space is dropped when any other candidate
        /// occurs, and comma whenever semicolon occurs, so 'a;b 1,5,7' yields ';' despite more
        /// commas. Otherwise the highest count wins, with ties decided by dictionary order.
        /// </summary>
        private char autoDetectDelimiter()
        {
            var delimiters = new char[] { ';', ',', '\t', '|', ' ' };
            var dict= new Dictionary<char, int>();

            foreach (char c in _firstLine ?? string.Empty)
            {
                foreach (char s in delimiters)
                {
                    if(c == s)
                    {
                        if(!dict.ContainsKey(s))
                            dict[s]= 0;
                        dict[s]++;
                        break;
                    }
                }
            }

            if(dict.ContainsKey(' ') && dict.Count > 1)
                dict.Remove(' ');

            if(dict.ContainsKey(';') && dict.ContainsKey(','))
                dict.Remove(',');

            return dict.GetKeyWithHighestValue();
        }

        /// <summary>
        /// With a column list, the line is a header if at least half its fields (integer division)
        /// match names, ignoring case, so five fields need two. Otherwise it counts digit
        /// characters over all fields; fewer than half the field count means header.
        /// 'Name;Age;City' gives 0 &lt; 1, a header, while 'Bob;42;Oslo' gives 2 &gt;= 1, data. A
        /// single-field line always counts as data in the digit test.
        /// </summary>
        private CsvHeaderMode autoDetectHeaderMode()
        {
            var headers= getHeaders();

            if(_columnHeaders != null)
            {
                int matches= 0;
                foreach(var val in headers)
                    if(_columnHeaders.Any(c => val.Equals(c, StringComparison.CurrentCultureIgnoreCase)))
                        matches++;

                if(matches > 0 && matches >= headers.Length / 2)
                    return CsvHeaderMode.FirstLineIsHeader;
            }

            int numbers = 0;

            foreach(var val in headers)
            {
                for (int i = 0; i < val.Length; i++)
                {
                    if(Char.IsNumber(val[i]))
                        numbers++;
                }
            }

            if(numbers < headers.Length / 2)
                return CsvHeaderMode.FirstLineIsHeader;

            return CsvHeaderMode.FirstLineIsData;

        }

        /// <summary>
        /// Disposing the StreamReader also closes the stream.
        /// </summary>
        public void Dispose()
        {
            _reader?.Dispose();
        }
    }
}
