/*
 * The forest and result databases of the recent projects, for the new project page: each recent
 * project that still exists is read, without taking it, and its databases are listed once each,
 * most recent first. A project that cannot be read is passed over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public static partial class ProjectFileManager
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ProjectFileManager));

        public static DBInfo GetFirstRecentForestDatabase() => GetRecentForestDatabases().FirstOrDefault();

        public static DBInfo GetFirstRecentTargetDatabase() => GetRecentTargetDatabases().FirstOrDefault();

        public static IEnumerable<DBInfo> GetRecentForestDatabases() => recentDatabases(p => p.GetItem<AnalysisArea>()?.ForestDb);

        public static IEnumerable<DBInfo> GetRecentTargetDatabases() => recentDatabases(p => p.GetItem<ResultConfiguration>()?.TargetDb);

        private static List<DBInfo> recentDatabases(Func<Project, DBInfo> database)
        {
            var result = new List<DBInfo>();
            foreach (string file in Service<BaseLayer.Projects.IProjectService>.Get().GetRecentProjects().Where(File.Exists))
            {
                try
                {
                    using (Project project = Project.LoadProject(file, true, true))
                    {
                        DBInfo db = database(project);
                        if (db != null && !string.IsNullOrEmpty(db.ConnectionString) && result.All(r => r.ConnectionString != db.ConnectionString))
                            result.Add(db);
                    }
                }
                catch (Exception e)
                {
                    Log.Warn("Recent project could not be read: " + file, e);
                }
            }
            return result;
        }
    }
}
