// AMPL .NET API (namespace ampl), a plain stand-in: AMPL is a commercial modelling system behind a
// licence, and there is none here. Starting an AMPL instance throws AMPLException (an
// ApplicationException, which the settings page already reports), as an unlicensed installation
// does; without a configured executable the solver manager stops earlier with its own "Failed to
// load AMPL executable". Nothing here ever answers as licensed. Only the members the callers use.
using ampl.Entities;

namespace ampl
{
    public class AMPLException : ApplicationException
    {
        public AMPLException(string message) : base(message) { }

        internal static AMPLException NoLicense() => new AMPLException("AMPL could not be started: no license found.");
    }

    public enum Kind { WRONG_NUMBER, DISPLAY, PRINT, SOLVE, OPTION }

    public delegate void OutputHandler(Kind kind, string message);
    public delegate void ErrorHandler(AMPLException exception);

    public class Environment
    {
        public Environment(string binaryDirectory) { BinaryDirectory = binaryDirectory; }

        public string BinaryDirectory { get; }
    }

    public class AMPL : IDisposable
    {
        public AMPL(Environment environment) => throw AMPLException.NoLicense();

        public event OutputHandler Output { add { } remove { } }
        public event ErrorHandler Error { add { } remove { } }
        public event ErrorHandler Warning { add { } remove { } }

        public void EnableErrorAndWarningRouting() { }
        public void EnableOutputRouting() { }
        public void SetOption(string name, string value) => throw AMPLException.NoLicense();
        public void SetOption(string name, double value) => throw AMPLException.NoLicense();
        public void Read(string fileName) => throw AMPLException.NoLicense();
        public void ReadData(string fileName) => throw AMPLException.NoLicense();
        public void Solve() => throw AMPLException.NoLicense();
        public void Eval(string statements) => throw AMPLException.NoLicense();
        public EntityMap<Objective> GetObjectives() => throw AMPLException.NoLicense();
        public EntityMap<Constraint> GetConstraints() => throw AMPLException.NoLicense();
        public EntityMap<Variable> GetVariables() => throw AMPLException.NoLicense();

        public void Dispose() { }
    }

    public class VariableInstance
    {
        public string Name => throw AMPLException.NoLicense();
        public double Value => throw AMPLException.NoLicense();
    }
}

namespace ampl.Entities
{
    public class EntityMap<T> : IEnumerable<T>
    {
        public T[] AsArray() => throw AMPLException.NoLicense();
        public IEnumerator<T> GetEnumerator() => throw AMPLException.NoLicense();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IObjective
    {
        double Value { get; }
        string Result { get; }
    }

    public class Objective : IObjective
    {
        public double Value => throw AMPLException.NoLicense();
        public string Result => throw AMPLException.NoLicense();
    }

    public class Constraint
    {
        public int NumInstances => throw AMPLException.NoLicense();
    }

    public class Variable : IEnumerable<VariableInstance>
    {
        public int NumInstances => throw AMPLException.NoLicense();
        public IEnumerator<VariableInstance> GetEnumerator() => throw AMPLException.NoLicense();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
