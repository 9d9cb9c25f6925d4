/*
 * Turns a CIG Excel workbook into a fixed-width text file. button4_Click asks for an .xls file and
 * reads its CIG_20, CIG_30, CIG_40 and CIG_50 sheets through the Jet OLE DB provider. Before it
 * reads any worker rows, it shows two modal forms and loads presenter, company and period data
 * from text files whose locations come from VariabiliGlobali.Globals. The output opens with a 00
 * and a 10 record. Then, for each worker that has usable detail rows, it writes a 20 record
 * followed by that worker's 30, 40 and 50 records. It closes with an 80 totals record and a 90
 * trailer. Form fields such as records40, errw, prog_lav and the record strings carry state
 * between these steps.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;

namespace sm_cig_pdf
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Click handler that runs the whole import in one pass on the UI thread. It validates the
        /// workbook, collects header data through dialogs and text files, writes every record line,
        /// and reports the result. Failures while reading the presenter, company or period files,
        /// or while writing records 00 and 10, end the process through Environment.Exit instead of
        /// returning. A dialog that leaves Globals.ciclo at "9" does the same.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // Stays null until the output path is built from the period path; every later
            // WriteLine relies on that step having succeeded.
            StreamWriter outFile = null;
            // errw counts worker-level and record-level failures over the whole run; when it is
            // non-zero at the end, the completion message reports errors instead of success.
            errw = 0;
            // Globals.ciclo is the shared flag through which the dialogs shown below answer back.
            // The value "9" read after a dialog makes this method end the process.
            VariabiliGlobali.Globals.ciclo = "0";

            // FileName is preset to the filter pattern, which acts as a marker. Cancelling the
            // dialog leaves FileName unchanged, and the check after ShowDialog uses that to detect
            // that no file was chosen.
            openFileDialog1.FileName = "*.xls";
            openFileDialog1.DefaultExt = "xls";
            openFileDialog1.Multiselect = false;
            openFileDialog1.Filter = "Files di Microsoft Excel (*.xls)|*.xls";
            openFileDialog1.Title = "Importazione da documento Microsoft Excel";
            System.Windows.Forms.DialogResult diag = System.Windows.Forms.DialogResult.None;
            diag = openFileDialog1.ShowDialog();
            String msg_xls = "";
            String op = openFileDialog1.FileName;
            // An empty name, or the untouched pattern, means no workbook was selected, so nothing
            // else runs.
            if (op.Length == 0 || op == "*.xls")
            {
                MessageBox.Show("Nessun file selezionato");
            }
            else
            {

                // variabili costanti xls
                String cod = "";
                // Per-worker counters of rows found in each detail sheet. cont_cig_20 doubles as
                // the running six-digit worker number that is stamped into records 20, 30, 40 and
                // 50.
                int cont_cig_20 = 0;
                int cont_cig_30 = 0;
                int cont_cig_40 = 0;
                int cont_cig_50 = 0;
                int cont_cig_58 = 0;
                // Scratch integers reused for every numeric field. val_dec holds amounts already
                // multiplied by 100; val_int holds plain integers.
                int val_dec = 0;
                int val_int = 0;
                // Will hold the trimmed PROG_IND of the current worker. It is spliced unquoted
                // into the per-worker detail queries, so the match on PROG_IND is numeric.
                String prog_str = "";
                // The Jet 4.0 provider opens the .xls as a database. HDR=YES makes the first sheet
                // row the column names, which is why cells are addressed by header text. IMEX=1
                // reads mixed-type columns as text, which the string slicing of dates below
                // depends on.
                String strCon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + openFileDialog1.FileName + ";Extended Properties='Excel 8.0; HDR=YES; IMEX=1;'";
                // Worker rows are only those with a positive PROG_IND; blank or zero rows in the
                // sheet are skipped by the query itself.
                String strCmd = "SELECT * FROM [CIG_20$] where PROG_IND > 0";
                // These three queries are built here with an empty prog_str. Each is rebuilt with
                // the current worker's number before it is run.
                String strCmd_1 = "SELECT * FROM [CIG_30$] where PROG_IND=" + prog_str;
                String strCmd_2 = "SELECT * FROM [CIG_40$] where PROG_IND=" + prog_str;
                String strCmd_3 = "SELECT * FROM [CIG_50$] where PROG_IND=" + prog_str;



                // One connection serves the count queries, the version check, the worker reader
                // and every per-worker detail reader. It is closed in the finally block after the
                // worker loop, or right away when validation fails.
                OleDbConnection xlsConn = new OleDbConnection(strCon);
                // Xlread is for the version sheet and Xlread1 walks CIG_20. Xlread3, Xlread4 and
                // Xlread5 read CIG_30, CIG_40 and CIG_50 for one worker at a time, and each is
                // closed before the next is opened.
                OleDbDataReader Xlread = null;
                OleDbDataReader Xlread1 = null;
                OleDbDataReader Xlread3 = null;
                OleDbDataReader Xlread4 = null;

                OleDbDataReader Xlread5 = null;
                // Xlcmd drives the version query and the worker query. Xlcmd_cerca is reused for
                // every per-worker lookup, with its CommandText replaced each time.
                OleDbCommand Xlcmd = new OleDbCommand();
                OleDbCommand Xlcmd_cerca = new OleDbCommand();
                // Row counts used only to decide whether the workbook holds enough data to
                // proceed.
                int max_rec = 0;
                int max_rec_30 = 0;
                int max_rec_40 = 0;
                int max_rec_50 = 0;
                // Counts of 30, 40 and 50 lines actually written. They can be lower than the rows
                // read, because empty or rejected records are skipped, and they go into the 90
                // trailer.
                int m30 = 0;
                int m40 = 0;
                int m50 = 0;
                // variabili dati auzienda
                decimal TR_ANF_tot_rec20 = 0;
                // Running totals over all workers, kept in currency units and converted to cents
                // only when record 80 is built. TR_PEN_tot_rec20 is fed by both record 40 and
                // record 50 amounts.
                decimal TFR_tot_rec30 = 0;
                decimal IRPEF_TFR_tot_rec30 = 0;
                decimal TR_PEN_tot_rec20 = 0;
                // Sum of every week-hour cell of every kept or dropped 40 row across the whole
                // file, reported in record 80.
                decimal ore_tot_rec20 = 0;

                // One command object is reused for all four COUNT queries by swapping its
                // CommandText.
                OleDbCommand Xlcm = new OleDbCommand("SELECT COUNT(*) FROM [CIG_20$] WHERE PROG_IND > 0", xlsConn);
                try
                {
                    // Opening inside the try means a missing, locked or non-Excel file falls
                    // through to the generic invalid-file message.
                    xlsConn.Open();

                    // ExecuteScalar returns the count as an object; it is turned into text and
                    // then parsed as Int32.
                    max_rec = Convert.ToInt32(Xlcm.ExecuteScalar().ToString());
                    Xlcm.CommandText = "SELECT COUNT(*) FROM [CIG_30$] WHERE PROG_IND > 0";
                    max_rec_30 = Convert.ToInt32(Xlcm.ExecuteScalar().ToString());
                    Xlcm.CommandText = "SELECT COUNT(*) FROM [CIG_40$] WHERE PROG_IND > 0";
                    max_rec_40 = Convert.ToInt32(Xlcm.ExecuteScalar().ToString());
                    Xlcm.CommandText = "SELECT COUNT(*) FROM [CIG_50$] WHERE PROG_IND > 0";
                    max_rec_50 = Convert.ToInt32(Xlcm.ExecuteScalar().ToString());

                    // The personal-data check comes second so its message overrides the payments
                    // message when both sheets are empty.
                    if (max_rec_30 == 0 && max_rec_40 == 0 && max_rec_50 == 0)
                    {
                        msg_xls = "Non esistono dati pagamenti";
                    }
                    if (max_rec == 0)
                    {
                        msg_xls = "Non esistono dati anagrafici";
                    }
                }
                catch (Exception )
                {
                    // Any failure here, including a sheet name that does not exist in the
                    // workbook, is reported the same way.
                    msg_xls = "Il file selezionato non è valido";
                }


                // A non-empty message stops the import. The connection is closed on this path
                // because the else branch is what later closes it in its finally block.
                if (msg_xls != "")
                {
                    xlsConn.Close();
                    MessageBox.Show(msg_xls);
                }
                else
                {
                    // controllo versione excel file
                    try
                    {
                        // Reads the workbook's version stamp from the Versione sheet. This check
                        // only controls the label4 notice and never stops the import.
                        Xlcmd.Connection = xlsConn;
                        Xlcmd.CommandText = @"SELECT data_agg FROM [Versione$]";
                        Xlread = Xlcmd.ExecuteReader();
                        Xlread.Read();
                        // The first ten characters of data_agg are parsed as a date and compared
                        // with a fixed cut-off date. Both strings are parsed with the current
                        // culture. An older stamp shows the notice that a newer workbook exists.
                        if (Convert.ToDateTime(Xlread["data_agg"].ToString().Substring(0, 10)) < Convert.ToDateTime("23/07/2009"))
                        {
                            label4.Visible = true;
                            label4.Text = "                                        E' disponibile una versione aggiornata del file excel !";
                        }
                        // The reader is closed before any other command runs on the same
                        // connection.
                        Xlread.Close();
                        Xlread.Dispose();
                    }
                    catch
                    {
                        // A missing sheet, an empty stamp or an unparsable date lands here and
                        // shows the same notice. The double exclamation mark is the only thing
                        // that tells this case apart.
                        label4.Visible = true;
                        label4.Text = "                                            E' disponibile una versione aggiornata del file excel !!";
                    }

                    try
                    {

                        // ciclo is set to "1" before each dialog; a dialog that sets it to "9"
                        // causes the process to exit right after it closes.
                        VariabiliGlobali.Globals.ciclo = "1";
                        Form dati_presentatore = new Form2();
                        Form.ActiveForm.Activate();

                        // ShowDialog blocks until the form closes, so the ciclo check that follows
                        // sees whatever the form left in the flag.
                        dati_presentatore.ShowDialog();
                        dati_presentatore.Focus();
                        if (VariabiliGlobali.Globals.ciclo == "9")
                        {
                            System.Environment.Exit(0);
                        }

                        VariabiliGlobali.Globals.ciclo = "1";
                        // The second dialog, dati_azienda, is built with a ten-zero string
                        // argument. The same flag protocol applies after it closes.
                        Form dati_azienda = new Form6("0000000000");
                        Form.ActiveForm.Activate();

                        dati_azienda.ShowDialog();
                        dati_azienda.Focus();
                        if (VariabiliGlobali.Globals.ciclo == "9")
                        {
                            System.Environment.Exit(0);
                        }


                        // From here textBox1 becomes a progress line showing the current worker.
                        // The start buttons are hidden so the import cannot be started again while
                        // it runs.
                        textBox1.Visible = true;

                        Form.ActiveForm.Activate();
                        Form.ActiveForm.Focus();

                        Form.ActiveForm.Refresh();
                        button3.Visible = false;
                        button4.Visible = false;
                        button1.Visible = false;

                        // leggo dati presentatore
                        try
                        {
                            // The presenter file is read as exactly ten lines in a fixed order.
                            // ReadLine returns null once the file runs out, and those nulls become
                            // empty text when concatenated later.
                            StreamReader data0 = File.OpenText(VariabiliGlobali.Globals.dove_cig_sm + @"\CIG_SM_00.TXT");
                            den_00 = data0.ReadLine();
                            cf_00 = data0.ReadLine();
                            ind_00 = data0.ReadLine();
                            nci_00 = data0.ReadLine();
                            com_00 = data0.ReadLine();
                            pro_00 = data0.ReadLine();
                            cap_00 = data0.ReadLine();
                            mail_00 = data0.ReadLine();
                            tel_00 = data0.ReadLine();
                            mat_00 = data0.ReadLine();
                            // A registration number shorter than ten characters is replaced by ten
                            // zeros. If the file is too short the value is null, Length throws,
                            // and the catch ends the process.
                            if ( mat_00.Length < 10 ) {mat_00 = "0000000000";}
                            data0.Close();
                            data0.Dispose();

                         }
                        catch
                        {
                            MessageBox.Show("Errore in lettura dati presentatore supporto");
                            System.Environment.Exit(0);
                        }


                        // leggo dati azienda
                        try
                        {
                            // dove_dato is the ten characters that start 64 characters before the
                            // end of pathper. For a 100-character pathper that is indices 36 to
                            // 45. A pathper shorter than 64 characters throws, and the process
                            // exits.
                            String dove_dato = VariabiliGlobali.Globals.pathper.Substring(VariabiliGlobali.Globals.pathper.Length - 64, 10);
                            // The company file sits in
                            // dove_cig_sm\CIG_AZI_<dove_dato>\<dove_dato>.TXT, so the same ten
                            // characters name both the folder and the file.
                            StreamReader data = File.OpenText(VariabiliGlobali.Globals.dove_cig_sm + @"\CIG_AZI_" + dove_dato + @"\" + dove_dato + ".TXT");
                            // Ten lines are read in a fixed order. Here the registration number
                            // comes before mail and phone, while the presenter file puts it last.
                            den_10 = data.ReadLine();
                            cf_10 = data.ReadLine();
                            ind_10 = data.ReadLine();
                            nci_10 = data.ReadLine();
                            com_10 = data.ReadLine();
                            pro_10 = data.ReadLine();
                            cap_10 = data.ReadLine();
                            mat_10 = data.ReadLine();
                            mail_10 = data.ReadLine();
                            tel_10 = data.ReadLine();
                            data.Close();
                            data.Dispose();
                         }
                        catch
                        {
                            MessageBox.Show("Errore in lettura dati aziendali");
                            System.Environment.Exit(0);
                        }

                        // leggo dati periodi elaborazione
                        try
                        {

                            // The period file is pathper itself, read as fourteen lines. The first
                            // two are the period bounds written into record 10.
                            StreamReader data = File.OpenText(VariabiliGlobali.Globals.pathper);
                            dal_pe = data.ReadLine();
                            al_pe = data.ReadLine();
                            dec_pe = data.ReadLine();
                            dde_pe = data.ReadLine();
                            aut_pe = data.ReadLine();
                            dau_pe = data.ReadLine();
                            oro_pe = data.ReadLine();
                            ggo_pe = data.ReadLine();
                            coo_pe = data.ReadLine();
                            ori_pe = data.ReadLine();
                            ggi_pe = data.ReadLine();
                            coi_pe = data.ReadLine();
                            sap_pe = data.ReadLine();
                            rid_pe = data.ReadLine();
                            // orao_azi and orai_azi each join three period lines; a null line adds
                            // nothing to the joined text.
                            orao_azi = oro_pe + ggo_pe + coo_pe;
                            orai_azi = ori_pe + ggi_pe + coi_pe;
                            data.Close();
                            data.Dispose();
                        }
                        catch
                        {
                            MessageBox.Show("Errore in lettura dati periodo !");
                            System.Environment.Exit(0);
                        }



                        try
                        {
                            // app_pathper is pathper minus its last 28 characters, and the output
                            // file is created there. Its name picks ten characters 36 before the
                            // end of app_pathper, which are the same characters as dove_dato
                            // because 36 plus 28 is 64. It then adds two characters from 21 before
                            // the end and four from 25 before the end.
                            app_pathper = VariabiliGlobali.Globals.pathper.Substring(0, VariabiliGlobali.Globals.pathper.Length - 28);
                            // StreamWriter creates the file or overwrites an existing one with the
                            // same name, so running the same period again replaces the earlier
                            // output.
                            outFile = new StreamWriter(app_pathper + "SR41_" + 
                                    app_pathper.Substring(app_pathper.Length - 36, 10) + "_" +
                                    app_pathper.Substring(app_pathper.Length - 21, 2) + "_" + 
                                    app_pathper.Substring(app_pathper.Length - 25, 4) + ".TXT");


                            // scrivo rec.00 presentatore supporto
                            String rec_00 = "00" + (den_00 + "                                ").Substring(0, 32);
                            // Text fields use the pattern (value + spaces).Substring(0, n), which
                            // left-justifies and cuts to n characters. For example, "ABC" in a
                            // 32-character slot becomes ABC followed by 29 spaces. Record 00 adds
                            // up to 238 characters, the same width used by records 10, 20, 40 and
                            // 50.
                            rec_00 += (ind_00 + "                                ").Substring(0, 32);
                            rec_00 += (nci_00 + "                                ").Substring(0, 5);
                            rec_00 += (com_00 + "                                ").Substring(0, 23);
                            rec_00 += (pro_00 + "                                ").Substring(0, 2);
                            rec_00 += (cap_00 + "                                ").Substring(0, 5);
                            // Four characters ending six before the end of pathper. The same slice
                            // is repeated in the 90 trailer.
                            rec_00 += VariabiliGlobali.Globals.pathper.Substring(VariabiliGlobali.Globals.pathper.Length - 10, 4);
                            rec_00 += (tel_00 + "                                ").Substring(0, 14);
                            rec_00 += (cf_00 + "                                ").Substring(0, 16);
                            // mat_00 was already forced to at least ten characters, so this slot
                            // never holds a short value.
                            rec_00 += (mat_00 + "                                ").Substring(0, 10);
                            rec_00 += "D";
                            rec_00 += "SM_CIG      ";
                            // The text of oggi is sliced by position: year from 6 to 9, month from
                            // 3 to 4 and day from 0 to 1. This produces yyyymmdd and assumes a
                            // day/month/year text form.
                            rec_00 += oggi.ToString().Substring(6, 4) +
                                      oggi.ToString().Substring(3, 2) +
                                      oggi.ToString().Substring(0, 2);
                            rec_00 += "000000000000000000000";
                            rec_00 += "E";
                            rec_00 += (mail_00 + "                                                   ").Substring(0, 50);
                            // The whole line, including the mail address, is uppercased before
                            // writing. Any failure while building it ends the process after the
                            // message.
                            outFile.WriteLine(rec_00.ToUpper());
                        }
                        catch
                        {
                            MessageBox.Show("Errore in scrittura dati presentatore supporto");
                            System.Environment.Exit(0);
                        }

                        // scrivo rec.10 azienda
                        try
                        {
                            // Record 10 carries the company data and the period values. Its fields
                            // add up to 238 characters when every period line is long enough.
                            String rec_10 = "10" + (mat_10 + "                                ").Substring(0, 10);
                            rec_10 += (den_10 + "                                ").Substring(0, 32);
                            rec_10 += (ind_10 + "                                ").Substring(0, 32);
                            rec_10 += (nci_10 + "                                ").Substring(0, 5);
                            rec_10 += (com_10 + "                                ").Substring(0, 23);
                            rec_10 += (pro_10 + "                                ").Substring(0, 2);
                            rec_10 += (cap_10 + "                                ").Substring(0, 5);
                            rec_10 += (cf_10 + "                                ").Substring(0, 16);
                            rec_10 += (dal_pe + "                                ").Substring(0, 8);
                            rec_10 += (al_pe + "                                ").Substring(0, 8);
                            // Numbers use ("000000" + s).Substring(s.Length, 6), which always
                            // yields the last six characters of the padded string. So "123"
                            // becomes "000123", and a value longer than six keeps only its last
                            // six characters.
                            String xdec_pe = ("000000" + dec_pe.Trim()).Substring(dec_pe.Trim().Length, 6);
                            rec_10 += xdec_pe;
                            rec_10 += (dde_pe + "                                ").Substring(0, 8);
                            // Same right-aligned zero padding, to twelve digits.
                            rec_10 += ("000000000000" + aut_pe.Trim()).Substring(aut_pe.Trim().Length, 12);
                            // Here the padding goes on the right: a short value is followed by
                            // zeros up to eight characters.
                            rec_10 += (dau_pe + "00000000").Substring(0, 8);
                            rec_10 += "000000";
                            // These Substring calls need the period lines to be at least 4, 1, 4,
                            // 1, 2, 2 and 2 characters long. A shorter or missing line throws, and
                            // the catch ends the process.
                            rec_10 += oro_pe.Substring(0, 4);
                            rec_10 += ggo_pe.Substring(0, 1);
                            rec_10 += ori_pe.Substring(0, 4);
                            rec_10 += ggi_pe.Substring(0, 1);
                            rec_10 += "00000";
                            rec_10 += "0001";
                            rec_10 += "000000000";
                            rec_10 += "E";
                            rec_10 += rid_pe.Substring(0, 2);
                            rec_10 += coo_pe.Substring(0, 2);
                            rec_10 += coi_pe.Substring(0, 2);
                            rec_10 += "00";
                            rec_10 += "000000000000000000";
                            // Records 00 and 10 are written before any worker is read, so they are
                            // in the file even if every worker later fails.
                            outFile.WriteLine(rec_10.ToUpper());
                        }
                        catch
                        {
                            MessageBox.Show("Errore in scrittura dati azienda !");
                            System.Environment.Exit(0);
                        }
                        //  blank x record 40
                        String blank_40 = (new String(' ', 68));
                        //  blank x record 30
                        String blank_30 = (new String(' ', 142));

                        // leggo foglio excel dati
                        Xlcmd.Connection = xlsConn;
                        // blank_40 (68 spaces) and blank_30 (142 spaces), declared above, complete
                        // records 40 and 30 to 238 characters. Xlcmd now switches to the worker
                        // query.
                        Xlcmd.CommandText = strCmd;
                        try
                        {
                            Xlread1.Close();
                            Xlread1.Dispose();
                        }
                        catch
                        {
                        }
                        // Xlread1 stays open for the whole loop while the per-worker readers are
                        // opened and closed on the same connection.
                        Xlread1 = Xlcmd.ExecuteReader();
                        // Numbering starts at 1 and advances only after a worker's lines are
                        // written. The decrement after the loop turns it into the count of written
                        // workers.
                        cont_cig_20 = 1;
                        // decore_mens holds the hours of the current 40 row and decides whether
                        // that row is kept.
                        decimal decore_mens = 0;
                            while (Xlread1.Read()) //  CIG_20$  
                            {

                                // Detail counters are reset for every worker so a previous
                                // worker's counts cannot trigger writes.
                                cont_cig_50 = 0;
                                cont_cig_40 = 0;
                                cont_cig_30 = 0;
                                cont_cig_58 = 0;
                                decore_mens = 0;


                                try
                                {
                                    // PROG_IND is parsed before anything else. A blank or
                                    // non-numeric value throws into the catch, which sets prog_lav
                                    // to 0 so the worker's detail sheets are not read.
                                    prog_lav = Convert.ToInt32(Xlread1["PROG_IND"].ToString());
                                    if (Xlread1["PROG_IND"].ToString() != "")
                                    {
                                        // The trimmed number becomes the key for the CIG_30,
                                        // CIG_40 and CIG_50 lookups.
                                        prog_str = Xlread1["PROG_IND"].ToString().Trim();
                                        // The name shown here also labels the later warnings about
                                        // empty records. Refresh forces a repaint because the loop
                                        // keeps the UI thread busy.
                                        textBox1.Text = Xlread1["COGNOME"].ToString().Trim() + "/" +
                                                        Xlread1["NOME"].ToString();
                                        textBox1.Refresh();

                                        // scrivo rec.20 lavoratore 
                                        record20 = "20" + ("000000" + cont_cig_20.ToString()).Substring(cont_cig_20.ToString().Length, 6);
                                        // Record 20 starts with "20" and the six-digit worker
                                        // number, so worker 12 gets "000012". A SURNAME/NAME field
                                        // cut to 32 characters follows.
                                        record20 += (Xlread1["COGNOME"].ToString().Trim() + "/" +
                                                   Xlread1["NOME"].ToString().Trim() + "                                ").Substring(0, 32);
                                        // Dates arrive as text and are sliced as dd/mm/yyyy into
                                        // yyyymmdd. A blank date gives a warning and zeros. A
                                        // non-blank text shorter than ten characters throws and
                                        // fails the whole worker.
                                        if (Xlread1["DATA NASCITA"].ToString().Trim().Length > 0)
                                        {
                                            record20 += Xlread1["DATA NASCITA"].ToString().Substring(6, 4) +
                                                   Xlread1["DATA NASCITA"].ToString().Substring(3, 2) +
                                                   Xlread1["DATA NASCITA"].ToString().Substring(0, 2);
                                        }
                                        else
                                        {
                                            MessageBox.Show(Xlread1["COGNOME"].ToString().Trim() + " : IMPOSSIBILE LEGGERE DATA DI NASCITA Col. CIG_20");
                                            record20 += "00000000";
                                        }

                                        // Fields from here up to the title of study run in fixed
                                        // order, so the bank block always begins at offset 203.
                                        // The nine spaces and three spaces below are fillers that
                                        // keep that offset.
                                        record20 += (Xlread1["COMUNE NASCITA"].ToString().Trim() + "                       ").Substring(0, 23);
                                        record20 += (Xlread1["PROV_NASCITA"].ToString().Trim() + "  ").Substring(0, 2);
                                        // An empty SESSO cell makes Substring throw, which sends
                                        // the worker to the catch and drops it.
                                        record20 += Xlread1["SESSO"].ToString().Trim().Substring(0, 1);
                                        record20 += (Xlread1["INDIRIZZO"].ToString() + "                                ").Substring(0, 32);
                                        record20 += (Xlread1["CAP"].ToString().Trim() + "00000").Substring(0, 5);
                                        record20 += (Xlread1["COMUNE RES"].ToString() + "                       ").Substring(0, 23);
                                        record20 += (Xlread1["PROV_RES"].ToString().Trim() + "   ").Substring(0, 3);
                                        record20 += "         ";
                                        record20 += (Xlread1["COD_FISC"].ToString().Trim() + "                ").Substring(0, 16);
                                        record20 += (Xlread1["QUALIFICA"].ToString().Trim() + " ").Substring(0, 1);
                                        record20 += "   ";
                                        if (Xlread1["DATA ASSUNZIONE"].ToString().Trim().Length > 0) {
                                            record20 += Xlread1["DATA ASSUNZIONE"].ToString().Substring(6, 4) +
                                                  Xlread1["DATA ASSUNZIONE"].ToString().Substring(3, 2) +
                                                  Xlread1["DATA ASSUNZIONE"].ToString().Substring(0, 2);
						}
						else
						{
                                                record20 += "00000000";
						}

                                        // The termination date needs more than one character to
                                        // count as present; otherwise eight zeros are written.
                                        if (Xlread1["DATA CESSAZIONE"].ToString().Trim().Length > 1)
                                        {
                                            record20 += Xlread1["DATA CESSAZIONE"].ToString().Substring(6, 4) +
                                                  Xlread1["DATA CESSAZIONE"].ToString().Substring(3, 2) +
                                                  Xlread1["DATA CESSAZIONE"].ToString().Substring(0, 2);
                                        }
                                        else
                                        {
                                            record20 += "00000000";
                                        }
                                        // The union code is first tested by parsing it as an
                                        // integer. Non-numeric text is written as "0000", and
                                        // numeric text is right-aligned to four digits.
                                        try
                                        {
                                            Convert.ToInt32(Xlread1["CODICE SINDACATO"].ToString().Trim());
                                            record20 += ("0000" + Xlread1["CODICE SINDACATO"].ToString().Trim()).Substring(Xlread1["CODICE SINDACATO"].ToString().Trim().Length, 4);
                                        }
                                        catch
                                        {
                                            record20 += "0000";
                                        }
                                        // Phone prefix and number are padded on the right with
                                        // zeros, not spaces.
                                        record20 += (Xlread1["PREF_TELEF"].ToString().Trim() + "0000").Substring(0, 4);
                                        record20 += (Xlread1["NUM_TELEF"].ToString().Trim() + "0000000000").Substring(0, 10);
                                        record20 += (Xlread1["STATO CIVILE"].ToString().Trim() + "0").Substring(0, 1);
                                        record20 += (Xlread1["TIT PENS"].ToString().Trim() + "0").Substring(0, 1);
                                        record20 += (Xlread1["TIT STUDIO"].ToString().Trim() + "0").Substring(0, 1);

                                        // An empty payment-place cell becomes a single space, so
                                        // it falls into the non-bank branch below.
                                        if (Xlread1["LOC_PAGAM"].ToString() == "" )
                                        {
                                            cod = " ";
                                        }
                                        else
                                        {
                                            cod = Xlread1["LOC_PAGAM"].ToString().Trim();
                                        }

                                        // For payment codes C and T, the bank fields fill offsets
                                        // 203 to 225 (CIN 1, ABI 5, CAB 5, account 12), with the
                                        // code at 226.
                                        if (cod == "C" || cod == "T")
                                        {
                                            record20 += (Xlread1["CIN"].ToString().Trim() + " ").Substring(0, 1);
                                            // ABI and CAB are left-padded with zeros to five
                                            // characters. A value longer than five gives a
                                            // negative count, which throws into the worker catch.
                                            record20 += new string('0',5-Xlread1["ABI"].ToString().Length)+Xlread1["ABI"].ToString();
                                            record20 += new string('0',5-Xlread1["CAB"].ToString().Length)+Xlread1["CAB"].ToString();
                                            record20 += (Xlread1["CC"].ToString().Trim() + "              ").Substring(0, 12);
                                            record20 += cod;
                                            try
                                            {
                                                // Split(' ') returns one element when the 23 bank
                                                // characters contain no space. Reading temp[1] then
                                                // throws, and the empty catch accepts the data. Any
                                                // space yields a second element, and the bank block
                                                // is blanked with the payment code changed to L.
                                                temp = record20.Substring(203, 23).Split(' ');
                                                if (temp[1] != null)
                                                {
                                                    MessageBox.Show("Cancellata la coordinata bancaria di " + record20.Substring(8, 32).Trim() + ": contiene degli spazi !");
                                                    record20 = record20.Substring(0, 203) + "                       L";
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            // The record is cut back to its first 227 characters,
                                            // up to and including the payment code. The last three
                                            // characters of the qualifier text padded with spaces
                                            // are then appended, giving 230 characters.
                                            try
                                            {
                                                if (Xlread1["COD QUAL"].ToString() == "")
                                                {
                                                    record20 = record20.Substring(0, 227) + "   ";
                                                }
                                                else
                                                {
                                                    String cod_qual = Xlread1["COD QUAL"].ToString() + "   ";
                                                    record20 = record20.Substring(0, 227) + cod_qual.Substring(cod_qual.Length - 3, 3);
                                                }
                                            }
                                            catch
                                            {
                                                record20 = record20.Substring(0, 227) + "   ";
                                            }


                                            // coordinata cancellata: pagamento L, senza IBAN
                                            if (record20.Substring(226, 1) != "L")
                                            {
                                                // Builds IBAN check digits with the ISO 13616 mod-97
                                                // method. The 23-character bank block is followed by
                                                // "IT00", and each character is replaced by its
                                                // index in caratteri, so digits stay the same and A
                                                // to Z become 10 to 35.
                                                String caratteri = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                                                String stringa = "";
                                                String iban = record20.Substring(203, 23) + "IT00";

                                                for (int y = 0; y < iban.Length; y++)
                                                {
                                                    stringa += caratteri.IndexOf(iban.Substring(y, 1));
                                                }

                                                int divisore = 97;
                                                String esito = "";
                                                // The remainder is found by long division over the
                                                // digit string. esito stays below 97 before each new
                                                // digit is appended, so it never exceeds three
                                                // digits. For "2345": 2, then 23, then 234 becomes
                                                // 40, then 405 becomes 17, which equals 2345 mod 97.
                                                for (int z = 0; z < stringa.Length; z++)
                                                {
                                                    esito += stringa.Substring(z, 1);
                                                    if (Convert.ToInt32(esito) < divisore)
                                                    {
                                                    }
                                                    else
                                                    {
                                                        esito = (Convert.ToInt32(esito) % divisore).ToString();
                                                    }
                                                }
                                                // The check value is 98 minus the remainder, so a
                                                // remainder of 17 gives 81. Prefixing "0" and
                                                // keeping the last two characters turns 3 into "03"
                                                // while leaving 97 as "97".
                                                stringa = (98 - Convert.ToInt32(esito)).ToString();
                                                stringa = "0" + stringa;
                                                stringa = stringa.Substring(stringa.Length - 2, 1) + stringa.Substring(stringa.Length - 1, 1);
                                                // "IT" goes to offsets 230 and 231 and the check
                                                // digits to 232 and 233, making the record 234
                                                // characters. The bank block stays at 203, with the
                                                // payment code and qualifier in between.
                                                record20 = record20.Substring(0, 230) + "IT";
                                                record20 = record20.Substring(0, 232) + stringa;
                                            }




                                        }
                                        else 
                                        {
                                            // Non-bank payments get 23 spaces in place of the bank
                                            // block and then the code, bringing a one-character
                                            // code to 227 characters.
                                            record20 += "                       " + cod; 
                                        }
                                        // Every branch is padded or cut to 238 characters. This
                                        // step needs at least 227 characters, which each branch
                                        // above provides.
                                        record20 = (record20 + "           ").Substring(0, 238);





                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed worker gets prog_lav 0, so none of its detail
                                    // sheets are read, nothing is written for it and its number is
                                    // not used.
                                    prog_lav = 0;
                                    MessageBox.Show("Err.: "+
                                                    Xlread1["COGNOME"].ToString().Trim() + "/" +
                                                    Xlread1["NOME"].ToString()+"    "+ex.Message);
                                    errw++;
                                }

                                // confeziono rec.30  se esistono record corrispondenti
                                if (prog_lav > 0) // record progressivo lavoratore valido
                                {
                                    // Each worker's lookup is rebuilt with its own PROG_IND, while
                                    // Xlread1 remains open on the same connection.
                                    strCmd_1 = @"SELECT * FROM [CIG_30$] WHERE PROG_IND=" + prog_str;
                                    Xlcmd_cerca.Connection = xlsConn;
                                    Xlcmd_cerca.CommandText = strCmd_1;
                                    Xlread3 = Xlcmd_cerca.ExecuteReader();
                                    cont_cig_30 = 0;
                                    try
                                    {
                                        while (Xlread3.Read())  // CIG_30$  
                                        {
                                            // Only the first matching row builds record 30. Later
                                            // rows only trigger messages, and the emptiness and
                                            // uniqueness checks run on every row.
                                            cont_cig_30++;
                                            if (cont_cig_30 == 1)
                                            {
                                                // Record 30 repeats the worker number so it lines up
                                                // with its record 20.
                                                record30 = "30" + ("000000" + cont_cig_20.ToString()).Substring(cont_cig_20.ToString().Length, 6);
                                                // When blocco_tfr is "S", the TFR fields are not
                                                // taken from the sheet and a fixed form of zeros and
                                                // spaces is used instead.
                                                if ( blocco_tfr != "S" ) { 
                                                if (Xlread3["INIZIO TFR"].ToString().Length > 0)
                                                {
                                                  record30 += Xlread3["INIZIO TFR"].ToString().Substring(6, 4) +
                                                       Xlread3["INIZIO TFR"].ToString().Substring(3, 2) +
                                                       Xlread3["INIZIO TFR"].ToString().Substring(0, 2);
                                                }
                                                else
                                                {
                                             record30 += "00000000";; 
                                                }
                                                if (Xlread3["FINE TFR"].ToString().Length > 0)
                                                {
                                                 record30 += Xlread3["FINE TFR"].ToString().Substring(6, 4) +
                                                       Xlread3["FINE TFR"].ToString().Substring(3, 2) +
                                                       Xlread3["FINE TFR"].ToString().Substring(0, 2);
                                                }
                                                else
                                                {
                                              record30 += "00000000";;
                                                }
                                                if (Xlread3["IMP TFR"].ToString().Length > 0) 
                                                {
                                                    // Amounts become cents with Convert.ToInt32(amount *
                                                    // 100), which rounds to the nearest whole value. For
                                                    // example, 1234.56 becomes 123456 and is written as
                                                    // "00123456".
                                                    val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread3["IMP TFR"]) * 100);
                                                    record30 += ("00000000"+val_dec.ToString()).Substring(val_dec.ToString().Length,8); 
                                                    // Totals for record 80 add the raw amount, not the
                                                    // cents value.
                                                    TFR_tot_rec30 += Convert.ToDecimal(Xlread3["IMP TFR"]);
                                                }
                                                else
                                                {
                                                 record30 += "00000000"; 
                                                }
                                                if (Xlread3["IRPEF SU TFR"].ToString().Length > 0)
                                                {
                                              val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread3["IRPEF SU TFR"]) * 100);
                                              record30 += ("00000000"+val_dec.ToString()).Substring(val_dec.ToString().Length,8); 
                                                    IRPEF_TFR_tot_rec30 += Convert.ToDecimal(Xlread3["IRPEF SU TFR"]);
                                                }
                                                else
                                                {
                                                   record30 += "00000000"; 
                                                }

                                                // Twenty-four zeros keep the first account field at
                                                // offset 64, where the emptiness test looks for it.
                                                record30 += "000000000000000000000000";// campi vuoti 

                                                if (Xlread3["CONTO 1"].ToString().Length > 0)
                                                {
                                                    // Account codes are left-justified in seven
                                                    // characters; the amount after them uses the
                                                    // eight-digit cents format.
                                                    record30 += (Xlread3["CONTO 1"].ToString() + "       ").Substring(0, 7);
                                                }
                                                else
                                                {
                                               record30 += "       "; 
                                                }
                                                if (Xlread3["IMP 1"].ToString().Length > 0)
                                                {
                                                   val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread3["IMP 1"]) * 100);
                                               record30 += ("00000000"+val_dec.ToString()).Substring(val_dec.ToString().Length,8); 
                                                }
                                                else
                                                {
                                                  record30 += "00000000"; 
                                                }
                                                if (Xlread3["TIPO 1"].ToString().Length > 0)
                                                {
                                                    record30 += Xlread3["TIPO 1"].ToString().Substring(0, 1);
                                                }
                                                else
                                                {
                                              record30 += " "; 
                                                }

                                                if (Xlread3["CONTO 2"].ToString().Length > 0)
                                                {
                                                    record30 += (Xlread3["CONTO 2"].ToString() + "       ").Substring(0, 7);
                                                }
                                                else
                                                {
                                              record30 += "       "; 
                                                }
                                                if (Xlread3["IMP 2"].ToString().Length > 0)
                                                {
                                                    val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread3["IMP 2"]) * 100);
                                               record30 += ("00000000"+val_dec.ToString()).Substring(val_dec.ToString().Length,8); 
                                                }
                                                else
                                                {
                                                  record30 += "00000000"; 
                                                }
                                                if (Xlread3["TIPO 2"].ToString().Length > 0)
                                                {
                                                    record30 += Xlread3["TIPO 2"].ToString().Substring(0, 1);
                                                }
                                                else
                                                {
                                              record30 += " "; 
                                                }

                                                // Padding with 142 spaces completes the record to
                                                // 238 characters.
                                                record30 += blank_30;

                                                  } else {
                                                 // In the blocked form, a start date in the sheet
                                                 // only raises a notice; the record is still built
                                                 // from the fixed literal.
                                                 if ( Xlread3["INIZIO TFR"].ToString().Length > 0)
                                                    { risp = MessageBox.Show("TFR non piu'ammesso : Msg.INPS n.2800 del 23/06/2016");
                                                    }
                                                  record30 += "00000000000000000000000000000000                               00000000        00000000 ";
                                                 }


                                            }
                                            else
                                            {
                                                MessageBox.Show("Errore il rec.30 deve essere unico");
                                            }
                                            // A record whose dates and amounts (offsets 8 to 39)
                                            // are all zero and whose first account block (64 to
                                            // 79) is blank with a zero amount counts as empty. The
                                            // counter is reduced so the record is not written.
                                            if (record30.Substring(8, 32) == "00000000000000000000000000000000" && record30.Substring(64, 16) == "       00000000 ")
                                            {
                                                MessageBox.Show(textBox1.Text + " : Record TFR vuoto !");
                                                cont_cig_30--;
                                            }
                                            // More than one non-empty row raises a warning; the
                                            // extra rows never change record30.
                                            if (cont_cig_30 > 1)
                                            {
                                                MessageBox.Show(textBox1.Text + " : Ammesso un solo record 30");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Errore rec.30:" + ex.Message);
                                        errw++;
                                    }
                                    finally
                                    {
                                        // The reader must be closed before Xlcmd_cerca runs the
                                        // next query on this connection.
                                        Xlread3.Close();
                                    }



                                    // leggo record 40
                                    strCmd_2 = @"SELECT * FROM [CIG_40$] WHERE PROG_IND=" + prog_str;
                                    Xlcmd_cerca.Connection = xlsConn;
                                    Xlcmd_cerca.CommandText = strCmd_2;
                                    Xlread4 = Xlcmd_cerca.ExecuteReader();
                                    cont_cig_40 = 0;
                                    try
                                    {
                                        while (Xlread4.Read())
                                        {
                                            // Each kept 40 row goes into records40 at the current
                                            // count. Its two-digit sequence is count plus one. A
                                            // dropped row leaves the count unchanged, so its slot
                                            // is reused and the numbering stays 01, 02, 03 and so
                                            // on.
                                            records40[cont_cig_40] = "40" + ("000000" + cont_cig_20.ToString()).Substring(cont_cig_20.ToString().Length, 6) +
                                                                         ("00" + (cont_cig_40 + 1).ToString()).Substring((cont_cig_40 + 1).ToString().Trim().Length, 2); // prog lavoratore + progressivo record
                                            // Year and month are right-aligned with zeros to four
                                            // and two digits. The one-digit intervention type
                                            // lands at offset 16, which the keep-or-drop test
                                            // reads.
                                            records40[cont_cig_40] += ("0000" + Xlread4["ANNO MENSILITA"].ToString()).Substring(Xlread4["ANNO MENSILITA"].ToString().Trim().Length, 4);
                                            records40[cont_cig_40] += ("00" + Xlread4["MESE MENSILITA"].ToString()).Substring(Xlread4["MESE MENSILITA"].ToString().Trim().Length, 2);
                                            records40[cont_cig_40] += ("0" + Xlread4["TIPO INT"].ToString()).Substring(Xlread4["TIPO INT"].ToString().Trim().Length, 1);
                                            // A week flag is "1" when the cell is "1" or S in
                                            // either case; anything else, including blank, is "0".
                                            if (Xlread4["ACC SET1"].ToString() == "1" || Xlread4["ACC SET1"].ToString().ToUpper() == "S")
                                            {
                                                records40[cont_cig_40] += "1";
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0";
                                            }
                                            // Week hours are written as hundredths in four digits,
                                            // so 7.5 becomes 750 and is written "0750".
                                            // Convert.ToInt16 overflows above 327.67, which sends
                                            // the error to the record-40 catch.
                                            if (Xlread4["ORE SET1"].ToString().Length > 0)
                                            {
                                                // Week 1 sets decore_mens and weeks 2 to 6 add to
                                                // it. ore_tot_rec20 collects the same hours for the
                                                // file-wide total.
                                                decore_mens = Convert.ToDecimal(Xlread4["ORE SET1"]);
                                                ore_tot_rec20 += Convert.ToDecimal(Xlread4["ORE SET1"]);
                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["ORE SET1"]) * 100);
                                                records40[cont_cig_40] += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // ore settimana 1
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000"; // ore settimana 1
                                            }

                                            if (Xlread4["ACC SET2"].ToString() == "1" || Xlread4["ACC SET2"].ToString().ToUpper() == "S")
                                            {
                                                records40[cont_cig_40] += "1";
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0";
                                            }
                                            if (Xlread4["ORE SET2"].ToString().Length > 0)
                                            {
                                                decore_mens += Convert.ToDecimal(Xlread4["ORE SET2"]);
                                                ore_tot_rec20 += Convert.ToDecimal(Xlread4["ORE SET2"]);
                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["ORE SET2"]) * 100);
                                                records40[cont_cig_40] += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4);// ore settimana 2
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000";// ore settimana 2
                                            }

                                            if (Xlread4["ACC SET3"].ToString() == "1" || Xlread4["ACC SET3"].ToString().ToUpper() == "S")
                                            {
                                                records40[cont_cig_40] += "1";
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0";
                                            }
                                            if (Xlread4["ORE SET3"].ToString().Length > 0)
                                            {
                                                decore_mens += Convert.ToDecimal(Xlread4["ORE SET3"]);
                                                ore_tot_rec20 += Convert.ToDecimal(Xlread4["ORE SET3"]);
                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["ORE SET3"]) * 100);
                                                records40[cont_cig_40] += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // ore settimana 3
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000";// ore settimana 3
                                            }
                                            if (Xlread4["ACC SET4"].ToString() == "1" || Xlread4["ACC SET4"].ToString().ToUpper() == "S")
                                            {
                                                records40[cont_cig_40] += "1";
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0";
                                            }
                                            if (Xlread4["ORE SET4"].ToString().Length > 0)
                                            {
                                                decore_mens += Convert.ToDecimal(Xlread4["ORE SET4"]);
                                                ore_tot_rec20 += Convert.ToDecimal(Xlread4["ORE SET4"]);
                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["ORE SET4"]) * 100);
                                                records40[cont_cig_40] += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // ore settimana 4
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000";// ore settimana 4
                                            }
                                            if (Xlread4["ACC SET5"].ToString() == "1" || Xlread4["ACC SET5"].ToString().ToUpper() == "S")
                                            {
                                                records40[cont_cig_40] += "1";
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0";
                                            }
                                            if (Xlread4["ORE SET5"].ToString().Length > 0)
                                            {
                                                decore_mens += Convert.ToDecimal(Xlread4["ORE SET5"]);
                                                ore_tot_rec20 += Convert.ToDecimal(Xlread4["ORE SET5"]);
                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["ORE SET5"]) * 100);
                                                records40[cont_cig_40] += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // ore settimana 5
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000"; // ore settimana 5
                                            }
                                            if (Xlread4["ACC SET6"].ToString() == "1" || Xlread4["ACC SET6"].ToString().ToUpper() == "S")
                                            {
                                                records40[cont_cig_40] += "1";
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0";
                                            }
                                            if (Xlread4["ORE SET6"].ToString().Length > 0)
                                            {
                                                decore_mens += Convert.ToDecimal(Xlread4["ORE SET6"]);
                                                ore_tot_rec20 += Convert.ToDecimal(Xlread4["ORE SET6"]);
                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["ORE SET6"]) * 100);
                                                records40[cont_cig_40] += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // ore settimana 6
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000"; // ore settimana 6
                                            }

                                            // The hourly pay is written in cents in five digits.
                                            // It goes through Int16, so values above 327.67 throw.
                                            if (Xlread4["RET ORARIA"].ToString().Length > 0)
                                            {
                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["RET ORARIA"]) * 100);
                                                records40[cont_cig_40] += ("00000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 5);
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "00000";
                                            }

                                            // The company rate also passes through Int16, with
                                            // four digits.
                                            if (Xlread4["RET AZIENDA"].ToString().Length > 0)
                                            {
                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["RET AZIENDA"]) * 100);
                                                records40[cont_cig_40] += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rat retr azi
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000"; // rat retr azi
                                            }

                                            if (Xlread4["NUM FIGLI"].ToString().Length > 0)
                                            {
                                                // The number of children is right-aligned in two
                                                // digits; a longer number keeps only its last two
                                                // digits.
                                                val_int = Convert.ToInt16(Xlread4["NUM FIGLI"]);
                                                records40[cont_cig_40] += ("00" + val_int.ToString()).Substring(val_int.ToString().Length, 2); // n.figli aa
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "00"; // n.figli aa
                                            }

                                            if (Xlread4["CONIUGE"].ToString().Length > 0)
                                            {
                                                records40[cont_cig_40] += Xlread4["CONIUGE"].ToString().Substring(0, 1); // coniuge a.c.
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0"; // coniuge a.c.
                                            }

                                            if (Xlread4["NUM ASCEND"].ToString().Length > 0)
                                            {
                                                // Only the last digit of the number of ascendants
                                                // fits the one-character slot.
                                                val_int = Convert.ToInt16(Xlread4["NUM ASCEND"]);
                                                records40[cont_cig_40] += ("0" + val_int.ToString()).Substring(val_int.ToString().Length, 1); // n.acend
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0"; // n.acend
                                            }

                                            // The allowance counts toward the file total even if
                                            // this row is later dropped for having no hours.
                                            if (Xlread4["IMP ANF"].ToString().Length > 0)
                                            {
                                                TR_ANF_tot_rec20 += Convert.ToDecimal(Xlread4["IMP ANF"]);
                                                val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread4["IMP ANF"]) * 100);
                                                records40[cont_cig_40] += ("0000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 7); // anf.
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000000"; // anf.
                                            }
                                            // Sixteen zeros reserve the next fields without data
                                            // from the sheet.
                                            records40[cont_cig_40] += "0000000000000000"; // cas.ferie.contr + art 30

                                            // The pension amount goes both into the record, as
                                            // seven-digit cents, and into TR_PEN_tot_rec20.
                                            if (Xlread4["TR PENS"].ToString().Length > 0)
                                            {
                                                TR_PEN_tot_rec20 += Convert.ToDecimal(Xlread4["TR PENS"]);
                                                val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread4["TR PENS"]) * 100);
                                                records40[cont_cig_40] += ("0000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 7); // trat.dif.
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000000"; // trat.dif.
                                            }
                                            records40[cont_cig_40] += "000000"; // tasse-res-acc-detr
                                            // The theoretical weekly hours use the same hundredths
                                            // format as the week columns.
                                            if (Xlread4["OR SETT"].ToString().Length > 0)
                                            {

                                                val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread4["OR SETT"]) * 100);
                                                records40[cont_cig_40] += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // ore settim. teor. 
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000"; // ore settim. teor.
                                            }

                                            if (Xlread4["GG SETT"].ToString().Length > 0)
                                            {
                                                val_int = Convert.ToInt16(Xlread4["GG SETT"]);
                                                records40[cont_cig_40] += ("0" + val_int.ToString()).Substring(val_int.ToString().Length, 1); // giorni alla sett.
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0"; // giorni alla sett.
                                            }

                                          
                                            // Monthly pay goes through Int32, so it has room for
                                            // eight-digit cents.
                                            if (Xlread4["RET MENS"].ToString().Length > 0)
                                            {
                                                val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread4["RET MENS"]) * 100);
                                                records40[cont_cig_40] += ("00000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 8); // ret.mens
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "00000000"; // ret.mens
                                            }



                                            // LSU keeps its first character, and a blank cell
                                            // defaults to N.
                                            if (Xlread4["LSU"].ToString().Length > 0)
                                            {
                                                records40[cont_cig_40] += Xlread4["LSU"].ToString().Substring(0, 1);
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "N"; ;
                                            }

                                            // Only the first character of the integer text is
                                            // kept, so 40 becomes "4".
                                            if (Xlread4["PERC RID"].ToString().Length > 0)
                                            {
                                                records40[cont_cig_40] += Convert.ToInt16(Xlread4["PERC RID"]).ToString().Substring(0, 1);
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0"; 
                                            }

                                            // The union code is right-aligned to four characters
                                            // using its untrimmed length.
                                            if (Xlread4["COD SIND"].ToString().Length > 0)
                                            {
                                                records40[cont_cig_40] += ("0000" + Xlread4["COD SIND"].ToString()).Substring(Xlread4["COD SIND"].ToString().Length, 4);
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "0000"; 
                                            }

                                            // Fiscal days are right-aligned in two digits.
                                            if (Xlread4["GG FISC"].ToString().Length > 0)
                                            {
                                                val_int = Convert.ToInt16(Xlread4["GG FISC"]);
                                                records40[cont_cig_40] += ("00" + val_int.ToString()).Substring(val_int.ToString().Length, 2);
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "00"; 
                                            }


                                            // Unlike record 20 dates, a date here that is too
                                            // short to slice is quietly replaced by zeros through
                                            // the inner catch.
                                            if (Xlread4["INIZIO INTEGR"].ToString().Length > 0)
                                            {
                                                try
                                                {
                                                records40[cont_cig_40] += Xlread4["INIZIO INTEGR"].ToString().Substring(6, 4) +
                                                                                Xlread4["INIZIO INTEGR"].ToString().Substring(3, 2) +
                                                                               Xlread4["INIZIO INTEGR"].ToString().Substring(0, 2);
                                                }
                                                catch
                                                {
                                                  records40[cont_cig_40] += "00000000";  
                                                }

                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "00000000"; 
                                            }

                                            if (Xlread4["FINE INTEGR"].ToString().Length > 0)
                                            {
                                                try
                                                {
                                                records40[cont_cig_40] += Xlread4["FINE INTEGR"].ToString().Substring(6, 4) +
                                                                                Xlread4["FINE INTEGR"].ToString().Substring(3, 2) +
                                                                                Xlread4["FINE INTEGR"].ToString().Substring(0, 2);
                                                }
                                                catch
                                                {
                                             records40[cont_cig_40] += "00000000"; 
                                                }

                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "00000000"; 
                                            }

                                            if (Xlread4["INIZIO APPL DETR"].ToString().Length > 0)
                                            {
                                                try
                                                {
                                                records40[cont_cig_40] += Xlread4["INIZIO APPL DETR"].ToString().Substring(6, 4) +
                                                                                Xlread4["INIZIO APPL DETR"].ToString().Substring(3, 2) +
                                                                                Xlread4["INIZIO APPL DETR"].ToString().Substring(0, 2); 
                                                }
                                                catch
                                                {
                                               records40[cont_cig_40] += "00000000";  
                                                }
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "00000000"; 
                                            }

                                            if (Xlread4["DETR A11"].ToString().Length > 0)
                                            {
                                                records40[cont_cig_40] += Xlread4["DETR A11"].ToString().Substring(0, 1);
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "N"; 
                                            }
                                            // Two N flags and 24 zeros fill fields that are not
                                            // read from the sheet.
                                            records40[cont_cig_40] += "NN000000000000000000000000"; 



                                            // A non-numeric time code becomes "00" instead of
                                            // failing the row.
                                            if (Xlread4["COD ORARIO"].ToString().Length > 0)
                                            {
                                                try
                                                {
                                                val_int = Convert.ToInt16(Xlread4["COD ORARIO"]);
                                                records40[cont_cig_40] += ("00" + val_int.ToString()).Substring(val_int.ToString().Length, 2);  
                                                }
                                                catch
                                                {
                                             records40[cont_cig_40] += "00"; 
                                                }

                                            }
                                            else
                                            {
                                                records40[cont_cig_40] += "00"; 
                                            }

                                            // Adding 68 spaces completes the record at 238
                                            // characters.
                                            records40[cont_cig_40] += blank_40;

                                            // A row is kept when it has hours or when its
                                            // intervention type at offset 16 is "4". Otherwise its
                                            // slot is cleared and the count is not advanced, so
                                            // the next row overwrites the slot.
                                            if (decore_mens > 0 || records40[cont_cig_40].Substring(16, 1) == "4")
                                            {
                                                cont_cig_40++;
                                            }
                                            else
                                            {
                                                records40[cont_cig_40] = null;
                                                MessageBox.Show(textBox1.Text + " : Record mensilità corr. privo di ore !");    
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Errore rec.40:" + ex.Message);
                                        // The failing row's slot is cleared. The write loop stops
                                        // at the first null, so earlier kept rows are still
                                        // written and the remaining rows for this worker are not
                                        // read.
                                        records40[cont_cig_40] = null;
                                        errw++;
                                    }
                                    finally
                                    {
                                        Xlread4.Close();
                                    }


                                    try
                                    {
                                        // The record-50 query runs in its own try; a failure only
                                        // leaves the count at 0.
                                        strCmd_3 = @"SELECT * FROM [CIG_50$] WHERE PROG_IND=" + prog_str;
                                        Xlcmd_cerca.Connection = xlsConn;
                                        Xlcmd_cerca.CommandText = strCmd_3;
                                        Xlread5 = Xlcmd_cerca.ExecuteReader();
                                    }
                                    catch (Exception)
                                    {
                                        cont_cig_50 = 0;
                                    }
                                    // Rows are read only when a reader object exists.
                                    if (Xlread5 != null)
                                    {
                                        cont_cig_50 = 0;
                                        try
                                        {
                                            while (Xlread5.Read())
                                            {
                                                // The cut-off error marker is cleared per row, so
                                                // only the row that builds record50 decides whether
                                                // it is written.
                                                err_3446 = "";
                                                ap1_ma = 0;
                                                cont_cig_50++;
                                                if (cont_cig_50 == 1)
                                                {
                                                    // Record 50 is "50" plus the worker number, then
                                                    // four 57-character blocks for MA1 to MA4 and a
                                                    // closing "00", for 238 in total. Each block holds
                                                    // start, end, year, month, hours, type, two rates,
                                                    // eight zeros, pension and union fields.
                                                    record50 = "50" + ("000000" + cont_cig_20.ToString()).Substring(cont_cig_20.ToString().Length, 6);
                                                    if (Xlread5["INIZIO MA1"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["INIZIO MA1"].ToString().Substring(6, 4) +
                                                               Xlread5["INIZIO MA1"].ToString().Substring(3, 2) +
                                                               Xlread5["INIZIO MA1"].ToString().Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000";
;
                                                    }
                                                    if (Xlread5["FINE MA1"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["FINE MA1"].ToString().Substring(6, 4) +
                                                               Xlread5["FINE MA1"].ToString().Substring(3, 2) +
                                                               Xlread5["FINE MA1"].ToString().Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000";
                                                    }
                                                    // Block 1's end date sits at offsets 16 to 23. As
                                                    // yyyymmdd text it compares in date order, and a
                                                    // date after the fixed cut-off marks the record as
                                                    // rejected. An absent date of zeros sorts first.
                                                    app_ma = record50.Substring(16, 8);
                                                    ap1_ma = String.Compare(app_ma, "20161231", true);
                                                    if (ap1_ma == 1 ) { err_3446 = "ma1"; }

                                                    if (Xlread5["ANNO MA1"].ToString().Length > 0)
                                                    {
                                                        val_int = Convert.ToInt16(Xlread5["ANNO MA1"]);
                                                        record50 += ("0000" + val_int.ToString()).Substring(val_int.ToString().Length, 4); // aa ma1
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // aa ma1
                                                    }

                                                    if (Xlread5["MA1"].ToString().Length > 0)
                                                    {
                                                        val_int = Convert.ToInt16(Xlread5["MA1"]);
                                                        record50 += ("00" + val_int.ToString()).Substring(val_int.ToString().Length, 2); // mese ma1
                                                    }
                                                    else
                                                    {
                                                        record50 += "00"; // mese ma1
                                                    }

                                                    if (Xlread5["ORE MA1"].ToString().Length > 0)
                                                    {
                                                        // Hours are written as hundredths in six digits
                                                        // through Int32, so they allow more than the
                                                        // four-digit week hours in record 40.
                                                        val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread5["ORE MA1"]) * 100);
                                                        record50 += ("000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 6); // ore ma1
                                                    }
                                                    else
                                                    {
                                                        record50 += "000000"; // ore ma1
                                                    }

                                                    // With no type given, a month value other than blank
                                                    // or "0" defaults the type to A; otherwise a space
                                                    // is written.
                                                    if (Xlread5["TIPO MA1"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["TIPO MA1"].ToString().Substring(0, 1); // tipo ma1
                                                    }
                                                    else
                                                    {

                                                        if (Xlread5["MA1"].ToString().Length > 0 && Xlread5["MA1"].ToString() != "0")
                                                        {
                                                            record50 += "A"; 
                                                        }
                                                        else
                                                        {
                                                            record50 += " "; 
                                                        }
                                                    }




                                                    if (Xlread5["RATEO MA1"].ToString().Length > 0)
                                                    {
                                                        // Rates are written as hundredths in four digits
                                                        // through Int16.
                                                        val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread5["RATEO MA1"]) * 100);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rateo ma1
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // rateo ma1
                                                    }

                                                    if (Xlread5["RATEO AZ MA1"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread5["RATEO AZ MA1"]) * 100);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rateo azi
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // rateo azi
                                                    }

                                                    record50 += "00000000";// cons ass

                                                    // Pension amounts from every MA block also go into
                                                    // the record-80 pension total.
                                                    if (Xlread5["TR PENS MA1"].ToString().Length > 0)
                                                    {
                                                        TR_PEN_tot_rec20 += Convert.ToDecimal(Xlread5["TR PENS MA1"]);
                                                        val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread5["TR PENS MA1"]) * 100);
                                                        record50 += ("00000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 8); // tratt dif
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000"; // tratt dif
                                                    }




                                                    if (Xlread5["SIND MA1"].ToString().Length > 0)
                                                    {
                                                        // The union value is used as a plain integer without
                                                        // scaling by 100, despite being stored in val_dec.
                                                        val_dec = Convert.ToInt16(Xlread5["SIND MA1"]);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // RID SIND
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // RID SIND
                                                    }







                                                    if (Xlread5["INIZIO MA2"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["INIZIO MA2"].ToString().Substring(6, 4) +
                                                               Xlread5["INIZIO MA2"].ToString().Substring(3, 2) +
                                                               Xlread5["INIZIO MA2"].ToString().Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000";
                                                    }

                                                    if (Xlread5["FINE MA2"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["FINE MA2"].ToString().Substring(6, 4) +
                                                               Xlread5["FINE MA2"].ToString().Substring(3, 2) +
                                                               Xlread5["FINE MA2"].ToString().Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000";
                                                    }

                                                    // Block 2 starts at offset 65, so its end date is at
                                                    // 73. Blocks 2 to 4 share a cut-off that is
                                                    // different from block 1's. Each failing block
                                                    // overwrites the marker with its own name.
                                                    app_ma = record50.Substring(73, 8);
                                                    ap1_ma = String.Compare(app_ma, "20150630", true);
                                                    if (ap1_ma == 1 ) { err_3446 = "ma2"; }

                                                    if (Xlread5["ANNO MA2"].ToString().Length > 0)
                                                    {
                                                        val_int = Convert.ToInt16(Xlread5["ANNO MA2"]);
                                                        record50 += ("0000" + val_int.ToString()).Substring(val_int.ToString().Length, 4); // aa ma2
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // aa ma2
                                                    }

                                                    if (Xlread5["MA2"].ToString().Length > 0)
                                                    {
                                                        val_int = Convert.ToInt16(Xlread5["MA2"]);
                                                        record50 += ("00" + val_int.ToString()).Substring(val_int.ToString().Length, 2); // mese ma2
                                                    }
                                                    else
                                                    {
                                                        record50 += "00"; // mese ma2
                                                    }

                                                    if (Xlread5["ORE MA2"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread5["ORE MA2"]) * 100);
                                                        record50 += ("000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 6); // ore ma2
                                                    }
                                                    else
                                                    {
                                                        record50 += "000000"; // ore ma2
                                                    }

                                                    if (Xlread5["TIPO MA2"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["TIPO MA2"].ToString().Substring(0, 1); // tipo ma2
                                                    }
                                                    else
                                                    {
                                                        appx = Xlread5["MA2"].ToString();
                                                        if (Xlread5["MA2"].ToString().Length > 0 && Xlread5["MA2"].ToString() != "0")
                                                        {
                                                            record50 += "A";
                                                        }
                                                        else
                                                        {
                                                            record50 += " ";
                                                        }
                                                    }

                                                    if (Xlread5["RATEO MA2"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread5["RATEO MA2"]) * 100);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rateo ma2
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // rateo ma2
                                                    }

                                                    if (Xlread5["RATEO AZ MA2"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread5["RATEO AZ MA2"]) * 100);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rateo azi
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // rateo azi
                                                    }

                                                    record50 += "00000000";// cons ass

                                                    if (Xlread5["TR PENS MA2"].ToString().Length > 0)
                                                    {
                                                        TR_PEN_tot_rec20 += Convert.ToDecimal(Xlread5["TR PENS MA2"]);
                                                        val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread5["TR PENS MA2"]) * 100);
                                                        record50 += ("00000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 8); // tratt dif
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000"; // tratt dif
                                                    }


                                                    if (Xlread5["SIND MA2"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Xlread5["SIND MA2"]);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // RID SIND
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // RID SIND
                                                    }



                                                    if (Xlread5["INIZIO MA3"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["INIZIO MA3"].ToString().Substring(6, 4) +
                                                               Xlread5["INIZIO MA3"].ToString().Substring(3, 2) +
                                                               Xlread5["INIZIO MA3"].ToString().Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000";
                                                    }

                                                    if (Xlread5["FINE MA3"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["FINE MA3"].ToString().Substring(6, 4) +
                                                               Xlread5["FINE MA3"].ToString().Substring(3, 2) +
                                                               Xlread5["FINE MA3"].ToString().Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000";
                                                    }
                                                    // Block 3's end date is at offset 130 (block start
                                                    // 122 plus 8).
                                                    app_ma = record50.Substring(130, 8);
                                                    ap1_ma = String.Compare(app_ma, "20150630", true);
                                                    if (ap1_ma == 1 ) { err_3446 = "ma3"; }

                                                    if (Xlread5["ANNO MA3"].ToString().Length > 0)
                                                    {
                                                        val_int = Convert.ToInt16(Xlread5["ANNO MA3"]);
                                                        record50 += ("0000" + val_int.ToString()).Substring(val_int.ToString().Length, 4); // aa ma3
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // aa ma3
                                                    }

                                                    if (Xlread5["MA3"].ToString().Length > 0)
                                                    {
                                                        val_int = Convert.ToInt16(Xlread5["MA3"]);
                                                        record50 += ("00" + val_int.ToString()).Substring(val_int.ToString().Length, 2); // mese ma3
                                                    }
                                                    else
                                                    {
                                                        record50 += "00"; // mese  ma3
                                                    }

                                                    if (Xlread5["ORE MA3"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread5["ORE MA3"]) * 100);
                                                        record50 += ("000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 6); // ore ma3
                                                    }
                                                    else
                                                    {
                                                        record50 += "000000"; // ore ma3
                                                    }

                                                    if (Xlread5["TIPO MA3"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["TIPO MA3"].ToString().Substring(0, 1); // tipo ma3
                                                    }
                                                    else
                                                    {

                                                        if (Xlread5["MA3"].ToString().Length > 0 && Xlread5["MA3"].ToString() != "0")
                                                        {
                                                            record50 += "A"; ; 
                                                        }
                                                        else
                                                        {
                                                            record50 += " "; 
                                                        }
                                                    }

                                                    if (Xlread5["RATEO MA3"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread5["RATEO MA3"]) * 100);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rateo ma3
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // rateo ma3
                                                    }

                                                    if (Xlread5["RATEO AZ MA3"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread5["RATEO AZ MA3"]) * 100);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rateo azi
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // rateo azi
                                                    }

                                                    record50 += "00000000";// cons ass

                                                    if (Xlread5["TR PENS MA3"].ToString().Length > 0)
                                                    {
                                                        TR_PEN_tot_rec20 += Convert.ToDecimal(Xlread5["TR PENS MA3"]);
                                                        val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread5["TR PENS MA3"]) * 100);
                                                        record50 += ("00000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 8); // tratt dif
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000"; // tratt dif
                                                    }


                                                    if (Xlread5["SIND MA3"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Xlread5["SIND MA3"]);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // RID SIND
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // RID SIND
                                                    }




                                                    if (Xlread5["INIZIO MA4"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["INIZIO MA4"].ToString().Substring(6, 4) +
                                                               Xlread5["INIZIO MA4"].ToString().Substring(3, 2) +
                                                               Xlread5["INIZIO MA4"].ToString().Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000";
                                                    }

                                                    if (Xlread5["FINE MA4"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["FINE MA4"].ToString().Substring(6, 4) +
                                                               Xlread5["FINE MA4"].ToString().Substring(3, 2) +
                                                               Xlread5["FINE MA4"].ToString().Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000";
                                                    }

                                                    // Block 4 starts at 179, so its end date is at 187.
                                                    app_ma = record50.Substring(187, 8);
                                                    ap1_ma = String.Compare(app_ma, "20150630", true);
                                                    if (ap1_ma == 1) { err_3446 = "ma4"; }

                                                    if (Xlread5["ANNO MA4"].ToString().Length > 0)
                                                    {
                                                        val_int = Convert.ToInt16(Xlread5["ANNO MA4"]);
                                                        record50 += ("0000" + val_int.ToString()).Substring(val_int.ToString().Length, 4); // aa ma4
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // aa ma4
                                                    }

                                                    if (Xlread5["MA4"].ToString().Length > 0)
                                                    {
                                                        val_int = Convert.ToInt16(Xlread5["MA4"]);
                                                        record50 += ("00" + val_int.ToString()).Substring(val_int.ToString().Length, 2); // mese  ma4
                                                    }
                                                    else
                                                    {
                                                        record50 += "00"; // mese  ma4
                                                    }

                                                    if (Xlread5["ORE MA4"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread5["ORE MA4"]) * 100);
                                                        record50 += ("000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 6); // ore ma4
                                                    }
                                                    else
                                                    {
                                                        record50 += "000000"; // ore ma4
                                                    }

                                                    if (Xlread5["TIPO MA4"].ToString().Length > 0)
                                                    {
                                                        record50 += Xlread5["TIPO MA4"].ToString().Substring(0, 1); // tipo ma4
                                                    }
                                                    else
                                                    {

                                                        if (Xlread5["MA4"].ToString().Length > 0 && Xlread5["MA4"].ToString() != "0")
                                                        {
                                                            record50 += "A"; 
                                                        }
                                                        else
                                                        {
                                                            record50 += " "; 
                                                        }
                                                    }


                                                    if (Xlread5["RATEO MA4"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread5["RATEO MA4"]) * 100);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rateo ma4
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // rateo ma4
                                                    }

                                                    if (Xlread5["RATEO AZ MA4"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Convert.ToDecimal(Xlread5["RATEO AZ MA4"]) * 100);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // rateo azi
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // rateo azi
                                                    }

                                                    record50 += "00000000";// cons ass

                                                    if (Xlread5["TR PENS MA4"].ToString().Length > 0)
                                                    {
                                                        TR_PEN_tot_rec20 += Convert.ToDecimal(Xlread5["TR PENS MA4"]);
                                                        val_dec = Convert.ToInt32(Convert.ToDecimal(Xlread5["TR PENS MA4"]) * 100);
                                                        record50 += ("00000000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 8); // tratt dif
                                                    }
                                                    else
                                                    {
                                                        record50 += "00000000"; // tratt dif
                                                    }


                                                    if (Xlread5["SIND MA4"].ToString().Length > 0)
                                                    {
                                                        val_dec = Convert.ToInt16(Xlread5["SIND MA4"]);
                                                        record50 += ("0000" + val_dec.ToString()).Substring(val_dec.ToString().Length, 4); // RID SIND
                                                    }
                                                    else
                                                    {
                                                        record50 += "0000"; // RID SIND
                                                    }


                                                    // The final two characters bring the record to 238.
                                                    record50 += "00";// alma riservato 

                                                }
                                                else
                                                {
                                                    MessageBox.Show("Errore : Ammesso un solo record 50");
                                                }
                                                // When the MA1 start date, end date, year, month and
                                                // hours (offsets 8 to 35) are all zero, the record
                                                // counts as empty, and the decrement keeps it from
                                                // being written.
                                                if (record50.Substring(8, 28) == "0000000000000000000000000000")
                                                {
                                                    MessageBox.Show(textBox1.Text + " : Record mensilità agg. privo di dati !");
                                                    cont_cig_50--;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show("Errore rec.50: " + ex.Message);
                                            // Any read error clears the count, so no record 50 is
                                            // written for this worker.
                                            cont_cig_50 = 0;
                                            errw++;
                                        }
                                        finally
                                        {

                                            Xlread5.Close();
                                        }
                                    }

                                    // scrivo i 4 tipi 

                                    try
                                    {
                                        // A worker appears in the file only when at least one
                                        // detail counter is non-zero. A worker with no detail rows
                                        // writes nothing and keeps its number for the next worker.
                                        if (cont_cig_30 != 0 || cont_cig_40 != 0 || cont_cig_50 != 0 || cont_cig_58 != 0)
                                        {
                                            // Record 20 always comes first, so the detail lines
                                            // that follow belong to it.
                                            outFile.WriteLine(record20.ToUpper());
                                            if (cont_cig_30 != 0)
                                            {
                                                // The same emptiness test as during reading is
                                                // repeated before record 30 is written.
                                                if (record30.Substring(8, 32) != "00000000000000000000000000000000" || record30.Substring(64, 16) != "       00000000 ")
                                                {
                                                    outFile.WriteLine(record30.ToUpper());
                                                    m30++;
                                                }
                                            }
                                            // The loop writes slots from index 0 up to the first
                                            // null or empty entry and clears each one. This keeps
                                            // records40 clean for the next worker.
                                            cont_cig_40 = 0;
                                            while (records40[cont_cig_40] != "" && records40[cont_cig_40] != null)
                                            {
                                                outFile.WriteLine(records40[cont_cig_40].ToUpper());
                                                records40[cont_cig_40] = null;
                                                cont_cig_40++;
                                                m40++;
                                            }

                                            // Record 50 is written only when it was counted, is
                                            // not empty and no block passed its cut-off date; a
                                            // rejected record only raises a notice.
                                            if (cont_cig_50 != 0)
                                            {
                                                if (record50.Substring(8, 28) != "0000000000000000000000000000")
                                                {
                                                    if (err_3446 == "") { outFile.WriteLine(record50.ToUpper()); m50++; }
                                                    else { MessageBox.Show("Record mensilita' aggiuntiva non inserito : msg.INPS 3446 "); }
                                                }
                                            }


                                            // The worker number advances only here, after a
                                            // worker's lines are written.
                                            cont_cig_20++;
                                            record20 = "";
                                            cont_cig_30 = 0;
                                            cont_cig_40 = 0;
                                            cont_cig_50 = 0;
                                            cont_cig_58 = 0;
                                        }
                                    }
                                    catch
                                    {
                                        // A write failure for one worker is counted, and the loop
                                        // goes on to the next worker.
                                        MessageBox.Show(textBox1.Text + " : Errore in scrittura dati pagamento !");
                                        errw++;
                                    }
                                } // controllo progressivo count >0
                            }
                            // Closing the worker reader ends the loop's use of the connection,
                            // which the finally block then closes.
                            Xlread1.Close();
                    }
                    catch (Exception ex)
                    {
                        // Failures outside the per-worker handlers, such as a worker query that
                        // cannot run, end the loop early. The trailer records are still written
                        // afterwards.
                        MessageBox.Show("Errore: rec.20" + ex.Message);
                        errw++;
                    }
                    finally
                    {
                        xlsConn.Close();
                    }

                    // The counter started at 1 and was raised once per written worker, so three
                    // written workers leave 4, which becomes 3 here.
                    cont_cig_20--;

                    // Record 80 holds the worker count and the file totals in cents. For example,
                    // 1234.5 hours becomes 123450 and is written "00123450" in the eight-digit
                    // hours field.
                    String rec_80 = "80" + ("000000" + cont_cig_20.ToString()).Substring(cont_cig_20.ToString().Trim().Length, 6); 
                    rec_80 += ("00000000" + Convert.ToInt32(ore_tot_rec20 * 100).ToString()).Substring(Convert.ToInt32(ore_tot_rec20 * 100).ToString().Trim().Length, 8); 
                    rec_80 += ("0000000000" + Convert.ToInt32(TR_ANF_tot_rec20 * 100).ToString()).Substring(Convert.ToInt32(TR_ANF_tot_rec20 * 100).ToString().Trim().Length, 10);
                    rec_80 += "0000000000";
                    rec_80 += ("0000000000" + Convert.ToInt32(TFR_tot_rec30 * 100).ToString()).Substring(Convert.ToInt32(TFR_tot_rec30 * 100).ToString().Trim().Length, 10);
                    rec_80 += ("0000000000" + Convert.ToInt32(IRPEF_TFR_tot_rec30 * 100).ToString()).Substring(Convert.ToInt32(IRPEF_TFR_tot_rec30 * 100).ToString().Trim().Length, 10);
                    rec_80 += ("0000000000" + Convert.ToInt32(TR_PEN_tot_rec20 * 100).ToString()).Substring(Convert.ToInt32(TR_PEN_tot_rec20 * 100).ToString().Trim().Length, 10);   
                    rec_80 += "0000000000000000000000000000000000000000000000000000000000"; // contributi inps + amm.pubb + EE
                    rec_80 += "                                                                                                                  "; 
                    outFile.WriteLine(rec_80);

                    // The 90 trailer repeats the four characters from pathper used in record 00.
                    // It then lists the written counts of workers and of 30, 40 and 50 records,
                    // seven digits each.
                    String rec_90 = "90" + VariabiliGlobali.Globals.pathper.Substring(VariabiliGlobali.Globals.pathper.Length - 10, 4) + "0000001" +
                        ("0000000" + cont_cig_20.ToString()).Substring(cont_cig_20.ToString().Trim().Length, 7) +
                        ("0000000" + m30.ToString()).Substring(m30.ToString().Trim().Length, 7) +
                        ("0000000" + m40.ToString()).Substring(m40.ToString().Trim().Length, 7) +
                        ("0000000" + m50.ToString()).Substring(m50.ToString().Trim().Length, 7);
                    rec_90 += "000000000000000000001                                                                                                                                                                                ";
                    outFile.WriteLine(rec_90);
                    // Closing flushes the writer; until this point the file may be incomplete on
                    // disk.
                    outFile.Close();
                    label4.Visible = false;
                    // A file with no workers is reported as invalid but stays on disk with its
                    // header and trailer records.
                    if (cont_cig_20 > 0)
                    {
                        // The completion message differs only in whether any error was counted
                        // during the run.
                        if (errw == 0)  { 
                        MessageBox.Show("Creazione file CIG eseguita regolarmente: " + app_pathper + "SR41_" +
                            app_pathper.Substring(app_pathper.Length - 36, 10) + "_" +
                            app_pathper.Substring(app_pathper.Length - 21, 2) + "_" +
                            app_pathper.Substring(app_pathper.Length - 25, 4) + ".TXT");
                        } else {
                        MessageBox.Show("Creazione file CIG eseguita con errori: " + app_pathper + "SR41_" +
                            app_pathper.Substring(app_pathper.Length - 36, 10) + "_" +
                            app_pathper.Substring(app_pathper.Length - 21, 2) + "_" +
                            app_pathper.Substring(app_pathper.Length - 25, 4) + ".TXT");
                                 }
                        // Form7 receives the full path of the new file. It is shown only if the
                        // shared flag was not set to "9" meanwhile.
                        Form controllo = new Form7(app_pathper + "SR41_" +
                                app_pathper.Substring(app_pathper.Length - 36, 10) + "_" +
                                app_pathper.Substring(app_pathper.Length - 21, 2) + "_" +
                                app_pathper.Substring(app_pathper.Length - 25, 4) + ".TXT");
                               if ( VariabiliGlobali.Globals.ciclo != "9") { controllo.ShowDialog();}
                    }
                    else
                    {
                        MessageBox.Show("File CIG non valido: nessun lavoratore inserito !");
                    }
                }  // fine controllo esistenza file excel
            }
        }
    }
}
