/*
 * Starts the Windows Forms application on a single-threaded apartment thread, turning on visual
 * styles before running the E22 form until it closes.
 */
using System;
using System.Windows.Forms;

namespace RF_Setting_E22_
{
    static class Program
    {
        /// <summary> 
        ///应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new E22());

        }


    }
}
