/*
 * Builds a runtime type that extends HabitatData with one double-typed field per habitat model and
 * returns that type's properties. The models come either from every habitat model the manager
 * finds or, when an optimization is given, from that optimization's simulation model rows in the
 * active project's database. HabitatObjectBuilder produces the extended object. A fresh instance
 * of its type receives copies of the object's non-null property values through SetMemberValue and
 * is appended to the builder's object list. GetPropertyInfo rebuilds the whole type on every call
 * just to find one property by name.
 */
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.HabitatModel.Models;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.DynamicObject
{
    /// <summary>
    /// DynamicObjectHelper
    /// </summary>
    internal class DynamicObjectHelper
    {
        /// <summary>
        /// Writes a value through reflection to a field or to a non-indexed property, since the
        /// index argument is null; any other member kind throws ArgumentException.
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
                    throw new System.ArgumentException("MemberInfo must be of type FieldInfo or PropertyInfo", nameof(member));
            }
        }  

        /// <summary>
        /// Passing null selects the manager's full model list; otherwise rows are read for
        /// optimization.Guid, and each Field also carries the row's simulation model Guid, which
        /// the null branch leaves null.
        /// </summary>
        public static PropertyInfo[] GetPropertyInfos(IOptimization optimization = null)
        {            
            Type OriginalType = typeof(HabitatData);
            // Get Habitat Models
            var DataBaseHandler = new HabitatModelDbHandler(Service<IProjectService>.Get().ActiveProject);
            List<Field> FieldList = new List<Field>();
            if (optimization == null)
            {
                var ht = new HabitatModelManager();
                var habitatModels = ht.FindAllHabitatModels();
                habitatModels.ToList().ForEach(m => FieldList.Add
                (new Field { Guid = null, FieldName = m.Name, FieldType = typeof(double), Description = m.Description, DisplayName = m.DisplayName }));

            }
            else 
            {
                var habitatModels = DataBaseHandler.GetHabitatSimulationModels(optimization.Guid);
                foreach (DataRow row in habitatModels.Rows) 
                {
                    FieldList.Add( new Field { Guid = row["HabitatSimulationModelGuid"].ToString(), FieldName = row["HabitatModelName"].ToString(), FieldType = typeof(double), Description = row["HabitatModelDescription"].ToString(), DisplayName = row["HabitatModelDisplayName"].ToString() });
                }
            }    
            
            // Blank or whitespace display names fall back to the model name, so a model named
            // Moose with DisplayName "" is shown as Moose.
            foreach (var f in FieldList)
            {
                if (string.IsNullOrWhiteSpace(f.DisplayName))
                {
                    f.DisplayName = f.FieldName;
                }
            }

            // Create new dynamic object type adding fields
            HabitatObjectBuilder habitatObjectBuilder = new HabitatObjectBuilder();
            var dyamicObject = habitatObjectBuilder.CreateNewObject(OriginalType.FullName, FieldList);

            // Get Modified Object list and add a dynamic object 
            var dyamicList = habitatObjectBuilder.GetObjectList();
            Type type = dyamicObject.GetType();
            // Activator requires a public parameterless constructor on the generated type; the new
            // instance starts with default values before the copy loop fills it.
            object instance = Activator.CreateInstance(type);
            var ppDyn = instance.GetType().GetProperties();
            for (int i = 0; i < ppDyn.Length;i++) 
            {
                string propertyName = ppDyn[i].Name;
                MemberInfo[] memberInfo = null;

                PropertyInfo pi = dyamicObject.GetType().GetProperty(propertyName);

                if (pi != null)
                {
                    object value = pi.GetValue(dyamicObject, null);
                    memberInfo = type.GetMember(propertyName);
                    // Null values are skipped, so the instance keeps its default for those
                    // properties.
                    if (value != null && memberInfo != null && !String.IsNullOrEmpty(memberInfo[0].ToString()))
                    {
                        SetMemberValue(memberInfo[0], instance, value);
                    }
                }
                else
                {
                    // Names absent from the dynamic object's type are looked up on HabitatData and
                    // set to null on the instance.
                    memberInfo = OriginalType.GetMember(propertyName);

                    if (memberInfo != null && !String.IsNullOrEmpty(memberInfo[0].ToString()))
                    {
                        SetMemberValue(memberInfo[0], instance, null);
                    }
                }
            }
            // Only the populated copy is added to the builder's object list; dyamicObject itself
            // is not added here.
            dyamicList.Add(instance);
            return dyamicObject.GetType().GetProperties();
        }

        public static PropertyInfo GetPropertyInfo(Type t,string propertyName)
        {                       

            // Matching is exact and case-sensitive, and an unknown name yields null.
            return GetPropertyInfos(null).FirstOrDefault(p => p.Name == propertyName);
        }
    }

    /// <summary>
    /// Describes one member of the generated type: its name, CLR type, descriptive texts and an
    /// optional model Guid.
    /// </summary>
    public class Field
    {
        public string Guid;
        public string FieldName;
        public Type FieldType;
        public string Description;
        public string DisplayName;
    }

    /// <summary>
    /// Carries a model Guid string and, through AttributeUsage, may be applied only to properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ModelGuidAttribute : Attribute
    {
        public string Guid;
        public ModelGuidAttribute(string guid)
        {
            this.Guid = guid;
        }
    }
}
