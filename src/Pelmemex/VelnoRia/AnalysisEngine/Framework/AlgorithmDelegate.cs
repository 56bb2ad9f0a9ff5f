/*
 * Declares the signature that analysis algorithms implement, returning an eAnalysisERROR status.
 */
#region Using declarations

using Pelmemex.VelnoRia.ErrorHandle;
using System.Collections;

#endregion

namespace Pelmemex.VelnoRia.AnalysisEngine.Framework
{
    #region Delegate definition

    /// <summary>
    /// Output is passed by ref, so an implementation may replace the caller's list, not just fill
    /// it.
    /// </summary>
    public delegate eAnalysisERROR AlgorithmDelegate(
         System.Collections.ArrayList input,
         ref System.Collections.ArrayList output,
         System.Collections.ArrayList pars);    

    #endregion

}
