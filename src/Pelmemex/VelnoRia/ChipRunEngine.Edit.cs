using System;
using System.Collections.Generic;
using ModuleManagement;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// User edits of the open chip run: a value set through SetDataAt("DATA::name", key) is kept in the run's
    /// parameter store (saved with the run) as sub-parameter "key" of parameter "name". Edits made between
    /// Begin/StopRecordingUndoableEvents are handed back as one list that undo and redo replay.
    /// </summary>
    public partial class ChipRunEngine : IRecordUndoableEvents
    {
        public const string DATA_PREFIX = "DATA::";
        // the user's manual quality call of a chamber (GECommand.CMD_SetManualQuality): false fails it
        public const string CALL_MANUAL_QUALITY = "ManualQuality";

        private List<object> m_UndoRecording;

        // one recorded change: the value of the key before and after it
        private class DataChange
        {
            public string Name, Key;
            public object OldValue, NewValue;
        }

        public bool IsFileModified(string szFileName)
        {
            return m_bFileOpen && ChipRunControl.GetSingleton().GetCurrentChipRun().IsModified;
        }

        public int SetDataAt(string szData, string szDataKey, string szModuleGUID, object o)
        {
            if (!m_bFileOpen || szData == null || !szData.StartsWith(DATA_PREFIX) || string.IsNullOrEmpty(szDataKey))
            {
                return (int)EngineResult.Fail;
            }
            DataChange change = new DataChange();
            change.Name = szData.Substring(DATA_PREFIX.Length);
            change.Key = szDataKey;
            change.OldValue = GetUserValue(change.Name, szDataKey);
            change.NewValue = o;
            SetUserValue(change.Name, szDataKey, o);
            if (m_UndoRecording != null)
            {
                m_UndoRecording.Add(change);
            }
            return 0;
        }

        // GetDataAt of a "DATA::" key: the value set for the key, or null
        private int GetDataAtUserValue(string szData, string szDataKey, out object o)
        {
            o = m_bFileOpen ? GetUserValue(szData.Substring(DATA_PREFIX.Length), szDataKey) : null;
            return 0;
        }

        private object GetUserValue(string szName, string szKey)
        {
            ParameterCollection store = ChipRunControl.GetSingleton().GetCurrentChipRun().Params;
            Parameter param = (store == null) ? null : store[szName];
            Parameter value = (param == null) ? null : param[szKey];
            return (value == null) ? null : value.Value;
        }

        // a null value removes the key
        private void SetUserValue(string szName, string szKey, object o)
        {
            ChipRun run = ChipRunControl.GetSingleton().GetCurrentChipRun();
            if (run.Params == null)
            {
                run.Params = new ParameterCollection();
            }
            Parameter param = run.Params[szName];
            if (param == null)
            {
                param = new Parameter(szName, null);
                run.Params.Add(param);
            }
            Parameter value = param[szKey];
            if (value == null && o != null)
            {
                param.Parameters.Add(new Parameter(szKey, o));
            }
            else if (value != null && o == null)
            {
                param.Parameters.Remove(value);
            }
            else if (value != null)
            {
                value.Value = o;
            }
            run.IsModified = true;
        }

        // a removal key names an application (VelnoRiaApplications): the view goes when the open run is of another
        private bool IsViewRemoved(string szRemovalKey)
        {
            VelnoRiaApplications application;
            if (!m_bFileOpen || !Enum.TryParse(szRemovalKey, true, out application))
            {
                return false;
            }
            return (ChipRunControl.GetSingleton().GetCurrentChipRun().ApplicationType & application) == 0;
        }

        #region IRecordUndoableEvents

        public void BeginRecordingUndoableEvents()
        {
            m_UndoRecording = new List<object>();
        }

        public List<object> StopRecordingUndoableEvents()
        {
            List<object> recorded = m_UndoRecording;
            m_UndoRecording = null;
            return recorded;
        }

        public bool UndoRecordedUndoableEvents(List<object> arList)
        {
            if (!m_bFileOpen)
            {
                return false;
            }
            for (int i = arList.Count - 1; i >= 0; i--)
            {
                DataChange change = (DataChange)arList[i];
                SetUserValue(change.Name, change.Key, change.OldValue);
            }
            return true;
        }

        public bool RedoRecordedUndoableEvents(List<object> arList)
        {
            if (!m_bFileOpen)
            {
                return false;
            }
            foreach (DataChange change in arList)
            {
                SetUserValue(change.Name, change.Key, change.NewValue);
            }
            return true;
        }

        #endregion
    }
}
