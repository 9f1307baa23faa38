// FICO Xpress .NET API (namespace Optimizer), a plain stand-in: Xpress is a commercial solver
// behind a licence, and there is none here. XPRS.Init throws XPRSException as an unlicensed
// installation does; the solver plug-in catches it (its licence check answers false, Solve reports
// the message). Nothing here ever answers as licensed. Only the members the callers use; without
// Init no problem is ever solved.
namespace Optimizer
{
    public class XPRSException : Exception
    {
        public XPRSException(string message) : base(message) { }

        internal static XPRSException NoLicense() => new XPRSException("Xpress could not be initialised: no license found.");
    }

    public static class XPRS
    {
        public static bool IsInitialized => false;

        public static int Init(string path) => throw XPRSException.NoLicense();
        public static void Free() { }
    }

    public delegate int GloballogCallback(XPRSprob prob, object vContext);

    public class XPRSprob
    {
        public XPRSprob() => throw XPRSException.NoLicense();

        public event GloballogCallback GloballogCallbacks { add { } remove { } }

        public double MIPAbsStop { get; set; }
        public double MIPRelStop { get; set; }
        public int MaxTime { get; set; }
        public MIPStatus MIPStatus => throw XPRSException.NoLicense();
        public int Cols => throw XPRSException.NoLicense();
        public int Rows => throw XPRSException.NoLicense();
        public double MIPBestObjVal => throw XPRSException.NoLicense();

        public void ReadProb(string filename) => throw XPRSException.NoLicense();
        public void MipOptimize() => throw XPRSException.NoLicense();
        public void Interrupt() { }
        public void GetMipSol(double[] x) => throw XPRSException.NoLicense();
        public string[] GetNames(int type, int first, int last) => throw XPRSException.NoLicense();
        public void Destroy() { }
    }

    public enum MIPStatus { NotLoaded, LPNotOptimal, LPOptimal, NoSolutionFound, Solution, Infeasible, Optimal, Unbounded }
}
