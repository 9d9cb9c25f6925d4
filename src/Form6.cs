/*
 * Collects company data and, when Globals.ciclo was "1" at construction, an integration period.
 * Typing a 10-character matricola in field 7 loads that company's saved file and its latest period
 * file. Conferma checks the required lengths, writes the company file in CIG_AZI_<matricola>, and
 * sets Globals.matazi. With a period it also writes the period file and sets Globals.pathper, then
 * hands focus back to the caller through Form2.chiudi. On missing data the form stays open.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VariabiliGlobali;

namespace sm_cig_pdf
{
    // Dati dell'azienda (record 10): CIG_AZI_<matricola>\<matricola>.TXT;
    // con Globals.ciclo "1" anche il periodo: CIG_AZI_<matricola>\<dal>_<al>_<sede>_<prog>\<stesso nome>.TXT (Globals.pathper)
    public class Form6 : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TextBox[] azienda;
        private System.Windows.Forms.TextBox[] periodo;
        /// <summary>
        /// Read once, as a field initializer before the constructor runs; later changes to
        /// Globals.ciclo do not affect this form.
        /// </summary>
        private bool con_periodo = Globals.ciclo == "1";
        private Form chiamante;

        public Form6(string matricola)
        {
            Form2.riattiva(null);
            chiamante = Form.ActiveForm;
            InitializeComponent();
            label2.Visible = con_periodo;
            // Period boxes are always created but only shown with a period; validation and saving
            // check con_periodo too.
            foreach (TextBox casella in periodo)
            {
                casella.Visible = ((Label)casella.Tag).Visible = con_periodo;
            }
            // Setting the text fires matricola_TextChanged, already attached in
            // InitializeComponent, so saved data is loaded at once; "0000000000" leaves the field
            // empty.
            if (matricola != "0000000000")
            {
                azienda[7].Text = matricola;
            }
        }

        // dati gia' salvati della matricola: l'azienda e il suo ultimo periodo
        private void matricola_TextChanged(object sender, EventArgs e)
        {
            // Not trimmed here: only exactly 10 characters as typed trigger loading.
            string mat = azienda[7].Text;
            string cartella = Globals.dove_cig_sm + "\\CIG_AZI_" + mat;
            if (mat.Length == 10 && File.Exists(cartella + "\\" + mat + ".TXT"))
            {
                Form2.leggi(azienda, cartella + "\\" + mat + ".TXT");
                string prefisso = Path.GetFullPath(cartella + "\\");
                // prefisso ends with a separator, so the directory name of prefisso+"x" is the
                // company folder itself. Only subfolders whose name is 24 characters are kept,
                // that is dal(8)_al(8)_sede(4)_prog(1), such as 20240101_20240331_1234_0, and only
                // those holding a same-named .TXT.
                string[] periodi = Directory.GetDirectories(Path.GetDirectoryName(prefisso + "x"))
                    .Where(nome => nome.StartsWith(prefisso, StringComparison.OrdinalIgnoreCase) && nome.Length == prefisso.Length + 24)
                    .Select(nome => nome + "\\" + nome.Substring(prefisso.Length) + ".TXT").Where(File.Exists).OrderBy(nome => nome).ToArray();
                if (periodi.Length > 0)
                {
                    // Names start with the Dal date, so the last after sorting is the period
                    // starting latest; with none, the period boxes keep their text.
                    Form2.leggi(periodo, periodi[periodi.Length - 1]);
                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Globals.ciclo = "9";
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            string mat = azienda[7].Text.Trim();
            bool completo = mat.Length == 10;
            for (int i = 0; i < periodo.Length; i++)
            {
                // With a period, Dal, Al and fields 6–13 must fill their MaxLength after trimming,
                // while decree and authorization fields 2–5 may be short or empty; 40 hours must
                // be typed "4000".
                if (con_periodo && (i < 2 || i > 5) && periodo[i].Text.Trim().Length != periodo[i].MaxLength)
                {
                    completo = false;
                }
            }
            if (!completo)
            {
                MessageBox.Show("Dati incompleti: matricola, date del periodo, orari, sede e riduzione vanno indicati per intero");
                return;
            }
            string cartella = Globals.dove_cig_sm + "\\CIG_AZI_" + mat;
            Directory.CreateDirectory(cartella);
            Form2.scrivi(azienda, cartella + "\\" + mat + ".TXT");
            Globals.matazi = mat;
            if (con_periodo)
            {
                // Progressive is always "0", so confirming the same Dal, Al and Sede again
                // overwrites the same period file.
                cartella = cartella + "\\" + periodo[0].Text.Trim() + "_" + periodo[1].Text.Trim() + "_" + periodo[12].Text.Trim() + "_0";
                Directory.CreateDirectory(cartella);
                // The last 24 characters are the folder name, a fixed length because Dal, Al and
                // Sede passed the length check.
                Globals.pathper = cartella + "\\" + cartella.Substring(cartella.Length - 24) + ".TXT";
                Form2.scrivi(periodo, Globals.pathper);
            }
            Form2.chiudi(this, chiamante);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Text = "Dati azienda";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(420, 9);
            this.label2.Name = "label2";
            this.label2.Text = "Periodo di integrazione";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(720, 400);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 28);
            this.button1.TabIndex = 31;
            this.button1.Text = "Fine";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(620, 400);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 28);
            this.button2.TabIndex = 30;
            this.button2.Text = "Conferma";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // Form6
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 445);
            this.azienda = Form2.campi(this,
                new string[] { "Denominazione", "Codice fiscale/P.I.", "Indirizzo", "Numero civico", "Comune", "Provincia", "C.a.p.", "Matricola INPS", "E-mail", "Telefono" },
                new int[] { 32, 16, 32, 5, 23, 2, 5, 10, 50, 14 }, 12, 45);
            this.azienda[7].TextChanged += new System.EventHandler(this.matricola_TextChanged);
            this.periodo = Form2.campi(this,
                new string[] { "Dal (aaaammgg)", "Al (aaaammgg)", "Numero decreto", "Data decreto (aaaammgg)", "Numero autorizzazione", "Data autoriz. (aaaammgg)",
                    "Ore sett. operai (hhmm)", "Giorni sett. operai", "Codice orario operai", "Ore sett. impiegati (hhmm)", "Giorni sett. impiegati", "Codice orario impiegati",
                    "Sede INPS", "Riduzione %" },
                new int[] { 8, 8, 6, 8, 12, 8, 4, 1, 2, 4, 1, 2, 4, 2 }, 420, 45);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "Form6";
            this.Text = "Supporti magnetici  pagamenti diretti CIG";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
