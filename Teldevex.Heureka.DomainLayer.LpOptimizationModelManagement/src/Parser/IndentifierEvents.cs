/*
 * Event argument types that carry a detected identifier's text and its span in the parsed source,
 * and, for indexed identifiers, the list of index strings. The derived type passes identifier,
 * position and length to the base constructor, which rejects a null identifier. All values are set
 * once in the constructors and exposed through getters only.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// IdentifierEventArgs
    /// </summary>
    public class IdentifierEventArgs : EventArgs
    {
        private string _identifier;
        private int _position;
        /// <summary>
        /// Span length in characters; for an indexed identifier it can exceed the name, e.g. a name
        /// starting at 10 with its closing bracket at 15 gives 15 - 10 + 1 = 6.
        /// </summary>
        private int _length;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="identifier">Identifier</param>
        /// <param name="position">Position</param>
        /// <param name="length">Length</param>
        public IdentifierEventArgs(string identifier, int position, int length)
        {
            // Only the identifier is validated; position and length are stored unchecked, so
            // negative values pass through.
            if (identifier == null)
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            this._identifier = identifier;
            this._position = position;
            this._length = length;
        }

        /// <summary>
        /// Identifier
        /// </summary>
        /// <value>Identifier</value>
        public string Identifier
        {
            get
            {
                return this._identifier;
            }
        }

        /// <summary>
        /// Length
        /// </summary>
        /// <value>Length</value>
        public int Length
        {
            get
            {
                return this._length;
            }
        }

        /// <summary>
        /// Position
        /// </summary>
        /// <value>Position</value>
        public int Position
        {
            get
            {
                return this._position;
            }
        }
    }

    /// <summary>
    /// IndexedIdentifierEventArgs
    /// </summary>
    public class IndexedIdentifierEventArgs : IdentifierEventArgs
    {
        private IList<string> _indices;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="identifier">Identifier</param>
        /// <param name="position">Position</param>
        /// <param name="length">Length</param>
        /// <param name="indices">Indices</param>
        public IndexedIdentifierEventArgs(string identifier, int position, int length, IList<string> indices)
            : base(identifier, position, length)
        {
            // The list reference is stored as given, without a copy or null check, so later
            // changes by the caller show through Indices.
            this._indices = indices;
        }

        /// <summary>
        /// Indices
        /// </summary>
        /// <value>Indices</value>
        public IList<string> Indices
        {
            get
            {
                return this._indices;
            }
        }
    }
}
