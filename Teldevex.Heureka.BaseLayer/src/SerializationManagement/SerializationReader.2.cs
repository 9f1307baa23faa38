/*
 * Reads back the values SerializationWriter writes, from any stream or from bytes stored in a
 * SerializationInfo: strings behind a marker byte, arrays and collections behind an Int32 length,
 * DateTime as ticks, and tagged objects through ReadObject. Types without a tag go to a
 * BinaryFormatter limited by AllowedTypesBinder. Nothing in the stream names its values, so they
 * must be read in the order and with the methods they were written with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement
{
    public class SerializationReader : BinaryReader
    {
        #region Constructors

        /// <summary>
        /// Instances come only from the GetReader factories.
        /// </summary>
        private SerializationReader(Stream s) : base(s) { }

        /// <summary>
        /// The key defaults to "X", the same default AddToInfo uses, so a writer and a reader that
        /// both omit it meet on the same entry.
        /// </summary>
        public static SerializationReader GetReader(SerializationInfo info, string key = null)
        {
            var memstream = new MemoryStream((byte[])info.GetValue(key ?? "X", typeof(byte[])));
            return new SerializationReader(memstream);
        }
        public static SerializationReader GetReader(Stream stream)
        {
            return new SerializationReader(stream);
        }

        #endregion

        #region Reader Functions

        public override string ReadString()
        {
            // One marker byte is always consumed, but only the string marker is followed by text;
            // any other byte, such as the null marker Write(string) puts, returns null with
            // nothing more read.
            if (ReadByte() == (byte)SerializationType.stringType)
                return base.ReadString();
            return null;
        }
        public byte[] ReadByteArray()
        {
            // A count of -1 marks null and 0 an empty array; for example the Int32 3 followed by
            // three bytes yields a three-byte array.
            var count = ReadInt32();
            if (count > 0)
                return ReadBytes(count);
            if (count < 0)
                return null;
            return new byte[0];
        }
        public char[] ReadCharArray()
        {
            var count = ReadInt32();
            if (count > 0)
                return ReadChars(count);
            if (count < 0)
                return null;
            return new char[0];
        }
        public DateTime ReadDateTime()
        {
            // Only the ticks are stored, so the result's Kind is Unspecified.
            return new DateTime(ReadInt64());
        }

        public Guid ReadGuid()
        {
            return new Guid(ReadString());
        }

        public IList<T> ReadList<T>()
        {
            int count = ReadInt32();
            if (count < 0)
                return null;
            IList<T> list = new List<T>();
            for (int i = 0; i < count; i++)
            {
                // Each element carries its own tag, so a null tag gives a null element.
                list.Add((T)ReadObject());
            }
            return list;
        }

        public IDictionary<T, U> ReadDictionary<T, U>()
        {
            int count = ReadInt32();
            if(count < 0)
                return null;
            IDictionary<T, U> dict = new Dictionary<T, U>();
            for (int i = 0; i < count; i++)
            {
                var key = (T) ReadObject();
                var value = (U) ReadObject();
                // Indexer assignment, so a repeated key keeps its last value instead of throwing.
                dict[key] = value;
            }
            return dict;
        }
        public bool Eof()
        {
            // Needs a stream that reports Length, as the MemoryStream made from SerializationInfo
            // bytes does.
            return BaseStream.Position >= BaseStream.Length;
        }
        public object ReadObject(SerializationBinder binder = null)
        {
            var type = (SerializationType)ReadByte();
            switch (type)
            {
                case SerializationType.boolType:
                    return ReadBoolean();
                case SerializationType.byteType:
                    return ReadByte();
                case SerializationType.uint16Type:
                    return ReadUInt16();
                case SerializationType.uint32Type:
                    return ReadUInt32();
                case SerializationType.uint64Type:
                    return ReadUInt64();
                case SerializationType.sbyteType:
                    return ReadSByte();
                case SerializationType.int16Type:
                    return ReadInt16();
                case SerializationType.int32Type:
                    return ReadInt32();
                case SerializationType.int64Type:
                    return ReadInt64();
                case SerializationType.charType:
                    return ReadChar();
                case SerializationType.stringType:
                    // WriteObject writes a tagged string without the marker byte, so the base
                    // reader is used here and not the override.
                    return base.ReadString();
                case SerializationType.singleType:
                    return ReadSingle();
                case SerializationType.doubleType:
                    return ReadDouble();
                case SerializationType.decimalType:
                    return ReadDecimal();
                case SerializationType.dateTimeType:
                    return ReadDateTime();
                case SerializationType.byteArrayType:
                    return ReadByteArray();
                case SerializationType.charArrayType:
                    return ReadCharArray();
                case SerializationType.otherType:
                    // The formatter reads right after the tag byte, where WriteObject's formatter
                    // wrote. A caller's binder maps the name first, and a type AllowedTypesBinder
                    // refuses ends in a SerializationException.
                    return new BinaryFormatter() { Binder = new AllowedTypesBinder(binder) }.Deserialize(BaseStream);
            }
            // Tags with no case, nullType among them, give null with no further bytes read.
            return null;
        }

        #endregion
    }
}
