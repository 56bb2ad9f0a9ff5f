/*
 * Serializable set of dosemeter values for A1, A2 and the reference, plus scale and translation
 * terms for A1 and A2, all starting at zero.
 */
using System;
using Pelmemex.VelnoRia.Common;
using System.Xml.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class NormalizationInfo
    {
        public double dosemeterA1 = 0.0;
        public double dosemeterA2 = 0.0;
        public double dosemeterRef = 0.0;
        
        public double scaleA1 = 0.0;
        public double scaleA2 = 0.0;
        public double transA1 = 0.0;
        public double transA2 = 0.0;
    }
}
