/*
 * Enables visual styles, turns off compatible text rendering, then runs Form1's message loop until
 * that form closes.
 */
using System;
using System.Windows.Forms;

namespace Taltalia
{
    static class Taltalia
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
