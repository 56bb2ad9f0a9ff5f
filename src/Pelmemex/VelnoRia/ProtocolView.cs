using System.Windows.Forms;
using ModuleManagement;
using ModuleManagement.Commands;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The run's thermal protocol in a ProtocolViewer, editable. Each edit is checked by ProtocolValidator: a
    /// valid protocol is kept in the run, an invalid one is taken back to the run's protocol.
    /// </summary>
    [ModuleIdentity(ProtocolView.GUID, "Protocol", "Thermal protocol of the chip run", "VelnoRia", ModuleType.View)]
    public class ProtocolView : ChipRunView
    {
        public const string GUID = "0762A5F7-138B-4A1F-BDC9-C83244F74F02";

        private ProtocolViewer m_Viewer = new ProtocolViewer();
        private ProtocolModelTemplate m_Edited;

        public ProtocolView() : base("Protocol")
        {
            m_Viewer.Dock = DockStyle.Fill;
            m_Viewer.ViewControl.AllowEdit = true;
            m_Viewer.ProtocolModified += delegate { OnProtocolModified(); };
            Controls.Add(m_Viewer);
        }

        protected override void LoadRun(ChipRun run)
        {
            ProtocolModelTemplate model = Get(GECommand.CMD_GetProtocolObject) as ProtocolModelTemplate;
            m_Edited = (model == null) ? null : new ProtocolModelTemplate(model);
            // without the instrument's system configuration (temperature limits, ramp rates) there is nothing to show
            m_Viewer.LoadProtocol((m_Edited == null || m_Edited.SystemConfiguration == null) ? null : m_Edited);
        }

        private void OnProtocolModified()
        {
            if (m_Edited != null && new ProtocolValidator(m_Edited).ValidateProtocol())
            {
                Set(GECommand.CMD_GetProtocolObject, new ProtocolModelTemplate(m_Edited));
            }
            else
            {
                LoadRun(Run);
            }
        }
    }
}
