/*
 * Checks a fixed-width file of direct CIG payments record by record and lists every formal error
 * it finds. The constructor loads the working-hour schedule table from CIG_orari.txt and takes a
 * file path from its argument or from an open-file dialog. It confirms that the first record has
 * type 00, then rereads the whole file and passes each record to the validator for its
 * two-character type. The validators share the form's fields: a previous-type marker enforces
 * record order, progressive counters and running totals are checked against records 80 and 90, and
 * ore_set builds the month and week hour tables that the record 40 check reads. Errors are counted
 * in num_err, and messages added without raising it act only as warnings. The list is shown only
 * when num_err is above zero; otherwise a summary box appears.
 */
using System;
using System.Windows.Forms;
using VariabiliGlobali;
using System.IO;
using System.Globalization;

namespace sm_cig_pdf
{
    /// <summary>
    /// All parsing state lives in instance fields, and the constructor runs the whole check, so one
    /// instance checks one file. The validators are public, but they depend on fields set by the
    /// constructor loop and by the records read before them, so calling them out of that order
    /// gives meaningless results.
    /// </summary>
    public class Form7 : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// Scratch holder for the date parsed last; every date check overwrites it, so its value
        /// only means something right after the parse that set it.
        /// </summary>
        private DateTime myDateTime;
        /// <summary>
        /// Length of the reference period being checked; a period over 366 days is reported and
        /// blocks building the month tables.
        /// </summary>
        private TimeSpan lung_per;
        private int gg_per;
        /// <summary>
        /// Fiscal days of the current record 40, kept so the art.11 deduction check can see a zero;
        /// a non-numeric field resets it to 0.
        /// </summary>
        private int gg_fisc;
        /// <summary>
        /// Character code of each character in the personal-data span of a record 20, tested
        /// against 122 ('z').
        /// </summary>
        private int valchar;
        private char letchar;
        /// <summary>
        /// Moving day cursor and last day of the walk in ore_set; both are set back to the period
        /// bounds when the walk ends.
        /// </summary>
        private DateTime dal;
        private DateTime al;
        /// <summary>
        /// First day of the period; ore_set adds hours only for days on or after it.
        /// </summary>
        private DateTime day_ini;
        private DateTime day_fin;
        private DateTime ini_mens;
        private DateTime fin_mens;
        /// <summary>
        /// First day of the month in which the period starts; ore_set walks from it up to the start
        /// day to count the Saturdays already gone.
        /// </summary>
        private DateTime ini_mese;
        /// <summary>
        /// Text of the record being checked, reassigned on every read; record 10 may be rewritten
        /// into it before validation.
        /// </summary>
        private string rec_sm;
        private string rec_00;
        private string rec_10;
        private string rec_20;
        private string rec_30;
        private string rec_50;
        private string rec_70;
        private string rec_80;
        private string rec_90;
        /// <summary>
        /// Year-month keys in yyyyMM form, so plain integer comparison orders them; mens_am is the
        /// month claimed by the current record 40 or 50.
        /// </summary>
        private string ini_am;
        private string fin_am;
        private string mens_am;
        /// <summary>
        /// Company reference period from the latest record 10 as dd/MM/yyyy, or "00/00/0000" when
        /// missing or invalid. Records 20, 30 and 40 compare their own dates against these values.
        /// </summary>
        private string ini_azi;
        private string fin_azi;
        /// <summary>
        /// Working copy of the period: set by record 10, reset to the company period before each
        /// record 40, then possibly narrowed by that record's own dates before ore_set uses it.
        /// </summary>
        private string data_ini;
        private string data_fin;
        /// <summary>
        /// Scratch date string reused for birth, decree and authorization dates; "00/00/0000" marks
        /// a missing or unparsable date for the pairing checks that follow.
        /// </summary>
        private string data_app;
        /// <summary>
        /// Start, end, weekly hours text and schedule code of the current record 40; start and end
        /// fall back to the first and last day of the month claimed.
        /// </summary>
        private string ini_40;
        private string fin_40;
        private string gg_40;
        private string co_40;
        private string ini_50;
        private string fin_50;
        /// <summary>
        /// Hire and cessation dates of the current worker; "00/00/0000" for cessation means none,
        /// and any TFR data in record 30 then becomes an error.
        /// </summary>
        private string data_ass;
        private string data_ces;
        /// <summary>
        /// Qualifica of the current worker, uppercased, or "1" when missing or invalid; record 40
        /// uses it to choose between the operai and impiegati schedule fallback.
        /// </summary>
        private string qual;
        /// <summary>
        /// Trimmed name field of the current record 20, placed in worker-level messages; records 00
        /// and 10 blank it so company-level messages carry no stale name.
        /// </summary>
        private string cognono;
        /// <summary>
        /// Total hours from the latest record 80 as integer part, comma and two decimals, shown in
        /// the final line and summary.
        /// </summary>
        private string ore_80;
        private string ammessi;
        /// <summary>
        /// Schedule key, start, end and qualifica passed to the last ore_set call; record 40
        /// rebuilds the month tables only when one of these differs from its own values.
        /// </summary>
        private string old_codora;
        private string old_ini;
        private string old_fin;
        private string old_qual;
        /// <summary>
        /// Seven-character schedule key of the current record 40: four digits of weekly hours, one
        /// digit of days, two digits of schedule code.
        /// </summary>
        private string orario;
        /// <summary>
        /// Type of the previous record: "  " before any record and "99" after an unknown type, so
        /// the record after an unknown one fails its order check.
        /// </summary>
        private string old_tr;
        private string or_40;
        /// <summary>
        /// Error count; only messages that raise it decide whether the file passes and the list is
        /// shown.
        /// </summary>
        private int num_err;
        /// <summary>
        /// 1-based number of the record being read; contr_cf and contr_cin read this field for
        /// their message prefixes instead of taking it as a parameter.
        /// </summary>
        private int num_rec;
        /// <summary>
        /// Row of the matched schedule in rec_or, 0 when ore_set found none.
        /// </summary>
        private int ind_or;
        /// <summary>
        /// Position in the month tables of the month claimed by the current record 40.
        /// </summary>
        private int ind_mens;
        /// <summary>
        /// Date outcome flag. In record 40, 1 means a date was out of range but still used, 2 means
        /// a date was rejected and not used to narrow the period, and 3 means the month tables
        /// cannot be trusted, so the hour checks are skipped.
        /// </summary>
        private int err_data;
        private int err_rec;
        private int err_or;
        /// <summary>
        /// Number of workers whose payment location is A or L; any nonzero count shows the
        /// cash-payment advisory after the check.
        /// </summary>
        private int LOC_L;
        /// <summary>
        /// Counts of each record type in the whole file; more than one 00 or 90 is an error, and
        /// record 90 compares its declared counts for types 10 to 80 with these.
        /// </summary>
        private int num_00;
        private int num_10;
        private int num_20;
        private int num_30;
        private int num_40;
        private int num_50;
        private int num_60;
        private int num_70;
        private int num_80;
        private int num_90;
        /// <summary>
        /// Per-company totals, reset by each record 10 and compared by record 80: lav_azi counts
        /// records 20, ore_azi sums record 40 hours in hundredths, and anf_azi, tfr_azi, itfr_azi
        /// and tpen_azi sum the amounts read from records 30, 40 and 50.
        /// </summary>
        private int lav_azi;
        private int ore_azi;
        private int anf_azi;
        private int tfr_azi;
        private int itfr_azi;
        private int tpen_azi;
        /// <summary>
        /// Per-worker record counts, reset by each record 20, used to enforce the maximum number of
        /// records 40, 50 and 30 per worker.
        /// </summary>
        private int r40_lav;
        private int r50_lav;
        private int r30_lav;
        private int manf_azi;
        private int ore_cong;
        private int imp_cong;
        /// <summary>
        /// Shared index used both by the schedule-file reader and by the schedule lookups, so those
        /// uses must not overlap.
        /// </summary>
        private int pr;
        /// <summary>
        /// Number of rows loaded into rec_or; lookups scan indexes 1 to num_or.
        /// </summary>
        private int num_or;
        private int pos_barra;
        /// <summary>
        /// Set to 1 by a lookup loop when it finds a match, which also stops the loop.
        /// </summary>
        private int trovato;
        /// <summary>
        /// Goes false at the first bad character of a scan so that each field produces at most one
        /// message.
        /// </summary>
        private bool car_validi;
        /// <summary>
        /// Four presence flags for the record 30 TFR parts (start date, end date, amount, tax);
        /// they must end up either all '0' or all '1'.
        /// </summary>
        private char[] dati_tfr;
        /// <summary>
        /// Reader for the schedule file, closed as soon as all rows are loaded.
        /// </summary>
        private StreamReader Forari;

        /// <summary>
        /// Italian culture, so the "dd/MM/yyyy" strings built from the YYYYMMDD fields are parsed
        /// day first.
        /// </summary>
        private CultureInfo format = new CultureInfo("it-IT", true);
        /// <summary>
        /// Moment the form was created; every "after today" and age check measures against this
        /// single value.
        /// </summary>
        private DateTime oggi = DateTime.Now;
        private int num_ci = 0;
        /// <summary>
        /// Buffer for one 240-character record, used when the file is read in fixed blocks without
        /// line ends.
        /// </summary>
        private char[] riga = new char[240];
        /// <summary>
        /// Records 40 of the current worker in arrival order, indexed by prog_mc and cleared at
        /// each record 20.
        /// </summary>
        private string[] rec_40 = new string[33];
        /// <summary>
        /// Validated seven-character schedule keys from record 10 for operai, impiegati and the
        /// reduced schedule; "" when absent or not in the table.
        /// </summary>
        private string or_ope = "";
        private string or_imp = "";
        private string or_rid = "";
        /// <summary>
        /// Number of records 10 met so far; each record 10 must carry this value as its own
        /// progressive, starting at 1.
        /// </summary>
        private int prog_10 = 0;
        /// <summary>
        /// Worker progressive within a company: reset by record 10 and raised by record 20; records
        /// 20, 30, 40 and 50 must all carry it.
        /// </summary>
        private int prog_20 = 0;
        /// <summary>
        /// Records 40 already processed for the current worker; the next record 40 must carry
        /// prog_mc + 1 as its month progressive.
        /// </summary>
        private int prog_mc = 0;
        /// <summary>
        /// Start offset in record 50 of the group being checked, 8 plus 57 for each earlier group.
        /// </summary>
        private int prog_ma = 0;
        private int ciclo_ma = 0;
        private string acc_s = "";
        /// <summary>
        /// Digits marking which of the six subfields of a record 50 group are filled; "123456"
        /// means all of them, and "" or "5" means the group is empty.
        /// </summary>
        private string flag_ma = "";
        /// <summary>
        /// Hours of one week and of the whole month from record 40, converted from hundredths by
        /// dividing the field value by 100.
        /// </summary>
        private decimal ore_s = 0m;
        private decimal ore_mens = 0m;
        /// <summary>
        /// Rows of the schedule file stored from index 1, leaving index 0 empty; the first seven
        /// characters of a row are the key compared with record schedules.
        /// </summary>
        private string[] rec_or = new string[100];
        /// <summary>
        /// Twenty-four seven-character account codes joined together; conto_valido compares a code
        /// with each seven-character slice.
        /// </summary>
        private string strconti = "GAU2467GPA5471GAU2413GPA5199GPA0030GPA5299PTN2430GAU2432GAU2250PTZ2430PTD2430GAT2450GAU2434PTE2430PTF2430PTG2430PTH2430GAU2430PTP2430PTP2431GAU2463GPA1099GAU2464GAU2466";
        /// <summary>
        /// Month tables filled by ore_set, index 1 being the first month of the period: tblmens
        /// holds yyyyMM, oremese the month's hours, tblaccr one S/N letter per week and
        /// oresett[month, week] the hour capacity for weeks 1 to 6.
        /// </summary>
        private string[] tblmens = new string[36];
        private decimal[] oremese = new decimal[36];
        private string[] tblaccr = new string[36];
        private decimal[,] oresett = new decimal[36, 8];

        /// <summary>
        /// Disposes the designer container together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls: listBox1 collects the messages, label3 shows the file being checked
        /// and button1 closes the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Image = sm_cig_pdf.Properties.Resources.sfondoLOGO;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.MinimumSize = new System.Drawing.Size(270, 80);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(270, 80);
            this.label1.TabIndex = 6;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.White;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(330, 35);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.MinimumSize = new System.Drawing.Size(266, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(354, 25);
            this.label2.TabIndex = 7;
            this.label2.Text = "Procedura CIG Pagamenti Diretti";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(669, 319);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 28);
            this.button1.TabIndex = 8;
            this.button1.Text = "Fine";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(33, 145);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(730, 134);
            this.listBox1.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(30, 112);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(733, 30);
            this.label3.TabIndex = 10;
            this.label3.Text = "Controllo file CIG";
            // 
            // Form7
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(801, 385);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "Form7";
            this.Text = "Supporti magnetici  pagamenti diretti CIG";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Does the whole check before the form is shown; an empty path_file opens a file dialog,
        /// and cancelling it skips the check and only sets Globals.ciclo.
        /// </summary>
        public Form7(string path_file)
        {
            InitializeComponent();
            // Loads every line of the schedule file from the program folder into rec_or, starting
            // at index 1.
            Forari = File.OpenText(VariabiliGlobali.Globals.path_pgm + @"\CIG_orari.txt");
            pr = 1;
            while (pr != 0)
            {
                rec_or[pr] = Forari.ReadLine();
                // The read that returns null stops the loop; with three rows, rec_or[4] is null,
                // num_or becomes 4, and the decrement below brings it to 3.
                if (rec_or[pr] == null)
                {
                    num_or = pr;
                    pr = 0;
                }

                else
                {
                    pr += 1;
                }
            }
            Forari.Close();
            num_or -= 1;
            string nomef = "";
            // The message list stays hidden unless the check ends with errors.
            listBox1.Visible = false;
            num_00 = 0;
            num_10 = 0;
            num_20 = 0;
            num_30 = 0;
            num_40 = 0;
            num_50 = 0;
            num_60 = 0;
            num_70 = 0;
            num_80 = 0;
            num_90 = 0;
            r40_lav = 0;
            r50_lav = 0;
            r30_lav = 0;
            if (path_file == "")
            {
                // Repeats until nomef is not empty; a cancel or an empty choice turns it into "U",
                // which also ends the loop.
                while (nomef.Length == 0)
                {
                    openFileDialog1.FileName = "";
                    openFileDialog1.InitialDirectory = VariabiliGlobali.Globals.dove_cig_sm;
                    DialogResult result1 = DialogResult.None;
                    result1 = this.openFileDialog1.ShowDialog();
                    string myresult = result1.ToString();
                    nomef = this.openFileDialog1.FileName;
                    if (myresult == "Cancel" || nomef.Length == 0)
                    {
                        // "U" marks that no file was chosen; the branch below then skips all
                        // checks.
                        nomef = "U";
                    }
                }
            }
            else
            {
                nomef = path_file;
            }
            if (nomef != "U")
            {
                label3.Text = "Controllo file " + nomef;
                FileInfo file = new FileInfo(nomef);
                long dimfile = file.Length;
                long resto;
                // A file smaller than 1440 bytes (six records of 240) is rejected without being
                // read.
                if (dimfile < 1440)
                {
                    listBox1.Items.Add("Il file selezionato non ha una dimensione valida");
                    num_err = 1;
                }
                else
                {
                    // A size that is an exact multiple of 240 means records without line ends,
                    // read as 240-character blocks; otherwise records are read line by line. Seven
                    // 240-character records each followed by CR LF make 1694 bytes, remainder 14,
                    // so ReadLine is used.
                    resto = dimfile % 240;
                    StreamReader File1 = File.OpenText(nomef);
                    int iret = 0;
                    num_err = 0;
                    num_rec = 0;
                    // *** verifica 1° record : deve essere '00' ***
                    while (!File1.EndOfStream && num_rec == 0)
                    {
                        if (resto == 0)
                        {
                            iret = File1.Read(riga, 0, 240);
                            rec_sm = new string(riga);
                        }

                        else
                        {
                            rec_sm = File1.ReadLine();
                        }
                        // The loop condition lets only one pass run, so this type test on the
                        // first record is what decides num_err for this pre-check.
                        if (num_rec == 0 && rec_sm.Substring(0, 2) != "00")
                        {
                            num_err = 1;
                        }
                        if (num_rec == 1 && rec_sm.Substring(0, 2) != "10")
                        {
                            num_err = 1;
                        }
                        if (num_rec == 2 && rec_sm.Substring(0, 2) != "20")
                        {
                            num_err = 1;
                        }
                        num_rec++;
                    }
                    File1.Close();
                    if (num_err > 0)  //  tipo record '00'
                        listBox1.Items.Add("Il file selezionato non è un file valido");
                    else
                    {
                        // Second pass: reopens the file and sends every record to its validator,
                        // counting records from 1.
                        File1 = File.OpenText(nomef);
                        num_rec = 0;
                        num_err = 0;
                        // Two spaces mean "no record yet", which only record 00 accepts as its
                        // predecessor.
                        old_tr = "  ";

                        try
                        {
                            while (!File1.EndOfStream)
                            {
                                if (resto == 0)
                                {
                                    iret = File1.Read(riga, 0, 240);
                                    rec_sm = new string(riga);
                                    num_rec++;
                                }

                                else
                                {
                                    rec_sm = File1.ReadLine();
                                    num_rec++;
                                }
                                // An empty line becomes five spaces so that Substring(0, 2) works
                                // and the record falls into the unknown-type branch.
                                if (rec_sm.Length == 0)
                                    rec_sm = "     ";
                                // Each branch updates counters, calls the validator and only then
                                // sets old_tr, so the validator still sees the type of the record
                                // before it.
                                switch (rec_sm.Substring(0, 2))
                                {
                                    case "00":     //  record 00
                                        cognono = "";
                                        num_00++;
                                        rec_00 = rec_sm;
                                        ValidateHeaderRecord(rec_sm, num_rec);
                                        old_tr = "00";
                                        break;
                                    case "10":     //  record 10
                                        // A record 10 opens a new company: the worker progressive
                                        // and all company totals checked later by record 80 start
                                        // again from zero.
                                        prog_20 = 0;
                                        cognono = "";
                                        lav_azi = 0;
                                        ore_azi = 0;
                                        anf_azi = 0;
                                        tfr_azi = 0;
                                        itfr_azi = 0;
                                        tpen_azi = 0;
                                        manf_azi = 0;
                                        ore_cong = 0;
                                        imp_cong = 0;
                                        rec_10 = rec_sm;
                                        // When only the operai hours group is filled, it is copied
                                        // into the impiegati slot: operai "40005" with impiegati
                                        // "00000" gives "40005" in both. The rebuilt record is 238
                                        // characters long.
                                        if (rec_10.Substring(188, 5) == "00000" && rec_10.Substring(183, 5) != "00000")
                                        {
                                            rec_10 = rec_10.Substring(0, 188) + rec_10.Substring(183, 5) + rec_10.Substring(193, 45);
                                            rec_sm = rec_10;
                                        }
                                        // The opposite case copies the impiegati group into the
                                        // operai slot and keeps the rest of the record from
                                        // position 188 onward.
                                        if (rec_10.Substring(183, 5) == "00000" && rec_10.Substring(188, 5) != "00000")
                                        {
                                            rec_10 = rec_10.Substring(0, 183) + rec_10.Substring(188, 5) + rec_10.Substring(188, 50);
                                            rec_sm = rec_10;
                                        }
                                        // With both groups zero, both get "40005": four digits of
                                        // hours (40,00) and one digit of days.
                                        if (rec_10.Substring(183, 5) == "00000" && rec_10.Substring(188, 5) == "00000")
                                        {
                                            rec_10 = rec_10.Substring(0, 183) + "4000540005" + rec_10.Substring(193);
                                            rec_sm = rec_10;
                                        }
                                        num_10++;
                                        prog_10 += 1;
                                        // The validator sees the rewritten record, so defaulted
                                        // hours are checked as if the file carried them.
                                        ValidateCompanyRecord(rec_sm, num_rec);
                                        old_tr = "10";
                                        break;
                                    case "20":     //  record 20
                                        r40_lav = 0;
                                        r50_lav = 0;
                                        r30_lav = 0;
                                        // Clears the per-worker store of records 40 for the new
                                        // worker.
                                        for (int ft = 0; ft < rec_40.Length; ft++)
                                        {
                                            rec_40[ft] = "";
                                        }
                                        // The name is taken before validation so that this
                                        // record's own messages already carry it.
                                        cognono = rec_sm.Substring(8, 32).Trim();
                                        prog_20 += 1;
                                        num_20++;
                                        lav_azi++;
                                        rec_20 = rec_sm;
                                        // Restarts the month progressive that each record 40 of
                                        // this worker must follow.
                                        prog_mc = 0;
                                        ValidateWorkerRecord(rec_sm, num_rec);
                                        old_tr = "20";
                                        break;
                                    case "30":     //  record 30
                                        r30_lav += 1;
                                        rec_30 = rec_sm;
                                        num_30++;
                                        ValidateTfrRecord(rec_sm, num_rec);
                                        old_tr = "30";
                                        break;
                                    case "40":     //  record 40
                                        r40_lav++;
                                        num_40++;
                                        // The record goes into the next free slot, and the working
                                        // period is reset to the company period because a previous
                                        // record 40 may have narrowed data_ini and data_fin.
                                        rec_40[prog_mc] = rec_sm;
                                        data_ini = ini_azi;
                                        data_fin = fin_azi;
                                        ValidateMonthlyRecord(rec_sm, num_rec);
                                        // Raised only after validation, so ValidateMonthlyRecord
                                        // expects the field to equal prog_mc + 1.
                                        prog_mc += 1;
                                        old_tr = "40";
                                        break;
                                    case "50":     //  record 50
                                        r50_lav++;
                                        num_50++;
                                        rec_50 = rec_sm;
                                        ValidateExtraMonthRecord(rec_sm, num_rec);
                                        old_tr = "50";
                                        break;
                                    case "70":     //  record 70
                                        num_70++;
                                        rec_70 = rec_sm;
                                        ValidateRecord70(rec_sm, num_rec);
                                        old_tr = "70";
                                        break;
                                    case "80":     //  record 80
                                        num_80++;
                                        rec_80 = rec_sm;
                                        ValidateTotalsRecord(rec_sm, num_rec);
                                        old_tr = "80";
                                        break;
                                    case "90":     //  record 90
                                        num_90++;
                                        rec_90 = rec_sm;
                                        ValidateFooterRecord(rec_sm, num_rec);
                                        old_tr = "90";
                                        break;
                                    default:      // tipo record errato
                                        // An unknown type is an error, and old_tr "99" then makes
                                        // the next record fail its order check.
                                        listBox1.Items.Add(num_rec + " Tipo record non previsto");
                                        num_err++;
                                        old_tr = "99";
                                        break;
                                }
                            }
                        }
                        finally
                        {
                            // The file is closed even when a validator throws outside its own try
                            // blocks.
                            File1.Close();
                        }
                    }
                }

                // More than one header or footer is an error; the message carries the number of
                // the last record read.
                if (num_00 > 1)
                {
                    listBox1.Items.Add(("    " + num_rec.ToString()).Substring(num_rec.ToString().Length, 4) + " - Il tipo record 00 deve essere unico !");
                    num_err++;
                }
                if (num_90 > 1)
                {
                    listBox1.Items.Add(("    " + num_rec.ToString()).Substring(num_rec.ToString().Length, 4) + " - Il tipo record 90 deve essere unico !");
                    num_err++;
                }
                // The total-hours line is always added, but the list is shown only when there are
                // errors.
                listBox1.Items.Add("       - Numero ore indicate su record totali   " + ore_80);
                if (num_err > 0)
                {
                    listBox1.Visible = true;
                }
                else
                {
                    // Success summary with the per-type record counts and the hours read from the
                    // totals record.
                    MessageBox.Show("Il file non presenta errori formali !\r\n" +
                                    "\r\nRec. Azienda   ..... " + num_10 +
                                    "\r\nRec. lavoratori  ... " + num_20 +
                                    "\r\nRec. T.F.R.   ......... " + num_30 +
                                    "\r\nRec. mens.corr.    " + num_40 +
                                    "\r\nRec. mens. agg.   " + num_50 +
                                    "\r\nNumero ore totali   " + ore_80);
                    // A clean file sets the shared Globals.ciclo to "9", as the Fine button and a
                    // cancelled dialog also do.
                    Globals.ciclo = "9";
                }
                // Shown whenever any worker asked for payment location A or L, whatever the
                // outcome of the check.
                if (LOC_L > 0)
                {
                    MessageBox.Show("Nel caso di prestazioni il cui importo netto superi i 1000 €, secondo le" + '\r' + '\n' +
                    "vigenti  disposizioni  di  contrasto  all'uso  del  contante, le  Pubbliche" + '\r' + '\n' +
                    "Amministrazioni  non  possono effettuare  pagamenti  per  cassa.  La " + '\r' + '\n' +
                    "somma potra' essere riscossa avvalendosi delle altre modalita' in uso" + '\r' + '\n' +
                    "- accredito su c/c  bancario o postale,  su libretto  postale,  su  INPS" + '\r' + '\n' +
                    "card,  o  su  carte  di  pagamento  dotate  di  IBAN  -  nominativi  ed " + '\r' + '\n' +
                    "intestati  al  legittimo  beneficiario.", "A V V E R T E N Z A  !");
                }
            }
            else
            {
                VariabiliGlobali.Globals.ciclo = "9";
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Sets Globals.ciclo to "9" and closes the form.
            Globals.ciclo = "9";
            this.Close();
        }

        // numero del record allineato a destra su 4 caratteri
        private string prefisso(int nrec)
        {
            // Pads with four spaces and keeps the last four characters: 7 gives "   7", 1234 gives
            // "1234", and 12345 gives "2345".
            return ("    " + nrec.ToString()).Substring(nrec.ToString().Length, 4);
        }

        /// <summary>
        /// Parses the trimmed field as Int32 and compares it with the expected total. A non-numeric
        /// field, or one too large for Int32, produces the second message instead of the first.
        /// </summary>
        private void controlla_totale(string rec_sm, int num_rec, int inizio, int lung, int atteso, string msg_diverso, string msg_non_numerico)
        {
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(inizio, lung).Trim()) != atteso)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + msg_diverso);
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + msg_non_numerico);
            }
        }

        public void ValidateHeaderRecord(string rec_sm, int num_rec)
        {
            // Record 00 is accepted only as the very first record, when old_tr still holds two
            // spaces.
            if (old_tr != "  ")
            {
                listBox1.Items.Add(prefisso(num_rec) + " - Il tipo record 00 deve essere il primo del file");
                num_err++;
            }
            // Presenter name (2-33) and address (34-65) need at least three non-blank characters;
            // civic number and comune only need to be non-blank.
            if (rec_sm.Substring(2, 32).Trim().Length < 3)
            {
                listBox1.Items.Add(prefisso(num_rec) + " - Denominazione presentatore supporto assente");
                num_err++;
            }
            if (rec_sm.Substring(34, 32).Trim().Length < 3)
            {
                listBox1.Items.Add(prefisso(num_rec) + " - Indirizzo presentatore supporto assente");
                num_err++;
            }
            if (rec_sm.Substring(66, 5).Trim().Length == 0)
            {
                listBox1.Items.Add(prefisso(num_rec) + " - Numero civico presentatore supporto assente");
                num_err++;
            }
            if (rec_sm.Substring(71, 23).Trim().Length == 0)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Comune presentatore supporto assente");
            }
            // Province needs two non-blank characters and cannot be "00".
            if (rec_sm.Substring(94, 2).Trim().Length < 2 || rec_sm.Substring(94, 2) == "00")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Provincia presentatore supporto assente");
            }
            // CAP must be five non-blank characters other than "00000", and numeric.
            if (rec_sm.Substring(96, 5).Trim().Length < 5 || rec_sm.Substring(96, 5) == "00000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - C.a.p. presentatore supporto assente");
            }
            else
            {
                try
                {
                    Convert.ToInt32(rec_sm.Substring(96, 5));
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - C.a.p. presentatore supporto non numerico");
                }
            }
            if (rec_sm.Substring(101, 4).Trim().Length < 4 || rec_sm.Substring(101, 4) == "0000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Sede INPS di presentazione supporto assente");
            }
            else
            {
                try
                {
                    int sede = Convert.ToInt32(rec_sm.Substring(101, 4));
                    // The INPS office code must be numeric and between 100 and 9500.
                    if (sede < 100 || sede > 9500)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Sede INPS di presentazione supporto non valida");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Sede INPS di presentazione supporto non numerica");
                }
            }
            if (rec_sm.Substring(106, 14).Trim().Length == 0)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Telefono presentatore supporto assente");
            }
            // Tax id must be 11 or 16 characters after trimming; the 11-character form must also
            // be numeric.
            if (rec_sm.Substring(119, 16).Trim().Length != 11 && rec_sm.Substring(119, 16).Trim().Length != 16)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - P.I./C.F. presentatore supporto errata");
            }
            if (rec_sm.Substring(119, 16).Trim().Length == 11)
            {
                try
                {
                    Convert.ToInt64(rec_sm.Substring(119, 16).Trim());
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - P.I. presentatore supporto non numerica");
                }
            }
            // Matricola must be ten non-blank characters, and the numeric parse must succeed
            // before the check digits are tested.
            if (rec_sm.Substring(135, 10).Trim().Length < 10)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Matricola INPS presentatore supporto assente/incompleta");
            }
            else
            {
                try
                {
                    Convert.ToInt64(rec_sm.Substring(135, 10).Trim());
                    string matr = rec_sm.Substring(135, 10);
                    // Digits 1, 3, 5 and 7 summed modulo 10 must equal digit 9, and digits 2, 4, 6
                    // and 8 must give digit 10. For "1234567860": 1+3+5+7=16 gives 6, and
                    // 2+4+6+8=20 gives 0, so it passes.
                    int dispari = Convert.ToInt16(matr.Substring(0, 1)) + Convert.ToInt16(matr.Substring(2, 1)) + Convert.ToInt16(matr.Substring(4, 1)) + Convert.ToInt16(matr.Substring(6, 1));
                    int pari = Convert.ToInt16(matr.Substring(1, 1)) + Convert.ToInt16(matr.Substring(3, 1)) + Convert.ToInt16(matr.Substring(5, 1)) + Convert.ToInt16(matr.Substring(7, 1));
                    if ((dispari % 10).ToString() != matr.Substring(8, 1))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Controcodice dispari Matricola INPS errato");
                    }
                    if ((pari % 10).ToString() != matr.Substring(9, 1))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Controcodice pari Matricola INPS errato");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Matricola INPS presentatore supporto non numerica");
                }
            }
            // Support type must be D in either case.
            if (rec_sm.Substring(145, 1).Trim().Length == 0 || rec_sm.Substring(145, 1).ToUpper() != "D")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Tipo supporto assente/errato");
            }
            if (rec_sm.Substring(146, 12).Trim().Length == 0)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Identificativo supporto assente");
            }
            if (rec_sm.Substring(158, 8).Trim().Length < 8 || rec_sm.Substring(158, 8) == "00000000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Data creazione supporto assente/incompleta");
            }
            else
            {
                // The YYYYMMDD field is rebuilt as DD/MM/YYYY for the Italian parser; an
                // impossible day or month lands in the catch.
                string data_cre = rec_sm.Substring(164, 2) + "/" + rec_sm.Substring(162, 2) + "/" + rec_sm.Substring(158, 4);
                try
                {
                    myDateTime = DateTime.Parse(data_cre, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data creazione supporto > data odierna");
                    }
                    // A creation date more than 180 days before today is rejected.
                    if (oggi.Subtract(myDateTime).Days > 180)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data creazione supporto troppo vecchia");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Data creazione supporto errata");
                }
            }
            // The reserved field must hold exactly twenty zeros.
            if (rec_sm.Substring(166, 20) != "00000000000000000000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Campo numerico riservato INPS errato");
            }
            if (rec_sm.Substring(187, 1).ToUpper() != "E")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Valuta errata");
            }
            // The try turns a record too short for the mail field into a length error.
            try
            {
                if (rec_sm.Substring(188, 50).Trim().Length == 0)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Indirizzo mail presentatore supporto assente");
                }
                else
                {
                    // Split yields fewer than two parts only when the character is absent, so
                    // these test that an '@' and a '.' appear somewhere in the field.
                    if (rec_sm.Substring(188, 50).Split('@').Length < 2)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Assente @ nell'indirizzo mail del presentatore supporto");
                    }
                    if (rec_sm.Substring(188, 50).Split('.').Length < 2)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Assente . nell'indirizzo mail del presentatore supporto");
                    }
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Lunghezza record 00 inf.240 byte");
            }
        }

        // controlla orario, giornate e codice orario di un gruppo del record 10
        private string controlla_orario(string rec_sm, int num_rec, int pos_ore, int pos_gg, int pos_cod, string desc, string desc_gg, string orario_att)
        {
            // Builds the seven-character schedule key for one group of record 10 (hours, days,
            // code) and returns it once checked against rec_or, or "" when the group is zero or
            // unknown. Callers pass the starting text; for operai and impiegati it is empty.
            string risultato = orario_att;
            if (rec_sm.Substring(pos_ore, 4).Trim().Length < 4)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Orario " + desc + " assente/incompleto");
            }
            else
            {
                try
                {
                    long ore_sett = Convert.ToInt64(rec_sm.Substring(pos_ore, 4).Trim());
                    // Hours are in hundredths: 3500 to 4000 means 35,00 to 40,00 hours a week, and
                    // 0 means the group is unused. Any other value is reported and is not added to
                    // the key.
                    if (ore_sett > 0 && ore_sett < 3500)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Orario " + desc + " inf. minimo(35,00 ore");
                    }
                    if (ore_sett > 4000)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Orario " + desc + " sup. massimo(40,00 ore");
                    }
                    if ((ore_sett > 3499 && ore_sett < 4001) || ore_sett == 0)
                    {
                        risultato = rec_sm.Substring(pos_ore, 4);
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Orario " + desc + " non numerico");
                }
            }
            if (rec_sm.Substring(pos_gg, 1).Trim().Length < 1)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Giornate lavorative " + desc_gg + " assente/incompleto");
            }
            else
            {
                try
                {
                    long giorni = Convert.ToInt64(rec_sm.Substring(pos_gg, 1).Trim());
                    // Working days must be 0 or 5 to 6; only such values are added to the key.
                    if (giorni > 0 && giorni < 5)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Giornate lavorative " + desc_gg + " inf. 5");
                    }
                    if (giorni > 6)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Giornate lavorative " + desc_gg + " sup. 6");
                    }
                    if ((giorni > 4 && giorni < 7) || giorni == 0)
                    {
                        risultato += rec_sm.Substring(pos_gg, 1);
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Giornate lavorative " + desc_gg + " non numerico");
                }
            }
            // A blank or "00" code is added unchanged; blank only gives a warning, so "40005  " is
            // still looked up as a seven-character key.
            if (rec_sm.Substring(pos_cod, 2) == "  " || rec_sm.Substring(pos_cod, 2) == "00")
            {
                risultato += rec_sm.Substring(pos_cod, 2);
                if (rec_sm.Substring(pos_cod, 2) == "  ")
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - Codice orario " + desc + " non impostato");
                }
            }
            else
            {
                // A one-digit code such as " 1" only warns; it is added as it stands if it is
                // numeric.
                if (rec_sm.Substring(pos_cod, 2).Trim().Length < 2)
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - Codice orario " + desc + " incompleto");
                }
                try
                {
                    Convert.ToInt64(rec_sm.Substring(pos_cod, 2).Trim());
                    risultato += rec_sm.Substring(pos_cod, 2);
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Codice orario " + desc + " non numerico");
                }
            }
            // A key shorter than seven characters means the hours or days part was rejected, so no
            // lookup is attempted.
            if (risultato != "" && risultato != "0000000" && risultato.Length < 7)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Orario " + desc + " non identificabile");
            }
            else
            {
                // "0000000" means the group is unused and is returned as ""; any other key must
                // match the first seven characters of some schedule row.
                if (risultato != "0000000")
                {
                    pr = 0;
                    trovato = 0;
                    while (pr < num_or && trovato == 0)
                    {
                        pr++;
                        if (risultato == rec_or[pr].Substring(0, 7))
                        {
                            trovato = 1;
                        }
                    }
                    if (trovato == 0)
                    {
                        num_err++;
                        risultato = "";
                        listBox1.Items.Add(prefisso(num_rec) + " - Orario " + desc + " non codificato");
                    }
                }
                else
                {
                    risultato = "";
                }
            }
            return risultato;
        }

        /// <summary>
        /// Checks a company record and sets the company period in ini_azi and fin_azi and the
        /// schedule keys in or_ope, or_imp and or_rid, which later records of this company read.
        /// </summary>
        public void ValidateCompanyRecord(string rec_sm, int num_rec)
        {
            err_data = 0;
            err_rec = 0;
            // Record 10 must follow the header or the totals record of the previous company.
            if (old_tr != "00" && old_tr != "80")
            {
                listBox1.Items.Add(prefisso(num_rec) + " - Il tipo record 10 deve seguire un TR.00 o un TR.80");
                num_err++;
            }
            // Company matricola, checked with the same alternate-digit check as the header.
            if (rec_sm.Substring(2, 10).Trim().Length < 10 || rec_sm.Substring(2, 10) == "0000000000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Matricola INPS azienda assente/incompleta");
            }
            else
            {
                try
                {
                    Convert.ToInt64(rec_sm.Substring(2, 10).Trim());
                    string matr = rec_sm.Substring(2, 10);
                    int dispari = Convert.ToInt16(matr.Substring(0, 1)) + Convert.ToInt16(matr.Substring(2, 1)) + Convert.ToInt16(matr.Substring(4, 1)) + Convert.ToInt16(matr.Substring(6, 1));
                    int pari = Convert.ToInt16(matr.Substring(1, 1)) + Convert.ToInt16(matr.Substring(3, 1)) + Convert.ToInt16(matr.Substring(5, 1)) + Convert.ToInt16(matr.Substring(7, 1));
                    if ((dispari % 10).ToString() != matr.Substring(8, 1))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Controcodice dispari Matricola INPS azienda errato");
                    }
                    if ((pari % 10).ToString() != matr.Substring(9, 1))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Controcodice pari Matricola INPS azienda errato");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Matricola INPS azienda non numerica");
                }
            }
            if (rec_sm.Substring(12, 32).Trim().Length < 3)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Denominazione azienda assente");
            }
            if (rec_sm.Substring(44, 32).Trim().Length < 3)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Indirizzo azienda assente");
            }
            if (rec_sm.Substring(76, 5).Trim().Length == 0)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Numero civico azienda assente");
            }
            if (rec_sm.Substring(81, 23).Trim().Length == 0)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Comune azienda assente");
            }
            if (rec_sm.Substring(104, 2).Trim().Length < 2 || rec_sm.Substring(104, 2) == "00")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Provincia azienda assente");
            }
            if (rec_sm.Substring(106, 5).Trim().Length < 5 || rec_sm.Substring(106, 5) == "00000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - C.a.p. azienda assente");
            }
            else
            {
                try
                {
                    Convert.ToInt32(rec_sm.Substring(106, 5));
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - C.a.p. azienda non numerico");
                }
            }
            if (rec_sm.Substring(111, 16).Trim().Length != 11 && rec_sm.Substring(111, 16).Trim().Length != 16)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - P.I./C.F. azienda errata");
            }
            if (rec_sm.Substring(111, 16).Trim().Length == 11)
            {
                try
                {
                    Convert.ToInt64(rec_sm.Substring(111, 16).Trim());
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - P.I. azienda non numerica");
                }
            }
            // Period start at 127 as YYYYMMDD; any failure leaves "00/00/0000" in data_ini and
            // sets err_data.
            if (rec_sm.Substring(127, 8).Trim().Length < 8 || rec_sm.Substring(127, 8) == "00000000")
            {
                data_ini = "00/00/0000";
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Data inizio periodo assente/incompleta");
                err_data = 1;
            }
            else
            {
                data_ini = rec_sm.Substring(133, 2) + "/" + rec_sm.Substring(131, 2) + "/" + rec_sm.Substring(127, 4);
                try
                {
                    myDateTime = DateTime.Parse(data_ini, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data inizio periodo > data odierna");
                    }
                    // A start older than 1827 days only warns, because num_err is not raised; the
                    // same age for the end date is an error.
                    if (oggi.Subtract(myDateTime).Days > 1827)
                    {
                        listBox1.Items.Add(prefisso(num_rec) + " - Data inizio periodo troppo vecchia");
                    }
                }
                catch
                {
                    data_ini = "00/00/0000";
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Data inizio periodo errata");
                    err_data = 1;
                }
            }
            // Stored even as "00/00/0000", which the later range checks treat as missing.
            ini_azi = data_ini;
            if (rec_sm.Substring(135, 8).Trim().Length < 8 || rec_sm.Substring(135, 8) == "00000000")
            {
                data_fin = "00/00/0000";
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Data fine periodo assente/incompleta");
                err_data = 1;
            }
            else
            {
                data_fin = rec_sm.Substring(141, 2) + "/" + rec_sm.Substring(139, 2) + "/" + rec_sm.Substring(135, 4);
                try
                {
                    myDateTime = DateTime.Parse(data_fin, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data fine periodo > data odierna");
                    }
                    if (oggi.Subtract(myDateTime).Days > 1827)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data fine periodo troppo vecchia");
                    }
                }
                catch
                {
                    data_fin = "00/00/0000";
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Data fine periodo errata");
                    err_data = 1;
                }
            }
            fin_azi = data_fin;
            // The two comparisons test the same condition, so an inverted period yields both
            // messages; a span over 366 days is also rejected.
            if (data_fin != "00/00/0000" && data_ini != "00/00/0000")
            {
                if (DateTime.Parse(data_fin, format) < DateTime.Parse(data_ini, format))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Data fine periodo < data inizio");
                    err_data = 1;
                }
                if (DateTime.Parse(data_ini, format) > DateTime.Parse(data_fin, format))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Data inizio periodo > data fine");
                    err_data = 1;
                }
                lung_per = DateTime.Parse(data_fin, format) - DateTime.Parse(data_ini, format);
                gg_per = lung_per.Days;
                if (gg_per > 366)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Periodo di riferimento troppo lungo");
                    err_data = 1;
                }
            }
            // With a valid period, ore_set builds the month tables from the raw operai schedule
            // and qualifica "1" and records them as the last build, so a record 40 that uses that
            // schedule and period reuses the tables. Otherwise old_ini and old_fin are set to
            // "00/00/0000", so the next record 40 with valid dates rebuilds them.
            if (err_data == 0)
            {
                or_ope = rec_sm.Substring(183, 5) + rec_sm.Substring(214, 2);
                or_imp = rec_sm.Substring(188, 5) + rec_sm.Substring(219, 2);
                ore_set(or_ope, data_ini, data_fin, "1");
            }
            else
            {
                old_ini = "00/00/0000";
                old_fin = "00/00/0000";
            }
            // Decree number (143-148) and date (149-156) must be numeric when present.
            if (rec_sm.Substring(143, 6).Trim().Length < 6)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Numero decreto assente/incompleto");
            }
            else
            {
                try
                {
                    Convert.ToInt64(rec_sm.Substring(143, 6).Trim());
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Numero di decreto non numerico");
                }
            }
            if (rec_sm.Substring(149, 8).Trim().Length < 8)
            {
                data_app = "00/00/0000";
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Data decreto assente/incompleta");
            }
            else
            {
                data_app = rec_sm.Substring(155, 2) + "/" + rec_sm.Substring(153, 2) + "/" + rec_sm.Substring(149, 4);
                try
                {
                    myDateTime = DateTime.Parse(data_app, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data decreto > data odierna");
                    }
                    if (oggi.Subtract(myDateTime).Days > 1827)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data decreto troppo vecchia");
                    }
                }
                catch
                {
                    data_app = "00/00/0000";
                    if (rec_sm.Substring(143, 6) != "000000")
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data decreto errata");
                    }
                }
            }
            // Decree number and date must be given together: either one without the other is an
            // error.
            if (rec_sm.Substring(143, 6) != "000000" && rec_sm.Substring(143, 6) != "      ")
            {
                if (data_app == "00/00/0000")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Data decreto assente con numero decreto impostato");
                }
            }
            if (data_app != "00/00/0000")
            {
                if (rec_sm.Substring(143, 6) == "000000" || rec_sm.Substring(143, 6) == "      ")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Numero decreto assente con data decreto impostata");
                }
            }
            // Authorization number is twelve numeric characters; a value between 1 and 9999999999
            // only warns.
            if (rec_sm.Substring(157, 12).Trim().Length < 12)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Numero decreto assente/incompleto");
            }
            else
            {
                try
                {
                    long num_aut = Convert.ToInt64(rec_sm.Substring(157, 12).Trim());
                    if (num_aut > 0 && num_aut < 10000000000L)
                    {
                        listBox1.Items.Add(prefisso(num_rec) + " - Numero autorizzazione troppo piccolo");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Numero di autorizzazione non numerico");
                }
            }
            // The authorization date reuses data_app, so the pairing checks below test the
            // authorization date, not the decree date.
            if (rec_sm.Substring(169, 8).Trim().Length < 8)
            {
                data_app = "00/00/0000";
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Data autorizzazione assente/incompleta");
            }
            else
            {
                data_app = rec_sm.Substring(175, 2) + "/" + rec_sm.Substring(173, 2) + "/" + rec_sm.Substring(169, 4);
                try
                {
                    myDateTime = DateTime.Parse(data_app, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data autorizzazione > data odierna");
                    }
                    if (oggi.Subtract(myDateTime).Days > 1827)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data autorizzazione troppo vecchia");
                    }
                }
                catch
                {
                    data_app = "00/00/0000";
                    if (rec_sm.Substring(157, 12) != "000000000000")
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - Data autorizzazione errata");
                    }
                }
            }
            if (rec_sm.Substring(157, 12) != "000000000000" && rec_sm.Substring(157, 12) != "            ")
            {
                if (data_app == "00/00/0000")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Data autorizzazione assente con numero autorizzazione impostato");
                }
            }
            if (data_app != "00/00/0000")
            {
                if (rec_sm.Substring(157, 12) == "000000000000" || rec_sm.Substring(157, 12) == "            ")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Numero autorizzazione assente con data autorizzazione impostata");
                }
            }
            // Field 177-182 must be "000000".
            if (rec_sm.Substring(177, 6) != "000000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Periodo DM10 conguaglio non ammesso");
            }
            or_ope = "";
            or_imp = "";
            // Overwrites the keys built for ore_set above with the validated keys; at least one of
            // operai or impiegati must come out non-empty.
            or_ope = controlla_orario(rec_sm, num_rec, 183, 187, 214, "operai", "operai", or_ope);
            or_imp = controlla_orario(rec_sm, num_rec, 188, 192, 216, "impiegati", "impiegati", or_imp);
            or_rid = controlla_orario(rec_sm, num_rec, 193, 197, 218, "ridotto", "or.ridotto", or_rid);
            if (or_ope == "" && or_imp == "")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Nessun orario impostato");
            }
            try
            {
                // The company progressive must equal the count of records 10 seen so far.
                if (Convert.ToInt32(rec_sm.Substring(198, 4).Trim()) != prog_10)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Progressivo aziendale errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Progressivo aziendale non numerico");
            }
            try
            {
                Convert.ToInt64(rec_sm.Substring(202, 9).Trim());
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Numero ore autorizzate non numerico");
            }
            // Currency of amounts must be E (either case) or 1.
            if (rec_sm.Substring(211, 1).ToUpper() != "E" && rec_sm.Substring(211, 1) != "1")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Valuta importi supporto errato");
            }
            try
            {
                int perc = Convert.ToInt32(rec_sm.Substring(212, 2).Trim());
                // Reduction percentage must be 0, 10, 20, 30 or 40.
                if (perc != 0 && perc != 10 && perc != 20 && perc != 30 && perc != 40)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Percentuale riduzione errata");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Percentuale riduzione non numerica");
            }
            try
            {
                // The last eighteen characters must be zeros; a record too short for them is
                // reported as under 240 bytes.
                if (rec_sm.Substring(220, 18) != "000000000000000000")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Filler rec.10 diverso da zeri");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Lunghezza record 10 inf.240 byte");
            }
        }

        /// <summary>
        /// Accepts only the 26 unaccented ASCII letters in either case, so accented letters fail
        /// the name and place checks that use it.
        /// </summary>
        private static bool lettera(char c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
        }

        /// <summary>
        /// Checks a worker record and sets qual, data_ass, data_ces and LOC_L, which the worker's
        /// records 30 and 40 and the final advisory depend on.
        /// </summary>
        public void ValidateWorkerRecord(string rec_sm, int num_rec)
        {
            err_data = 0;
            err_rec = 0;
            // Record 20 must follow a record 10 or a previous worker's last record 30, 40 or 50.
            if (old_tr != "10" && old_tr != "30" && old_tr != "40" && old_tr != "50")
            {
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Il tipo record 20 deve seguire un TR.10 o un TR.30 o un TR.40 o un TR.50");
                num_err++;
            }
            if (rec_sm.Length < 238)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Record anagrafico < 238 byte");
                // Padding only the local copy lets the checks below use fixed positions without
                // throwing.
                rec_sm = rec_sm.PadRight(238);
            }
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(2, 6).Trim()) != prog_20)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo individuale errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo individale non numerico");
            }
            // Surname and name in 8-39 must be split by exactly one '/'; more than two parts from
            // Split means two or more slashes.
            pos_barra = rec_sm.Substring(8, 32).IndexOf("/", 0, 32);
            if (pos_barra == -1)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Assente barra nel campo cognome/nome");
            }
            if (rec_sm.Substring(8, 32).Split('/').Length > 2)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Presente più di una barra nel campo cognome/nome");
            }
            if (rec_sm.Substring(8, 32).Trim().Length < 5)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Lunghezza cognome/nome inf.5");
            }
            if (rec_sm.Substring(40, 8).Trim().Length < 8)
            {
                data_app = "00/00/0000";
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data nascita assente/incompleta");
            }
            else
            {
                data_app = rec_sm.Substring(46, 2) + "/" + rec_sm.Substring(44, 2) + "/" + rec_sm.Substring(40, 4);
                try
                {
                    myDateTime = DateTime.Parse(data_app, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data nascita > data odierna");
                    }
                    // A birth date under 5500 days (about 15 years) before today is rejected.
                    if (oggi.Subtract(myDateTime).Days < 5500)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Beneficiario troppo giovane");
                    }
                }
                catch
                {
                    data_app = "00/00/0000";
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data nascita errata");
                }
            }
            if (rec_sm.Substring(48, 23).Trim().Length < 2)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Comune nascita assente/errato");
            }
            car_validi = true;
            // Birth comune may contain only letters, spaces, apostrophes and periods; a bad
            // character only warns.
            foreach (char c in rec_sm.Substring(48, 23).Trim())
            {
                if (!lettera(c) && c != ' ' && c != '\'' && c != '.' && car_validi)
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere non ammesso nel comune di nascita");
                    car_validi = false;
                }
            }
            if (rec_sm.Substring(71, 2).Trim().Length < 2 || rec_sm.Substring(71, 2) == "00")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Provincia nascita assente/errata");
            }
            car_validi = true;
            foreach (char c in rec_sm.Substring(71, 2).Trim())
            {
                if (!lettera(c) && car_validi)
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere non ammesso nella provincia di nascita");
                    car_validi = false;
                }
            }
            if (rec_sm.Substring(73, 1).ToUpper() != "M" && rec_sm.Substring(73, 1).ToUpper() != "F")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Sesso assente/errato");
            }
            if (rec_sm.Substring(74, 32).Trim().Length < 2)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Indirizzo residenza assente/errato");
            }
            try
            {
                Convert.ToInt32(rec_sm.Substring(106, 5).Trim());
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Cap residenza non numerico");
            }
            if (rec_sm.Substring(111, 23).Trim().Length < 2)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Comune residenza assente/errato");
            }
            car_validi = true;
            foreach (char c in rec_sm.Substring(111, 23).Trim())
            {
                if (!lettera(c) && c != ' ' && c != '\'' && c != '.' && car_validi)
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere non ammesso nel comune di residenza");
                    car_validi = false;
                }
            }
            if (rec_sm.Substring(134, 2).Trim().Length < 2 || rec_sm.Substring(134, 2) == "00")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Provincia residenza assente/errata");
            }
            car_validi = true;
            foreach (char c in rec_sm.Substring(134, 2).Trim())
            {
                if (!lettera(c) && car_validi)
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere non ammesso nella provincia di residenza");
                    car_validi = false;
                }
            }
            if (rec_sm.Substring(146, 16).Trim().Length < 16)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Codice fiscale assente/errato");
            }
            // The tax-code check needs the birth month, so it runs only when the birth date
            // parsed.
            if (data_app != "00/00/0000")
            {
                contr_cf(rec_sm.Substring(146, 16), data_app, rec_sm.Substring(73, 1));
            }
            qual = "1";
            if (rec_sm.Substring(162, 1) == " " || rec_sm.Substring(162, 1) == "0")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Qualifica lavoratore assente");
            }
            else
            {
                trovato = 0;
                // The match is case-sensitive because the field is compared before uppercasing, so
                // lowercase forms of the letters in the set are rejected.
                foreach (char c in "1O2YQWR78456")
                {
                    if (c.ToString() == rec_sm.Substring(162, 1))
                    {
                        trovato = 1;
                        qual = rec_sm.Substring(162, 1).ToUpper();
                    }
                }
                if (trovato == 0)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Qualifica lavoratore errata");
                }
            }
            if (rec_sm.Substring(166, 8).Trim().Length < 8)
            {
                data_ass = "00/00/0000";
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data assunzione assente/incompleta");
            }
            else
            {
                data_ass = rec_sm.Substring(172, 2) + "/" + rec_sm.Substring(170, 2) + "/" + rec_sm.Substring(166, 4);
                try
                {
                    myDateTime = DateTime.Parse(data_ass, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data assunzione > data odierna");
                    }
                    // A hire date less than 89 days before today is rejected.
                    if (oggi.Subtract(myDateTime).Days < 89)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data assunzione troppo troppo recente");
                    }
                }
                catch
                {
                    data_ass = "00/00/0000";
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data assunzione errata");
                }
            }
            data_ces = "00/00/0000";
            if (rec_sm.Substring(174, 8).Trim().Length < 8)
            {
                data_ces = "00/00/0000";
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data cessazione assente/incompleta");
            }
            else
            {
                // "00000000" means the worker has not left, and data_ces stays "00/00/0000".
                if (rec_sm.Substring(174, 8).Trim() != "00000000")
                {
                    data_ces = rec_sm.Substring(180, 2) + "/" + rec_sm.Substring(178, 2) + "/" + rec_sm.Substring(174, 4);
                    try
                    {
                        myDateTime = DateTime.Parse(data_ces, format);
                        if (myDateTime > oggi)
                        {
                            num_err++;
                            listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data cessazione > data odierna");
                        }
                    }
                    catch
                    {
                        data_ces = "00/00/0000";
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data cessazione errata");
                    }
                }
            }
            if (data_ass != "00/00/0000" && data_ces != "00/00/0000")
            {
                if (DateTime.Parse(data_ces, format) < DateTime.Parse(data_ass, format))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data cessazione anteriore data assunzione");
                }
            }
            // A cessation date must fall inside the company period held in ini_azi and fin_azi.
            if (data_ces != "00/00/0000" && data_ini != "00/00/0000")
            {
                if (DateTime.Parse(data_ces, format) < DateTime.Parse(ini_azi, format))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data cessazione anteriore inizio periodo integrato");
                }
            }
            if (data_ces != "00/00/0000" && data_fin != "00/00/0000")
            {
                if (DateTime.Parse(data_ces, format) > DateTime.Parse(fin_azi, format))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data cessazione successiva fine periodo integrato");
                }
            }
            try
            {
                // Union code 0 means none; any other value must be between 100 and 3500.
                int sind = Convert.ToInt32(rec_sm.Substring(182, 4));
                if (sind > 0 && (sind < 100 || sind > 3500))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Codice sindacato non valido");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Codice sindacato non numerico");
            }
            ammessi = "12345";
            // Split on a character absent from "12345" yields one part: '3' splits into two parts
            // and passes, 'X' gives one part and fails.
            if (ammessi.Split(Convert.ToChar(rec_sm.Substring(200, 1))).Length == 1)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Stato civile assente/errato");
            }
            if (rec_sm.Substring(201, 1).ToUpper() != "S" && rec_sm.Substring(201, 1).ToUpper() != "N")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Titolarità di pensione assente/errata");
            }
            ammessi = "12345";
            if (ammessi.Split(Convert.ToChar(rec_sm.Substring(202, 1))).Length == 1)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Titolo di studio assente/errato");
            }
            // Location A or L counts toward the cash advisory; C or T requires valid bank
            // coordinates, checked by contr_cin on 203-225.
            string loc = rec_sm.Substring(226, 1).ToUpper();
            if (loc == "A" || loc == "L")
            {
                LOC_L++;
            }
            if (loc != "A" && loc != "L" && loc != "C" && loc != "T")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Localizzazione pagamento assente/errata");
            }
            try
            {
                string stato = rec_sm.Substring(230, 2).ToUpper();
                if (stato != "IT" && stato != "00" && stato != "  ")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Stato IBAN errato");
                }
            }
            catch
            {
            }
            if (loc == "C" || loc == "T")
            {
                contr_cin(rec_sm.Substring(203, 23), "IT", "00");
            }
            num_ci = 0;
            // Counts characters above code 122 in 8-136, which include '{', '|', '}', '~' and
            // accented letters; their presence only warns.
            foreach (char c in rec_sm.Substring(8, 129))
            {
                valchar = Convert.ToInt32(c);
                if (valchar > 122)
                {
                    num_ci++;
                }
            }
            if (num_ci > 0)
            {
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Presenza di carattere non ammesso nei dati anagrafici");
            }
        }

        /// <summary>
        /// Checks a TFR record for the current worker, adds its amounts to the company totals and
        /// validates up to two withholding-account groups.
        /// </summary>
        public void ValidateTfrRecord(string rec_sm, int num_rec)
        {
            err_data = 0;
            err_rec = 0;
            // Record 30 must come right after its worker's record 20.
            if (old_tr != "20")
            {
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Il tipo record 30 deve seguire un TR.20");
                num_err++;
            }
            dati_tfr = new char[] { '0', '0', '0', '0' };
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(2, 6).Trim()) != prog_20)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo individuale errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo individale non numerico");
            }
            // Thirty-two zeros at 8-39 mean no TFR data; any other content is an error after a
            // fixed cutoff date, and its parts are still checked and totalled.
            if (rec_sm.Substring(8, 32) != "00000000000000000000000000000000")
            {
                if (oggi > Convert.ToDateTime("2016-08-01"))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Dati TFR non ammessi: Msg.INPS n.2800 del 23/06/2016");
                }
                string ini_tfr = "00/00/0000";
                string fin_tfr = "00/00/0000";
                if (rec_sm.Substring(8, 8).Trim().Length < 8)
                {
                    ini_tfr = "00/00/0000";
                }
                else if (rec_sm.Substring(8, 8).Trim() != "00000000")
                {
                    ini_tfr = rec_sm.Substring(14, 2) + "/" + rec_sm.Substring(12, 2) + "/" + rec_sm.Substring(8, 4);
                    // Each part that is present sets its flag, so stato_tfr below becomes "1111"
                    // only when dates, amount and tax are all present.
                    dati_tfr[0] = '1';
                    try
                    {
                        myDateTime = DateTime.Parse(ini_tfr, format);
                        if (myDateTime > oggi)
                        {
                            num_err++;
                            listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data inizio TFR magg. data odierna");
                        }
                    }
                    catch
                    {
                        ini_tfr = "00/00/0000";
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data inizio TFR errata");
                    }
                }
                fin_tfr = "00/00/0000";
                if (rec_sm.Substring(16, 8).Trim().Length < 8)
                {
                    fin_tfr = "00/00/0000";
                }
                else if (rec_sm.Substring(16, 8).Trim() != "00000000")
                {
                    fin_tfr = rec_sm.Substring(22, 2) + "/" + rec_sm.Substring(20, 2) + "/" + rec_sm.Substring(16, 4);
                    dati_tfr[1] = '1';
                    try
                    {
                        myDateTime = DateTime.Parse(fin_tfr, format);
                        if (myDateTime > oggi)
                        {
                            num_err++;
                            listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data fine TFR magg. data odierna");
                        }
                    }
                    catch
                    {
                        fin_tfr = "00/00/0000";
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data fine TFR magg. errata");
                    }
                }
                if (ini_tfr != "00/00/0000" && fin_tfr != "00/00/0000")
                {
                    if (DateTime.Parse(fin_tfr, format) < DateTime.Parse(ini_tfr, format))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data fine TFR anteriore data inizio TFR");
                    }
                }
                if (fin_tfr != "00/00/0000" && ini_tfr != "00/00/0000")
                {
                    if (DateTime.Parse(fin_tfr, format) < DateTime.Parse(ini_tfr, format))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data fine TFR anteriore data inizio TFR");
                    }
                }
                if (fin_tfr != "00/00/0000" && data_fin != "00/00/0000")
                {
                    if (DateTime.Parse(fin_tfr, format) > DateTime.Parse(fin_azi, format))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data fine tfr maggiore data cessazione");
                    }
                }
                try
                {
                    // Amount and tax add to the company totals that record 80 must match.
                    int imp_tfr = Convert.ToInt32(rec_sm.Substring(24, 8).Trim());
                    dati_tfr[2] = '1';
                    tfr_azi += imp_tfr;
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Importo TFR non numerico");
                }
                try
                {
                    int imposta_tfr = Convert.ToInt32(rec_sm.Substring(32, 8).Trim());
                    dati_tfr[3] = '1';
                    itfr_azi += imposta_tfr;
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Importo imposta su TFR non numerico");
                }
            }
            string stato_tfr = new string(dati_tfr);
            // TFR data requires a cessation date in the worker record.
            if (data_ces == "00/00/0000" && stato_tfr != "0000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data cessazione assente");
            }
            if (stato_tfr != "0000" && stato_tfr != "1111")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Dati TFR incompleti");
            }
            if (rec_sm.Substring(40, 24) != "000000000000000000000000")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - 1° filler rec.30 diverso da zeri");
            }
            if (rec_sm.Substring(64, 16) != "0000000000000000" && rec_sm.Substring(64, 16) != "       00000000 " && rec_sm.Substring(64, 16) != "                ")
            {
                if (!conto_valido(rec_sm.Substring(64, 7)))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - 1° conto trattenute assente/errato");
                }
                try
                {
                    if (Convert.ToInt32(rec_sm.Substring(71, 8).Trim()) == 0)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Importo 1° conto trattenute assente");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Importo 1° conto trattenute non numerico");
                }
                if (rec_sm.Substring(79, 1) != "I" && rec_sm.Substring(79, 1) != "N")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Tipo 1° conto trattenute errato");
                }
            }
            if (rec_sm.Substring(80, 16) != "0000000000000000" && rec_sm.Substring(80, 16) != "       00000000 " && rec_sm.Substring(80, 16) != "                ")
            {
                if (!conto_valido(rec_sm.Substring(80, 7)))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - 2° conto trattenute assente/errato");
                }
                try
                {
                    if (Convert.ToInt32(rec_sm.Substring(87, 8).Trim()) == 0)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Importo 2° conto trattenute assente");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Importo 2° conto trattenute non numerico");
                }
                if (rec_sm.Substring(95, 1) != "I" && rec_sm.Substring(95, 1) != "N")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Tipo 2° conto trattenute errato");
                }
                if (r30_lav > 1)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Ammesso un solo tipo rec.30 per lavoratore");
                }
            }
        }

        /// <summary>
        /// Steps through strconti seven characters at a time from 0 to 161, covering all 24 codes,
        /// and returns true on an exact match.
        /// </summary>
        private bool conto_valido(string conto)
        {
            for (int pos = 0; pos < 162; pos += 7)
            {
                if (strconti.Substring(pos, 7) == conto)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks one monthly record against the worker's schedule: it rebuilds the month tables
        /// through ore_set when the schedule, qualifica or period changed, then checks each week's
        /// hours against the capacity and accreditability that ore_set computed.
        /// </summary>
        public void ValidateMonthlyRecord(string rec_sm, int num_rec)
        {
            err_data = 0;
            err_rec = 0;
            mens_am = "";
            // Record 40 must follow its worker's record 20, 30 or another record 40.
            if (old_tr != "20" && old_tr != "30" && old_tr != "40")
            {
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Il tipo record 40 deve seguire un TR.20 o un TR.30 o un TR.40");
                num_err++;
            }
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(2, 6).Trim()) != prog_20)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo individuale errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo individale non numerico");
            }
            try
            {
                // Months of a worker must be numbered 1, 2, 3 in arrival order.
                if (Convert.ToInt32(rec_sm.Substring(8, 2).Trim()) != prog_mc + 1)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo mensilita' errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo mensilita' non numerico");
            }
            try
            {
                // Month is padded to two digits: 3 gives "03".Substring(0, 2) = "03", and 11 gives
                // "011".Substring(1, 2) = "11". A period from March to May thus yields ini_am
                // yyyy03 and fin_am yyyy05.
                fin_am = DateTime.Parse(data_fin, format).Year.ToString() + ("0" + DateTime.Parse(data_fin, format).Month.ToString()).Substring(DateTime.Parse(data_fin, format).Month.ToString().Length - 1, 2);
                ini_am = DateTime.Parse(data_ini, format).Year.ToString() + ("0" + DateTime.Parse(data_ini, format).Month.ToString()).Substring(DateTime.Parse(data_ini, format).Month.ToString().Length - 1, 2);
            }
            catch
            {
                // With an unusable period, both bounds become "000000", so every claimed month
                // falls outside the range and is reported.
                fin_am = "000000";
                ini_am = "000000";
            }
            try
            {
                Convert.ToInt32(rec_sm.Substring(10, 4).Trim());
                mens_am = rec_sm.Substring(10, 4);
                // Year of the month must be between 1975 and the year of the period end.
                if (Convert.ToInt32(rec_sm.Substring(10, 4).Trim()) < 1975 || Convert.ToInt32(rec_sm.Substring(10, 4).Trim()) > DateTime.Parse(data_fin, format).Year)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Anno mensilita' assente/errato");
                }
            }
            catch
            {
                mens_am = "0000";
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Anno mensilita' non numerico");
            }
            try
            {
                int mese = Convert.ToInt32(rec_sm.Substring(14, 2).Trim());
                mens_am += rec_sm.Substring(14, 2);
                if (mese < 1 || mese > 12)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Mese mensilita' errato");
                }
            }
            catch
            {
                num_err++;
                mens_am += "00";
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Mese mensilita' non numerico");
            }
            // The month claimed in 10-15 must lie between the first and last month of the period.
            if (Convert.ToInt32(mens_am) < Convert.ToInt32(ini_am) || Convert.ToInt32(mens_am) > Convert.ToInt32(fin_am))
            {
                num_err++;
                mens_am += "00";
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Mensilita' " + mens_am.Substring(4, 2) + "/" + mens_am.Substring(0, 4) + " non compresa nel periodo");
            }
            try
            {
                // Own schedule of the record: weekly hours at 96 (at most 4000), days at 100 (at
                // most 6) and code at 168, with blank treated as "00".
                or_40 = Convert.ToInt32(rec_sm.Substring(96, 4)).ToString();
                if (Convert.ToInt32(rec_sm.Substring(96, 4)) > 4000)
                {
                    err_or = 1;
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo orario di lavoro errato");
                }
                gg_40 = Convert.ToInt16(rec_sm.Substring(100, 1)).ToString();
                if (Convert.ToInt32(rec_sm.Substring(100, 1)) > 6)
                {
                    err_or = 1;
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo giornate di lavoro errato");
                }
                if (rec_sm.Substring(168, 2) != "  ")
                {
                    co_40 = Convert.ToInt16(rec_sm.Substring(168, 2)).ToString();
                    orario = rec_sm.Substring(96, 4) + rec_sm.Substring(100, 1) + rec_sm.Substring(168, 2);
                }
                else
                {
                    co_40 = "00";
                    orario = rec_sm.Substring(96, 4) + rec_sm.Substring(100, 1) + "00";
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Dati orario rec.40 non numerici");
                orario = "";
            }
            // A record schedule other than all zeros must exist in the schedule table; an unknown
            // one is cleared.
            if (orario != "0000000")
            {
                pr = 0;
                trovato = 0;
                while (pr < num_or && trovato == 0)
                {
                    pr++;
                    if (orario == rec_or[pr].Substring(0, 7))
                    {
                        trovato = 1;
                    }
                }
                if (trovato == 0)
                {
                    num_err++;
                    orario = "";
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Orario lavoro rec_40 non presente in tabella");
                }
            }
            // Without its own schedule, the record takes the company schedule: operai for
            // qualifica 1, O or W, impiegati for any other.
            if (orario == "" || orario == "0000000")
            {
                if (qual == "1" || qual == "O" || qual == "W")
                {
                    orario = or_ope;
                }
                else
                {
                    orario = or_imp;
                }
            }
            err_data = 0;
            ini_40 = "00/00/0000";
            fin_40 = "00/00/0000";
            // Optional own start (117) and end (125) narrow the period used for the tables, unless
            // rejected with err_data 2.
            if (rec_sm.Substring(117, 8) != "00000000")
            {
                string data_rec = rec_sm.Substring(123, 2) + "/" + rec_sm.Substring(121, 2) + "/" + rec_sm.Substring(117, 4);
                ini_40 = data_rec;
                try
                {
                    myDateTime = DateTime.Parse(ini_40, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data inizio periodo rec.40 > data odierna");
                        err_data = 1;
                    }
                    if (myDateTime < DateTime.Parse(ini_azi, format))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data inizio periodo rec.40 < inizio periodo");
                        err_data = 1;
                    }
                }
                catch
                {
                    ini_40 = "00/00/0000";
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data inizio periodo rec.40 errata");
                    err_data = 2;
                }
                if (err_data != 2)
                {
                    data_ini = data_rec;
                }
            }
            if (rec_sm.Substring(125, 8) != "00000000")
            {
                string data_rec = rec_sm.Substring(131, 2) + "/" + rec_sm.Substring(129, 2) + "/" + rec_sm.Substring(125, 4);
                fin_40 = data_rec;
                try
                {
                    myDateTime = DateTime.Parse(fin_40, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data fine periodo rec.40 > data odierna");
                        err_data = 2;
                    }
                    if (myDateTime > DateTime.Parse(fin_azi, format))
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data fine periodo rec.40 > fine periodo");
                        err_data = 2;
                    }
                }
                catch
                {
                    fin_40 = "00/00/0000";
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data fine periodo rec.40 errata");
                    err_data = 2;
                }
                if (err_data != 2)
                {
                    data_fin = data_rec;
                }
            }
            // An inverted own range sets err_data 3, which skips the weekly-hour checks.
            if (ini_40 != "00/00/0000" && fin_40 != "00/00/0000" && err_data == 0)
            {
                if (DateTime.Parse(ini_40, format) > DateTime.Parse(fin_40, format))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data inizio periodo rec.40 > fine periodo rec.40");
                    err_data = 3;
                }
            }
            // Rebuilding only on a change keeps the tables from the previous call when consecutive
            // months share schedule, qualifica and period.
            if (orario != old_codora || qual != old_qual || old_ini != data_ini || old_fin != data_fin)
            {
                if (err_data == 0 && data_ini != "00/00/0000" && data_fin != "00/00/0000")
                {
                    lung_per = DateTime.Parse(data_fin, format) - DateTime.Parse(data_ini, format);
                    gg_per = lung_per.Days;
                    if (gg_per > 366)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Periodo di riferimento troppo lungo");
                        err_data = 1;
                    }
                    else
                    {
                        ore_set(orario, data_ini, data_fin, qual);
                    }
                }
                else
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Impossibile generare la tabella mensilità");
                    err_data = 3;
                }
            }
            if (err_data != 3)
            {
                ind_mens = 1;
                try
                {
                    // A month absent from tblmens runs the index to 36, past the last slot, and
                    // the exception is reported by the catch below as a month outside the period.
                    while (ind_mens <= 36 && tblmens[ind_mens] != mens_am)
                    {
                        ind_mens++;
                    }
                    string tipo_int = rec_sm.Substring(16, 1);
                    // Integration type must be 0, 3, 4 or 6; type 4 is the only one allowed with
                    // no hours.
                    if (tipo_int != "0" && tipo_int != "3" && tipo_int != "4" && tipo_int != "6")
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Tipo integrazione assente/errato");
                    }
                    ore_mens = 0m;
                    for (int sett = 1; sett <= 6; sett++)
                    {
                        // Week n has its accreditation flag at 12+5n and hours at 13+5n: week 1
                        // uses 17 and 18-21, week 6 uses 42 and 43-46.
                        acc_s = rec_sm.Substring(12 + 5 * sett, 1).ToUpper();
                        if (acc_s != "0" && acc_s != "1" && acc_s != "S" && acc_s != "N")
                        {
                            num_err++;
                            listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo accredito sett." + sett + " errato");
                        }
                        // A week marked N in tblaccr may carry an accreditation only when its
                        // hours equal the schedule's weekly hours, the first four characters of
                        // the key.
                        if ((acc_s == "1" || acc_s == "S") && tblaccr[ind_mens].Substring(sett - 1, 1) == "N" && rec_sm.Substring(13 + 5 * sett, 4).Trim() != orario.Substring(0, 4))
                        {
                            num_err++;
                            listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Settimana " + sett + " non accreditabile");
                        }
                        try
                        {
                            // Hours are in hundredths: "3250" becomes 32,50, which must not exceed
                            // that week's capacity in oresett.
                            ore_s = Convert.ToInt32(rec_sm.Substring(13 + 5 * sett, 4).Trim()) / 100m;
                            ore_mens += ore_s;
                            if (ore_s > oresett[ind_mens, sett])
                            {
                                num_err++;
                                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - N.ore Sett. " + sett + " Mens." + mens_am.Substring(4, 2) + "/" + mens_am.Substring(0, 4) + " > capienza orario");
                            }
                        }
                        catch
                        {
                            num_err++;
                            listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - N.ore Sett. " + sett + " non numerico");
                        }
                    }
                    if (ore_mens == 0m && tipo_int != "4")
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Mensilità priva di ore");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Impossibile controllo ore per mensilità fuori periodo");
                }
                // Month hours go back to hundredths for the company total compared by record 80.
                ore_azi += Convert.ToInt32(ore_mens * 100);
            }
            try
            {
                // Hourly pay above 9900 or equal to zero only warns.
                int retr = Convert.ToInt32(rec_sm.Substring(47, 5));
                if (retr > 9900)
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Retribuzione oraria > massimo ammesso");
                }
                if (retr == 0)
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Retribuzione oraria assente");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Retribuzione oraria azienda non numerica");
            }
            try
            {
                Convert.ToInt32(rec_sm.Substring(52, 4));
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Retribuzione oraria azienda non numerica");
            }
            try
            {
                Convert.ToInt32(rec_sm.Substring(56, 2));
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo numero figli non numerico");
            }
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(58, 1)) > 1)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo coniuge errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo coniuge non numerico");
            }
            try
            {
                Convert.ToInt32(rec_sm.Substring(59, 1));
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo ascendenti non numerico");
            }
            try
            {
                // ANF amounts add to the company total compared by record 80.
                anf_azi += Convert.ToInt32(rec_sm.Substring(60, 7));
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo importo ANF non numerico");
            }
            try
            {
                // Count of children with MANF and both MANF amounts must be zero, as must the tax
                // deductions at 90-95.
                if (Convert.ToInt32(rec_sm.Substring(67, 2)) > 0)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo numero figli con MANF errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo numero figli con MANF non numerico");
            }
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(69, 7)) > 0)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo importo MANF_1 errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo importo MANF_1 non numerico");
            }
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(76, 7)) > 0)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo importo MANF_2 errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo importo MANF_2 non numerico");
            }
            try
            {
                // Pension withholding adds to the same total that record 50 feeds.
                tpen_azi += Convert.ToInt32(rec_sm.Substring(83, 7));
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo importo tratt.su pensione non numerico");
            }
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(90, 6)) > 0)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo detrazioni d'imposta errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo detrazioni d'imposta non numerico");
            }
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(101, 8)) == 0)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo retribuzione mensile = 0");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo retribuzione mensile non numerico");
            }
            if (rec_sm.Substring(109, 1).ToUpper() != "S" && rec_sm.Substring(109, 1).ToUpper() != "N")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo partecipazione LSU assente/errato");
            }
            string perc_rid = rec_sm.Substring(110, 1).ToUpper();
            if (perc_rid != "0" && perc_rid != "1" && perc_rid != "2" && perc_rid != "3" && perc_rid != "4")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo percentuale di riduzione assente/errato");
            }
            try
            {
                int sind = Convert.ToInt32(rec_sm.Substring(111, 4));
                if (sind > 0 && (sind < 100 || sind > 3500))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Codice sindacato  rec.40 non valido");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Codice sindacato  rec.40 non numerico");
            }
            // Without its own dates, the record covers the whole claimed month: month 02 of a leap
            // year gives 01/02 to 29/02.
            if (ini_40 == "00/00/0000")
            {
                ini_40 = "01/" + rec_sm.Substring(14, 2) + "/" + rec_sm.Substring(10, 4);
            }
            if (fin_40 == "00/00/0000")
            {
                try
                {
                    fin_40 = DateTime.DaysInMonth(Convert.ToInt16(rec_sm.Substring(10, 4)), Convert.ToInt16(rec_sm.Substring(14, 2))) + "/" + rec_sm.Substring(14, 2) + "/" + rec_sm.Substring(10, 4);
                }
                catch
                {
                    fin_40 = "00/00/0000";
                }
            }
            try
            {
                gg_fisc = Convert.ToInt32(rec_sm.Substring(115, 2));
                // Fiscal days cannot exceed the days in that range, counting both ends, so a
                // 30-day month allows at most 30.
                if (gg_fisc > 0 && gg_fisc > DateTime.Parse(fin_40, format).Subtract(DateTime.Parse(ini_40, format)).Days + 1)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Numero giornate fiscali non valido");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Numero giornate fiscali non numerico");
                gg_fisc = 0;
            }
            if (rec_sm.Substring(133, 8) != "00000000")
            {
                data_app = rec_sm.Substring(139, 2) + "/" + rec_sm.Substring(137, 2) + "/" + rec_sm.Substring(133, 4);
                try
                {
                    myDateTime = DateTime.Parse(data_app, format);
                    if (myDateTime > oggi)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data decorrenza detrazioni > data odierna");
                    }
                    // The deduction start date must be in the current calendar year and not after
                    // today.
                    if (myDateTime.Year != oggi.Year)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Anno data decorrenza detrazioni errato");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data decorrenza detrazioni errata");
                }
            }
            else
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Data decorrenza detrazioni assente");
            }
            string det_art11 = rec_sm.Substring(141, 1).ToUpper();
            string det_coniuge = rec_sm.Substring(142, 1).ToUpper();
            string det_figlio = rec_sm.Substring(143, 1).ToUpper();
            if (det_art11 != "S" && det_art11 != "N")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo detrazioni art.11 errato");
            }
            if (det_art11 == "S" && gg_fisc == 0)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Richiesta detrazioni art.11 con giornate prestazione = 0");
            }
            if (det_coniuge != "S" && det_coniuge != "N")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo detrazioni coniuge errato");
            }
            if (det_figlio != "S" && det_figlio != "N")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo detrazioni 1° figlio errato");
            }
            // Spouse deductions and first-child deductions cannot both be S, and art.11 deductions
            // require fiscal days above zero.
            if (det_coniuge == "S" && det_figlio == "S")
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Detrazioni per coniuge e detrazioni 1° figlio non ammesse insieme");
            }
            // Four six-character family groups starting at 144, 150, 156 and 162.
            controlla_familiari(rec_sm, num_rec, 144, "figli < 3 anni");
            controlla_familiari(rec_sm, num_rec, 150, "figli => 3 anni");
            controlla_familiari(rec_sm, num_rec, 156, "figli disabili");
            controlla_familiari(rec_sm, num_rec, 162, "altri fam.");
            // More than six records 40 for one worker is an error, reported on the seventh and on
            // each one after it.
            if (r40_lav > 6)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Ammessi massimo 6 tipi rec.40 per lavoratore");
            }
            try
            {
                // Positions 170-207 must be blank; a record too short for them is reported as
                // under 240 bytes.
                if (rec_sm.Substring(170, 38).Trim() != "")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - " + cognono + " - Filler rec.40 diverso da spazi");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - " + cognono + " - Lunghezza record 40 inf.240 byte");
            }
        }

        // numero al 100%, numero a percentuale e percentuale di un gruppo di familiari del record 40
        private void controlla_familiari(string rec_sm, int num_rec, int inizio, string desc)
        {
            // A group holds the count of relatives at 100% (2 digits), the count at a percentage
            // (2 digits) and that percentage, which must be 0 or 50.
            try
            {
                Convert.ToInt16(rec_sm.Substring(inizio, 2));
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo numero " + desc + " al 100% non numerico");
            }
            try
            {
                Convert.ToInt16(rec_sm.Substring(inizio + 2, 2));
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo numero " + desc + " a perc. non numerico");
            }
            try
            {
                short perc = Convert.ToInt16(rec_sm.Substring(inizio + 4, 2));
                if (perc != 0 && perc != 50)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Perc. " + desc + " a perc. diverso da 50%");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Campo perc. " + desc + " a perc. non numerico");
            }
        }

        /// <summary>
        /// Checks the four extra-month groups of a record 50 and adds their pension withholdings to
        /// the company total.
        /// </summary>
        public void ValidateExtraMonthRecord(string rec_sm, int num_rec)
        {
            err_data = 0;
            err_rec = 0;
            mens_am = "";
            // Record 50 must follow its worker's record 20, 30 or 40.
            if (old_tr != "20" && old_tr != "30" && old_tr != "40")
            {
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Il tipo record 50 deve seguire un TR.20 o un TR.30 o un TR.40");
                num_err++;
            }
            try
            {
                if (Convert.ToInt32(rec_sm.Substring(2, 6).Trim()) != prog_20)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo individuale rec.50 errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Progressivo individale rec.50 non numerico");
            }
            // Fixed cutoff date: extra-month periods after it are rejected.
            DateTime limite = DateTime.Parse("30/06/2015", format);
            for (ciclo_ma = 1; ciclo_ma < 5; ciclo_ma++)
            {
                string rif = prefisso(num_rec) + " - " + cognono;
                flag_ma = "";
                // Groups are 57 characters long, at offsets 8, 65, 122 and 179, so the last one
                // ends at 235, just before the filler at 236.
                prog_ma = 8 + (ciclo_ma - 1) * 57;
                // Each filled subfield adds its digit (1 start, 2 end, 3 year-month, 4 hours, 5
                // flag, 6 rate), so a complete group gives "123456".
                if (rec_sm.Substring(prog_ma, 8) != "00000000" && rec_sm.Substring(prog_ma, 8) != "        ")
                {
                    flag_ma = "1";
                }
                if (rec_sm.Substring(prog_ma + 8, 8) != "00000000" && rec_sm.Substring(prog_ma + 8, 8) != "        ")
                {
                    flag_ma += "2";
                }
                if (rec_sm.Substring(prog_ma + 16, 6) != "000000" && rec_sm.Substring(prog_ma + 16, 6) != "      ")
                {
                    flag_ma += "3";
                }
                if (rec_sm.Substring(prog_ma + 22, 6) != "000000" && rec_sm.Substring(prog_ma + 22, 6) != "      ")
                {
                    flag_ma += "4";
                }
                if (rec_sm.Substring(prog_ma + 28, 1) != "0")
                {
                    flag_ma += "5";
                }
                if (rec_sm.Substring(prog_ma + 29, 4) != "0000" && rec_sm.Substring(prog_ma + 29, 4) != "    ")
                {
                    flag_ma += "6";
                }
                // A group that is empty, or has only the flag at offset 28 set, is skipped; any
                // other partial group is reported and then checked field by field.
                if (flag_ma != "" && flag_ma != "5")
                {
                    if (flag_ma != "123456" && flag_ma != "5")
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " - Assente 1 o piu' dati mens.agg. " + ciclo_ma);
                    }
                    err_data = 0;
                    ini_50 = rec_sm.Substring(prog_ma + 6, 2) + "/" + rec_sm.Substring(prog_ma + 4, 2) + "/" + rec_sm.Substring(prog_ma, 4);
                    try
                    {
                        myDateTime = DateTime.Parse(ini_50, format);
                        if (myDateTime > limite)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " - Data inizio periodo m.a. " + ciclo_ma + " > 30/06/2015 (msg.3446)");
                            err_data = 1;
                        }
                        if (myDateTime > oggi)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " - Data fine periodo m.a. " + ciclo_ma + " > data odierna");
                            err_data = 1;
                        }
                        if (myDateTime > oggi)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " - Data inizio periodo m.a. " + ciclo_ma + " > data odierna");
                            err_data = 1;
                        }
                    }
                    catch
                    {
                        ini_50 = "00/00/0000";
                        num_err++;
                        listBox1.Items.Add(rif + " - Data inizio periodo m.a. " + ciclo_ma + " errata");
                        err_data = 2;
                    }
                    fin_50 = rec_sm.Substring(prog_ma + 14, 2) + "/" + rec_sm.Substring(prog_ma + 12, 2) + "/" + rec_sm.Substring(prog_ma + 8, 4);
                    try
                    {
                        myDateTime = DateTime.Parse(fin_50, format);
                        if (myDateTime > limite)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " - Data fine periodo m.a. " + ciclo_ma + " > 30/06/2015 (msg.3446)");
                            err_data = 1;
                        }
                        if (myDateTime > oggi)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " - Data fine periodo m.a. " + ciclo_ma + " > data odierna");
                            err_data = 1;
                        }
                    }
                    catch
                    {
                        ini_50 = "00/00/0000";
                        num_err++;
                        listBox1.Items.Add(rif + " - Data fine periodo m.a. " + ciclo_ma + " errata");
                        err_data = 2;
                    }
                    try
                    {
                        Convert.ToInt32(rec_sm.Substring(prog_ma + 16, 4).Trim());
                    }
                    catch
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " -  Anno m.a. " + ciclo_ma + "  non numerico");
                    }
                    try
                    {
                        Convert.ToInt32(rec_sm.Substring(prog_ma + 20, 2).Trim());
                        int mens_agg = Convert.ToInt32(rec_sm.Substring(prog_ma + 20, 2));
                        // The extra month must be 13 or 14.
                        if (mens_agg < 13 || mens_agg > 14)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " - Mens.agg. " + ciclo_ma + " errata");
                        }
                    }
                    catch
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + "  non numerica");
                    }
                    try
                    {
                        if (Convert.ToInt32(rec_sm.Substring(prog_ma + 22, 6).Trim()) == 0)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " assente numero ore");
                        }
                    }
                    catch
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " numero ore non numerico");
                    }
                    try
                    {
                        if (Convert.ToInt32(rec_sm.Substring(prog_ma + 29, 4).Trim()) == 0)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " assente rateo orario");
                        }
                    }
                    catch
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " rateo orario non numerico");
                    }
                    try
                    {
                        Convert.ToInt32(rec_sm.Substring(prog_ma + 33, 4).Trim());
                    }
                    catch
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " rateo orario azienda non numerico");
                    }
                    try
                    {
                        // The amount at offset 37 must be zero.
                        if (Convert.ToInt32(rec_sm.Substring(prog_ma + 37, 8).Trim()) != 0)
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " importo non ammesso");
                        }
                    }
                    catch
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " importo non numerico");
                    }
                    try
                    {
                        tpen_azi += Convert.ToInt32(rec_sm.Substring(prog_ma + 45, 8).Trim());
                    }
                    catch
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " trattenuta ai pensionati non numerico");
                    }
                    try
                    {
                        int sind = Convert.ToInt32(rec_sm.Substring(prog_ma + 53, 4));
                        if (sind > 0 && (sind < 100 || sind > 3500))
                        {
                            num_err++;
                            listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " codice sindacato non valido");
                        }
                    }
                    catch
                    {
                        num_err++;
                        listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " codice sindacato non numerico");
                    }
                }
                // Start year, end year and year of the extra month must agree whenever the fields
                // are present.
                string anno_ini = rec_sm.Substring(prog_ma, 4);
                string anno_fin = rec_sm.Substring(prog_ma + 8, 4);
                string anno_mens = rec_sm.Substring(prog_ma + 16, 4);
                if (anno_ini != "00000000" && anno_ini != "    " && anno_fin != "00000000" && anno_fin != "    " && anno_ini != anno_fin)
                {
                    num_err++;
                    listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " anno inizio diverso da anno fine periodo");
                }
                if (anno_ini != "00000000" && anno_ini != "    " && anno_mens != "00000000" && anno_mens != "    " && anno_ini != anno_mens)
                {
                    num_err++;
                    listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " anno inizio periodo diverso da anno mensilita'");
                }
                if (anno_fin != "00000000" && anno_fin != "    " && anno_mens != "00000000" && anno_mens != "    " && anno_fin != anno_mens)
                {
                    num_err++;
                    listBox1.Items.Add(rif + " -  Mens.agg. " + ciclo_ma + " anno fine periodo diverso da anno mensilita'");
                }
            }
            // More than one record 50 per worker is an error.
            if (r50_lav > 1)
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Ammesso un solo tipo rec.50 per lavoratore");
            }
            try
            {
                // The last two characters must be blanks or zeros.
                if (rec_sm.Substring(236, 2) != "  " && rec_sm.Substring(236, 2) != "00")
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Filler rec.50 diverso da spazi");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Lunghezza record 50 inf.240 byte");
            }
        }

        public void ValidateRecord70(string rec_sm, int num_rec)
        {
        }

        /// <summary>
        /// Checks the company totals record against the counters and sums gathered since the
        /// company's record 10.
        /// </summary>
        public void ValidateTotalsRecord(string rec_sm, int num_rec)
        {
            // Record 80 must close a worker's records, so it follows a record 30, 40 or 50.
            if (old_tr != "30" && old_tr != "40" && old_tr != "50")
            {
                listBox1.Items.Add(prefisso(num_rec) + " - Il tipo record 80 deve seguire un TR.30 o un TR.40 o un TR.50");
                num_err++;
            }
            controlla_totale(rec_sm, num_rec, 2, 6, lav_azi, "Numero lavoratori diverso da num. records 20", "Totale lavoratori non numerico");
            try
            {
                int ore_tot = Convert.ToInt32(rec_sm.Substring(8, 8).Trim());
                // Hours are in hundredths: "00012345" gives ore_tot 12345 and ore_80 "123,45".
                ore_80 = Convert.ToInt32(rec_sm.Substring(8, 6).Trim()).ToString() + "," + rec_sm.Substring(14, 2);
                if (ore_tot != ore_azi)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Numero ore diverso da ore records 40");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Totale ore non numerico");
            }
            // Each total is compared with its running sum; the four fields at 66-105 must be zero.
            controlla_totale(rec_sm, num_rec, 16, 10, anf_azi, "Importo ANF diverso ad ANF records 40", "Totale imp.ANF non numerico");
            controlla_totale(rec_sm, num_rec, 26, 10, manf_azi, "Importo MANF diverso ad MANF records 40", "Totale imp.MANF non numerico");
            controlla_totale(rec_sm, num_rec, 36, 10, tfr_azi, "Importo TFR diverso ad TFR records 30", "Totale imp.TFR non numerico");
            controlla_totale(rec_sm, num_rec, 46, 10, itfr_azi, "Importo imposta TFR diverso ad imposta records 30", "Totale imposta su TFR non numerico");
            controlla_totale(rec_sm, num_rec, 56, 10, tpen_azi, "Importo tratt. su pensione diverso ad importo records 40 e 50", "Totale tratt. su pensione non numerico");
            controlla_totale(rec_sm, num_rec, 66, 10, 0, "Primo filler rec.80 divero da 0", "Primo filler rec.80 non numerico");
            controlla_totale(rec_sm, num_rec, 76, 10, 0, "Secondo filler rec.80 divero da 0", "Secondo filler rec.80 non numerico");
            controlla_totale(rec_sm, num_rec, 86, 10, 0, "Terzo filler rec.80 divero da 0", "Terzo filler rec.80 non numerico");
            controlla_totale(rec_sm, num_rec, 96, 10, 0, "Quarto filler rec.80 divero da 0", "Quarto filler rec.80 non numerico");
            controlla_totale(rec_sm, num_rec, 106, 8, ore_cong, "Numero ore conguagliate diverso da ore records 60", "Totale ore conguagliate non numerico");
            controlla_totale(rec_sm, num_rec, 114, 10, imp_cong, "Importo conguagliato diverso da importo records 60", "Totale importo conguagliato non numerico");
        }

        /// <summary>
        /// Checks the footer: delivery office code and the declared count of each record type from
        /// 10 to 80.
        /// </summary>
        public void ValidateFooterRecord(string rec_sm, int num_rec)
        {
            err_rec = 0;
            // Record 90 must come right after a record 80.
            if (old_tr != "80")
            {
                listBox1.Items.Add(prefisso(num_rec) + " - Il tipo record 90 deve seguire un TR.80 !");
                num_err++;
            }
            try
            {
                int sede = Convert.ToInt32(rec_sm.Substring(2, 4).Trim());
                if (sede < 100 || sede > 9500)
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - Sede di consegna del file assente/errata");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - Sede di consegna del file non numerica");
            }
            int[] conteggi = { num_10, num_20, num_30, num_40, num_50, num_60, num_70, num_80 };
            for (int t = 0; t < conteggi.Length; t++)
            {
                string tipo = ((t + 1) * 10).ToString();
                // Seven-digit counts for types 10 to 80 at offsets 6, 13, 20 and so on up to 55,
                // each compared with the count of that type in the file.
                controlla_totale(rec_sm, num_rec, 6 + t * 7, 7, conteggi[t],
                    "Numero rec." + tipo + " diverso da rec." + tipo + " presenti nel file",
                    "Numero tipi record " + tipo + " non numerico");
            }
        }

        /// <summary>
        /// Checks a 16-character Italian tax code: character classes, the day against the sex, the
        /// control letter computed from the first fifteen characters, and the month letter against
        /// the birth date. Any unexpected exception ends as a generic tax-code error.
        /// </summary>
        public void contr_cf(string cf, string datan, string sesso)
        {
            try
            {
                // Month letters for January to December, indexed by month minus 1.
                string mesi = "ABCDEHLMPRST";
                string alfabeto = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                string caratteri = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                string val_pari = "000102030405060708090001020304050607080910111213141516171819202122232425";
                string val_dispari = "010005070913151719210100050709131517192102041820110306081214161022252423";
                int somma = 0;
                car_validi = true;
                // Only letters and digits are allowed; a bad character only warns.
                foreach (char c in cf)
                {
                    if (!lettera(c) && (c < '0' || c > '9') && car_validi)
                    {
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere non ammesso nel CF");
                        car_validi = false;
                    }
                }
                if (cf[15] < 'A' || cf[15] > 'Z' && cf[15] < 'a' || cf[15] > 'z')
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere di controllo del CF non valido");
                    car_validi = false;
                }
                if (cf[8] < 'A' || cf[8] > 'Z' && cf[8] < 'a' || cf[8] > 'z')
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere del mese del CF non valido");
                    car_validi = false;
                }
                if (cf[11] < 'A' || cf[11] > 'Z' && cf[11] < 'a' || cf[11] > 'z')
                {
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - 1° Carattere del comune del CF non valido");
                    car_validi = false;
                }
                car_validi = true;
                // The first six characters, from surname and name, must be letters.
                foreach (char c in cf.Substring(0, 6))
                {
                    if (!lettera(c) && car_validi)
                    {
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere non ammesso nel cogn.nome del CF");
                        car_validi = false;
                    }
                }
                try
                {
                    Convert.ToInt32(cf.Substring(6, 2).Trim());
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Anno di nascita del CF non numerico");
                }
                try
                {
                    // The day field must be at most 31 for M and at least 41 for F, so a woman
                    // born on the 12th carries 52.
                    int giorno = Convert.ToInt32(cf.Substring(9, 2));
                    if (sesso == "M" && giorno > 31)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Giorno di nascita del CF errato per sesso");
                    }
                    if (sesso == "F" && giorno < 41)
                    {
                        num_err++;
                        listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Giorno di nascita del CF errato per sesso");
                    }
                }
                catch
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Giorno di nascita del CF non numerico");
                }
                // Each of the first fifteen characters is looked up in caratteri, and its
                // two-digit value is read from val_dispari at odd 1-based positions or val_pari at
                // even ones.
                for (int pos = 0; pos < 15; pos++)
                {
                    // A lowercase letter is not found in caratteri and gives a negative index; the
                    // Substring call then throws and ends in the generic error.
                    int ind = caratteri.IndexOf(cf.Substring(pos, 1), 0, caratteri.Length) * 2;
                    if ((pos + 1) % 2 == 0)
                    {
                        somma += Convert.ToInt16(val_pari.Substring(ind, 2));
                    }
                    else
                    {
                        somma += Convert.ToInt16(val_dispari.Substring(ind, 2));
                    }
                }
                // The sum modulo 26 picks the expected control letter: 0 gives A and 25 gives Z.
                if (alfabeto.Substring(somma % 26, 1) != cf.Substring(15, 1))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere di controllo del CF errato");
                }
                // datan is dd/MM/yyyy, so characters 3-4 are the birth month.
                int mese = Convert.ToInt16(datan.Substring(3, 2)) - 1;
                if (mesi.Substring(mese, 1) != cf.Substring(8, 1))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Carattere del mese del CF errato");
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Errore generico controllo CF");
            }
        }

        /// <summary>
        /// Checks the CIN letter of 23-character bank coordinates: the CIN letter followed by 22
        /// characters of bank codes and account number.
        /// </summary>
        public void contr_cin(string coord, string stato_iban, string cin_iban)
        {
            string bban = coord.Substring(1, 22);
            string tab_dispari = "A0B1C2D3E4F5G6H7I8J9K#L#M#N#O#P#Q#R#S#T#U#V#W#X#Y#Z#-#.# #";
            string tab_pari = "B1A0K#P#L#C2Q#D3R#E4V#O#S#F5T#G6U#H7M#I8N#J9W#Z#Y#X# #-#.#";
            string caratteri = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            int somma = 0;
            try
            {
                // Characters at odd 0-based positions take their value from tab_dispari and those
                // at even positions from tab_pari; a character's value is its position in the
                // table divided by 2.
                for (int pos = 1; pos < 22; pos += 2)
                {
                    // A character missing from the table gives IndexOf -1, which integer division
                    // turns into 0, so it adds nothing instead of throwing.
                    somma += tab_dispari.IndexOf(bban.Substring(pos, 1)) / 2;
                }
                for (int pos = 0; pos < 22; pos += 2)
                {
                    somma += tab_pari.IndexOf(bban.Substring(pos, 1)) / 2;
                }
                // Even positions of tab_dispari hold A to Z in order, so sum modulo 26 equal to 3
                // gives index 6, the letter D.
                somma = (somma % 26) * 2;
                string cin = tab_dispari.Substring(somma, 1);
                if (cin != coord.Substring(0, 1))
                {
                    num_err++;
                    listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - CIN coordinata bancaria errato");
                }
                else
                {
                    // conversione numerica per il calcolo del controllo IBAN
                    string iban = coord + "IT00";
                    string numerico = "";
                    for (int pos = 0; pos < iban.Length; pos++)
                    {
                        numerico += caratteri.IndexOf(iban.Substring(pos, 1));
                    }
                    string resto = "";
                    for (int pos = 0; pos < numerico.Length; pos++)
                    {
                        resto += numerico.Substring(pos, 1);
                        if (Convert.ToInt32(resto) >= 97)
                        {
                            resto = (Convert.ToInt32(resto) % 97).ToString();
                        }
                    }
                }
            }
            catch
            {
                num_err++;
                listBox1.Items.Add(prefisso(num_rec) + " - " + cognono + " - Coordinata bancaria errata");
            }
        }

        /// <summary>
        /// Builds the month tables for a period from a schedule key and records the key, dates and
        /// qualifica as the last build. The month tables are cleared first; when the key is not in
        /// rec_or they stay cleared, and later month lookups for record 40 fail.
        /// </summary>
        public void ore_set(string orario, string dini, string dfin, string qual)
        {
            ind_or = 0;
            for (int riga_or = 1; riga_or <= num_or; riga_or++)
            {
                if (rec_or[riga_or].Substring(0, 7) == orario)
                {
                    ind_or = riga_or;
                    break;
                }
            }
            old_codora = orario;
            old_ini = dini;
            old_fin = dfin;
            old_qual = qual;
            int mese_corr = 0;
            int prog_mese = 1;
            int prog_sett = 1;
            int giorno_sett = 0;
            decimal[] ore_giorno = new decimal[8];
            // Clears all 36 slots, so no month from an earlier period survives a rebuild.
            for (int m = 0; m <= 35; m++)
            {
                tblmens[m] = "000000";
                oremese[m] = 0m;
                tblaccr[m] = "";
                for (int s = 0; s <= 7; s++)
                {
                    oresett[m, s] = 0m;
                }
            }
            if (ind_or == 0)
            {
                return;
            }
            // Starts from the first day of the starting month, so the Saturdays before the period
            // start can be counted.
            ini_mese = DateTime.Parse("01/" + dini.Substring(3, 2) + "-" + dini.Substring(6, 4), format);
            dal = DateTime.Parse(dini, format);
            al = DateTime.Parse(dfin, format);
            day_ini = dal;
            day_fin = al;
            mese_corr = dal.Month;
            tblmens[prog_mese] = dal.Year.ToString() + ("00" + dal.Month.ToString()).Substring(dal.Month.ToString().Length, 2);
            for (int g = 1; g <= 6; g++)
            {
                // Daily hours for Monday to Saturday are read from the schedule row at 8, 13, 18,
                // 23, 28 and 33; Sunday (slot 7) stays 0.
                ore_giorno[g] = Convert.ToDecimal(rec_or[ind_or].Substring(8 + (g - 1) * 5, 4));
            }
            try
            {
                // Each Saturday before the start closes a week already gone: it gets N and
                // advances the week counter.
                while (ini_mese < dal)
                {
                    giorno_sett = (int)ini_mese.DayOfWeek;
                    if (giorno_sett == 6)
                    {
                        tblaccr[prog_mese] = tblaccr[prog_mese] + "N";
                        prog_sett++;
                    }
                    ini_mese = ini_mese.AddDays(1);
                }
                // Walks the period day by day, starting a new month entry when the month changes
                // and adding each day's hours to the month and to the current week.
                while (dal <= al)
                {
                    if (dal.Month != mese_corr)
                    {
                        // A finished month is padded or cut to six letters, so the last partial
                        // week, which has no Saturday, gets N.
                        tblaccr[prog_mese] = (tblaccr[prog_mese] + "NNNNNN").Substring(0, 6);
                        prog_mese++;
                        prog_sett = 1;
                        tblmens[prog_mese] = dal.Year.ToString() + ("00" + dal.Month.ToString()).Substring(dal.Month.ToString().Length, 2);
                    }
                    mese_corr = dal.Month;
                    giorno_sett = (int)dal.DayOfWeek;
                    // DayOfWeek numbers Sunday 0 and Saturday 6; Sunday becomes 7 so it reads the
                    // zero-hour slot.
                    if (giorno_sett == 0)
                    {
                        giorno_sett = 7;
                    }
                    // Every Saturday reached in this loop is on or after the start, so it marks an
                    // accreditable week with S. If the 4th is the first Saturday of a 30-day month
                    // and the period starts on the 10th, the month ends up as NSSSNN.
                    if (giorno_sett == 6)
                    {
                        if (dal >= day_ini)
                        {
                            tblaccr[prog_mese] = tblaccr[prog_mese] + "S";
                        }
                        else
                        {
                            tblaccr[prog_mese] = tblaccr[prog_mese] + "N";
                        }
                    }
                    if (dal >= day_ini)
                    {
                        oremese[prog_mese] += ore_giorno[giorno_sett];
                        oresett[prog_mese, prog_sett] += ore_giorno[giorno_sett];
                    }
                    dal = dal.AddDays(1);
                    // The week counter advances after the Saturday has been counted and restarts
                    // at 1 on the first day of each month.
                    if (giorno_sett == 6)
                    {
                        prog_sett++;
                    }
                    if (dal.Day == 1)
                    {
                        prog_sett = 1;
                    }
                }
                tblaccr[prog_mese] = (tblaccr[prog_mese] + "NNNNNN").Substring(0, 6);
            }
            catch
            {
                // Any failure while filling the tables is shown in a message box and leaves the
                // tables partly filled.
                MessageBox.Show("Errore nella gestione della tabella delle mensilita'");
            }
            // The walk moved dal forward, so both bounds are set back to the period for any later
            // use.
            dal = DateTime.Parse(dini, format);
            al = DateTime.Parse(dfin, format);
        }
    }
}
