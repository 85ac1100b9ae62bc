/*
 * Starts the Windows Forms runner window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace Valrodex.Util
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new RunnerForm());
        }
    }
}
