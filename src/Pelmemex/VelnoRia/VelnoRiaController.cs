using ModuleManagement;

namespace Pelmemex.VelnoRia
{
    /// <summary>
    /// The controller module named in the application XML: UIController as it stands.
    /// </summary>
    [ModuleIdentity(VelnoRiaController.GUID, "VelnoRia Controller", "Selection, user calls, undo and navigation", "VelnoRia", ModuleType.Controller)]
    public class VelnoRiaController : UIController
    {
        public const string GUID = "B3E1F920-64A8-47E1-8732-96CD902FE77F";
    }
}
