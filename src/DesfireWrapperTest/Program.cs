/*
 * Runs the TestDesfireWrapper form as the main window on an STA thread.
 */
using System;
using System.Windows.Forms;
using com.sylavel.DesfireWrapper;

namespace com.sylavel.DesfireWrapperTest
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new TestDesfireWrapper());
        }
    }
}
