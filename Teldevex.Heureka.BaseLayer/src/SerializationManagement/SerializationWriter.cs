/*
 * Writes values into a memory stream in the layout SerializationReader reads: strings behind a
 * marker byte (null without one), arrays and collections behind their length (-1 for null),
 * DateTime as ticks, Guid as a string, and any object behind a SerializationType tag, with the
 * BinaryFormatter for types that have no tag. AddToInfo stores the bytes in a SerializationInfo,
 * where SerializationReader.GetReader finds them under the same key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement
{
    public class SerializationWriter : BinaryWriter
    {
        private SerializationWriter(Stream s)
            : base(s)
        {
        }

        public static SerializationWriter GetWriter()
        {
            return new SerializationWriter(new MemoryStream(1024));
        }

        /// <summary>
        /// Stores what has been written under key, "X" when no key is given.
        /// </summary>
        public void AddToInfo(SerializationInfo info, string key = null)
        {
            Flush();
            info.AddValue(key ?? "X", ((MemoryStream)BaseStream).ToArray(), typeof(byte[]));
        }

        public override void Write(string str)
        {
            if (str == null)
            {
                Write((byte)SerializationType.nullType);
            }
            else
            {
                Write((byte)SerializationType.stringType);
                base.Write(str);
            }
        }

        // new, not override: an override would lose overload resolution to Write<T>(ICollection<T>).
        public new void Write(byte[] b)
        {
            if (b == null)
            {
                Write(-1);
            }
            else
            {
                Write(b.Length);
                if (b.Length > 0)
                    base.Write(b);
            }
        }

        public new void Write(char[] c)
        {
            if (c == null)
            {
                Write(-1);
            }
            else
            {
                Write(c.Length);
                if (c.Length > 0)
                    base.Write(c);
            }
        }

        public void Write(DateTime dt)
        {
            Write(dt.Ticks);
        }

        public void Write(Guid guid)
        {
            Write(guid.ToString());
        }

        public void Write<T>(ICollection<T> c)
        {
            if (c == null)
            {
                Write(-1);
            }
            else
            {
                Write(c.Count);
                foreach (T item in c)
                    WriteObject(item);
            }
        }

        public void Write<T, U>(IDictionary<T, U> d)
        {
            if (d == null)
            {
                Write(-1);
            }
            else
            {
                Write(d.Count);
                foreach (KeyValuePair<T, U> kvp in d)
                {
                    WriteObject(kvp.Key);
                    WriteObject(kvp.Value);
                }
            }
        }

        public void WriteObject(object obj)
        {
            if (obj == null)
            {
                Write((byte)SerializationType.nullType);
                return;
            }

            switch (obj)
            {
                case bool v: Write((byte)SerializationType.boolType); Write(v); break;
                case byte v: Write((byte)SerializationType.byteType); Write(v); break;
                case ushort v: Write((byte)SerializationType.uint16Type); Write(v); break;
                case uint v: Write((byte)SerializationType.uint32Type); Write(v); break;
                case ulong v: Write((byte)SerializationType.uint64Type); Write(v); break;
                case sbyte v: Write((byte)SerializationType.sbyteType); Write(v); break;
                case short v: Write((byte)SerializationType.int16Type); Write(v); break;
                case int v: Write((byte)SerializationType.int32Type); Write(v); break;
                case long v: Write((byte)SerializationType.int64Type); Write(v); break;
                case char v: Write((byte)SerializationType.charType); Write(v); break;
                // ReadObject reads a tagged string without the marker byte that Write(string) adds.
                case string v: Write((byte)SerializationType.stringType); base.Write(v); break;
                case float v: Write((byte)SerializationType.singleType); Write(v); break;
                case double v: Write((byte)SerializationType.doubleType); Write(v); break;
                case decimal v: Write((byte)SerializationType.decimalType); Write(v); break;
                case DateTime v: Write((byte)SerializationType.dateTimeType); Write(v); break;
                case byte[] v: Write((byte)SerializationType.byteArrayType); Write(v); break;
                case char[] v: Write((byte)SerializationType.charArrayType); Write(v); break;
                default:
                    Write((byte)SerializationType.otherType);
                    Flush();
                    new BinaryFormatter().Serialize(BaseStream, obj);
                    break;
            }
        }
    }
}
