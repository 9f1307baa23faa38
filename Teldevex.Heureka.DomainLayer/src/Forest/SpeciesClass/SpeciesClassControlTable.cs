/*
 * Holds the species class setting. Groups maps each species group code, by index from 1, to a
 * class index, while Names and Colors hold each class's label and color; only the first NumGroups
 * of them are in use. The constructor starts with one class per species code, and Clone gives a
 * copy with its own arrays. The array setters notify only when a different array is assigned, so
 * element writes, as done by the editor controls, do not pass through them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using System.Drawing.Design;
namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass
{
    [ControlTable(DefaultCategoryOnly = true, Category = ControlCategoryType.ControlCategory, AddAutomatically = true, UserEditable = false)]
    [Description("Species Classes")]
    public class SpeciesClassControlTable : ControlTable, ICloneable
    {
        /// <summary>
        /// Ten default colors. The constructor reads entry i - 1 for each species code i, so it
        /// needs Keys to have at most eleven entries.
        /// </summary>
        private static Color[] _defaultColors =
  {
            Color.Green, Color.DarkGreen, Color.LightGreen, Color.Yellow, Color.Red,
            Color.Purple, Color.Blue, Color.Brown, Color.Gray, Color.BlueViolet
        };

        /// <summary>
        /// All three arrays have one slot per entry of Keys. Slot 0 of _groups is not set by the
        /// constructor and is skipped by the editor and result loops, which start at 1.
        /// </summary>
        private int[] _groups = new int[SpeciesCollectionBase<double>.Keys.Length];
        private Color[] _colors = new Color[SpeciesCollectionBase<double>.Keys.Length];
        private string[] _names = new string[SpeciesCollectionBase<double>.Keys.Length];
        private Color _totalColor;
        private int _numGroups;

        /// <summary>
        /// Example: with four keys, codes 1, 2 and 3 go to classes 0, 1 and 2 (Groups is {0, 0, 1,
        /// 2}). Each class is named after its code and colored from the first three defaults, and
        /// NumGroups is 3.
        /// </summary>
        public SpeciesClassControlTable()
        {
            for (int i = 1; i < SpeciesCollectionBase<double>.Keys.Length; i++)
            {
                _groups[i] = i - 1;
                _colors[i - 1] = _defaultColors[i - 1];
                _names[i - 1] = ((SpeciesGroupCode)i).ToString();
            }
            _numGroups = SpeciesCollectionBase<double>.Keys.Length - 1;
            _totalColor = Color.Black;
        }

        [Description("Number of groups")]
        [Category("General")]
        public int NumGroups
        {
            get { return _numGroups; }
            set { ChangeProperty(ref _numGroups, value, "NumGroups"); }
        }

        public void UpdateNumOfSpeciesClassses(int newNumGroups)
        {
            if (newNumGroups < _numGroups)
            {
                _names[newNumGroups - 1] = _names[newNumGroups - 1] + _names[newNumGroups];                
                NumGroups = newNumGroups;
                for (int i = 0; i < _groups.Length; i++)
                {
                    if (_groups[i] >= _numGroups)
                    {
                        if(i > 1 && i != newNumGroups)                        
                            _names[_groups[i]] = _names[newNumGroups - 1] + i.ToString();                        
                        _groups[i] = _numGroups - 1;
                    }
                }
            }
            if (newNumGroups > _numGroups)
            {
                _names[newNumGroups - 1] = "new" + _names[_numGroups - 1];                
                NumGroups = newNumGroups;
            }
        }

        [Description("Total Color")]
        [Category("General")]
        [DefaultValue(-16777216)]
        public Color TotalColor
        {
            get { return _totalColor; }
            // Notifies with the old and new color only when the color actually changes.
            set
            {
                if (_totalColor != value)
                {
                    Color old = _totalColor;
                    _totalColor = value;
                    NotifyPropertyChanged(old, value, "TotalColor");
                }
            }
        }

        [Editor(typeof(SpeciesClassEditor), typeof(UITypeEditor))]
        public int[] Groups
        {
            get { return _groups; }
            // Compares by reference, so assigning the same array again raises nothing, even after
            // its elements were changed.
            set
            {
                if (value != _groups)
                {
                    int[] old = _groups;
                    _groups = value;
                    NotifyPropertyChanged(old, value, "Groups");
                }
            }
        }

        [Editor(typeof(SpeciesClassEditor), typeof(UITypeEditor))]
        public Color[] Colors
        {
            get { return _colors; }
            set
            {
                if (value != _colors)
                {
                    Color[] old = _colors;
                    _colors = value;
                    NotifyPropertyChanged(old, value, "Colors");
                }
            }
        }

        [Editor(typeof(SpeciesClassEditor), typeof(UITypeEditor))]
        public string[] Names
        {
            get { return _names; }
            set
            {
                if (value != _names)
                {
                    string[] old = _names;
                    _names = value;
                    NotifyPropertyChanged(old, value, "Names");
                }
            }
        }

        /// <summary>
        /// MemberwiseClone shares the arrays, so each one is cloned afterwards to keep edits on the
        /// copy from reaching the original. Copying the elements as is is enough because they are
        /// ints, Colors and immutable strings. ClearEventHandlers runs on the copy only, leaving
        /// the original untouched.
        /// </summary>
        public SpeciesClassControlTable Clone()
        {
            SpeciesClassControlTable other = (SpeciesClassControlTable)MemberwiseClone();
            other.ClearEventHandlers();
            other._groups = (int[])_groups.Clone();
            other._colors = (Color[])_colors.Clone();
            other._names = (string[])_names.Clone();
            return other;
        }

        #region ICloneable Members

        /// <summary>
        /// Explicit interface member that returns the typed Clone result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion


        public override int GetLatestVersion()
        {
            return 1;
        }

    }
}
