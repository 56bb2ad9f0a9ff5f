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
    public class ChipRunSummaryView : UserControl, IViewModule, IPublishingView
    {
        public const string GUID = "F0CB36B8-6F0B-494C-B560-505CF3A7CEF2";

        private IEngineModule m_Engine;
        private IApplicationModule m_ApplicationModule;
        private Label m_Summary = new Label();
        private Pelmemex.VelnoRia.UIControls.BannerControl m_Banner = new Pelmemex.VelnoRia.UIControls.BannerControl();
        private Image m_Image = SystemIcons.Information.ToBitmap();

        public ChipRunSummaryView()
        {
            TreeNodeName = "Chip Run Summary";
            m_Summary.Dock = DockStyle.Fill;
            m_Summary.Padding = new Padding(12);
            Controls.Add(m_Summary);
            m_Banner.Dock = DockStyle.Top;
            Controls.Add(m_Banner);
        }

        public Image Image { get { return m_Image; } }
        public string TreeNodeName { get; set; }
        public string AttributeName { get; set; }
        public int AttributeID { get; set; }
        public string Tag1 { get; set; }
        public string Tag2 { get; set; }
        public string SelectionProvider { get; set; }

        public IApplicationModule ApplicationModule
        {
            get { return m_ApplicationModule; }
            set { m_ApplicationModule = value; }
        }

        public bool AddEngineInterface(IEngineModule engineModule)
        {
            m_Engine = engineModule;
            return true;
        }

        public bool Initialize()
        {
            UpdateDashboard();
            return true;
        }

        public bool RenderView()
        {
            UpdateDashboard();
            return true;
        }

        public bool UpdateView()
        {
            UpdateDashboard();
            return true;
        }

        public void ClearView()
        {
            m_Summary.Text = string.Empty;
            m_Banner.ClearBanner();
        }

        public void OnUpdateViewTaskModuleEvent(object sender, UpdateViewTaskModuleEventArgs ea)
        {
            UpdateDashboard();
        }

        public void MakeViewActive()
        {
            UpdateDashboard();
        }

        public void MakeViewInactive()
        {
        }

        public void UpdateDashboard()
        {
            object obj = null;
            if (m_Engine != null)
            {
                m_Engine.GetData(CommonCommand.CMD_GetChipRunObject, ModuleUtility.ModuleGUID(this), out obj);
            }
            ChipRun chipRun = obj as ChipRun;
            m_Banner.ClearBanner();
            if (m_Engine != null && chipRun != null)
            {
                m_Engine.GetData(CommonCommand.CMD_GetBannerData, ModuleUtility.ModuleGUID(this), out obj);
                m_Banner.SetBanner(obj as BannerData);
            }
            if (chipRun == null)
            {
                m_Summary.Text = "No chip run is open.";
                return;
            }
            m_Summary.Text = "Barcode: " + chipRun.Barcode + "\nName: " + chipRun.Name + "\nDescription: " + chipRun.Description
                + "\nImages: " + chipRun.iNumOfImageData;
        }
    }
}
