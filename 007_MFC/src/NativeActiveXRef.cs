/*
 * Implements IPdaActiveXNativeCtrl over a raw pointer to the native control and passes calls
 * through to native code.
 */
using qualelia.Client;

unsafe class NativeActiveXRef: IPdaActiveXNativeCtrl
{
    unsafe CfenviTorCtrl* nativeCtrl;

    public unsafe NativeActiveXRef(CfenviTorCtrl* nativeCtrl)
    {
        this.nativeCtrl = nativeCtrl;
    }

    public unsafe void SetModifiedFlag()
    {
        Module1.SetModifiedFlag((COleControl*)nativeCtrl, 1);
    }

}
