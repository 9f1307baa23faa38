/*
 * Turns a set of habitat models into a runtime-compiled class with one double property per model,
 * so the habitat indicators are known only from the project database. GetPropertyInfos gathers the
 * models into Field records: either every model known to HabitatModelManager, or the simulation
 * models tied to one optimization. It hands them to HabitatObjectBuilder, which emits a new
 * dynamic assembly and a type named after HabitatData. Each emitted property carries Description
 * and DisplayName attributes, and optimization models also get a ModelGuidAttribute. Because every
 * call defines a new assembly, each call returns properties of a distinct type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.HabitatModel.Models;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
namespace Teldevex.Heureka.DomainLayer.HabitatModel.DynamicObject
{
    internal class DynamicObjectHelper
    {
        /// <summary>
        /// Assigns value to a field or property of target through reflection; any other member
        /// kind, such as a method or event, raises ArgumentException.
        /// </summary>
        public static void SetMemberValue(MemberInfo member, object target, object value)
        {
            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    ((FieldInfo)member).SetValue(target, value);
                    break;
                case MemberTypes.Property:
                    ((PropertyInfo)member).SetValue(target, value, null);
                    break;
                default:
                    throw new ArgumentException("MemberInfo must be of type FieldInfo or PropertyInfo", nameof(member));
            }
        }

        /// <summary>
        /// Loop thorugh fieldinfo and get habitat properties
        /// </summary>
        /// <returns></returns>
        public static PropertyInfo[] GetPropertyInfos(IOptimization optimization = null)
        {
            // The compiled type takes HabitatData's full name but lives in its own dynamic
            // assembly, so it is a separate type from HabitatData.
            Type type = typeof(HabitatData);
            // Opened against the active project on every call, though only the optimization branch
            // reads from it.
            var habitatDbHandler = new HabitatModelDbHandler(Service<IProjectService>.Get().ActiveProject);
            var fieldTypes = new List<Field>();

            // Without an optimization, every known model becomes a property and no guid is
            // recorded. With one, only the simulation models stored under optimization.Guid are
            // used, and each keeps its simulation model guid.
            if (optimization == null)
            {
                var manager = new HabitatModelManager();
                foreach (var habitat in manager.FindAllHabitatModels())
                {
                    fieldTypes.Add(new Field { Guid = null, FieldName = habitat.Name, FieldType = typeof(double), Description = habitat.Description, DisplayName = habitat.DisplayName });
                }
            }
            else
            {

                foreach (var model in habitatDbHandler.GetHabitatSimulationModels(optimization.Guid))
                {
                    fieldTypes.Add(new Field { Guid = model.HabitatSimulationModelGuid.ToString(), FieldName = model.HabitatModelName, FieldType = typeof(double), Description = model.HabitatModelDescription, DisplayName = model.HabitatModelDisplayName });
                }

              
            }
            foreach (var field in fieldTypes) {
                // A blank or whitespace display name falls back to the field name, e.g. FieldName
                // "X" with DisplayName " " is shown as "X".
                if (string.IsNullOrWhiteSpace(field.DisplayName))
                {
                    field.DisplayName = field.FieldName;
                }
            }

            var habitatObjectBuilder = new HabitatObjectBuilder();
            // Compiles the type and returns a default instance whose double properties all start
            // at 0.
            var newObject = habitatObjectBuilder.CreateNewObject(type.FullName, fieldTypes);
            var objectList = habitatObjectBuilder.GetObjectList();

            var defObject = newObject.GetType();

            // A second instance of the same type; the loop copies each property value from
            // newObject into it through SetMemberValue.
            var defInstance = Activator.CreateInstance(defObject);
           
            var properties = defInstance.GetType().GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                string name = properties[i].Name;
                MemberInfo[] memberInfo = null;

                var created = newObject.GetType().GetProperty(name);

                if (created != null)
                {
                    var value = created.GetValue(newObject, null);
                    memberInfo = defObject.GetMember(name);
                    // Values read here are boxed doubles, so value is never null and every
                    // property is copied; memberInfo[0] is the matching property.
                    if (value != null && memberInfo != null && !string.IsNullOrEmpty(memberInfo[0].ToString()))
                    {
                        SetMemberValue(memberInfo[0], defInstance, value);
                    }
                }
                else
                {
                    memberInfo = type.GetMember(name);
                    if (memberInfo != null && !string.IsNullOrEmpty(memberInfo[0].ToString()))
                    {
                        SetMemberValue(memberInfo[0], defInstance, null);
                    }
                }
            }

            // The filled instance goes into the builder's typed list, but that list is not
            // returned, so callers see only the property metadata.
            objectList.Add(defInstance);
										
            // The returned properties carry the description, display name and, when a guid was
            // given, the model guid attribute.
            return newObject.GetType().GetProperties();
        }

        public static PropertyInfo GetPropertyInfo(Type t, string propertyName)
        {
            // Rebuilds the all-models type on every call and returns the first property whose name
            // matches exactly (case-sensitive), or null if none does.
            return GetPropertyInfos().FirstOrDefault(p => p.Name == propertyName);
        }
    }

    /// <summary>
    /// Carries one model's metadata into the emitter; Guid is null in the all-models case, which
    /// suppresses the ModelGuidAttribute.
    /// </summary>
    public class Field
    {
        public string Guid;
        public string FieldName;
        public Type FieldType;
        public string Description;
        public string DisplayName;
        
    }
    public class HabitatObjectBuilder
    {                
        /// <summary>
        /// Null until CreateNewObject runs; GetObjectList needs it to be set.
        /// </summary>
        public Type ObjectType { get; set; }     

        public HabitatObjectBuilder()
        {
            ObjectType = null;
        }

        public object CreateNewObject(string typeSignature, List<Field> fields)
        {
            ObjectType = CompileResultType(fields, typeSignature);
            return Activator.CreateInstance(ObjectType);
        }

        /// <summary>
        /// Builds an empty List&lt;T&gt; of the compiled type; if CreateNewObject has not run,
        /// ObjectType is null and MakeGenericType throws.
        /// </summary>
        public System.Collections.IList GetObjectList()
        {
            var resultList = typeof(List<>);
            var constructedListType = resultList.MakeGenericType(ObjectType);

            return (System.Collections.IList)Activator.CreateInstance(constructedListType);
        }

        /// <summary>
        /// Each Field becomes one property; CreateType completes the type, so nothing can be added
        /// to it after this returns.
        /// </summary>
        public static Type CompileResultType(List<Field> Fields, string typeSignature)
        {
            TypeBuilder tb = getTypeBuilder(typeSignature);

            foreach (var field in Fields)
                 createProperty(tb, field.FieldName, field.FieldType, field.Description, field.DisplayName, field.Guid );

            Type objectType = tb.CreateType();
            return objectType;
        }

        private static TypeBuilder getTypeBuilder(string typeSignature)
        {
            // Every call defines a new run-only assembly, so repeated builds never clash over the
            // type name but also never reuse a type.
            AssemblyName an = new AssemblyName("Teldevex.Heureka.DynamicTypes");
            AssemblyBuilder assemblyBuilder = AssemblyBuilder.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("MainModule");
            TypeBuilder tb = moduleBuilder.DefineType(typeSignature ,TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit | TypeAttributes.AutoLayout, null);
            Type[] attributeTypes = new Type[] { typeof(string), typeof(bool), typeof(bool) };
            // Marks the type with the result attribute ("Habitat Data", false, true) and a help
            // page attribute. Both constructors are looked up by exact parameter types, so they
            // must match these signatures.
            CustomAttributeBuilder attributeBuilder = new CustomAttributeBuilder(typeof(TreatmentUnitResultAttribute).GetConstructor(attributeTypes), new object[] {"Habitat Data", false, true});
            tb.SetCustomAttribute(attributeBuilder);

            Type[] types = new Type[] { typeof(string), typeof(HelpPageType) };
            CustomAttributeBuilder customAttributeBuilder = new CustomAttributeBuilder(typeof(HelpPageAttribute).GetConstructor(types), new object[] { "HabitatData_Results", HelpPageType.Help });
            tb.SetCustomAttribute(customAttributeBuilder);

            return tb;
        }
        
        private static void createProperty(TypeBuilder tb, string propertyName, Type propertyType, string description, string displayName, string guid)
        {
            // The backing field is the property name with a leading underscore, e.g. "_X" for
            // property "X".
            FieldBuilder fieldBuilder = tb.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);
            
            PropertyBuilder propertyBuilder = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);
            // The getter loads this (Ldarg_0), reads the backing field and returns it.
            MethodBuilder getPropMthdBldr = tb.DefineMethod("get_" + propertyName, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, propertyType, Type.EmptyTypes);
            ILGenerator getIl = getPropMthdBldr.GetILGenerator();
		    

            // Each attribute takes one string argument. A null description is passed as an empty
            // string; a null display name makes createAttribute throw, because it reads each
            // argument's runtime type.
            CustomAttributeBuilder customAttributeBuilder = createAttribute(typeof(DescriptionAttribute), new[] { description ?? string.Empty });
            propertyBuilder.SetCustomAttribute(customAttributeBuilder);
            CustomAttributeBuilder customAttributeBuilder2 = createAttribute(typeof(DisplayNameAttribute), new[] { displayName });
            propertyBuilder.SetCustomAttribute(customAttributeBuilder2);

            if (!string.IsNullOrEmpty(guid))
            {
                CustomAttributeBuilder customAttributeBuilder3 = createAttribute(typeof(ModelGuidAttribute), new[] { guid});
                propertyBuilder.SetCustomAttribute(customAttributeBuilder3);
            }
		    

            getIl.Emit(OpCodes.Ldarg_0);
            getIl.Emit(OpCodes.Ldfld, fieldBuilder);
            getIl.Emit(OpCodes.Ret);

            MethodBuilder setPropMthdBldr =
                tb.DefineMethod("set_" + propertyName,
                  MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
                  null, new[] { propertyType });

            ILGenerator setIl = setPropMthdBldr.GetILGenerator();
            Label modifyProperty = setIl.DefineLabel();
            Label exitSet = setIl.DefineLabel();

            // The setter stores its argument (Ldarg_1) into the backing field of this (Ldarg_0)
            // with no checks or notification.
            setIl.MarkLabel(modifyProperty);
            setIl.Emit(OpCodes.Ldarg_0);
            setIl.Emit(OpCodes.Ldarg_1);
            setIl.Emit(OpCodes.Stfld, fieldBuilder);

            setIl.Emit(OpCodes.Nop);
            setIl.MarkLabel(exitSet);
            setIl.Emit(OpCodes.Ret);

            // Binding both accessors makes the property read-write, which the SetMemberValue calls
            // in GetPropertyInfos require.
            propertyBuilder.SetGetMethod(getPropMthdBldr);
            propertyBuilder.SetSetMethod(setPropMthdBldr);
        }

        /// <summary>
        /// Picks the attribute constructor whose parameter types equal the runtime types of the
        /// arguments; e.g. one string selects a (string) constructor. The string[] passed by
        /// callers is used directly as the params array.
        /// </summary>
        private static CustomAttributeBuilder createAttribute(Type attributeType, params object[] list)
        {
            var types = list.Select(o => o.GetType()).ToArray();
            var constructorInfoObj = attributeType.GetConstructor(types);
            if (constructorInfoObj == null)
            {
                // Raised when the attribute has no constructor with exactly those parameter types.
                throw new Exception("No matching constructor found for type " + attributeType.Name);
            }

            return new CustomAttributeBuilder(constructorInfoObj, list);
        }


    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ModelGuidAttribute : Attribute
    {
        /// <summary>
        /// The simulation model guid as a string; set only on properties built from an
        /// optimization.
        /// </summary>
        public string Guid;
      

        public ModelGuidAttribute(string guid)
        {
            Guid = guid;
        }
    }
}
