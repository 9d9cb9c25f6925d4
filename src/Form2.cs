/*
 * Shows the ten presenter fields, reading them from CIG_SM_00.TXT under Globals.dove_cig_sm when
 * the dialog is built and writing them back on Conferma. Its static helpers are also used by
 * Form6. campi builds the label and box pairs. leggi and scivi match boxes to file lines by
 * position. chiudi and riattiva hand the focus back to the caller. The constructor must wait for
 * an active form before it records the caller, and it must build the controls before it loads the
 * file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using VariabiliGlobali;

namespace sm_cig_pdf
{
    // Dati del presentatore del supporto (record 00): CIG_SM_00.TXT, una riga per campo
    public class Form2 : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// Created in InitializeComponent by campi; index i is line i+1 of CIG_SM_00.TXT.
        /// </summary>
        private System.Windows.Forms.TextBox[] presentatore;
        private string file_00;
        private Form chiamante;

        public Form2()
        {
            // Waits up to 2 seconds until some form is active, so the ActiveForm read next is not
            // caught in a transition; on timeout it returns and the caller may be null.
            riattiva(null);
            chiamante = Form.ActiveForm;
            InitializeComponent();
            file_00 = Globals.dove_cig_sm + "\\CIG_SM_00.TXT";
            // Must follow InitializeComponent, which creates the presentatore boxes.
            leggi(presentatore, file_00);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Fine stores "9" in Globals.ciclo and closes without writing the file or waiting for
            // the caller.
            Globals.ciclo = "9";
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Saved before closing; the file is overwritten even if nothing changed.
            scrivi(presentatore, file_00);
            chiudi(this, chiamante);
        }

        // sotto X11 la finestra attiva cambia quando il window manager lo annuncia, mentre i chiamanti usano
        // Form.ActiveForm appena un dialogo si chiude, come su Windows: il dialogo si nasconde e attende che il chiamante sia attivo
        internal static void chiudi(Form dialogo, Form chiamante)
        {
            // Hidden first so the window manager can move activation to the caller while riattiva
            // waits; Close comes last.
            dialogo.Hide();
            riattiva(chiamante);
            dialogo.Close();
        }

        internal static void riattiva(Form finestra)
        {
            if (finestra != null)
            {
                finestra.Activate();
            }
            DateTime limite = DateTime.Now.AddSeconds(2);
            // Pumps messages so the activation can arrive, until any form is active (finestra
            // null) or finestra itself is, for at most 2 seconds; Sleep keeps the wait from
            // spinning.
            while ((Form.ActiveForm == null || (finestra != null && Form.ActiveForm != finestra)) && DateTime.Now < limite)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        // una riga del file per ogni campo, nell'ordine dei campi
        internal static void leggi(TextBox[] campi, string nome_file)
        {
            // With no file the boxes keep their current text, empty on first use.
            if (File.Exists(nome_file))
            {
                string[] righe = File.ReadAllLines(nome_file);
                // Extra lines are ignored and missing ones leave later boxes untouched: a 12-line
                // file fills 10 boxes, a 6-line file only the first 6.
                for (int i = 0; i < righe.Length && i < campi.Length; i++)
                {
                    campi[i].Text = righe[i];
                }
            }
        }

        internal static void scrivi(TextBox[] campi, string nome_file)
        {
            string[] righe = new string[campi.Length];
            for (int i = 0; i < campi.Length; i++)
            {
                // Values are stored trimmed; leggi puts lines back unchanged.
                righe[i] = campi[i].Text.Trim();
            }
            // One line per box even when empty, so positions stay aligned for leggi.
            File.WriteAllLines(nome_file, righe);
        }

        // etichetta e casella di testo per ogni campo, in colonna a partire da (x, y)
        internal static TextBox[] campi(Form form, string[] etichette, int[] lunghezze, int x, int y)
        {
            TextBox[] caselle = new TextBox[etichette.Length];
            for (int i = 0; i < etichette.Length; i++)
            {
                Label etichetta = new Label();
                etichetta.AutoSize = true;
                // Rows are 24 px apart and each label sits 3 px lower than its box: with y 45,
                // field 2 has its box at 93 and label at 96.
                etichetta.Location = new System.Drawing.Point(x, y + 3 + i * 24);
                etichetta.Text = etichette[i];
                caselle[i] = new TextBox();
                caselle[i].Location = new System.Drawing.Point(x + 150, y + i * 24);
                // Form6 also uses MaxLength as the exact length required for some fields.
                caselle[i].MaxLength = lunghezze[i];
                caselle[i].Name = "textBox" + (i + 1);
                // 20 px plus 8 per allowed character, capped at 220: length 5 gives 60, length 32
                // gives 220 instead of 276.
                caselle[i].Size = new System.Drawing.Size(Math.Min(220, 20 + lunghezze[i] * 8), 20);
                // Taken before this pair is added, so each box gets the next even index; in Form2
                // the boxes get 0, 2, …, 18.
                caselle[i].TabIndex = form.Controls.Count;
                // Form6 reads the label back from Tag to show or hide it with its box.
                caselle[i].Tag = etichetta;
                form.Controls.Add(etichetta);
                form.Controls.Add(caselle[i]);
            }
            return caselle;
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
            this.label1.Text = "Dati presentatore supporto";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(300, 300);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 28);
            this.button1.TabIndex = 11;
            this.button1.Text = "Fine";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(200, 300);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 28);
            this.button2.TabIndex = 10;
            this.button2.Text = "Conferma";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 345);
            this.presentatore = campi(this,
                new string[] { "Denominazione", "Codice fiscale/P.I.", "Indirizzo", "Numero civico", "Comune", "Provincia", "C.a.p.", "E-mail", "Telefono", "Matricola INPS" },
                new int[] { 32, 16, 32, 5, 23, 2, 5, 50, 14, 10 }, 12, 45);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Name = "Form2";
            this.Text = "Supporti magnetici  pagamenti diretti CIG";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
