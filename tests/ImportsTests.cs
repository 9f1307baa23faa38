using System;
using System.IO;
using System.Xml;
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
    }
}
