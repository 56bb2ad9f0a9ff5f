/*
 * Defines an internal class constructed from two ecRexGroup instances.
 */
using Pelmemex.VelnoRia.DataModel.AnalysisResult;

namespace Pelmemex.VelnoRia.DataModel.DataAnalysis
{
    class EmpiricalCDF
    {
        public EmpiricalCDF(ecRexGroup ch1, ecRexGroup ch2)
        { 
            
        }
    }
}
