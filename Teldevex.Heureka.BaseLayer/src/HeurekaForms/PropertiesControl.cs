/*
 * Shows one or more objects in a property grid for editing, with a drop-down list above it for
 * choosing which object the grid shows. When an environment service is loaded, the constructor
 * shows that service's current selected object and subscribes to its change event, so the panel
 * follows the global selection. LoadObject and LoadObjects refill the shared object list, and
 * initializeObjects rebuilds the drop-down labels from it. Choosing an entry puts the object at
 * that index into the grid and listens for its property-change notifications so the grid can
 * refresh. A context menu offers to reset the selected property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.Services;

using Teldevex.Heureka.BaseLayer.EnvironmentHandling;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	/// <summary>
	/// Control som visar ett valt objekt i en PropertyGrid
	/// </summary>
	public class PropertiesControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Stays null when the service is not loaded; the control then never follows the global
		/// selection and only shows what LoadObject or LoadObjects is given.
		/// </summary>
		private readonly IEnvironmentService _environmentService;

		public PropertiesControl()
		{
			// This call is required by the Windows.Forms Designer.
			this.InitializeComponent();

			// Only a loaded service is asked for its selection and subscribed to.
			if(ServiceLocator.GetServiceManager().IsServiceLoaded<IEnvironmentService>())
			{
				this._environmentService = Service<IEnvironmentService>.Get();

				if(this._environmentService.SelectedObject != null)
				{
					this.LoadObject(this._environmentService.SelectedObject);
				}

				this._environmentService.SelectedObjectChanged += this._environmentService_SelectedObjectChanged;
			}
		}

		/// <summary>
		/// Returnerar toppnoden
		/// </summary>
		public System.Windows.Forms.GridItem GetRootGridItem()
		{
			// Walks up the Parent links from the selected grid item; returns null when nothing in
			// the grid is selected.
			System.Windows.Forms.GridItem currentParent = this.propertyGrid1.SelectedGridItem;

			while (currentParent != null && currentParent.Parent != null)
			{
				currentParent = currentParent.Parent;
			}

			return currentParent;
		}

		/// <summary>
		/// Reloads from the service's current SelectedObject instead of from the event arguments.
		/// </summary>
		private void _environmentService_SelectedObjectChanged(object sender, System.EventArgs e)
		{
			// Om vi anropas i fel tråd
			if(this.InvokeRequired)
			{
				// Invoke blocks until the handler has run again on the UI thread, and the return
				// keeps this call from running it a second time.
				this.Invoke(new System.EventHandler(this._environmentService_SelectedObjectChanged), new object[]{sender, e});
				return;
			}		

			this.LoadObject(this._environmentService.SelectedObject);
		}

		/// <summary>
		/// Objects offered in the drop-down list; LoadObject and LoadObjects clear and refill it,
		/// and the list index selects which object the grid shows.
		/// </summary>
		private readonly System.Collections.Generic.List<object> _objects = new System.Collections.Generic.List<object>();

		/// <summary>
		/// Renderar ett objekt som valt i PropertyGridn
		/// </summary>
		public void LoadObject(object o)
		{
			// A null object leaves the list empty, and initializeObjects then clears the grid.
			this._objects.Clear();
			if(o != null)
			{
				this._objects.Add(o);
			}
			this.initializeObjects();
		}

		/// <summary>
		/// Renderar ett antal objekt som valt i PropertyGridn
		/// </summary>
		public void LoadObjects(IList<object> objects)
		{
			this._objects.Clear();

			if(objects != null)
			{
				this._objects.AddRange(objects);
			}
			this.initializeObjects();
		}

		/// <summary>
		/// Setting SelectedIndex to 0 raises comboBox1_SelectedIndexChanged, which is what actually
		/// puts the first object into the grid.
		/// </summary>
		private void initializeObjects()
		{
			this.comboBox1.Items.Clear();
			this._objects.RemoveAll(delegate(object item) { return item == null; });

			foreach(object _object in this._objects)
			{
				if(_object != null)
				{
					Type objectType = _object.GetType();

					string displayText;

					System.ComponentModel.DescriptionAttribute propertyAttribute = Attribute.GetCustomAttribute(objectType, typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute;

					if(propertyAttribute != null)
					{
						// For example, a type Z in namespace X.Y marked [Description("Stand")] is
						// listed as "Stand (X.Y.Z)"; without the attribute it is listed as "Z
						// (X.Y.Z)".
						displayText = propertyAttribute.Description + " (" + objectType.FullName +")";
					}
					else
					{
						displayText = objectType.Name + " (" + objectType.FullName +")";
					}

					this.comboBox1.Items.Add(displayText);
				}
			}

			if(this.comboBox1.Items.Count > 0)
			{
				this.comboBox1.SelectedIndex = 0;
			}
			else
			{
				// With no entries, no index change is raised, so the grid is cleared here.
				System.ComponentModel.INotifyPropertyChanged shownNotifyPropertyChanged = this.propertyGrid1.SelectedObject as System.ComponentModel.INotifyPropertyChanged;
				if(shownNotifyPropertyChanged != null)
				{
					shownNotifyPropertyChanged.PropertyChanged -= this.propertyChanger_PropertyChanged;
				}
				this.propertyGrid1.SelectedObject = null;
			}
		}

		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Om vi anropas i fel tråd
			if(this.InvokeRequired)
			{
				this.Invoke(new System.EventHandler(this.comboBox1_SelectedIndexChanged), new object[]{sender, e});
				return;
			}

			// Unsubscribes from the previously shown object so that its later changes no longer
			// refresh the grid.
			System.ComponentModel.INotifyPropertyChanged previousNotifyPropertyChanged = this.propertyGrid1.SelectedObject as System.ComponentModel.INotifyPropertyChanged;
			if(previousNotifyPropertyChanged != null)
			{
				previousNotifyPropertyChanged.PropertyChanged -= this.propertyChanger_PropertyChanged;
			}

			// The drop-down index is used directly as an index into _objects.
			this.propertyGrid1.SelectedObject = this._objects[this.comboBox1.SelectedIndex];

			System.ComponentModel.INotifyPropertyChanged propertyChanged = this.propertyGrid1.SelectedObject as System.ComponentModel.INotifyPropertyChanged;
			if(propertyChanged != null)
			{
				propertyChanged.PropertyChanged += this.propertyChanger_PropertyChanged;
			}
		}

		/// <summary>
		/// Refreshes the grid when the shown object reports a change made outside the grid.
		/// </summary>
		private void propertyChanger_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Om vi anropas i fel tråd
			if(this.InvokeRequired)
			{
				this.Invoke(new System.ComponentModel.PropertyChangedEventHandler(this.propertyChanger_PropertyChanged), new object[]{sender, e});
				return;
			}		
		
			if(this.propertyGrid1.SelectedObject != null)
			{
				// Assigning the same object again makes the grid re-read every property value
				// (Mono's grid ignores the same object, so it is refreshed too).
				this.propertyGrid1.SelectedObject = this.propertyGrid1.SelectedObject;
				this.propertyGrid1.Refresh();
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(this._environmentService != null)
				{
					this._environmentService.SelectedObjectChanged -= this._environmentService_SelectedObjectChanged;
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesControl));
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.resetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBox1
			// 
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.ContextMenuStrip = this.contextMenuStrip1;
			resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
			this.propertyGrid1.Name = "propertyGrid1";
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.resetToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// resetToolStripMenuItem
			// 
			this.resetToolStripMenuItem.Name = "resetToolStripMenuItem";
			resources.ApplyResources(this.resetToolStripMenuItem, "resetToolStripMenuItem");
			this.resetToolStripMenuItem.Click += new System.EventHandler(this.resetToolStripMenuItem_Click);
			// 
			// PropertiesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.propertyGrid1);
			this.Controls.Add(this.comboBox1);
			this.Name = "PropertiesControl";
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.PropertyGrid propertyGrid1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem resetToolStripMenuItem;

		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Reset is offered only when an object is shown and the selected grid row is a
			// property rather than a category.
			bool enabled = this.propertyGrid1.SelectedObject != null && 
				this.propertyGrid1.SelectedGridItem.GridItemType == GridItemType.Property;

			this.resetToolStripMenuItem.Visible = enabled;
		}

		private void resetToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The grid restores the property's default as its type description defines it.
			this.propertyGrid1.ResetSelectedProperty();
		}
	}
}
