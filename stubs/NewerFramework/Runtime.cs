// .NET 5-8 runtime types and members that net48 lacks and no served polyfill package covers, a
// replacement doing the work on .NET Framework, as far as the callers use them:
// DateOnly and TimeOnly (a date without time, a time of day), List<T>.Slice,
// CollectionsMarshal.GetValueRefOrAddDefault (a reference into the dictionary's own storage),
// and AssemblyLoadContext.Default (the application domain: its assemblies, loading by path, and
// the Resolving event over AppDomain.AssemblyResolve).
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace System
{
    public readonly struct DateOnly : IComparable, IComparable<DateOnly>, IEquatable<DateOnly>
    {
        readonly DateTime _date;

        DateOnly(DateTime date) { _date = date.Date; }

        public static DateOnly FromDateTime(DateTime dateTime) => new DateOnly(dateTime);

        public int Year => _date.Year;

        public DateTime ToDateTime(TimeOnly time) => _date.Add(time.ToTimeSpan());

        public int CompareTo(DateOnly other) => _date.CompareTo(other._date);
        public int CompareTo(object obj) => obj is DateOnly other ? CompareTo(other) : obj == null ? 1 : throw new ArgumentException("Object must be of type DateOnly.");
        public bool Equals(DateOnly other) => _date == other._date;
        public override bool Equals(object obj) => obj is DateOnly other && Equals(other);
        public override int GetHashCode() => _date.GetHashCode();
        public override string ToString() => _date.ToShortDateString();

        public static bool operator ==(DateOnly a, DateOnly b) => a.Equals(b);
        public static bool operator !=(DateOnly a, DateOnly b) => !a.Equals(b);
        public static bool operator <(DateOnly a, DateOnly b) => a._date < b._date;
        public static bool operator >(DateOnly a, DateOnly b) => a._date > b._date;
        public static bool operator <=(DateOnly a, DateOnly b) => a._date <= b._date;
        public static bool operator >=(DateOnly a, DateOnly b) => a._date >= b._date;
    }

    public readonly struct TimeOnly
    {
        readonly TimeSpan _time;

        public static TimeOnly MinValue => default;

        public TimeSpan ToTimeSpan() => _time;
    }
}

namespace System.Collections.Generic
{
    public static class ListSliceExtensions
    {
        /// <summary>A shallow copy of count elements from start, as List&lt;T&gt;.Slice of .NET 8.</summary>
        public static List<T> Slice<T>(this List<T> list, int start, int count) => list.GetRange(start, count);
    }
}

namespace System.Runtime.InteropServices
{
    public static class CollectionsMarshal
    {
        delegate ref TValue ValueRef<TKey, TValue>(Dictionary<TKey, TValue> dictionary, int index);

        /// <summary>
        /// A reference to the value stored under key; a missing key is first added with its default
        /// value (exists is then false). The reference is valid until the dictionary changes.
        /// </summary>
        public static ref TValue GetValueRefOrAddDefault<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, out bool exists)
        {
            int index = Access<TKey, TValue>.FindEntry(dictionary, key);
            exists = index >= 0;
            if (!exists)
            {
                dictionary.Add(key, default);
                index = Access<TKey, TValue>.FindEntry(dictionary, key);
            }
            return ref Access<TKey, TValue>.Value(dictionary, index);
        }

        /// <summary>The dictionary's entry lookup and a reference to an entry's value (fields of .NET Framework and Mono alike).</summary>
        static class Access<TKey, TValue>
        {
            public static readonly Func<Dictionary<TKey, TValue>, TKey, int> FindEntry = (Func<Dictionary<TKey, TValue>, TKey, int>)
                typeof(Dictionary<TKey, TValue>).GetMethod("FindEntry", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(TKey) }, null)
                    .CreateDelegate(typeof(Func<Dictionary<TKey, TValue>, TKey, int>));

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            static readonly FieldInfo entries = typeof(Dictionary<TKey, TValue>).GetField("_entries", flags) ?? typeof(Dictionary<TKey, TValue>).GetField("entries", flags);
            static readonly IntPtr offset = valueOffset();

            public static readonly ValueRef<TKey, TValue> Value = (ValueRef<TKey, TValue>)typeof(Access<TKey, TValue>).GetMethod(nameof(value), BindingFlags.Static | BindingFlags.NonPublic)
                .MakeGenericMethod(entries.FieldType.GetElementType()).CreateDelegate(typeof(ValueRef<TKey, TValue>));

            static ref TValue value<TEntry>(Dictionary<TKey, TValue> dictionary, int index) =>
                ref Unsafe.As<TEntry, TValue>(ref Unsafe.AddByteOffset(ref ((TEntry[])entries.GetValue(dictionary))[index], offset));

            /// <summary>The byte offset of the value in an entry (Mono's dynamic methods return no references).</summary>
            static IntPtr valueOffset()
            {
                Type entry = entries.FieldType.GetElementType();
                var method = new DynamicMethod("ValueOffset", typeof(IntPtr), new[] { typeof(Array) }, typeof(Dictionary<TKey, TValue>), true);
                ILGenerator il = method.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Ldelema, entry);
                il.Emit(OpCodes.Ldflda, entry.GetField("value", flags));
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Ldelema, entry);
                il.Emit(OpCodes.Sub);
                il.Emit(OpCodes.Ret);
                return ((Func<Array, IntPtr>)method.CreateDelegate(typeof(Func<Array, IntPtr>)))(Array.CreateInstance(entry, 1));
            }
        }
    }
}

namespace System.Runtime.Loader
{
    public class AssemblyLoadContext
    {
        Func<AssemblyLoadContext, AssemblyName, Assembly> _resolving;

        AssemblyLoadContext() { }

        public static AssemblyLoadContext Default { get; } = new AssemblyLoadContext();

        public IEnumerable<Assembly> Assemblies => AppDomain.CurrentDomain.GetAssemblies();

        public Assembly LoadFromAssemblyPath(string assemblyPath) => Assembly.LoadFrom(assemblyPath);

        /// <summary>Asked, in order, for an assembly the runtime could not find; the first answer that is not null is taken.</summary>
        public event Func<AssemblyLoadContext, AssemblyName, Assembly> Resolving
        {
            add
            {
                if (_resolving == null)
                    AppDomain.CurrentDomain.AssemblyResolve += onAssemblyResolve;
                _resolving += value;
            }
            remove
            {
                _resolving -= value;
                if (_resolving == null)
                    AppDomain.CurrentDomain.AssemblyResolve -= onAssemblyResolve;
            }
        }

        Assembly onAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name);
            foreach (Func<AssemblyLoadContext, AssemblyName, Assembly> handler in _resolving.GetInvocationList())
            {
                Assembly assembly = handler(this, name);
                if (assembly != null)
                    return assembly;
            }
            return null;
        }
    }
}
