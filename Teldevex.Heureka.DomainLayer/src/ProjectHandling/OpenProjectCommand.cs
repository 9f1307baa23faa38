/*
 * Opens a project file and makes it the active project, after the unsaved-changes question on
 * the project open now. Without a file name the user picks one, starting in the most recent
 * project folder. The progress reporter, when given, hears of the load; a project that cannot be
 * read is shown in an ErrorDialog and the open one stays.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    public class OpenProjectCommand : CommandBase
    {
        private readonly IWin32Window _owner;
        private string _fileName;
        private readonly IProgressReporter _progressReporter;
        private readonly bool _initialize;

        public OpenProjectCommand(IWin32Window owner)
            : this(owner, null, null, true)
        {
        }

        public OpenProjectCommand(IWin32Window owner, IProgressReporter progressReporter, bool initialize)
            : this(owner, null, progressReporter, initialize)
        {
        }

        /// <param name="initialize">Whether the loaded project's items are initialized.</param>
        public OpenProjectCommand(IWin32Window owner, string fileName, IProgressReporter progressReporter, bool initialize)
        {
            _owner = owner;
            _fileName = fileName;
            _progressReporter = progressReporter;
            _initialize = initialize;
        }

        public override void Do()
        {
            if (!ProjectChecker.CheckForUnsavedChanges())
                return;
            if (_fileName == null)
            {
                using (var dialog = new OpenFileDialog())
                {
                    dialog.Filter = ProjectFileManager.ProjectFileFilter;
                    dialog.InitialDirectory = ProjectFileManager.GetRecentDirectories()[0];
                    if (dialog.ShowDialog(_owner) != DialogResult.OK)
                        return;
                    _fileName = dialog.FileName;
                }
            }
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                Service<IProjectService>.Get().LoadProject(_fileName, false, false, _progressReporter, _initialize);
            }
            catch (Exception e)
            {
                new ErrorDialog(e, true).ShowDialog(_owner);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public override string GetDescription() => "Open project";
    }
}
