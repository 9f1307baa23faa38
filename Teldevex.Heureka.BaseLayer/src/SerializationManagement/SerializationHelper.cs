/*
 * Provides serialization helpers: it lists the entry names in a SerializationInfo, runs a
 * deserializer while assemblies are resolved by simple name alone, and deserializes XML with
 * serializers cached per type. Version-agnostic resolving is a reference-counted subscription to
 * the default AssemblyLoadContext's Resolving event, guarded by one lock. Each temporary use is
 * counted, and the handler is removed only when the last user finishes.
 * ConfigureAlwaysVersionAgnostic turns the handler on for good; after it runs, the enable and
 * disable steps do nothing.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement
{
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Loader;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    public static class SerializationHelper
    {
        private static bool _ignoringVersion = false;
        private static bool _ignoreVersionConfigured = false;
        private static readonly object _versionLock = new object();
        private static int _versionUsers = 0;
        private static readonly ConcurrentDictionary<Type, XmlSerializer> _xmlDeserializerCache = new ConcurrentDictionary<Type, XmlSerializer>();
        /// <summary>
        /// Collects the names in the order the enumerator returns them; the values are not read.
        /// </summary>
        public static IList<string> GetSerializedNames(this SerializationInfo info)
        {
            var properties = new System.Collections.Generic.List<string>();
            var enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
                properties.Add(enumerator.Name);

            return properties;
        }

        /// <summary>
        /// The handler is enabled before the flag is set, because
        /// enableVersionAgnosticDeserialization returns early once the flag is true. After this
        /// call, disableVersionAgnosticDeserialization never removes the handler.
        /// </summary>
        public static void ConfigureAlwaysVersionAgnostic()
        {
            lock (_versionLock)
            {
                enableVersionAgnosticDeserialization();
                _ignoreVersionConfigured = true;
            }
        }

        /// <summary>
        /// The handler is removed in the finally block, so a deserializer that throws still
        /// releases its use.
        /// </summary>
        public static object DeserializeAsVersionAgnostic(Stream stream, Func<Stream, object> deserializer)
        {
            enableVersionAgnosticDeserialization();

            try
            {
                return deserializer(stream);
            }
            finally
            {
                disableVersionAgnosticDeserialization();
            }
        }

        // --- private methods ---------------------------------------------

        private static void enableVersionAgnosticDeserialization()
        {
            lock (_versionLock)
            {
                if (_ignoreVersionConfigured)
                    return;

                // The count rises on every call, including calls made while the handler is already
                // attached. For example, with two overlapping calls the count goes 1 then 2, and
                // the first disable leaves it at 1 with the handler still attached.
                _versionUsers++;

                if (_ignoringVersion)
                    return;

                AssemblyLoadContext.Default.Resolving +=
                    IgnoreAssemblyVersion;

                _ignoringVersion = true;
            }
        }

        private static void disableVersionAgnosticDeserialization()
        {
            lock (_versionLock)
            {
                if (_ignoreVersionConfigured || !_ignoringVersion)
                    return;

                // The handler is removed only when the count drops to zero.
                if (--_versionUsers > 0)
                    return;

                AssemblyLoadContext.Default.Resolving -=
                    IgnoreAssemblyVersion;

                _ignoringVersion = false;
            }
        }

        private static Func<AssemblyLoadContext, AssemblyName, Assembly> IgnoreAssemblyVersion
        {
            get
            {
                // First returns an assembly already in the context whose simple name matches,
                // ignoring case and version. Otherwise it tries <Name>.dll in the application base
                // directory. It returns null when that file is missing or fails to load, so
                // resolution continues as normal.
                return (context, asmName) =>
                {
                    var loaded = context.Assemblies
                        .FirstOrDefault(a =>
                            a.GetName().Name?.Equals(asmName.Name, StringComparison.OrdinalIgnoreCase) == true);

                    if (loaded != null)
                        return loaded;

                    var path = Path.Combine(
                        AppContext.BaseDirectory,
                        asmName.Name + ".dll");

                    try
                    {
                        return File.Exists(path)
                            ? context.LoadFromAssemblyPath(path)
                            : null;
                    }
                    catch (FileLoadException)
                    {
                        return null;
                    }
                };
            }
        }

        public static object DeserializeXML(Type targetType, byte[] data)
        {
            // One serializer is built per target type and reused. For a generic type, its type
            // arguments are passed as extra types.
            var serializer = _xmlDeserializerCache.GetOrAdd(targetType, key =>
                {
                    return new XmlSerializer(key, key.IsGenericType ? key.GetGenericArguments() : null);
                });
                try
                {
                    using var ms = new MemoryStream(data);
                    return serializer.Deserialize(ms);
                }
                catch (Exception ex)
                {
                    // Any failure is rethrown as InvalidOperationException naming the target type,
                    // with the original exception kept as the inner exception.
                    throw new InvalidOperationException($"Failed to deserialize XML for type {targetType.Name}.", ex);
                }
        }
    }
}
