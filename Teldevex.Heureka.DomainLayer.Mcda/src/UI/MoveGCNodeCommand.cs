/*
 * Moves a GCNode under a different parent as an undoable command. The old parent is recorded when
 * the command is built, so Do and Undo move the node back and forth between two fixed parents, and
 * Undo assumes Do has already run.
 */
using System;
using System.Text;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	class MoveGCNodeCommand : ICommand
	{
		private readonly GCNode _newParent;
		private readonly GCNode _oldParent;
		private readonly GCNode _nodeToMove;

		public MoveGCNodeCommand(GCNode newParent, GCNode nodeToMove)
		{
			if(newParent == null){
				throw new ArgumentNullException("newParent");
			}
			if(nodeToMove == null){
				throw new ArgumentNullException("nodeToMove");
			}
			// A node without a parent is the root goal, which has no old parent to detach it from,
			// so it is rejected.
			if(nodeToMove.Parent == null){
				throw new InvalidOperationException(Resources.MoveGCNodeCommand_MoveGCNodeCommand_Cannot_move_the_root_goal);
			}
			_newParent = newParent;
			_oldParent = nodeToMove.Parent;
			_nodeToMove = nodeToMove;
		}

		#region ICommand Members

		public void Do()
		{
			_oldParent.RemoveGCNode(_nodeToMove);
			_newParent.AddGCNode(_nodeToMove);
		}

		public void Undo()
		{
			_newParent.RemoveGCNode(_nodeToMove);
			_oldParent.AddGCNode(_nodeToMove);
		}

		public string GetDescription()
		{
			var description = new StringBuilder();
			description.Append(Resources.MoveCriterionCommand);
			description.Append(_nodeToMove.Name);
			return description.ToString();
		}

		public bool SupportsUndo()
		{
			return true;
		}

		#endregion
	}
}
