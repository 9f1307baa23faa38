/*
 * Byte-sized type tags for serialized values. They cover null, bool, each integer width, char,
 * string, floating and decimal numbers, DateTime, byte and char arrays, and a catch-all for other
 * types.
 */
namespace Teldevex.Heureka.BaseLayer.SerializationManagement
{
    enum SerializationType : byte
    {

        /// <summary>
        /// Each value is explicit, so every tag stays fixed even if members are reordered.
        /// </summary>
        nullType = 0,

        boolType = 1,

        byteType = 2,

        uint16Type = 3,

        uint32Type = 4,

        uint64Type = 5,

        sbyteType = 6,

        int16Type = 7,

        int32Type = 8,

        int64Type = 9,

        charType = 10,

        stringType = 11,

        singleType = 12,

        doubleType = 13,

        decimalType = 14,

        dateTimeType = 15,

        byteArrayType = 16,

        charArrayType = 17,

        otherType = 18,
    }
}
