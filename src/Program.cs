/*
 * Runs the GATTTerm main window on a single-threaded apartment message loop.
 */
using System;
using System.Windows.Forms;

namespace GATTTerm
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new GATTTerm());
        }
    }
}
