/*
 * Extends the standard property grid with a search box in its tool strip that hides top-level
 * properties whose display names do not match. It also strips unit suffixes while a value is
 * edited. A non-null selected object is kept inside a CustomVisibilityObjectWrapper, and that
 * wrapper's HiddenProperties set, keyed by property Name, is what removes rows; searching fills
 * that set and then refreshes the grid. A search rebuilds the item tree and collects matches by
 * display name, falling back to a word-by-word match when nothing matches. It then hides each
 * top-level property that neither matches nor has a matching direct child. Separately, each
 * selection change fetches the grid's internal edit box through reflection and hooks its Enter and
 * Leave events.
 */
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SearchAndFiltering
{
    using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Teldevex.Heureka.DomainLayer.Forest;
    using System.Collections.Generic;

    public class HeurekaPropertyGridControlTable : PropertyGrid
    {
        /// <summary>
        /// The grid's internal edit box for the current selection, or null when it was not found or
        /// the selected item is expandable; only a non-null box has the Enter and Leave handlers
        /// attached.
        /// </summary>
        private TextBox _currentValueTextBox;
        /// <summary>
        /// Text of the edit box when the selection changed; onValueTextBox_Leave compares against
        /// it to decide whether values must be reloaded.
        /// </summary>
        private string _valueBoxTextMemory;
        private HeurekaToolStripSearchBox _searchPropertySearchBox;
        /// <summary>
        /// Last text handled by searchForProperties, compared case-insensitively so a repeated
        /// search is skipped.
        /// </summary>
        private string _lastSearchText;
        private IList<GridItem> _searchResult;

        /// <summary>
        /// Top-level grid items hidden by the current search, rebuilt from scratch on every new
        /// search.
        /// </summary>
        private readonly List<GridItem> _hiddenItems;
        private CustomVisibilityObjectWrapper _selectedObjectWrapper;

        public HeurekaPropertyGridControlTable()
            : base()
        {
            this.PropertySort = PropertySort.Categorized;
            _hiddenItems = new List<GridItem>();
            // Every selection change re-targets the edit box handling in changeSelectedValueBox.
            this.SelectedGridItemChanged += this.onSelectedGridItemChanged;
            addToolStripItems();
        }

        public bool SearchBarEnabled
        {
            get => _searchPropertySearchBox.Enabled && _searchPropertySearchBox.Visible;
            set
            {
                _searchPropertySearchBox.Enabled = value;
                _searchPropertySearchBox.Visible = value;
            }
        }

        /// <summary>
        /// Hides the base property so callers get and set the unwrapped object, while the grid
        /// itself receives a wrapper or null.
        /// </summary>
        public new object SelectedObject
        {
            get
            {
                if (base.SelectedObject is not CustomVisibilityObjectWrapper customWrapper)
                {
                    return base.SelectedObject;
                }

                return customWrapper.WrappedObject;
            }
            set
            {
                if (value == null)
                {
                    _selectedObjectWrapper = null;
                    base.SelectedObject = null;
                    return;
                }

                // A wrapper passed in is used as given, including its own HiddenProperties.
                if (value is CustomVisibilityObjectWrapper wrapper)
                {
                    _selectedObjectWrapper = wrapper;
                }
                else
                {
                    // Carries the hidden names over to the new wrapper so the active search filter
                    // stays applied to the newly selected object; without it the rows would
                    // reappear while searchForProperties would still skip the unchanged search
                    // text.
                    var previouslyHiddenProperties = _selectedObjectWrapper?.HiddenProperties;
                    _selectedObjectWrapper = new CustomVisibilityObjectWrapper(value);

                    if (previouslyHiddenProperties != null)
                    {
                        _selectedObjectWrapper.HiddenProperties = previouslyHiddenProperties;
                    }
                }

                base.SelectedObject = _selectedObjectWrapper;
            }
        }

        private void addToolStripItems()
        {
            // The search box goes into the grid's built-in tool strip, found among its child
            // controls; with no tool strip nothing is added.
            var toolStrip = Controls
                .OfType<ToolStrip>()
                .FirstOrDefault();

            if (toolStrip == null)
            {
                return;
            }

            _searchPropertySearchBox = new HeurekaToolStripSearchBox
            {
                PlaceholderText = " Search..."
            };

            _searchPropertySearchBox.Search += this.onSearchBoxSearch;

            toolStrip.Items.Add(new ToolStripSeparator());
            toolStrip.Items.Add(_searchPropertySearchBox);
        }

        /// <summary>
        /// With updateVisuals true only the control's Refresh runs. With false, SelectedObjects is
        /// set to null and back, which makes the grid rebuild its items from the wrapper so that
        /// properties unhidden by resetSearchState are present again before matching.
        /// </summary>
        private void refresh(bool updateVisuals)
        {
            if (updateVisuals)
            {
                this.Refresh();
            }
            else
            {
                var selectedObjects = this.SelectedObjects;
                this.SelectedObjects = null;
                this.SelectedObjects = selectedObjects;
            }
        }

        private void onSearchBoxSearch(object sender, System.EventArgs e)
        {
            this.search();
        }

        private void onSelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            this.changeSelectedValueBox();
        }

        /// <summary>
        /// Trims the box text, applies the filter, then refreshes so the grid shows the wrapper's
        /// new hidden set.
        /// </summary>
        private void search()
        {
            this.searchForProperties(_searchPropertySearchBox.Text.Trim());
            this.refresh(updateVisuals: true);
        }

        private void searchForProperties(string searchText)
        {
            // Repeating the same text, in any letter case, leaves the current filter untouched.
            if (System.String.Equals(searchText, _lastSearchText, System.StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // The filter is cleared first, so an empty or whitespace search, or one with no
            // selected object, ends with every property visible.
            resetSearchState();
            this._lastSearchText = searchText;

            if (_selectedObjectWrapper == null || string.IsNullOrWhiteSpace(searchText))
            {
                return;
            }

            refresh(updateVisuals: false);
            // A plain match is tried first; only when it finds nothing does the word-by-word
            // expanded match run.
            this._searchResult = getMatchingPropertiesSorted(searchText);

            if (_searchResult.Count == 0)
            {
                _searchResult = getMatchingPropertiesSorted(searchText, expandedSearch: true);
            }

            // The set holds PropertyDescriptor.Name values, not the display names used for
            // matching, because hideUnmatchedProperties compares and stores Name values in the
            // wrapper.
            var searchResultDisplayNames = _searchResult.Select(x => x.PropertyDescriptor?.Name).ToHashSet();

            hideUnmatchedProperties(searchResultDisplayNames);
        }

        private void resetSearchState()
        {
            _hiddenItems.Clear();
            _selectedObjectWrapper?.HiddenProperties.Clear();
        }

        private void hideUnmatchedProperties(HashSet<string> searchResultNames)
        {
            // Only top-level properties can be hidden. One stays if its own name matched or any
            // direct child's name did, so a nested match keeps its parent visible; children deeper
            // than one level are not checked.
            foreach (GridItem itemProperty in this.EnumerateAllItems())
            {
                if (!isSearchableProperty(itemProperty))
                {
                    continue;
                }

                bool isMatch = searchResultNames.Contains(itemProperty.PropertyDescriptor?.Name);
                bool hasMatchingSub = (!isMatch) ? hasMatchingSubProperty(itemProperty, searchResultNames) : false;

                if (!isMatch && !hasMatchingSub)
                {
                    this._hiddenItems.Add(itemProperty);
                }
            }

            // Replaces the wrapper's set with the names of the hidden items; the grid drops them
            // on the following refresh.
            _selectedObjectWrapper.HiddenProperties = this._hiddenItems
                .Select(i => i?.PropertyDescriptor?.Name)
                .ToHashSet();
        }

        /// <summary>
        /// A top-level property is a Property-type item whose parent has no PropertyDescriptor,
        /// such as a category or the root.
        /// </summary>
        private static bool isSearchableProperty(GridItem item)
        {
            bool isValueItem = item.GridItemType == GridItemType.Property;
            bool isTopLevelProperty = item.Parent?.PropertyDescriptor == null;

            return isValueItem && isTopLevelProperty && item.PropertyDescriptor != null;
        }

        /// <summary>
        /// Looks only at direct children, and only when the item is expandable and already has
        /// child items.
        /// </summary>
        private static bool hasMatchingSubProperty(GridItem item, HashSet<string> searchResultNames)
        {
            if (!item.Expandable || item.GridItems.Count == 0)
            {
                return false;
            }

            return item.GridItems
                .Cast<GridItem>()
                .Where(subItem => subItem.PropertyDescriptor != null)
                .Any(subItem => searchResultNames.Contains(subItem.PropertyDescriptor.Name));
        }

        /// <summary>
        /// Returns matches in the order EnumerateAllItems yields them.
        /// </summary>
        private IList<GridItem> getMatchingPropertiesSorted(string searchText, bool expandedSearch = false)
        {
            var properties = this
                .EnumerateAllItems()
                .Where(prop => prop.PropertyDescriptor != null && isSearchMatch(prop.PropertyDescriptor.DisplayName, searchText, expandedSearch))
                .ToList();

            return properties;
        }

        /// <summary>
        /// Blanks are removed from both strings before a case-insensitive substring test, so 'tree
        /// h' matches 'Tree Height'. With expandedSearch, a multi-word text is then split on single
        /// spaces and each word of two or more characters is tried on its own. For example, 'height
        /// volume' fails as a whole against 'Tree Height', but its word 'height' matches.
        /// </summary>
        private static bool isSearchMatch(string source, string searchText, bool expandedSearch = false)
        {
            var searchNoBlanks = source.Replace(" ", "");
            var searchText2 = searchText.Replace(" ", "");

            if (searchNoBlanks.IndexOf(searchText2, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (!expandedSearch)
            {
                return false;
            }

            string[] searchTextSplit = searchText.Split(' ');

            // A single word adds nothing beyond the first test, so it fails here.
            if (searchTextSplit.Length <= 1)
            {
                return false;
            }

            foreach (string split in searchTextSplit)
            {
                var splitNoBlanks = split.Replace(" ", "");

                if (string.IsNullOrEmpty(splitNoBlanks))
                {
                    continue;
                }

                if (splitNoBlanks.Length < 2)
                {
                    continue;
                }

                if (isSearchMatch(source, splitNoBlanks))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the Enter and Leave handlers from the previous edit box to the one for the new
        /// selection; removing them first keeps a box that is the same instance as before from
        /// being subscribed twice.
        /// </summary>
        private void changeSelectedValueBox()
        {
            // Make sure old value box/handling is cleaned up
            if (_currentValueTextBox != null)
            {
                _currentValueTextBox.Enter -= this.onValueTextBox_Enter;
                _currentValueTextBox.Leave -= this.onValueTextBox_Leave;
                this._currentValueTextBox = null;
            }

            // Get and configure new value box
            this._currentValueTextBox = this.getValueTextBox();
            // Captured before any suffix stripping, so it holds the displayed text including its
            // unit suffix.
            this._valueBoxTextMemory = this._currentValueTextBox?.Text;

            // No need for any pot char trimming and comparison if the property cannot be edited
            if (this._currentValueTextBox != null)
            {
                // Expandable items get a read-only box and no handlers, so their text is never
                // stripped or compared.
                if (this.isPropertyExpandable())
                {
                    this._currentValueTextBox.ReadOnly = true;
                    this._currentValueTextBox = null;
                }
                else
                {
                    this._currentValueTextBox.ReadOnly = false;
                }
            }

            if (this._currentValueTextBox != null)
            {
                this._currentValueTextBox.Enter += this.onValueTextBox_Enter;
                this._currentValueTextBox.Leave += this.onValueTextBox_Leave;
            }
        }

        /// <summary>
        /// If the text changed while focused, including through the suffix stripping on Enter,
        /// re-assigning SelectedObjects makes the grid reload the values and show them formatted
        /// again.
        /// </summary>
        private void onValueTextBox_Leave(object sender, System.EventArgs e)
        {
            if (this._valueBoxTextMemory != this._currentValueTextBox.Text)
            {
                this.SelectedObjects = this.SelectedObjects;
            }
        }

        private void onValueTextBox_Enter(object sender, System.EventArgs e)
        {
            if (this._currentValueTextBox == null)
            {
                return;
            }

            if (this._currentValueTextBox.ReadOnly)
            {
                return;
            }

            if (this.SelectedGridItem?.PropertyDescriptor != null && !this.isPropertyExpandable())
            {
                this.handleSelectedValueBox(this.SelectedGridItem.PropertyDescriptor);
            }
        }

        /// <summary>
        /// With a suffix of 'm', for example, text '12.5 m' ends with 'm', becomes '12.5 ' and
        /// TrimEnd leaves '12.5'. The length check leaves a text that is only the suffix, or
        /// shorter, unchanged.
        /// </summary>
        private void handleSelectedValueBox(PropertyDescriptor pd)
        {
            // If there is no unit attribute, there is no potential char to remove
            var attribute = pd.Attributes[typeof(UnitAttribute)] as UnitAttribute;
            var textToTrim = UnitTypeConverter.GetUnitSuffix(attribute);

            if (string.IsNullOrEmpty(textToTrim))
            {
                return;
            }

            var currentText = this._currentValueTextBox.Text;
            if (currentText.Length <= textToTrim.Length)
            {
                return;
            }

            // Removes potential char on value selection 
            var end = currentText.Substring(currentText.Length - textToTrim.Length);
            if (end == textToTrim)
            {
                this._currentValueTextBox.Text = currentText.Substring(0, currentText.Length - textToTrim.Length).TrimEnd();
            }
        }

        /// <summary>
        /// Gets the actual value box of the grid if possible.
        /// Should only return the correct value box for double, int, string and bool types, as of writing.
        /// </summary>
        private TextBox getValueTextBox()
        {
            // Reads the non-public 'gridView' field of PropertyGrid, then the non-public 'edit'
            // field of that object; a missing field or a non-TextBox value gives null.
            var publicVisibility = typeof(PropertyGrid)
                .GetField("gridView", BindingFlags.Instance | BindingFlags.NonPublic)
                ?.GetValue(this);

            var valueBox = publicVisibility?
                .GetType()?
                .GetField("edit", BindingFlags.Instance | BindingFlags.NonPublic)?
                .GetValue(publicVisibility);

            return valueBox as TextBox;
        }

        /// <summary>
        /// False when nothing is selected.
        /// </summary>
        private bool isPropertyExpandable()
        {
            return this.SelectedGridItem?.Expandable ?? false;
        }
    }
}
