/*
 * A dialog that lists values as check-box nodes in a flat tree view. One constructor lists an
 * enum's values, either all of them or a given subset, and takes display text from
 * ResourceEnumConverter, then from an optional resource manager, and otherwise from the value's
 * name. The other constructor lists arbitrary objects by a named string property or by their
 * ToString text. Each node keeps its value in Tag, so SelectedValues reads and sets the selection
 * by value rather than by text, while SelectedText joins the texts of the checked nodes. The OK
 * and Cancel buttons set DialogResult, and select all and select none tick or untick every node.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	/// <summary>
	/// Dialog för att låta enduschern välja betsående av flera värden i en TreeView, alla värden har kryssrutor
	/// </summary>
	public class SelectMultiDialog : System.Windows.Forms.Form
	{	
		/// <summary>
		/// Konstruerar en dialog med en förvald lista med kryssrutor med textelement
		/// </summary>
		/// <param name="enumType">Listan över Enum-element</param>
		/// <param name="resourceManager">Språkhantering för eoternt textformat</param>
		/// <param name="subset">Del av Enum listan som skall visas i kryssrutelistan</param>
		public SelectMultiDialog(Type enumType, ResourceManager resourceManager, IList<object> subset)
		{
			if(enumType == null)
			{
				throw new ArgumentNullException("enumType");
			}
			if(!enumType.IsEnum)
			{
				throw new ArgumentException("Given type is not an enum");
			}

			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			// Lägg till alla element i Enum om inget subset == null
			if(subset == null || subset.Count == 0)
			{
				// A null or empty subset means every value of the enum, listed in the order
				// Enum.GetValues returns them.
				Array enumValues = Enum.GetValues(enumType);
				object[] objects = new object[enumValues.Length ];
				
				// An object[] is needed to serve as IList<object>; subset already refers to the
				// array that is filled on the next line.
				subset = objects;

				enumValues.CopyTo(objects, 0);
			}

			// Initiera elementet med alla given undedelar av Enum
			foreach(var _object in subset)
			{
				// The runtime type must equal the enum exactly; a value of another enum or an
				// integer throws, and nodes already added remain.
				if(!_object.GetType().Equals(enumType))
				{
					throw new System.ArgumentException("subset contains value(s) of wrong type");
				}

				// Enumets namn
				string name = Enum.GetName(enumType, _object);

				// Konvertera enum till text med hjälp av ResourceEnumTypeConverter
				string resourceApplied = ResourceEnumConverter.ConvertToString(_object as System.Enum);

				// The resource manager is consulted only when the converter returns null or empty
				// text.
				if(resourceApplied == null || resourceApplied == "")
				{
					// The lookup key is the enum type name, an underscore and the value name; for
					// example, the value Pine of an enum TreeSpecies is looked up as
					// "TreeSpecies_Pine".
					if(resourceManager != null)
					{
						// Namn på Enumet i typsnittsfilen
						string resourceEnumName = enumType.Name.ToString() + "_" + name;

						// Försök att applicera ett externt namn
						string checkForExternal = resourceManager.GetString(resourceEnumName);

						if(checkForExternal != null && checkForExternal.Length > 0)
						{
							resourceApplied = checkForExternal;
						}
					}
				}

				// Default visningsnamn är Enumets namn
				if(resourceApplied != null && resourceApplied != "")
				{
					// If neither source gives text, the node shows the enum value's name.
					name = resourceApplied;
				}
				
				System.Windows.Forms.TreeNode tn = new System.Windows.Forms.TreeNode(name);

				// Tag holds the enum value itself, so SelectedValues returns enum values and not
				// display text.
				tn.Tag = _object;

				this.treeView1.Nodes.Add(tn);
			}
		}
		
		/// <summary>
		/// Konstruerar en kryssrutedialog med givet visningsnamn i kryssrutelistan
		/// </summary>
		/// <param name="list">Lista med alla element</param>
		/// <param name="displayMember">Visningselement i kryssrutan</param>
		public SelectMultiDialog(IList<object> list, string displayMember)
		{
			// A null displayMember makes GetProperty throw for the first element.
			if(list == null)
			{
				throw new System.ArgumentNullException("list");
			}

			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			// Initiera listan med alla element
			foreach(var _object in list)
			{
				// The property is looked up on each element's own runtime type, so a list of mixed
				// types resolves the property separately for each element.
				var propInfo = _object.GetType().GetProperty(displayMember);
				string name;

				// A missing property or one that is not of type string falls back to ToString; for
				// example, an int-typed Name property is ignored.
				if(propInfo == null)
				{
					name = _object.ToString();
				}
				else if(propInfo.PropertyType != typeof(System.String))
				{
					name = _object.ToString(); // Måste vara string, om inte så strunta du
				}
				else
				{
					name = (string)propInfo.GetValue(_object, null);
				}

				System.Windows.Forms.TreeNode tn = new System.Windows.Forms.TreeNode(name);

				tn.Tag = _object;

				this.treeView1.Nodes.Add(tn);
			}
		}


		/// <summary>
		/// Returnerar eller sätter markerade element i kryssrutan
		/// </summary>
		public IList<object> SelectedValues
		{
			set
			{
				// Ersätt rutan med markerad / inte markerad
				foreach(var _object in this.treeView1.Nodes)
				{
					var node = _object as TreeNode;

					// Every node is set, so nodes whose Tag is not in value are unticked; matching
					// uses Contains, so boxed enum values match by value. The value must not be
					// null.
					node.Checked = value.Contains(node.Tag);
				}
			}
			get
			{
				// Returned in tree order, whatever order the boxes were ticked in; an empty list
				// means nothing is ticked.
				var list = new System.Collections.Generic.List<object>();
				// Lägg till markerade element till listan
				foreach(var _object in this.treeView1.Nodes)
				{
					var node = _object as TreeNode;

					// Använd inte node.Text utan extrahera från Tag
					if(node.Checked)
					{
						list.Add(node.Tag);
					}
				}
				
				return list;
			}
		}

		/// <summary>
		/// Returnerar en lista med texten i kryssrutan, t.ex. [element1], ..., [elementN]
		/// </summary>
		public string SelectedText
		{
			get
			{
				// For example, checked nodes "Pine" and "Spruce" give "Pine, Spruce", and no
				// checked nodes give an empty string.
				var ret = new System.Text.StringBuilder();

				bool first = true;
				// Lägg till markerade element till listan
				foreach(var _object in this.treeView1.Nodes)
				{
					var node = _object as TreeNode;

					if(node.Checked)
					{
						if(!first)
						{
							ret.Append(", ");
						}

						ret.Append(node.Text);

						first = false;
					}
				}

				return ret.ToString();
			}
		}

		#region Events
		private void _cancelButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the dialog when it is shown with ShowDialog.
			this.DialogResult = DialogResult.Cancel;
		}

		private void _okButton_Click(object sender, System.EventArgs e)
		{
			// Also reached with Enter, because this button is the AcceptButton.
			this.DialogResult = DialogResult.OK;
		}

		private void _selectNoneButton_Click(object sender, System.EventArgs e)
		{
			// Only top-level nodes are visited; both constructors add nodes only at that level.
			foreach(var node in this.treeView1.Nodes)
			{
				((TreeNode) node).Checked = false;
			}
		}

		private void _selectAllButton_Click(object sender, System.EventArgs e)
		{
			foreach(var node in this.treeView1.Nodes)
			{
				((TreeNode) node).Checked = true;
			}
		}
		#endregion

		#region Windows Form Designer
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectMultiDialog));
			this.panel1 = new System.Windows.Forms.Panel();
			this._selectAllButton = new System.Windows.Forms.Button();
			this._selectNoneButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._selectAllButton);
			this.panel1.Controls.Add(this._selectNoneButton);
			this.panel1.Controls.Add(this._okButton);
			this.panel1.Controls.Add(this._cancelButton);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// _selectAllButton
			// 
			resources.ApplyResources(this._selectAllButton, "_selectAllButton");
			this._selectAllButton.Name = "_selectAllButton";
			this._selectAllButton.UseVisualStyleBackColor = true;
			this._selectAllButton.Click += new System.EventHandler(this._selectAllButton_Click);
			// 
			// _selectNoneButton
			// 
			resources.ApplyResources(this._selectNoneButton, "_selectNoneButton");
			this._selectNoneButton.Name = "_selectNoneButton";
			this._selectNoneButton.UseVisualStyleBackColor = true;
			this._selectNoneButton.Click += new System.EventHandler(this._selectNoneButton_Click);
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// treeView1
			// 
			this.treeView1.CheckBoxes = true;
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.Name = "treeView1";
			// 
			// SelectMultiDialog
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.panel1);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectMultiDialog";
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Member variables
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button _selectAllButton;
		private System.Windows.Forms.Button _selectNoneButton;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.TreeView treeView1;
		#endregion
	}
}
