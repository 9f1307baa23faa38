using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// A ConstraintHeureka is a ModelItem representing a constraint in the model
    /// </summary>
    [Serializable]
    public class ConstraintHeureka : ModelItem, IFormulaItem, IExcludableItem
    {
        /// <summary>
        /// Formula owned by this constraint. Its change events are forwarded as this item's own, so
        /// each replacement of the field must be followed by addEventHandlers.
        /// </summary>
        private Formula _definition;

        /// <summary>
        /// Instantiates a new ConstraintHeureka
        /// </summary>
        public ConstraintHeureka()
        {
            // The formula is created with this constraint as its owner before any handlers are
            // attached.
            _definition = new Formula(this);
            addEventHandlers();
        }

        /// <summary>
        /// Instantiates a new ConstraintHeureka with a given name
        /// </summary>
        /// <param name="name">The name.</param>
        public ConstraintHeureka(string name):this()
        {
            Name = name;
        }

        /// <summary>
        /// Gets a value indicating if the constraint should be included
        /// in the model when it is compiled and solved
        /// </summary>
        [Category("4. More information")]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("A value indicating if this constraint is included when the model is compiled and solved")]
        public bool Include
        {

            get
            {
                return _includeInModel;
            }
            set
            {
                ChangeProperty(ref _includeInModel, value, "Include");
            }
        }

        /// <summary>
        /// Gets the definition of the constraint. 
        /// </summary>
        [Category("1. Identification")]
        [ReadOnly(true)]
        [Description("The definition of the constraint. ")]
        [Bindable(false)]
        [TypeConverter(typeof(GridConverter))]
        [Editor(typeof(DefinitionEditor), typeof(UITypeEditor))]
        public Formula Definition
        {
            get { return _definition; }
        }

        /// <summary>
        /// Writes "subto &lt;name&gt; : &lt;definition&gt;" with both the name and the definition
        /// lower-cased. The description line is added only when the parent model asks for comments.
        /// </summary>
        internal override void ToZimpl(TextWriter textWriter)
        {
            if (ParentModel != null && ParentModel.Comments) {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }
            textWriter.Write("subto ");
            textWriter.Write(Name.ToLower());
            textWriter.Write(" : ");
            if (Definition.Definition != null) {
                textWriter.WriteLine(Definition.Definition.ToLower());
            }
        }

        internal override void ToAmpl(TextWriter textWriter)
        {
            // Finds the first definition that does not start with a line-comment
            // '#'. By using characters that can be written by an ordinary
            // keyboard it should be possible to write a line comment anywhere in
            // the input text. So the definition of the constraint may look like:
            /* # A comment explaining what this constraint is about
            	subject to constraintName:
	            	define x in 5..77
		            subject to y:in ..2
		            # A comment before the end of the definition.
		            end */
            // The text writer writes all the line comments of the definition
            // beforehand
            string FindFirstNonComment(string definition, TextWriter tw)
            {
                // An empty or all-whitespace text has '\0' as its first character, so it counts as
                // non-comment and is returned unchanged.
                if (!FirstCharacter(definition).Equals('#')) {
                    return definition;
                }
                // We have a comment line
                string[] splitIndex = definition.Split(new[] { '\n' }, 2);
                // Leading comment lines are peeled off one at a time. A definition made only of
                // comment lines yields an empty string.
                if (splitIndex.Length > 1) // More to do
                {
                    // Split drops the '\n', so it is written back explicitly, whatever NewLine the
                    // writer uses.
                    tw.Write(splitIndex[0] + "\n");
                    return FindFirstNonComment(splitIndex[1], tw);
                }
                return string.Empty;
            }

            // Finds the first non-whitespace character in a string.
            char FirstCharacter(string s)
            {
                int index;
                for (index = 0; index < s.Length; index++) {
                    var c = s[index];
                    if (!char.IsWhiteSpace(c)) {
                        break;
                    }
                }
                if (index >= s.Length) {
                    return '\0';
                }
                return s[index];
            }

            // Compares while skipping whitespace in both strings. For example, "  subject to  c1 :
            // x <= 5" matches "subjecttoc1". The result is true only when the whole target is
            // consumed.
            bool StartsWithTargetString(string definition, string target)
            {
                int index = 0;
                int indexTarget = 0;
                for (
                    ;
                    index < definition.Length && indexTarget < target.Length;
                    index++, indexTarget++)
                {
                    skipWhitespace(ref indexTarget, target);
                    skipWhitespace(ref index, definition);
                    if (indexTarget == target.Length) {
                        return true;
                    }
                    // After skipping trailing whitespace, index may reach the end of definition,
                    // so it is checked before indexing.
                    if (index < definition.Length && definition[index] != target[indexTarget]) {
                        return false;
                    }
                }
                return (indexTarget == target.Length);
            }
            
            // Unlike the Zimpl output, an empty description produces no comment line.
            if (ParentModel != null && ParentModel.Comments && Description.Length > 0) {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }

            if (string.IsNullOrEmpty(Definition.Definition)) {
                return;
            }

            // Lower-casing happens after the leading comments are written, so those comments keep
            // their case.
            var s = FindFirstNonComment(Definition.Definition, textWriter).ToLower();
            if (s == null) {
                return;
            }
            
            // The "subject to <name>" header is added only when the user's text does not already
            // start with it, ignoring case and whitespace. The colon is added only when the text
            // starts with neither an indexing set "{...}:" nor its own colon.
            if (!StartsWithTargetString(s, ("subjectto"+Name).ToLower())) {
                textWriter.Write("subject to ");
                textWriter.Write(Name.ToLower());
                if (FirstCharacter(s) != '{' && FirstCharacter(s) != ':')
                    textWriter.Write(" : ");
            }
            textWriter.WriteLine(s.ToLower());
        }

        /// <summary>
        /// Shifts this constraint's position in the parent's list by difference. A detached
        /// constraint is left alone.
        /// </summary>
        public override void MoveItem(int difference)
        {
            if (ParentModel == null) {
                return;
            }
            ParentModel.Constraints.Move(this, difference);
        }

        public override int GetIndex()
        {
            if (ParentModel == null) {
                return -1;
            }
            return ParentModel.Constraints.IndexOf(this);
        }

        /// <summary>
        /// Keeps only referencing formulas that belong to constraints placed before this one. For
        /// example, with this constraint at index 3, a reference from index 1 is kept and one from
        /// index 5 is not. Without a parent, GetIndex is -1 and the list stays empty.
        /// </summary>
        public override IList<IFormula> CheckDependency()
        {
            var constraints = getReferences();
            var list = new List<IFormula>();
            if (constraints == null) {
                return null;
            }
            foreach (var formula in constraints)
            {
                var i = formula.GetIndex();
                var result = -1;

                if (formula.ModelItem is ConstraintHeureka) result = 1;
                if (i < GetIndex() && result >= 0)
                    list.Add(formula);
            }
            return list;
        }

        #region ISerializable Members
        /// <summary>
        /// Field values arrive later through ReadSerializationData.
        /// </summary>
        private ConstraintHeureka(SerializationInfo info, StreamingContext context)
            : base(info,context)
        {
        }

        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            // The formula is written after the base data, and ReadSerializationData must read in
            // the same order.
            sw.WriteObject(_definition);
        }

        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            _definition = (Formula)sr.ReadObject(null);
            // Restores the owner link and the event forwarding that the constructor would
            // otherwise set up.
            _definition.ModelItem = this;
            addEventHandlers();
        }
        #endregion

        private void addEventHandlers()
        {
            _definition.PropertyChanged += NotifyPropertyChanged;
            _definition.ExtendedPropertyChanged += NotifyExtendedPropertyChanged;
        }

        /// <summary>
        /// Advances index past whitespace. It stops at text.Length at most, so the caller must
        /// check index before indexing.
        /// </summary>
        internal static void skipWhitespace(ref int index, string text)
        {
            while (index < text.Length && char.IsWhiteSpace(text[index])) {
                index++;
            }
        }
    }
}
