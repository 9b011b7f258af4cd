/*
 * Runs the MainForm message loop on an STA thread until that form closes.
 */
using System;
using System.Windows.Forms;

namespace NeverMap
{
    public class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
