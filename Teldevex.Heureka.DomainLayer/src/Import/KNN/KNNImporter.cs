using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Import.StandRegister;

namespace Teldevex.Heureka.DomainLayer.Import.KNN
{
    /// <summary>
    /// Imports kNN estimates as a stand register (StandRegister and StandObject rows), from which
    /// trees can then be simulated: KNNReader writes the register file, StandRegisterImporter reads
    /// it.
    /// </summary>
    public class KNNImporter
    {
        private readonly DBInfo _dbInfo;
        private readonly KNNReader _reader;

        public KNNImporter(DBInfo dbInfo, KNNReader reader)
        {
            _dbInfo = dbInfo;
            _reader = reader;
        }

        public bool Cancelled { get; private set; }

        public ErrorSummary LastImportErrorSummary { get; private set; }

        /// <summary>
        /// Returns the new StandRegisterId, or -1 when cancelled or nothing was imported.
        /// </summary>
        public int Import(string kNNFile, string description, string note, Func<MessageBoxArgs, DialogResult> displayMessageBox)
        {
            var registerFile = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(kNNFile) + "_" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                File.WriteAllLines(registerFile, _reader.Read(kNNFile, description), Encoding.GetEncoding("iso-8859-1"));

                var importer = new StandRegisterImporter(registerFile, _dbInfo, DateTime.Now, Environment.UserName);
                importer.DisplayMessageBoxDelegate = displayMessageBox;
                int id = importer.Import(description, note, StandRegisterUsage.TreeSimulation);
                Cancelled = importer.Cancelled;
                LastImportErrorSummary = importer.LastImportErrorSummary;
                return id;
            }
            finally
            {
                File.Delete(registerFile);
            }
        }
    }
}
