/*
 * Saves an object graph of type T to a file with the BinaryFormatter and loads it back, the load
 * side limited to the types AllowedTypesBinder admits.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement
{
    public static class Serializer<T> where T : class
    {
        public static T Load(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return Load(fs);
            }
        }
        public static T Load(FileStream stream)
        {
            BinaryFormatter bf = new BinaryFormatter { Binder = new AllowedTypesBinder() };
            // When the stored root is not a T, as yields null instead of throwing.
            return bf.Deserialize(stream) as T;
        }

        public static void Save(T serializableObject, string path)
        {
            using (var fs = new FileStream(path, FileMode.OpenOrCreate))
            {
                Save(serializableObject, fs);
            }
        }

        public static void Save(T serializableObject, FileStream stream)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // Writing from position 0 and then cutting the length at the end of the new data drops
            // the tail that a longer old file would leave behind, since OpenOrCreate does not
            // truncate.
            stream.Position = 0;
            bf.Serialize(stream, serializableObject);
            stream.SetLength(stream.Position);
            stream.Flush();
        }

    }
}
