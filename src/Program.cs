/*
 * Globals keeps six static string fields, none set here, for code across the program to share;
 * Main sets up visual styles and GDI+ text rendering before any window exists, then runs Form1 on
 * an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace VariabiliGlobali
{
    public class Globals
    {
        public static String ciclo;
        public static String matazi;
        public static String pathfile;
        public static String pathper;
        public static String path_pgm;
        public static String dove_cig_sm;
    }
}

namespace sm_cig_pdf
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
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
