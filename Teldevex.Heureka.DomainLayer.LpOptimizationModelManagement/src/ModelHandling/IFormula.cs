using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// A common interface for model formulas - define, definition, vector formula
    /// </summary>
    public interface IFormula : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Returns the index of the item in the collection
        /// </summary>
        int GetIndex();

        /// <summary>
        /// Performs a move operation on the formula item
        /// </summary>
        /// <param name="difference">The number of steps the item should be moved. 
        /// Note, may be negative to perform a downward movement</param>
        void MoveItem(int difference);

        /// <summary>
        /// Raised when the state of a reference to another model item inside the definition
        /// changes.
        /// </summary>
        event EventHandler<BrokenReferenceEventArgs> OnBrokenDefinitionReferenceChanged;

        /// <summary>
        /// Validates the definition identifiers
        /// </summary>
        /// <returns></returns>
        bool Validate();

        /// <summary>
        /// Gets the last error reported for this formula. This is set only if forumla does not validate.
        /// </summary>
        string LastError { get; }

        /// <summary>
        /// Gets the start position of error 
        /// </summary>
        int LastErrorPosition { get; }

        /// <summary>
        /// Gets the length of error in chars
        /// </summary>
        int LastErrorLength { get; }

        /// <summary>
        /// Gets the formula's definition
        /// </summary>
        string Definition { get; set; }

        /// <summary>
        /// Returns the full definition
        /// </summary>
        /// <returns></returns>
        string GetFullDefinition();

        /// <summary>
        /// Gets the modelItem that this formula belongs to
        /// </summary>
        ModelItem ModelItem { get; set; }

        /// <summary>
        /// Gets the name of the formula, which is really the name of the mdoel name
        /// times the name of the item
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Replaces a model reference (definition) within the
        /// formula
        /// </summary>
        /// <param name="oldValue">The value to replace</param>
        /// <param name="newValue">The value to replace it with</param>
        void Replace(string oldValue, string newValue);

        /// <summary>
        /// Gets all the referenced identifers in the formula
        /// </summary>
        /// <returns>List of the identifiers</returns>
        IList<string> GetIdentifiers();


    }
}
