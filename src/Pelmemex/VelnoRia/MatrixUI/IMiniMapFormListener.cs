/*
 * Declares one callback that receives MiniMapForm messages with an untyped payload.
 */
namespace Pelmemex.VelnoRia.MatrixUI
{
    public interface IMiniMapFormListener
    {
        void PostMessage(MiniMapForm.MiniMapFormMessage msg, object obj);
    }
}
