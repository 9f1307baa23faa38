/*
 * Builds a tree of report folders from the directories under the service's default path, creating
 * that path when it is missing, and hands definition reads and existence checks to
 * ReportsDirectoryManager. Create recurses depth-first, passing each new folder as the parent of
 * its subdirectories.
 */
using Teldevex.Heureka.BaseLayer.Services;
using System.IO;

namespace Teldevex.Heureka.DomainLayer.ReportHandling
{
    [ServiceAttribute()]
    public class ReportManager : ServiceBase, IReportManager
    {
        public override string Name
        {
            get { return "Reports"; }
        }

        public ReportFolder GetDefaultReportFolder()
        {
            if (Directory.Exists(DefaultPath))
            {
                return Create(DefaultPath, null);
            }
            else
            {
                // A directory created just now has no subdirectories, so no walk is needed and an
                // empty folder is returned.
                Directory.CreateDirectory(DefaultPath);
                return ReportFolder.CreateEmpty(DefaultPath, null);
            }
        }

        public static IReportDefinition ReadReportDefinition(string fileName)
        {
            return ReportsDirectoryManager.ReadReportDefinition(fileName);
        }

        public bool Exists(string name)
        {
            return ReportsDirectoryManager.ReportExists(DefaultPath, name);
        }


        private static ReportFolder Create(string path, ReportFolder parent)
        {
             ReportFolder result = new ReportFolder(new DirectoryInfo(path), new ReportFolder[] { }, parent);
             foreach (var dir in Directory.EnumerateDirectories(path))
             {
                  result.Add(Create(dir, result));
             }
             return result;
        }
    }
}
