/*
 * Handles the Excel menu choice by retitling the active form, setting the global cycle flag and
 * the file type, then adjusting which buttons are visible.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Windows.Forms;
using VariabiliGlobali;

namespace sm_cig_pdf
{
    public partial class Form1 : Form
    {
        private void creaFileCIGDaExcelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ActiveForm.Text = "Creazione file CIG da file Excel";
            Globals.ciclo = "1";
            this.tipo_file = "xls";
            // Of the three buttons changed here, only button4 is left visible.
            this.button4.Visible = true;
            this.button3.Visible = false;
            this.button1.Visible = false;
        }
    }
}
