/*
 * Lets the user remove inventory data for chosen stand registers. RemoveSelected builds a
 * RemoveInventoryCommand from the selected stand registers and the part to remove, runs it through
 * the environment's command manager with this control as parent, then rebuilds the tree. The tree
 * is also built when the control loads.
 */
using static Teldevex.Heureka.DomainLayer.Forest.DB.dsForest;

namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval.UI
{
	using System;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using Teldevex.Heureka.BaseLayer.ComponentModel;
	using Teldevex.Heureka.BaseLayer.DbHandling;
	using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
	using Teldevex.Heureka.BaseLayer.HeurekaForms;
	using Teldevex.Heureka.BaseLayer.Services;
	using Teldevex.Heureka.DomainLayer.Forest.DB;
	using Teldevex.Heureka.BaseLayer.CommandHandling;


	public partial class InvDataRemovalControl : UserControl
	{
		private DBInfo _dbInfo;

		public InvDataRemovalControl( DBInfo dbInfo )
		{
			// A null value is not refused here. It only fails later, when RemoveSelected passes it
			// to the command constructor, which throws.
			_dbInfo = dbInfo;
			InitializeComponent();
		}

		/// <summary>
		/// Runs the removal through the environment's command manager with the checked stand
		/// registers and part. The tree is rebuilt afterwards, whatever the user answered in the
		/// prompt.
		/// </summary>
		public void RemoveSelected()
		{
			// The command constructor throws on a null or empty stand register list or an
			// undefined part, before any prompt appears.
			Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(new RemoveInventoryCommand(getSelectedStandRegisters(), _dbInfo, getRemoveParts(), this));
			initTree();
		}

		private RemovePart getRemoveParts()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		private IList<StandRegisterRow> getSelectedStandRegisters()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		private void InvDataRemovalControl_Load(object sender, EventArgs e)
		{
			initTree();
		}

		private void initTree()
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
