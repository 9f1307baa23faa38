using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Storm
{
    /// <summary>
    /// Settings
    /// </summary>
    [Serializable]
    [Editor(typeof(StormEditor<StormExposureSettings, StormExposureData>), typeof(UITypeEditor))]
    public class StormExposureSettings : UndoablePropertyChangedBase, ISerializable, IEquatable<StormExposureSettings>, IStormSettings<StormExposureData>, ICloneable
    {
        private BindingList<StormExposureData> _data;

        /// <summary>
        /// Initiates a new instance of the <see cref="StormExposureSettings"/> class with default data.
        /// </summary>
        public StormExposureSettings()
            : this(null)
        {
        }

        /// <summary>
        /// Initiates a new instance of the <see cref="StormExposureSettings"/> class.
        /// </summary>
        /// <param name="data">The predefined exposure data. If the value <c>null</c>, the default data will be created.</param>
        public StormExposureSettings(IList<StormExposureData> data)
        {
            // A non-null list is not copied. The BindingList wraps the caller's list, so later
            // edits through either one show in both. Clone passes a fresh list for this reason.
            _data = data == null ? GetDefaultData() : new BindingList<StormExposureData>(data);
        }

        /// <summary>
        /// Gets the current data
        /// </summary>
        /// <returns>The current exposure data</returns>
        public BindingList<StormExposureData> GetData()
        {
            // This returns the live list, not a copy. Changes made to it change these settings
            // directly.
            return ExposureData;
        }

        /// <summary>
        /// Gets the default data.
        /// </summary>
        /// <returns>The default data.</returns>
        public BindingList<StormExposureData> GetDefaultData()
        {
            // A fresh list is built on every call, so callers may change it without affecting
            // later defaults. The rows are not in id order, and because equality depends on order,
            // comparing against the defaults needs this same order.
            return new BindingList<StormExposureData>
            {
                new StormExposureData(1,6.48,0.245),
                new StormExposureData(2,6.48,0.692), 
                new StormExposureData(3,6.47,0.495),
                new StormExposureData(4,6.47,0.753),
                new StormExposureData(5,8.25,0.538),
                new StormExposureData(6,8.25,0.533),
                new StormExposureData(7,6.52,0.79),
                new StormExposureData(8,6.52,0.787),
                new StormExposureData(9,5.2,0.823),
                new StormExposureData(10,5.2,0.779),
                new StormExposureData(11,5.17,0.369),
                new StormExposureData(12,5.17,0.731),
                new StormExposureData(13,3.58,0.738),
                new StormExposureData(14,4.01,0.662),
                new StormExposureData(15,3.92,0.559),
                new StormExposureData(16,4.73,0.585),
                new StormExposureData(17,3.39,0.399),
                new StormExposureData(18,3.57,0.52),
                new StormExposureData(19,3.03,0.596),
                new StormExposureData(20,2.67,0.41),
                new StormExposureData(21,2.67,0.569),
                new StormExposureData(22,2.67,0.691),
                new StormExposureData(26,2.67,0.407),
                new StormExposureData(23,2.26,0.698),
                new StormExposureData(24,2.48,0.752),
                new StormExposureData(25,2.44,0.658),
                new StormExposureData(31,2.44,0.42),
                new StormExposureData(27,2.41,0.591),
                new StormExposureData(30,2.04,0.678),
                new StormExposureData(28,2.29,0.346),
                new StormExposureData(29,2.29,0.346)
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StormExposureSettings"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/>.</param>
        /// <param name="context">The <see cref="StreamingContext"/>.</param>
        protected StormExposureSettings(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                return;

            // A stream with no "Version" entry is read as version 0. That falls through both
            // branches and leaves an empty list, not the default data.
            var version = 0;
            if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
            {
                version = info.GetInt32("Version");
            }

            // Start from an empty list so that any version other than 1 or 2 and up still yields a
            // usable, empty table.
            _data = new BindingList<StormExposureData>();
            // Version 1 stored the rows as a plain array. A missing or mistyped value gives an
            // empty table instead of failing.
            if (version == 1)
            {
                var data = info.GetValue("_data", typeof(StormExposureData[])) as StormExposureData[];
                _data = data == null ? new BindingList<StormExposureData>() : new BindingList<StormExposureData>(data);
            }
            else if (version >= 2)
            {
                _data = new BindingList<StormExposureData>(info.GetCollection<StormExposureData>("_data"));
            }
        }

        /// <summary>
        /// The exposure data.
        /// </summary>
        [Browsable(false)]
        public BindingList<StormExposureData> ExposureData
        {
            get
            {
                return _data;
            }
            set
            {
                // Only replacing the whole list goes through ChangeProperty. Adding, removing or
                // editing rows inside the list does not.
                ChangeProperty(ref _data, value, "ExposureData");
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="object" />.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns><c>true</c> if the specified object  is equal to the current object; otherwise, <c>false</c></returns>
        public override bool Equals(object obj)
        {
            var other = obj as StormExposureSettings;
            // Objects of any other type, and null, are never equal.
            return other != null && Equals(other);
        }

        /// <summary>
        /// Determines whether the specified <see cref="StormExposureSettings"/> is equal to the current <see cref="object" />.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns><c>true</c> if the specified object  is equal to the current object; otherwise, <c>false</c></returns>
        public bool Equals(StormExposureSettings other)
        {
            // Equality depends on order. Two settings holding the same rows in a different order
            // compare as unequal, and so do lists of different length.
            if (other == null || _data.Count != other._data.Count)
                return false;

            for (var i = 0; i < _data.Count; i++)
            {
                // Row equality comes from StormExposureData.Equals.
                if (!_data[i].Equals(other._data[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>The clone.</returns>
        public StormExposureSettings Clone()
        {
            // This is a deep copy. Each row is cloned into a new list, so editing the clone never
            // changes this instance's rows or list.
            return new StormExposureSettings(_data.Select(o => o.Clone()).ToList());
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion ICloneable Members

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            // One line per row, in list order. An empty table gives an empty string.
            foreach (var exposureData in _data)
            {
                builder.AppendLine(exposureData.ToString());
            }
            return builder.ToString();
        }

        #region ISerializable Members

        /// <summary>
        /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The version written here must match a branch in the serialization constructor.
            // Changing the layout of "_data" needs a new number and a new branch there.
            info.AddValue("Version", 2);
            info.AddCollection("_data", _data);
        }

        #endregion ISerializable Members
    }

    /// <summary>
    /// StormHistoryData class consists of storm history data values used when calculating storm damage probability.
    /// </summary>
    /// <seealso cref="System.Runtime.Serialization.ISerializable" />
    /// <seealso cref="System.ICloneable" />
    /// <seealso cref="System.IEquatable{Teldevex.Heureka.DomainLayer.ProductionModel.Storm.StormHistoryData}" />
    [Serializable]
    public class StormHistoryData : ISerializable, ICloneable, IEquatable<StormHistoryData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StormHistoryData"/> class.
        /// </summary>
        /// <param name="period">The period when the storm occurred.</param>
        /// <param name="county">The county.</param>
        /// <param name="windload">The windload.</param>
        /// <param name="hgvcounty">The hgv county.</param>
        /// <param name="harvestPercent">The harvest percent, limited to the range 0 to 100.</param>
        public StormHistoryData(int period, int county, double windload, double hgvcounty, double harvestPercent)
        {
            Period = period;
            Windload = windload;
            County = county;
            HgvCounty = hgvcounty;
            // The percentage is limited to 0 to 100, so 120 becomes 100 and -5 becomes 0. The
            // property setter and the serialization constructor do not apply this limit, so values
            // from those paths are kept as given.
            HarvestPercent = HMath.MinMax(0, harvestPercent, 100);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StormHistoryData"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The <see cref="StreamingContext"/> containing the source and destination of the serialized data.</param>
        protected StormHistoryData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                return;
            // The version is read but not used. Reading it still requires the entry to be present,
            // and a stream without it raises a SerializationException.
            info.GetInt32("Version");
            Period = info.GetInt32("_period");
            County = info.GetInt32("_county");
            Windload = info.GetDouble("_windload");
            HgvCounty = info.GetDouble("_hgvcounty");
            // Values read back are not limited to 0 to 100, unlike those passed to the main
            // constructor.
            HarvestPercent = info.GetDouble("_harvestpercent");
        }

        /// <summary>
        /// Initiates a new instance of the <see cref="StormHistoryData" /> class.
        /// </summary>
        public StormHistoryData()
        {
            // A row made this way starts at 50 percent harvested, and every other field is zero.
            // This matches the harvest share used by all the default history rows.
            HarvestPercent = 50;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the county id.
        /// </summary>
        /// <value>The county id.</value>
        public int County
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the period when the storm occurred.
        /// </summary>
        /// <value>The period.</value>
        public int Period
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the windload.
        /// </summary>
        /// <value>The windload.</value>
        public double Windload
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the hgv of the county.
        /// </summary>
        /// <value>The hgv of the county.</value>
        public double HgvCounty
        {
            get; set;
        }

        [Browsable(false)]
        public double HarvestPercent
        {
            get;set;
        }

        [Browsable(false)]
        public double HarvestProportion
        {
            // The stored percentage turned into a fraction, for example 50 becomes 0.5. It is
            // worked out on each read and never stored.
            get { return HarvestPercent/100d; }
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Field names and the version written here must stay in step with the serialization
            // constructor, which reads every one of them by name.
            info.AddValue("Version", 1);
            info.AddValue("_period", Period);
            info.AddValue("_county", County);
            info.AddValue("_windload", Windload);
            info.AddValue("_hgvcounty", HgvCounty);
            info.AddValue("_harvestpercent", HarvestPercent);
        }

        #endregion Properties

        #region Object overriders

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(StormHistoryData other)
        {
            if (other == null)
                return false;

            // Doubles are compared exactly, so values that differ only by rounding, for example
            // after arithmetic, make rows unequal.
            return
                Period.Equals(other.Period) &&
                County.Equals(other.County) &&
                Windload.Equals(other.Windload) &&
                HgvCounty.Equals(other.HgvCounty) &&
                HarvestPercent.Equals(other.HarvestPercent);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public StormHistoryData Clone()
        {
            // The main constructor applies the 0 to 100 limit again. That leaves values already in
            // range unchanged, but an out-of-range value set through the property comes back
            // limited in the copy.
            return new StormHistoryData(Period, County, Windload, HgvCounty, HarvestPercent);
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion ICloneable Members

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Fixed padding lines the fields up in columns when many rows are listed, for example
            // by the settings ToString. Ids are padded to two characters, and doubles use three
            // decimals, or two for the percentage.
            return string.Join(" ",
                string.Format("Period: {0}", Period.ToString(CultureInfo.InvariantCulture).PadLeft(2).PadRight(6)),
                string.Format("County: {0}", County.ToString(CultureInfo.InvariantCulture).PadLeft(2).PadRight(6)),
                string.Format("Windload: {0:N3}", Windload).PadRight(16),
                string.Format("HgvCounty: {0:N3}", HgvCounty).PadRight(16),
                string.Format("HarvestPercent: {0:N2}%", HarvestPercent).PadRight(16));
        }

        #endregion Object overriders
    }

    /// <summary>
    /// StormHistoryData Settings
    /// </summary>
    [Serializable]
    [Editor(typeof(StormEditor<StormHistorySettings, StormHistoryData>), typeof(UITypeEditor))]
    public class StormHistorySettings : UndoablePropertyChangedBase, ISerializable, IEquatable<StormHistorySettings>, IStormSettings<StormHistoryData>, ICloneable
    {
        private BindingList<StormHistoryData> _data;

        /// <summary>
        /// Initiates a new instance of the <see cref="StormHistorySettings"/> class with default history.
        /// </summary>
        public StormHistorySettings()
            : this(null)
        {
        }

        /// <summary>
        /// Initiates a new instance of the <see cref="StormHistorySettings"/> class.
        /// </summary>
        /// <param name="data">The predefined history.</param>
        public StormHistorySettings(IList<StormHistoryData> data)
        {
            // As with the exposure settings, a non-null list is wrapped rather than copied, and
            // null gives the built-in history.
            _data = data == null ? GetDefaultData() : new BindingList<StormHistoryData>(data);
        }

        /// <summary>
        /// Gets the current data
        /// </summary>
        /// <returns>The current history data</returns>
        public BindingList<StormHistoryData> GetData()
        {
            // This returns the live list, not a copy.
            return History;
        }

        public BindingList<StormHistoryData> GetDefaultData()
        {
            // Rows are grouped by the second argument, the county. Within one county the fourth
            // argument is the same on every row, and every row starts at 50 percent harvested. A
            // fresh list is returned on each call.
            return new BindingList<StormHistoryData>
            {
                new StormHistoryData(3,1,0.019109427,9.796732599,50),
                new StormHistoryData(7,1,0.11798897,9.796732599,50),
                new StormHistoryData(8,1,0.246118706,9.796732599,50),

                new StormHistoryData(3,2,0.019109427,10.18868208,50),
                new StormHistoryData(7,2,0.11798897,10.18868208,50),
                new StormHistoryData(8,2,0.246118706,10.18868208,50),

                new StormHistoryData(4,3,0.372053672,9.746278076,50),
                new StormHistoryData(5,3,0.489125743,9.746278076,50),
                new StormHistoryData(8,3,0.118786604,9.746278076,50),
                new StormHistoryData(13,3,1.135083714,9.746278076,50),

                new StormHistoryData(4,4,0.372053672,10.93182165,50),
                new StormHistoryData(5,4,0.489125743,10.93182165,50),
                new StormHistoryData(8,4,0.118786604,10.93182165,50),
                new StormHistoryData(13,4,1.135083714,10.93182165,50),

                new StormHistoryData(5,5,0.030457222,10.4911055,50),
                new StormHistoryData(7,5,0.093664208,10.4911055,50),
                new StormHistoryData(12,5,0.23630963,10.4911055,50),
                new StormHistoryData(13,5,1.869422274,10.4911055,50),

                new StormHistoryData(5,6,0.030457222,11.23555026,50),
                new StormHistoryData(7,6,0.093664208,11.23555026,50),
                new StormHistoryData(12,6,0.23630963,11.23555026,50),
                new StormHistoryData(13,6,1.869422274,11.23555026,50),

                new StormHistoryData(4,7,1.297097267,10.68389454,50),
                new StormHistoryData(7,7,0.07941948,10.68389454,50),
                new StormHistoryData(13,7,3.356938987,10.68389454,50),

                new StormHistoryData(4,8,1.297097267,11.63938582,50),
                new StormHistoryData(7,8,0.07941948,11.63938582,50),
                new StormHistoryData(13,8,3.356938987,11.63938582,50),

                new StormHistoryData(1,9,0.826393196,12.49002587,50),
                new StormHistoryData(4,9,0.294226479,12.49002587,50),
                new StormHistoryData(6,9,0.062528082,12.49002587,50),
                new StormHistoryData(7,9,0.085537121,12.49002587,50),
                new StormHistoryData(13,9,1.506035134,12.49002587,50),

                new StormHistoryData(1,10,0.826393196,11.69238572,50),
                new StormHistoryData(4,10,0.294226479,11.69238572,50),
                new StormHistoryData(6,10,0.062528082,11.69238572,50),
                new StormHistoryData(7,10,0.085537121,11.69238572,50),
                new StormHistoryData(13,10,1.506035134,11.69238572,50),

                new StormHistoryData(1,11,0.447488343,10.59198627,50),
                new StormHistoryData(4,11,0.523749447,10.59198627,50),
                new StormHistoryData(7,11,0.055502529,10.59198627,50),
                new StormHistoryData(8,11,0.197410272,10.59198627,50),

                new StormHistoryData(1,12,0.447488343,12.80723796,50),
                new StormHistoryData(4,12,0.523749447,12.80723796,50),
                new StormHistoryData(7,12,0.055502529,12.80723796,50),
                new StormHistoryData(8,12,0.197410272,12.80723796,50),

                new StormHistoryData(1,13,0.005877972,12.90965109,50),
                new StormHistoryData(4,13,1.509131796,12.90965109,50),
                new StormHistoryData(10,13,0.058061321,12.90965109,50),

                new StormHistoryData(1,14,0.862528049,13.37108045,50),
                new StormHistoryData(4,14,1.871429357,13.37108045,50),
                new StormHistoryData(7,14,0.010965316,13.37108045,50),
                new StormHistoryData(10,14,0.221316165,13.37108045,50),

                new StormHistoryData(1,15,1.081594848,13.30014743,50),
                new StormHistoryData(4,15,0.708517822,13.30014743,50),
                new StormHistoryData(5,15,0.02465254,13.30014743,50),
                new StormHistoryData(7,15,0.028990501,13.30014743,50),
                new StormHistoryData(8,15,0.208420012,13.30014743,50),

                new StormHistoryData(1,16,1.587203365,11.1634576,50),
                new StormHistoryData(4,16,0.181362763,11.1634576,50),
                new StormHistoryData(7,16,0.020659336,11.1634576,50),

                new StormHistoryData(1,17,0.084640431,10.98518974,50),
                new StormHistoryData(4,17,0.493814874,10.98518974,50),

                new StormHistoryData(1,18,0.499628566,13.54862567,50),
                new StormHistoryData(4,18,0.757216858,13.54862567,50),
                new StormHistoryData(10,18,0.147989777,13.54862567,50),

                new StormHistoryData(1,19,0.224457933,14.55440605,50),
                new StormHistoryData(4,19,0.909771144,14.55440605,50),
                new StormHistoryData(11,19,0.492509648,14.55440605,50),
                new StormHistoryData(12,19,0.192559334,14.55440605,50),

                new StormHistoryData(1,20,0.008794094,13.19620084,50),
                new StormHistoryData(4,20,0.395805461,13.19620084,50),
                new StormHistoryData(10,20,0.153430743,13.19620084,50),
                new StormHistoryData(11,20,0.435005150,13.19620084,50),
                new StormHistoryData(12,20,0.184098566,13.19620084,50),

                new StormHistoryData(4,21,1.370235602,12.29409376,50),
                new StormHistoryData(6,21,0.030996095,12.29409376,50),
                new StormHistoryData(10,21,0.113164927,12.29409376,50),
                new StormHistoryData(11,21,0.435005150,12.29409376,50),
                new StormHistoryData(12,21,0.184098566,12.29409376,50),

                new StormHistoryData(4,22,1.370235602,13.25865396,50),
                new StormHistoryData(6,22,0.030996095,13.25865396,50),
                new StormHistoryData(10,22,0.113164927,13.25865396,50),
                new StormHistoryData(11,22,0.435005150,13.25865396,50),
                new StormHistoryData(12,22,0.184098566,13.25865396,50),

                new StormHistoryData(1,23,0.035765502,12.50640812,50),
                new StormHistoryData(4,23,0.487997579,12.50640812,50),
                new StormHistoryData(5,23,0.143666903,12.50640812,50),
                new StormHistoryData(6,23,0.099290996,12.50640812,50),
                new StormHistoryData(7,23,0.070222048,12.50640812,50),
                new StormHistoryData(9,23,0.112197083,12.50640812,50),
                new StormHistoryData(10,23,0.170975902,12.50640812,50),
                new StormHistoryData(11,23,1.400806806,12.50640812,50),
                new StormHistoryData(12,23,0.290388137,12.50640812,50),

                new StormHistoryData(2,24,0.041627340,12.45994444,50),
                new StormHistoryData(3,24,0.066753296,12.45994444,50),
                new StormHistoryData(4,24,1.089656317,12.45994444,50),
                new StormHistoryData(5,24,0.058267117,12.45994444,50),
                new StormHistoryData(6,24,0.012617999,12.45994444,50),
                new StormHistoryData(7,24,0.092568849,12.45994444,50),
                new StormHistoryData(11,24,2.581265793,12.45994444,50),
                new StormHistoryData(12,24,0.328102253,12.45994444,50),
                new StormHistoryData(13,24,0.026970043,12.45994444,50),

                new StormHistoryData(1,25,0.015389404,13.48974296,50),
                new StormHistoryData(4,25,0.415154778,13.48974296,50),
                new StormHistoryData(5,25,0.083937169,13.48974296,50),
                new StormHistoryData(10,25,0.187309010,13.48974296,50),
                new StormHistoryData(11,25,0.675213664,13.48974296,50),
                new StormHistoryData(12,25,0.160241486,13.48974296,50),

                new StormHistoryData(4,26,0.533116529,12.53638093,50),
                new StormHistoryData(11,26,0.435005150,12.53638093,50),
                new StormHistoryData(12,26,0.184098566,12.53638093,50),

                new StormHistoryData(4,27,1.046819768,14.48248884,50),
                new StormHistoryData(7,27,0.115280645,14.48248884,50),
                new StormHistoryData(11,27,1.301901880,14.48248884,50),
                new StormHistoryData(12,27,0.147367578,14.48248884,50),

                new StormHistoryData(1,28,0.017170157,12.12690330,50),
                new StormHistoryData(2,28,0.005799319,12.12690330,50),
                new StormHistoryData(4,28,0.425527735,12.12690330,50),
                new StormHistoryData(7,28,0.211830377,12.12690330,50),
                new StormHistoryData(11,28,0.434441104,12.12690330,50),
                new StormHistoryData(13,28,0.028287089,12.12690330,50),

                new StormHistoryData(1,29,0.539340594,11.07930679,50),
                new StormHistoryData(2,29,0.124087750,11.07930679,50),
                new StormHistoryData(4,29,0.808890717,11.07930679,50),
                new StormHistoryData(7,29,0.685253252,11.07930679,50),
                new StormHistoryData(11,29,0.434441104,11.07930679,50),
                new StormHistoryData(13,29,0.028287089,11.07930679,50),

                new StormHistoryData(4,30,0.412760224,12.71894255,50),
                new StormHistoryData(7,30,0.141903419,12.71894255,50),
                new StormHistoryData(11,30,0.897241424,12.71894255,50),

                new StormHistoryData(4,31,0.076929938,10.30187187,50)
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StormHistorySettings"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/>.</param>
        /// <param name="context">The <see cref="StreamingContext"/>.</param>
        protected StormHistorySettings(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                return;

            var version = 0;
            if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
            {
                version = info.GetInt32("Version");
            }

            // Start empty so that a stream with no version, or an unknown one, yields an empty
            // history rather than the defaults.
            _data = new BindingList<StormHistoryData>();
            // Version 1 kept the rows as an array. A missing value gives an empty history.
            if (version == 1)
            {
                var data = info.GetValue("_data", typeof(StormHistoryData[])) as StormHistoryData[];
                _data = data == null ? new BindingList<StormHistoryData>() : new BindingList<StormHistoryData>(data);
            }
            else if (version >= 2)
            {
                _data = new BindingList<StormHistoryData>(info.GetCollection<StormHistoryData>("_data"));
            }
        }

        /// <summary>
        /// The storm history data
        /// </summary>
        [Browsable(false)]
        public BindingList<StormHistoryData> History
        {
            get
            {
                return _data;
            }
            set
            {
                // Only assigning a new list goes through ChangeProperty. Edits inside the list do
                // not.
                ChangeProperty(ref _data, value, "History");
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>The clone.</returns>
        public StormHistorySettings Clone()
        {
            // This is a deep copy. Each row is cloned into a fresh list, which the new instance
            // then wraps.
            return new StormHistorySettings(_data.Select(o => o.Clone()).ToList());
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion ICloneable Members

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            foreach (var hd in _data)
            {
                builder.AppendLine(hd.ToString());
            }
            return builder.ToString();
        }

        #region ISerializable Members

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext" />) for this serialization.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Keep this number in step with the branches in the serialization constructor.
            info.AddValue("Version", 2);
            info.AddCollection("_data", _data);
        }

        #endregion ISerializable Members

        #region IEquatable

        public override bool Equals(object obj)
        {
            var other = obj as StormHistorySettings;
            return other != null && Equals(other);
        }

        public bool Equals(StormHistorySettings other)
        {
            // Equality depends on order, row by row, and is false for null or when the counts
            // differ.
            if (other == null || _data.Count != other._data.Count)
                return false;

            for (var i = 0; i < _data.Count; i++)
            {
                // Each row is compared field by field with exact double comparison, through
                // StormHistoryData.Equals.
                if (!_data[i].Equals(other._data[i]))
                    return false;
            }
            return true;
        }

        #endregion
    }
}
