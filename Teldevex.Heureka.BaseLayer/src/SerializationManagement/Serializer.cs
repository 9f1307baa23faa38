/*
 * Saves an object graph of type T to a file with the BinaryFormatter and loads it back, with
 * loading limited by AllowedTypesBinder.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement;
public static class Serializer<T> where T : class {
	public static T Load(string path) {
		using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
			return Load(stream);
		}
	}

	public static T Load(FileStream stream) {
		BinaryFormatter bformatter = new BinaryFormatter { Binder = new AllowedTypesBinder() };
		// When the stored root is of another type, as returns null.
		return bformatter.Deserialize(stream) as T;
	}

	public static void Save(T serializableObject, string path) {
		using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate)) {
			Save(serializableObject, stream);
		}
	}

	public static void Save(T serializableObject, FileStream stream) {
		BinaryFormatter bformatter = new BinaryFormatter();
		stream.Position = 0;
		bformatter.Serialize(stream, serializableObject);
		// OpenOrCreate keeps an old file's length, so the stream is truncated where the new data
		// ends.
		stream.SetLength(stream.Position);
		stream.Flush();
	}
}
