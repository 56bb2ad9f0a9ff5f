/*
 * Shows a banner and a text summary of the open chip run, both rebuilt from engine data every time
 * the run is loaded.
 */
using System.Drawing;
using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using ModuleManagement.Interfaces;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The root view of the navigation tree: a dashboard with the open chip run's summary.
    /// </summary>
    [ModuleIdentity(ChipRunSummaryView.GUID, "Chip Run Summary", "Root view with the chip run summary", "VelnoRia", ModuleType.View)]
    public class ChipRunSummaryView : ChipRunView, IPublishingView
    {
        public const string GUID = "F0CB36B8-6F0B-494C-B560-505CF3A7CEF2";

        private IApplicationModule m_ApplicationModule;
        private Label m_Summary = new Label();
        private Pelmemex.VelnoRia.UIControls.BannerControl m_Banner = new Pelmemex.VelnoRia.UIControls.BannerControl();

        public ChipRunSummaryView() : base("Chip Run Summary")
        {
            // Replaces the base class's default icon.
            m_Image = SystemIcons.Information.ToBitmap();
            m_Summary.Dock = DockStyle.Fill;
            m_Summary.Padding = new Padding(12);
            Controls.Add(m_Summary);
            m_Banner.Dock = DockStyle.Top;
            Controls.Add(m_Banner);
        }

        public IApplicationModule ApplicationModule
        {
            get { return m_ApplicationModule; }
            set { m_ApplicationModule = value; }
        }

        public void UpdateDashboard()
        {
            // Reloads at once, whether or not the view is active or stale, using the run the
            // engine hands out now.
            LoadRun(Run);
        }

        protected override void LoadRun(ChipRun chipRun)
        {
            // The banner is cleared first, so a closed run leaves no banner from the previous one.
            m_Banner.ClearBanner();
            if (chipRun == null)
            {
                m_Summary.Text = "No chip run is open.";
                return;
            }
            // Banner data comes from the engine; anything that is not BannerData becomes null.
            m_Banner.SetBanner(Get(CommonCommand.CMD_GetBannerData) as BannerData);
            // Each "\n" shows as a line break in the Label.
            m_Summary.Text = "Barcode: " + chipRun.Barcode + "\nName: " + chipRun.Name + "\nDescription: " + chipRun.Description
                + "\nImages: " + chipRun.iNumOfImageData;
        }
    }
}
