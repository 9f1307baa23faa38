// MOSEK .NET API, a plain stand-in: MOSEK is a commercial solver behind a licence, and there is
// none here. Creating an environment throws mosek.Error with rescode.err_license, as an unlicensed
// installation does; the solver plug-ins catch mosek.Exception (their licence checks answer false,
// Solve reports the error code). Nothing here ever answers as licensed. Only the members the callers
// use; without an environment the task members are never reached.
namespace mosek
{
    public class Exception : System.Exception
    {
        public Exception(rescode code, string message) : base(message) { Code = code; }

        public rescode Code { get; }
    }

    public class Error : Exception
    {
        public Error(rescode code, string message) : base(code, message) { }

        internal static Error NoLicense() => new Error(rescode.err_license, "No MOSEK license could be checked out.");
    }

    public class Env : IDisposable
    {
        public Env() => throw Error.NoLicense();

        public void init() => throw Error.NoLicense();
        public void checkoutlicense(feature feature) => throw Error.NoLicense();

        public void Dispose() { }
    }

    public abstract class Progress
    {
        public abstract int progressCB(callbackcode caller);
    }

    public class Task : IDisposable
    {
        public Task(Env env, int maxnumcon, int maxnumvar) => throw Error.NoLicense();

        public Progress ProgressCB { get; set; }

        public void putdouparam(dparam param, double value) => throw Error.NoLicense();
        public void putintparam(iparam param, int value) => throw Error.NoLicense();
        public void readdata(string filename) => throw Error.NoLicense();
        public void optimize(out rescode trmcode) => throw Error.NoLicense();
        public void getnumintvar(out int numintvar) => throw Error.NoLicense();
        public int getnumvar() => throw Error.NoLicense();
        public int getnumcon() => throw Error.NoLicense();
        public void getsolsta(soltype whichsol, out solsta solsta) => throw Error.NoLicense();
        public void getsolutionstatus(soltype whichsol, out prosta prosta, out solsta solsta) => throw Error.NoLicense();
        public void getsolutionslice(soltype whichsol, solitem solitem, int first, int last, double[] values) => throw Error.NoLicense();
        public double getprimalobj(soltype whichsol) => throw Error.NoLicense();
        public string getobjname() => throw Error.NoLicense();
        public string getobjname(out string objname) => throw Error.NoLicense();
        public string getvarname(int j) => throw Error.NoLicense();

        public void Dispose() { }
    }

    public enum rescode { ok = 0, err_license = 1000, trm_max_time = 10001 }
    public enum callbackcode { begin_intpnt = 0 }
    public enum feature { pts = 0 }
    public enum onoffkey { off = 0, on = 1 }
    public enum soltype { itr = 0, bas = 1, itg = 2 }
    public enum solitem { xx = 0 }
    public enum prosta { unknown = 0 }
    public enum solsta
    {
        unknown, optimal, prim_feas, dual_feas, prim_and_dual_feas, prim_infeas_cer, dual_infeas_cer,
        integer_optimal, near_optimal, near_integer_optimal, near_prim_infeas_cer, near_dual_infeas_cer
    }
    public enum dparam { mio_max_time, mio_tol_abs_gap, mio_tol_rel_gap, optimizer_max_time }
    public enum iparam { infeas_report_auto, log_mio, opf_max_terms_per_line, opf_write_hints, presolve_lindep_use, presolve_use }
}
