/*
 * Exposes engine data to modules: probe type and panel name lists, plus the primary and
 * secondary-analysis ChipRun objects.
 */
using System;
using System.Collections.Generic;

using Pelmemex.VelnoRia.DataModel;

namespace ModuleManagement
{
    public interface IEngineAccess
    {
        List<string> GetProbeTypeNames();

        List<String> GetPanelNames();

        ChipRun GetChipRunObject();

        //Returns ChipRun for Secondary Analysis
        ChipRun GetSecondaryAnalysisChipRunObject();
    }      
}
