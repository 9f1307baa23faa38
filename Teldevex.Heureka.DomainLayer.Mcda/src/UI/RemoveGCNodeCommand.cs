/*
 * Wraps removing a GC-tree node in an undoable command: the constructor checks the node and its
 * parent, Do removes the node through its Parent, and Undo calls AddGCNode on the node's Parent as
 * read at that moment.
 */
using System;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
    /// <summary>
    /// Command that removes a node from the GC-tree.
    /// </summary>
    internal class RemoveGCNodeCommand : ICommand
    {
        private readonly GCNode _nodeToRemove;

        /// <summary>
        /// Constructor of this command.
        /// </summary>
        /// <param name="node">Node to remove from the tree.</param>
        public RemoveGCNodeCommand(GCNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            // Do and Undo both go through Parent, so a node without one is rejected up front.
            if (node.Parent == null)
                throw new ArgumentException("Cannot remove a node without a parent");

            _nodeToRemove = node;
        }

        public void Do()
        {
            _nodeToRemove.Parent.RemoveGCNode(_nodeToRemove);
        }

        public void Undo()
        {
            _nodeToRemove.Parent.AddGCNode(_nodeToRemove);
        }

        public string GetDescription()
        {
            // The node name is appended directly after the resource text, with no separator added
            // here.
            return Resources.RemoveCriterionCommandDescription + _nodeToRemove.Name;
        }

        public bool SupportsUndo()
        {
            return true;
        }
    }
}
