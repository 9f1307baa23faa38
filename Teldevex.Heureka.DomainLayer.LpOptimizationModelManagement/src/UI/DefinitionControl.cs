/*
 * Binds an editable, syntax-highlighted text box to one formula object and keeps the two in step
 * in both directions. SetModelItem or SetIFormula binds the formula, rebuilds highlighting from
 * the parent model's reserved words and item names, loads the text and validates it. Each later
 * edit is written back through saveDefinition and revalidated, and the outcome appears in the
 * read-only result box. When the formula's Definition is changed elsewhere, its PropertyChanged
 * event replaces the box text. Handlers are detached around programmatic writes, so a load or a
 * save does not echo back the other way.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using UrielGuy.SyntaxHighlightingTextBox;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
	/// <summary>
	/// A specialised input text box control for LP model definitions.
	/// </summary>
	public class DefinitionControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Item whose parent model supplies the read-only flag and the names to highlight; it is
		/// taken from the bound formula and cleared when nothing is bound.
		/// </summary>
		private Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelItem _modelItem=null;	
		/// <summary>
		/// Formula currently bound; null means unbound. validateDefinition dereferences it without
		/// a check, so every caller tests it first.
		/// </summary>
		private Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.IFormula _definition=null;
		private System.Windows.Forms.TextBox _txtResult;
		private SyntaxHighlightingTextBox _rtbFormula;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Font _italicFont = null;
		private Font _underlineFont = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DefinitionControl()
		{
			// Failures during setup are shown in an error dialog instead of being thrown, so the
			// control is still constructed.
			try
			{
				//
				// Required for Windows.Forms Class Composition Designer support
				//
				InitializeComponent();
				init();
			}
			catch (Exception e)
			{
				ErrorDialog neb=new ErrorDialog(e,true);
				neb.ShowDialog();
			}
		}


		/// <summary>
		/// Constructor with initialization.
		/// </summary>
		/// <param name="definition"></param>
		public DefinitionControl(Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.IFormula definition)
			:this()
		{	
			// Runs after the parameterless constructor, so the designer parts already exist when
			// the formula is bound.
			SetIFormula(definition);
		}

		/// <summary>
		/// Copies text set on the formula from outside into the box; saveDefinition unsubscribes
		/// around its own writes, so only changes made elsewhere arrive here.
		/// </summary>
		private void _definition_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName=="Definition"  && _definition.Definition!=null)
			{
				// When this changes the text, TextChanged fires, which saves the trimmed text back
				// and revalidates.
				this._rtbFormula.Text=_definition.Definition.Trim();
			}			
		}


		/// <summary>
		/// Entry function for initializing with an model item.
		/// If this control is used together with a ModelManagmentGrid 
		/// use this instead of SetIFormula.
		/// </summary>
		/// <param name="item">item to be handled</param>
		public void SetModelItem(Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelItem item)
		{
			try
			{
				// Detached while the new item loads, so filling the box neither saves into the
				// formula nor validates a half-set state; the finally block attaches it again.
				this._rtbFormula.TextChanged -= new EventHandler(this._rtbFormula_TextChanged);
				
				// The old formula must stop pushing text into the box before the binding moves.
				if (_definition!=null)
					_definition.PropertyChanged -= new PropertyChangedEventHandler(_definition_PropertyChanged);
			
				if (item is IFormulaItem)
					_definition =((IFormulaItem) item).Definition;
				else 
					_definition=null;
			
				if (_definition!=null)
				{
					_modelItem=_definition.ModelItem;
					// Editing is disabled when the owning model is read-only.
					this._rtbFormula.Enabled=!_modelItem.ParentModel.ReadOnly;
					// Highlighting is rebuilt for each item because the names come from that
					// item's parent model.
					initTextboxHighLightning();
					if (_definition.Definition!=null)
						_rtbFormula.SetText(_definition.Definition.Trim());
					else 
						this._rtbFormula.Text="";
					// Clears the undo history so undo cannot bring back the previous item's text.
					this._rtbFormula.ClearUndoStack();
					// Returning here still runs the finally block, so the handlers are reattached
					// and validation runs on either path.
					if (item is Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Variable && ((Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Variable)item).Include )					
						return;
				}
				else
				{
					// An item without a formula leaves an empty, disabled box and no result
					// message.
					this._rtbFormula.Text="";
					this._txtResult.Text="";
					this._rtbFormula.Enabled=false;
					this._modelItem=null;
				}
			}
			finally
			{
				// Runs on every exit, including exceptions, so the box is never left without its
				// TextChanged handler.
				this._rtbFormula.TextChanged += new EventHandler(this._rtbFormula_TextChanged);
				if (_definition!=null)
				{
					_definition.PropertyChanged += new PropertyChangedEventHandler(_definition_PropertyChanged);
					validateDefinition();
				}
			}
		}

	
		/// <summary>
		/// Entry function for initializing with an IFormula object.
		/// </summary>
		/// <param name="definition">definition/formula to be handled</param>
		public void SetIFormula(Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.IFormula definition)
		{
			// When rebinding, the old subscription is removed; if a new formula is given, it first
			// receives the old formula's text.
			if (_definition!=null)
			{
				_definition.PropertyChanged -= new PropertyChangedEventHandler(_definition_PropertyChanged);
				if (definition!=null)
					definition.Definition =_definition.Definition;
			}
			_definition = definition;
			if (_definition!=null)
			{
				_definition.PropertyChanged += new PropertyChangedEventHandler(_definition_PropertyChanged);
				// _modelItem must be set before initTextboxHighLightning, which enumerates its
				// parent model.
				_modelItem = definition.ModelItem;
				initTextboxHighLightning();
				validateDefinition();
			}
			else
			{
				_modelItem = null;
			}
		}

		/// <summary>
		/// Save the definition text to the definition object
		/// </summary>
		private void saveDefinition()
		{
			if (this._definition==null)
				return;

			// Unsubscribed for the write so the formula's own PropertyChanged does not reset the
			// box text and caret while the user types.
			_definition.PropertyChanged -= new PropertyChangedEventHandler(_definition_PropertyChanged);
			
			// Only trailing whitespace is dropped here, while loading trims both ends.
			_definition.Definition =this._rtbFormula.Text.TrimEnd();

			_definition.PropertyChanged += new PropertyChangedEventHandler(_definition_PropertyChanged);
		}

		#region Code to handle auto complete etc.

		/// <summary>
		/// Initialize component with syntax handling
		/// </summary>
		private void init()
		{
			this._rtbFormula.Text = "";
			this._rtbFormula.DragEnter += new DragEventHandler(_rtbFormula_DragEnter);
			this._rtbFormula.DragDrop += new DragEventHandler(_rtbFormula_DragDrop);
			// Dropping is enabled so model items dragged in can be appended by
			// _rtbFormula_DragDrop.
			this._rtbFormula.AllowDrop = true;
		}

		/// <summary>
		/// Initialize highlighting of key words etc.
		/// </summary>
		private void initTextboxHighLightning()
		{
			// Both lists are cleared first so that repeated calls for different items do not pile
			// up old separators or names.
			this._rtbFormula.Seperators.Clear();
			this._rtbFormula.HighlightDescriptors.Clear();
			this._rtbFormula.Seperators.Add('\\');
			this._rtbFormula.Seperators.Add(' ' );
			this._rtbFormula.Seperators.Add('\r');
			this._rtbFormula.Seperators.Add('\n');
			this._rtbFormula.Seperators.Add(',');
			this._rtbFormula.Seperators.Add('.');
			this._rtbFormula.Seperators.Add(')');
			this._rtbFormula.Seperators.Add('(');
			this._rtbFormula.Seperators.Add(']');
			this._rtbFormula.Seperators.Add('[');
			this._rtbFormula.Seperators.Add('}');
			this._rtbFormula.Seperators.Add('{');
			this._rtbFormula.Seperators.Add('+');
			this._rtbFormula.Seperators.Add('=');
			this._rtbFormula.Seperators.Add('\t');
			this._rtbFormula.Seperators.Add('*');
			this._rtbFormula.Seperators.Add('>');
			this._rtbFormula.Seperators.Add('<');
			this._rtbFormula.Seperators.Add(':');
			this._rtbFormula.Seperators.Add('|');
			this._rtbFormula.Seperators.Add(';');	
			this._rtbFormula.WordWrap=false;
			this._rtbFormula.ScrollBars=RichTextBoxScrollBars.Both;	
			this._rtbFormula.FilterAutoComplete=false;
			
			// Made once and kept until Dispose: the text box keeps using the fonts set on its text.
			if (_italicFont==null)
				_italicFont = new Font(this._rtbFormula.Font,FontStyle.Italic);
			Font italic = _italicFont;
			Font normal = this._rtbFormula.Font;
			
			// Text from '#' to the end of the line is shown as a green italic comment.
			this._rtbFormula.AddHighlightDescriptor(DescriptorRecognition.BeginsWith,"#",DescriptorType.ToEOL,System.Drawing.Color.Green,italic,false);					
                   
			// Reserved words are blue in the normal font; the model's item names below, and for
			// sets their alternative indices, are teal.
			foreach (string s in Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelItem.ReservedWords)
			{
				this._rtbFormula.AddHighlightDescriptor(DescriptorRecognition.WordMatch,s,DescriptorType.Simple,System.Drawing.Color.Blue,normal,true);									
			}
			// Needs a non-null _modelItem; both callers set it before calling.
			foreach (Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelItem item in _modelItem.ParentModel)
			{
				this._rtbFormula.AddHighlightDescriptor(DescriptorRecognition.WordMatch,item.Name,DescriptorType.Simple,System.Drawing.Color.Teal,normal,true);									
				if (item is Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Set)
				{                               
					foreach (string s in ((Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Set)item).AlternativeIndices)
						this._rtbFormula.AddHighlightDescriptor(DescriptorRecognition.WordMatch,s,DescriptorType.Simple,System.Drawing.Color.Teal,normal,true);									
				}
			}
		}
		#endregion		

		/// <summary>
		/// Save and initiate new validation
		/// </summary>
		private void _rtbFormula_TextChanged(object sender, EventArgs e)
		{
			if (this._definition==null)
				return;
			// Saves first so that Validate checks the text just typed.
			saveDefinition();
			validateDefinition();
		}

		/// <summary>
		/// Validate syntax of source text.
		/// </summary>
		private void validateDefinition()
		{
			
			// The caret position is kept because marking the error span moves the selection; it is
			// restored with zero length at the end.
			int StoredSelectionStart=this._rtbFormula.SelectionStart; 
			this._txtResult.Text="";
			try
			{
				// On success a fixed message is shown. On failure the formula's LastError is
				// shown, and its error span is underlined in red if it starts inside the text.
				// Example: position 5 and length 3 in a 20-character text mark characters 5 to 7,
				// while position 20 or -1 marks nothing.
				if (this._definition.Validate())
				{
					this._txtResult.Text="Syntax accepted";
				}
				else
				{
					this._txtResult.Text=_definition.LastError;
					if (_definition.LastErrorPosition>=0 && _definition.LastErrorPosition<  this._rtbFormula.TextLength)
					{
						this._rtbFormula.Select(_definition.LastErrorPosition,_definition.LastErrorLength);
						// The underline font is created once and disposed in Dispose.
						if (_underlineFont==null)
							_underlineFont=new Font(this._rtbFormula.Font,FontStyle.Underline);
						this._rtbFormula.SelectionFont=_underlineFont;
						this._rtbFormula.SelectionColor=Color.Red;
					}
				}
			}
			catch (Exception err)
			{
				// Exceptions from validation are shown in a message box, and the caret is still
				// restored afterwards.
				MessageBox.Show("Error: "+err.Message);
			}
			this._rtbFormula.Select(StoredSelectionStart,0);
		}



		/// <summary>
		/// Drop of a listbox item.
		/// </summary>
		private void _rtbFormula_DragDrop(object sender, DragEventArgs e)
		{
			
			
			string toadd="";

			// A dropped model item is appended to the end of the text as a space, its name and a
			// space; the text change then saves and validates.
			if (e.Data.GetDataPresent(typeof(Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelItem)))
				toadd=((Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelItem) e.Data.GetData(typeof(Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelItem))).Name+" ";
			else if (e.Data.GetDataPresent(typeof(string)))
			{
				// Plain strings are ignored here.
				return;
			}

			this._rtbFormula.Text += " "+toadd;
		}

		private void _rtbFormula_DragEnter(object sender, DragEventArgs e)
		{
			// Copy is offered for every drag over the text box, whatever its data.
			e.Effect = DragDropEffects.Copy;
		}

		private void _lbObjects_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Copy;
		}

		private void DefinitionControl_Load(object sender, EventArgs e)
		{
			// Assigning Text here fires TextChanged, so the loaded text is saved back trimmed and
			// validated.
			if (_definition!=null && _definition.Definition!=null)
				this._rtbFormula.Text = _definition.Definition.Trim();
		}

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
				// The cached fonts are released only when managed resources are being disposed.
				if (_italicFont!=null)
				{
					_italicFont.Dispose();
					_italicFont=null;
				}
				if (_underlineFont!=null)
				{
					_underlineFont.Dispose();
					_underlineFont=null;
				}
			}
			// Unsubscribing stops the formula from calling into this control after disposal.
			if (_definition!=null)
			{
					_definition.PropertyChanged -= new PropertyChangedEventHandler(_definition_PropertyChanged);
					_definition=null;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefinitionControl));
			this._txtResult = new System.Windows.Forms.TextBox();
			this._rtbFormula = new UrielGuy.SyntaxHighlightingTextBox.SyntaxHighlightingTextBox();
			this.SuspendLayout();
			// 
			// _txtResult
			// 
			resources.ApplyResources(this._txtResult, "_txtResult");
			this._txtResult.Name = "_txtResult";
			this._txtResult.ReadOnly = true;
			// 
			// _rtbFormula
			// 
			resources.ApplyResources(this._rtbFormula, "_rtbFormula");
			this._rtbFormula.EnableAutoDragDrop = true;
			this._rtbFormula.Name = "_rtbFormula";
			this._rtbFormula.TextChanged += new System.EventHandler(this._rtbFormula_TextChanged);
			// 
			// DefinitionControl
			// 
			this.AllowDrop = true;
			this.Controls.Add(this._rtbFormula);
			this.Controls.Add(this._txtResult);
			this.Name = "DefinitionControl";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.DefinitionControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
