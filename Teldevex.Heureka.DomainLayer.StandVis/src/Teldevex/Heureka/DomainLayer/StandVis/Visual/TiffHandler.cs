namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using BitMiracle.LibTiff.Classic;

    /// <summary>
    /// Handler of .tiff formatted image
    /// Used this method for training purposes only
    /// </summary>
    [System.Obsolete]
    public class TiffHandler
    {
        //Enum for the different tyes possible in the directory
        private enum TiffTypes
        {
            Byte = 1,
            Ascii = 2,
            Short = 3,
            Long = 4,
            Rational = 5,  // Not in use according to the doc. they got an example for it though
            SByte = 6,
            Undefined = 7,
            SignedShort = 8,
            SignedLong = 9,
            SignedRational = 10,
            Float = 11,  // Not in use according to the doc. they got an example for it though
            Double = 12
        }

        private bool _littleEndian;
        private byte[] _fileData; //_fileData contains the data of the read image
        private byte[] _previousStripBytes;
        

        /// <summary>
        /// TiffImager 
        /// </summary>
        /// <param name="filename">File path</param>
        /// <returns>TiffImage containing the bitmaped image</returns>
        public TiffImage GetTiffImage(string filename)
        {
            return this.GetTiffImages(filename).FirstOrDefault();
        }

        /// <summary>
        /// Tiff read method to put up a bitmap pixel by pixel
        /// </summary>
        /// <param name="filename">File path</param>
        /// <returns>A collection of TiffImage which is in a system of bitmap pixel format IMPORTANT</returns>
        public ICollection<TiffImage> GetTiffImages(string filename)
        {
            return this.getTiffData(filename);
        }


        /// <summary>
        /// Method that reads image and stores it to directory
        /// </summary>
        /// <param name="filename">File To Read Image from</param>
        /// <returns>A collection of TiffImage which is in system of that it matches bitmap pixel format</returns>
        private ICollection<TiffImage> getTiffData(string filename)
        {
            // File.ReadAllBytes get all image pixels in bytes, which are saved in _fileData
            this._fileData = File.ReadAllBytes(filename);
            this._littleEndian = true;
            // To check the endian property of image data
            // Beginning of hex value for little and big endian IFH, see documentation
            int endian = this.getInt(0, 2);
            this._littleEndian = endian == 0x4949;

            // Checks Offset to first IFD
            int ifdOffset = this.getInt(4, 4);
            // Put directories on list

            //TiffDirectory is a header for system to know what data goes where and how to read the data
            //ifdOffset knows where Byte Order is
            //when reading the file we can check if the directory has correct byte order and makes the array of bit
            //ordering from right to left in the array
            List<TiffDirectory> directories = new List<TiffDirectory>();
            HashSet<int> visitedOffsets = new HashSet<int>();

            while (ifdOffset > 0)
            {
                if (!visitedOffsets.Add(ifdOffset))
                {
                    break;
                }

                directories.Add(this.createDirectory(ref ifdOffset));
            }
            // Page handling, to read more pages
            List<TiffImage> outImages = new List<TiffImage>();

            foreach (TiffDirectory dir in directories)
            {
                var pixelData = this.getPixels(dir);
                outImages.Add(new TiffImage(pixelData, dir));
            }
            return outImages;
        }

        /// <summary>
        /// Method to find the directory in given tiff image
        /// goes along the Directory offset to Directory inside image
        /// </summary>
        /// <param name="ifdOffset">Beginning of a new directory, On 4th byte with 4 bytes length</param>
        /// <returns>Directory containing method to read.</returns>
        private TiffDirectory createDirectory(ref int ifdOffset)
        {
            // Directory entries creation
            TiffDirectory outdir = new TiffDirectory();

            // Sets the number of entries
            int dirEntryCount = this.getInt(ifdOffset, 2);

            // Instantiate every directory
            for (int i = 0; i < dirEntryCount; i++)
            {


                // Set to first byte of ifd
                DirectoryEntry value = new DirectoryEntry();

                // Control the offset
                int currentOffset = ifdOffset + (i * 12) + 2;
                value.Tag = this.getInt(currentOffset, 2);
                value.Type = this.getInt(currentOffset + 2, 2);

                if (!this.isValidType(value.Type))
                {
                    continue;
                }

                value.Count = this.getInt(currentOffset + 4, 4);

                byte[] valueOrOffset = new[]
                    {
                        this._fileData[currentOffset + 8], this._fileData[currentOffset + 9],
                        this._fileData[currentOffset + 10], this._fileData[currentOffset + 11]
                    };
                value.Values = this.parseValues(valueOrOffset, (TiffHandler.TiffTypes)value.Type, value.Count);

                outdir.AddDirectoryEntry(value);
            }

            // Get new IFD offset
            ifdOffset = this.getInt(ifdOffset + 2 + (dirEntryCount * 12), 4);
            return outdir;
        }

        /// <summary>
        /// Checks the enum
        /// </summary>
        /// <param name="type">is the type to compare to</param>
        /// <returns>returns boulean</returns>
        private bool isValidType(int type)
        {
            return Enum.IsDefined(typeof(TiffTypes), type);
        }

        /// <summary>
        /// Parses the values of the image to decide wheasterisk the file
        /// does contain containing values or a offset to values.
        /// Values are stored in valueOrOffset byte array.
        /// </summary>
        /// <param name="valueOrOffset">Byte array, with the values to parse</param>
        /// <param name="type">Type of the values to parse</param>
        /// <param name="numValues">Numbers of values to parse.</param>
        /// <returns>Parsed values of object type array</returns>
        private object[] parseValues(byte[] valueOrOffset, TiffHandler.TiffTypes type, int numValues)
        {
            if (numValues < 0)
            {
                throw new InvalidDataException("Invalid value count");
            }

            // Checks the value of the TiffType enum
            int bytecountt = this.getByteCount(type);
            long totalBytes = (long)bytecountt * numValues;

            // Determine if the values stored in the byte array or if it contains the offsets to the values.
            int offset = 0;

            byte[] data = valueOrOffset;

            // If an offset is used, the first 4 bytes in the valueOrOffset will contain the offset to the values.
            // If the values are less than or equal to 4 bytes long, they will be stored in the valueOrOffset byte array.
            if (totalBytes > 4)
            // Values are more than 32 bits then have to have an offset
            {
                // Convert the bytes to integer.
                offset = this.getInt(valueOrOffset, 0, 4);

                if (offset < 0 || offset > this._fileData.Length - totalBytes)
                {
                    throw new InvalidDataException("Value offset outside of file data");
                }

                // Set the data to the byte array.
                data = this._fileData;
            }

            // Creating an Object that will contain the values.
            object[] outValues = new object[numValues];

            // Parse the values.
            for (int i = 0; i < numValues; i++)
            {
                // Create a byte array to hold the value.
                byte[] value = new byte[bytecountt];

                for (int j = 0; j < bytecountt; j++)
                {
                    value[j] = data[offset + (i * bytecountt) + j];
                }

                // Put the value into the return array.
                outValues[i] = this.getValue(value, type);
            }

            return outValues;
        }

        /// <summary>
        /// Converts the byte array to respective Tiff Type
        /// </summary>
        /// <param name="value">Byte array to convert to tiff type</param>
        /// <param name="type">Type to convert value to</param>
        /// <param name="offset">Offset from where to start reading</param>
        /// <returns>Object array of type 'type' containing the</returns>
        private object getValue(byte[] value, TiffHandler.TiffTypes type, int offset = 0)
        {
            // Byte count method returns the bytes of the given enum type
            int valBytecount = this.getByteCount(type);

            if (type == TiffTypes.Rational)
            {
                return new object[] { this.getValue(value, TiffTypes.Long, offset), this.getValue(value, 
                    TiffTypes.Long, offset + 4 ) };
            }
 
            if (type == TiffTypes.SignedRational)
            {
                return new object[]
                           {
                               this.getValue(
                                   value, TiffTypes.SignedLong, offset),
                               this.getValue(
                                   value, TiffTypes.SignedLong, offset + 4)
                           };
            }


            if (valBytecount > 1 && !this._littleEndian)
            {
                this.switchByteOrder(value, offset, valBytecount);
            }
            
            
            // Since its a byte array that is passed, only need to
            // cast the only value to convert into respective tifftype
            switch (type)
            {
                case TiffTypes.Ascii:
                case TiffTypes.Byte:
                case TiffTypes.Undefined:
                    return value[value.Length - 1];
                case TiffTypes.Short:
                    return (int)System.BitConverter.ToUInt16(value, offset);
                case TiffTypes.Long:
                    return (int)System.BitConverter.ToUInt32(value, offset);

                case TiffTypes.SByte:
                    return (sbyte)value[value.Length - 1];
                case TiffTypes.SignedShort:
                    return (int)BitConverter.ToInt16(value, offset);
                case TiffTypes.SignedLong:
                    return BitConverter.ToInt32(value, offset);
                case TiffTypes.Float:
                    return BitConverter.ToSingle(value, offset);
                case TiffTypes.Double:
                    return BitConverter.ToDouble(value, offset);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Counts the sum of bytearray given the enumType
        /// </summary>
        /// <param name="type">TiffType</param>
        /// <returns>1, 2, 4 or 8 bytes</returns>
        private int getByteCount(TiffTypes type)
        {
            switch (type)
            {
                case TiffTypes.Ascii:
                case TiffTypes.Byte:
                case TiffTypes.SByte:
                case TiffTypes.Undefined:
                    return 1;
                case TiffTypes.Short:
                case TiffTypes.SignedShort:
                    return 2;
                case TiffTypes.Long:
                case TiffTypes.SignedLong:

                case TiffTypes.Float:
                    return 4;
                case TiffTypes.Rational:  // Not in use according to the doc. they got an example for it
                case TiffTypes.SignedRational:

                case TiffTypes.Double:
                    return 8;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Reads an integer from the file data.
        /// </summary>
        /// <param name="offset">Offset to read from</param>
        /// <param name="length">Lenght (2,4)</param>
        /// <returns>converted object</returns>
        private int getInt(int offset, int length)
        {
            return this.getInt(this._fileData, offset, length);
        }

        /// <summary>
        /// Checks for if the endian property is little
        /// </summary>
        /// <param name="bytes">byte array</param>
        /// <param name="offset">the current offset</param>
        /// <param name="length">byte array size</param>
        /// <returns>Converted integer after correcting the byte order</returns>
        private int getInt(byte[] bytes, int offset, int length)
        {
            if (offset < 0 || offset > bytes.Length - length)
            {
                throw new InvalidDataException("Offset outside of file data");
            }
           
            //Check if it is little endian
            if (length > 1 && !this._littleEndian)
            {
                // if not then swap the byte order in the given array
                this.switchByteOrder(bytes, offset, length);
            }
            
            if (length == 1)
            {
                return bytes[offset];
            }

            if (length == 2)
            {
                return BitConverter.ToUInt16(bytes, offset);
            }

            return BitConverter.ToInt32(bytes, offset);
        }

        /// <summary>
        /// Swap the byteorder on the file data
        /// later on this method is used to print out pixels per image
        /// </summary>
        /// <param name="data">Byte array</param>
        /// <param name="offset">offset to look at</param>
        /// <param name="length">length of the array</param>
        private void switchByteOrder(byte[] data, int offset, int length)
        {
            for (int i = 0; i < length / 2; i++)
            {
                byte temp = data[offset + i];
                data[offset + i] = data[offset + length - 1 - i];
                data[offset + length - 1 - i] = temp;
            }
        }


        /// <summary>
        /// Output Pixels of an image IMPORTANT
        /// </summary>
        /// <param name="dir">directory to read from</param>
        /// <returns>Color array for images containing the pixels with specific RGB</returns>
        private Color[] getPixels(TiffDirectory dir)
        {
            DirectoryEntry? compress = dir.GetDirectory((int)TiffTag.COMPRESSION);
            if (compress.HasValue && (int)compress.Value.Values[0] > 1)
            {
                throw new Exception("Compression type unhandled");
            }

            
            var imageWidth = dir.GetDirectory((int)TiffTag.IMAGEWIDTH);
            var imageHeight = dir.GetDirectory((int)TiffTag.IMAGELENGTH);
            var rowStripHeight = dir.GetDirectory((int)TiffTag.ROWSPERSTRIP);

            var stripOffsets = dir.GetDirectory((int)TiffTag.STRIPOFFSETS); // For byte order
            var stripByteCounts = dir.GetDirectory((int)TiffTag.STRIPBYTECOUNTS); // For byte order

            var bitsPerSample = dir.GetDirectory((int)TiffTag.BITSPERSAMPLE);

            var photoType = dir.GetDirectory((int)TiffTag.PHOTOMETRIC);

            var samplesPerPixel = dir.GetDirectory((int)TiffTag.SAMPLESPERPIXEL);

            
            if (this.containsGeoKeyDirectory(dir))
            {
                this.getGeoKeyDirectory(dir);
            }

         
            if (imageWidth.HasValue && imageHeight.HasValue && rowStripHeight.HasValue && stripOffsets.HasValue
                && stripByteCounts.HasValue)
            {
                int width = (int)imageWidth.Value.Values[0];  // Fetch the values from the dir
                int height = (int)imageHeight.Value.Values[0];

                if (width < 0 || height < 0)
                {
                    throw new InvalidDataException("Invalid image dimensions");
                }

                //Image array
                Color[] pixels = new Color[checked(width * height)];

                int bitsPerSampleValue = bitsPerSample.HasValue ? (int)bitsPerSample.Value.Values[0] : 1;

                  
                //Offset values for the determining the stripOffsets y offset per pixel
                //and the lenght of the bytes that we are looking at now
                object[] stripOffsetsValues = stripOffsets.Value.Values;
                object[] stripByteCountValues = stripByteCounts.Value.Values;

                int photoTypeValue = photoType.HasValue ? (int)photoType.Value.Values[0] : 1;
                
                int samplesPerPixel1 = samplesPerPixel.HasValue ? (int)samplesPerPixel.Value.Values[0] : 1;
               
                
                int currentpixeloffset = 0;

                if (stripByteCountValues.Length < stripOffsetsValues.Length)
                {
                    throw new InvalidDataException("Strip byte counts missing");
                }

                for (int i = 0; i < stripOffsetsValues.Length; i++)
                {
                    int offset = (int)stripOffsetsValues[i];
                    int byteCount = (int)stripByteCountValues[i];
                    if (offset < 0 || byteCount < 0 || offset > this._fileData.Length - byteCount)
                    {
                        throw new InvalidDataException("Strip data outside of file data");
                    }

                    byte[] stripBytes = new byte[byteCount];
              
                    Array.Copy(this._fileData, offset, stripBytes, 0, byteCount);
                    this.insertPixelData(pixels, stripBytes, ref currentpixeloffset,
                                            bitsPerSampleValue, samplesPerPixel1, photoTypeValue, width);
                }


                return pixels;
            }

            return null;
        }

        /// <summary>
        /// Checks if entry contains GeoKey or EXIF
        /// </summary>
        /// <param name="dir">the current directory of the file</param>
        /// <returns>Boulean</returns>
        private bool containsGeoKeyDirectory(TiffDirectory dir)
        {
            return dir.GetDirectory((int)TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG).HasValue;
        }


        /// <summary>
        /// Returns the geokeydictionary in the current image
        /// </summary>
        /// <param name="dir">The current directory of the file</param>
        /// <returns>Dictionary to the geokey directory</returns>
        private Dictionary<int, DirectoryEntry> getGeoKeyDirectory(TiffDirectory dir)
        {
            DirectoryEntry? entry = dir.GetDirectory((int)TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG);
            if (!entry.HasValue)
            {
                throw new Exception("No GeoKey Directory found");
            }

            Dictionary<int, DirectoryEntry> geodirectory = new Dictionary<int, DirectoryEntry>();
            
            object[] geoValues = entry.Value.Values;
            int geoKeyCount = entry.Value.Values.Length;
            
            ushort[] geoKeyValues = new ushort[geoKeyCount];
            
            for (int i = 0; i < geoKeyCount; i++)
            {
                geoKeyValues[i] = Convert.ToUInt16(geoValues[i]);
            }

            if (geoKeyValues[0] != 1)
            {
                throw new Exception("Invalid directory version");
            }

            ushort currentKey = geoKeyValues[3];

            for (int i = 0; i < currentKey; i++)
            {
                ushort keyID = geoKeyValues[4 + (i * 4)];
                ushort key_tiff_tag = geoKeyValues[5 + (i * 4)];
                ushort key_count = geoKeyValues[6 + (i * 4)];
                ushort value_offset = geoKeyValues[7 + (i * 4)];
                object[] values = new object[] { (int)value_offset };

                if (key_tiff_tag != 0)
                {
                    DirectoryEntry? currentEntry = dir.GetDirectory(key_tiff_tag);
                    if (!currentEntry.HasValue)
                    {
                        continue;
                    }

                    object[] currentValues = currentEntry.Value.Values;

                    bool isASCII = key_tiff_tag == (int)TiffTag.GEOTIFF_GEOASCIIPARAMSTAG;

                    int byteCount = key_tiff_tag == (int)TiffTag.GEOTIFF_GEOASCIIPARAMSTAG ? 1 : 8;

                    if (isASCII)
                    {
                        byte[] parsedValues = new byte[byteCount * key_count];
                        int tmpPosition = 0;

                        for (int x = value_offset * byteCount; tmpPosition < key_count * byteCount; )
                        {
                            parsedValues[tmpPosition++] = Convert.ToByte(currentValues[x]);
                            x++;
                        }

                        values = new object[] { Encoding.ASCII.GetString(parsedValues).Replace("|", string.Empty) };
                    }
                    else
                    {
                        object[] setValues = new object[key_count];
                        for (int x = 0; x < key_count; x++)
                        {
                            setValues[x] = currentValues[value_offset + x];
                        }

                        values = setValues;
                    }
                }

                geodirectory.Add(
                    keyID, new DirectoryEntry { Count = key_count, Tag = keyID, Type = key_tiff_tag, Values = values });
            }

            return geodirectory;
        }

        /// <summary>
        /// Insert pixel data from stripBytes, which contains current pixel bytes.
        /// IMPORTANT. This takes each Pixelbyte pair and put it into an RGB color value
        /// placed out in a big array of values chronologically via index
        /// </summary>
        /// <param name="pixels"></param>
        /// <param name="stripBytes"></param>
        /// <param name="currentOffset"></param>
        /// <param name="bitsPerSample"></param>
        /// <param name="samplesPerPixel"></param>
        /// <param name="photoType"></param>
        /// <param name="width"></param>
        private void insertPixelData(
            Color[] pixels, byte[] stripBytes, ref int currentOffset, int bitsPerSample, 
            int samplesPerPixel, int photoType, int width)
        {
            bool invertColors = photoType == 0;
            bool isGrayScale = photoType < 2;
            for (int i = 0; i < stripBytes.Length;)
            {
                // 1 = Gray, Black as zero
                // 0 = Gray, White as zero
                if (isGrayScale)
                {
                    int[] colors = this.getNextColorComponent(stripBytes, i, bitsPerSample, invertColors);
                    i += Math.Max(1, bitsPerSample / 8);
                    foreach (int color in colors)
                    {
                        pixels[currentOffset++] = Color.FromArgb(color, color, color);
                        if (currentOffset % width == 0)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    int[] pixelValues = new int[samplesPerPixel];
                    for (int s = 0; s < samplesPerPixel; s++)
                    {
                        pixelValues[s] = this.getNextColorComponent(stripBytes, i, bitsPerSample, invertColors)[0];
                        i += Math.Max(1, bitsPerSample / 8);
                    }
                    if (samplesPerPixel == 3) // red, green, blue
                    {
                        pixels[currentOffset++] = Color.FromArgb(pixelValues[0], pixelValues[1], pixelValues[2]);
                    }
                    else if (samplesPerPixel == 4) // red, green, blue, alpha
                    {
                        pixels[currentOffset++] = Color.
                            FromArgb(pixelValues[3], pixelValues[0], pixelValues[1], pixelValues[2]);
                    }
                    else
                    {
                        throw new Exception("Photometric interpretation unhandled");
                    }
                }
            }
        }

        /// <summary>
        /// Reads the next color component(s) from the strip bytes.
        /// </summary>
        /// <param name="stripBytes"></param>
        /// <param name="offset"></param>
        /// <param name="bitsPerSample"></param>
        /// <param name="invertedColors"></param>
        /// <returns></returns>
        private int[] getNextColorComponent(byte[] stripBytes, int offset, int bitsPerSample, bool invertedColors)
        {
            // If this really is a GrayScale image
            if (bitsPerSample <= 8)
            {
                int retvalSize = 8 / bitsPerSample;
                int[] retval = new int[retvalSize];
                byte currentByte = stripBytes[offset];
                double colorDepth = 255.0 / ((1 << bitsPerSample) - 1);

                for (int i = 0; i < retvalSize; i++)
                {
                    int colorBlock = (currentByte >> ((retvalSize - 1 - i) * bitsPerSample)) & ((1 << bitsPerSample) - 1);
                    colorBlock = Math.Min(255, (int)(colorDepth * colorBlock));
                    if (invertedColors)
                    {
                        colorBlock = 255 - colorBlock;
                    }

                    retval[i] = colorBlock;
                }

                return retval;
            }



            // if this is an RGB/RGBA image
            if (bitsPerSample <= 32)
            {
                int colorBytes = bitsPerSample / 8;
                int color = 0;
                for (int i = 0; i < colorBytes; i++)
                {
                    byte conByte = stripBytes[offset + i];
                    color |= conByte << (8 * (this._littleEndian ? i : colorBytes - 1 - i));
                }

                return new int[] { (int)((uint)color >> (8 * (colorBytes - 1))) };
            }

            throw new Exception("Cannot handle color depth > 32");
        }
    }
}
