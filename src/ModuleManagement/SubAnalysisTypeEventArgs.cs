/*
 * Carries a sub-analysis type number and a DIDChip flag to handlers. Both are set by the
 * constructor and can be changed through their setters.
 */
using System;

namespace ModuleManagement
{
    public class SubAnalysisTypeEventArgs : EventArgs
    {
        private bool didChip;
        private int subAnalysisType = -1;

        public SubAnalysisTypeEventArgs(int subAnalysisType, bool didChip)
        {
            this.subAnalysisType = subAnalysisType;
            this.didChip = didChip;
        }
        public bool DIDChip
        {
            get { return didChip; }
            set { didChip = value; }
        }

        public int SubAnalysisType
        {
            get { return subAnalysisType; }
            set { subAnalysisType = value; }
        }
    }
}
