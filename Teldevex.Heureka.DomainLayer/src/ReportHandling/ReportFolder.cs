/*
 * Models one directory of saved reports as a tree node that holds its report definitions, its
 * subfolders and a link to its parent. Report file operations go through a ReportsDirectoryManager
 * bound to the directory path when the folder is built. Creating, deleting and moving folders acts
 * on the DirectoryInfo on disk and then updates the in-memory lists. Two folders are equal when
 * their full paths match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Teldevex.Heureka.DomainLayer.ReportHandling
{
    public class ReportFolder : IEquatable<ReportFolder>
    {
        private DirectoryInfo _directory;

        private readonly List<IReportDefinition> _reports;
        private readonly List<ReportFolder> _subFolders;

        private readonly ReportsDirectoryManager _reportManager;

        private ReportFolder _parent;

        #region Constructor

        /// <summary>
        /// Copies the given reports and subfolders into its own lists without reading the disk.
        /// </summary>
        public ReportFolder(DirectoryInfo directoryInfo, IEnumerable<IReportDefinition> reports, IEnumerable<ReportFolder> reportFolders, ReportFolder parent = null)
        {
            this._directory = directoryInfo;
            this._reports = reports.ToList();
            this._subFolders = reportFolders.ToList();

            this._reportManager = new ReportsDirectoryManager(_directory.FullName);
            this._parent = parent;
        }

        /// <summary>
        /// Loads this folder's reports from disk through the directory manager; the subfolders
        /// still come from the caller.
        /// </summary>
        public ReportFolder(DirectoryInfo directoryInfo, IEnumerable<ReportFolder> reportFolders, ReportFolder parent = null)
        {
            this._directory = directoryInfo;
            this._subFolders = reportFolders.ToList();

            this._reportManager = new ReportsDirectoryManager(_directory.FullName);
            this._reports = _reportManager.FindAllReports().ToList();
            this._parent = parent;
        }

        #endregion

        /// <summary>
        /// Builds a folder with no reports or subfolders without reading the disk.
        /// </summary>
        public static ReportFolder CreateEmpty(string fullPath, ReportFolder parent)
        {
            return new ReportFolder(new DirectoryInfo(fullPath), new IReportDefinition[]{}, new ReportFolder[]{}, parent);
        }
        
        public string Name
        {
            get { return _directory.Name; }
        }
        public string Path
        {
            get { return _directory.FullName; }
        }
        public IEnumerable<IReportDefinition> ReportDefinitions
        {
            get { return _reports; }
        }
        public IEnumerable<ReportFolder> SubFolders
        {
            get { return _subFolders; }
        }        

		public bool Exists(string name)
		{
            // Checks report names only, ignoring case; subfolder names are not compared.
            return _reports.Any(r => string.Compare(r.Name, name, true) == 0);  //Case insensitive comparison
		}

        /// <summary>
        /// Creates the directory on disk first, then adds an empty folder whose parent is this one.
        /// </summary>
        public void CreateSubFolder(string folderName)
        {
            var directory = _directory.CreateSubdirectory(folderName);
            this._subFolders.Add(CreateEmpty(directory.FullName, this));
        }

        public void Delete(ReportFolder folder)
        {
            // The folder is removed from the in-memory list first. If deleting from disk throws an
            // IOException, the folder is put back in the list and the exception is passed on.
            if (!_subFolders.Remove(folder))
                throw new ArgumentException(string.Format("Folder does not exist: '{0}'", folder.Name));

            try
            {
                folder._directory.Delete(true);
            }
            catch (IOException)
            {
                _subFolders.Add(folder);
                throw;
            }
        }

		/// <summary>
		/// Only the directory manager is called, and the in-memory report list is left as it is.
		/// </summary>
		public void Rename(IReportDefinition report, string oldName)
		{
			_reportManager.Rename(report, oldName);
		}

        /// <summary>
        /// The copy joins this folder's list only when the manager returns one; a null result adds
        /// nothing.
        /// </summary>
        public void Copy(IReportDefinition report, string newName, string newDescription)
        {
            IReportDefinition copyReport = _reportManager.Copy(report, newName, newDescription);
            if (copyReport != null)
            {
                _reports.Add(copyReport);
            }
        }
        
        public void Save(IReportDefinition report)
        {
            _reportManager.Save(report);
        }        

        /// <summary>
        /// The report is removed from the list before the manager deletes it. If no report in the
        /// list matches, the method throws and the manager is not called.
        /// </summary>
        public void Delete(IReportDefinition report)
        {
            if (!removeReport(report))
                throw new ArgumentException(string.Format("Report could not be deleted: '{0}'", report.Name));
            _reportManager.Delete(report);
        }

		/// <summary>
		/// The order matters: the directory is moved on disk, the folder is detached from its old
		/// parent, then attached to the new one, then its paths are rebuilt. _parent is still null
		/// for a root folder, so calling Move on a root throws. _reportManager keeps the old path.
		/// </summary>
		public void Move(ReportFolder to)
		{
			List<ReportFolder> oldSiblings = _parent._subFolders;
			_directory.MoveTo(System.IO.Path.Combine(to.Path, this.Name));
			oldSiblings.Remove(this);
			to.Add(this);
            //reset path
            this._directory = new DirectoryInfo(System.IO.Path.Combine(to.Path, this.Name));
            //reset path for each report in the folder
            foreach (IReportDefinition rd in _reports)
            {
                // Each report's path becomes the new folder path joined with the report's name.
                rd.Path = System.IO.Path.Combine(this.Path, rd.Name);
            }
            _parent = to;
		}

		public void Add(IReportDefinition report)
		{
			// Adding a report already in the list does nothing.
			if (!this._reports.Contains(report)) 
                this._reports.Add(report);
		}

		public void Add(ReportFolder folder)
		{
			// Contains uses Equals, which compares full paths, so a second folder object for the
			// same directory is not added.
			if (!this._subFolders.Contains(folder)) 
                this._subFolders.Add(folder);
		}

        /// <summary>
        /// Matches on name, description and path rather than by reference. Because the scan starts
        /// from the end, only the last of several matching entries is removed.
        /// </summary>
        private bool removeReport(IReportDefinition report)
        {
            bool removedReport = false;
            for (int i = this._reports.Count - 1; i >= 0; --i)
            {
                IReportDefinition arrayReport = this._reports[i];
                if (report.Name == arrayReport.Name && report.Description == arrayReport.Description &&
                    report.Path == arrayReport.Path)
                {
                    this._reports.RemoveAt(i);
                    removedReport = true;
                    break;
                }
            }
            return removedReport;
        }        
   
        #region IEquatable Members
        public bool Equals(ReportFolder other)
        {
            // Compares full paths as exact strings, so paths differing only in letter case are
            // treated as different folders.
            return other._directory.FullName == this._directory.FullName;
        }
        #endregion
    }
}
