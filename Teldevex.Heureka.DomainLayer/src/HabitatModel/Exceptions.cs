/*
 * Defines the exceptions the habitat model raises for missing optimizations or simulations, bad
 * file names or formats, DBF content, incomplete imports, and missing result tables or export
 * data. Two of them carry a list of names, copied at construction, for the caller to report.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    /// <summary>
    /// Exception thrown when no optimizations are found for the habitat model.
    /// </summary>
    public class NoOptimizationsFoundException : Exception
    {
        public NoOptimizationsFoundException()
                : base()
        { }
    }

    /// <summary>
    /// Exception thrown when no simulations are found for the habitat model.
    /// </summary>
    public class NoSimulationsFoundException : Exception
    {
        public NoSimulationsFoundException()
            : base()
        { }
    }
    
    /// <summary>
    /// Exception thrown when the file name is invalid.
    /// </summary>
    public class InvalidFileNameException : Exception
    {
        /// <summary>
        /// Default constructor for InvalidFileNameException.
        /// </summary>
        public InvalidFileNameException() : base()
        { }

        /// <summary>
        /// Constructor for InvalidFileNameException, for passing a message.
        /// </summary>
        public InvalidFileNameException(string message) : base(message)
        { }

        /// <summary>
        /// Constructor for InvalidFileNameException, for passing a message and an inner exception.
        /// </summary>
        public InvalidFileNameException(string message, Exception exception) : base(message, exception)
        { }
    }
    
    /// <summary>
    /// Exception thrown when the file format is invalid.
    /// </summary>
    public class InvalidFileFormatException : Exception
    {
        /// <summary>
        /// Default constructor for InvalidFileFormatException.
        /// </summary>
        public InvalidFileFormatException() : base()
        { }

        /// <summary>
        /// Constructor for InvalidFileFormatException, for passing a message.
        /// </summary>
        public InvalidFileFormatException(string message) : base(message)
        { }

        /// <summary>
        /// Constructor for InvalidFileFormatException, for passing a message and an inner exception.
        /// </summary>
        public InvalidFileFormatException(string message, Exception exception) : base(message, exception)
        { }
    }

    /// <summary>
    /// Exception thrown when the result database is missing tables for the habitat model.
    /// </summary>
    public class ResultDbTablesMissingException : Exception
    {
        /// <summary>
        /// Never null: the parameterless constructor leaves it empty, so callers can read
        /// MissingTables without a null check.
        /// </summary>
        private List<string> _missingTables = new List<string>();
        
        /// <summary>
        /// Leaves MissingTables as an empty list and uses the default Exception message.
        /// </summary>
        public ResultDbTablesMissingException()
            : base()
        { }

        public ResultDbTablesMissingException(List<string> missingTables)
            : base()
        {
            // Copies the entries one by one, so later changes to the caller's list do not show
            // here; a null argument throws NullReferenceException in the foreach.
            foreach(var table in missingTables)
            {
                _missingTables.Add(table);
            }
        }

        /// <summary>
        /// Returns the internal list itself, so any change a caller makes to it changes the
        /// exception's list.
        /// </summary>
        public List<string> MissingTables { get { return _missingTables; } }
    }
    
    /// <summary>
    /// Exception thrown when the data import is incomplete.
    /// </summary>
    public class DataImportIncompleteException : Exception
    {
        public DataImportIncompleteException()
            : base()
        { }
    }


    /// <summary>
    /// Custom DBF exception that is thrown when the DBF file format is not correct.
    /// </summary>
    public class DbfException : Exception
    {
        /// <summary>
        /// The message is the only state; no constructor takes an inner exception.
        /// </summary>
        public DbfException(string message) :base(message)
        {
            
        }
    }

  
    /// <summary>
    /// Exception thrown when the follow up items are missing for exporting the habitat model data.
    /// </summary>
    public class DataForHabitatExportNotSimulatedException : Exception
    {
        /// <summary>
        /// Starts empty, so MissingItems is never null, even after the parameterless constructor.
        /// </summary>
        private List<string> _missingItems = new List<string>();
        
        public DataForHabitatExportNotSimulatedException()
            : base()
        { }

        public DataForHabitatExportNotSimulatedException(List<string> missingItems)
            : base()
        {
            // Copies in the same way as ResultDbTablesMissingException: the caller's list is not
            // kept, and null throws NullReferenceException.
            foreach (var table in missingItems)
            {
                _missingItems.Add(table);
            }
        }

        /// <summary>
        /// Hands out the internal list, not a copy.
        /// </summary>
        public List<string> MissingItems { get { return _missingItems; } }
    }

}
