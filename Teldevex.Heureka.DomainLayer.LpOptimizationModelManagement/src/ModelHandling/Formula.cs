/*
 * Checks, inspects and rewrites the text definition of one model item. The definition is checked
 * by rendering the whole item in the parent model's language (Zimpl or AMPL) and parsing that text
 * with a shared parser. The item's identifiers are collected from the parse and checked against
 * the parent model's items and sets. Error positions from the parser are moved back into the
 * definition's own coordinates using an offset that GetFullDefinition computes, so
 * GetFullDefinition must run before any error position is read. Renaming uses the parsed
 * identifier list to decide whether a rename applies, then does a delimiter-aware text
 * substitution.
 */
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Teldevex.Heureka.BaseLayer.CommandHandling;

    using com.calitha.goldparser;

    using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser;

    [Serializable]
    public class Formula: UndoablePropertyChangedBase, ISerializable, IFormula
    {
        /// <summary>
        /// The owning item is required because every parse renders the whole item and looks up
        /// names through its ParentModel.
        /// </summary>
        public Formula(ModelItem modelItem)
        {
            if (modelItem == null)
            {
                throw new ArgumentNullException("modelItem");
            }
            _modelItem = modelItem;
        }

        public ModelItem ModelItem
        {
            get
            {
                return _modelItem;
            }
            set
            {
                _modelItem = value;
            }
        }

        public string Definition
        {
            get
            {
                return _definition;
            }
            set
            {
                // Goes through ChangeProperty so the edit takes part in the base class's undoable
                // property-change handling.
                ChangeProperty(ref _definition, value, "Definition");                
            }
        }

        private event EventHandler<BrokenReferenceEventArgs> _onBrokenReferenceChanges;
        public event EventHandler<BrokenReferenceEventArgs> OnBrokenDefinitionReferenceChanged
        {
            add { _onBrokenReferenceChanges += value; }
            remove { _onBrokenReferenceChanges -= value; }
        }

        public override string ToString()
        {
            return _definition;
        }

        #region Serialization

        /// <summary>
        /// Only the definition text is stored, so a deserialized instance has no ModelItem until
        /// one is assigned. A null definition is written as an empty string, and the field itself
        /// is also set to empty.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (_definition == null)
                _definition = string.Empty;
            info.AddValue("Definition", _definition);
        }
        /// <summary>
        /// Leaves _modelItem null, so ModelItem must be set before calling Validate,
        /// GetFullDefinition or GetIdentifiers.
        /// </summary>
        private Formula(SerializationInfo info, StreamingContext context)
        {
            _definition = info.GetString("Definition");
        }

        #endregion

        /// <summary>
        /// Raises OnBrokenDefinitionReferenceChanged with the list of missing names, and does
        /// nothing when no handler is attached.
        /// </summary>
        private void notifyBrokenReferences(List<string> missing)
        {
            if (_onBrokenReferenceChanges != null)
                _onBrokenReferenceChanges(this, new BrokenReferenceEventArgs(missing));
        }
        

        public bool Validate()
        {
            // With no parent model or no parser for the language, the definition is treated as
            // valid because nothing can be checked.
            if (_modelItem.ParentModel == null)
                return true;

            var parser = getParser(_modelItem.ParentModel.ModelingLanguage);
            if (parser == null)
                return true;
            var parserCollector = new identifierCollector();
            // The parser comes from a static Instance, so handlers must be detached in finally.
            // Otherwise they would stay attached for later parses by other formulas, even after a
            // parse throws.
            try
            {
                parser.OnParseError += OnParseError;
                parser.OnTokenError += OnTokenError;

                parser.IdentifierDetected += parserCollector.OnIdentifierDetected;
                parser.IndexedIdentifierDetected += parserCollector.OnIndexedIdentifierDetected;
                parser.SenseDetected += parserCollector.OnSenseDetected;
                // A syntax failure returns false after OnParseError or OnTokenError has already
                // filled LastError and its position.
                if (!parser.Parse(GetFullDefinition()))
                    return false;
            }
            finally
            {
                parser.OnParseError -= OnParseError;
                parser.OnTokenError -= OnTokenError;

                parser.IdentifierDetected -= parserCollector.OnIdentifierDetected;
                parser.IndexedIdentifierDetected -= parserCollector.OnIndexedIdentifierDetected;
                parser.SenseDetected -= parserCollector.OnSenseDetected;
            }

            string variableConstraintName = null;
            // A variable's definition may carry a sense, which is the relation token. Only "==" is
            // accepted, and a missing sense is allowed.
            if (_modelItem is Variable)
            {
                // accounting variables have a Sense, which must be '=='
                if (parserCollector.Sense != null && parserCollector.Sense.Identifier != "==")
                {
                    setError(parserCollector.Sense, "Only == is valid for an accounting variable");
                    return false;
                }
                else
                {
                    // Variables may refer to their constraint!
                    var variable = (Variable)_modelItem;
                    if (variable.Constraint != null)
                        variableConstraintName = variable.Constraint.Name;
                }
            }

            foreach (var identifier in parserCollector.Identifiers)
            {
                // References to the item itself, or to a variable's own constraint, are not looked
                // up. Both comparisons ignore case.
                if (identifier.Identifier.Equals(_modelItem.Name, StringComparison.OrdinalIgnoreCase) || 
                    identifier.Identifier.Equals(variableConstraintName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var indexedId = identifier as IndexedIdentifierEventArgs;
                var item = _modelItem.ParentModel.FindItem(identifier.Identifier);
                if (item == null)
                {
                    // A name that is not a model item is still accepted if it names a set, for
                    // example an index set used in a sum.
                    if (_modelItem.ParentModel.FindSet(identifier.Identifier) == null)
                    {
                        setError(identifier, "Unknown identifier");
                        return false;
                    }
                }
                else
                {
                    if (!item.IsValid)
                    {
                        setError(identifier, "The definition refers to the invalid identifier");
                        return false;
                    }
                    else
                    {
                        var excludableItem = item as IExcludableItem;
                        if (excludableItem != null)
                        {
                            if (!excludableItem.Include)
                            {
                                setError(identifier, "The definition refers an excluded identifier: ");
                                return false;
                            }
                        }


                        // An item with a non-empty index domain must be referenced with indices,
                        // and an item without one must not be.
                        if (item.IndexDomain.Count > 0)
                        {
                            if (indexedId == null)
                            {
                                setError(identifier, "Expected indices for identifier");
                                return false;
                            }

                            // check number of indices of the identifier.
                            // If all sets are compound: number of indices must match number of elements in _indices
                            // Otherwise: number of indices must match number of _indexDomain items
                            var sets = item.GetSets();
                            if (sets.Count > 0)
                            {
                                // The count check only applies when none of the item's sets is
                                // compound. A compound set can expand to several index positions,
                                // so a count mismatch is tolerated there. For example, a domain
                                // [i, j] of plain sets referenced as x[i] fails.
                                if (sets.All(s => !s.IsCompoundSet) && (item.IndexDomain.Count != indexedId.Indices.Count))
                                {
                                    setError(identifier, "Wrong number of indices for identifier");
                                    return false;
                                }
                            }
                            
                            // check validity of indices
                            for (var i = 0; i < item.IndexDomain.Count && i < indexedId.Indices.Count; i++)
                            {
                                var indexValue = indexedId.Indices[i];
                                // check default index of database sets
                                var dbIndex = item.ParentModel.FindSet(indexValue) as DatabaseSet;
                                // A database set used as an index is replaced by its DefaultIndex
                                // before the comparison with the domain entry.
                                if (dbIndex != null)
                                    indexValue = dbIndex.DefaultIndex;
                                if (!item.IndexDomain[i].Equals(indexValue, StringComparison.OrdinalIgnoreCase))
                                {
                                    var dbSet = _modelItem.ParentModel.FindSet(item.IndexDomain[i]) as DatabaseSet;
                                    int integerValue;
                                    // This branch applies only when the index does not match the
                                    // domain name, the domain is an integer database set, and the
                                    // index is not an integer literal. An index like "3" or a
                                    // matching name passes without further checks.
                                    if (dbSet != null && dbSet.DataType == DataType.Integer && !int.TryParse(indexValue, out integerValue))
                                    {
                                        var itemFromIndex = _modelItem.ParentModel.FindItem(indexValue) as SimpleParameter;
                                        if (itemFromIndex != null)
                                        {
                                            // A simple parameter used as an index passes if its
                                            // definition parses as an integer. Otherwise
                                            // validation fails, and the error text is set only
                                            // when the name also resolves to a FormulaParameter.
                                            if (!int.TryParse(itemFromIndex.Definition.ToString(), out integerValue))
                                            {
                                                var paramWithFormulaBeforeExpansion = _modelItem.ParentModel.FindItem(indexValue) as FormulaParameter;
                                                if (paramWithFormulaBeforeExpansion != null)
                                                {
                                                    if (!int.TryParse(itemFromIndex.Definition.ToString(), out integerValue))
                                                    {
                                                        setError(identifier, "Expected a valid index of item " + dbSet.Name + " or an integer constant for identifier");
                                                    }
                                                }

                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (indexedId != null)
                            {
                                setError(identifier, "Identifier should not have indices");
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Each call returns the static Instance of the language's parser, so every formula shares
        /// one parser per language. Any other language yields null.
        /// </summary>
        private IGoldParser getParser(ModelingLanguage parentModelModelingLanguage)
        {
            switch (parentModelModelingLanguage)
            {
                case ModelingLanguage.Zimpl:
                    return ParserEvent<ParserEventZimpl>.Instance;
                case ModelingLanguage.Ampl:
                    return ParserEvent<ParserEventAmpl>.Instance;
                default:
                    return null;
            }
        }

        public string LastError => _lastError;
        public int LastErrorPosition => _lastErrorPosition;
        public int LastErrorLength => _lastErrorLength;

        public string LastErrorIdentifier => _lastErrorIdentifier;
        
        /// <summary>
        /// Stores a semantic error for an identifier, with the position relative to the definition.
        /// For example, with _definitionOffset 12 and the identifier at 15 in the full text, the
        /// position is 3.
        /// </summary>
        private void setError(IdentifierEventArgs identifier, string message)
        {
            _lastError = message + " " + identifier.Identifier;
            _lastErrorPosition = identifier.Position - _definitionOffset;
            _lastErrorLength = identifier.Length;
            _lastErrorIdentifier = identifier.Identifier;
        }

        /// <summary>
        /// Parse and token errors report positions in the full rendered text, so they are shifted
        /// by the same offset.
        /// </summary>
        private void OnParseError(LALRParser parser, ParseErrorEventArgs args)
        {
            _lastError = "Unexpected character: '" + args.UnexpectedToken + "'";
            setErrorPosition(args.UnexpectedToken);
        }

        private void OnTokenError(LALRParser parser, TokenErrorEventArgs args)
        {
            setErrorPosition(args.Token);
            _lastError = "Token error with input: '" + args.Token + "'";
        }

        private void setErrorPosition(TerminalToken token)
        {
            _lastErrorPosition = token.Location.Position - _definitionOffset;
            _lastErrorLength = token.Text.Length;
        }

        /// <summary>
        /// Renders the whole item, including its declaration around the definition, in the model's
        /// language. It also sets _definitionOffset to where the definition starts in that text.
        /// Matching ignores case, and a null definition gives offset 0.
        /// </summary>
        public string GetFullDefinition()
        {
            var writer = new StringWriter();
            if (_modelItem.ParentModel.ModelingLanguage == ModelingLanguage.Zimpl)
            {
                _modelItem.ToZimpl(writer);
            }
            else if (_modelItem.ParentModel.ModelingLanguage == ModelingLanguage.Ampl)
            {
                _modelItem.ToAmpl(writer);
            }
            var modelDefinition = writer.ToString();
            _definitionOffset = _definition == null ? 0 : modelDefinition.ToLower().IndexOf(_definition.ToLower());

            if (_definitionOffset != -1)
            {
                return modelDefinition;
            }

            // if the definition contains a comment we have to try to find the definition by the first character
            var charPosition = 0;
            // The definition was not found verbatim, for example because the rendered text differs
            // around a comment. The offset is then derived from the first definition line that
            // starts with '{'. If no line starts with '{', the offset stays -1.
            var splittedDefinition = _definition.Split('\n');
            
            foreach (var line in splittedDefinition)
            {
                if (line.Length > 0 && line[0] == '{')
                {
                    // Subtracts the characters before that line so the offset still points at the
                    // definition's start. For example, with "a\n{b}" the charPosition is 2, and if
                    // "{b}" is found at 10 the offset becomes 8.
                    _definitionOffset = modelDefinition.ToLower().IndexOf(line.ToLower()) - charPosition;
                    break;
                }

                // Adds 1 for the '\n' removed by Split.
                charPosition += line.Length + 1;
            }

            return modelDefinition;
        }

        /// <summary>
        /// Returns identifier names in order of occurrence, duplicates included. Parse success is
        /// not checked, and only plain identifier events are collected, so indexed references
        /// appear as ordinary names.
        /// </summary>
        public IList<string> GetIdentifiers()
        {
            if (_definition == null)
                return new string[0];
            var parser = getParser(_modelItem.ParentModel.ModelingLanguage);
            if (parser == null)
                return new string[0];
            var collector = new identifierCollector();
            try
            {
                parser.IdentifierDetected += collector.OnIdentifierDetected;
                parser.Parse(GetFullDefinition());
            }
            finally
            {
                parser.IdentifierDetected -= collector.OnIdentifierDetected;
            }

            var retVal = new List<string>(collector.Identifiers.Count);
            foreach (var identifier in collector.Identifiers)
            {
                retVal.Add(identifier.Identifier);
            }

            return retVal;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. Each occurrence of oldValue in the parsed
        /// identifiers triggers one substitution from the start of the text. Because each
        /// substitution replaces the first delimited match, repeated calls rename every occurrence
        /// in turn.
        /// </summary>
        public void Replace(string oldValue, string newValue)
        {
            // get all identifiers and find the matching one
            var identifiers = GetIdentifiers();
            foreach (var inDef in identifiers)
            {
                if (inDef == oldValue)
                {
                    // inDef and oldValue are the same, but we replace the substring because otherwise the replacement of 
                    // PgId in PgIdSlaske by Constant would produce a new identifier "ConstantSlaske" 
                    // because the lexical test does not result in testing the substring
                    replace(0, oldValue, newValue);
                }
            }
        }

        // recursively replace the substring until we hit an delimiter (we dont want PgIdSlaske to be the same as PgId)
        private void replace(int startIndex, string oldValue, string newValue)
        {
            // if the start index is beyond the definition, we are done
            if (_definition.Length <= startIndex)
                return;

            // get the start index of the definition and return if not matching
            var index = _definition.IndexOf(oldValue, startIndex);
            if (index < 0)
                return;

            // get the next character after the matching string to identify a possible 
            // misidentification; the end of the definition counts as a delimiter
            var end = index + oldValue.Length;
            // Null stands for the end of the text, which counts as a delimiter, just as null for
            // prev stands for the start.
            var next = end < _definition.Length ? _definition.Substring(end, 1) : null;
            // Null marks the start of the definition, which counts as a delimiter as well.
            var prev = index > 0 ? _definition.Substring(index - 1, 1) : null;

            // go through delimiter-chars to check whether the next character is a delimiter
            var done = next == null;
            var startDone = prev == null;
            // A match is only a whole identifier when the characters on both sides are delimiters.
            foreach (var c in _delimiterChars)
            {
                if (c.ToString() == next)
                    done = true;
                if (c.ToString() == prev)
                    startDone = true;
            }

            // if it is a delimiter we found one!
            if (done && startDone)
            {
                // Assigns the field directly instead of through the Definition setter, so
                // ChangeProperty is not invoked for the rename.
                _definition = _definition.Remove(index, oldValue.Length);
                _definition = _definition.Insert(index, newValue);
            }
            // if not, continue at the index after the matching string
            else
                replace(index + oldValue.Length, oldValue, newValue);
        }

        public int GetIndex()
        {
            return _modelItem.GetIndex();
        }

        public void MoveItem(int difference)
        {
            _modelItem.MoveItem(difference);
        }

        public string Name => _modelItem.Name;

        /// <summary>
        /// The clone shares the same ModelItem and copies only the definition text. Error state and
        /// offset start empty.
        /// </summary>
        public Formula Clone()
        {
            return new Formula(_modelItem)
                       {
                           _definition = _definition
                       };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region fields
        /// <summary>
        /// Supplies the parent model, the name and the full rendering used by every parse.
        /// </summary>
        ModelItem _modelItem;

        private string _definition;

        private string _lastError;
        private string _lastErrorIdentifier;
        private int _lastErrorPosition;
        private int _lastErrorLength;

        // computed by GetFullDefinition
        private int _definitionOffset;

        // Chars that can never be part of a Set, Parameter, Variable or Constraint identifier
        private static readonly char[] _delimiterChars = new char[]{ ' ', ',', '.', ':', '\t', '(', ')', '[', ']', '+', '-', '*', '^', '=', '/', '<', '>', ';', '\n', '\r', '{', '}'};

        /// <summary>
        /// Gathers parser events for one parse. Identifiers keeps one entry per occurrence, and
        /// Sense keeps the last relation token reported.
        /// </summary>
        private class identifierCollector
        {
            private IdentifierEventArgs _sense;
            private List<IdentifierEventArgs> _identifiers = new List<IdentifierEventArgs>();

            public IList<IdentifierEventArgs> Identifiers => _identifiers;

            public IdentifierEventArgs Sense => _sense;

            public void OnIdentifierDetected(object sender, IdentifierEventArgs e)
            {
                _identifiers.Add(e);
            }

            public void OnSenseDetected(object sender, IdentifierEventArgs e)
            {
                _sense = e;
            }

            /// <summary>
            /// Requires that the same name was already reported as a plain identifier. The newest
            /// entry with that name, compared case-sensitively, is swapped for the indexed
            /// arguments so Validate can read its indices. If there is no such entry, this throws.
            /// </summary>
            public void OnIndexedIdentifierDetected(object sender, IdentifierEventArgs e)
            {
                var i = _identifiers.Count - 1;
                while (i >= 0 && !_identifiers[i].Identifier.Equals(e.Identifier))
                {
                    i--;
                }

                if (i == -1)
                {
                    throw new HeurekaOptimizationModelError("Unexpected indexed identifier detected");
                }
                _identifiers[i] = e;
            }
        }

        #endregion fields
    }
}
