/*
 * Defines the numbered microplate format identifiers and the interface a plate format implements
 * to supply well geometry, grid size, drawing and mouse hit testing of its wells.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Pelmemex.VelnoRia.UIControls
{
    [Serializable]
    public enum MicroplateFormatTypes
    {
        /// <summary>
        /// Zero makes Undefined the value of any unassigned field of this enum.
        /// </summary>
        Undefined = 0,
        SBS96 = 1,
        SBS384 = 2,
        SBS1536 = 3,
        SBS384Mod = 4,
        VelnoRiaM48 = 5,
        VelnoRiaDID = 6,
        VelnoRiaCustom = 7,
    }

    public interface IMicroPlateFormat
    {

        #region Public Interface

        // Get well units
        float WellYOffSet();
        float WellXOffSet();
        float WellSpacing();
        float WellRadius();

        int NumberRows();

        int NumberCols();

        void Draw(Graphics gc, PaintEventArgs e, float zoom);

        void InitializeWellplate( Microplate parentPlate);

        UIWell HitWell(PointF mousePt);
        #endregion
    }
}
