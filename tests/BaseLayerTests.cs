/*
 * Unit tests for the base layer's helpers, written as xUnit facts that call each helper directly
 * and check its results. They cover numeric helpers (clamping, interpolation, probabilities, unit
 * factors), a Weibull diameter-class split, chunking and a parallel runner, a set key, XML and
 * binary serialization round trips, culture-aware type converters, and several Windows Forms
 * pieces (a numeric grid, a progress dialog, wizard page states, a text dialog and message box
 * captions). The forms tests drive real controls by clicking buttons found by their text or dialog
 * result. Tests that change process-wide state (the current culture, the message box manager's
 * captions) put it back in a finally block so that later tests see the defaults again. The closing
 * test stores values in a configuration store whose name is unique for each run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.Collections;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.GenericComponents;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Xunit;

namespace PlanStart.Tests
{
    // The base layer's rules: HMath, KeySet, the serialization writer/reader pair, the
    // converters that the property grids and models rest on, the wizards' page states and the
    // message boxes' captions.
    public class BaseLayerTests
    {
        [Fact]
        public void HMath_ClampsInterpolatesAndCombines()
        {
            // MinMax takes the lower bound, the value and the upper bound: 1.4 is cut down to 1
            // and -3 is raised to 0, and the float overload clamps the same way.
            Assert.Equal(1.0, HMath.MinMax(0, 1.4, 1));
            Assert.Equal(0, HMath.MinMax(0, -3, 10));
            Assert.Equal(0.5f, HMath.MinMax(0f, 0.5f, 1f));

            // Two dates: the earlier one, and a missing date is passed over.
            var a = new DateTime(2012, 1, 1);
            var b = new DateTime(2015, 1, 1);
            // Min and Max take nullable values, so a null can be passed and a null can come back.
            Assert.Equal(a, HMath.Min<DateTime>(b, a));
            Assert.Equal(b, HMath.Max<DateTime>(null, b));
            Assert.Null(HMath.Min<DateTime>(null, null));

            // The last argument clamps the fraction: 10 + 0.3 × (20 − 10) = 13, while 1.5 is cut
            // to 1 and gives 20.
            Assert.Equal(13.0, HMath.InterpolateLinear(10, 20, 0.3, true), 9);
            Assert.Equal(20.0, HMath.InterpolateLinear(10, 20, 1.5, true), 9);
            // Without clamping the fraction runs past the end: 10 + 1.5 × 10 = 25.
            Assert.Equal(25.0, HMath.InterpolateLinear(10, 20, 1.5, false), 9);
            // A 5-year change cut to 3 years: 0 + 500 × 3 / 5 = 300.
            Assert.Equal(300f, HMath.InterpolateLinear(0f, 500f, 5.0, 3.0), 3);
            // Interpolates between the array's entries at indexes 1 and 2: halfway from 10 to 20
            // is 15.
            Assert.Equal(15f, HMath.InterpolateLinear(new[] { 0f, 10f, 20f }, 1, 2, 0.5f), 3);
            // A 5-year period cut to 3 keeps three fifths of its change; an age grows by the years.
            Assert.Equal(16f, HMath.InterpolateLinear(new System.Collections.ObjectModel.ReadOnlyCollection<float>(new[] { 10f, 20f }), 0, 1, 5f, 3f), 3);
            // With false the 3 of 5 years scale the change: 1 + (2 − 1) × 3 / 5 = 1.6.
            Assert.Equal(1.6, HMath.InterpolateLinear(1.0, 2.0, 5, 3, false), 9);
            // With true the age grows by the 3 years, 45 + 3 = 48.
            Assert.Equal(48.0, HMath.InterpolateLinear(45.0, 50.0, 5, 3, true), 9);

            // Points on a line give the line, and the ends bound the curve.
            Assert.Equal(13f, HMath.InterpolateNonLinearWithinBounds(10f, 20f, 30f, 10f, 3f), 3);
            // At zero the result is the first value, 10.
            Assert.Equal(10f, HMath.InterpolateNonLinearWithinBounds(10f, 20f, 30f, 10f, 0f), 3);
            // The middle value 40 lies above both ends, yet the result stays between 10 and 20.
            Assert.InRange(HMath.InterpolateNonLinearWithinBounds(10f, 40f, 20f, 10f, 9f), 10f, 20f);

            // Independent events: 1 − (1 − 0.1) × (1 − 0.2) = 1 − 0.72 = 0.28; the float overload
            // agrees to six places.
            Assert.Equal(0.28, HMath.CombinedProbability(0.1, 0.2), 9);
            Assert.Equal(0.28, HMath.CombinedProbability(new[] { 0.1f, 0.2f }), 6);
            // With no probabilities the combined probability is 0.
            Assert.Equal(0.0, HMath.CombinedProbability(new double[0]), 9);

            // The trailing zero of 2.50 is not counted, so one decimal is left; a whole number has
            // none.
            Assert.Equal(1, HMath.Decimals(2.50m));
            Assert.Equal(0, HMath.Decimals(3m));
            // cm to m multiplies by 0.01, a unit to itself by 1, and a pair of units that cannot
            // be converted into each other throws.
            Assert.Equal(0.01, HMath.UnitConvertFactor("cm", "m"), 12);
            Assert.Equal(1.0, HMath.UnitConvertFactor("m2ha", "m2ha"));
            Assert.Throws<ArgumentException>(() => HMath.UnitConvertFactor("cm", "ha"));
        }

        [Fact]
        public void Weibull_ClassesShareTheTreesBetweenThePercentiles()
        {
            // As the established-stand tree simulator builds it: shape 3, scale 200, equal x steps.
            var weibull = new Weibull(100, 5, new Weibull.WeibullParameters(3, 200, 0), Weibull.SimulatonType.EqualXintervals);
            // All five classes are kept when there are enough trees.
            Assert.Equal(5, weibull.NumberOfIntervals);
            // The distribution's outer 5 % at each end are left out: the cumulative value at the
            // lowest percentile is 0.05 and at the highest 0.95.
            Assert.Equal(0.05, weibull.CumulativeFValue(weibull.MinPercentile), 9);
            Assert.Equal(0.95, weibull.CumulativeFValue(weibull.MaxPercentile), 9);
            // The class counts add up to all the trees; the class middles rise between the percentiles.
            Assert.Equal(100.0, weibull.GetNumberOfObservations().Sum(), 9);
            var middles = weibull.GetXFromClassMiddle();
            Assert.True(middles.Zip(middles.Skip(1), (a, b) => a < b).All(rising => rising));
            Assert.InRange(middles[0], weibull.MinPercentile, weibull.MaxPercentile);
            Assert.InRange(middles[4], weibull.MinPercentile, weibull.MaxPercentile);
            // Fewer trees than classes: one class per whole tree.
            var few = new Weibull(2.4, 5, new Weibull.WeibullParameters(3, 200), Weibull.SimulatonType.EqualXintervals);
            // 2.4 trees make two classes, the whole trees, yet the class counts still add up to
            // the full 2.4.
            Assert.Equal(2, few.NumberOfIntervals);
            Assert.Equal(2.4, few.GetNumberOfObservations().Sum(), 9);
            // Below zero the cumulative value is 0.
            Assert.Equal(0.0, weibull.CumulativeFValue(-1));
        }

        [Fact]
        public void Splitter_ChunksInSourceOrder()
        {
            // As the IN lists are cut: 250 ids in chunks of 100, 100 and 50.
            var chunks = Enumerable.Range(0, 250).Select(i => Guid.NewGuid()).Split(100).ToList();
            // The chunks keep the source order and only the last chunk is short: 250 = 100 + 100 +
            // 50.
            Assert.Equal(new[] { 100, 100, 50 }, chunks.Select(c => c.Count));
            // A list that fits in one chunk comes back itself; a dictionary is cut by its pairs.
            var few = new List<int> { 1, 2, 3 };
            // Assert.Same shows that no copy is made when everything fits in one chunk.
            Assert.Same(few, few.Split(5).Single());
            var pairs = Enumerable.Range(0, 5).ToDictionary(i => i, i => i * i);
            // Five pairs in chunks of two: 2, 2 and 1.
            Assert.Equal(new[] { 2, 2, 1 }, pairs.Split(2).Select(d => d.Count));
            // A chunk size of zero is refused; ToList inside the lambda runs the split so that the
            // check is reached even if the split is deferred.
            Assert.Throws<ArgumentException>(() => few.Split(0).ToList());
        }

        [Fact]
        public void RunInParallelAsync_RunsEveryItemUntilOneCancels()
        {
            // Ten items, each added to a concurrent bag because the items can run on several
            // threads at once.
            var items = Enumerable.Range(0, 10).ToList();
            var done = new System.Collections.Concurrent.ConcurrentBag<int>();
            // No item cancels, so the result is false and every item ran once; done is sorted
            // before comparing because the bag's order is not fixed.
            Assert.False(items.RunInParallelAsync(async (i, cancel) => { await Task.Yield(); done.Add(i); }, 3, 2).Result);
            Assert.Equal(items, done.OrderBy(i => i));
            // One at a time: the first item cancels, so no other starts.
            done = new System.Collections.Concurrent.ConcurrentBag<int>();
            // Item 0 calls cancel before it yields, the result is true, and the bag holds only
            // item 0.
            Assert.True(items.RunInParallelAsync(async (i, cancel) => { done.Add(i); if (i == 0) cancel(); await Task.Yield(); }, 1, 3).Result);
            Assert.Equal(new[] { 0 }, done);
        }

        /// <summary>
        /// A small enum used as the key type for the KeySet tests.
        /// </summary>
        private enum Species { Pine, Spruce, Birch }

        [Fact]
        public void KeySet_EqualWhateverTheOrder()
        {
            var first = new KeySet<Species>(new[] { Species.Pine, Species.Spruce });
            var second = new KeySet<Species>(Species.Spruce);
            second.Add(Species.Pine);

            // Sets built in different orders are equal and give the same hash code, so either one
            // finds the other's entry in a dictionary.
            Assert.Equal(first, second);
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
            // A subset is not equal to the whole set.
            Assert.NotEqual(first, new KeySet<Species>(Species.Pine));

            var settings = new Dictionary<KeySet<Species>, string> { { first, "conifers" } };
            Assert.Equal("conifers", settings[second]);

            // The clone is separate: adding Birch to it leaves the original with its two members.
            var clone = first.Clone();
            clone.Add(Species.Birch);
            Assert.Equal(2, first.Count);
            // ToString joins the members with ", ".
            Assert.Equal("Pine, Spruce", first.ToString());
        }

        [Fact]
        public void DictionarySerializable_XmlSerializerWritesWhatItReadsBack()
        {
            // Keys are new Guids, so each run checks a different pair of keys.
            var distribution = new DictionarySerializable<Guid, double> { { Guid.NewGuid(), 0.25 }, { Guid.NewGuid(), 0.75 } };
            var serializer = new XmlSerializer(typeof(DictionarySerializable<Guid, double>));
            var text = new StringWriter();
            // XmlSerializer needs the type's own XML handling to write and read the pairs, since
            // it cannot write a plain dictionary.
            serializer.Serialize(text, distribution);

            var read = (DictionarySerializable<Guid, double>)serializer.Deserialize(new StringReader(text.ToString()));

            // The read dictionary holds the same pairs; changing one value in it makes the two
            // unequal, which shows that reading built a separate dictionary.
            Assert.Equal(distribution, read);
            read[read.Keys.First()] = 0.5;
            Assert.NotEqual(distribution, read);
            // An empty root element reads as an empty dictionary rather than null.
            Assert.Empty((DictionarySerializable<Guid, double>)serializer.Deserialize(new StringReader(
                "<DictionarySerializableOfGuidDouble />")));
        }

        [Fact]
        public void GISHelpers_SwedishGridsAndLatitudeAgree()
        {
            // On the grids' central meridians (15 E for SWEREF 99 TM, 15 48' 29.8" E on RT90's own
            // datum for RT90 2.5 gon V, some 200 m from WGS84 there) the easting is the false easting.
            Assert.Equal(500000, GISHelpers.Sweref99TMFromFromLongLat(15, 59.3293).X, 0);
            // The RT90 easting is allowed 250 m either side, to cover the datum difference the
            // comment above gives.
            Assert.InRange(GISHelpers.Rt9025gonVFromFromLongLat(15.808278, 59.3293).X, 1500000 - 250, 1500000 + 250);

            // Stockholm, east of both meridians: north about 6580 km in both grids, and RT90 to
            // SWEREF 99 TM lands where longitude/latitude to SWEREF 99 TM does.
            var sweref = GISHelpers.Sweref99TMFromFromLongLat(18.0686, 59.3293);
            var rt90 = GISHelpers.Rt9025gonVFromFromLongLat(18.0686, 59.3293);
            // Stockholm lies east of both central meridians, so both eastings are above the false
            // easting.
            Assert.InRange(sweref.X, 600000, 700000);
            Assert.InRange(sweref.Y, 6570000, 6590000);
            Assert.InRange(rt90.X, 1600000, 1700000);
            Assert.InRange(rt90.Y, 6570000, 6590000);
            // Converting the RT90 point to SWEREF 99 TM must land within 1 m of the direct
            // conversion.
            var fromRt90 = GISHelpers.Sweref99TMFromRT9025gonV(rt90);
            Assert.InRange(fromRt90.X, sweref.X - 1, sweref.X + 1);
            Assert.InRange(fromRt90.Y, sweref.Y - 1, sweref.Y + 1);
            // Going back from the SWEREF 99 TM point gives the latitude again to four decimals.
            Assert.Equal(59.3293, GISHelpers.LatitudeFromSweref99TMCoordinate(sweref.X, sweref.Y), 4);
        }

        [Fact]
        public void SerializationWriter_WhatItWritesTheReaderReadsBack()
        {
            // The round trip covers reference, value, null, collection and boxed values in one
            // stream.
            var guid = Guid.NewGuid();
            var date = new DateTime(2020, 5, 17, 12, 30, 0);
            var info = new SerializationInfo(typeof(BaseLayerTests), new FormatterConverter());

            // Each value is written in order with no names, so the reader must read the same types
            // in the same order.
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write("name");
                // A null string and a null collection are written as such, and the reader returns
                // null for them.
                writer.Write((string)null);
                writer.Write(42);
                writer.Write(2.5);
                writer.Write(guid);
                writer.Write(date);
                writer.Write(new byte[] { 1, 2, 3 });
                writer.Write<double>(new List<double> { 1.5, 2.5 });
                writer.Write(null as ICollection<int>);
                // A dictionary with object values can hold an int, a string and a null.
                writer.Write<string, object>(new Dictionary<string, object> { { "a", 1 }, { "b", "text" }, { "c", null } });
                // WriteObject writes a boxed value, and ReadObject returns the same value with its
                // type: an enum member and a long, not an int.
                writer.WriteObject(Species.Spruce);
                writer.WriteObject(7L);
                // A KeySet is written as a plain collection; it is read back below with ReadList
                // and rebuilt.
                writer.Write<Species>(new KeySet<Species>(Species.Birch));
                // AddToInfo puts the written data into the SerializationInfo under the name
                // "data", which GetReader reads.
                writer.AddToInfo(info, "data");
            }

            using (var reader = SerializationReader.GetReader(info, "data"))
            {
                Assert.Equal("name", reader.ReadString());
                Assert.Null(reader.ReadString());
                Assert.Equal(42, reader.ReadInt32());
                Assert.Equal(2.5, reader.ReadDouble());
                Assert.Equal(guid, reader.ReadGuid());
                Assert.Equal(date, reader.ReadDateTime());
                Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadByteArray());
                Assert.Equal(new[] { 1.5, 2.5 }, reader.ReadList<double>());
                Assert.Null(reader.ReadList<int>());
                var dictionary = reader.ReadDictionary<string, object>();
                Assert.Equal(1, dictionary["a"]);
                Assert.Equal("text", dictionary["b"]);
                Assert.Null(dictionary["c"]);
                Assert.Equal(Species.Spruce, reader.ReadObject());
                Assert.Equal(7L, reader.ReadObject());
                Assert.Equal(new KeySet<Species>(Species.Birch), new KeySet<Species>(reader.ReadList<Species>()));
                // Eof is true once every written value has been read.
                Assert.True(reader.Eof());
            }
        }

        // A file holding a type that is neither the program's nor a plain framework one (here a
        // DataTable) is refused when Serializer loads it, as project and model files are loaded.
        [Fact]
        public void Serializer_RefusesAFileHoldingATypeOutsideTheProgram()
        {
            // A temporary file is used so that Load reads a real file, as it does for project and
            // model files.
            string file = Path.GetTempFileName();
            try
            {
                using (var stream = File.Create(file))
                    new BinaryFormatter().Serialize(stream, new List<object> { "Stands", new DataTable("Stands") });
                // The list itself is a framework type; it is the DataTable inside it that makes
                // the load fail.
                Assert.Throws<SerializationException>(() => Serializer<List<object>>.Load(file));
            }
            finally
            {
                // The temporary file is removed whether or not the load threw.
                File.Delete(file);
            }
        }

        /// <summary>
        /// Gives texts for two of the enum members and null for every other name; each name is the
        /// enum's type name, an underscore and the member name.
        /// </summary>
        private class TextResources : ResourceManager
        {
            public override string GetString(string name, CultureInfo culture) =>
                name == "Treatment_Thinning" ? "Gallring" : name == "Treatment_FinalFelling" ? "Slutavverkning" : null;
        }

        /// <summary>
        /// Binds the Treatment enum to the resources above, so that TypeDescriptor finds resource
        /// texts for it through the attribute.
        /// </summary>
        private class TreatmentConverter : ResourceEnumConverter
        {
            public TreatmentConverter() : base(typeof(Treatment), new TextResources()) { }
        }

        /// <summary>
        /// A flags enum: None is zero, and the others are separate bits that can be combined.
        /// </summary>
        [Flags]
        [TypeConverter(typeof(TreatmentConverter))]
        private enum Treatment { None = 0, Thinning = 1, FinalFelling = 2, Cleaning = 4 }

        [Fact]
        public void ResourceEnumConverter_TextsFromResources()
        {
            // The static ConvertToString finds the converter through the enum's TypeConverter
            // attribute.
            Assert.Equal("Gallring", ResourceEnumConverter.ConvertToString(Treatment.Thinning));
            // No resource: the name. A combination: the texts of its flags.
            Assert.Equal("Cleaning", ResourceEnumConverter.ConvertToString(Treatment.Cleaning));
            // A combination is shown as its flags' texts joined with ", ".
            Assert.Equal("Gallring, Slutavverkning", ResourceEnumConverter.ConvertGenericToString(Treatment.Thinning | Treatment.FinalFelling));

            var converter = TypeDescriptor.GetConverter(typeof(Treatment));
            // Reading accepts the resource texts, and a mix of a resource text and a plain member
            // name gives the combined flags.
            Assert.Equal(Treatment.FinalFelling, converter.ConvertFromString("Slutavverkning"));
            Assert.Equal(Treatment.Thinning | Treatment.Cleaning, converter.ConvertFromString("Gallring, Cleaning"));

            // GetValues lists all four members, None included, in declaration order, so index 1 is
            // Thinning and index 2 is FinalFelling, whose key is 2.
            var values = ResourceEnumConverter.GetValues(typeof(Treatment));
            Assert.Equal(4, values.Count);
            Assert.Equal("Gallring", values[1].Value);
            Assert.Equal(2.0, Convert.ToDouble(values[2].Key));
        }

        /// <summary>
        /// A model with one flags property, shown through FlagsEnumConverter as one row per flag.
        /// </summary>
        private class Plan
        {
            /// <summary>
            /// The converter is set on the property, not on the enum, so it is reached through the
            /// property descriptor.
            /// </summary>
            [TypeConverter(typeof(FlagsEnumConverter))]
            public Treatment Treatments { get; set; } = Treatment.Thinning | Treatment.Cleaning;
        }

        [Fact]
        public void FlagsEnumConverter_OneRowPerFlagMakesTheValue()
        {
            var plan = new Plan();
            var property = TypeDescriptor.GetProperties(plan)["Treatments"];
            var converter = property.Converter;
            Assert.True(converter.GetPropertiesSupported());
            // None (zero) has no row; each row tells whether its flag is set.
            var rows = converter.GetProperties(null, plan.Treatments, null).Cast<PropertyDescriptor>().ToList();
            // Rows come in declaration order, named after the flags.
            Assert.Equal(new[] { "Thinning", "FinalFelling", "Cleaning" }, rows.Select(r => r.Name));
            // Each row's value is whether its flag is set in the current value, Thinning |
            // Cleaning.
            Assert.Equal(new object[] { true, false, true }, rows.Select(r => r.GetValue(plan.Treatments)));
            // The grid makes the new value from the rows, as it does for a Point.
            Assert.True(converter.GetCreateInstanceSupported());
            var values = new System.Collections.Hashtable { { "Thinning", false }, { "FinalFelling", true }, { "Cleaning", true } };
            // The new value is the OR of the flags whose rows are true; Thinning is false here, so
            // it is dropped.
            Assert.Equal(Treatment.FinalFelling | Treatment.Cleaning, converter.CreateInstance(null, values));
        }

        [Fact]
        public void PercentTypeConverter_FractionsAsPercent()
        {
            var converter = new PercentTypeConverter();
            var culture = CultureInfo.InvariantCulture;
            // Fractions are shown as percentages with a space before the sign; 0.075 becomes "7.5
            // %" under the invariant culture's decimal point.
            Assert.Equal("75 %", converter.ConvertTo(null, culture, 0.75, typeof(string)));
            Assert.Equal("7.5 %", converter.ConvertTo(null, culture, 0.075f, typeof(string)));
            Assert.Equal(0.75, (double)converter.ConvertFrom(null, culture, "75 %"), 12);
            // Text without a percent sign is also read as a percentage: "30" gives 0.3.
            Assert.Equal(0.3, (double)converter.ConvertFrom(null, culture, "30"), 12);
            Assert.Throws<FormatException>(() => converter.ConvertFrom(null, culture, "many"));
            // PercentStringToFraction is the non-throwing form: it returns false for text that is
            // not a number and for null.
            Assert.True(PercentTypeConverter.PercentStringToFraction("40 %", out double fraction));
            Assert.Equal(0.4, fraction, 12);
            Assert.False(PercentTypeConverter.PercentStringToFraction("many", out fraction));
            Assert.False(PercentTypeConverter.PercentStringToFraction(null, out fraction));
        }

        [Fact]
        public void ANumberPastedWithAGroupMarkAndADecimalPointIntoANumericGridUnderACommaDecimalCultureKeepsItsValue()
        {
            // A number copied as "1,234.5" and pasted where the decimal mark is a comma and the
            // group mark a dot reads as 1234.5.
            var saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The culture applies to the whole thread, so it is put back in the finally block for
            // the tests that run after.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Without the new-row line the grid has only the one row added below.
                using (var grid = new HeurekaNumericEditingDataGridView { AllowUserToAddRows = false })
                {
                    grid.Columns.Add(new DataGridViewTextBoxColumn { ValueType = typeof(double) });
                    grid.Rows.Add();
                    // Under de-DE the dot is the group mark and the comma the decimal mark, so the
                    // pasted text has the marks the other way round to this culture.
                    grid.Paste("1,234.5");
                    Assert.Equal(1234.5, Convert.ToDouble(grid.Rows[0].Cells[0].Value));
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        /// <summary>
        /// An item for the binding list, found through the named property.
        /// </summary>
        private class Named
        {
            public string SpecialName { get; set; }
        }

        [Fact]
        public void ExtendedBindingList_FindsByPropertyAndTellsOfChanges()
        {
            var cliques = new Named { SpecialName = "Cliques" };
            var list = new ExtendedBindingList<Named> { new Named { SpecialName = "HarvestClusters" }, cliques };
            // Find compares the named property with the given value and returns the matching item,
            // or null when none matches.
            Assert.Same(cliques, list.Find("SpecialName", "Cliques"));
            Assert.Null(list.Find("SpecialName", "TreatmentUnits"));

            var changes = new List<ListChangedEventArgs>();
            // Records every change event that the list raises.
            list.ListChanged += (s, e) => changes.Add(e);
            // Changed raises ItemChanged for an item in the list, with its index, 1; for an item
            // not in the list no event is raised, which Single shows.
            list.Changed(cliques);
            list.Changed(new Named());
            Assert.Equal(ListChangedType.ItemChanged, changes.Single().ListChangedType);
            Assert.Equal(1, changes.Single().NewIndex);
        }

        /// <summary>
        /// A long-running operation whose steps are set by each test: Step is asked at each step
        /// and Steps records the step where the work stopped.
        /// </summary>
        private class Operation : LongRunningOperationBase
        {
            public Func<int, bool> Step;
            public int Steps;

            public override int NumberOfBigSteps => 2;

            public override void DoWork()
            {
                // Reports a status text before the steps begin.
                OnStatusChanged("Reading", 3);
                for (Steps = 0; Steps < 1000; Steps++)
                {
                    // The work stops when Step returns true or when OnProgressChanged returns
                    // true, which happens once the dialog has been cancelled.
                    if (Step(Steps) || OnProgressChanged())
                        return;
                }
            }
        }

        [Fact]
        public void ProgressForm_EndsWithTheOperation()
        {
            // A failure closes the dialog with Abort and hands the exception on.
            var failing = new Operation { Step = i => i == 2 ? throw new InvalidOperationException("disk full") : false };
            using (var form = new ProgressForm(failing))
            {
                // The exception thrown at step 2 ends the dialog with Abort and is kept in Error.
                Assert.Equal(DialogResult.Abort, form.ShowDialog());
                Assert.Equal("disk full", form.Error.Message);
            }

            // Cancel stops the work at its next step.
            ProgressForm shown = null;
            var cancelled = new Operation
            {
                Step = i =>
                {
                    // At step 5 the dialog's only button is clicked through Invoke, on the form's
                    // thread.
                    if (i == 5)
                        shown.Invoke(new Action(() => shown.Controls.OfType<Button>().Single().PerformClick()));
                    // Step returns false here, so it is OnProgressChanged in the same step that
                    // sees the cancel, and the loop leaves with Steps at 5.
                    return false;
                }
            };
            using (shown = new ProgressForm(cancelled))
            {
                Assert.Equal(DialogResult.Cancel, shown.ShowDialog());
                Assert.Equal(5, cancelled.Steps);
                // A cancel is not an error, so Error stays null.
                Assert.Null(shown.Error);
            }

            // Step returns true at step 10, so the work ends by itself and the dialog closes with
            // OK.
            var done = new Operation { Step = i => i == 10 };
            using (var form = new ProgressForm(done))
                Assert.Equal(DialogResult.OK, form.ShowDialog());
        }

        /// <summary>
        /// The first wizard state: it has no previous state, so Back is not allowed, and Next waits
        /// until NameGiven is set.
        /// </summary>
        private class NamePage : PageStateBase
        {
            private readonly WizardPage _page;
            public bool NameGiven;

            public NamePage(WizardHelper helper, WizardPage page) : base(helper, null)
            {
                _page = page;
            }

            /// <summary>
            /// Sets the state that Next moves to; it is set after both states exist, since the last
            /// state needs this one as its previous state.
            /// </summary>
            public PageStateBase Following { set { NextState = value; } }
            public override WizardPage Page => _page;
            /// <summary>
            /// Both the page's own condition and the base class's condition must allow Next.
            /// </summary>
            protected override bool IsNextAllowed() => NameGiven && base.IsNextAllowed();
        }

        /// <summary>
        /// The last wizard state: Finish is always allowed, and each finish is counted.
        /// </summary>
        private class LastPage : PageStateBase
        {
            private readonly WizardPage _page;
            public int Finished;

            public LastPage(WizardHelper helper, PageStateBase prevState, WizardPage page) : base(helper, prevState)
            {
                _page = page;
            }

            public override WizardPage Page => _page;
            protected override bool IsFinishAllowed() => true;
            /// <summary>
            /// The count starts at zero, so the increment always makes it positive and the finish
            /// always succeeds.
            /// </summary>
            protected override bool DoFinish() => ++Finished > 0;
        }

        [Fact]
        public void WizardPageStates_NextBackAndFinishAsTheStatesAllow()
        {
            using (var form = new Form())
            {
                var wizard = new WizardControl { Dock = DockStyle.Fill };
                var pages = new[] { new WizardPage(), new WizardPage(), new WizardPage() };
                // Three pages, of which the states use only the first and the third.
                wizard.WizardPages.AddRange(pages);
                form.Controls.Add(wizard);
                var helper = new WizardHelper(wizard);
                var name = new NamePage(helper, pages[0]);
                // The last state's page is the third: Next from the first page skips the second.
                var last = new LastPage(helper, name, pages[2]);
                name.Following = last;
                int finished = 0;
                // Counts the helper's Finished event separately from the state's own count.
                helper.Finished += (s, e) => finished++;
                helper.State = name;
                // The form is shown before Load, so the wizard's controls exist when the states
                // set the buttons.
                form.Show();
                helper.Load();
                // The buttons are the first child control of the trailer panel and are found by
                // their captions.
                var buttons = wizard.TrailerPanel.Controls[0].Controls.OfType<Button>().ToDictionary(b => b.Text);

                Assert.Equal(0, wizard.SelectedIndex);
                // On the first page with no name: no previous state, Next not yet allowed, and
                // this state is not a finishing one.
                Assert.Equal(Status.No, wizard.EnableBackButton);
                Assert.Equal(Status.No, wizard.EnableNextButton);
                Assert.Equal(Status.No, wizard.EnableFinishButton);

                // Refused: the wizard stays on the first page.
                name.Next();
                // Next() is refused while IsNextAllowed is false, so the state does not change.
                Assert.Same(name, helper.State);

                name.NameGiven = true;
                // Update asks the state again and sets the buttons from the new answers.
                name.Update();
                Assert.Equal(Status.Yes, wizard.EnableNextButton);
                buttons["Next >"].PerformClick();
                Assert.Same(last, helper.State);
                Assert.Equal(2, wizard.SelectedIndex);
                Assert.Equal(Status.Yes, wizard.EnableBackButton);
                Assert.Equal(Status.No, wizard.EnableNextButton);
                Assert.Equal(Status.Yes, wizard.EnableFinishButton);

                buttons["< Back"].PerformClick();
                Assert.Same(name, helper.State);
                Assert.Equal(0, wizard.SelectedIndex);
                // Going back does not finish the wizard.
                Assert.Equal(0, finished);

                buttons["Next >"].PerformClick();
                // Finish runs DoFinish once and raises the helper's Finished event once.
                buttons["Finish"].PerformClick();
                Assert.Equal(1, last.Finished);
                Assert.Equal(1, finished);
                // The helper is disposed before the form it was given.
                helper.Dispose();
            }
        }

        [Fact]
        public void TextInputDialog_OkOnlyWithText()
        {
            using (var dialog = new TextInputDialog("New folder", "Name of the new folder", "  ", false, null))
            {
                // The OK button is found by its dialog result rather than by its text.
                var ok = dialog.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK);
                // With the fourth argument false, the blank initial text leaves OK disabled until
                // some text is typed.
                Assert.False(ok.Enabled);
                dialog.Controls.OfType<TextBox>().Single().Text = "Plans";
                Assert.True(ok.Enabled);
                // InputText returns the text that was typed.
                Assert.Equal("Plans", dialog.InputText);
            }
            // With the fourth argument true, an empty text still leaves OK enabled.
            using (var dialog = new TextInputDialog("Rename", "New name", "", true, null))
                Assert.True(dialog.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).Enabled);
        }

        [Fact]
        public void MessageBoxManager_LocalisesTheButtonsWhileRegistered()
        {
            // Filled by the Idle handler with the shown box's button captions, sorted.
            string[] captions = null;
            EventHandler answer = (s, e) =>
            {
                // The message box is found among the open forms by its type name; a form that
                // needs Invoke is skipped, and if no box is open yet the handler waits for the
                // next Idle.
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && !f.InvokeRequired);
                if (box == null)
                    return;
                var buttons = box.Controls.OfType<Button>().ToList();
                captions = buttons.Select(b => b.Text).OrderBy(t => t).ToArray();
                // Clicks the button whose caption is the manager's current "No" text, so the click
                // only works when the captions are the ones the test expects.
                buttons.Single(b => b.Text == MessageBoxManager.No).PerformClick();
            };

            // These captions are global, so the finally block sets them back to the English
            // defaults.
            MessageBoxManager.Yes = "Ja";
            MessageBoxManager.No = "Nej";
            MessageBoxManager.Cancel = "Avbryt";
            try
            {
                MessageBoxManager.Register();
                // Registered after the manager, so the captions are renamed when this looks.
                Application.Idle += answer;
                // The box's answer is No because the handler clicked the "Nej" button.
                Assert.Equal(DialogResult.No, MessageBox.Show("Upgrade?", "Database", MessageBoxButtons.YesNoCancel));
                Assert.Equal(new[] { "Avbryt", "Ja", "Nej" }, captions);

                // Once the manager is unregistered the box shows its default captions; No is set
                // back to "No" first so that the handler can find the button to click.
                MessageBoxManager.Unregister();
                MessageBoxManager.No = "No";
                Assert.Equal(DialogResult.No, MessageBox.Show("Upgrade?", "Database", MessageBoxButtons.YesNoCancel));
                Assert.Equal(new[] { "Cancel", "No", "Yes" }, captions);
            }
            finally
            {
                // The handler and the manager are removed even if an assertion failed, so a later
                // message box is not answered or renamed.
                Application.Idle -= answer;
                MessageBoxManager.Unregister();
                MessageBoxManager.Yes = "Yes";
                MessageBoxManager.No = "No";
                MessageBoxManager.Cancel = "Cancel";
            }
        }

        [Fact]
        public void SettingsStoreReadsAnObjectBackAsTheDefaultsType()
        {
            // What AppSettingsCategorySimple does for each property: Set on save, Get<object> with
            // the property's default on load.
            var store = Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("PlanStartTests" + Guid.NewGuid().ToString("N"));
            // A colour and a list of strings are stored as objects.
            store.Set("GroundColor", System.Drawing.Color.FromArgb(164, 178, 164));
            store.Set("Directories", new List<string> { "a", "b" });

            // Get<object> with a default returns the stored value as the default's type; a missing
            // key returns the default.
            Assert.Equal(System.Drawing.Color.FromArgb(164, 178, 164), store.Get<object>("GroundColor", System.Drawing.Color.Empty));
            Assert.Equal(new List<string> { "a", "b" }, store.Get<object>("Directories", new List<string>()));
            Assert.Equal(System.Drawing.Color.Red, store.Get<object>("Missing", System.Drawing.Color.Red));
        }
    }
}
