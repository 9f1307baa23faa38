/*
 * One row of a thinning configuration: the species it covers, its priority when several rows name
 * the same species, the share (percent) of the stand's target basal area it keeps, and how its
 * thinning is shaped: the relative diameter of the older Heureka model, or the above/below and
 * class weights of the Hugin model (each from -1 to 1). The default rows cover every species
 * group: thinning removes in proportion to basal area, selection felling from above.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    /// <summary>
    /// Serializes a Version entry plus one positional stream, in the order of the fields below.
    /// Equals compares the species as a set, so their order does not matter.
    /// </summary>
    [Serializable]
    public class ThinningPerSpecies : UndoablePropertyChangedBase, ISerializable, ICloneable, IThinningConfigurationSpecies,
                                      IEquatable<ThinningPerSpecies>
    {
        private KeySet<SpeciesEnumContainer> _speciesSet;
        /// <summary>
        /// Defaults: priority 1, 100 % of the basal area, a relative diameter of 1.0, and all three
        /// Hugin weights at 0.
        /// </summary>
        private int _priority = 1;
        private int _basalArea = 100;
        private double _relativeDiameter = 1.0;
        private double _aboveBelow;
        private double _largestSecondLargest;
        private double _secondSmallestSmallest;

        /// <summary>
        /// Starts with an empty species set rather than null, since Clone, Equals and serialization
        /// all read the set.
        /// </summary>
        public ThinningPerSpecies()
        {
            _speciesSet = new KeySet<SpeciesEnumContainer>();
        }

        /// <summary>
        /// The Heureka-model form. The Hugin weights stay 0 and the priority stays 1.
        /// </summary>
        public ThinningPerSpecies(KeySet<SpeciesEnumContainer> speciesSet, int basalArea, double relativeDiameter)
        {
            _speciesSet = speciesSet;
            _basalArea = basalArea;
            _relativeDiameter = relativeDiameter;
        }

        /// <summary>
        /// The Hugin-model form. The relative diameter stays at its default of 1.0 and the priority
        /// stays 1.
        /// </summary>
        public ThinningPerSpecies(KeySet<SpeciesEnumContainer> speciesSet, int basalArea, double aboveBelow,
                                  double largestSecondLargest, double secondSmallestSmallest)
        {
            _speciesSet = speciesSet;
            _basalArea = basalArea;
            _aboveBelow = aboveBelow;
            _largestSecondLargest = largestSecondLargest;
            _secondSmallestSmallest = secondSmallestSmallest;
        }

        /// <summary>
        /// The Version entry is read and ignored. The stream is read in the same order that
        /// GetObjectData writes it: species list, priority, basal area, then the four doubles.
        /// </summary>
        public ThinningPerSpecies(SerializationInfo info, StreamingContext context)
        {
            info.GetInt32("Version");
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                _speciesSet = new KeySet<SpeciesEnumContainer>(reader.ReadList<SpeciesEnumContainer>());
                _priority = reader.ReadInt32();
                _basalArea = reader.ReadInt32();
                _relativeDiameter = reader.ReadDouble();
                _aboveBelow = reader.ReadDouble();
                _largestSecondLargest = reader.ReadDouble();
                _secondSmallestSmallest = reader.ReadDouble();
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", 1);
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write<SpeciesEnumContainer>(_speciesSet);
                writer.Write(_priority);
                writer.Write(_basalArea);
                writer.Write(_relativeDiameter);
                writer.Write(_aboveBelow);
                writer.Write(_largestSecondLargest);
                writer.Write(_secondSmallestSmallest);
                writer.AddToInfo(info);
            }
        }

        /// <summary>
        /// Covers every species group except Unknown, at 100 %, with all three Hugin weights at 0.
        /// </summary>
        public static ThinningPerSpecies GetDefaultForThinning()
        {
            return new ThinningPerSpecies(allSpeciesGroups(), 100, 0.0, 0.0, 0.0);
        }

        public static ThinningPerSpecies GetDefaultForSelection()
        {
            // Sets AboveBelow to 1.0, the top of its -1 to 1 range; the other weights stay 0.
            return new ThinningPerSpecies(allSpeciesGroups(), 100, 1.0, 0.0, 0.0);
        }

        private static KeySet<SpeciesEnumContainer> allSpeciesGroups()
        {
            // Enumerates every SpeciesGroupCode value except Unknown, so a group added to the enum
            // is included in both default rows without any change here.
            return new KeySet<SpeciesEnumContainer>(Enum.GetValues(typeof(SpeciesGroupCode)).Cast<SpeciesGroupCode>()
                .Where(g => g != SpeciesGroupCode.Unknown).Select(g => new SpeciesEnumContainer(g)));
        }

        public KeySet<SpeciesEnumContainer> SpeciesSet
        {
            get { return _speciesSet; }
            set { ChangeProperty(ref _speciesSet, value, "SpeciesSet"); }
        }

        public int Priority
        {
            get { return _priority; }
            set { ChangeProperty(ref _priority, value, "Priority"); }
        }

        /// <summary>
        /// Percent of the stand's basal area after thinning that this row keeps.
        /// </summary>
        public int BasalArea
        {
            get { return _basalArea; }
            set { ChangeProperty(ref _basalArea, value, "BasalArea"); }
        }

        /// <summary>
        /// Returns the same value as BasalArea. For example, with a stand target of 15 m²/ha after
        /// thinning, a row at 60 keeps 9 m²/ha.
        /// </summary>
        public int GetTargetValue => _basalArea;

        public double RelativeDiameter
        {
            get { return _relativeDiameter; }
            set { ChangeProperty(ref _relativeDiameter, value, "RelativeDiameter"); }
        }

        public double AboveBelow
        {
            get { return _aboveBelow; }
            set { ChangeProperty(ref _aboveBelow, value, "AboveBelow"); }
        }

        public double LargestSecondLargest
        {
            get { return _largestSecondLargest; }
            set { ChangeProperty(ref _largestSecondLargest, value, "LargestSecondLargest"); }
        }

        public double SecondSmallestSmallest
        {
            get { return _secondSmallestSmallest; }
            set { ChangeProperty(ref _secondSmallestSmallest, value, "SecondSmallestSmallest"); }
        }

        public ThinningPerSpecies Clone()
        {
            // MemberwiseClone copies the numeric fields by value but shares the species set. The
            // set is therefore replaced below with a new KeySet holding the same species, so
            // editing one row's species leaves the other row unchanged.
            var clone = (ThinningPerSpecies)MemberwiseClone();
            clone.ClearEventHandlers();
            clone._speciesSet = new KeySet<SpeciesEnumContainer>(_speciesSet);
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(ThinningPerSpecies other)
        {
            // SetEquals ignores order and duplicates in the species. Every numeric field must also
            // match, and the doubles use double.Equals.
            return other != null && _speciesSet.SetEquals(other._speciesSet) && _priority == other._priority &&
                   _basalArea == other._basalArea && _relativeDiameter.Equals(other._relativeDiameter) &&
                   _aboveBelow.Equals(other._aboveBelow) && _largestSecondLargest.Equals(other._largestSecondLargest) &&
                   _secondSmallestSmallest.Equals(other._secondSmallestSmallest);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ThinningPerSpecies);
        }

        public override int GetHashCode()
        {
            // Leaves out the species set, so rows that differ only in species share a hash. For
            // example, priority 1 with basal area 100 gives 1 ^ 100 = 101.
            return _priority ^ _basalArea;
        }

        public override string ToString()
        {
            return string.Format("{0}: priority {1}, basal area {2} %, relative diameter {3}, above/below {4}, largest/second largest {5}, second smallest/smallest {6}",
                _speciesSet, _priority, _basalArea, _relativeDiameter, _aboveBelow, _largestSecondLargest, _secondSmallestSmallest);
        }
    }
}
