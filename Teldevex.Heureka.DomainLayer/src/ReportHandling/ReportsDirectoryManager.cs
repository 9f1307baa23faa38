/*
 * The report files of one report folder on disk: each report definition is stored SOAP-serialized
 * as its name plus FileExtension, the way DiagramManager stores diagrams. A definition's Path is
 * its folder joined with its name (ReportFolder.Move sets it the same way), without the extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace Teldevex.Heureka.DomainLayer.ReportHandling
{
    public class ReportsDirectoryManager
    {
        private const string FileExtension = ".HeuRep";

        private readonly string _directory;

        public ReportsDirectoryManager(string directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// The reports of this folder only; a file that does not deserialize is skipped.
        /// </summary>
        public IEnumerable<IReportDefinition> FindAllReports()
        {
            var reports = new List<IReportDefinition>();
            if (!Directory.Exists(_directory))
            {
                return reports;
            }
            foreach (string file in Directory.GetFiles(_directory, "*" + FileExtension, SearchOption.TopDirectoryOnly))
            {
                try
                {
                    reports.Add(ReadReportDefinition(file));
                }
                catch (SerializationException)
                {
                }
            }
            return reports;
        }

        public static IReportDefinition ReadReportDefinition(string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var report = (IReportDefinition)new SoapFormatter().Deserialize(stream);
                report.Path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), report.Name);
                return report;
            }
        }

        public static bool ReportExists(string directory, string name)
        {
            return File.Exists(System.IO.Path.Combine(directory, name + FileExtension));
        }

        public void Save(IReportDefinition report)
        {
            Directory.CreateDirectory(_directory);
            report.Path = System.IO.Path.Combine(_directory, report.Name);
            using (var stream = new FileStream(report.Path + FileExtension, FileMode.Create))
            {
                new SoapFormatter().Serialize(stream, report);
            }
        }

        /// <summary>
        /// The report already carries its new name: the file of the old name goes and the report is
        /// saved under the new one.
        /// </summary>
        public void Rename(IReportDefinition report, string oldName)
        {
            File.Delete(System.IO.Path.Combine(_directory, oldName + FileExtension));
            Save(report);
        }

        /// <summary>
        /// Saves a copy of the report under the new name; null when the name is taken.
        /// </summary>
        public IReportDefinition Copy(IReportDefinition report, string newName, string newDescription)
        {
            if (ReportExists(_directory, newName))
            {
                return null;
            }
            var copy = (IReportDefinition)((ICloneable)report).Clone();
            copy.Name = newName;
            copy.Description = newDescription;
            Save(copy);
            return copy;
        }

        public void Delete(IReportDefinition report)
        {
            File.Delete(System.IO.Path.Combine(_directory, report.Name + FileExtension));
        }
    }
}
