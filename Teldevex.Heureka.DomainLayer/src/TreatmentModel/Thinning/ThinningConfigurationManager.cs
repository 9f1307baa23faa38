/*
 * Holds two thinning configurations for the editor: slot 0 for thinning and slot 1 for selection
 * felling. The parameterless constructor fills both with default old-Hugin selection parameters
 * taken from the default ThinningPerSpecies for each kind. The serialization constructor first
 * runs that constructor and then replaces both slots with stored values. Clone, equality, ToString
 * and the CreateRowsForAllSpecies helpers all work through the two properties over the same array.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.Design;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    [Serializable]
    [System.ComponentModel.Editor(typeof(HeurekaThinningConfigurationEditor), typeof(UITypeEditor))]
    public class ThinningConfigurationManager : UndoablePropertyChangedBase, ISerializable, ICloneable,
                                                IEquatable<ThinningConfigurationManager>
    {
        /// <summary>
        /// Fixed length two, and the index is the meaning: 0 is the thinning configuration and 1 is
        /// the selection felling configuration.
        /// </summary>
        private readonly ThinningConfiguration[] _tabs;

        public ThinningConfigurationManager()
        {
            _tabs = new ThinningConfiguration[2];
            _tabs[0] = new ThinningConfiguration();
            _tabs[1] = new ThinningConfiguration();

            ThinningPerSpecies defaultForThinning = ThinningPerSpecies.GetDefaultForThinning();
            ThinningPerSpecies defaultForSelection = ThinningPerSpecies.GetDefaultForSelection();

            setupForThinning(_tabs[0], 0, 0, defaultForThinning.AboveBelow, defaultForThinning.LargestSecondLargest,
                             defaultForThinning.SecondSmallestSmallest);

            setupForThinning(_tabs[1], 0, 0, defaultForSelection.AboveBelow, defaultForSelection.LargestSecondLargest,
                             defaultForSelection.SecondSmallestSmallest);
        }

        /// <summary>
        /// Applies the same values to both the first and the later parameter sets. The constructor
        /// passes 0 for the deciduous and spruce preferences.
        /// </summary>
        private void setupForThinning(ThinningConfiguration thinningConfiguration, double decidious, double spruce,
                                      double aboveBelow, double large, double small)
        {
            Action<SelectionControlParameters> update = x =>
            {
                x.ThinMoreDeciduousThanConifers = decidious;
                x.ThinMoreSpruceThanPine = spruce;
                x.ThinMoreFromAboveThanFromBelow = aboveBelow;
                x.ThinMoreLargeWithinLarge = large;
                x.ThinMoreLargeWithinSmall = small;
            };

            update(thinningConfiguration.OldHuginThinningParametersFirst);
            update(thinningConfiguration.OldHuginThinningParametersLater);
        }

        /// <summary>
        /// The version number is read but not checked. The keys must match those written by
        /// GetObjectData.
        /// </summary>
        public ThinningConfigurationManager(SerializationInfo info, StreamingContext context)
            : this()
        {
            // Any value stored under "Thinning" or "SelectionFelling" replaces the defaults set by
            // this().
            info.GetInt32("Version");

            _tabs[0] = (ThinningConfiguration) info.GetValue("Thinning", typeof(ThinningConfiguration));
            _tabs[1] = (ThinningConfiguration) info.GetValue("SelectionFelling", typeof(ThinningConfiguration));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", 1);
            info.AddValue("Thinning", ThinningConfiguration, typeof(ThinningConfiguration));
            info.AddValue("SelectionFelling", SelectionFellingConfiguration, typeof(ThinningConfiguration));
        }

        /// <summary>
        /// Uses the internal setters in an object initializer, so the defaults built by the
        /// parameterless constructor are replaced by clones of both configurations.
        /// </summary>
        public ThinningConfigurationManager Clone()
        {
            return new ThinningConfigurationManager
                   {
                       ThinningConfiguration = ThinningConfiguration.Clone(),
                       SelectionFellingConfiguration = SelectionFellingConfiguration.Clone()
                   };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public ThinningConfiguration ThinningConfiguration
        {
            get { return _tabs[0]; }
            internal set { _tabs[0] = value; }
        }

        public ThinningConfiguration SelectionFellingConfiguration
        {
            get { return _tabs[1]; }
            internal set { _tabs[1] = value; }
        }

        /// <summary>
        /// Replaces every row in all four lists (first and later thinning, for both configurations)
        /// with a single row covering every species group, including Unknown. The cast of form to
        /// double selects the ThinningPerSpecies constructor that takes a double.
        /// </summary>
        internal void CreateRowsForAllSpecies(int basalArea, int form)
        {
            clearAll();

            // The one spec object built here is added to all four lists.
            ThinningPerSpecies spec =
                new ThinningPerSpecies(
                    new KeySet<SpeciesEnumContainer>(
                        Enum.GetValues(typeof(SpeciesGroupCode))
                            .Cast<SpeciesGroupCode>()
                            .Select(g => new SpeciesEnumContainer(g))), basalArea, (double) form);

            AddThinningPerSpeciesToAll(spec);
        }

        /// <summary>
        /// Same as the other overload, but the row is built from the above/below and size
        /// preferences instead of a form value.
        /// </summary>
        internal void CreateRowsForAllSpecies(int basalArea, double abovebelow, double largestsecondlargest,
                                              double secondsmallestsmallest)
        {
            clearAll();

            ThinningPerSpecies spec =
                new ThinningPerSpecies(
                    new KeySet<SpeciesEnumContainer>(
                        Enum.GetValues(typeof(SpeciesGroupCode))
                            .Cast<SpeciesGroupCode>()
                            .Select(g => new SpeciesEnumContainer(g))), basalArea, abovebelow, largestsecondlargest,
                    secondsmallestsmallest);

            AddThinningPerSpeciesToAll(spec);
        }

        private void clearAll()
        {
            ThinningConfiguration.ThinningFirst.Clear();
            ThinningConfiguration.ThinningLater.Clear();
            SelectionFellingConfiguration.ThinningFirst.Clear();
            SelectionFellingConfiguration.ThinningLater.Clear();
        }

        private void AddThinningPerSpeciesToAll(ThinningPerSpecies spec)
        {
            ThinningConfiguration.ThinningFirst.Add(spec);
            ThinningConfiguration.ThinningLater.Add(spec);
            SelectionFellingConfiguration.ThinningFirst.Add(spec);
            SelectionFellingConfiguration.ThinningLater.Add(spec);
        }

        /// <summary>
        /// Returns false for null or for any other type. Otherwise it compares both configurations
        /// through the typed Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            ThinningConfigurationManager configManager = obj as ThinningConfigurationManager;

            if (configManager == null)
            {
                return false;
            }

            return Equals(configManager);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Thinning Configuration:")
                .Append(ThinningConfiguration)
                .AppendLine().AppendLine("Selection Felling Configuration:")
                .Append(SelectionFellingConfiguration);

            return sb.ToString();
        }

        /// <summary>
        /// Equal only when both the thinning and the selection felling configurations are equal.
        /// </summary>
        public bool Equals(ThinningConfigurationManager other)
        {
            return ThinningConfiguration.Equals(other.ThinningConfiguration) &&
                   SelectionFellingConfiguration.Equals(other.SelectionFellingConfiguration);
        }
    }
}
