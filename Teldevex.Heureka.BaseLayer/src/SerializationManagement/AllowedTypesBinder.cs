using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement
{
    /// <summary>
    /// Binder for the BinaryFormatter that reads files and stored bytes. It lets through the program's
    /// own types (and those of assemblies built against it) and the plain framework types their graphs
    /// hold: primitives, strings, enums, arrays, DateTime, TimeSpan, Guid, decimal, Version, Color,
    /// Nullable, Tuple, BindingList and the System.Collections containers and comparers, generic
    /// arguments checked too. Any other type is refused with a SerializationException. A caller's
    /// binder, when given, maps the name first; the type it returns is checked the same way.
    /// </summary>
    public sealed class AllowedTypesBinder : SerializationBinder
    {
        private static readonly Assembly _program = typeof(AllowedTypesBinder).Assembly;
        private static readonly Assembly[] _collections = { typeof(object).Assembly, typeof(Uri).Assembly, typeof(HashSet<>).Assembly };

        private readonly SerializationBinder _inner;

        public AllowedTypesBinder(SerializationBinder inner = null)
        {
            _inner = inner;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = _inner?.BindToType(assemblyName, typeName) ?? Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !isAllowed(type))
                throw new SerializationException("The type " + typeName + ", " + assemblyName + " is not allowed here.");
            return type;
        }

        private static bool isAllowed(Type type)
        {
            if (type.IsArray)
                return isAllowed(type.GetElementType());
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return isAllowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(isAllowed);
            return type.Assembly == _program || type.IsPrimitive || type.IsEnum
                || type == typeof(object) || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Version) || type == typeof(Color)
                || type == typeof(Nullable<>) || type == typeof(BindingList<>)
                || type.FullName.StartsWith("System.Tuple`") && type.Assembly == typeof(object).Assembly
                || (type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic") && _collections.Contains(type.Assembly)
                || type.Assembly.GetReferencedAssemblies().Any(a => a.Name == _program.GetName().Name);
        }
    }
}
