using System.Windows.Forms;

namespace sm_cig_pdf
{
    partial class Form1
    {
        private DialogResult risp;
        private MessageBoxButtons yesNoButtons = MessageBoxButtons.YesNo;
        private MessageBoxButtons yesNoButtons2 = MessageBoxButtons.YesNoCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.opzioniToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.creaPdfDaFileCIGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.creaFileCIGDaExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.creaFileCIGDaPdfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.controlloFileCIGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.creaFileCIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.button3 = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.label3 = new System.Windows.Forms.Label();
            this.button4 = new System.Windows.Forms.Button();
            this.versione = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(230, 150);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(320, 28);
            this.button1.TabIndex = 0;
            this.button1.Text = "Seleziona file CIG";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.Enabled = false;
            this.textBox1.Location = new System.Drawing.Point(230, 200);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(320, 20);
            this.textBox1.TabIndex = 1;
            this.textBox1.Visible = false;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(669, 319);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 28);
            this.button2.TabIndex = 2;
            this.button2.Text = "Fine";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.White;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(230, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(354, 25);
            this.label2.TabIndex = 3;
            this.label2.Text = "Procedura CIG Pagamenti Diretti";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(230, 100);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(320, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Scegliere una funzione dal menu Opzioni";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.opzioniToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(801, 24);
            this.menuStrip1.TabIndex = 5;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // opzioniToolStripMenuItem
            // 
            this.opzioniToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.creaPdfDaFileCIGToolStripMenuItem,
            this.creaFileCIGDaExcelToolStripMenuItem,
            this.creaFileCIGDaPdfToolStripMenuItem,
            this.controlloFileCIGToolStripMenuItem,
            this.creaFileCIToolStripMenuItem});
            this.opzioniToolStripMenuItem.Name = "opzioniToolStripMenuItem";
            this.opzioniToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.opzioniToolStripMenuItem.Text = "Opzioni";
            // 
            // creaPdfDaFileCIGToolStripMenuItem
            // 
            this.creaPdfDaFileCIGToolStripMenuItem.Name = "creaPdfDaFileCIGToolStripMenuItem";
            this.creaPdfDaFileCIGToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.creaPdfDaFileCIGToolStripMenuItem.Text = "Crea PDF da file CIG";
            this.creaPdfDaFileCIGToolStripMenuItem.Click += new System.EventHandler(this.creaPdfDaFileCIGToolStripMenuItem_Click);
            // 
            // creaFileCIGDaExcelToolStripMenuItem
            // 
            this.creaFileCIGDaExcelToolStripMenuItem.Name = "creaFileCIGDaExcelToolStripMenuItem";
            this.creaFileCIGDaExcelToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.creaFileCIGDaExcelToolStripMenuItem.Text = "Crea file CIG da Excel";
            this.creaFileCIGDaExcelToolStripMenuItem.Click += new System.EventHandler(this.creaFileCIGDaExcelToolStripMenuItem_Click);
            // 
            // creaFileCIGDaPdfToolStripMenuItem
            // 
            this.creaFileCIGDaPdfToolStripMenuItem.Name = "creaFileCIGDaPdfToolStripMenuItem";
            this.creaFileCIGDaPdfToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.creaFileCIGDaPdfToolStripMenuItem.Text = "Crea file CIG da PDF";
            this.creaFileCIGDaPdfToolStripMenuItem.Click += new System.EventHandler(this.creaFileCIGDaPdfToolStripMenuItem_Click);
            // 
            // controlloFileCIGToolStripMenuItem
            // 
            this.controlloFileCIGToolStripMenuItem.Name = "controlloFileCIGToolStripMenuItem";
            this.controlloFileCIGToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.controlloFileCIGToolStripMenuItem.Text = "Controllo file CIG";
            this.controlloFileCIGToolStripMenuItem.Click += new System.EventHandler(this.controlloFileCIGToolStripMenuItem_Click);
            // 
            // creaFileCIToolStripMenuItem
            // 
            this.creaFileCIToolStripMenuItem.Name = "creaFileCIToolStripMenuItem";
            this.creaFileCIToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.creaFileCIToolStripMenuItem.Text = "Crea file XML detrazioni";
            this.creaFileCIToolStripMenuItem.Click += new System.EventHandler(this.creaFileCIToolStripMenuItem_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(230, 150);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(320, 28);
            this.button3.TabIndex = 6;
            this.button3.Text = "Seleziona cartella contenente SR41 formato pdf";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Visible = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(680, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 13);
            this.label3.TabIndex = 7;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(230, 150);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(320, 28);
            this.button4.TabIndex = 8;
            this.button4.Text = "Seleziona file Excel";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Visible = false;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // versione
            // 
            this.versione.AutoSize = true;
            this.versione.Location = new System.Drawing.Point(12, 334);
            this.versione.Name = "versione";
            this.versione.Size = new System.Drawing.Size(150, 13);
            this.versione.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.ForeColor = System.Drawing.Color.Red;
            this.label4.Location = new System.Drawing.Point(12, 250);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(777, 40);
            this.label4.TabIndex = 10;
            this.label4.Visible = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(801, 385);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.versione);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "Supporti magnetici  pagamenti diretti CIG";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
