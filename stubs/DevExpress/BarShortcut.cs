// Stand-in for DevExpress.XtraBars.BarShortcut (DevExpress WinForms, a commercial library no registry serves).
// VelnoRiaToolbar only stores and returns it, so the stand-in has no members.
namespace DevExpress.XtraBars
{
    public class BarShortcut
    {
    }
}
