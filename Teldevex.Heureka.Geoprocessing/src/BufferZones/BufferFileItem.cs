/*
 * Describes one input layer for buffering: its source file, buffer width, optional attribute
 * filter and flags, with the feature set opened lazily from FileName on first access.
 * Serialization goes through ISerializable with a version number and stores the file name, width,
 * selection and filter settings. IsBlueClassLayer and the open feature set are not stored, so
 * after deserialization the flag is false and the layer reopens from disk.
 */
using System;
using System.IO;
using DotSpatial.Data;

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{
    [Serializable]
    public class BufferFileItem : System.Runtime.Serialization.ISerializable
    {
        private IFeatureSet _featureSet;
        /// <summary>
        /// Written under "Version"; a deserialized item takes the stored value, while new items use
        /// 2.
        /// </summary>
        protected int _version = 2;

        public BufferFileItem()
        {
        }

        /// <summary>
        /// bufferWidth is an int, so widths are whole map units.
        /// </summary>
        public BufferFileItem(bool isSelected, string fileName, int  bufferWidth, bool useFilter = false,
                              string filterExpression = null, bool isBlueClassLayer = false)
        {
            IsSelected = isSelected;
            FileName = fileName;
            UseFilter = useFilter;
            FilterExpression = filterExpression;
            BufferWidth = bufferWidth;
            IsBlueClassLayer = isBlueClassLayer;
        }

        public bool IsSelected { get; set; }

        public string FileName { get; set; }

        public int BufferWidth { get; set; }

        public bool UseFilter { get; set; }

        public string FilterExpression { get; set; }

        public bool IsBlueClassLayer { get; set; }

        public string FeatureType
        {
            // Returns an empty string when no feature set can be had, for example when the file
            // does not exist.
            get => FeatureSet != null ? FeatureSet.FeatureType.ToString() : "";
        }


        public IFeatureSet FeatureSet
        {
            get
            {
                //When saving and loading projects, feature set is closed and empty. We need to open it somewhere
                if (_featureSet == null)
                {
                    // If the file is missing, the getter returns null and tries to open it again
                    // on each later access.
                    if (File.Exists(FileName))
                    {
                        _featureSet = DotSpatial.Data.FeatureSet.OpenFile(FileName);
                    }
                }

                return _featureSet;
            }
            // Setting null makes the next get reopen the layer from FileName.
            set => _featureSet = value;
        }

        #region ISerializable Members

        public BufferFileItem(System.Runtime.Serialization.SerializationInfo info,
                              System.Runtime.Serialization.StreamingContext context)
        {
            _version = info.GetInt32("Version");
            FileName = info.GetString(nameof(FileName));
            BufferWidth = info.GetInt32(nameof(BufferWidth));
            IsSelected = info.GetBoolean(nameof(IsSelected));
            UseFilter = info.GetBoolean(nameof(UseFilter));
            FilterExpression = info.GetString(nameof(FilterExpression));
            // GetObjectData does not write this flag, so it cannot be restored and is reset to
            // false.
            IsBlueClassLayer = false;
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                          System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Version", _version);
            info.AddValue(nameof(FileName), FileName);
            info.AddValue(nameof(BufferWidth), BufferWidth);
            info.AddValue(nameof(IsSelected), IsSelected);
            info.AddValue(nameof(UseFilter), UseFilter);
            info.AddValue(nameof(FilterExpression), FilterExpression);
        }

        #endregion
    }
}
