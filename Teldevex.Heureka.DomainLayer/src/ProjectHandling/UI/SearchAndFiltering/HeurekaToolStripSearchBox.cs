/*
 * Hosts a borderless HeurekaTextBoxWithSearchAndClear on a white panel so it can sit in a tool
 * strip, emulating placeholder text and raising a Search event. The placeholder is real text in
 * the box with its own color, tracked by a flag, and Text reports an empty string while it is
 * shown. Search is raised on Enter, on the search icon, when the box loses focus while empty, and
 * on a change to empty text when SearchOnEmptyString is set. The first owner change clears the box
 * and shows the placeholder. The clear button and Ctrl+Backspace both route through Clear.
 */
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SearchAndFiltering
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class HeurekaToolStripSearchBox : ToolStripControlHost
    {
        private readonly HeurekaTextBoxWithSearchAndClear _textBox;
        /// <summary>
        /// True while the box shows the placeholder rather than user text.
        /// </summary>
        private bool _placeHolderTextActive;
        private readonly Panel _textPanel;

        #region Extension properties

        /// <summary>
        /// Setting it shows the placeholder in the box immediately and marks it active.
        /// </summary>
        public string PlaceholderText
        {
            get => _placeHolderText;
            set
            {
                _placeHolderText = value;
                _textBox.Text = _placeHolderText;
                _placeHolderTextActive = true;
            }
        }

        public bool PlaceHolderTextActive => _placeHolderTextActive;

        /// <summary>
        /// Color of the placeholder text.
        /// </summary>
        public Color PlaceholderTextColor { get; set; } = Color.Gray;

        /// <summary>
        /// Color of the text that is not the placeholder.
        /// </summary>
        public Color DefaultTextColor { get; set; } = Color.Black;

        /// <summary>
        /// Whether or not to keep focus on the textbox when the Enter key is pressed.
        /// </summary>
        public bool KeepFocusOnEnterKey { get; set; } = true;

        /// <summary>
        /// Whether or not to search when the textbox is empty.
        /// <para>When the textbox is the empty and focus is lost, search is invoked even if this is false.</para>
        /// </summary>
        public bool SearchOnEmptyString { get; set; } = true;

        public bool ClearButtonVisibleOnEmptyString
        {
            get => _textBox.ClearButtonVisibleOnEmptyString;
            set => _textBox.ClearButtonVisibleOnEmptyString = value;
        }


        /// <summary>
        /// Keeps the panel and the text box as wide as the item; the null checks let the setter run
        /// while the fields are still unassigned.
        /// </summary>
        public int Width
        {
            get => base.Width;
            set
            {
                base.Width = value;
                if (this._textPanel != null)
                {
                    this._textPanel.Width = value;
                }

                if (this._textBox != null)
                {
                    this._textBox.Width = value;
                }
            }
        }


        #endregion

        public event EventHandler<SearchEventArgs>? Search;


        #region Base Properties

        /// <summary>
        /// Reports the inner text box's focus, which onTextBoxClearButtonClick checks.
        /// </summary>
        public override bool Focused => this._textBox?.Focused ?? false;

        /// <summary>
        /// Returns empty while the placeholder is active, so the search icon does not send the
        /// placeholder as a query.
        /// </summary>
        public override string Text
        {
            get
            {
                if (_placeHolderTextActive)
                {
                    return string.Empty;
                }

                return this._textBox?.Text;
            }
        }

        #endregion

        private string _placeHolderText = string.Empty;

        /// <summary>
        /// The base control is a new Panel, recovered from Control; the text box is offset inside
        /// it by 2 and 3 pixels.
        /// </summary>
        public HeurekaToolStripSearchBox()
            : base(new Panel())
        {
            this._textPanel = (Panel)this.Control;
            this._textPanel.BackColor = Color.White;

            this._textBox = new HeurekaTextBoxWithSearchAndClear()
            {
                AutoSize = true,
                BorderStyle = BorderStyle.None,
                Location = new Point(2, 3),
                Width = this._textPanel.Width,
                Height = 13
            };

            this._textPanel.Controls.Add(this._textBox);
            this._textBox.TextChanged += this.onTextChanged;
            this._textBox.GotFocus += this.onTextBoxGotFocus;
            this._textBox.LostFocus += this.onTextBoxLostFocus;
            this._textBox.KeyDown += this.onTextBoxKeyDown;
            this._textBox.ClearButtonClick += this.onTextBoxClearButtonClick;
            this._textBox.SearchButtonClick += this.onTextBoxSearchIconClick;

            // Initialization waits until the item gets an owner, as when it is added to a tool
            // strip.
            this.OwnerChanged += this.initializeTextField;
        }

        private void onTextBoxSearchIconClick(object? sender, EventArgs e)
        {
            Search?.Invoke(sender, new SearchEventArgs(Text));
        }

        /// <summary>
        /// When the box is not focused, the lost-focus handler restores the placeholder and raises
        /// Search with empty text, and onTextChanged then recomputes the clear button with the
        /// placeholder flag set. A focused box is left empty for typing.
        /// </summary>
        public void Clear()
        {
            if (this._textBox == null)
            {
                return;
            }

            this._textBox.Clear();

            if (!this._textBox.Focused)
            {
                this.onTextBoxLostFocus(this, System.EventArgs.Empty);
                this.onTextChanged(this, System.EventArgs.Empty);
            }
        }

        private void onTextChanged(object? sender, System.EventArgs e)
        {
            this.Invalidate();

            // Raises Search with the empty string whenever the text becomes empty, if
            // SearchOnEmptyString is set; this includes the Clear inside onTextBoxGotFocus that
            // removes the placeholder.
            if (this.SearchOnEmptyString && string.IsNullOrEmpty(this._textBox.Text))
            {
                Search?.Invoke(this, new SearchEventArgs(_textBox.Text));
            }

            // The clear button shows for real text; for empty text or the placeholder it follows
            // ClearButtonVisibleOnEmptyString.
            if (_placeHolderTextActive || string.IsNullOrEmpty(_textBox.Text))
            {
                this._textBox.ClearButtonEnabled = ClearButtonVisibleOnEmptyString;
            }
            else
            {
                _textBox.ClearButtonEnabled = true;
            }
        }

        /// <summary>
        /// Unsubscribes first so this runs only for the first owner change. The second lost-focus
        /// call does nothing once Clear has already put the placeholder back.
        /// </summary>
        private void initializeTextField(object? sender, System.EventArgs e)
        {
            this.OwnerChanged -= this.initializeTextField;
            this.Clear();
            this.onTextBoxLostFocus(sender, e);
        }

        private void onTextBoxGotFocus(object? sender, System.EventArgs e)
        {
            // Removes the placeholder before the user types; the flag is still set while this
            // Clear runs.
            if (this._placeHolderTextActive)
            {
                this._textBox.Clear();
            }

            this._placeHolderTextActive = false;
            this._textBox.ForeColor = this.DefaultTextColor;
        }

        private void onTextBoxLostFocus(object? sender, System.EventArgs e)
        {
            // Only an empty box gets the placeholder back, and Search is raised first with the
            // empty text.
            if (string.IsNullOrEmpty(this._textBox.Text))
            {
                Search?.Invoke(this, new SearchEventArgs(this._textBox.Text));

                this._placeHolderTextActive = true;
                this._textBox.Text = this._placeHolderText;
                this._textBox.ForeColor = this.PlaceholderTextColor;
            }
        }

        private void onTextBoxKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // The selection is saved before Search is raised and restored afterwards when
                // KeepFocusOnEnterKey is set.
                var selectionStart = this._textBox.SelectionStart;
                var selectionLen = this._textBox.SelectionLength;
                // Suppressing the key keeps the Enter press from reaching the box.
                e.SuppressKeyPress = true;
                Search?.Invoke(this, new SearchEventArgs(this._textBox.Text));

                if (this.KeepFocusOnEnterKey)
                {
                    this._textBox.Focus();
                    this._textBox.SelectionStart = selectionStart;
                    this._textBox.SelectionLength = selectionLen;
                }
            }

            // Add Ctrl + Backspace (clear search bar text)
            if (e.KeyCode == Keys.Back && e.Control)
            {
                e.SuppressKeyPress = true;
                this.Clear();
            }

            // Leave focus and ignore key if escape
            if (e.KeyCode == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                // Focus moves to the control two levels above the owning tool strip, so the box
                // loses focus and, if empty, gets its placeholder back.
                this.Owner?.Parent?.Parent?.Focus();
            }
        }

        private void onTextBoxClearButtonClick(object? sender, EventArgs e)
        {
            // Focus is moved away first so the box is unfocused when Clear runs, which makes Clear
            // restore the placeholder and raise Search.
            if (this.Focused)
            {
                this.Owner?.Parent?.Parent?.Focus();
            }

            this.Clear();
        }
    }

    /// <summary>
    /// Carries the query text of a Search event; it is empty for a cleared box or an active
    /// placeholder.
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        public string Text { get; }

        public SearchEventArgs(string searchText)
        {
            this.Text = searchText;
        }
    }
}
