/*
 * Adds a child criterion node under a fixed parent as an undoable command. Do shows a dialog and,
 * only on OK, creates the node from the entered name and registers its Guid with each stakeholder
 * the user selected. Undo removes the node that Do stored, and the description appends that node's
 * name once one exists.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using PlanEvalWeb.Models;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	internal class AddGCNodeCommand: ICommand
	{
		private readonly GCNode _parentNode;
		private readonly McdaModel _model;
		/// <summary>
		/// Set only by Do when the dialog returns OK; Undo and GetDescription both read it.
		/// </summary>
		private GCNode _addedNode;

		public AddGCNodeCommand(GCNode parentNode, McdaModel model)
		{
			if (parentNode == null)
				throw new ArgumentNullException("parentNode");
			if (model == null)
				throw new ArgumentNullException("model");
			_parentNode = parentNode;
			_model = model;
		}

		#region ICommand Members

		public void Do()
		{
			using (CreateCriteriaDialog dlg = new CreateCriteriaDialog(_model))
			{
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				_addedNode = _parentNode.AddGCNode(dlg.CriteriaName);
				foreach (IStakeholder stakeholder in dlg.SelectedStakeholders)
				{
					stakeholder.AddIncludedNode(_addedNode.Guid);
				}
			}
			}
		}

		public void Undo()
		{
			_parentNode.RemoveGCNode(_addedNode);
		}

		public string GetDescription()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(Resources.AddCriterionCommand);
			if (_addedNode != null)
			{
				sb.Append(_addedNode.Name);
			}

			return sb.ToString();
		}

		public bool SupportsUndo()
		{
			return true;
		}
		#endregion
	}
}
