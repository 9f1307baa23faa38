/*
 * Represents a model set whose members come from a formula text. It writes that set as a
 * declaration in the Zimpl and AMPL formats and persists itself through a custom serialization
 * writer. Both the default and the named constructor create the owned Formula with this set as its
 * owner and subscribe to the formula's change events, so formula edits are reported as changes to
 * the set. After deserialization, ReadSerializationData must restore the owner link and the
 * subscriptions, because the serialization constructor does nothing beyond the base constructor.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// A formula that is a set.
    /// </summary>
    [Serializable]
    public class FormulaSet : Set, IFormulaItem, IExcludableItem
    {
        /// <summary>
        /// Owned formula that supplies the definition; it is replaced on deserialization, which is
        /// why its event subscriptions are added again after reading.
        /// </summary>
        private Formula _definition;

        /// <summary>
        /// Default constructor. Should be used for serialization purposes only.
        /// </summary>
        public FormulaSet()
        {
            _definition = new Formula(this);
            addEventHandlers();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="index">Index</param>
        /// <param name="model">Parent model</param>
        public FormulaSet(string name, string index, Model model)
        {
            _definition = new Formula(this);
            ParentModel = model;
            Name = name;
            // The unique index derived from the requested one becomes both the default index and
            // an entry in AlternativeIndices, so the default is one of the alternatives.
            string idx = GetUniqueIndex(index);
            AlternativeIndices.Add(idx);
            DefaultIndex = idx;
            addEventHandlers();
        }

        /// <summary>
        /// Constructor should only be called when items are serialized.
        /// </summary>
        protected FormulaSet(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal override void ToZimpl(TextWriter textWriter)
        {
            if (ParentModel.Comments)
            {
                textWriter.Write(@"# Description : ");
                textWriter.WriteLine(Description);
            }
            // Name and definition are lower-cased. For example, name "Regions" with definition
            // "{1..5}" gives "set regions :={1..5}", and with no definition text nothing follows
            // ":=".
            textWriter.Write(@"set ");
            textWriter.Write(Name.ToLower());
            textWriter.Write(@" :=");
            if (Definition != null)
            {
                if (Definition.Definition != null)
                {
                    textWriter.Write(Definition.Definition.ToLower());
                }
            }
        }

        internal override void ToAmpl(TextWriter textWriter)
        {
            if (ParentModel.Comments)
            {
                textWriter.Write(@"# Description : ");
                textWriter.WriteLine(Description);
            }
            // Emits the same text as ToZimpl.
            textWriter.Write(@"set ");
            textWriter.Write(Name.ToLower());
            textWriter.Write(@" :=");
            if (Definition != null)
            {
                if (Definition.Definition != null)
                {
                    textWriter.Write(Definition.Definition.ToLower());
                }
            }
        }

        /// <summary>
        /// Gets the definition object.
        /// </summary>
        [CategoryAttribute("1. Identification"),
         ReadOnly(false),
         Description("The definition of this set. "),
         Bindable(false),
         TypeConverter(typeof (GridConverter)),
         Editor(typeof (DefinitionEditor), typeof (System.Drawing.Design.UITypeEditor))]
        public Formula Definition
        {
            get 
            {
                return _definition;
            }
        }

        [Category("4. More information"),
        Browsable(true),
        ReadOnly(false),
        Description("A value indicating if this parameter is included when the model is compiled and solved")]
        public bool Include
        {
            get
            {
                // A set without a definition reports false whatever the stored flag holds; the
                // setter stores the flag through ChangeProperty.
                return _includeInModel && (_definition != null);
            }
            set
            {
                ChangeProperty(ref _includeInModel, value, "Include");
            }
        }

        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            // The field order must match ReadSerializationData: default index, formula object,
            // then the count followed by each alternative index.
            sw.Write(DefaultIndex);
            sw.WriteObject(_definition);
            sw.Write(AlternativeIndices.Count);
            foreach (string i in AlternativeIndices)
            {
                sw.Write(i);
            }
        }

        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            DefaultIndex = sr.ReadString();
            _definition = (Formula)sr.ReadObject();
            int count = sr.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                AlternativeIndices.Add(sr.ReadString());
            }
            // The freshly read formula needs its owner link and event subscriptions restored, or
            // formula edits would raise no change notifications on this set.
            _definition.ModelItem = this;
            addEventHandlers();
        }

        private void addEventHandlers()
        {
            _definition.PropertyChanged += NotifyPropertyChanged;
            _definition.ExtendedPropertyChanged += NotifyExtendedPropertyChanged;
        }
    }
}
