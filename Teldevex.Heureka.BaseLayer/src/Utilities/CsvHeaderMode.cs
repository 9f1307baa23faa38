/*
 * How to treat a CSV file's first line: detect it automatically, read it as a header, or read it
 * as data.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public enum CsvHeaderMode { AutoDetectHeader, FirstLineIsHeader, FirstLineIsData }
}
