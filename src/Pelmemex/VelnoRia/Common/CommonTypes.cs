/*
 * Shared value types for instrument status, thread updates, filter definitions and run-wizard
 * navigation; the enums number their members from 0 in declaration order.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    public enum eSystemInfoType : int
    {
        SystemOnElapsedTime = 0,
        CCDTemperature,
        ThermoCyclerTemperature,
        LampOnTime,

    }

    /// <summary>
    /// A type tag plus one string, one double and one int slot; the struct does not fix which slot
    /// holds the value for a given tag.
    /// </summary>
    public struct ThreadsParamsInfo
    {
        public eThreadInfoType type;
        public string strVal;
        public double dVal;
        public int iVal;
    }

    public enum eThreadInfoType
    {
        UpdateExposureTime,
        UpdateProgressMessage,
        UpdatePrototypeInfo,
    }

    [Serializable()]
    public struct FilterTypeParameters
    {
        public string Name;
        public string Alias;
        public int Position;
        public int IOCode;
        public double Wavelength;
        public double Bandwidth;
        public double Attenuation;
        public bool UserSelectable;
    }

    [Serializable()]
    public enum eAppTabPages : int
    {
        tabPage_Project = 0,
        tabPage_ChipLoading = 1,
        tabPage_Protocol = 2,
        tabPage_ChipRun = 3,
        tabPage_Application = 4,
    };

    [Serializable()]
    public enum eAppUserControlsContainer : int
    {
        RunWizardTabControl = 0,
        RunWizardPanel,
    };

    [Serializable()]
    public enum eTabPageAction : int
    {
        NEXT = 0,
        BACK,
        CANCEL,
        BEGIN
    };
}
