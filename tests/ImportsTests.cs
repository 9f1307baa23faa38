using System;
using System.IO;
using System.Xml;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Import.KNN;
using Teldevex.Heureka.DomainLayer.Import.StandRegister;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.XML;
using Xunit;

namespace PlanStart.Tests
{
    /// <summary>
    /// The import parts (002, 007, 008, 010, 015, 016, 017), each job through the importer that its
    /// dialog runs. Input files lie in tests/Imports.
    /// </summary>
    public class ImportsTests
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(ImportsTests).Assembly.Location);
        static readonly string Data = Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", "Imports"));

        /// <summary>
        /// XMLValidator finds its schema under the current folder (XML\Schemas, where the build puts it
        /// beside the program); the folder is the program's only while the validator is made.
        /// </summary>
        static XMLValidator Validator()
        {
            var cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = Bin;
                return new XMLValidator();
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void StandRegisterXml_ValidatesAgainstTheShippedSchema_AndAnUnknownCodeFails()
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(Data, "standregister.xml"));
            Validator().Validate(doc);

            var bad = new XmlDocument();
            bad.LoadXml(doc.OuterXml.Replace("<treeLayer>dom</treeLayer>", "<treeLayer>top</treeLayer>"));
            Assert.Throws<ApplicationException>(() => Validator().Validate(bad));
        }

        /// <summary>
        /// kNN estimates become stand register rows whose every column names a register field; a
        /// row without an area is left out.
        /// </summary>
        [Fact]
        public void KNN_StandsBecomeStandRegisterRows_AndAStandWithoutAreaIsRejected()
        {
            var reader = new KNNReader();
            var rows = reader.Read(Path.Combine(Data, "knn.csv"), "kNN 2019");

            Assert.Equal(3, rows.Count);
            Assert.Single(reader.RejectedRows);
            var header = rows[0].Split(';');
            Assert.All(StandRegisterColumnMapper.GetColumnMappings(header).ColumnMappings, m => Assert.True(m.HasValue));

            var stand = rows[1].Split(';');
            Func<StandRegisterImportFileFieldV3, string> cell = f => stand[(int)f];
            Assert.Equal("kNN 2019", cell(StandRegisterImportFileFieldV3.AreaLevel2));
            Assert.Equal("101", cell(StandRegisterImportFileFieldV3.StandId));
            Assert.Equal("3.5", cell(StandRegisterImportFileFieldV3.TotalArea));
            Assert.Equal("16.5", cell(StandRegisterImportFileFieldV3.MeanHeight));
            Assert.Equal("24", cell(StandRegisterImportFileFieldV3.SIS));
            Assert.Equal(120.0 / 180.0, double.Parse(cell(StandRegisterImportFileFieldV3.ProportionPine), System.Globalization.CultureInfo.InvariantCulture), 6);
            Assert.Equal("0", cell(StandRegisterImportFileFieldV3.ProportionContorta));
        }
    }
}
