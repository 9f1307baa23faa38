using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{
    /// <summary>
    /// File with Blue / Ecological classification
    /// </summary>
    [Serializable]
    public class BlueClassBufferFileItem : BufferFileItem
    {
        /// <summary>
        /// Collection of definitions of the target classes eg VG = 10,VF = 20 VS = 30 VO = 40 as default relates these classes to buffer width
        /// </summary>
        public IList<BlueTargetClass> BlueTargetClassDefs { get; set; }

        public string BlueClassColname { get; set; }

        public string BufferWidthsColumnName { get; set; }
        
        public BlueClassBufferFileItem()
        {
            BlueTargetClassDefs = getDefaultBlueTargetClasses();
            // Every constructor sets IsBlueClassLayer to true.
            IsBlueClassLayer = true;
        }

        /// <summary>
        /// The base receives width 0 and no filter, because widths come from the classes and column
        /// settings.
        /// </summary>
        public BlueClassBufferFileItem(bool isSelected, string fileName, string blueClassColName, string bufferWidthsColName, IList<BlueTargetClass> blueTargetClasses=null) : base(isSelected, fileName, 0, false, null, true)
        {
            BlueTargetClassDefs = blueTargetClasses ?? getDefaultBlueTargetClasses();
            BlueClassColname = blueClassColName;
            BufferWidthsColumnName = bufferWidthsColName;
            IsBlueClassLayer = true;
        }

        public BlueClassBufferFileItem(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Keys must match those written in GetObjectData. The nameof keys change if a property
            // is renamed, but the literal keys written there do not.
            this.BlueTargetClassDefs = (IList<BlueTargetClass>) info.GetValue("BlueTargetClasses", typeof(IList<BlueTargetClass>));
            this.BlueClassColname = info.GetString(nameof(BlueClassColname));
            this.BufferWidthsColumnName = info.GetString(nameof(BufferWidthsColumnName));
            IsBlueClassLayer = true;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("BlueTargetClasses", BlueTargetClassDefs);
            info.AddValue("BlueClassColname", this.BlueClassColname);
            info.AddValue("BufferWidthsColumnName", this.BufferWidthsColumnName);
        }


        /// <summary>
        /// Default setting for target classes, low value targets have 10m bufferwidth, high value targets have 40 m buffer width
        /// </summary>
        private IList<BlueTargetClass>  getDefaultBlueTargetClasses()
        {
            // A new list is built on each call, so items never share their class definitions.
            return new List<BlueTargetClass>{
                            new BlueTargetClass(BlueTargetClassEnum.VG, 10), new BlueTargetClass(BlueTargetClassEnum.VF, 20), new BlueTargetClass(BlueTargetClassEnum.VS, 30), new BlueTargetClass(BlueTargetClassEnum.VO, 40) };
        }

        /// <summary>
        /// Does not copy everything, just selected, filename, buffer width, use filter and filterexpression
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static BufferFileItem CreateFrom(BlueClassBufferFileItem item)
        {
            // Converts back to a plain BufferFileItem. The blue-class definitions and column names
            // are dropped.
            return new BufferFileItem(item.IsSelected, item.FileName, item.BufferWidth, item.UseFilter, item.FilterExpression, false);
        }

        public static BlueClassBufferFileItem Create(BufferFileItem item)
        {
            return new BlueClassBufferFileItem(item);
        }


        /// <summary>
        /// Only FileName is taken over. The filter is cleared, the width is 0, the classes are
        /// reset to the defaults and both column names stay null.
        /// </summary>
        public BlueClassBufferFileItem(BufferFileItem fileItem)
        {
            this.FileName = fileItem.FileName;
            this.FilterExpression = string.Empty;
            this.BufferWidth = 0;
            this.BlueTargetClassDefs = getDefaultBlueTargetClasses();
            IsBlueClassLayer = true;
        }
    }
}
