/*
 * Adds two clickable glyph labels inside a text box, a clear mark and a search icon, kept at its
 * right edge. Each label carries three colors: idle, hovered, and hovered while the mouse is
 * pressed. The mouse handlers shared by both labels and the box track which label is hovered and
 * whether a button is down, and use that to pick the color. Clicking the clear label raises
 * ClearButtonClick, or clears the text itself when nobody subscribed; clicking the search label
 * raises SearchButtonClick. Label positions are recomputed on each resize and pinned so other
 * moves are undone.
 */
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SearchAndFiltering
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class HeurekaTextBoxWithSearchAndClear : TextBox
    {
        private readonly ClickableLabelHelperClass _clearTextLabel;
        private readonly ClickableLabelHelperClass _searchTextLabel;
        /// <summary>
        /// Index 0 is the idle color, 1 hovered, 2 hovered with the mouse pressed, as read by
        /// updateLabelColor.
        /// </summary>
        private readonly Color[] _clearTextColors = { Color.Gray, Color.Black, Color.Red };
        private readonly Color[] _searchIconColors = { Color.FromArgb(255, 200, 200, 200), Color.DarkGray, Color.DimGray };
        /// <summary>
        /// The label under the mouse, or null; mouse-button changes recolor only this label.
        /// </summary>
        private ClickableLabelHelperClass _currentHover;
        private bool _mouseDown;

        public HeurekaTextBoxWithSearchAndClear()
        {
            this._clearTextLabel = new ClickableLabelHelperClass(this._clearTextColors)
            {
                AutoSize = true,
                Text = "×",
                Visible = true,
                Font = new Font("Tahoma", 10),
                Cursor = Cursors.Arrow
            };

            this._searchTextLabel = new ClickableLabelHelperClass(this._searchIconColors)
            {
                AutoSize = true,
                Text = "\ud83d\udd0d",
                Visible = true,
                Font = new Font("Segoe UI Emoji", 10),
                Cursor = Cursors.Arrow
            };

            var labels = new List<ClickableLabelHelperClass>
            {
                this._clearTextLabel,
                this._searchTextLabel,
            };

            foreach (var label in labels)
            {
                this.Controls.Add(label);
                label.MouseEnter += this.onMouseEnter;
                label.MouseLeave += this.onMouseLeave;
                label.MouseDown += this.onMouseDown;
                label.MouseUp += this.onMouseUp;
            }

            this._clearTextLabel.Click += this.clearLabelClick;
            this._searchTextLabel.Click += this.searchLabelClick;
            // Pressing and releasing on the box itself also updates the pressed state.
            this.MouseDown += this.onMouseDown;
            this.MouseUp += this.onMouseUp;
            this.Resize += this.onResize;

            this._clearTextLabel.BringToFront();
            this._searchTextLabel.BringToFront();
        }

        /// <summary>
        /// Not read within this class; HeurekaToolStripSearchBox reads it to decide whether the
        /// clear label shows while the text is empty.
        /// </summary>
        public bool ClearButtonVisibleOnEmptyString { get; set; }

        /// <summary>
        /// The getter reports Enabled only, while ClearButtonEnabled also requires Visible.
        /// </summary>
        public bool SearchButtonEnabled
        {
            get => this._searchTextLabel.Enabled;
            set
            {
                this._searchTextLabel.Enabled = value;
                this._searchTextLabel.Visible = value;
            }
        }

        public bool ClearButtonEnabled
        {
            get => this._clearTextLabel.Enabled && this._clearTextLabel.Visible;
            set
            {
                this._clearTextLabel.Enabled = value;
                this._clearTextLabel.Visible = value;
            }
        }

        public event EventHandler? ClearButtonClick;
        public event EventHandler? SearchButtonClick;

        private void onMouseUp(object? sender, MouseEventArgs e)
        {
            this._mouseDown = false;
            this.updateLabelColor(this._currentHover);
        }

        private void onMouseDown(object? sender, MouseEventArgs e)
        {
            this._mouseDown = true;
            this.updateLabelColor(this._currentHover);
        }

        private void onMouseLeave(object? sender, System.EventArgs e)
        {
            if (sender is not ClickableLabelHelperClass label)
            {
                return;
            }

            if (this._currentHover == label)
            {
                this._currentHover = null;
            }

            label.Hover = false;
            this.updateLabelColor(label);
        }

        private void onMouseEnter(object? sender, System.EventArgs e)
        {
            if (sender is not ClickableLabelHelperClass label)
            {
                return;
            }

            // Clears the flag on a previously hovered label when the mouse moves straight onto the
            // other one.
            if (this._currentHover != null && this._currentHover != label)
            {
                this._currentHover.Hover = false;
            }

            this._currentHover = label;
            label.Hover = true;
            this.updateLabelColor(label);
        }

        private void updateLabelColor(ClickableLabelHelperClass? label)
        {
            if (label == null)
            {
                return;
            }

            // The pressed color appears only while hovered, so a press away from both labels
            // leaves them idle.
            label.ForeColor = label.Hover switch
            {
                true when this._mouseDown => label.Colors[2],
                true => label.Colors[1],
                _ => label.Colors[0],
            };
        }

        private void clearLabelClick(object? sender, System.EventArgs e)
        {
            // Subscribers replace the default clearing entirely.
            if (this.ClearButtonClick != null)
            {
                this.ClearButtonClick(this, System.EventArgs.Empty);
            }
            else
            {
                this.Clear();
            }
        }

        private void searchLabelClick(object? sender, System.EventArgs e)
        {
            this.SearchButtonClick?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Example at Width 200 with the search label enabled: the search label sits at x 180 and
        /// the clear label at 200 − (11 + 20) = 169; with it disabled the clear label moves to 189.
        /// Both sit two pixels above the top. This runs only on Resize, so toggling
        /// SearchButtonEnabled moves the clear label at the next resize.
        /// </summary>
        private void onResize(object? s, EventArgs e)
        {
            const int searchButtonWidth = 20;
            const int rightMargin = 11;
            var rightOffset = this.SearchButtonEnabled
                ? searchButtonWidth
                : 0;

            var clearButtonOffset = rightMargin + rightOffset;
            var verticalCenterOffset = -2;
            this._clearTextLabel.Position = new Point(Width - clearButtonOffset, verticalCenterOffset);
            this._searchTextLabel.Position = new Point(Width - rightOffset, verticalCenterOffset);
            // Position is set before Location so OnLocationChanged sees the new target and does
            // not snap the label back to the old one.
            this._clearTextLabel.Location = this._clearTextLabel.Position;
            this._searchTextLabel.Location = this._searchTextLabel.Position;
        }

        private class ClickableLabelHelperClass : Label
        {
            public bool Hover = false;

            public readonly Color[] Colors;
            public Point Position = Point.Empty;

            public ClickableLabelHelperClass(Color[] colors)
            {
                this.Colors = colors;
                this.ForeColor = this.Colors[0];
            }

            /// <summary>
            /// Once Position is set, any other move of the label is undone, keeping it pinned
            /// against layout changes; an empty Position leaves the label free.
            /// </summary>
            protected override void OnLocationChanged(EventArgs e)
            {
                base.OnLocationChanged(e);
                if (!this.Position.IsEmpty && this.Position != this.Location)
                {
                    this.Location = this.Position;
                }
            }
        }
    }
}
