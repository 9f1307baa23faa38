/*
 * Represents one variable of an optimization model and writes it out as Zimpl or AMPL text. A
 * variable marked as objective is written as a maximize or minimize line built from its definition
 * formula; any other variable is written as a var declaration with its index sets and bounds. When
 * a non-objective variable has a definition, the writers also build a ConstraintHeureka from that
 * text, write it right after the declaration, and keep it in Constraint. Turning Objective on
 * turns it off for every other differently named variable in the parent model. The definition
 * formula's change events are relayed through this item, and serialization writes and reads the
 * fields in one fixed order.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// A variable used in the optimization problem
    /// </summary>
    [Serializable()]
    public class Variable : ModelItem, IFormulaItem, IExcludableItem
    {
        #region Variables

        /// <summary>
        /// A constant string representing the prefix used when generating the
        /// constraint that makes sure the variable is calculated correctly 
        /// as an expression and not just set
        /// </summary>
        const string _CALC_VARIABLE_PREFIX = "Calc";

        /// <summary>
        /// Stored by WriteSerializationData as an int, so the Range member values must stay stable
        /// for saved data to read back correctly.
        /// </summary>
        private Range _range;                   // The type of the range for the variable
        /// <summary>
        /// When true, both writers emit a maximize or minimize line from the definition instead of
        /// a var declaration, and no helper constraint is kept.
        /// </summary>
        private bool _objective;
        /// <summary>
        /// Read only on the objective path of the writers, and hidden from the property list while
        /// Objective is false.
        /// </summary>
        private ModelDirection _modelDirection = ModelDirection.Maximize;

        /// <summary>
        /// Written to the output only when RangeType is Custom; hidden from the property list
        /// otherwise.
        /// </summary>
        private double _rangeLower;             // Used for custom range, lower bound
        private double _rangeUpper;             // Used for custom range, upper bound

        /// <summary>
        /// Created in the default constructor with this variable as owner and replaced on
        /// deserialization; in both cases addEventHandlers must run on the new instance so its
        /// changes are relayed.
        /// </summary>
        private Formula _definition;
        //, definition the formula

        private ConstraintHeureka _constraint;
        //, constraint that will be generated to correctly calculate the definition of variable
        #endregion

        #region Constructors

        public Variable()
        {
            // The formula has to exist before addEventHandlers, which subscribes to its events.
            this._definition = new Formula(this);
            this.addEventHandlers();
        }

        /// <summary>
        /// Chains to the default constructor, so the definition formula and its event forwarding
        /// exist before the parent model and name are set.
        /// </summary>
        public Variable(string name, Model model)
            : this()
        {
            this.ParentModel = model;
            this.Name = name;
        }

        #endregion

        #region Properties
    
        /// <summary>
        /// Gets the definition formula of the constraint
        /// </summary>
        [Category("1. Identification")]
        [ReadOnly(true)]
        [Description("The definition of the constraint. ")]
        [Bindable(false)]
        [TypeConverter(typeof(GridConverter))]
        [Editor(typeof(DefinitionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Formula Definition { get { return _definition; } }

        [Category("2. Data binding")]
        [Bindable(false)]
        [DefaultValue("")]
        [Description("The indices for the sets to which this Variable belong to")]
        [TypeConverter(typeof(GridConverter))]
        [Editor(typeof(IndexDomainEditor), typeof(UITypeEditor))]
        [System.Xml.Serialization.XmlIgnore()]
        public BindingList<string> Sets
        {
            // Exposes the inherited _indexDomain list itself, not a copy; the setter swaps the
            // whole list reference without raising a change notification.
            get { return _indexDomain; }
            set { _indexDomain = value; }
        }

        /// <summary>
        /// Gets/sets a value indicating if this variable should be included in the genertaed model file or not
        /// </summary>
        [Category("4. More information")]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("A value indicating if this variable is included when the model is compiled and solved")]
        public bool Include
        {
            get { return this._includeInModel; }
            // ChangeProperty updates the inherited _includeInModel field and raises the "Include"
            // notification.
            set { ChangeProperty(ref this._includeInModel, value, "Include"); }
        }

        [Category("1. Identification")]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("True or false if this is an active objective variable")]
        public bool Objective
        {
            get { return _objective; }
            set
            {
                // The follow-up work runs only when ChangeProperty returns true, so assigning the
                // current value changes nothing else.
                if (ChangeProperty(ref _objective, value, "Objective"))
                {
                    if (this.ParentModel != null)
                    {
                        // Only switching on affects the other variables; switching off leaves them
                        // as they are.
                        if (value)
                        {
                            // Each reset goes through the other variable's own setter, which
                            // raises its notification and revalidates its definition; since that
                            // call passes false, it does not cascade further.
                            foreach(Variable v in this.ParentModel.Variables) 
                            {
                                // Variables are compared by Name, not by reference, so another
                                // instance sharing this name is left unchanged.
                                if (v.Name != this.Name && v.Objective)
                                    v.Objective = false;
                            }
                        }
                    }
                    // Runs after every accepted change, whether Objective was turned on or off.
                    if (_definition != null)
                        _definition.Validate();
                }
            }
        }

        [Category("1. Identification")]
        [DefaultValue(ModelDirection.Maximize)]
        [Description("The direction of the objective - Minimize or Maximize")]
        public ModelDirection ModelDirection
        {
            get { return _modelDirection; }
            set
            {
                // Compared by hand rather than through ChangeProperty, so the old value is
                // available to pass to NotifyPropertyChanged.
                if (_modelDirection != value)
                {
                    ModelDirection oldValue = _modelDirection;
                    _modelDirection = value;
                    this.NotifyPropertyChanged(oldValue, value, "ModelDirection");
                }
            }
        }

        /// <summary>
        /// Gets/sets the range of the variable (can be positive, negative etc)
        /// </summary>
        [Category("3. Constraints")]
        [Browsable(true)]
        [ReadOnly(false)]
        [DefaultValue(Range.Default)]
        [Description("Defines the range of allowed values for the variable." +
            "Default = 0..∞, NonNegative = 0..∞, NonPositive = -∞..0, All =  -∞..∞ (all values), Binary = 0 or 1, " +
            "Integer =  -∞..∞ (integer only), Custom = LowerBound..UpperBound")]
        public Range RangeType
        {
            get { return _range; }
            set
            {
                // Same pattern as ModelDirection: nothing is raised when the value is unchanged,
                // and the notification carries both the old and the new range.
                if (_range != value)
                {
                    Range oldValue = _range;
                    _range = value;
                    this.NotifyPropertyChanged(oldValue, value, "RangeType");
                }
            }
        }

        /// <summary>
        /// Gets/sets the lower bound for the variable range (only valid for a custom range)
        /// </summary>
        [Category("3. Constraints")]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("The lower bound value")]
        public double LowerBound
        {
            get { return _rangeLower; }
            // Has no effect on the output unless RangeType is Custom.
            set { ChangeProperty(ref this._rangeLower, value, "LowerBound"); }
        }

        /// <summary>
        /// Gets/sets the upper bound for the variable range (only valid for a custom range)
        /// </summary>
        [Category("3. Constraints")]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("The upper bound value")]
        public double UpperBound
        {
            get { return _rangeUpper; }
            set { ChangeProperty(ref this._rangeUpper, value, "UpperBound"); }
        }
       
        #endregion

        #region Public methods

        override internal void ToZimpl(TextWriter textWriter)
        {
            // Collects the Set looked up for each index as the declaration is written.
            List<Set> sets = new List<Set>();

            // One-based position within IndexDomain, used to decide between the "*" separator and
            // the closing "]".
            int k = 1;

            // The description comment is written only when the parent model's Comments flag is
            // set.
            if (this.ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }

            if (this.Objective)
            {
                if (this.ModelDirection == ModelDirection.Maximize)
                    textWriter.Write("maximize ");
                else
                    textWriter.Write("minimize ");
                    
                // Names and definition text are lowercased, so every identifier this method writes
                // appears in the same case.
                textWriter.Write(this.Name.ToLower());

                textWriter.Write(" : ");

                if (this.Definition != null && this.Definition.Definition != null)
                    textWriter.Write(this.Definition.Definition.ToLower());

                // Cleared so an objective variable does not keep a helper constraint from an
                // earlier export.
                this._constraint = null;
                
            }
            else
            {
                textWriter.Write("var ");
                textWriter.Write(this.Name.ToLower());

                // An empty index domain writes no brackets at all, which gives a scalar
                // declaration such as "var x real >= 0 <= infinity;".
                if (this.IndexDomain.Count > 0)
                    textWriter.Write("[");

                // Internal domain
                foreach (string setIndex in this.IndexDomain)
                {
                    // Example: with index entries resolving to sets named "Plants" and "Months",
                    // pass k=1 writes "plants" then "*", and pass k=2 writes "months" then "]",
                    // giving "var flow[plants*months]".
                    Set set = this.ParentModel.GetSet(setIndex);

                    textWriter.Write(set.Name.ToLower());

                    sets.Add(set);

                    // For a single index, Count is 1, so no "*" is written and "]" follows the
                    // only set name.
                    if (this.IndexDomain.Count > 1 && k != this.IndexDomain.Count)
                        textWriter.Write("*");

                    if (k == this.IndexDomain.Count)
                        textWriter.Write("]");

                    k++;
                }

                // Construct range
                switch (this.RangeType)
                {
                    // Default and NoneNegative produce identical text, a real variable bounded
                    // from 0 to infinity.
                    case Range.Default:
                        textWriter.Write(" real");
                        textWriter.Write(" >= 0 <= infinity");
                        break;
                    case Range.NoneNegative:
                        textWriter.Write(" real");
                        textWriter.Write(" >= 0 <= infinity");
                        break;
                    case Range.NonePositive:
                        textWriter.Write(" real");
                        textWriter.Write(" >= -infinity <= 0");
                        break;
                    case Range.All:
                        textWriter.Write(" real");
                        textWriter.Write(" >= -infinity <= infinity");
                        break;
                    // Binary is the only case that writes no explicit bounds.
                    case Range.Binary:
                        textWriter.Write(" binary");
                        break;
                    case Range.Integer:
                        textWriter.Write(" integer");
                        textWriter.Write(" >= -infinity <= infinity");
                        break;
                    case Range.Custom:

                        textWriter.Write(" real");

                        // ToString uses the current culture, so a value such as 2.5 can come out
                        // as "2,5"; the two Replace calls below turn the comma into "." to give
                        // "2.5".
                        string lb = this.LowerBound.ToString();
                        string ub = this.UpperBound.ToString();

                        if (lb.IndexOf(",") >= 0)
                            lb = lb.Replace(",", ".");

                        if (ub.IndexOf(",") >= 0)
                            ub = ub.Replace(",", ".");
                            
                        textWriter.Write(" >= " + lb + " <= " + ub);

                        break;
                }

                // Ends the declaration; the optional helper constraint follows on a new line.
                textWriter.Write(";");

                // The length test means a one-character definition is treated like no definition,
                // and no helper constraint is generated.
                if (this.Definition != null && this.Definition.Definition != null && 
                    this.Definition.Definition.Length > 1)
                    /**
                     * If there is a definition, i.e. that an equality is behing exported,
                     * then create a new constraint that assures that the variable is
                     * calculated following the definition.
                     * 
                     * This is required since variables cannot be defined by an equality
                     * in LP and MPS format
                     */
                {
                    textWriter.WriteLine();

                    // Example: a variable named "Flow" gets a helper constraint named "CalcFlow".
                    string constraintName = Variable._CALC_VARIABLE_PREFIX + this.Name;
                    // A new constraint is built on each export and stored in _constraint, so
                    // Constraint reflects the most recent ToZimpl call.
                    this._constraint = new ConstraintHeureka();
                    this._constraint.Name = constraintName;
                    this._constraint.Description = "Calculates variable " + this.Name;
                    // Only the definition text is copied, so later edits to this variable's
                    // formula do not reach an already generated constraint.
                    this._constraint.Definition.Definition = this.Definition.Definition;
                    // The parent model is assigned before the constraint writes itself, since
                    // writing relies on ParentModel.
                    this._constraint.ParentModel = this.ParentModel;
                    
                    
                    _constraint.ToZimpl(textWriter);
                }
                else
                {
                    this._constraint = null;
                }
            }
            // Every path, objective or declaration, ends with a line break.
            textWriter.WriteLine();
        }

        /// <summary>
        /// Follows the same flow as ToZimpl, but uses AMPL syntax for indexing and bounds and a
        /// different helper-constraint name.
        /// </summary>
        internal override void ToAmpl(TextWriter textWriter)
        {
            List<Set> sets = new List<Set>();

            if (this.ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }

            if (this.Objective)
            {
                if (this.ModelDirection == ModelDirection.Maximize)
                    textWriter.Write("maximize ");
                else
                    textWriter.Write("minimize ");
                    
                textWriter.Write(this.Name.ToLower());

                textWriter.Write(" : ");

                if (this.Definition != null && this.Definition.Definition != null)
                    textWriter.Write(this.Definition.Definition.ToLower());

            }
            else
            {
                textWriter.Write("var ");

                textWriter.Write(this.Name.ToLower());

                bool firstItem = true;

                // Example: an index entry "p" whose set is named "Plants" writes " {p in plants}",
                // and further entries are joined with ", ".
                if (this.IndexDomain.Count > 0)
                {
                    textWriter.Write(" {");

                    // Internal domain
                    foreach (string setIndex in this.IndexDomain)
                    {
                        if (!firstItem)
                            textWriter.Write(", ");

                        Set set = this.ParentModel.GetSet(setIndex);

                        // Unlike ToZimpl, the index text itself is written before " in ", followed
                        // by the lowercased set name.
                        textWriter.Write(setIndex.ToLower() + " in " + set.Name.ToLower());

                        firstItem = false;
                    }

                    textWriter.Write("}");
                }

                // Construct range
                switch (this.RangeType)
                {
                    // Default and NoneNegative fall through to the same " >= 0".
                    case Range.Default:
                    case Range.NoneNegative:
                        textWriter.Write(" >= 0");
                        break;
                    case Range.NonePositive:
                        textWriter.Write(" <= 0");
                        break;
                    case Range.Binary:
                        textWriter.Write(" binary");
                        break;
                    // Range.All has no case here, so it writes no bound; Integer likewise writes
                    // only the keyword with no bounds.
                    case Range.Integer:
                        textWriter.Write(" integer");
                        break;
                    case Range.Custom:


                        // The invariant culture always gives "." as the decimal separator, so no
                        // comma replacement is needed here.
                        string lb = this.LowerBound.ToString(CultureInfo.InvariantCulture);
                        string ub = this.UpperBound.ToString(CultureInfo.InvariantCulture);

                        textWriter.Write(" >= " + lb + " <= " + ub);
                        break;
                }


                    // Unlike ToZimpl, the declaration's terminator here also ends the line.
                    textWriter.WriteLine(";");
            }

            // Uses the same condition as ToZimpl (not an objective, and a definition longer than
            // one character), checked after both branches.
            if (!Objective && this.Definition != null && this.Definition.Definition != null && 
                this.Definition.Definition.Length > 1)
            /**
            * If there is a definition, i.e. that an equality is behing exported,
            * then create a new constraint that assures that the variable is
            * calculated following the definition.
            * 
            * This is required since variables cannot be defined by an equality
            * in LP and MPS format
            */
            {

                textWriter.WriteLine();

                // The prefix here is the literal text "_CALC_VARIABLE_PREFIX_", so a variable
                // named "Flow" gets "_CALC_VARIABLE_PREFIX_Flow" rather than the "CalcFlow" used
                // by ToZimpl.
                string constraintName = "_CALC_VARIABLE_PREFIX_" + this.Name;
                    this._constraint = new ConstraintHeureka();
                    this._constraint.Name = constraintName;
                    this._constraint.Description = "Calculates variable " + this.Name;
                    this._constraint.Definition.Definition = this.Definition.Definition;
                    this._constraint.ParentModel = this.ParentModel;


                _constraint.ToAmpl(textWriter);
            }
            else
            {
                // Objective variables and variables without a usable definition end with no stored
                // constraint.
                this._constraint = null;
            }
        }

        public override void MoveItem(int difference)
        {
            // A variable that is not attached to a model cannot be reordered, so the call does
            // nothing.
            if (this.ParentModel == null)
                return;
            // Difference is a signed step count passed unchanged to the parent's Variables
            // collection.
            ParentModel.Variables.Move(this, difference);
        }

        public override int GetIndex()
        {
            // Returns -1 when there is no parent model; otherwise returns the position in the
            // parent's Variables list.
            if (this.ParentModel == null)
                return -1;
            return this.ParentModel.Variables.IndexOf(this);
        }

        /// <summary>
        /// This method determines if there are any dependency problems originating from this variable.
        /// Should, for example, a variable be located before a referenced variable or set etc, they
        /// will be returned in a list
        /// </summary>
        /// <returns>The list of broken dependencies</returns>
        public override IList<IFormula> CheckDependency()
        {
            // A null result from getReferences is passed on as null, not as an empty list, so
            // callers must handle both.
            IList<IFormula> refs = this.getReferences();
            IList<IFormula> brokenRefs = new List<IFormula>();
            if (refs == null)
                return null;

            foreach (IFormula r in refs)
            {
                int index = r.GetIndex();
                // Stays -1 unless the referencing formula belongs to a Variable, so references
                // from other kinds of items are never reported.
                int otherType = -1;

                if (r.ModelItem is Variable)
                    otherType = 1;

                // Example: if this variable is at index 3 and a Variable formula in the list is at
                // index 1, it is added as broken; one at index 4 is not.
                if (index < this.GetIndex() && otherType >= 0)
                {
                    brokenRefs.Add(r);
                }
            }

            return brokenRefs;
        }

        /// <summary>
        /// The constraint created that represents the formula that the variable is
        /// calculated by (related to this variable)
        /// </summary>
        [Browsable(false)]
        internal ConstraintHeureka Constraint
        {
            // Null until ToZimpl or ToAmpl generates a helper constraint, and reset to null
            // whenever the last export produced none; it is not serialized.
            get { return this._constraint; }
        }

        /// <summary>
        /// Starts from the base class list and adds the names of properties that have no meaning in
        /// the current state.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            List<string> hideList = new List<string>();
            hideList.AddRange(base.GetPropertyNamesToHide());

            // ModelDirection applies only to an objective, so it is hidden otherwise.
            if (!this.Objective)
                hideList.Add("ModelDirection");

            // The bounds are shown only for Custom, the only range whose output uses them.
            if (this.RangeType != Range.Custom)
            {
                hideList.Add("LowerBound");
                hideList.Add("UpperBound");
            }

            return hideList;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Relays both property-change events of the definition formula through this item; it must
        /// run again whenever _definition is replaced.
        /// </summary>
        private void addEventHandlers()
        {
            this._definition.PropertyChanged += new PropertyChangedEventHandler(NotifyPropertyChanged);
            this._definition.ExtendedPropertyChanged += new Heureka.BaseLayer.CommandHandling.ExtendedPropertyChangedEvent(NotifyExtendedPropertyChanged);
        }

        #endregion

        #region Serialization methods

        /// <summary>
        /// The body is empty; restoration is left to the base serialization constructor.
        /// </summary>
        private Variable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The order written here (base data, definition, objective, range, lower bound, upper
        /// bound, direction) must match ReadSerializationData exactly, with the same types in each
        /// position.
        /// </summary>
        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);

            sw.WriteObject(this._definition);

            sw.Write(this._objective);

            // Enums are stored as their int values, so renumbering Range or ModelDirection would
            // change the meaning of saved data.
            sw.Write((int)this._range);
            sw.Write(this._rangeLower);
            sw.Write(this._rangeUpper);

            sw.Write((int)this._modelDirection);
        }

        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            // The read order mirrors WriteSerializationData; reading one item out of order would
            // shift every later value.
            this._definition = (Formula)sr.ReadObject();
            // Restores the formula's back-reference to its owner, which the stream itself does not
            // set.
            this._definition.ModelItem = this;

            this._objective = sr.ReadBoolean();

            this._range = (Range)sr.ReadInt32();
            this._rangeLower = sr.ReadDouble();
            this._rangeUpper = sr.ReadDouble();

            this._modelDirection = (ModelDirection)sr.ReadInt32();
            // The handlers are attached last, because the deserialized formula replaced the one
            // created earlier and is not yet subscribed.
            this.addEventHandlers();
        }

        #endregion


    }
}
