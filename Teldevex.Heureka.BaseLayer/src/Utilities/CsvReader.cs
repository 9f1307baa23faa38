/*
 * Reads delimited text from a file or stream and returns each line as an array of fields,
 * optionally reordered into a caller-given column layout. The constructor reads the first line at
 * once and uses it to pick the delimiter. ReadLines then uses the same line to decide whether it
 * is a header or data, builds a map from file column to target column, and parses the remaining
 * lines lazily from the shared reader. Expected column names come either as a string array or as
 * the value names of an enum type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.BaseLayer.Utilities;

/// <summary>
/// Csv file parser.
/// </summary>
public class CsvReader : IDisposable
{
    /// <summary>
    /// The mode asked for at construction; AutoDetectHeader is resolved anew each time enumeration
    /// of ReadLines starts.
    /// </summary>
    private readonly CsvHeaderMode _headerMode;
    /// <summary>
    /// Read once in the constructor and reused for delimiter detection, for header detection and,
    /// in FirstLineIsData mode, as the first row. Null when the stream is empty.
    /// </summary>
    private readonly string _firstLine;
    /// <summary>
    /// Target column order of every mapped row; null means rows are returned as split, without
    /// reordering.
    /// </summary>
    private readonly string[] _columnHeaders;
    private StreamReader _reader;
    /// <summary>
    /// Optional upper-cased name-to-index map consulted before any name matching; null until
    /// SetLookupDictionary is called.
    /// </summary>
    private IDictionary<string, int> _lookupDictionary;

    /// <summary>
    /// Override the delimiter string.
    /// </summary>
    public char Delimiter { get; set; }

    /// <summary>
    /// Initializes an instance of reader
    /// </summary>
    public CsvReader(string filename, Type enumType = null, CsvHeaderMode headerMode = CsvHeaderMode.AutoDetectHeader, char? delimiter = null) : this(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), ParseEnumValues(enumType), headerMode, delimiter)
    {
    }

    /// <summary>
    /// Initializes an instance of reader
    /// </summary>
    public CsvReader(string filename, string[] columnHeaders = null, CsvHeaderMode headerMode = CsvHeaderMode.AutoDetectHeader, char? delimiter = null) : this(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), columnHeaders, headerMode, delimiter)
    {
    }

    /// <summary>
    /// Initializes an instance of reader
    /// </summary>
    public CsvReader(Stream stream, Type enumType = null, CsvHeaderMode headerMode = CsvHeaderMode.AutoDetectHeader, char? delimiter = null) : this(stream, ParseEnumValues(enumType), headerMode, delimiter)
    {
    }

    /// <summary>
    /// Initializes an instance of reader
    /// </summary>
    public CsvReader(Stream stream, string[] columnHeaders = null, CsvHeaderMode headerMode = CsvHeaderMode.AutoDetectHeader, char? delimiter = null)
    {
        // Bytes are decoded as ISO-8859-1, one byte per character, unless a byte order mark makes
        // StreamReader choose another encoding.
        _reader = new StreamReader(stream, System.Text.Encoding.GetEncoding("iso-8859-1"));
        // Reading here advances the stream, so ReadLines continues from the second line.
        _firstLine = _reader.ReadLine();
        _columnHeaders = columnHeaders;
        _headerMode = headerMode;

        // An explicit delimiter always wins; otherwise it is guessed from the first line. An empty
        // stream gives '\0', which the next check turns into ';'.
        Delimiter = delimiter ?? (_firstLine == null ? '\0' : autoDetectDelimiter());
        if (Delimiter == '\0')
            Delimiter = ';';
    }

    /// <summary>
    /// Parse a Csv file
    /// </summary>
    /// <returns>Parsed lines</returns>
    public IEnumerable<string[]> ReadLines()
    {
        // Trims the given header array in place, so an array passed by the caller changes too;
        // trimming first keeps stray spaces from blocking exact matches.
        if (_columnHeaders != null)
            cleanupColumnHeaders();

        var headerMode = _headerMode;

        if (headerMode == CsvHeaderMode.AutoDetectHeader)
            headerMode = autoDetectHeaderMode();

        // Because this is an iterator, the mapping is built when enumeration starts, not when
        // ReadLines is called, so SetLookupDictionary must run before the first element is
        // requested.
        int[] columnMapping = null;
        if (_columnHeaders != null)
            columnMapping = getColumnMappings(headerMode);

        // In header mode the first line is never yielded; in data mode it is parsed like every
        // other line.
        if (headerMode == CsvHeaderMode.FirstLineIsData)
            yield return parseRow(_firstLine, columnMapping);

        string line;
        // Lines after the first come from the shared reader, so a second enumeration gets none of
        // the lines an earlier one already read.
        while ((line = _reader.ReadLine()) != null)
            yield return parseRow(line, columnMapping);
    }

    /// <summary>
    /// Set lookup dictionary to speed up column lookup.
    /// </summary>
    public void SetLookupDictionary(IDictionary<string, int> dict)
    {
        // Keys are upper-cased to match the lookup in findColumnHeader; keys differing only in
        // case collapse and the last one enumerated wins. Values must be valid indices into the
        // expected headers, since parseRow uses them directly as positions.
        _lookupDictionary = new Dictionary<string, int>();
        foreach (var kvp in dict)
            _lookupDictionary[kvp.Key.ToUpper()] = kvp.Value;
    }

    /// <summary>
    /// Returns one entry per field of the first line: the target column index, or -1 to drop the
    /// field. Example: first line name;id;x with headers Id and Name gives [1, 0, -1]. If two
    /// fields map to the same target, parseRow keeps the later one.
    /// </summary>
    private int[] getColumnMappings(CsvHeaderMode headerMode)
    {
        var headers = getHeaders();
        var columnMappings = new int[headers.Length];
        if (headerMode == CsvHeaderMode.FirstLineIsData)
        {
            // In data mode there are no names to match, so fields keep their position: 4 fields
            // against 3 headers give [0, 1, 2, -1].
            for (int i = 0; i < columnMappings.Length; i++)
                columnMappings[i] = i < _columnHeaders.Length ? i : -1;
            return columnMappings;
        }
           
        for (int i = 0; i < headers.Length; i++)
            columnMappings[i] = findColumnHeader(headers[i]);

        return columnMappings;
    }

    /// <summary>
    /// Tries the lookup dictionary, then an exact case-insensitive match, then a prefix match in
    /// either direction, so Nam and NameFull both match Name. The first candidate in header order
    /// wins, so the order of expected names matters when several share a prefix.
    /// </summary>
    private int findColumnHeader(string header)
    {
        // Use lookup dictionary if exists
        if (_lookupDictionary != null && _lookupDictionary.TryGetValue(header.ToUpper(), out int index))
            return index;

        // Exact case insensitive match first
        for (int i = 0; i < _columnHeaders.Length; i++)
        {
            if (header.Equals(_columnHeaders[i], StringComparison.InvariantCultureIgnoreCase))
                return i;
        }

        // Partial matches
        if (header.Length == 0)
            return -1;
        // An empty header was rejected above because it is a prefix of every name.
        for (int i = 0; i < _columnHeaders.Length; i++)
        {
            if (_columnHeaders[i].StartsWith(header, StringComparison.InvariantCultureIgnoreCase) ||
                header.StartsWith(_columnHeaders[i], StringComparison.InvariantCultureIgnoreCase))
                return i;
        }

        return -1;
    }

    private string[] parseRow(string line, int[] columnMappings)
    {
        var dataArr = splitLineOnDelimiter(line);
        if (columnMappings == null)
            return dataArr;

        // Create a data set in the order of the selected columns
        var orderedRow = new string[_columnHeaders.Length];

        // Clear all columns
        for (int i = 0; i < _columnHeaders.Length; i++)
            orderedRow[i] = string.Empty;

        // Fields past the mapping or mapped to -1 are dropped and unfilled targets stay empty
        // strings, so every mapped row has exactly as many entries as the expected headers.
        for (int i = 0; i < dataArr.Length; i++)
        {
            if (i < columnMappings.Length && columnMappings[i] >= 0)
                orderedRow[columnMappings[i]] = dataArr[i];
        }
        return orderedRow;
    }

    /// <summary>
    /// Returns the names of the enum's values in the order Enum.GetValues gives them; a null or
    /// non-enum type yields null, meaning no expected headers.
    /// </summary>
    private static string[] ParseEnumValues(Type enumType)
    {
        if (enumType == null || !enumType.IsEnum)
            return null;

        var valArr = Enum.GetValues(enumType);
        return valArr.Cast<object>().Select(o => o.ToString()).ToArray();
    }

    private void cleanupColumnHeaders()
    {
        if (_columnHeaders == null)
            return;

        for (int i = 0; i < _columnHeaders.Length; i++)
            _columnHeaders[i] = _columnHeaders[i].Trim();
    }

    private string[] getHeaders()
    {
        return splitLineOnDelimiter(_firstLine);
    }

    /// <summary>
    /// Whitespace at a field's start is skipped unless it is a non-space delimiter, so with a tab
    /// delimiter a leading tab ends an empty field, while with a space delimiter runs of spaces act
    /// as one separator. Each quote toggles quoting and is dropped, so "x;y";z gives x;y and z.
    /// Fields are trimmed and a trailing empty field is not added: a;b; gives two fields, an empty
    /// line none.
    /// </summary>
    private string[] splitLineOnDelimiter(string input)
    {
        bool insideQuote = false;
        var str = new System.Text.StringBuilder();
        var list = new List<string>();
        bool leadingWhiteSpace = true;
        foreach (char c in input)
        {
            if (leadingWhiteSpace && char.IsWhiteSpace(c) && (c != Delimiter || c == ' '))
                continue;

            if (c == '\"')
            {
                insideQuote = !insideQuote;
                leadingWhiteSpace = false;
                continue;
            }
            
            if (c == Delimiter && !insideQuote)
            {
                list.Add(str.ToString().Trim());
                str.Clear();
                leadingWhiteSpace = true;
            }
            else
            {
                leadingWhiteSpace = false;
                str.Append(c);
            }
        }
        if (str.ToString().Trim().Length > 0)
        {
            list.Add(str.ToString().Trim());
        }
        return list.ToArray();
    }

    /// <summary>
    /// Counts each candidate in the raw first line, quoted text included. Space is dropped when
    /// another candidate appears, comma when semicolon appears; the highest count wins. Example:
    /// Id;Price,Eur;Name counts ';' twice and ',' once, drops ',' and picks ';'.
    /// </summary>
    private char autoDetectDelimiter()
    {
        var delims = new[] { ';', ',', '\t', '|', ' ' };
        var possibleDelims = new Dictionary<char, int>();
        foreach (var c in _firstLine)
        {
            foreach (var d in delims)
            {
                if (c != d)
                    continue;

                if (!possibleDelims.ContainsKey(d))
                    possibleDelims[d] = 0;
                possibleDelims[d]++;
                break;
            }
        }

        if (possibleDelims.ContainsKey(' ') && possibleDelims.Count > 1)
            possibleDelims.Remove(' ');

        if (possibleDelims.ContainsKey(';') && possibleDelims.ContainsKey(','))
            possibleDelims.Remove(',');

        return possibleDelims.GetKeyWithHighestValue();
    }

    /// <summary>
    /// With expected headers, the line is a header when at least one field, and at least half the
    /// fields rounded down, equal an expected name ignoring case: 5 fields need 2 matches.
    /// Otherwise fewer digits than half the field count means header, so Id;Name;Year is a header
    /// and 12;Oslo;2020 is data. Without a name match, a one-field or empty line counts as data,
    /// since half rounds to 0.
    /// </summary>
    private CsvHeaderMode autoDetectHeaderMode()
    {
        var headerMatch = 0;
        var headerArr = getHeaders();
        if (_columnHeaders != null)
        {
            foreach (var header in headerArr)
            {
                if (_columnHeaders.Any(c => header.Equals(c, StringComparison.CurrentCultureIgnoreCase)))
                {
                    headerMatch++;
                }
            }
            if (headerMatch > 0 && headerMatch >= headerArr.Length/2)
                return CsvHeaderMode.FirstLineIsHeader;
        }

        var numbers = 0;
        foreach(var header in headerArr)
        {
            for (int i = 0; i < header.Length; i++)
            {
                if (char.IsNumber(header[i]))
                    numbers++;
            }
        }

        if (numbers < headerArr.Length / 2)
            return CsvHeaderMode.FirstLineIsHeader;

        return CsvHeaderMode.FirstLineIsData;
    }

    /// <summary>
    /// Dispose the reader
    /// </summary>
    public void Dispose()
    {
        // Disposing the StreamReader also closes the stream it wraps, including one the caller
        // passed in.
        _reader?.Dispose();
    }
}
