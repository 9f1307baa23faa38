/*
 * Builds one property descriptor per key of a ValuePerEnum value. Each descriptor gets the unit
 * and type converter of the property that holds the value, plus that key's default. The defaults
 * come from a ValuePerEnum stored in the property's ObjectDefaultValuesAttribute. Returns null
 * when the context has no property descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public static class ValuePerEnum
    {
        public static PropertyDescriptorCollection GetProperties<TEnum, TVal>(ITypeDescriptorContext context,
            ValuePerEnum<TEnum, TVal> vpe, Attribute[] attributes) where TEnum : struct, IConvertible 
            where TVal:struct,IComparable<TVal>
        {
            var pd = context.PropertyDescriptor;
            if (pd == null)
            {
                return null;
            }
            // Descriptors get a null command manager when no environment service is loaded.
            var mgr = ServiceManager.Instance.IsServiceLoaded<IEnvironmentService>() ? Service<IEnvironmentService>.Get().CommandManager : null;
            var allEnums = ((TEnum[]) Enum.GetValues(typeof(TEnum))).Cast<TEnum>().ToArray();
            var ua = (UnitAttribute) pd.Attributes[typeof (UnitAttribute)];
            var tc = (TypeConverterAttribute) pd.Attributes[typeof(TypeConverterAttribute)];
            // The attribute is read as a DefaultValueAttribute whose Value must be a ValuePerEnum
            // holding the defaults, one per key.
            var doa = (DefaultValueAttribute) pd.Attributes[typeof(ObjectDefaultValuesAttribute)];
            var descriptors = new PropertyDescriptor[vpe.Keys.Count];
            foreach (var (e, i) in vpe.Keys.Select((e, i) => (e, i)))
            {
                var spDef = (ValuePerEnum<TEnum, TVal>)doa.Value;
                var def = spDef[e];
                var defa = new DefaultValueAttribute(def);
                // For bool values BooleanConverter replaces the property's own converter.
                var tc2 = typeof(TVal) == typeof(bool) ? new TypeConverterAttribute(typeof(BooleanConverter)) : null;
                // A missing unit or converter attribute is dropped rather than passed on as null.
                var globalAttributes = new List<Attribute> { ua, tc2 ?? tc, defa }.Where(a => a != null).ToArray();
                descriptors[i] = new ValuePerEnum<TEnum,TVal>.ValuePerEnumDescriptor(allEnums[i], def, mgr, globalAttributes);
            }

            return new PropertyDescriptorCollection(descriptors);
        }
    }
}
