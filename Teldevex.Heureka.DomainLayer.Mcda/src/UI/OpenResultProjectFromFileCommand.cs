/*
 * Lets the user pick a project file in a dialog and loads it as the model's ResultProject. If the
 * dialog is cancelled, Do does nothing; the command reports no undo support, and Undo throws if
 * called.
 */
using System;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.UICommands;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	public class OpenResultProjectFromFileCommand : ICommand
	{
		private McdaModel _mcdaModel;

		public OpenResultProjectFromFileCommand(McdaModel mcdaModel)
		{
			if (mcdaModel == null)
			{
				throw new ArgumentNullException("mcdaModel");
			}

			_mcdaModel = mcdaModel;
		}
		#region ICommand Members

		public void Do()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{

			// A single filter entry shows files with either of the two extensions.
			dialog.Filter = "Heureka Projects|*.HeuLtp;*.HeuReg";

			
			if (dialog.ShowDialog() == DialogResult.OK) 
			{
				// The loaded project overwrites any previous ResultProject, and no copy of it is
				// kept to restore.
				_mcdaModel.ResultProject = Service<IProjectService>.Get().LoadProject(dialog.FileName, true, true, (IProgressReporter)null, false);
		
			}
			}

		}

		public void Undo()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string GetDescription()
		{
			return "Open result project from file";
		}

		public bool SupportsUndo()
		{
			return false;
		}
		#endregion
	}
}
