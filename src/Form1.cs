/*
 * A Windows Forms window that turns a fixed-record text file into PDFs. At startup it settles the
 * working folder, stops the program if required files are missing, and loads CIG_orari.txt into
 * rec_or. button1 reads the chosen file twice: first to check the record-type order and find the
 * closing "90" record, then to rebuild each block in the record fields (record10, record20,
 * record30, records40, record50). Each block is passed to riempi_pdf before the next "10" or "20"
 * record clears those fields. The fifth byte of SM_CIG.srn is overwritten with one value before a
 * run and another after it completes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using VariabiliGlobali;

namespace sm_cig_pdf
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Captured once at construction and reused for the date label and the cutoff comparison,
        /// so it does not advance while the form stays open.
        /// </summary>
        private DateTime oggi = DateTime.Now;
        /// <summary>
        /// Set to "S" in the constructor only when oggi is later than the cutoff held in bloccotfr;
        /// otherwise it stays empty.
        /// </summary>
        private string blocco_tfr = "";
        private DateTime bloccotfr = Convert.ToDateTime("2016-08-01");
        private iTextSharp.text.pdf.PdfReader pdfReader;
        private iTextSharp.text.pdf.PdfStamper pdfStamper;
        private iTextSharp.text.pdf.AcroFields acroFields;
        private string tipo_file;
        private string tipo_pdf;
        private string cod_orario;
        private string coord_ban;
        private string appx;
        private string[] temp;
        private string flagValue;
        private string companyHours;
        private string workHours;
        private string initialDate;
        private string ini_or1;
        private string newFile;
        private string iban;
        private string campo;
        private int num_or;
        private int prog;
        private int monthIndex;
        private int num_comp;
        private int orarioRow;
        private int pr;
        private int num_lav;
        private int prog_lav;
        private int errw;
        /// <summary>
        /// Buffer for fixed-length mode, where each record is exactly 240 characters with no line
        /// separator.
        /// </summary>
        private char[] riga = new char[240];
        private int prog_mc = 0;
        /// <summary>
        /// Parallel to records40: both use indexes from 1 up to prog_mc and are blanked together
        /// when a block is reset.
        /// </summary>
        private int[] totore = new int[240];

        private string rec_00;
        private string record10;
        private string record20;
        private string record30;
        /// <summary>
        /// Holds the "40" records of the current block from index 1, with prog_mc counting how many
        /// are stored.
        /// </summary>
        private string[] records40 = new string[240];
        private string record50;
        private string rec_sm;
        private string[] rec_70 = new string[240];
        private string record90;
        private string app_20;
        private string app_pathper;
        private string pdf_folder;
        FileStream cigsrc;
        /// <summary>
        /// Lines of CIG_orari.txt stored from index 1; num_or holds how many were read.
        /// </summary>
        private string[] rec_or = new string[100];
        private int rec_src; 

        private string den_00;
        private string cf_00;
        private string ind_00;
        private string nci_00;
        private string com_00;
        private string pro_00;
        private string cap_00;
        private string mail_00;
        private string tel_00;
        private string mat_00;
        private string den_10;
        private string cf_10;
        private string ind_10;
        private string nci_10;
        private string com_10;
        private string pro_10;
        private string cap_10;
        private string mail_10;
        private string tel_10;
        private string mat_10;
        private string dal_pe;
        private string al_pe;
        private string dec_pe;
        private string dde_pe;
        private string aut_pe;
        private string dau_pe;
        private string oro_pe;
        private string ggo_pe;
        private string coo_pe;
        private string ori_pe;
        private string ggi_pe;
        private string coi_pe;
        private string sap_pe;
        private string rid_pe;
        private string orao_azi;
        private string orai_azi;
        private string ccognome;
        private string nnome;
        private string err_3446;
        private string app_ma;
        private int ap1_ma;

        private Button button1;
        private TextBox textBox1;
        private Button button2;
        private Label label2;
        private Label label1;
        private OpenFileDialog openFileDialog1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem opzioniToolStripMenuItem;
        private ToolStripMenuItem creaPdfDaFileCIGToolStripMenuItem;
        private Button button3;
        private FolderBrowserDialog folderBrowserDialog1;
        private Label label3;
        private ToolStripMenuItem creaFileCIGDaExcelToolStripMenuItem;
        private Button button4;
        private ToolStripMenuItem creaFileCIGDaPdfToolStripMenuItem;
        private Label versione;
        private ToolStripMenuItem creaFileCIToolStripMenuItem;
        private ToolStripMenuItem controlloFileCIGToolStripMenuItem;
        private Label label4;
        private ToolStripMenuItem creaFileExcelDaFileCigToolStripMenuItem;
        private System.ComponentModel.IContainer components = null;
       
        public Form1()
        {
           
            InitializeComponent();
            versione.Text = "Agg. luglio  2016 - 32 bit";
            label4.Visible = false;
            // GetFullPath(".") resolves against the process's current working directory, so the
            // required files below are looked up there rather than beside the executable.
            Globals.path_pgm = Path.GetFullPath(".");
            // Keeps the first ten characters of the culture's default date-time text, which is the
            // date part only when the short date format is ten characters long.
            label3.Text = oggi.ToString().Substring(0, 10);
            StreamReader rmc;
            if (File.Exists(@"./path_cig_sm.txt"))
            {
                // Only the first line of path_cig_sm.txt is used; if it is empty, ReadLine returns
                // null and the concatenation leaves just "\CIG_SM".
                rmc = File.OpenText(@"./path_cig_sm.txt");
                Globals.dove_cig_sm = rmc.ReadLine();
                Globals.dove_cig_sm = Globals.dove_cig_sm + @"\CIG_SM";
                rmc.Close();
            }
            else
            {
                Globals.dove_cig_sm = @"c:\CIG_SM";

            }

            // A missing work folder is treated as a first run: confirming creates it, and
            // declining ends the process immediately.
            if (!Directory.Exists(Globals.dove_cig_sm))
            {
                risp = MessageBox.Show("Prima attivazione: proseguire ?", "Attenzione !", yesNoButtons);
                if (risp.ToString() == "Yes")
                {
                    Directory.CreateDirectory(Globals.dove_cig_sm);
                }
                else
                {
                    Environment.Exit(0);
                }
            }
            num_or = 0;
            // All three files must exist; if any one is absent the program shows a message and
            // exits before loading hours.
            if (!File.Exists(Globals.path_pgm + "\\CIG_orari.txt") || !File.Exists(Globals.path_pgm + "\\iTextSharp.LGPLv2.Core.dll") || !File.Exists(Globals.path_pgm + "\\SM_CIG.srn"))
            {
                MessageBox.Show("   Impossibile trovare uno o piu componenti della applicazione !");
                Environment.Exit(0);
            }
            StreamReader rg = File.OpenText(Globals.path_pgm + "\\CIG_orari.txt");
            pr = 1;
            // Reads until ReadLine returns null, storing lines from index 1. With three lines, pr
            // reaches 4 on the null, num_or is set to 4, and the decrement below leaves 3.
            while (pr != 0)
            {
                rec_or[pr] = rg.ReadLine();
                if (rec_or[pr] == null)
                {
                    num_or = pr;
                    pr = 0;
                }
                else
                {
                    pr = pr + 1;
                }
            }
            rg.Close();
            num_or = num_or - 1;
            if (oggi > bloccotfr)
            {
                blocco_tfr = "S";
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }
        private void button1_Click(object sender, EventArgs e)
        {
            // Checked again here because the file is opened for writing immediately afterwards.
            if (!File.Exists(Globals.path_pgm + "\\SM_CIG.srn"))
            {
                MessageBox.Show("Impossibile trovare il file sorgente SR41 !");
                Environment.Exit(0);
            }
            else
            {
                // Four ReadByte calls move the position to offset 4, so WriteByte overwrites the
                // fifth byte with 45; the successful end of the run later writes 37 at the same
                // offset.
                cigsrc = File.Open(Globals.path_pgm + "\\SM_CIG.srn", FileMode.Open);
                rec_src = cigsrc.ReadByte();
                rec_src = cigsrc.ReadByte();
                rec_src = cigsrc.ReadByte();
                rec_src = cigsrc.ReadByte();
                cigsrc.WriteByte(45);
                cigsrc.Close();
            }
            // Setting the name to "*.*" beforehand lets a cancelled dialog be recognised, because
            // the name then comes back unchanged.
            openFileDialog1.FileName = "*.*";
            DialogResult result1 = DialogResult.None;
            result1 = openFileDialog1.ShowDialog();
            String FName = openFileDialog1.FileName;
            if (FName.Length == 0 || FName == "*.*")
            {
                MessageBox.Show("Nessun file selezionato");
            }
            else
            {
                FileInfo fInfo = new FileInfo(FName);
                long numBytes = fInfo.Length;
                // Files shorter than 1440 bytes are rejected before any parsing.
                if (numBytes < 1440)
               {
                    MessageBox.Show("Il file selezionato non ha una dimensione valida");
                }
                else

                { 
                    long res;
                    // A zero remainder selects fixed 240-character reads. For example, ten
                    // 240-character records make 2400 bytes, giving 0. If each line also ends with
                    // CR LF, it is 2420 bytes, giving 20, so records are read line by line.
                    res = numBytes % 240;
                    int eofsw = 0;
                    StreamReader objReader = File.OpenText(FName);
                    int errore = 0;
                    int nr = 0;
                    int nc;
                    try
                    {
                        // First pass, for validation only: it stops at the first error but
                        // otherwise reads to the end of the stream, remembering whether any record
                        // began with "90".
                        while(!objReader.EndOfStream && errore == 0)
                        {
                            if (res == 0)
                            {
                                nc = objReader.Read(riga, 0, 240);
                                rec_sm = new string(riga);
                            }
                            else
                            {
                                rec_sm = objReader.ReadLine();
                            }

                            // Only the first three records are checked for order: "00", then "10",
                            // then "20". Later record types are not validated here.
                            if (nr == 0 && rec_sm.Substring(0, 2) != "00")
                            { errore = 1; }
                            if (nr == 1 && rec_sm.Substring(0, 2) != "10")
                            {
                                errore = 1;
                            }
                            if ((nr == 2 && rec_sm.Substring(0, 2) != "20"))
                            {
                                errore = 1;
                            }
                            nr++;
                            if (rec_sm.Substring(0, 2) == "90")
                            {
                                eofsw = 1;
                                record90 = rec_sm;
                            }
                        }
                    }
                    finally
                    {
                        objReader.Close();
                    }
                    // senza il record 90 di chiusura la lettura seguente non avrebbe fine
                    if (errore > 0 || eofsw == 0)
                    {
                        MessageBox.Show("Il file selezionato non è un file valido");

                    }
                    else
                    {
                        // Clears the block fields so the first "20" record in the second pass is
                        // not treated as closing an earlier block.
                        record20 = "";
                        record30 = "";
                        record50 = "";
                        cod_orario = "";
                        textBox1.Visible = true;
                        button1.Visible = false;
                        button4.Visible = false;
                        button3.Visible = false;
                        label1.Refresh();
                        label2.Refresh();
                        objReader = File.OpenText(FName);
                        eofsw = 0;
                        try
                        {
                            // The "00" and "10" records are taken directly, so the loop below
                            // starts at the first record after "10".
                            if (res == 0)
                            {
                                nc = objReader.Read(riga, 0, 240);
                                rec_00 = new string(riga);
                                // A fresh zeroed buffer means that a short read leaves '\0'
                                // characters, not characters from the previous record.
                                riga = new char[240];
                                nc = objReader.Read(riga, 0, 240);
                                record10 = new string(riga);
                            }
                            else
                            {
                                rec_00 = objReader.ReadLine();
                                record10 = objReader.ReadLine();
                            }
                            // Normalises two five-character fields at offsets 183 and 188. If one
                            // of them is "00000", it takes the other's value; if both are, both
                            // become "40005". The record must be at least 238 characters long, or
                            // Substring throws ArgumentOutOfRangeException.
                            if (record10.Substring(188, 5) == "00000" && record10.Substring(183, 5) != "00000")
                            { record10 = record10.Substring(0, 188) + record10.Substring(183, 5) + record10.Substring(193, 45); }
                            if (record10.Substring(183, 5) == "00000" && record10.Substring(188, 5) != "00000")
                            { record10 = record10.Substring(0, 183) + record10.Substring(188, 5) + record10.Substring(188, 50); }
                            if (record10.Substring(183, 5) == "00000" && record10.Substring(188, 5) == "00000")
                            { record10 = record10.Substring(0, 183) + "4000540005" + record10.Substring(193); }
                     
                            // Called with the normalised first record10; the same call is repeated
                            // each time a new "10" record replaces it.
                            gest_folder();
                            // This loop has no end-of-stream test and ends only on a "90" record,
                            // which is why the first pass requires one.
                            while (eofsw != 1)
                            {
                                if (res == 0)
                                {
                                    nc = objReader.Read(riga, 0, 240);
                                    rec_sm = new string(riga);
                                }
                                else
                                {
                                    rec_sm = objReader.ReadLine();
                                }
                                if (rec_sm.Substring(0, 2) == "10")
                                {
                                    // Globals.matazi takes the ten characters after the record
                                    // type, but only after the first "10"; for the first one it
                                    // stays as it was before this run.
                                    Globals.matazi = rec_sm.Substring(2, 10);
                                    // riempi_pdf runs before record10 and the block fields are
                                    // replaced, so the block just finished is still paired with
                                    // the record10 it belongs to.
                                    riempi_pdf();
                                    record20 = "";
                                    records40[1] = "";
                              
                                        // Blanks records40 and totore entries below prog_mc and
                                        // sets prog_mc back to 0, so the next "40" record is
                                        // stored at index 1.
                                        for (nc = 1; nc < prog_mc; nc++)
                                        {
                                            records40[nc] = "";
                                            totore[nc] = 0;
                                        }
                                        prog_mc = 0;
                              
                                    records40[1] = "";
                                    record30 = "";
                                    record50 = "";
                                    record10 = rec_sm;
                                    gest_folder();
                                }
                                if (rec_sm.Substring(0, 2) == "20")
                                {
                                    // A "20" record closes the previous block only if one exists,
                                    // so the first "20" after a "10" produces no PDF from an empty
                                    // block.
                                    if (record20.Length > 0)
                                    {
                                        riempi_pdf();
                                        // Shows characters 8 to 39 of the incoming "20" record as
                                        // progress while its block is being collected.
                                        textBox1.Text = rec_sm.Substring(8, 32);
                                    }
                                    record20 = rec_sm;
                                    records40[1] = "";
                                
                                       for (nc = 1; nc < prog_mc; nc++)
                                       {
                                           records40[nc] = "";
                                           totore[nc] = 0;
                                        }
                                        prog_mc = 0;
                                    records40[1] = "";
                                    record30 = "";
                                    record50 = "";
                                }
                                if (rec_sm.Substring(0, 2) == "30")
                                {
                                    record30 = rec_sm;
                                }
                                // Incrementing before storing keeps the "40" records 1-based; "30"
                                // and "50" records keep only the most recent one of each in a
                                // block.
                                if (rec_sm.Substring(0, 2) == "40")
                                 {
                                    prog_mc++;
                                    records40[prog_mc] = rec_sm;
                                 }
                                if (rec_sm.Substring(0, 2) == "50")
                                 {
                                    record50 = rec_sm;
                                 }
                                if (rec_sm.Substring(0, 2) == "90")
                                {
                                    record90 = rec_sm;
                                    eofsw = 1;
                                }

                            }
                            // Flushes the last block, which no later "10" or "20" record would
                            // otherwise close.
                            riempi_pdf();
                        }
                        finally
                        {
                            objReader.Close();
                        }
                 // Reached only when the second pass finishes without an exception; it writes 37
                 // over the byte set to 45 at the start.
                 cigsrc = File.Open(Globals.path_pgm + "\\SM_CIG.srn", FileMode.Open);
                 rec_src = cigsrc.ReadByte();
                 rec_src = cigsrc.ReadByte();
                 rec_src = cigsrc.ReadByte();
                 rec_src = cigsrc.ReadByte();
                 cigsrc.WriteByte(37);
                 cigsrc.Close();
                        
                        button1.Visible = true;
                        button3.Visible = false;
                        button4.Visible = false;
                        textBox1.Visible = false;
                        // pdf_folder is not assigned in this method; the message shows whatever
                        // value it holds after the run.
                        MessageBox.Show("Programma terminato regolarmente ! Files PDF creati nella cartella: " + pdf_folder.ToUpper());
                        
                    }
                }
            }
        }
        private void crea_int(string rec_00Str, string rec_10Str)
        {
        }
        /// <summary>
        /// long.Parse uses integer style, so leading or trailing spaces and a sign are accepted: "
        /// -12 " gives true and "12.5" gives false. Only FormatException is caught, so null input
        /// raises ArgumentNullException and out-of-range values raise OverflowException, both
        /// reaching the caller.
        /// </summary>
        public bool IsNumeric(string numero)
        {
            try
            {

                long result = long.Parse(numero);
                return true;
            }
            catch (FormatException e)
            {
                return false;
            }
        }


       
    }
}
