/*
 * Defines a model parameter whose values come from a Formula expression instead of a data source.
 * Each constructor creates a Formula bound back to this parameter and forwards the formula's
 * change events through the base notifications. The Definition setter and deserialization rebind
 * those handlers, so edits to the formula surface as changes to the parameter. ToZimpl and ToAmpl
 * write the parameter as one declaration whose body is the lowercased formula text. Enumerating
 * the parameter reads comma-separated rows from preview.csv in the active project's compiled model
 * directory.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;


using Teldevex.Heureka.DomainLayer.Import.GIS;




namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Class for parameters that are populated using a formula
    /// </summary>
    [Serializable]
    public class FormulaParameter : ParameterBase, IFormulaItem, IExcludableItem, IEnumerable<string[]>
    {
        /// <summary>
        /// Holds the formula that supplies this parameter's values; when it is null, Include
        /// reports false and the LP writers emit an empty body.
        /// </summary>
        private Formula _definition;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public FormulaParameter()
            : base()
        {
            // The formula keeps a reference to this parameter as its model item, and the handlers
            // relay its property changes as this parameter's changes.
            _definition = new Formula(this);
            addEventHandlers();
        }

        /// <summary>
        /// Constructor used when programmatically creating a new instance of this class
        /// </summary>
        /// <param name="model"></param>
        public FormulaParameter(Model model)
            : base(model)
        {
            _definition = new Formula(this);
            addEventHandlers();
        }

        #region Serialization Code
        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data. </param>
        /// <param name="context">The destination (see System.Runtime.Serialization.StreamingContext) for this serialization.</param>
        protected FormulaParameter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }


        #endregion

        #region Heureka Controlled Properties

        /// <summary>
        /// The formula definition
        /// </summary>
        [Category("1. Identification")]
        [ReadOnly(true)]
        [Description("The definition of this parameter. ")]
        [Bindable(false)]
        [TypeConverter(typeof(GridConverter))]
        [Editor(typeof(DefinitionEditor), typeof(UITypeEditor))]
        public Formula Definition
        {
            get { return _definition; }
            set
            {
                // Detach from the old formula first; otherwise it would keep raising change
                // notifications for this parameter after being replaced.
                if (_definition != null)
                {
                    _definition.PropertyChanged -= base.NotifyPropertyChanged;
                    _definition.ExtendedPropertyChanged -= base.NotifyExtendedPropertyChanged;
                }
                _definition = value;
                if (_definition != null)
                {
                    // Rebind the incoming formula to this parameter before subscribing, so its
                    // owner matches the item that relays its events.
                    _definition.ModelItem = this;
                    addEventHandlers();
                }
            }
        }

        /// <summary>
        /// Lets the user exclude the parameter, but a parameter without a formula never counts as
        /// included, whatever was stored.
        /// </summary>
        [Category("4. More information")]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("A value indicating if this parameter is included when the model is compiled and solved")]
        public bool Include
        {
            get
            {
                return (_includeInModel && _definition != null);
            }
            set
            {
                ChangeProperty(ref _includeInModel, value, "Include");
            }
        }

        #endregion

        #region Virtual Properties (must be stored in derived classes)

        [Category("4. More information")]
        [ReadOnly(true)]
        [Description("How the parameter is populated")]
        public override PopulationMode PopulationMode
        {
            get { return PopulationMode.Formula; }
        }
        #endregion

        #region Basic Methods and events

        /// <summary>
        /// Delegates reordering to the model's parameter list; a parameter not attached to a model
        /// is left unchanged.
        /// </summary>
        public override void MoveItem(int difference)
        {
            if (ParentModel == null)
                return;
            ParentModel.Parameters.Move(this, difference);
        }

        /// <summary>
        /// Returns -1 when there is no parent model, and otherwise the position in the model's
        /// parameter list, which is also -1 if the parameter is not in it.
        /// </summary>
        public override int GetIndex()
        {
            if (ParentModel == null)
                return -1;
            return ParentModel.Parameters.IndexOf(this);
        }
        #endregion

        #region LP Formatting

        /// <summary>
        /// Writes a ZIMPL declaration; ParentModel must be set, and each index must name a set that
        /// GetSet can find, because both are dereferenced.
        /// </summary>
        internal override void ToZimpl(TextWriter textWriter)
        {
            if (ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }

            // The name is lowercased, and so are the set names and the formula, so the output is
            // consistently lowercase apart from the index names.
            textWriter.Write("param ");
            textWriter.Write(Name.ToLower());

            // Add indices
            if (IndexDomain != null && IndexDomain.Count > 0)
            {
                // Example: index domain ["I","J"] over sets Stands and Periods, formula "A+B",
                // gives "param p[<I,J> in stands * periods] := a+b".
                textWriter.Write("[<");
                bool first = true;
                foreach (string s in IndexDomain)
                {
                    if (!first)
                        textWriter.Write(",");
                    textWriter.Write(s);
                    first = false;
                }
                textWriter.Write("> in ");
                first = true;
                // Add indicies for each dimension
                foreach (string s in IndexDomain)
                {
                    if (!first)
                        textWriter.Write(" * ");
                    // The set's own name is written, not the index string, so each index maps to
                    // the set it ranges over.
                    Set indexSet = ParentModel.GetSet(s);
                    textWriter.Write(indexSet.Name.ToLower());
                    first = false;
                }

                textWriter.Write("]");
            }
            // Without a formula the declaration still ends its line, leaving an empty right-hand
            // side.
            textWriter.Write(" := ");
            if (Definition != null && Definition.Definition != null)
                textWriter.WriteLine(Definition.Definition.ToLower());
            else
                textWriter.WriteLine();
        }

        /// <summary>
        /// Writes an AMPL declaration; unlike ZIMPL, each index is lowercased and paired with its
        /// set inside braces.
        /// </summary>
        internal override void ToAmpl(TextWriter textWriter)
        {
            if (ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }
            textWriter.Write("param ");
            textWriter.Write(Name.ToLower());
            // Add indices

            if (IndexDomain != null && IndexDomain.Count > 0)
            {
                // Example: indices ["I","J"] over Stands and Periods give "{i in stands, j in
                // periods}".
                textWriter.Write("{");

                bool first = true;
                foreach (string s in IndexDomain)
                {
                    if (!first)
                        textWriter.Write(", ");

                    Set indexSet = ParentModel.GetSet(s);
                    textWriter.Write(s.ToLower() + " in " + indexSet.Name.ToLower());
                    first = false;
                }
                textWriter.Write("}");
            }
            // No space follows ":=", so formula "A+B" yields "param p{...} :=a+b".
            textWriter.Write(" :=");
            if (Definition != null && Definition.Definition != null)
                textWriter.WriteLine(Definition.Definition.ToLower());
            else
                textWriter.WriteLine();
        }
        #endregion

        #region Serialization Code

        /// <summary>
        /// The formula is written after the base data, and ReadSerializationData must read it back
        /// in the same order.
        /// </summary>
        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            sw.WriteObject(_definition);
        }

        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            _definition = (Formula)sr.ReadObject();
            // The deserialization constructor creates no formula, so the owner link and the event
            // relays are restored here after reading.
            _definition.ModelItem = this;
            addEventHandlers();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Adds handlers without removing earlier ones, so each call must follow either a fresh
        /// formula or an unsubscribe from the previous one.
        /// </summary>
        private void addEventHandlers()
        {
            _definition.PropertyChanged += base.NotifyPropertyChanged;
            _definition.ExtendedPropertyChanged += base.NotifyExtendedPropertyChanged;
        }

        #endregion

        //getEnumerator methods to return the enumerable class
        //based on the last read csv file
        public IEnumerator<string[]> GetEnumerator()
        {
            // Rows exist only for a model with simulations, so enumeration is refused when either
            // is missing.
            if (ParentModel == null || ParentModel.Simulations == null)
            {
                throw new InvalidOperationException("Model or simulation not defined for this parameter");
            }
            string csvFilePath = Path.Combine(ModelManager.GetCompiledModelDirectory(
                    Service<IProjectService>.Get().ActiveProject), "preview.csv");
            // A file reported as still open is treated as result data that has not been generated
            // yet.
            if (PathValidator.IsFileOpen(csvFilePath))
            {
                throw new InvalidOperationException("Result data for this parameter is not generated");
            }
            // The file is opened as soon as this method runs, so callers must dispose the
            // enumerator to close it.
            return new FormulaParameterEnumerator(csvFilePath);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Class for reading (obtaining the eumerator) from CSV file
        /// </summary>
        private class FormulaParameterEnumerator : IEnumerator<string[]>
        {
            /// <summary>
            /// Each row is read straight from this reader on demand; nothing from the file is
            /// cached.
            /// </summary>
            private StreamReader _reader;
            private string _currentLine;
            private string[] _current;

            public FormulaParameterEnumerator(string csvFilePath)
            {
                _reader = new StreamReader(csvFilePath);
            }

            public string[] Current => _current;

            object IEnumerator.Current => Current;

            /// <summary>
            /// Returns false only at end of stream; each line is split on every comma, with no
            /// handling of quoted fields.
            /// </summary>
            public bool MoveNext()
            {
                if (_reader.EndOfStream)
                {
                    return false;
                }

                _currentLine = _reader.ReadLine();
                _current = _currentLine?.Split(',');
                return true;
            }

            /// <summary>
            /// Seeking alone would leave already-buffered text to be returned again, so the buffer
            /// is discarded too.
            /// </summary>
            public void Reset()
            {
                _reader.BaseStream.Seek(0, SeekOrigin.Begin);
                _reader.DiscardBufferedData();
            }

            /// <summary>
            /// Closing the reader releases the CSV file.
            /// </summary>
            public void Dispose()
            {
                _reader.Close();
            }
        }
    }
}
