/*
 * Enables visual styles, then runs SampleForm as the main window until it is closed.
 */
using System;
using System.Windows.Forms;

namespace FiscalServiceClientSample.net2 {
    internal static class Program {
        [STAThread]
        private static void Main() {
            Application.EnableVisualStyles();
            Application.Run(new SampleForm());
        }
    }
}
