/*
 * An empty user control that only creates a component container and uses font-based auto-scaling.
 * It has no child controls and no behaviour beyond disposing that container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
	public class TrickleDownCategoriesControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

		public TrickleDownCategoriesControl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on an explicit Dispose call, not when disposing is
			// false.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
    }
}
