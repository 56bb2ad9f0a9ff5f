namespace Pelmemex.VelnoRia.MatrixUI
{
    /// <summary>
    /// Receiver for the messages a MatrixGridCtrl sends to its registered views.
    /// </summary>
    public interface IMatrixGridCtrlListener
    {
        void PostMessage(MatrixGridCtrl.GridMessage msg, object obj);
    }
}
