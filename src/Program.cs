/*
 * Sets up visual styles and device info, then runs MainForm's message loop on an STA thread until
 * that form closes.
 */
using System;
using System.Windows.Forms;

namespace WelneRix
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            models.Client.SetDeviceInfo();
            Application.Run(new MainForm());
        }
    }
}
