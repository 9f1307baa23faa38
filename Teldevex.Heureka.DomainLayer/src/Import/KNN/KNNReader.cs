using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer.Import.StandRegister;

namespace Teldevex.Heureka.DomainLayer.Import.KNN
{
    /// <summary>
    /// Reads kNN estimates (satellite-based forest variables) and writes them as a stand register
    /// file, which the stand register import then reads. A file is ';'-separated text with a header
    /// row; the columns are found by name, in any case and order:
    /// <list type="bullet">
    /// <item>Age (years), Volume (m3sk/ha), BasalArea (m2/ha), Height (dm), Diameter (cm, basal area
    /// weighted) and the volumes of the species, VolumePine, VolumeSpruce, VolumeBirch,
    /// VolumeContorta, VolumeBeech, VolumeOak and VolumeOtherBroadleaf (m3sk/ha), whose shares of
    /// their sum give the species proportions;</item>
    /// <item>per stand (first format): StandId and Area (ha);</item>
    /// <item>per raster cell (second format): CoordEast and CoordNorth of the cell; the stand id is
    /// "east_north" and the area that of one cell;</item>
    /// <item>any column that names a field of the stand register (CountyCode, SIS, Altitude ...),
    /// taken as it is.</item>
    /// </list>
    /// Numbers take a point or a comma as decimal mark.
    /// </summary>
    public class KNNReader
    {
        private static readonly string[] Species = { "Pine", "Spruce", "Birch", "Contorta", "Beech", "Oak", "OtherBroadleaf" };
        private static readonly StandRegisterImportFileFieldV3[] SpeciesFields =
        {
            StandRegisterImportFileFieldV3.ProportionPine, StandRegisterImportFileFieldV3.ProportionSpruce,
            StandRegisterImportFileFieldV3.ProportionBirch, StandRegisterImportFileFieldV3.ProportionContorta,
            StandRegisterImportFileFieldV3.ProportionBeech, StandRegisterImportFileFieldV3.ProportionOak,
            StandRegisterImportFileFieldV3.ProportionOtherBroadleaf
        };

        private readonly bool _cells;
        private readonly double _cellSize;

        /// <summary>
        /// The first format: one row a stand.
        /// </summary>
        public KNNReader()
        {
        }

        /// <summary>
        /// The second format: one row a raster cell of cellSize metres.
        /// </summary>
        public KNNReader(double cellSize)
        {
            _cells = true;
            _cellSize = cellSize;
        }

        /// <summary>
        /// Rows that lack a required value are left out and named in RejectedRows.
        /// </summary>
        public IList<string> RejectedRows { get; private set; } = new List<string>();

        /// <summary>
        /// Reads kNNFile and returns the stand register rows, the header first. areaLevel2 names
        /// the stands' top area level.
        /// </summary>
        public List<string> Read(string kNNFile, string areaLevel2)
        {
            RejectedRows = new List<string>();
            var lines = File.ReadAllLines(kNNFile, Encoding.GetEncoding("iso-8859-1")).Where(l => l.Trim().Length > 0).ToList();
            if (lines.Count == 0)
            {
                throw new HeurekaIOErrorException("The kNN file is empty: " + kNNFile);
            }

            var header = lines[0].Split(';').Select(h => h.Trim()).ToArray();
            Func<string, int> column = name => Array.FindIndex(header, h => string.Equals(h, name, StringComparison.OrdinalIgnoreCase));
            var required = _cells ? new[] { "CoordEast", "CoordNorth" } : new[] { "StandId", "Area" };
            var missing = required.Where(r => column(r) < 0).ToList();
            if (missing.Any())
            {
                throw new HeurekaIOErrorException("The kNN file lacks the column(s) " + string.Join(", ", missing));
            }
            var registerColumns = StandRegisterColumnMapper.GetColumnMappings(header).ColumnMappings;

            var result = new List<string> { StandRegisterFileCreator.CreateHeaderRow() };
            for (int lineNo = 1; lineNo < lines.Count; lineNo++)
            {
                var values = lines[lineNo].Split(';');
                Func<string, double?> number = name =>
                {
                    int i = column(name);
                    double d;
                    return i >= 0 && i < values.Length && double.TryParse(values[i].Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                        ? d : (double?)null;
                };

                var row = StandRegisterFileCreator.CreateEmptyRow();
                for (int i = 0; i < values.Length && i < registerColumns.Length; i++)
                {
                    if (registerColumns[i].HasValue && (int)registerColumns[i].Value < row.Length)
                    {
                        row[(int)registerColumns[i].Value] = values[i].Trim();
                    }
                }

                string standId;
                double? area;
                if (_cells)
                {
                    double? east = number("CoordEast"), north = number("CoordNorth");
                    standId = east.HasValue && north.HasValue ? string.Format(CultureInfo.InvariantCulture, "{0}_{1}", east, north) : null;
                    area = _cellSize * _cellSize / 10000.0;
                }
                else
                {
                    int i = column("StandId");
                    standId = i < values.Length && values[i].Trim().Length > 0 ? values[i].Trim() : null;
                    area = number("Area");
                }
                if (standId == null || !area.HasValue || area.Value <= 0.0)
                {
                    RejectedRows.Add(string.Format("Line {0}: stand id or area missing", lineNo + 1));
                    continue;
                }

                Action<StandRegisterImportFileFieldV3, double?> set = (field, value) =>
                {
                    if (value.HasValue) row[(int)field] = value.Value.ToString(CultureInfo.InvariantCulture);
                };
                row[(int)StandRegisterImportFileFieldV3.AreaLevel2] = areaLevel2;
                row[(int)StandRegisterImportFileFieldV3.StandId] = standId;
                set(StandRegisterImportFileFieldV3.TotalArea, area);
                set(StandRegisterImportFileFieldV3.ProductiveArea, area);
                set(StandRegisterImportFileFieldV3.MeanAge, number("Age"));
                set(StandRegisterImportFileFieldV3.Volume, number("Volume"));
                set(StandRegisterImportFileFieldV3.BasalArea, number("BasalArea"));
                set(StandRegisterImportFileFieldV3.MeanHeight, number("Height") / 10.0);
                set(StandRegisterImportFileFieldV3.MeanDiameter, number("Diameter"));

                var volumes = Species.Select(s => number("Volume" + s) ?? 0.0).ToArray();
                double total = volumes.Sum();
                if (total > 0.0)
                {
                    for (int s = 0; s < Species.Length; s++)
                    {
                        set(SpeciesFields[s], volumes[s] / total);
                    }
                }
                if (string.IsNullOrEmpty(row[(int)StandRegisterImportFileFieldV3.InventoryYear]))
                {
                    row[(int)StandRegisterImportFileFieldV3.InventoryYear] = DateTime.Now.Year.ToString();
                }

                result.Add(StandRegisterFileCreator.CreateDataRow(row));
            }
            return result;
        }
    }
}
