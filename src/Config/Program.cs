/*
 * Shows the DispVer window centred for two seconds, then runs MainForm as the main window.
 */
using System;
using System.Windows.Forms;

namespace Config
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            DispVer dispVer = new DispVer();

            dispVer.StartPosition = FormStartPosition.CenterScreen;
            dispVer.Show();
            // DoEvents lets the window paint before Sleep blocks the thread.
            Application.DoEvents();
            System.Threading.Thread.Sleep(2000);
            dispVer.Close();
            Application.Run(new MainForm());
        }
    }
}
