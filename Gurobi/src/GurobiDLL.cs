using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Text;

namespace Gurobi
{
    /// <summary>
    /// This class contains all definitions of the object Oreiented callable Gurobi Interface, with correct Namespace and type conversions from C-Code.
    /// A each Gurobi function exists an own wrapper, with some exceptions.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    class GurobiDLL
    {
        /// <summary>
        /// Delegate for callback functions
        /// </summary>
        /// <param name="model"></param>
        /// <param name="cbdata"></param>
        /// <param name="where"></param>
        /// <param name="usrdata"></param>
        /// <returns></returns>
        public delegate bool cbfunc(IntPtr model, IntPtr cbdata, int where, IntPtr usrdata);

        /// <summary>
        /// Every import in this class binds to this one library name. Changing it redirects all
        /// native calls at once.
        /// </summary>
        private const string gurobiDLL = "gurobi46.dll";

        /**************************
        * Environment Functions   *
        **************************/
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern void GRBversion(out int major, out int minor, out int technical);

        /// <summary>
        /// Like most functions here, this returns an int error code, where zero means success. The
        /// environment handle is delivered through the out parameter.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBloadenv(out IntPtr env, string logfilename);

        /****************************
        * General Model Functions   *
        ****************************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBreadmodel(IntPtr env, string filename, out IntPtr model);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBread(IntPtr model, string filename);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBwrite(IntPtr model, string filename);

        /// <summary>
        /// Returns the new model handle directly rather than an error code.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern IntPtr GRBcopymodel(IntPtr model);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern IntPtr GRBfixedmodel(IntPtr model);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern IntPtr GRBpresolvemodel(IntPtr model);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBislp(out IntPtr p0, string s0, string s1, string s2, string s3);

        /*****************************
        * Environment Management     *
        *****************************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern void GRBreleaselicense(IntPtr env);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern void GRBfreeenv(IntPtr env);
  
        /************************
        * Model Building Functions   *
        ************************/

        /* Create new model */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBnewmodel(IntPtr env, out IntPtr model, string Pname, int numvars, double[] obj, double[] lb, double[] ub, char[] vtype, string[] varnames);


        /* Emit a message via the message callback */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern void GRBmsg(IntPtr env, string msg);


        /* Run optimization on given model */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBoptimize(IntPtr model);

        /* Compute a minimal Irreducible Inconsistent Subsystem */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBcomputeIIS(IntPtr model);

        /* Terminate an ongoing optimization run */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern void GRBterminate(IntPtr model);

        /* Delete a model and free it's memory */
        
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBfreemodel(IntPtr model);


        /*
        * Add new variable to model (column).
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBaddvar(IntPtr model, int nz, int[] Vind, double[] Vval, double obj, double lb, double ub, char vtype, string Rname);       

        /* 
        * Add new variables to model (columnS)
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBaddvars(IntPtr model, int numvars, int nz, int[] Vbeg, int[] Vind, double[] Vval, double[] obj, double[] lb, double[] ub, char[] Vtype, string[] Vname);

        /*
        * Add new linear constraints
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBaddconstr(IntPtr model, int nz, int[] Rind, double[] Rval, char sense, double Rhs, string Rname);

        /*
        * Add new linear    constraints
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBaddconstrs(IntPtr model, int numconstrs, int nz, int[] Cbeg, int[] Cind, double[] Cval, char[] sense, double[] rhs, string[] Cname);

        /*
        * Add new linear range constraints. The lower bounds of the ranges
        * are specified with lhs, while the upper bounds of the ranges are
        * specified with rhs.  A NULL pointer can be passed for either lhs
        * or rhs, meaning that the lower bounds or upper bounds will be
        * uninitialized.  Note that these uninitialized bounds will be
        * either set to default values or to previous values.
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBaddrangeconstrs(IntPtr model, int numconstrs, int nz, int[] Cbeg, int[] Cind, double[] Cval, double[] lhs, double[] rhs, string[] Cname);

        /*
        * Add new SOS constraints. In case of type == SOS_TYPE1, at most
        * one of the variables may be nonzero. In case of type
        * == SOS_TYPE2, at most two of the variables may be nonzero, and they must
        * be adjacent (based on their ordering in the SOS weights).
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBaddsos(IntPtr model, int numsos, int nummembers, int[] SOStype, int[] SOSbeg, int[] SOSind, double[] SOSweight);


        /*******************************************
        * Modify Quadratic Objectives and Constraints
        *******************************************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBaddqpterms(IntPtr model, int qnz, int[] qrow, int[] qcol, double[] qval);
        
        /*******************************
        * Query Objectives
        *******************************/

        /* 
        * Query a single coefficient in matrix of linear constraints
        * To query all non-zero values in the constraint matrix, or a subset
        * of the rows or columns of the constraint matrix, we recommend that 
        * you call GRBgetconstrs() or GRBgetvars() instead of repeated calls to GRBgetcoeff().
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetcoeff(IntPtr model, int cind, int vind, out double val);

        /* 
        * Query variables
        * To query the non-zero values in the constraint matrix for each 
        * variable, we recommend that you call GRBgetvars(), which provides the 
        * non-zero values in both compressed column format and compressed row 
        * format in a single call.
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetvars(IntPtr model, out int nz, int[] Vbeg, int[] Vind, double[] Vval, int start, int len);

        /* 
        * Query constraints
        * To query the non-zero values in the constraint matrix for each 
        * actraint, we recommend that you call GRBgetconstrs(), which provides the 
        * non-zero values in both compressed column format and compressed row 
        * format.
        */


        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetconstrs(IntPtr model, out int nz, int[] Cbeg, int[] Cind, double[] Cval, int start, int len);

        
        /*
        * Query special ordered sets (SOS) constraints
        */
        
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetsos(IntPtr model, out int nmembers, int[] SOStype, int[] SOSbeg, int[] SOSind, double[] SOSweight, int start, int len);
        
        
        /*******************************
        * Query Quadratic Constraints
        *******************************/


        /*
        * Query quadratic constraint terms for objective. Note that quadratic
        * terms are returned in triplet format in the same way as for the
        * matrix of linear constraints.
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetq(IntPtr model, out int qnz, int[] qrow, int[] qcol, double[] qval);        

        /*********************
        * Modify Coefficients 
        *********************/

        /* 
        * Change multiple coefficients in matrix of linear constraints
        * Multiple coefficients can also be changed with a single call to
        * GRBsetdblattrelement. 
        */

         [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBchgcoeffs(IntPtr model, int numchgs, int[] cind, int[] vind, double[] val);

        /********************
        * Delete Variables
        ********************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBdelvars(IntPtr model, int numvars, int[] indices);

        /********************
        * Delete Constraints
        ********************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBdelconstrs(IntPtr model, int numconstrs, int[] indices);

        /********************
        * Delete SOS
        ********************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBdelsos(IntPtr model, int numsos, int[] indices);

        /********************
        * Delete Quadratic Objective Terms
        ********************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBdelq(IntPtr model);

        /***********************
        * Model Attributes
        ***********************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetattrinfo(IntPtr model, string attrname, out int datatype, out int size, out int settable);

        /*
        * Char attributes
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetcharattrelement(IntPtr model, string attrname, int element, out char value);

        /// <summary>
        /// The getters take byte arrays because the native side writes one byte per character. A
        /// byte array is blittable, so it is pinned and the native writes land directly in it. A
        /// char array would need conversion in both directions. The wrapper getcharattrlist widens
        /// these bytes into chars afterwards.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetcharattrlist(IntPtr model, string attrname, int len, int[] ind, byte[] values);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetcharattrarray(IntPtr model, string attrname, int start, int len, byte[] values);

        /// <summary>
        /// With no CharSet given, characters are marshaled as ANSI, so each char argument here is
        /// narrowed to one byte. Characters outside the ANSI code page do not survive the call
        /// unchanged.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetcharattrelement(IntPtr model, string attrname, int element, char value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetcharattrlist(IntPtr model, string attrname, int len, int[] ind, char[] value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetcharattrarray(IntPtr model, string attrname, int start, int len, char[] value);

        /*
        * Int Attributes
        */
        
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetintattr(IntPtr model, string attrname, out int value);

        /// <summary>
        /// The element form touches one index. The array form covers len consecutive indices from
        /// start. The list form takes len arbitrary indices in ind. The value arrays must hold len
        /// entries.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetintattrelement(IntPtr model, string attrname, int element, out int value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetintattrarray(IntPtr model, string attrname, int start, int len, int[] values);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetintattrlist(IntPtr model, string attrname, int len, int[] ind, int[] values);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetintattr(IntPtr model, string attrname, int newvalue);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetintattrelement(IntPtr model, string attrname, int element, int value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetintattrlist(IntPtr model, string attrname, int len, int[] ind, int[] newvalues);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetintattrarray(IntPtr model, string attrname, int start, int len, int[] newvalues);

        /*
        * Double Attributes
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetdblattr(IntPtr model, string attrname, out double value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetdblattrelement(IntPtr model, string attrname, int element, out double value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetdblattrarray(IntPtr model, string attrname, int start, int len, double[] value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetdblattrlist(IntPtr model, string attrname, int len, int[] ind, double[] value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetdblattr(IntPtr model, string attrname, double value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetdblattrelement(IntPtr model, string attrname, int element, double newvalue);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetdblattrlist(IntPtr model, string attrname, int len, int[] ind, double[] newvalues);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetdblattrarray(IntPtr model, string attrname, int start, int len, double[] newvalues);

        /*
        * String Attributes
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetstrattr(IntPtr model, string attrname, out IntPtr value);

        /// <summary>
        /// String attributes come back as a native pointer rather than a managed string. The caller
        /// converts them, as getstrattrelement does, and this class never frees them.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetstrattrelement(IntPtr model, string attrname, int element, out IntPtr value);

        /// <summary>
        /// Each array slot receives a separate native string pointer. The array must have at least
        /// len elements, and each entry must be converted on its own.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetstrattrlist(IntPtr model, string attrname, int len, int[] ind, IntPtr[] value);        

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetstrattrarray(IntPtr model, string attrname, int start, int len, IntPtr[] value);

        /// <summary>
        /// Managed strings are passed as zero-terminated ANSI copies, using the default character
        /// set.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetstrattr(IntPtr model, string attrname, string newvalue);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetstrattrelement(IntPtr model, string attrname, int element, string newvalue);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetstrattrlist(IntPtr model, string attrname, int len, int[] ind, string[] newvalues);                

        [DllImport(gurobiDLL, SetLastError = true)]
         public static extern int GRBsetstrattrarray(IntPtr model, string attrname, int start, int len, string[] newvalues);


        /**** 
        * Parameter functions
        ****/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern IntPtr GRBgetenv(IntPtr model);

        /*
        * Get textual description for last error
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern IntPtr GRBgeterrormsg(IntPtr env);            


        /*********************
        * Parameter routines *
        *********************/

        /* 
        * Reset all parameters to their default values.  Note that a model
        * must have been loaded into the environment before this routine can
        * be called.
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBresetparams(IntPtr env);

        /*
        * Read parameters from a parameter file.
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBreadparams(IntPtr env, string paramfile);

        /* 
        * Write current parameter settings to a file.  Only non-default
        * parameter values will be written to the file.
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBwriteparams(IntPtr env, string paramfile);

        /* 
        * Old-style parameter set routines.  These functions set parameters on
        * a model, overriding the values specified in the the model's
        * environment (which are also used as defaults).  The name string is
        * either an official parameter name or (sometimes) the olde-style
        * parameter name.
        */

        /*
        * int parameters
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetintparaminfo(IntPtr env, string paramname, out int value, out int minvalue, out int maxvalue, out int defvalue);
        
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetintparam(IntPtr model, string paramname, out int value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetintparam(IntPtr model, string paramname, int newvalue);

        
        /*
        * Double parameters 
        */
        
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetdblparaminfo(IntPtr env, string paramname, out double value, out double minvalue, out double maxvalue, out double defvalue);
        
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetdblparam(IntPtr model, string paramname, out double value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetdblparam(IntPtr model, string paramname, double newvalue);

        /*
        * String parameters.  Note that when setting a parameter of this
        * type, the input string must be no longer than GRB_MAX_STRLEN-1
        * characters.
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetstrparaminfo(IntPtr env, string paramname, StringBuilder value, StringBuilder defvalue);

        /// <summary>
        /// A StringBuilder is passed as a writable buffer of its current capacity. The caller must
        /// size it for the longest value the solver can write, as getstrparaminfo does with
        /// GRB.MAX_STRLEN.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true, CharSet=CharSet.Ansi)]
        public static extern int GRBgetstrparam(IntPtr model, string paramname, StringBuilder value);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetstrparam(IntPtr model, string paramname, string newvalue);


        /************************
        * Model Status Functions
        ************************/


        /*
        * Bring model up to date (e.g., if anything has changed, perform
        * a significant part of the optimizer's setup tasks, such as 
        * constraint matrix standardization, etc).
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBupdatemodel(IntPtr model);

        /*
        * Check model data for validity
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBcheckmodel(IntPtr model);

        /*
        * Reset model to unsolved state
        */

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBresetmodel(IntPtr model);

        /*******************
        * Callback Routines
        *******************/

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBgetcbwhatinfo(IntPtr cbdata, int what, out int cbtype, out int cbsize);

        /// <summary>
        /// These overloads differ only in where the result is written. The caller must pick the one
        /// that matches the data type of the requested what, because the native side writes that
        /// type through the given pointer. Using the wrong overload can write past the variable.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBcbget(IntPtr cbdata, int where, int what, out int result);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBcbget(IntPtr cbdata, int where, int what, out double result);

        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBcbget(IntPtr cbdata, int where, int what, out IntPtr result);

        /// <summary>
        /// The array is passed as a pointer to its first element, so it must be long enough for
        /// every value the solver writes for this what.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBcbget(IntPtr cbdata, int where, int what, double[] result);

        /*
        * Specify the next cut we would like added to the model.
        */
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBcbcut(IntPtr cbdata, int cutlen, int[] cutind, double[] cutval, char cutsense, double cutrhs);
        
        /// <summary>
        /// sol is passed as a pointer with no length, so it must hold as many values as the solver
        /// reads from it.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBcbsolution(IntPtr cbdata, double[] sol);
      
        /// <summary>
        /// The delegate is turned into a native function pointer that stays valid only while the
        /// delegate object is alive. The caller must keep a reference to the cbfunc instance for as
        /// long as the model can still call back, or the garbage collector may reclaim it and the
        /// native side would call freed code. The bool return value is marshaled as a four-byte
        /// integer.
        /// </summary>
        [DllImport(gurobiDLL, SetLastError = true)]
        public static extern int GRBsetcallbackfunc(IntPtr model, cbfunc callback, IntPtr usrdata);


        /// <summary>
        /// This function simplifies the calling of character attributes.
        /// Because characters are byte stream in the dll, but char (n-byte representation in .NET)
        /// we need an additional byte-array.
        /// </summary>
        /// <param name="model">Model Pointer</param>
        /// <param name="attrname">Attribute name</param>
        /// <param name="start">First index, or -1 to use the index list</param>
        /// <param name="len">Number of elements</param>
        /// <param name="ind">Indices</param>
        /// <param name="value">Return result</param>
        /// <returns>Error code, which is 0 when successful</returns>
        public static int getcharattrlist(IntPtr model, string attrname, int start, int len, int[] ind, char[] value)
        {
            // A start of -1 selects the indexed list call, which uses ind. Any other start reads
            // the contiguous range start .. start+len-1, and ind is ignored.
            int error;

            // A negative len throws before any native call. A len of zero gives an empty buffer,
            // and the copy loop does nothing.
            byte[] intVal = new byte[len];
            if (start == -1)
                error = GRBgetcharattrlist(model, attrname, len, ind, intVal);
            else
                error = GRBgetcharattrarray(model, attrname, start, len, intVal);
            // Each byte is widened directly to the char with the same code, so byte 66 becomes
            // 'B'. No code page decoding takes place. The copy runs even when error is nonzero, so
            // on failure value gets whatever the buffer holds, which is zero where nothing was
            // written. value must have at least len elements, or this loop throws after the native
            // call has already run.
            for (int i = 0; i < len; i++)
                value[i] = (char)intVal[i];            
            return error;
        }
        /// <summary>
        /// Same dispatch as getcharattrlist: start -1 uses the index list ind, and any other start
        /// reads the range from start. value is passed straight through and must hold len elements.
        /// </summary>
        public static int getintattrlist(IntPtr model, string attrname, int start, int len, int[] ind, int[] value)
        {
            int error;
            if (start == -1)
                error = GRBgetintattrlist(model, attrname, len, ind, value);
            else
                error = GRBgetintattrarray(model, attrname, start, len, value);
            return error;
        }
        public static int getdblattrlist(IntPtr model, string attrname, int start, int len, int[] ind, double[] value)
        {
            int error;
            if (start == -1)
                error = GRBgetdblattrlist(model, attrname, len, ind, value);
            else
                error = GRBgetdblattrarray(model, attrname, start, len, value);
            return error;
        }
        public static int getstrattrlist(IntPtr model, string attrname, int start, int len, int[] ind, IntPtr[] value)
        {
            int error;
            if (start == -1)
                error = GRBgetstrattrlist(model, attrname, len, ind, value);
            else
                error = GRBgetstrattrarray(model, attrname, start, len, value);
            return error;
        }
        /// <summary>
        /// Unlike the getter, the chars are handed straight to the native call. They rely on ANSI
        /// marshaling to narrow each one to a byte.
        /// </summary>
        public static int setcharattrlist(IntPtr model, string attrname, int start, int len, int[] ind, char[] value)
        {
            int error;
            if (start == -1)
                error = GRBsetcharattrlist(model, attrname, len, ind, value);
            else
                error = GRBsetcharattrarray(model, attrname, start, len, value);
            return error;
        }
        public static int setintattrlist(IntPtr model, string attrname, int start, int len, int[] ind, int[] value)
        {
            int error;
            if (start == -1)
                error = GRBsetintattrlist(model, attrname, len, ind, value);
            else
                error = GRBsetintattrarray(model, attrname, start, len, value);
            return error;
        }
        public static int setdblattrlist(IntPtr model, string attrname, int start, int len, int[] ind, double[] value)
        {
            int error;
            if (start == -1)
                error = GRBsetdblattrlist(model, attrname, len, ind, value);
            else
                error = GRBsetdblattrarray(model, attrname, start, len, value);
            return error;
        }
        /// <summary>
        /// With start -1, ind and value give parallel lists of indices and new strings. Otherwise
        /// the strings are written to the consecutive elements from start.
        /// </summary>
        public static int setstrattrlist(IntPtr model, string attrname, int start, int len, int[] ind, string[] value)
        {
            int error;
            if (start == -1)
                error = GRBsetstrattrlist(model, attrname, len, ind, value);
            else
                error = GRBsetstrattrarray(model, attrname, start, len, value);
            return error;
        }

        /// <summary>
        /// info must have at least three elements. They receive datatype in info[0], size in
        /// info[1] and settable in info[2]. A shorter array throws before the native call.
        /// </summary>
        public static int getattrinfo(IntPtr model, string attrname, int[] info)
        {
            int error = GRBgetattrinfo(model, attrname, out info[0], out info[1], out info[2]);                       
            return error;
        }
        /// <summary>
        /// info must have at least four elements. They are filled in the order value, minimum,
        /// maximum, default.
        /// </summary>
        public static int getintparaminfo(IntPtr model, string attrname, int[] info)
        {
            int error = GRBgetintparaminfo(model, attrname, out info[0], out info[1], out info[2], out info[3]);
            return error;
        }
        /// <summary>
        /// Same layout as getintparaminfo: value, minimum, maximum, default in info[0] through
        /// info[3].
        /// </summary>
        public static int getdblparaminfo(IntPtr model, string attrname, double[] info)
        {
            int error = GRBgetdblparaminfo(model, attrname, out info[0], out info[1], out info[2], out info[3]);
            return error;
        }
        /// <summary>
        /// info must have at least two elements. It receives the current value in info[0] and the
        /// default in info[1]. Both strings are copied even when error is nonzero, so a failed call
        /// usually leaves them empty.
        /// </summary>
        public static int getstrparaminfo(IntPtr model, string attrname, string[] info)
        {
            // The native call writes into these buffers, so each is created with capacity
            // GRB.MAX_STRLEN to hold the longest string the solver returns.
            StringBuilder value = new StringBuilder(GRB.MAX_STRLEN);
            StringBuilder defvalue = new StringBuilder(GRB.MAX_STRLEN);
            int error = GRBgetstrparaminfo(model, attrname, value, defvalue);
            info[0] = value.ToString();
            info[1] = defvalue.ToString();
            return error;
        }

        /// <summary>
        /// On a nonzero error or a null pointer, result is set to an empty string. An empty result
        /// therefore tells nothing by itself, so check the returned code to tell failure from an
        /// empty attribute. The pointer is only read here and never freed.
        /// </summary>
        public static int getstrattrelement(IntPtr model, string attrname, int index, out string result)
        {
            IntPtr resultPtr=IntPtr.Zero;
            int error = GRBgetstrattrelement(model, attrname, index, out resultPtr);
            if ((error == 0) && (resultPtr != IntPtr.Zero))
            {
                // The native string is read as a zero-terminated ANSI string and copied into a
                // managed string.
                result = Marshal.PtrToStringAnsi(resultPtr);
            }
            else
            {
                result = "";
            }
            return error;
        }
        /// <summary>
        /// A non-null lhs selects range constraints. Then sense is ignored, lhs gives the lower
        /// bounds and rhs the upper bounds. A null lhs adds ordinary constraints from sense and
        /// rhs.
        /// </summary>
        public static int addconstrs(IntPtr model, int numconstrs, int numnz, int[] cbeg, int[] cind, double[] cval, char[] sense, double[] lhs, double[] rhs, string[] cnames)
        {
            int error;
            if (lhs != null)
                error = GRBaddrangeconstrs(model, numconstrs, numnz, cbeg, cind, cval, lhs, rhs, cnames);
            else
                error = GRBaddconstrs(model, numconstrs, numnz, cbeg, cind, cval, sense, rhs, cnames);
            return error;
        }
    }
}
