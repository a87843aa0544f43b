using System;
using System.Windows.Forms;

namespace com.sylavel.DesfireWrapper
{
    public static class ControlExtensions
    {
        //
        // Runs the handler again on the control's own thread when it is called from another one
        //
        public static bool BeginInvokeIfRequired(this Control control, Delegate method, params object[] args)
        {
            if (!control.InvokeRequired)
                return false;

            control.BeginInvoke(method, args);
            return true;
        }
    }
}
