using System;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
    /// <summary>
    /// Command that reloads the GC-tree of an already loaded project.
    /// </summary>
    public class ReloadProjectCommand : ICommand
    {
        private McdaModel _mcdaModel;

        /// <summary>
        /// Constructor of this command.
        /// </summary>
        /// <param name="mcdaModel">Current mcdaModel object</param>
        public ReloadProjectCommand(McdaModel mcdaModel)
        {
            if (mcdaModel == null)
                throw new ArgumentNullException("mcdaModel");

            this._mcdaModel = mcdaModel;
        }

        public void Do()
        {
            // Make sure that the project exists
            if (_mcdaModel.ResultProject == null)
            {
                // With no project loaded, the command does nothing and leaves the model unchanged.
                return;
            }

            // The file name is read before the project is replaced, since the assignment below
            // swaps ResultProject for the newly loaded instance.
            string fileName = _mcdaModel.ResultProject.FileName;

            // Reload the project
            _mcdaModel.ResultProject = Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get().LoadProject(fileName, true);
        }

        public void Undo()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public string GetDescription()
        {
            return "Reloads an already loaded project";
        }

        /// <summary>
        /// Returning false here tells callers not to call Undo, which throws for this command.
        /// </summary>
        public bool SupportsUndo()
        {
            return false;
        }
    }
}
