using System;
using System.IO;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Abstract class used as the base of all parameter types
    /// </summary>
    [Serializable]
    public abstract class ParameterBase : ModelItem
    {


        #region Heureka Controlled Properties

        [Category("4. More information")]
        [ReadOnly(true)]
        [Description("How the parameter is populated")]
        public abstract PopulationMode PopulationMode
        {
            get;
        }

        #endregion

        

        /// <summary>
        /// This constructor should only be used by [de]serialization routines
        /// </summary>
        protected internal ParameterBase()
            : base()
        { }
        /// <summary>
        /// Default Constructor
        /// </summary>
        protected ParameterBase(Model model)
        {
            ParentModel = model;
            // The name is generated against the given model, so it is unique there at creation
            // time.
            string name = GenerateUniqueParameterName(model);
            Name = name;
        }

        protected ParameterBase(Model model, string name, string specialName, string description, params string[] indices)
        {
            ParentModel = model;
            Name = name;
            SpecialName = specialName;
            Description = description;
            // Index names are added in the given order, which sets the dimension order; the first
            // one also defines Rows.
            foreach (String indexName in indices)
                Sets.Add(indexName);
            
        }

        /// <summary>
        /// Generates a name for a new Parameter
        /// </summary>
        /// <param name="model"></param>
        /// <param name="template"></param>
        /// <param name="alwaysIncludeIndex"></param>
        /// <returns></returns>
        public static string GenerateUniqueParameterName(Model model, string template = "Parameter", bool alwaysIncludeIndex = true)
        {
            // Example: with template "Parameter" and alwaysIncludeIndex true, the candidates are
            // "Parameter1", "Parameter2" and so on.
            int i = 1;
            // When alwaysIncludeIndex is false, the bare template is tried first and "Parameter1"
            // is tried next.
            string newName = template + (alwaysIncludeIndex ? (i++).ToString() : string.Empty);
            // Loops until no model item has the candidate name.
            while (model.FindItem(newName) != null)
                newName = template + (i++).ToString();
            return newName;
        }


        /// <summary>
        /// The row specification of this parameter.
        /// For efficiency this property is not serialized, but rebuilt when loaded
        /// </summary>
        [Browsable(false)]
        internal Set Rows
        {
            get
            { 
              // Rows is the set named by the first index, or null when the parameter has no
              // indices.
              if(_indexDomain != null && _indexDomain.Count > 0)
                return ParentModel.GetSet(_indexDomain[0]);
              else
              return null;
            }
        }

        #region Virtual Properties (must be stored in derived classes)

        /// <summary>
        /// A value indicating if this parameter is defined using an external file
        /// </summary>
        [Browsable(false)]
        public virtual bool ParameterFile
        {
            get
            { return false; }
        }

        /// <summary>
        /// If the this Parameter is defined using and external file this property indicates the file name
        /// NULL is not defined using an external file
        /// </summary>
        [Browsable(false)]
        public virtual string ParameterFileName
        {
            get { return null; }
            set
            { }
        }


        #endregion

        /// <summary>
        /// Property for the indices of the sets to which this Parameter will populate with values
        /// </summary>
        [Category("2. Data binding")]
        [Bindable(false)]
        [Description("The indicies for the sets to which this Parameter will populate with values")]
        [TypeConverter(typeof(GridConverter))]
        [Editor(typeof(IndexDomainEditor), typeof(UITypeEditor))]
        [XmlIgnore]
        public virtual System.ComponentModel.BindingList<string> Sets
        {
            get
            { return _indexDomain; }
            set
            { _indexDomain = value; }
        }

        public virtual int GetRowCount()
        {
            // -1 means this parameter type does not report a row count.
            return -1;
        }

        #region LP Formatting

        public virtual void ToParameterFile(TextWriter tw, ModelingLanguage lang)
        { }
        #endregion



        #region Basic Methods and events

        protected virtual void initialize()
        {
        }

        #endregion

        #region Serialization Code
        /// <summary>
        /// Default Serialization Constructor
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data. </param>
        /// <param name="context">The destination (see System.Runtime.Serialization.StreamingContext) for this serialization.</param>
        protected ParameterBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }

        #endregion


        /// <summary>
        /// Moves this parameter by difference positions within the model's parameter list. The call
        /// is ignored when the item is not in the list or the target falls outside it.
        /// </summary>
        public override void MoveItem(int difference)
        {
            if (ParentModel == null)
                return;
            int inx = ParentModel.Parameters.IndexOf(this);
            if (inx >= 0)
            {
                int newInx = inx + difference;
                if (newInx >= 0 && newInx < ParentModel.Parameters.Count)
                {
                    // Removing first shifts later items down, so inserting at newInx leaves the
                    // item exactly there. Example: with 5 items, moving index 2 by +1 removes it
                    // and inserts it at 3.
                    ParentModel.Parameters.RemoveAt(inx);
                    ParentModel.Parameters.Insert(newInx,this);
                }
            }
        }

        public override int GetIndex()
        {
            if (ParentModel == null)
                return -1;
            return ParentModel.Parameters.IndexOf(this);
        }

        #region IFormulaItem Members

        /// <summary>
        /// Check for dependencies (calculates, reverses, parameters)
        /// If any dependencies exists to objects after this one, return the dependency.
        /// </summary>
        /// <returns>Returns a list of dependencies ahead of the parameter, in the model execution sequence</returns>
        public override IList<IFormula> CheckDependency()
        {
            // Returns null when there are no references, otherwise a list that may be empty.
            IList<IFormula> refs = getReferences();
            IList<IFormula> deps = new List<IFormula>();
            if (refs == null)
                return null; // No references

            foreach (IFormula i in refs)
            {
                int iinx = i.GetIndex();
                ParameterBase r = i.ModelItem as ParameterBase;
                // Only references whose model item is a parameter of this model are considered.
                int rinx = r == null ? -1 : ParentModel.Parameters.IndexOf(r); // -1 = not found
                // A reference counts only when its own index is lower than this parameter's index.
                if (iinx < GetIndex() && rinx >= 0)
                    deps.Add(i);
            }
            return deps;
        }

        #endregion
    }
}
