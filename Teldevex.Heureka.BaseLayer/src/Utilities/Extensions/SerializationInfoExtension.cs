/*
 * Extensions that read and write SerializationInfo entries by name. Collections and dictionaries
 * are packed into one entry through SerializationWriter and SerializationReader. A dictionary is
 * written as its count followed by alternating key and value objects, so GetDictionary must read
 * an entry that AddDictionary wrote under the same name.
 */
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class SerializationInfoExtension
{
/// <summary>
/// Scans the entries for the key before calling GetValue, because SerializationInfo.GetValue throws
/// on a missing name. Here, a missing key returns false with value left at default.
/// </summary>
public static bool TryGetValue<T>(this SerializationInfo info, string key, out T? value)
{
var e = info.GetEnumerator();
while (e.MoveNext())
{
if (e.Current.Name == key)
{
value = (T?)info.GetValue(key, typeof(T));
return true;
}
}

value = default;

return false;
}

public static bool ContainsKey(this SerializationInfo info, string key)
{
var e = info.GetEnumerator();
while (e.MoveNext())
{
if (e.Current.Name == key)
return true;
}

return false;
}

/// <summary>
/// The writer is disposed after its contents are stored in info under the given name.
/// </summary>
public static void AddCollection<T>(this SerializationInfo info, string name, ICollection<T> data)
{
using (var writer = SerializationWriter.GetWriter())
{
writer.Write(data);
writer.AddToInfo(info, name);
}
}

public static IList<T>? GetCollection<T>(this SerializationInfo info, string name)
{
using (var reader = SerializationReader.GetReader(info, name))
{
return reader.ReadList<T>();
}
}

public static void AddDictionary<T, U>(this SerializationInfo info, string name, IDictionary<T, U> dictionary) where U : ISerializable
{
using (var writer = SerializationWriter.GetWriter())
{
writer.Write(dictionary.Count);
foreach (var entry in dictionary)
{
writer.WriteObject(entry.Key);
writer.WriteObject(entry.Value);
}
writer.AddToInfo(info, name);
}
}

/// <summary>
/// Each key and value is passed through Convert.ChangeType to the target type. Entries whose key
/// ends up null are skipped, and a repeated key keeps its last value.
/// </summary>
public static IDictionary<T, U> GetDictionary<T, U>(this SerializationInfo info, string name)
{
var dictionary = new Dictionary<T, U>();

using var reader = SerializationReader.GetReader(info, name);
var count = reader.ReadInt32();
for (var i = 0; i < count; i++)
{
var key = (T)Convert.ChangeType(reader.ReadObject(null), typeof(T))!;
var value = (U)Convert.ChangeType(reader.ReadObject(null), typeof(U))!;
if (key != null)
dictionary[key] = value;
}

return dictionary;
}
}
}
