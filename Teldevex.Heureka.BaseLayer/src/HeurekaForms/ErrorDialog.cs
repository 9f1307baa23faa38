/*
 * Shows an exception to the user in a modal error dialog. The constructor fills a message area and
 * a details box from the exception, and it keeps a short technical summary to hand to the e-mail
 * report dialog. It also shows a help button when the exception carries a help link. The details
 * pane starts collapsed. updateDetails shrinks or restores the form height each time the link
 * toggles the pane, and it relies on _lastHeight to remember the expanded height between toggles.
 */
using System;
using System.Drawing;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;


namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	public class ErrorDialog : HeurekaForm
	{
		/// <summary>
		/// Expanded form height that is restored when the details are shown again; it is refreshed
		/// each time the pane collapses.
		/// </summary>
		private int _lastHeight;
		private string _technicalDetails;
		private string _helpLink;
		private System.ComponentModel.IContainer components;
		private TextBox textBox1;
		private Button button1;
		private LinkLabel linkLabel1;
		private TextBox textBox2;
		private Button button2;
		private SplitContainer splitContainer1;
		private Button _reportButton;

        public ErrorDialog(Exception ex, bool allowReport = true)
		{
            this.InitializeComponent();
			BringToFront();
			Icon = SystemIcons.Error;

			// Captures the designer height before anything collapses, so the first expansion has a
			// height to return to.
			_lastHeight = Size.Height;

			Text = "Error - " + Application.ProductName;
			button2.Hide();
			if (!allowReport)
			{
				_reportButton.Hide();
			}

			if (ex != null)
			{
				textBox2.Text = ex.Message;

				// Only the outer exception's type, message and stack trace go into the report
				// text; the inner exceptions appear only in the details box.
				_technicalDetails =
						$"--- Exception ---\r\n" +
						$"{ex.GetType()}: {ex.Message}\r\n\r\n" +
						$"--- Stack Trace ---\r\n" +
						$"{ex.StackTrace}";

				var sb = new StringBuilder();

				sb.AppendLine("Source:");
				sb.AppendLine(ex.Source);
				sb.AppendLine();

				// For an aggregate, the message area lists each inner message on its own line,
				// while the details box records each inner's own InnerException, numbered from 1,
				// rather than the inner exception itself.
				if(ex is AggregateException aex)
				{
					textBox2.Text = string.Join("\r\n",aex.InnerExceptions.Select(x=>x.Message));

					var count = 0;
					foreach(var inner in aex.InnerExceptions)
					{
						count++;
                        if (inner.InnerException != null)
                        {
                            sb.AppendLine($"Inner Exception {count}:");
                            sb.AppendLine(inner.InnerException.Message);
                            sb.AppendLine();

                            if (inner.InnerException.StackTrace != null)
                            {
                                sb.AppendLine($"Inner Exception Stacktrace {count}:");
                                sb.AppendLine(inner.InnerException.StackTrace);
                                sb.AppendLine();
                            }
                        }
                    }
				}
				else if (ex.InnerException != null)
				{
					sb.AppendLine("Inner Exception:");
					sb.AppendLine(ex.InnerException.Message);
					sb.AppendLine();

					if (ex.InnerException.StackTrace != null)
					{
						sb.AppendLine("Inner Exception Stacktrace:");
						sb.AppendLine(ex.InnerException.StackTrace);
						sb.AppendLine();
					}
				}

				sb.AppendLine("Stacktrace:");
				sb.AppendLine(ex.StackTrace);
				sb.AppendLine();

				textBox1.Text = sb.ToString();
				// Collapsing here makes the updateDetails call at the end of the constructor
				// shrink the form to its minimum height.
				splitContainer1.Panel2Collapsed = true;

				if (ex.HelpLink != null && ex.HelpLink.Length > 0)
				{
					_helpLink = ex.HelpLink;
					button2.Show();
				}

				_reportButton.Visible = allowReport;
			}
			else
			{
				_reportButton.Visible = false;
			}

			updateDetails();
		}

		/// <summary>
		/// Syncs the link text and form size with the pane state: expanding clears the size cap and
		/// restores the saved height, while collapsing first saves the current height and then
		/// locks it.
		/// </summary>
		private void updateDetails()
		{
			linkLabel1.Text = !splitContainer1.Panel2Collapsed ? "Hide Details" : "Show Details";

			if (!splitContainer1.Panel2Collapsed)
			{
				// An empty Size means no maximum, which lets the user resize freely while details
				// are visible.
				MaximumSize = new Size();
				Size = new Size(Size.Width, _lastHeight);
			}
			else
			{
				_lastHeight = Size.Height;
				// When collapsed, the height is pinned to MinimumSize.Height and the width is
				// capped at 800.
				MaximumSize = new Size(800, MinimumSize.Height);
				Size = new Size(Size.Width, MinimumSize.Height);
			}
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			splitContainer1.Panel2Collapsed = !splitContainer1.Panel2Collapsed;
			updateDetails();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			HeurekaHelp.ShowHelp(this, _helpLink);
		}

		private void reportButton_Click(object sender, EventArgs e)
		{
			// Opens modally with the summary, which stays null when the dialog was built without
			// an exception.
			using var emailReportDialog = new EmailReportDialog(_technicalDetails);
			emailReportDialog.ShowDialog();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components is not null))
			{
				components.Dispose();
			}
            base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorDialog));
			
            textBox1 = new TextBox();
            button1 = new Button();
            linkLabel1 = new LinkLabel();
			textBox2 = new TextBox();
			button2 = new Button();
			splitContainer1 = new SplitContainer();
			_reportButton = new Button();
			((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			SuspendLayout();
			
			// textBox1
			resources.ApplyResources(textBox1, "textBox1");
            textBox1.Name = "textBox1";
			
			resources.ApplyResources(button1, "button1");
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
			
			resources.ApplyResources(linkLabel1, "linkLabel1");
            linkLabel1.Name = "linkLabel1";
            linkLabel1.TabStop = true;
            linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel1_LinkClicked);
			
			// textBox2
			textBox2.BackColor = System.Drawing.SystemColors.Control;
			textBox2.BorderStyle = BorderStyle.None;
			resources.ApplyResources(textBox2, "textBox2");
            textBox2.Name = "textBox2";
			textBox2.ReadOnly = true;
			
			//button2
			resources.ApplyResources(button2, "button2");
			button2.Name = "button2";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new EventHandler(button2_Click);

			//splitContainer1
			resources.ApplyResources(splitContainer1, "splitContainer1");
			splitContainer1.FixedPanel = FixedPanel.Panel1;
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Panel1.Controls.Add(textBox2);
			splitContainer1.Panel1.Controls.Add(linkLabel1);
			splitContainer1.Panel2.Controls.Add(textBox1);

			//_reportButton
			resources.ApplyResources(_reportButton, "_reportButton");
			_reportButton.Name = "_reportButton";
			_reportButton.UseVisualStyleBackColor = true;
			_reportButton.Click += new EventHandler(reportButton_Click);

			//ErrorDialog
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(splitContainer1);
			Controls.Add(button2);
			Controls.Add(button1);
			Controls.Add(_reportButton);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ErrorDialog";
			ShowInTaskbar = false;
			Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel1.PerformLayout();
			splitContainer1.Panel2.ResumeLayout(false);
			splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
			splitContainer1.ResumeLayout(false);
			ResumeLayout(false);
		}

	}
}
