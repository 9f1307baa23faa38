using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Attribute to mark if class is to be browsable in ui layer
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    [CLSCompliant(false)]
    public class TreatmentUnitResultAttribute : Attribute
    {
        /// <summary>
        /// Process-wide caches keyed by type. The methods that read and fill them run one at a time
        /// (Monte Carlo runs in parallel fill them together).
        /// </summary>
        private static Dictionary<Type, TreatmentUnitResultAttribute> _attributes = new Dictionary<Type, TreatmentUnitResultAttribute>();
        private static Dictionary<Type, List<PropertyInfo>> _browsableProperties = new Dictionary<Type,List<PropertyInfo>>();
        private static Dictionary<Type, List<PropertyInfo>> _additionalKeys = new Dictionary<Type,List<PropertyInfo>>();
        
        #region class members
        /// <summary>
        /// Indicates if this class is TreatmentResult derived (hence is a result from a prescription)
        /// </summary>
        private bool _treatmentResult;
        /// <summary>
        /// Indicates if this class implements TreatmentUnitResultUserSelectableInterface
        /// </summary>
        private bool _userSelectable;
        /// <summary>
        /// User selectable description of this treatment unit's results...
        /// </summary>
        private string _description;
        /// <summary>
        /// Indicates that the class depends on other result classes being present
        /// </summary>
        private bool _requiresOtherResults;
        
        /// <summary>
        /// One to many class, e.g. result from a prescription with a row per class
        /// </summary>
        private bool _multipleResultsRows;
        /// <summary>
        /// Indicates whether the result is class-distributed and has more than one result row,
        /// e.g. EffectiveAreaTreatmentResult
        /// </summary>
        private bool _classDistributedResultRows;

        /// <summary>
        /// Defaults to false unless a property setter sets it.
        /// </summary>
        private bool _singleResult = false;
        
        /// <summary>
        /// Indicates that treatment unit should specify this action as included in the state at the first index. Example is age (includes regen action)
        /// </summary>
        bool _includeInInitialState;
        /// <summary>
        /// Indicates whether the a special class-based result is included in the final negative results file automagically all applications are included in relassing.
        /// Used for the splitted GreatTreeBiomassResult class, e.g. GreatTreeBiomassResult_below56cm.
        /// </summary>
        bool _includeAfterInAllApplications;
                
        #endregion

        /// <summary>
        /// Indicates if this class depends on results outside of its treatment unit, e.g. end-of-cycle results
        /// </summary>
        public bool RequiresOtherResults
        {
            get { return _requiresOtherResults; }
            set { _requiresOtherResults = value; }
        }
        /// <summary>
        /// Indicates if this class is TreatmentResult derived (hence is a result from a prescription)
        /// </summary>
        public bool TreatmentResult
        {
            get { return _treatmentResult; }
            set { _treatmentResult = value; }
        }
        /// <summary>
        /// Indicates if this class implements TreatmentUnitResultUserSelectableInterface
        /// </summary>
        public bool UserSelectable
        {
            get { return _userSelectable; }
            set { _userSelectable = value; }
        }
        /// <summary>
        /// User selectable description of this treatment unit's results...
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        /// <summary>
        /// One to many class, e.g. result from a prescription with a row per class
        /// </summary>
        public bool MultipleResultRows
        {
            get { return _multipleResultsRows; }
            set { _multipleResultsRows = value; }
        }
        /// <summary>
        /// result is class-distributed and has more than one result row, e.g. EffectiveAreaTreatmentResult
        /// </summary>
        public bool ClassDistributedResultRows
        {
            get { return _classDistributedResultRows; }
            set { _classDistributedResultRows = value; }
        }
        /// <summary>
        /// Whether the Result Unit only has one result. The InitialState/FinalStateSaveInDBResultFile will load the base class (e.g. DiameterClass_TotalReal) instead of a forestindexed class (e.g. SpeciesAndDiameterClass_TotalReal)
        /// </summary>
        public bool SingleResult
        {
            get { return _singleResult; }
            set { _singleResult = value; }
        }
        /// <summary>
        /// Defaults to true through the field initialiser unless the generated-result constructor
        /// sets it otherwise.
        /// </summary>
        public bool GeneratedResult
        {
            get { return _generatedResult; }
            set { _generatedResult = value; }
        }
        /// <summary>
        /// Indicates if this class wants the initial state of the stand included in the result file as something else than the result in the first application. Example is age (includes regen action)
        /// </summary>
        public bool IncludeInInitialState
        {
            get { return _includeInInitialState; }
            set { _includeInInitialState = value; }
        }
        /// <summary>
        /// Indicates whether the a special class-based result is included in the final negative results file automagically all applications are included in relassing.
        /// Used for the splitted GreatTreeBiomassResult class, e.g. GreatTreeBiomassResult_below56cm.
        /// </summary>
        public bool IncludeAfterInAllApplications { get { return _includeAfterInAllApplications; } set { _includeAfterInAllApplications = value; } }

        /// <summary>
        /// constructor
        /// </summary>
        public TreatmentUnitResultAttribute() : this(false, true, ""){}
        /// <summary>
        /// constructor with description
        /// </summary>
        public TreatmentUnitResultAttribute(string description) : this(false, true, description) { }
        /// <summary>
        /// constructor with treatmentResult bool
        /// </summary>
        public TreatmentUnitResultAttribute(bool treatmentResult) : this(treatmentResult, true, ""){}
        /// <summary>
        /// constructor with treatmentResult bool and description
        /// </summary>
        public TreatmentUnitResultAttribute(bool treatmentResult, string description) : this(treatmentResult, true, description) { }
        /// <summary>
        /// The field initialiser runs before every constructor body, so only the constructor taking
        /// generatedResult can change it.
        /// </summary>
        private bool _generatedResult = true;
        
        /// <summary>
        /// contructor
        /// </summary>
        /// <param name="treatmentResult">indicates if this is a treatment effect result</param>
        /// <param name="userSelectable">indicates if this result is to be included in user selectable results
        ///     used in EffectResultEditor of ApplicationLayer</param>
        /// <param name="description">user selectable string representation</param>
        public TreatmentUnitResultAttribute(bool treatmentResult, bool userSelectable, string description)
        {
            _treatmentResult = treatmentResult;
            _userSelectable = userSelectable;
            _description = description;
        }

        /// <summary>
        /// UserSelectable stays false here, so types built this way are skipped by GetTypes.
        /// </summary>
        public TreatmentUnitResultAttribute(string description, bool generatedResult, bool treatmentResult)
        {
            _treatmentResult = treatmentResult;
            _generatedResult = generatedResult;
            _description = description;
        }

        /// <summary>
        /// Creates a list of the user selectable TreatmentUnitResults found in the calling assembly 
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static IList<Type> GetTypes(Assembly callingAssembly)
        {
            IList<Type> toRet = new List<Type>();
            // Shared across the recursion so each assembly is scanned only once.
            ISet<string> checkedAssemblies = new HashSet<string>();            
            findTypes(callingAssembly, checkedAssemblies, toRet);
            return toRet;
        }

        private static void findTypes(Assembly asm, ISet<string> checkedAssemblies, IList<Type> results)
        {
            if (asm == null) return;
            // GetTypes may throw if some types in the assembly cannot be loaded.
            foreach (Type type in asm.GetTypes())
            {
                TreatmentUnitResultAttribute attribute = (TreatmentUnitResultAttribute)
                    System.Attribute.GetCustomAttribute(type, typeof(TreatmentUnitResultAttribute));

                if (attribute == null) continue; //result classes only
                // Only user-selectable types are returned and cached here. Others are cached later
                // through GetAttribute.
                if (!attribute.UserSelectable) 
                    continue; //attempt to speed up function call in ue expression editors, have so many types in assembly
                results.Add(type);
                //store in cache
                if(!_attributes.ContainsKey(type))
                    _attributes.Add(type, attribute);
            }

            // The assembly is marked before its references are followed, so a reference cycle back
            // to it stops here.
            checkedAssemblies.Add(asm.GetName().Name);

            //iterate refered assemblies, try to load
            foreach (AssemblyName refName in asm.GetReferencedAssemblies())
            {
                // Only assemblies whose full name begins with TELDEVEX, in any case, are followed.
                if (refName.FullName.ToUpper().StartsWith("TELDEVEX"))
                {
                    //ensure not checked yet if a inter dependency exists (will cause stackoverflow. async load
                    // causes nullreferenceexceptions
                    if (!checkedAssemblies.Contains(refName.Name))
                        findTypes(Assembly.Load(refName.FullName), checkedAssemblies, results);
                }
            }
        }

        /// <summary>
        /// method intended for caching instance of this attribute
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static TreatmentUnitResultAttribute GetAttribute(Type type)
        {
            // The cache also keeps null for types without the attribute, so each type is looked up
            // only once.
            if (_attributes.ContainsKey(type))
                return _attributes[type];

            //not cached yet
            TreatmentUnitResultAttribute attribute = (TreatmentUnitResultAttribute)
                    System.Attribute.GetCustomAttribute(type, typeof(TreatmentUnitResultAttribute));

            //store in cache
            _attributes.Add(type, attribute);

            return attribute;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ReadOnlyCollection<PropertyInfo> GetBrowsableProperties(Type type)
        {
            if (_browsableProperties.ContainsKey(type))
                return _browsableProperties[type].AsReadOnly();

            List<PropertyInfo> propInfo = new List<PropertyInfo>();
            // Only public properties, including inherited ones. Properties without a Browsable
            // attribute count as browsable.
            foreach (var property in type.GetProperties())
            {
                BrowsableAttribute attribute = (BrowsableAttribute)Attribute.GetCustomAttribute(property,
                                                                        typeof(BrowsableAttribute));
                if (attribute == null)
                    propInfo.Add(property);
                else if (attribute.Browsable)
                    propInfo.Add(property);
            }
            //cache
            _browsableProperties.Add(type, propInfo);
            // Callers get a read-only view of the cached list.
            return propInfo.AsReadOnly();
        }
        /// <summary>
        /// Additional key properties
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static List<PropertyInfo> GetAdditionalKeyProperties(Type type)
        {
            if(_additionalKeys.ContainsKey(type))
                return _additionalKeys[type];

            List<PropertyInfo> toRet = new List<PropertyInfo>();
            foreach (var property in type.GetProperties())
            {
                TreatmentUnitResultAdditionalKeyColumnAttribute attribute = (TreatmentUnitResultAdditionalKeyColumnAttribute)Attribute.GetCustomAttribute(property, typeof(TreatmentUnitResultAdditionalKeyColumnAttribute));
                // Only public properties marked as an additional key column are kept. An empty
                // list is cached too.
                if (attribute != null && attribute.IsAdditionalKeyColumn)
                    toRet.Add(property);
            }
            _additionalKeys.Add(type, toRet);
            return toRet;

        }
    }
}
