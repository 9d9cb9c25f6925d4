/*
 * Builds one fixed-width text file from a folder of filled-in SR41 PDF forms, and can also copy
 * the worker rows into a copy of an Excel template. crea_sm_da_pdf first reads three line-based
 * text files (presenter, company and payment period) into form fields and writes records 00 and
 * 10. It then takes the sorted PDFs one by one, checks each form's version and company code, and
 * writes a 20 record, an optional 30 record, up to six 40 records and an optional 50 record for
 * each worker. It ends with totals in records 80 and 90. Numeric form values pass through
 * gest_campo, which rewrites the shared field campo in place, so campo is set just before each
 * call and read just after it. Counters and running totals declared before the PDF loop carry over
 * all workers into the closing records, and conn_xls records whether the Excel copy can still take
 * inserts.
 */
using System;
using System.Collections.Generic;
#region Using directives
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
#endregion


namespace sm_cig_pdf
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Runs the whole conversion synchronously on the UI thread and returns nothing. Its
        /// results are the output text file, the optional Excel copy, message boxes and error log
        /// files. path_per supplies the 10-character company code from offset 18 and 4 characters
        /// from offset 47 for record 00, so it must be at least 51 characters long. The period data
        /// itself is read from Globals.pathper, whose first 53 characters are used as the output
        /// folder.
        /// </summary>
        public void crea_sm_da_pdf(string path_pdf, string path_per)
        {

            // The text box shows each worker's name while the loop runs. It is hidden again only
            // after the closing records are written without error.
            textBox1.Visible = true;

            // Form.ActiveForm is null when no form of the application has focus, so these calls
            // assume the method starts while a window of the application is active. Refresh
            // repaints now because the long loop below never returns to the message pump.
            Form.ActiveForm.Activate();
            Form.ActiveForm.Focus();
            Form.ActiveForm.Refresh();
            // The three buttons are hidden for the whole run, and nothing in this method shows
            // them again.
            button3.Visible = false;
            button4.Visible = false;
            button1.Visible = false;

            errw = 0;

            // lettura record 00

            try
            {
                // The presenter file is read strictly by line order: ten lines go into the fields
                // used by record 00. A file with fewer lines leaves the later fields null, and the
                // space padding below turns null into blanks.
                StreamReader d = File.OpenText(VariabiliGlobali.Globals.dove_cig_sm + "\\CIG_SM_00.TXT");
                den_00 = d.ReadLine();
                cf_00 = d.ReadLine();
                ind_00 = d.ReadLine();
                nci_00 = d.ReadLine();
                com_00 = d.ReadLine();
                pro_00 = d.ReadLine();
                cap_00 = d.ReadLine();
                mail_00 = d.ReadLine();
                tel_00 = d.ReadLine();
                mat_00 = d.ReadLine();
                d.Close();

            }

            catch
            {
                // Any failure opening or reading this file ends the process with exit code 0. The
                // output file is created only later, so no partial output is left behind.
                MessageBox.Show("Errore lettura dati presentatore supporto");
                System.Environment.Exit(0);

            }

            // lettura record 10

            String cod_azi = path_per.Substring(18, 10);

            try
            {
                // The company file path uses cod_azi twice, once in the folder name and once in
                // the file name. Its line order differs from the presenter file: the registration
                // number comes before the mail and phone lines, so the two files cannot be
                // swapped.
                StreamReader d = File.OpenText(VariabiliGlobali.Globals.dove_cig_sm + "\\CIG_AZI_" + cod_azi + "\\" + cod_azi + ".TXT");
                den_10 = d.ReadLine();
                cf_10 = d.ReadLine();
                ind_10 = d.ReadLine();
                nci_10 = d.ReadLine();
                com_10 = d.ReadLine();
                pro_10 = d.ReadLine();
                cap_10 = d.ReadLine();
                mat_10 = d.ReadLine();
                mail_10 = d.ReadLine();
                tel_10 = d.ReadLine();
                

                d.Close();
            }
            catch
            {
                // Handled like the presenter file: the process ends before any output exists.
                MessageBox.Show("Errore lettura dati aziendali");
                System.Environment.Exit(0);
            }


            // lettura record 10,1,2
            try
            {

                // The period file has fourteen lines read in fixed order. The first schedule
                // triple (oro, ggo, coo) and the second (ori, ggi, coi) are each joined below into
                // one schedule code.
                StreamReader d = File.OpenText(VariabiliGlobali.Globals.pathper);
                dal_pe = d.ReadLine();
                al_pe = d.ReadLine();
                dec_pe = d.ReadLine();
                dde_pe = d.ReadLine();
                aut_pe = d.ReadLine();
                dau_pe = d.ReadLine();
                oro_pe = d.ReadLine();
                ggo_pe = d.ReadLine();
                coo_pe = d.ReadLine();
                ori_pe = d.ReadLine();
                ggi_pe = d.ReadLine();
                coi_pe = d.ReadLine();
                sap_pe = d.ReadLine();
                rid_pe = d.ReadLine();

                orao_azi = oro_pe + ggo_pe + coo_pe; // orario = ore 
                orai_azi = ori_pe + ggi_pe + coi_pe;

                d.Close();
            }
            catch
            {
                // A missing or unreadable period file also ends the process before the output file
                // exists.
                MessageBox.Show("Errore lettura dati periodo pagamento");
                System.Environment.Exit(0);
            }

            // Globals.pathper must have at least 53 characters, and that prefix is the folder for
            // the output text file, the Excel copy and the error logs. app_pathper starts with the
            // same prefix, so the output name built next takes a 10-, a 2- and a 4-character slice
            // of that folder path (offsets 18, 33 and 29). new StreamWriter overwrites any earlier
            // file of that name.
            app_pathper = VariabiliGlobali.Globals.pathper.Substring(0, 53) + "\\SR41_da_xls.TXT";

            // Creazione e apertura file di uscita supporto cig

            StreamWriter c = new StreamWriter(VariabiliGlobali.Globals.pathper.Substring(0, 53) + "\\SR41__" + app_pathper.Substring(18, 10) + "_" + app_pathper.Substring(33, 2) + "_" + app_pathper.Substring(29, 4) + ".TXT");

            // Creazione record 00

            String record_00 = "00";
            // Each text field is padded by appending spaces and then cut by taking a Substring
            // from 0. Short, empty and null values all come out at exactly the column width: "AB"
            // cut to width 5 becomes "AB   ". Position alone defines the layout, so every field
            // here and in the other records must keep its exact width.
            record_00 += (den_00 + "                                ").Substring(0, 32);
            record_00 += (ind_00 + "                                ").Substring(0, 32);
            record_00 += (nci_00 + "                                ").Substring(0, 5);
            record_00 += (com_00 + "                                ").Substring(0, 23);
            record_00 += (pro_00 + "                                ").Substring(0, 2);
            record_00 += (cap_00 + "                                ").Substring(0, 5);
            // Four characters from offset 47 of path_per go in with no padding.
            record_00 += path_per.Substring(47, 4);
            record_00 += (tel_00 + "                                ").Substring(0, 14);
            record_00 += (cf_00 + "                                ").Substring(0, 16);
            record_00 += (mat_00 + "                                ").Substring(0, 10);
            record_00 += "D";
            record_00 += "SM_CIG      ";
            // Builds today's date as yyyymmdd from positions in oggi.ToString(). This assumes the
            // current culture prints the date as dd/MM/yyyy first, which becomes yyyyMMdd here.
            record_00 += oggi.ToString().Substring(6, 4) + oggi.ToString().Substring(3, 2) + oggi.ToString().Substring(0, 2);
            record_00 += "000000000000000000000";
            record_00 += "E";
            // The mail field needs a longer padding string because its width, 50, is more than the
            // usual 32 spaces. With all the fields above, record 00 is 238 characters long.
            record_00 += (mail_00 + "                                                   ").Substring(0, 50);
            c.WriteLine(record_00);

            // Creazione record 10,1,2


            String record_10 = "10" + (mat_10 + "                                ").Substring(0, 10);
            // Record 10 repeats the company block with the same widths as record 00, but starts
            // with the 10-character registration number right after the record type.
            record_10 += (den_10 + "                                ").Substring(0, 32);
            record_10 += (ind_10 + "                                ").Substring(0, 32);
            record_10 += (nci_10 + "                                ").Substring(0, 5);
            record_10 += (com_10 + "                                ").Substring(0, 23);
            record_10 += (pro_10 + "                                ").Substring(0, 2);
            record_10 += (cap_10 + "                                ").Substring(0, 5);
            record_10 += (cf_10 + "                                ").Substring(0, 16);

            // The period start and end are copied as they appear in the period file, only padded
            // or cut to 8 characters, so that file must already hold them in the output layout.
            record_10 += (dal_pe + "                                ").Substring(0, 8);
            record_10 += (al_pe + "                                ").Substring(0, 8);

            // dec_pe deve essere numerico per sicurezza

            String dec_pe_n = (("000000"+dec_pe.Trim()).Substring(dec_pe.Trim().Length,6));
            // dec_pe_n right-aligns the trimmed value in six zero-filled characters. Six zeros are
            // put in front and six characters are taken starting at the value's length, which
            // keeps the last six: "123" gives "000123" and "1234567" gives "234567". The same
            // pad-and-slice idiom appears throughout the file with other widths. Unlike the
            // space-padded fields, dec_pe is trimmed directly, so its line must be present.
            record_10 += dec_pe_n;
            record_10 += (dde_pe + "                                ").Substring(0, 8);

            // Same left zero-padding, here to twelve characters.
            String aut_pe_n = (("000000000000" + aut_pe.Trim()).Substring(aut_pe.Trim().Length, 12));
            record_10 += aut_pe_n;

            // This field is padded with zeros rather than spaces, so an empty value gives eight
            // zeros.
            record_10 += (dau_pe + "00000000").Substring(0, 8);
            record_10 += "000000";
            // The schedule parts are cut at fixed widths of 4, 1, 4 and 1. This code is outside
            // any try, so a shorter or missing line throws out of the method here.
            record_10 += oro_pe.Substring(0, 4);
            record_10 += ggo_pe.Substring(0, 1);
            record_10 += ori_pe.Substring(0, 4);
            record_10 += ggi_pe.Substring(0, 1);
            record_10 += "00000";
            record_10 += "0001";
            record_10 += "000000000";
            record_10 += "E";
            // rid, coo and coi must each have at least two characters. With the fixed tail, record
            // 10 is 238 characters long, the same as record 00.
            record_10 += rid_pe.Substring(0, 2);
            record_10 += coo_pe.Substring(0, 2);
            record_10 += coi_pe.Substring(0, 2);
            record_10 += "00";
            record_10 += "000000000000000000";

            c.WriteLine(record_10);

            // preparazione file excel : rigenera il file da modello 
            
            String app_xls = VariabiliGlobali.Globals.path_pgm + "\\sm_cig.xls";
            // app_s will hold the path of the working Excel copy. It stays empty when the template
            // is missing.
            String app_s = "";
            // conn_xls is the Excel state used by every insert below. "F" means the template is
            // absent, "V" means the copy is open, "E" means copying or opening failed, and "E1"
            // means an insert failed. Inserts run only while it is "V", so the first failure turns
            // off Excel output for the rest of the run, while the text file continues.
            String conn_xls = "F";

            // istanza connessione xls

            OleDbConnection Dbconn = new OleDbConnection();
            // The connection and command are created even when there is no template, so the later
            // Close and Dispose calls never see null. cmd is shared by every insert, and its text
            // and parameters are reset each time.
            OleDbCommand cmd = new OleDbCommand();

            // lettura del file excel modello

            try
            {

                // With no template, the Excel step is skipped without a message and conn_xls stays
                // "F".
                if (File.Exists(app_xls))
                {

                    // The copy is named after the registration number from the company file and
                    // placed in the output folder. An earlier copy is deleted first because
                    // File.Copy without an overwrite flag throws when the target already exists.
                    app_s = VariabiliGlobali.Globals.pathper.Substring(0, 53) + "\\" + mat_10 + ".xls";
                    if (File.Exists(app_s))
                    {
                        File.Delete(app_s);
                    }

                    File.Copy(app_xls, app_s);

                    // conn_xls is set before Open is called, so a failure in Open goes to the
                    // catch, which changes it to "E".
                    conn_xls = "V";

                    // The Jet 4.0 OLE DB provider reads the .xls file as a database, and it is
                    // available only to 32-bit processes. HDR=YES makes the first row of each
                    // sheet the column names that the INSERT statements use, and a sheet is
                    // addressed as [name$].
                    Dbconn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + app_s + ";Extended Properties='Excel 8.0; HDR=YES;'";

                    Dbconn.Open();
                    cmd.Connection = Dbconn;


                }
            }
            catch (Exception Ex)
            {


                // A plain StreamWriter overwrites any earlier errori_conn.txt, so the file
                // describes only this failure.
                StreamWriter recErrCon = new StreamWriter(VariabiliGlobali.Globals.pathper.Substring(0, 53) + "\\errori_conn.txt");
                MessageBox.Show("errore connessione");



                recErrCon.WriteLine("Exception: " + Ex.Message);
                recErrCon.WriteLine(Ex.GetBaseException());
                recErrCon.Close();

                // Close is allowed on a connection that was never opened, so this runs whether or
                // not Open succeeded.
                Dbconn.Close();
                Dbconn.Dispose();
                conn_xls = "E";

                recErrCon.Dispose();
            }


           




            // dichiarazione iTextSharp x lettura del pdf : un file per lavoratore 

            int qq;

            // codsind, aperiodico and record_20 are declared outside the PDF loop. Each worker's
            // record 20 step sets them again before use, and that worker's record 40 and 50 lines
            // then read the same codsind and aperiodico.
            String codsind = "0000";
            String aperiodico = "0000000";
            // num_lav is the progressive number of the next worker. It goes up only after a worker
            // has been converted, so rejected or failed forms leave no gap, and at the end it is
            // one more than the last number used.
            num_lav = 1;
            String record_20 = "";


            // These counters feed record 90. Record 20 lines are counted through num_lav instead.
            int tot_rec_30 = 0;  // contatore record 30
            int tot_rec_40 = 0;  // contatore record 40
            int tot_rec_50 = 0;  // contatore record 50

            // The totals for record 80 are kept as decimals by adding vk4 / 100 for each amount.
            // Multiplying by 100 at the end gives back the sum of the digit strings written into
            // the records.
            decimal tot_ore = 0;  // acc ore settimanali
            decimal tot_anf = 0;  // acc somma anf
            decimal tot_lordo = 0;  // acc somma lordo
            decimal tot_irpef = 0;  // acc somma irpef
            decimal tot_tra = 0;  // acc somma TRA


            String prog_mens;

            //  ciclo lettura file sr41

            String[] archives = System.IO.Directory.GetFiles(VariabiliGlobali.Globals.pathfile, "*.pdf");
            Array.Sort(archives); // in ordine di nome come su Windows (NTFS), non nell'ordine del file system

            
            // Each PDF file is one worker. A form rejected by the checks below is skipped with a
            // message and does not use up a progressive number.
            foreach (string nomepdf in archives)
            {
                

                
                campo = "";
                // pdfReader is a form-level field that is reassigned for each file. It is created
                // before the try below, so a file PdfReader cannot read is not handled by this
                // loop's catch, and the exception leaves the method.
                pdfReader = new PdfReader(nomepdf);
                AcroFields af = pdfReader.AcroFields;

                var fields = pdfReader.AcroFields.Fields.Keys;
                // The array holds 273 field names. CopyTo throws when the form has more fields,
                // which sends control to the outer catch of the file loop; when the form has
                // fewer, the unused slots stay null.
                String[] ele_array = new String[273];

                try
                {
                    // un modulo con piu' campi di quelli previsti e' di un'altra versione
                    fields.CopyTo(ele_array, 0);

                    // This is a version check by position. The key "MATRICOLA AZ" must be at index
                    // 46, 47, 48 or 49 in the order the form's field collection lists its keys.
                    // Forms with a different set of fields put it elsewhere and are refused, and
                    // the null slots of shorter forms simply fail the comparison.
                    if (!((ele_array[47] == "MATRICOLA AZ") || (ele_array[46] == "MATRICOLA AZ") || (ele_array[49] == "MATRICOLA AZ") || (ele_array[48] == "MATRICOLA AZ")))
                    {

                        MessageBox.Show("Il file " + nomepdf + " non è un SR41 in versione valida");
                        
                        }

                    else 
                    {
                        


                        // Only forms whose MATRICOLA AZ value equals Globals.matazi exactly, with
                        // no trimming, are converted. Other forms are skipped with a message.
                        if (af.GetField("MATRICOLA AZ") != VariabiliGlobali.Globals.matazi)
                        {

                        MessageBox.Show("Il file " + nomepdf + " è relativo a dati di altra azienda");

                        }
                        else
                        {

                            // Surname and first name are joined with a slash. The Excel step later
                            // splits record 20's name column on that slash to get its two columns
                            // back. A null value throws on Trim, and the form then goes to the
                            // outer catch.
                            String app1 = af.GetField("cognome").Trim() + "/" + af.GetField("nome").Trim();
                            // The name is repainted at once to show progress, and it is reused in
                            // every error message for this worker.
                            textBox1.Text = app1;
                            textBox1.Refresh();


                            // The six-digit zero-padded progressive number is shared by all of
                            // this worker's records: num_lav 7 gives "000007".
                            String app_progr = ("000000" + num_lav.ToString().Trim()).Substring(num_lav.ToString().Trim().Length, 6);
                            // numero progressivo record 


                            // 20  quadro anagrafico lavoratore


                            try
                            {
                                string v12;

                                // Record 20 positions used later: type 0-1, number 2-7, name 8-39,
                                // datanascita 40-47, comune_nasc 48-70, prov_nasc 71-72, sex 73,
                                // ind_res 74-105, cap_res 106-110, com_res 111-133, prov_res
                                // 134-135, blanks 136-145, codfisc 146-161, qualif 162, blanks
                                // 163-165, hire and leave dates 166-181, union code 182-185, phone
                                // 186-199, three one-character codes 200-202, and the payment
                                // block 203-233.
                                record_20 = "20" + app_progr + (app1 + "                                ").Substring(0, 32);
                                try
                                {
                                    // Turns a dd/mm/yyyy value into yyyymmdd by position, taking
                                    // characters 6-9, then 3-4, then 0-1. A value shorter than ten
                                    // characters throws, and the catch writes eight zeros instead.
                                    record_20 += af.GetField("datanascita").Substring(6, 4) + af.GetField("datanascita").Substring(3, 2) + af.GetField("datanascita").Substring(0, 2);
                                }

                                catch
                                {
                                    record_20 += "00000000";
                                }
                                record_20 += (af.GetField("comune_nasc") + "                                ").Substring(0, 23);
                                record_20 += (af.GetField("prov_nasc") + "  ").Substring(0, 2);

                                // "1" maps to M and "2" maps to F. Any other value, including an
                                // empty one, leaves a blank.
                                if (af.GetField("sesso") == "1")
                                {
                                    record_20 += "M";
                                }
                                else
                                    if (af.GetField("sesso") == "2")
                                    {
                                        record_20 += "F";
                                    }
                                    else
                                    {
                                        record_20 += " ";
                                    }

                                record_20 += (af.GetField("ind_res") + "                                ").Substring(0, 32);
                                try
                                {
                                    // The value is zero-padded to five characters, and the catch
                                    // writes five zeros when the field cannot be trimmed.
                                    record_20 += ("00000"+af.GetField("cap_res").Trim()).Substring(af.GetField("cap_res").Trim().Length,5);
                                }
                                catch
                                {
                                    record_20 += "00000";
                                }

                                record_20 += (af.GetField("com_res") + "                                ").Substring(0, 23);
                                record_20 += (af.GetField("prov_res") + "  ").Substring(0, 2);

                                // no prov_naz        
                                record_20 += "          ";

                                // The tax code is added without padding, so it must be exactly 16
                                // characters. Every later fixed position in record 20 and every
                                // Excel slice depends on it, including the payment block at 203,
                                // the payment code at 226 and the check digits at 230.
                                record_20 += af.GetField("codfisc");

                                // campo holds the qualif code only long enough to choose the
                                // schedule below.
                                campo = af.GetField("qualif");
                                record_20 += (af.GetField("qualif") + " ").Substring(0, 1);

                                // definizione base : record orario o ore sett.le

                                try
                                {
                                    // These qualif values select the first company schedule. Every
                                    // other value, including an empty one, selects the second.
                                    if (campo == "1" || campo == "O" || campo == "o" ||
                                        campo == "W" || campo == "w" || campo == "4" ||
                                        campo == "7")
                                    {

                                         // aperiodico is set before anything in this block can
                                         // throw. A later failure therefore leaves this worker
                                         // with the company schedule, not the previous worker's
                                         // value.
                                         aperiodico = orao_azi;

                                    }
                                    else
                                    {

                                        aperiodico = orai_azi ;
                                    }

                                    // caso beneficiari rideterminato orario = valore contrattuale
                                
                                    if (af.GetField("B_giorni_1") !="" && af.GetField("B_ore_1") != "" )
                                    {

                                    int vk4 = (Convert.ToInt32(Convert.ToDecimal(af.GetField("B_ore_1"))));

                                    // When both B_giorni_1 and B_ore_1 are filled, they replace
                                    // the company schedule. B_ore_1 gives four hour digits and
                                    // B_giorni_1 the day character, and "00" follows as the code.
                                    campo = af.GetField("B_ore_1");
                                    gest_campo();
                                    // Convert.ToDecimal parses using the current culture. Where
                                    // '.' is a digit-group separator, as in Italian settings, the
                                    // "40.00" left by gest_campo reads as 4000, so vk4 holds the
                                    // amount in hundredths. Where '.' is the decimal point it
                                    // reads as 40. Multiplying by 100, rounding to int and
                                    // dividing by 100 in integer arithmetic then keeps the whole
                                    // number that was parsed. Every amount in this file goes
                                    // through the same steps.
                                    vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                    // Left-padded to four digits. In hundredths, "40,00" on the
                                    // form becomes "4000".
                                    v12 = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));

                                    if (v12 + af.GetField("B_giorni_1") + "00" != aperiodico)
                                    {
                                        // The result is seven characters only when B_giorni_1 is a
                                        // single character, which is the width record 40 cuts it
                                        // at.
                                        aperiodico = v12 + af.GetField("B_giorni_1") + "00";
                                    }


                                    }

                                    // determinazione aperiodica : usa il primo 
                                    // valore << housekeeping aperiodica indennità 

                                    campo = ">" + af.GetField("lu") + "<";

                                    // determ aper lun

                                    if (af.GetField("B_lun") == "" || af.GetField("B_lun") == "err.")
                                    {
                                        // An empty day, or one marked "err.", counts as zero. Each
                                        // day becomes a d,dd token, and the seven tokens are
                                        // joined with spaces into ap_aper for the table lookup
                                        // below.
                                        v12 = "0,00";
                                    }
                                    else
                                    {
                                        campo = af.GetField("B_lun");
                                        gest_campo();
                                        // gest_campo always leaves a '.' in campo, so the split
                                        // gives exactly two parts. Only the last digit of the
                                        // whole part is kept with the two decimals: "8,00" gives
                                        // "8,00" and "12,50" gives "2,50". An empty whole part
                                        // gives "0," followed by the decimals.
                                        temp = campo.Split('.');
                                        if (temp[0] != "") { v12 = temp[0].Substring(temp[0].Length - 1, 1) + "," + temp[1]; }
                                        else { v12 = "0," + temp[1]; }

                                    }

                                    // ap_aper starts with the B_lun token, and the tokens for
                                    // B_mart through B_dom follow in that order.
                                    string ap_aper = v12;




                                    // determ aper mart

                                    if (af.GetField("B_mart") == "" || af.GetField("B_mart") == "err.")
                                    {
                                        v12 = "0,00";
                                    }
                                    else
                                    {
                                        campo = af.GetField("B_mart");
                                        gest_campo();
                                        temp = campo.Split('.');
                                        if (temp[0] != "") { v12 = temp[0].Substring(temp[0].Length - 1, 1) + "," + temp[1]; }
                                        else { v12 = "0," + temp[1]; }

                                    }

                                    ap_aper = ap_aper + " " + v12;


                                    // determ aper merc

                                    if (af.GetField("B_merc") == "" || af.GetField("B_merc") == "err.")
                                    {
                                        v12 = "0,00";
                                    }
                                    else
                                    {
                                        campo = af.GetField("B_merc");
                                        gest_campo();
                                        temp = campo.Split('.');
                                        if (temp[0] != "") { v12 = temp[0].Substring(temp[0].Length - 1, 1) + "," + temp[1]; }
                                        else { v12 = "0," + temp[1]; }

                                    }
                                    ap_aper = ap_aper + " " + v12;

                                    // determ aper giov

                                    if (af.GetField("B_giov") == "" || af.GetField("B_giov") == "err.")
                                    {
                                        v12 = "0,00";
                                    }
                                    else
                                    {
                                        campo = af.GetField("B_giov");
                                        gest_campo();
                                        temp = campo.Split('.');
                                        if (temp[0] != "") { v12 = temp[0].Substring(temp[0].Length - 1, 1) + "," + temp[1]; }
                                        else { v12 = "0," + temp[1]; }
                                    }
                                    ap_aper = ap_aper + " " + v12;
                                    // determ aper ven


                                    if (af.GetField("B_ven") == "" || af.GetField("B_ven") == "err.")
                                    {
                                        v12 = "0,00";
                                    }
                                    else
                                    {
                                        campo = af.GetField("B_ven");
                                        gest_campo();
                                        temp = campo.Split('.');
                                        if (temp[0] != "") { v12 = temp[0].Substring(temp[0].Length - 1, 1) + "," + temp[1]; }
                                        else { v12 = "0," + temp[1]; }

                                    }
                                    ap_aper = ap_aper + " " + v12;



                                
                                    //determ aper sab

                                    if (af.GetField("B_sab") == "" || af.GetField("B_sab") == "err.")
                                    {
                                        v12 = "0,00";
                                    }
                                    else
                                    {
                                        campo = af.GetField("B_sab");
                                        gest_campo();
                                        temp = campo.Split('.');
                                        if (temp[0] != "") { v12 = temp[0].Substring(temp[0].Length - 1, 1) + "," + temp[1]; }
                                        else { v12 = "0," + temp[1]; }

                                    }
                                    ap_aper = ap_aper + " " + v12;



                                    // determ aper dom

                                    if (af.GetField("B_dom") == "" || af.GetField("B_dom") == "err."
                                        || af.GetField("B_dom") == "0,00" || af.GetField("B_dom") == "0")
                                    {
                                        // For B_dom, "0,00" and "0" are also treated as zero
                                        // directly. Through gest_campo they would become "0,00"
                                        // anyway, so the result is the same.
                                        v12 = "0,00";
                                    }
                                    else
                                    {
                                        campo = af.GetField("B_dom");
                                        gest_campo();
                                        temp = campo.Split('.');
                                        if (temp[0] != "") { v12 = temp[0].Substring(temp[0].Length - 1, 1) + "," + temp[1]; }
                                        else { v12 = "0," + temp[1]; }

                                    }

                                    // Seven four-character tokens and six spaces make ap_aper 34
                                    // characters long, the width compared against each rec_or
                                    // entry.
                                    ap_aper = ap_aper + " " + v12;

                                    // An all-zero week keeps the schedule chosen above. Otherwise
                                    // rec_or entries 1 to num_or are scanned; each must hold a
                                    // seven-character code at 0-6 and a 34-character weekly
                                    // pattern at 8-41. The first pattern equal to ap_aper supplies
                                    // aperiodico, and the assignment at a match ends the scan as
                                    // long as num_or is at most 99. If nothing matches, the
                                    // earlier choice stays.
                                    if (ap_aper != "0,00 0,00 0,00 0,00 0,00 0,00 0,00")
                                    {


                                        for (pr = 1; pr < (num_or + 1); pr++)
                                        {
                                            if (rec_or[pr].Substring(8, 34) == ap_aper)
                                            {
                                                aperiodico = rec_or[pr].Substring(0, 7);
                                                pr = 99;
                                            }


                                        }
                                    }

                                }

                                catch
                                {
                                    // A failure in the schedule logic is only reported. Record 20
                                    // continues with whatever aperiodico holds at that point.
                                    MessageBox.Show("Errore lettura orario di lavoro beneficiario!");
                                }

                                    // Three blanks fill positions 163-165, between qualif and the
                                    // hire date.
                                    record_20 += "   ";
                                    try
                                    {
                                        // The hire and leave dates use the same dd/mm/yyyy to
                                        // yyyymmdd slicing. An empty leave date, or any date that
                                        // cannot be read, gives eight zeros, and the Excel step
                                        // shows a zero leave date as an empty cell.
                                        record_20 += af.GetField("DATA DI ASSUNZIONE").Substring(6, 4)
                                                        + af.GetField("DATA DI ASSUNZIONE").Substring(3, 2)
                                                            + af.GetField("DATA DI ASSUNZIONE").Substring(0, 2);
                                    }
                                    catch
                                    {
                                        record_20 += "00000000";
                                    }

                                    try
                                    {
                                        if (af.GetField("DATA DI CESSAZIONE").Length > 0)
                                        {
                                            record_20 += af.GetField("DATA DI CESSAZIONE").Substring(6, 4)
                                                               + af.GetField("DATA DI CESSAZIONE").Substring(3, 2)
                                                                   + af.GetField("DATA DI CESSAZIONE").Substring(0, 2);
                                        }
                                        else
                                        {
                                            record_20 += "00000000";
                                        }
                                    }
                                    catch
                                    {
                                        record_20 += "00000000";
                                    }
                                    // Only the value "3" means a union code is expected. A missing
                                    // code is reported and written as zeros. codsind is kept for
                                    // this worker's record 40 and 50 lines.
                                    if (af.GetField("sind_si/no") == "3")
                                    {

                                        if (af.GetField("cod_sind") == "" || af.GetField("cod_sind") == null)
                                        {
                                            MessageBox.Show("Assente codice sindacato !  Lav. " + textBox1.Text);
                                            codsind = "0000";
                                        }
                                        else
                                        {
                                            codsind = ("0000" + af.GetField("cod_sind").Trim()).Substring(af.GetField("cod_sind").Trim().Length, 4);
                                        }
                                    }
                                    else
                                    {
                                        codsind = "0000";
                                    }
                                    record_20 += codsind;
                                    try
                                    {
                                        // The phone number is right-aligned in 14 zero-filled
                                        // characters. The Excel step later splits these into a
                                        // 4-character and a 10-character column.
                                        if (af.GetField("num_tel").Trim().Length == 0)
                                        {
                                            record_20 += "00000000000000";
                                        }
                                        else
                                        {
                                            record_20 += ("00000000000000" + af.GetField("num_tel").Trim()).Substring(af.GetField("num_tel").Trim().Length, 14);
                                        }
                                    }
                                    catch
                                    {
                                        record_20 += "00000000000000";
                                    }

                                    // fisso  non determinabile
                                    campo = "0";

                                    // Single-character fields such as st_civile and tit_studio are
                                    // padded with one space, so an empty field still fills its
                                    // position.
                                    record_20 += (af.GetField("st_civile") + " ").Substring(0, 1); // 223


                                    // dichiarazione persona non a carico 

                                    try
                                    {
                                        // Writes "S" when TRA1 or TRA7 is above zero.
                                        // Convert.ToDecimal throws on an empty or non-numeric TRA1
                                        // before TRA7 is read, so such a form reaches the catch
                                        // and gets "N".
                                        if (Convert.ToDecimal(af.GetField("TRA1")) > 0 ||
                                            Convert.ToDecimal(af.GetField("TRA7")) > 0)
                                        {
                                            record_20 += "S";
                                        }
                                        else
                                        {
                                            record_20 += "N";
                                        }
                                    }
                                    catch
                                    {
                                        record_20 += "N";
                                    }

                                    // parte fissa 
                                    campo = "0";

                                    // tit studio 
                                    record_20 += (af.GetField("tit_studio") + " ").Substring(0, 1); // 224

                                    // gestione forma di pagamento 

                                    campo = "L";

                                    // campo now holds the payment code, "L" unless the form layout
                                    // sets another. tipo_pdf selects which field layout the form
                                    // uses. For layout "1" the ck_mod/pag value is taken as it is:
                                    // "1" becomes L, "3" or null becomes C, and any other value
                                    // passes through unchanged as the code.
                                    if (tipo_pdf == "1")
                                    {
                                        campo = af.GetField("ck_mod/pag");
                                        if (af.GetField("ck_mod/pag") == "1") { campo = "L"; }
                                        if (af.GetField("ck_mod/pag") == "3") { campo = "C"; }
                                        if (campo == null) { campo = "C"; }

                                    }

                                    if (tipo_pdf == "2")
                                    {
                                        // For the other two layouts, C is chosen only when the
                                        // account box has the expected value and an IBAN is
                                        // present; otherwise the code stays L.
                                        if (af.GetField("CC") == "1" && af.GetField("iban").Length > 0) { campo = "C"; }
                                    }

                                    if (tipo_pdf == "0")	// PDF.NET: al momento se c'è IBAN poniamo CC 
                                    {
                                        if ((af.GetField("ass/CC") == "6" && af.GetField("cod_IBAN").Length > 0)) { campo = "C"; }
                                    }


                                    // "C" and "T" both take the bank branch and keep their letter
                                    // at position 226.
                                    if (campo == "C" || campo == "T")
                                    {

                                        // Record 20 bis pagamento presso beneficiario con coord cc od iban


                                        if (tipo_pdf == "1") { coord_ban = af.GetField("iban_1.5") + af.GetField("iban_1.6") + af.GetField("iban_1.7") + af.GetField("iban_1.8") + af.GetField("iban_1.9") + af.GetField("iban_1.10") + af.GetField("iban_1.11") + af.GetField("iban_1.12") + af.GetField("iban_1.13") + af.GetField("iban_1.14") + af.GetField("iban_1.15") + af.GetField("iban_1.16") + af.GetField("iban_1.17") + af.GetField("iban_1.18") + af.GetField("iban_1.19") + af.GetField("iban_1.20") + af.GetField("iban_1.21") + af.GetField("iban_1.22") + af.GetField("iban_1.23") + af.GetField("iban_1.24") + af.GetField("iban_1.25") + af.GetField("iban_1.26") + af.GetField("iban_1.27"); }
                                        // coord_ban must end up as the 23 IBAN characters after
                                        // the country code and check digits: CIN (1), ABI (5), CAB
                                        // (5) and account (12), matching the Excel columns. For
                                        // layout "1" it is built from boxes 5 to 27. For "2" and
                                        // "0" it is cut from the full IBAN, which must then have
                                        // at least 27 characters, or the Substring throws and this
                                        // worker's record 20 is dropped.
                                        if (tipo_pdf == "2") { coord_ban = af.GetField("iban"); coord_ban = coord_ban.Substring(4, 23); }
                                        if (tipo_pdf == "0") { coord_ban = af.GetField("cod_IBAN"); coord_ban = coord_ban.Replace(" ", ""); coord_ban = coord_ban.Substring(4, 23); } // PDF.NET

                                        //  Identificazione coordinata non valida



                                        try
                                        {
                                            // This check works through an exception. Split on a
                                            // space gives one element when there is no space, so
                                            // reading temp[1] throws IndexOutOfRangeException and
                                            // the catch appends the coordinate normally. A
                                            // coordinate shorter than 23 characters is cancelled
                                            // before temp[1] is read, and one containing a space
                                            // has a second element and is cancelled too.
                                            temp = coord_ban.Split(' ');

                                            if (coord_ban.Trim().Length < 23 || temp[1] != null)
                                            {
                                                MessageBox.Show("Cancellata la coordinata bancaria di " +
                                                                    record_20.Substring(8, 32).Trim() +
                                                                    ": contiene degli spazi !");
                                                // Cancelling keeps the first 203 characters and adds
                                                // the same 31-character block as a plain L payment.
                                                // The record keeps its length, and position 226 now
                                                // holds "L".
                                                record_20 = ( record_20.Substring(0, 203) +
                                                                "                       L       ");
                                            }
                                            else
                                            {
                                                // Layout "1" adds boxes 1 to 4 after three blanks;
                                                // the other layouts add seven blanks. The step below
                                                // discards these four characters and rebuilds them.
                                                if (tipo_pdf == "1") { record_20 += coord_ban + campo + "   " + af.GetField("iban_1.1") + af.GetField("iban_1.2") + af.GetField("iban_1.3") + af.GetField("iban_1.4"); }
                                                else { record_20 += coord_ban + campo + "       "; }
                                            }
                                        }
                                        catch
                                        {
                                            // This is the normal path for a valid coordinate with
                                            // no spaces. It appends the same text as the branch
                                            // above.
                                            if (tipo_pdf == "1") { record_20 += coord_ban + campo + "   " + af.GetField("iban_1.1") + af.GetField("iban_1.2") + af.GetField("iban_1.3") + af.GetField("iban_1.4"); }
                                            else { record_20 += coord_ban + campo + "       "; }
                                        }

                                        // coordinata cancellata: pagamento L, senza IBAN
                                        if (record_20.Substring(226, 1) != "L")
                                        {
                                            // Everything after the payment code is dropped and
                                            // replaced by three blanks, which removes any country
                                            // code and check digits taken from the form.
                                            record_20 = record_20.Substring(0, 227) + "   ";

                                            // CALCOLO CHECK BIT

                                            String decod = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                                            // This is the standard IBAN check-digit method. The
                                            // 23-character coordinate is followed by the country
                                            // code and "00", and each character is replaced by its
                                            // index in decod, so digits stay as they are and A to
                                            // Z become 10 to 35. Only digits and uppercase letters
                                            // are in decod.
                                            String int_ab = "";
                                            String tmp_iban = record_20.Substring(203, 23) + "IT00";
                                            int i1;
                                            for (i1 = 0; i1 < tmp_iban.Length; i1++)
                                            {
                                                int_ab = int_ab + decod.IndexOf(tmp_iban.Substring(i1, 1));
                                            }
                                            // The long digit string is reduced modulo 97 one digit
                                            // at a time. Each new digit is appended to the running
                                            // remainder, which is reduced whenever it reaches 97,
                                            // so it never goes beyond three digits. For example,
                                            // digits 1, 2, 3, 4 give 1, then 12, then 123 reduced
                                            // to 26, then 264 reduced to 70, which equals 1234 mod
                                            // 97.
                                            int int_k = 97;
                                            String int_xx = "";

                                            for (i1 = 0; i1 < int_ab.Length; i1++)
                                            {
                                                int_xx = int_xx + int_ab.Substring(i1, 1);
                                                if (Convert.ToInt32(int_xx) >= int_k)
                                                {
                                                    int_xx = (Convert.ToInt32(int_xx) % int_k).ToString();
                                                }
                                            }

                                            //calcolo cin convenzionale

                                            int int_z = (98 - Convert.ToInt32(int_xx));
                                            // The check digits are 98 minus the remainder. The
                                            // remainder is 0 to 96, so the result is always
                                            // between 2 and 98. Adding a leading zero and keeping
                                            // the last two characters gives two digits: 2 becomes
                                            // "02" and 45 stays "45".
                                            String int_cin = int_z.ToString();
                                            int_cin = "0" + int_cin;
                                            String int_cin2 = int_cin.Substring(int_cin.Length - 2, 1) + int_cin.Substring(int_cin.Length - 1, 1);
                                            // Positions 230-233 receive the country code and the
                                            // two check digits, which brings the record to 234
                                            // characters before the final four blanks.
                                            record_20 = record_20.Substring(0, 230) + "IT";
                                            record_20 = record_20.Substring(0, 232) + int_cin2;
                                        }
                                    }
                                    else
                                    {
                                        // For cash or any other payment code, the block is 23
                                        // blanks, the code and seven blanks, the same width as the
                                        // bank block.
                                        record_20 += "                       " + campo + "       ";
                                    }

                                    // With the four trailing blanks, record 20 is 238 characters
                                    // long when the tax code has 16 characters and the payment
                                    // code one.
                                    record_20 += "    ";

                                    // Only the text file line is uppercased. record_20 itself
                                    // keeps its case and feeds the Excel row below.
                                    c.WriteLine(record_20.ToUpper());

                                    if (conn_xls == "V")
                                    {

                                        // promissione : scrittura su file excel
                                        try
                                        {
                                            // app_20 turns apostrophes into spaces for the Excel
                                            // copy. Every slice below reads record 20 positions,
                                            // so any change to the record 20 layout must be
                                            // repeated here.
                                            app_20 = record_20.Replace("'", " ");
                                            int l2 = Convert.ToInt32(app_20.Substring(2, 6));
                                            // Splitting the padded name column on the slash gives
                                            // back the surname and first name in ccognome and
                                            // nnome. Records 40 and 50 reuse them for their own
                                            // Excel rows. Any failure here sets conn_xls away from
                                            // "V", so those later inserts never run with another
                                            // worker's names.
                                            temp = app_20.Substring(8, 32).Split('/');
                                            ccognome = temp[0];
                                            nnome = temp[1];
                                            string v13, v21, v22, v23;
                                            // Dates are shown as dd/mm/yyyy by reading the
                                            // yyyymmdd digits back in reverse order.
                                            string v2 = app_20.Substring(46, 2) + "/" + app_20.Substring(44, 2) + "/" + app_20.Substring(40, 4);
                                            string v3 = app_20.Substring(48, 23);
                                            string v4 = app_20.Substring(71, 2);
                                            string v5 = app_20.Substring(73, 1);
                                            string v6 = app_20.Substring(74, 32);
                                            string v7 = app_20.Substring(106, 5);
                                            string v8 = app_20.Substring(111, 23);
                                            string v9 = app_20.Substring(134, 2);
                                            string v10 = app_20.Substring(146, 16);
                                            string v11 = app_20.Substring(162, 1);
                                            v12 = app_20.Substring(172, 2) + "/" + app_20.Substring(170, 2) + "/" + app_20.Substring(166, 4);
                                            // A leave date of eight zeros becomes an empty cell
                                            // instead of an invalid date.
                                            if (record_20.Substring(174, 8) != "00000000") { v13 = app_20.Substring(180, 2) + "/" + app_20.Substring(178, 2) + "/" + app_20.Substring(174, 4); }
                                            else { v13 = ""; }
                                            // The 14 phone digits are split into a 4-character
                                            // part and a 10-character part for two separate
                                            // columns.
                                            string v14 = app_20.Substring(182, 4);
                                            string v15 = app_20.Substring(186, 4);
                                            string v16 = app_20.Substring(190, 10);
                                            string v17 = app_20.Substring(200, 1);
                                            string v18 = app_20.Substring(201, 1);
                                            string v19 = app_20.Substring(202, 1);
                                            string v20 = app_20.Substring(203, 1);
                                            // Blank ABI, CAB or account positions, as written for
                                            // cash payments and cancelled coordinates, are sent as
                                            // zeros.
                                            if (app_20.Substring(204, 5) == "     ") { v21 = "00000"; }
                                            else { v21 = app_20.Substring(204, 5); }
                                            if (app_20.Substring(209, 5) == "     ") { v22 = "00000"; }
                                            else { v22 = app_20.Substring(209, 5); }
                                            if (app_20.Substring(214, 12) == "            ") { v23 = "000000000000"; }
                                            else { v23 = app_20.Substring(214, 12); }
                                            // The payment code and the rebuilt country and check
                                            // digits go into their own columns.
                                            string v24 = app_20.Substring(226, 1);
                                            string v25 = app_20.Substring(230, 2);
                                            string v26 = app_20.Substring(232, 2);
                                            // inzio generazione 
                                            cmd.CommandText = "Insert into [CIG_20$] ([PROG_IND], [COGNOME], [NOME], [DATA NASCITA], [COMUNE NASCITA],[PROV_NASCITA],[SESSO],[INDIRIZZO],[CAP],[COMUNE RES],[PROV_RES],[COD_FISC],[QUALIFICA],[DATA ASSUNZIONE],[DATA CESSAZIONE],[CODICE SINDACATO],  [PREF_TELEF],[NUM_TELEF],[STATO CIVILE],[TIT PENS],[TIT STUDIO],[CIN],[ABI],[CAB],[CC],[LOC_PAGAM],[STATO_IBAN],[CIN_IBAN]) values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                                            // OleDb binds "?" placeholders by position, not by
                                            // name, so valori must list its values in exactly the
                                            // order of the column list. Adding or moving a column
                                            // means changing both in step.
                                            object[] valori = { l2, ccognome.Trim(), nnome.Trim(), v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16, v17, v18, v19, v20, v21, v22, v23, v24, v25, v26 };
                                            // The parameters are cleared because cmd is shared by
                                            // every insert in the run.
                                            cmd.Parameters.Clear();
                                            foreach (object valore in valori)
                                            {
                                                cmd.Parameters.AddWithValue("?", valore);
                                            }


                                            cmd.ExecuteNonQuery();
                                        }

                                        catch (Exception Ex)
                                        {


                                            // The insert log is overwritten, and after this
                                            // failure conn_xls leaves "V" so no further insert
                                            // runs. The file therefore describes this single
                                            // failure.
                                            StreamWriter recErrCon = new StreamWriter(VariabiliGlobali.Globals.pathper.Substring(0, 53) + "\\errori_insert_xls.txt");
                                            recErrCon.WriteLine(record_20.Substring(8, 32));
                                            MessageBox.Show("errore in inserimento file excel " + record_20.Substring(8, 32));



                                            recErrCon.WriteLine("Exception: " + Ex.Message);
                                            recErrCon.WriteLine(Ex.GetBaseException());
                                            recErrCon.Close();

                                            conn_xls = "E1";

                                            recErrCon.Dispose();
                                        }


                                    }



                                }
                                catch
                                {
                                    // Moving on with continue also skips num_lav++, so the next
                                    // worker reuses this progressive number. Record 20 has not
                                    // been written at this point, because every statement after
                                    // its WriteLine has its own try.
                                    MessageBox.Show("Errore gestione quadro anagrafico ! Lav.:" + textBox1.Text);
                                    // senza il record 20 i record 30, 40 e 50 del lavoratore non vanno scritti
                                    continue;
                                }

                                // ********************************************
                                // preparazione  30  record quadro E 
                                // ********************************************


                                try
                                {
                                    // Record 30 is built only when F_lordo is neither empty nor
                                    // "0,00". A value of "0" still produces a record.
                                    if ((af.GetField("F_lordo") != "" && af.GetField("F_lordo") != "0,00"))
                                    {


                                        // When blocco_tfr is "S", only a message is shown and
                                        // nothing is written or counted.
                                        if (blocco_tfr != "S")
                                        {
                                            // Record 30 holds the type, the progressive number,
                                            // F_dal and F_al as yyyymmdd (zeros when empty), the
                                            // gross and tax amounts as eight digits each, and then
                                            // fixed filler.
                                            record30 = ("30" + app_progr);
                                            // PERIODO dal/al N.B. detraz su base annua
                                            if (af.GetField("F_dal") == "") { record30 += "00000000"; }
                                            else
                                            {
                                                record30 += af.GetField("F_dal").Substring(6, 4) + af.GetField("F_dal").Substring(3, 2) + af.GetField("F_dal").Substring(0, 2);
                                            }
                                            if (af.GetField("F_al") == "") { record30 += "00000000"; }
                                            else
                                            {
                                                record30 += af.GetField("F_al").Substring(6, 4) + af.GetField("F_al").Substring(3, 2) + af.GetField("F_al").Substring(0, 2);
                                            }
                                            // lordo 

                                            campo = af.GetField("F_lordo");
                                            gest_campo();


                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            string v12 = (("00000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 8));
                                            record30 += v12;
                                            // tot_lordo adds vk4 / 100, so record 80 can later
                                            // rebuild the sum of the digits written here.
                                            tot_lordo += Convert.ToDecimal(vk4) / 100;
                                            campo = af.GetField("F_irpef");
                                            // An empty F_irpef is replaced by "0", so gest_campo
                                            // and the parse give zero instead of working on an
                                            // empty value.
                                            if (campo.Length == 0) { campo = "0"; }


                                            gest_campo();

                                            vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            v12 = (("00000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 8));
                                            tot_irpef += Convert.ToDecimal(vk4) / 100;
                                            record30 += v12;

                                            campo = af.GetField("ev_tratt");
                                            // A value in ev_tratt only causes a warning. Those
                                            // deductions never reach the file, because fixed zeros
                                            // follow.
                                            if (af.GetField("ev_tratt") != "" && (af.GetField("ev_tratt") != null))
                                            {
                                                MessageBox.Show("Attenzione i dati trattenute varie non vengono riportati sul file");
                                            }
                                            record30 += "000000000000000000000000";
                                            record30 += "       00000000        00000000 ";

                                            record30 += "                                                                                                                                              ";
                                            // The counter goes up right before the write and feeds
                                            // record 90.
                                            tot_rec_30++;

                                            c.WriteLine(record30);
                                        }
                                        else
                                        {
                                            risp = MessageBox.Show("TFR non piu'ammesso : Msg.INPS n.2800 del 23/06/2016");
                                        }
                                    }




                                }

                                catch
                                {
                                    // A failure in record 30 does not stop the worker: records 40
                                    // and 50 are still built and num_lav still goes up.
                                    MessageBox.Show("Errore gestione quadro E ! Lav.:" + textBox1.Text);

                                }

                                // ********************************************
                                // preparazione record quadro A : ore
                                // ********************************************
                                qq = 1;
                                // Record 40 has one line per month row. Rows 1 to 6 are read while
                                // the row's DA field has a value. Only slot 1 of records40 is
                                // used, and it is rebuilt for each row.
                                records40[1] = "";
                                try
                                {
                                    // One try covers the whole loop. An exception in any row
                                    // reports an error and drops that row and every later row of
                                    // this worker, while rows already written stay in the file.
                                    while (af.GetField("DA" + qq.ToString()) != "" && qq < 7)
                                    {


                                        // The row number as two digits: row 3 gives "03".
                                        prog_mens = ("00" + qq.ToString().Trim()).Substring(qq.ToString().Trim().Length, 2);
                                        // DA is copied without padding and must be four
                                        // characters. DM gets a leading zero only when it is not
                                        // two characters long, so the fixed positions below assume
                                        // a month of one or two characters.
                                        records40[1] = "40" + app_progr + prog_mens + af.GetField("DA" + qq.ToString());
                                        if (af.GetField("DM_" + qq.ToString()).Length == 2)
                                        {
                                            records40[1] += af.GetField("DM_" + qq.ToString());
                                        }
                                        else
                                        {
                                            records40[1] += "0" + af.GetField("DM_" + qq.ToString());
                                        }

                                        // Keeps only the last character of DT, or "0" when DT is
                                        // empty.
                                        records40[1] += ("0" + af.GetField("DT_" + qq.ToString())).Substring(af.GetField("DT_" + qq.ToString()).Length, 1);

                                       
                                        // orari settimanali 7x6


                                        if (af.GetField("A" + qq.ToString()) != "")
                                        {
                                            // Columns A to F each add a flag digit and four hour
                                            // digits, filling positions 17-46. Each hour value
                                            // uses the same conversion to hundredths and is added
                                            // to tot_ore.
                                            campo = af.GetField("A" + qq.ToString());
                                            gest_campo();
                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            tot_ore += Convert.ToDecimal(vk4) / 100;
                                            campo = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                        }
                                        else
                                        {
                                            campo = "0000";
                                        }
                                        // The flag boxes are numbered across rows: column k of row
                                        // qq uses C_s/n_ followed by qq + 6 × (k − 1), so row 2
                                        // uses boxes 2, 8, 14, 20, 26 and 32. "N", "0" or an empty
                                        // value gives flag 0; anything else gives 1.
                                        if (af.GetField("C_s/n_" + qq.ToString()).ToUpper() == "N" ||
                                            af.GetField("C_s/n_" + qq.ToString()).ToUpper() == "0" ||
                                            af.GetField("C_s/n_" + qq.ToString()).ToUpper() == "")

                                        {
                                            records40[1] += "0" + campo;
                                        }
                                        else
                                        {
                                            records40[1] += "1" + campo;
                                        }

                                        // orari settimanali 7x6 Inf 1

                                        if (af.GetField("B" + qq.ToString()) != "")
                                                {
                            
                                            campo = af.GetField("B" + qq.ToString());
                                            gest_campo();

                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            tot_ore += Convert.ToDecimal(vk4) / 100;
                                            campo = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                        }
                                        else
                                        {
                                            campo = "0000";
                                        }
                                        // The flag box for column B of this row.
                                        if (af.GetField("C_s/n_" + (qq + 6).ToString()).ToUpper() == "N" ||
                                            af.GetField("C_s/n_" + (qq + 6).ToString()).ToUpper() == "0" ||
                                            af.GetField("C_s/n_" + (qq + 6).ToString()).ToUpper() == "")
                                        {
                                            records40[1] += "0" + campo;
                                        }
                                        else
                                        {
                                            records40[1] += "1" + campo;
                                        }

                                        // orari settimanali 7x6 Inf 2

                                        if (af.GetField("C" + qq.ToString()) != "")
                                        {
                                            campo = af.GetField("C" + qq.ToString());
                                            gest_campo();


                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            tot_ore += Convert.ToDecimal(vk4) / 100;
                                            campo = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                        }
                                        else
                                        {
                                            campo = "0000";
                                        }
                                        if (af.GetField("C_s/n_" + (qq + 12).ToString()).ToUpper() == "N" ||
                                            af.GetField("C_s/n_" + (qq + 12).ToString()).ToUpper() == "0" ||
                                            af.GetField("C_s/n_" + (qq + 12).ToString()).ToUpper() == "")
                                        {
                                            records40[1] += "0" + campo;
                                        }
                                        else
                                        {
                                            records40[1] += "1" + campo;
                                        }


                                        // orari settimanali 7x6 Inf 3

                                        if (af.GetField("D" + qq.ToString()) != "")
                                        {
                                            campo = af.GetField("D" + qq.ToString());
                                            gest_campo();

                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            tot_ore += Convert.ToDecimal(vk4) / 100;
                                            campo = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                        }
                                        else
                                        {
                                            campo = "0000";
                                        }
                                        if (af.GetField("C_s/n_" + (qq + 18).ToString()).ToUpper() == "N" ||
                                            af.GetField("C_s/n_" + (qq + 18).ToString()).ToUpper() == "0" ||
                                            af.GetField("C_s/n_" + (qq + 18).ToString()) == "")
                                        {
                                            records40[1] += "0" + campo;
                                        }
                                        else
                                        {
                                            records40[1] += "1" + campo;
                                        }


                                        // orari settimanali 7x6 Inf 4

                                        if (af.GetField("E" + qq.ToString()) != "")
                                        {
                                            campo = af.GetField("E" + qq.ToString());
                                            gest_campo();

                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            tot_ore += Convert.ToDecimal(vk4) / 100;
                                            campo = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                        }
                                        else
                                        {
                                            campo = "0000";
                                        }
                                        if (af.GetField("C_s/n_" + (qq + 24).ToString()).ToUpper() == "N" ||
                                            af.GetField("C_s/n_" + (qq + 24).ToString()).ToUpper() == "0" ||
                                            af.GetField("C_s/n_" + (qq + 24).ToString()) == "")
                                        {
                                            records40[1] += "0" + campo;
                                        }
                                        else
                                        {
                                            records40[1] += "1" + campo;
                                        }

                                        // orari settimanali 7x6 Inf 5

                                        if (af.GetField("F" + qq.ToString()) != "")
                                        {
                                            campo = af.GetField("F" + qq.ToString());
                                            gest_campo(); 
                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            tot_ore += Convert.ToDecimal(vk4) / 100;
                                            campo = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                        }
                                        else
                                        {
                                            campo = "0000";
                                        }
                                        if (af.GetField("C_s/n_" + (qq + 30).ToString()).ToUpper() == "N" ||
                                            af.GetField("C_s/n_" + (qq + 30).ToString()).ToUpper() == "0" ||
                                            af.GetField("C_s/n_" + (qq + 30).ToString()) == "")
                                        {
                                            records40[1] += "0" + campo;
                                        }
                                        else
                                        {
                                            records40[1] += "1" + campo;
                                        }



                                        // retribuzione oraria
                                        if (af.GetField("DCAL" + qq.ToString()) != "")
                                        {
                                            // DCAL is written as five digits at 47-51 and DAZ as
                                            // four digits at 52-55. Neither is added to any total.
                                            campo = af.GetField("DCAL" + qq.ToString());
                                            gest_campo();

                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            campo = (("00000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 5));
                                        }
                                        else
                                        {
                                            campo = "00000";
                                        }
                                        records40[1] += campo;

                                        if (af.GetField("DAZ" + qq.ToString()) != "")
                                        {
                                            campo = (af.GetField("DAZ" + qq.ToString())); gest_campo();

                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            campo = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                        }
                                        else
                                        {
                                            campo = "0000";
                                        }
                                        records40[1] += campo;


                                        // Compart + compart 2

                                        campo = af.GetField("COMP" + qq.ToString());
                                        // COMP is parsed as a whole number with Convert.ToInt16
                                        // and written as two digits plus "00", so "3" becomes
                                        // "0300". A dash or an empty value gives "0000". A value
                                        // that is not a whole number throws, which ends this
                                        // worker's month rows.
                                        if (campo.Length > 0 && campo.ToString() != "-")
                                        {
                                            string app_com = Convert.ToInt16(campo).ToString();
                                            string app_com2 = (("00" + app_com.Trim()).Substring(app_com.Trim().Length, 2));
                                            records40[1] += app_com2 + "00";
                                        }
                                        else
                                        {
                                            records40[1] += "0000";
                                        }


                                        // importo anf

                                        if (af.GetField("ANF" + qq.ToString()) != "")
                                        {
                                            // The ANF amount is seven digits at 60-66 and is added
                                            // to tot_anf for record 80.
                                            campo = (af.GetField("ANF" + qq.ToString()));
                                            gest_campo();

                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            campo = (("0000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 7));
                                            tot_anf += Convert.ToDecimal(vk4) / 100;
                                        }
                                        else
                                        {
                                            campo = "0000000";
                                        }
                                        records40[1] += campo;

                                        // fisso 0000000000000000
                                        records40[1] += "0000000000000000";

                                        // IRETRIBUIBILE

                                        if (af.GetField("TRA" + qq.ToString()) != "")
                                        {
                                            // The TRA amount is seven digits at 83-89 and is added
                                            // to tot_tra. tot_tra also collects TRA7 to TRA10 from
                                            // record 50.
                                            campo = af.GetField("TRA" + qq.ToString());
                                            gest_campo();


                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            campo = (("0000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 7));
                                            tot_tra += Convert.ToDecimal(vk4) / 100;
                                        }
                                        else
                                        {
                                            campo = "0000000";
                                        }
                                        records40[1] += campo;


                                        // fisso 000000
                                        records40[1] += "000000";

                                        // orario aperiodica ogni 7 giorni 5
                                        records40[1] += aperiodico.Substring(0, 5);



                                        // determ importo detraz fiscali

                                        if (af.GetField("DETR" + qq.ToString()) != "")
                                        {
                                            // DETR is eight digits at 101-108. It follows the five
                                            // hours-and-days characters of the worker's schedule
                                            // code at 96-100; the code's last two characters go
                                            // near the end of the row.
                                            campo = af.GetField("DETR" + qq.ToString());
                                            gest_campo();


                                            int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                            campo = (("00000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 8));
                                        }
                                        else
                                        {
                                            campo = "00000000";
                                        }

                                        records40[1] += campo;



                                        // LSU
                                        if (af.GetField("LSU_si/no") == "3")
                                        {
                                            // "3" in LSU_si/no gives "S". The field is the same
                                            // for every row, so every line of the worker carries
                                            // the same letter at 109.
                                            records40[1] += "S";
                                        }
                                        else
                                        {
                                            records40[1] += "N";
                                        }

                                        // Percentuale % 

                                        try
                                        {
                                            // An empty %_ field for the row writes "0". Otherwise
                                            // the first character of the row's PERC field is used,
                                            // and any failure reading it also writes "0".
                                            if (af.GetField("%_" + qq.ToString()) == "")
                                            {
                                                records40[1] += ("0");
                                            }
                                            else
                                            {
                                                records40[1] += af.GetField("PERC" + qq.ToString()).Substring(0, 1);
                                            }
                                        }
                                        catch
                                        {
                                            records40[1] += ("0");
                                        }

                                        // codice sindacato


                                        records40[1] += codsind;


                                        // inf 1_qq + 02 numero giorni fisici 7x2

                                        if (af.GetField("inf  1." + qq.ToString()) == "")
                                        {
                                            // The field name has two spaces inside and must match
                                            // the form's field exactly. Its value is zero-padded
                                            // to two digits at 115-116.
                                            records40[1] += "00";
                                        }
                                        else
                                        {
                                            records40[1] += ("00" +
                                                            af.GetField("inf  1." +
                                                            qq.ToString()).Trim()).Substring(af.GetField("inf  1." +
                                                            qq.ToString()).Trim().Length, 2);
                                        }

                                        //  inizio  integraz  fisso 00000000
                                        records40[1] += "00000000";

                                        //  fine    integraz  fisso 00000000
                                        records40[1] += "00000000";


                                        // gestione inizio applicazione sgravi

                                        if (af.GetField("DA1") == "")
                                        {
                                            // The start date at 133-140 reads DA1 and DM_1, not
                                            // the current row, so every row of the worker gets the
                                            // same date. If the first row's year differs from
                                            // oggi's year, the date is the first of January of the
                                            // current year as yyyy0101; otherwise it is the first
                                            // day of the first row's month.
                                            records40[1] += "00000000";
                                        }
                                        else
                                        {
                                            string kf;
                                            if (af.GetField("DA1") != oggi.Year.ToString())
                                            {
                                                kf = oggi.Year.ToString() + "0101";
                                            }
                                            else
                                            {
                                                kf = af.GetField("DA1") + ("00" + af.GetField("DM_1").Trim()).Substring(af.GetField("DM_1").Trim().Length, 2) + "01";
                                            }


                                            records40[1] += kf;
                                        }
                                        // determ sgravio autosostentamento


                                        if (af.GetField("rb1." + qq.ToString()) == "2")
                                        {
                                            // A value of "2" in the row's rb1 field gives "S" at
                                            // 141.
                                            records40[1] += "S";
                                        }
                                        else
                                        {
                                            records40[1] += "N";
                                        }

                                        // FISSO AUT -
                                        records40[1] += "NN000000000000000000000000";

                                        // codice orario
                                        records40[1] += aperiodico.Substring(5, 2);


                                        // preparato per una riga
                                        records40[1] += "                                                                    ";

                                        if (records40.Length > 2)
                                        {

                                            // The line is counted for record 90 right before it is
                                            // written. The last two schedule-code characters are
                                            // at 168-169, and the blanks after them pad the line.
                                            tot_rec_40++;

                                            c.WriteLine(records40[1]);

                                            if (conn_xls == "V")
                                            {
                                                try
                                                {
                                                    // The Excel row is read back from the line by fixed
                                                    // positions, so these offsets must change with any
                                                    // change to the record 40 layout. Numeric slices are
                                                    // divided by 100, reading the digits as hundredths.
                                                    // The dates at 117, 125 and 133 become dd/mm/yyyy,
                                                    // and all-zero dates stay empty.
                                                    int ok1 = Convert.ToInt32(records40[1].Substring(8, 2));
                                                    int ok2 = Convert.ToInt32(records40[1].Substring(2, 6));
                                                    int ok3 = Convert.ToInt32(records40[1].Substring(10, 4));
                                                    int ok4 = Convert.ToInt32(records40[1].Substring(14, 2));
                                                    decimal ok5 = Convert.ToDecimal(records40[1].Substring(18, 4)) / 100;
                                                    decimal ok6 = Convert.ToDecimal(records40[1].Substring(23, 4)) / 100;
                                                    decimal ok7 = Convert.ToDecimal(records40[1].Substring(28, 4)) / 100;
                                                    decimal ok8 = Convert.ToDecimal(records40[1].Substring(33, 4)) / 100;
                                                    decimal ok9 = Convert.ToDecimal(records40[1].Substring(38, 4)) / 100;
                                                    decimal ok10 = Convert.ToDecimal(records40[1].Substring(43, 4)) / 100;
                                                    decimal ok11 = Convert.ToDecimal(records40[1].Substring(47, 5)) / 100;
                                                    decimal ok12 = Convert.ToDecimal(records40[1].Substring(52, 4)) / 100;
                                                    int ok13 = Convert.ToInt32(records40[1].Substring(56, 2));
                                                    int ok14 = Convert.ToInt32(records40[1].Substring(58, 1));
                                                    int ok15 = Convert.ToInt32(records40[1].Substring(59, 1));
                                                    decimal ok16 = Convert.ToDecimal(records40[1].Substring(60, 7)) / 100;
                                                    decimal ok17 = Convert.ToDecimal(records40[1].Substring(83, 7)) / 100;
                                                    decimal ok18 = Convert.ToDecimal(records40[1].Substring(96, 4)) / 100;
                                                    int ok19 = Convert.ToInt32(records40[1].Substring(100, 1));
                                                    decimal ok20 = Convert.ToDecimal(records40[1].Substring(101, 8)) / 100;
                                                    int ok21 = Convert.ToInt32(records40[1].Substring(115, 2));
                                                    string ok22, ok23;
                                                    if (records40[1].Substring(117, 8) != "00000000") { ok22 = records40[1].Substring(123, 2) + "/" + records40[1].Substring(121, 2) + "/" + records40[1].Substring(117, 4); }
                                                    else { ok22 = ""; }
                                                    if (records40[1].Substring(125, 8) != "00000000") { ok23 = records40[1].Substring(131, 2) + "/" + records40[1].Substring(129, 2) + "/" + records40[1].Substring(125, 4); }
                                                    else { ok23 = ""; }
                                                    string ok24 = records40[1].Substring(139, 2) + "/" + records40[1].Substring(137, 2) + "/" + records40[1].Substring(133, 4);
                                                    cmd.CommandText = "Insert into [CIG_40$] ([PROG_IND], [COGNOME], [NOME],[PROG_MENS], [ANNO MENSILITA],[MESE MENSILITA],[TIPO INT],[ACC SET1],[ORE SET1],[ACC SET2],[ORE SET2],[ACC SET3],[ORE SET3],[ACC SET4],[ORE SET4],[ACC SET5],[ORE SET5],[ACC SET6],[ORE SET6],[RET ORARIA],[RET AZIENDA],[NUM FIGLI],[CONIUGE],[NUM ASCEND],[IMP ANF],[TR PENS],[OR SETT],[GG SETT],[RET MENS],[LSU],[PERC RID],[COD SIND],[GG FISC],[INIZIO INTEGR],[FINE INTEGR],[INIZIO APPL DETR],[DETR A11],[COD ORARIO]) values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                                                    // valori holds 38 values for the 38 columns, in the
                                                    // same order. The flag characters at 17, 22, 27, 32,
                                                    // 37 and 42 are passed as text.
                                                    object[] valori = { ok2, ccognome.Trim(), nnome.Trim(), ok1, ok3, ok4, records40[1].Substring(16, 1), records40[1].Substring(17, 1), ok5.ToString(), records40[1].Substring(22, 1), ok6.ToString(), records40[1].Substring(27, 1), ok7.ToString(), records40[1].Substring(32, 1), ok8.ToString(), records40[1].Substring(37, 1), ok9.ToString(), records40[1].Substring(42, 1), ok10.ToString(), ok11.ToString(), ok12.ToString(), ok13, ok14, ok15, ok16.ToString(), ok17.ToString(), ok18.ToString(), ok19, ok20.ToString(), records40[1].Substring(109, 1), records40[1].Substring(110, 1), records40[1].Substring(111, 4), ok21, ok22, ok23, ok24, records40[1].Substring(141, 1), records40[1].Substring(168, 2) };
                                                    cmd.Parameters.Clear();
                                                    foreach (object valore in valori)
                                                    {
                                                        cmd.Parameters.AddWithValue("?", valore);
                                                    }
                                                    cmd.ExecuteNonQuery();
                                                }

                                                catch (Exception Ex)
                                                {


                                                    // The failing command text is written between the
                                                    // arrow markers. As for record 20, the log is
                                                    // overwritten and conn_xls becomes "E1".
                                                    StreamWriter recErrCon = new StreamWriter(VariabiliGlobali.Globals.pathper.Substring(0, 53) + "\\errori_insert_xls.txt");
                                                    recErrCon.WriteLine(records40[1].Substring(2, 6));
                                                    MessageBox.Show("errore in inserimento file excel " + cmd.CommandText);



                                                    recErrCon.WriteLine("Exception: " + Ex.Message);
                                                    recErrCon.WriteLine("->");
                                                    recErrCon.WriteLine(cmd.CommandText);
                                                    recErrCon.WriteLine("<-");
                                                    recErrCon.WriteLine(Ex.GetBaseException());
                                                    recErrCon.Close();

                                                    conn_xls = "E1";

                                                    recErrCon.Dispose();


                                                }


                                            }

                                        }


                                        // Cleared so the next row starts from an empty slot.
                                        records40[1] = "";

                                        qq++;

                                    }
                                }

                                // fine 40  

                                catch
                                {

                                    MessageBox.Show("Errore gestione quadro C ! Lav.:" + textBox1.Text);
                                }
                            

                            //record 50 : sr41 : tipo o mensilità aggiuntiva)

                            try
                            {
                                string app_me;
                                // err_3446 keeps the last block whose end date is later than the
                                // fixed cutoff. Any non-empty value stops both the record 50 line
                                // and its Excel row.
                                err_3446 = "";

                                // Record 50 exists only when E_ANNO_1 has a value. It always has
                                // four 57-character blocks starting at 8, 65, 122 and 179, and
                                // blocks without data are filled mostly with zeros.
                                if (af.GetField("E_ANNO_1") != "")
                                {
                                    record50 = "50" + app_progr;
                                    // A four-character year is used as it is; otherwise it is
                                    // zero-padded to four. The start and end dates take this year
                                    // with the day and month from E_dal and E_al, ignoring any
                                    // year written in those fields.
                                    if (af.GetField("E_ANNO_1").Trim().Length == 4) { app_ma = af.GetField("E_ANNO_1"); }
                                    else { app_ma = ("0000" + af.GetField("E_ANNO_1")).Substring(af.GetField("E_ANNO_1").Trim().Length, 4); }
                                    if (af.GetField("E_dal_1") == "") { record50 += "00000000"; }
                                    else { record50 += app_ma + af.GetField("E_dal_1").Substring(3, 2) + af.GetField("E_dal_1").Substring(0, 2); }
                                    if (af.GetField("E_al_1") == "") { record50 += "00000000"; }
                                    else { record50 += app_ma + af.GetField("E_al_1").Substring(3, 2) + af.GetField("E_al_1").Substring(0, 2); }
                                    // The month is zero-padded to two digits and follows the year,
                                    // at 24-29 for block 1.
                                    app_me = ("00" + af.GetField("E_MESE_1")).Substring(af.GetField("E_MESE_1").Trim().Length, 2);
                                    record50 += app_ma + app_me;

                                    // controllo presenza rec >> 30/6/2015  (3446)
                                    ap1_ma = 0;
                                    app_ma = record50.Substring(16, 8);
                                    // The yyyymmdd end date at 16-23 is compared as text. With
                                    // digits of equal length this follows date order, and an
                                    // all-zero date never passes the cutoff. A result of 1 marks
                                    // the block.
                                    ap1_ma = string.Compare(app_ma, "20150630", true);
                                    if (ap1_ma == 1)
                                    { 
                                        
                                        err_3446 = "ma1";
                                        }
                                       
                                    // fine controllo mens. agg. periodo maturato.

                                    if (af.GetField("PER1") == "") { app_me = "000000"; }
                                    else
                                    {
                                        campo = af.GetField("PER1");
                                        gest_campo();
                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 6));
                                    }
                                    // The block's type character is "A" when any of its dates, its
                                    // year or its month is non-zero, and a blank otherwise. The
                                    // Excel insert writes "A" for all four blocks whatever this
                                    // character is.
                                    if (record50.Substring(8, 22) != "0000000000000000000000") { record50 += app_me + "A"; }
                                    else { record50 += app_me + " "; }
                                    if (af.GetField("CIG1") == "") { app_me = "0000"; }
                                    else
                                    {
                                        campo = af.GetField("CIG1") ;
                                        gest_campo();
                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                    }
                                    // The CIG amount is four digits, followed by the OR1 amount in
                                    // four digits (ORA2 to ORA4 in later blocks) and eight zeros.
                                    record50 += app_me;
                                    if (af.GetField("OR1") == "") { app_me = "0000"; }
                                    else
                                    {
                                        campo = af.GetField("OR1");
                                        gest_campo();
                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                    }
                                    record50 += app_me + "00000000";
                                    if (af.GetField("TRA7") == "") { app_me = "00000000"; }
                                    else
                                    {
                                        campo = af.GetField("TRA7");
                                        gest_campo();
                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("00000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 8));
                                        // The TRA7 amount is eight digits and is added to tot_tra.
                                        // Blocks 2 to 4 use TRA8 to TRA10 the same way.
                                        tot_tra += Convert.ToDecimal(vk4) / 100;
                                    }
                                    // The worker's union code ends each block.
                                    record50 += app_me + codsind;

                                    // Blocks 2 to 4 repeat the same steps with fields ending in 2,
                                    // 3 and 4. E_ANNO is trimmed directly, so a null value throws
                                    // and the whole record 50 is reported as an error.
                                    if (af.GetField("E_ANNO_2").Trim().Length == 4) { app_ma = af.GetField("E_ANNO_2"); }
                                    else { app_ma = ("0000" + af.GetField("E_ANNO_2")).Substring(af.GetField("E_ANNO_2").Trim().Length, 4); }
                                    if (af.GetField("E_dal_2") == "") { record50 += "00000000"; }
                                    else { record50 += app_ma + af.GetField("E_dal_2").Substring(3, 2) + af.GetField("E_dal_2").Substring(0, 2); }
                                    if (af.GetField("E_al_2") == "") { record50 += "00000000"; }
                                    else { record50 += app_ma + af.GetField("E_al_2").Substring(3, 2) + af.GetField("E_al_2").Substring(0, 2); }
                                    app_me = ("00" + af.GetField("E_MESE_2")).Substring(af.GetField("E_MESE_2").Trim().Length, 2);
                                    record50 += app_ma + app_me;

                                    // controllo 3446
                                    ap1_ma = 0;
                                    // Block 2's end date is at 73-80, 57 positions after block
                                    // 1's.
                                    app_ma = record50.Substring(73, 8);
                                    ap1_ma = string.Compare(app_ma, "20150630", true);
                                    if (ap1_ma == 1) { err_3446 = "ma2"; }

                                    
                                    if (af.GetField("PER2") == "") { app_me = "000000"; }
                                    else
                                    {
                                        campo = af.GetField("PER2");
                                        gest_campo();
                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 6));
                                    }
                                    if (record50.Substring(65, 22) != "0000000000000000000000") { record50 += app_me + "A"; }
                                    else { record50 += app_me + " "; }
                                    if (af.GetField("CIG2") == "") { app_me = "0000"; }
                                    else
                                    {
                                        campo = af.GetField("CIG2");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                    }
                                    record50 += app_me;
                                    if (af.GetField("ORA2") == "") { app_me = "0000"; }
                                    else
                                    {
                                        campo = af.GetField("ORA2");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                    }
                                    record50 += app_me + "00000000";
                                    if (af.GetField("TRA8") == "") { app_me = "00000000"; }
                                    else
                                    {
                                        campo = af.GetField("TRA8");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("00000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 8));
                                        tot_tra += Convert.ToDecimal(vk4) / 100;
                                    }
                                    record50 += app_me + codsind;
                                    if (af.GetField("E_ANNO_3").Trim().Length == 4) { app_ma = af.GetField("E_ANNO_3"); }
                                    else { app_ma = ("0000" + af.GetField("E_ANNO_3")).Substring(af.GetField("E_ANNO_3").Trim().Length, 4); }
                                    if (af.GetField("E_dal_3") == "") { record50 += "00000000"; }
                                    else { record50 += app_ma + af.GetField("E_dal_3").Substring(3, 2) + af.GetField("E_dal_3").Substring(0, 2); }
                                    if (af.GetField("E_al_3") == "") { record50 += "00000000"; }
                                    else { record50 += app_ma + af.GetField("E_al_3").Substring(3, 2) + af.GetField("E_al_3").Substring(0, 2); }
                                    app_me = ("00" + af.GetField("E_MESE_3")).Substring(af.GetField("E_MESE_3").Trim().Length, 2);
                                    record50 += app_ma + app_me;

                                    // controllo 3446
                                    ap1_ma = 0;
                                    // Block 3's end date is at 130-137.
                                    app_ma = record50.Substring(130, 8);
                                    ap1_ma = string.Compare(app_ma, "20150630", true);
                                    if (ap1_ma == 1) { err_3446 = "ma3"; }

                                    if (af.GetField("PER3") == "") { app_me = "000000"; }
                                    else
                                    {
                                        campo = af.GetField("PER3");
                                        gest_campo();
                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 6));
                                    }
                                    if (record50.Substring(122, 22) != "0000000000000000000000") { record50 += app_me + "A"; }
                                    else { record50 += app_me + " "; }
                                    if (af.GetField("CIG3") == "") { app_me = "0000"; }
                                    else
                                    {
                                        campo = af.GetField("CIG3");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                    }
                                    record50 += app_me;
                                    if (af.GetField("ORA3") == "") { app_me = "0000"; }
                                    else
                                    {
                                        campo = af.GetField("ORA3");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                    }
                                    record50 += app_me + "00000000";
                                    if (af.GetField("TRA9") == "") { app_me = "00000000"; }
                                    else
                                    {
                                        campo = af.GetField("TRA9");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("00000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 8));
                                        tot_tra += Convert.ToDecimal(vk4) / 100;
                                    }
                                    record50 += app_me + codsind;
                                    if (af.GetField("E_ANNO_4").Trim().Length == 4) { app_ma = af.GetField("E_ANNO_4"); }
                                    else { app_ma = ("0000" + af.GetField("E_ANNO_4")).Substring(af.GetField("E_ANNO_4").Trim().Length, 4); }
                                    if (af.GetField("E_dal_4") == "") { record50 += "00000000"; }
                                    else { record50 += app_ma + af.GetField("E_dal_4").Substring(3, 2) + af.GetField("E_dal_4").Substring(0, 2); }
                                    if (af.GetField("E_al_4") == "") { record50 += "00000000"; }
                                    else { record50 += app_ma + af.GetField("E_al_4").Substring(3, 2) + af.GetField("E_al_4").Substring(0, 2); }
                                    app_me = ("00" + af.GetField("E_MESE_4")).Substring(af.GetField("E_MESE_4").Trim().Length, 2);
                                    record50 += app_ma + app_me;

                                    // controllo 3446
                                    ap1_ma = 0;
                                    // Block 4's end date is at 187-194.
                                    app_ma = record50.Substring(187, 8);
                                    ap1_ma = string.Compare(app_ma, "20150630", true);
                                    if (ap1_ma == 1) { err_3446 = "ma4"; }

                                    campo = af.GetField("PER4");
                                    if (af.GetField("PER4") == "") { app_me = "000000"; }
                                    else
                                    {
                                        campo = af.GetField("PER4") ;
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);

                                        app_me = (("000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 6));

                                    }
                                    if (record50.Substring(179, 22) != "0000000000000000000000") { record50 += app_me + "A"; }
                                    else { record50 += app_me + " "; }
                                    if (af.GetField("CIG4") == "") { app_me = "0000"; }
                                    else
                                    {
                                        campo = af.GetField("CIG4");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                    }
                                    record50 += app_me;
                                    if (af.GetField("ORA4") == "") { app_me = "0000"; }
                                    else
                                    {
                                        campo = af.GetField("ORA4");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("0000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 4));
                                    }
                                    record50 += app_me + "00000000";
                                    if (af.GetField("TRA10") == "") { app_me = "00000000"; }
                                    else
                                    {
                                        campo = af.GetField("TRA10");
                                        gest_campo();

                                        int vk4 = (Convert.ToInt32(Convert.ToDecimal(campo) * 100) / 100);
                                        app_me = (("00000000" + vk4.ToString().Trim()).Substring(vk4.ToString().Trim().Length, 8));
                                        tot_tra += Convert.ToDecimal(vk4) / 100;
                                    }
                                    // Two closing blanks make record 50 8 + 4 × 57 + 2 = 238
                                    // characters long.
                                    record50 += app_me + codsind + "  ";

                                    // The line is written and counted only when no block passed
                                    // the cutoff. Otherwise the whole record is dropped with a
                                    // message, not only the late block.
                                    if (err_3446 == "") 
                                    { tot_rec_50++;

                                        c.WriteLine(record50);
                                        if (conn_xls == "V")
                                        {
                                            if (record50.Length > 0)
                                            {

                                                string nn1, nn2, nn3, nn4, nn5, nn6, nn7, nn8;
                                                // The Excel row is read back by position as for
                                                // record 40. Dates become dd/mm/yyyy, or empty when
                                                // zero; month and year become integers; and each
                                                // block's six-digit PER and four-digit CIG values
                                                // are divided by 100.
                                                int kd1 = Convert.ToInt32(record50.Substring(2, 6));
                                                if (record50.Substring(8, 8) != "00000000") { nn1 = record50.Substring(14, 2) + "/" + record50.Substring(12, 2) + "/" + record50.Substring(8, 4); }
                                                else { nn1 = ""; }
                                                if (record50.Substring(16, 8) != "00000000") { nn2 = record50.Substring(22, 2) + "/" + record50.Substring(20, 2) + "/" + record50.Substring(16, 4); }
                                                else { nn2 = ""; }
                                                int kd2 = Convert.ToInt32(record50.Substring(28, 2));
                                                int kd3 = Convert.ToInt32(record50.Substring(24, 4));
                                                decimal kd4 = Convert.ToDecimal(record50.Substring(30, 6)) / 100;
                                                decimal kd5 = Convert.ToDecimal(record50.Substring(37, 4)) / 100;
                                                if (record50.Substring(65, 8) != "00000000") { nn3 = record50.Substring(71, 2) + "/" + record50.Substring(69, 2) + "/" + record50.Substring(65, 4); }
                                                else { nn3 = ""; }
                                                if (record50.Substring(73, 8) != "00000000") { nn4 = record50.Substring(79, 2) + "/" + record50.Substring(77, 2) + "/" + record50.Substring(73, 4); }
                                                else { nn4 = ""; }
                                                int kd6 = Convert.ToInt32(record50.Substring(85, 2));
                                                int kd7 = Convert.ToInt32(record50.Substring(81, 4));
                                                decimal kd8 = Convert.ToDecimal(record50.Substring(87, 6)) / 100;
                                                decimal kd9 = Convert.ToDecimal(record50.Substring(94, 4)) / 100;
                                                if (record50.Substring(122, 8) != "00000000") { nn5 = record50.Substring(128, 2) + "/" + record50.Substring(126, 2) + "/" + record50.Substring(122, 4); }
                                                else { nn5 = ""; }
                                                if (record50.Substring(130, 8) != "00000000") { nn6 = record50.Substring(136, 2) + "/" + record50.Substring(134, 2) + "/" + record50.Substring(130, 4); }
                                                else { nn6 = ""; }
                                                int kd10 = Convert.ToInt32(record50.Substring(142, 2));
                                                int kd11 = Convert.ToInt32(record50.Substring(138, 4));
                                                decimal kd12 = Convert.ToDecimal(record50.Substring(144, 6)) / 100;
                                                decimal kd13 = Convert.ToDecimal(record50.Substring(151, 4)) / 100;
                                                if (record50.Substring(179, 8) != "00000000") { nn7 = record50.Substring(185, 2) + "/" + record50.Substring(183, 2) + "/" + record50.Substring(179, 4); }
                                                else { nn7 = ""; }
                                                if (record50.Substring(187, 8) != "00000000") { nn8 = record50.Substring(193, 2) + "/" + record50.Substring(191, 2) + "/" + record50.Substring(187, 4); }
                                                else { nn8 = ""; }
                                                int kd14 = Convert.ToInt32(record50.Substring(199, 2));
                                                int kd15 = Convert.ToInt32(record50.Substring(195, 4));
                                                decimal kd16 = Convert.ToDecimal(record50.Substring(201, 6)) / 100;
                                                decimal kd17 = Convert.ToDecimal(record50.Substring(208, 4)) / 100;

                                                try
                                                {

                                                    // inzio generazione 
                                                    cmd.CommandText = "Insert into [CIG_50$] ([PROG_IND], [COGNOME], [NOME],[INIZIO MA1],[FINE MA1],[MA1],[ANNO MA1],[ORE MA1],[TIPO MA1],[RATEO MA1],[INIZIO MA2],[FINE MA2],[MA2],[ANNO MA2],[ORE MA2],[TIPO MA2],[RATEO MA2],[INIZIO MA3],[FINE MA3],[MA3],[ANNO MA3],[ORE MA3],[TIPO MA3],[RATEO MA3],[INIZIO MA4],[FINE MA4],[MA4],[ANNO MA4],[ORE MA4],[TIPO MA4],[RATEO MA4]) values (?, ?, ?, ?, ?, ?, ?, ?, 'A', ?, ?, ?, ?, ?, ?, 'A', ?, ?, ?, ?, ?, ?, 'A', ?, ?, ?, ?, ?, ?, 'A', ?)";
                                                    // 27 values fill the 27 placeholders. The four TIPO
                                                    // columns receive the literal 'A' in the statement,
                                                    // so they are not in valori.
                                                    object[] valori = { kd1, ccognome.Trim(), nnome.Trim(), nn1, nn2, kd2, kd3, kd4.ToString(), kd5.ToString(), nn3, nn4, kd6, kd7, kd8.ToString(), kd9.ToString(), nn5, nn6, kd10, kd11, kd12.ToString(), kd13.ToString(), nn7, nn8, kd14, kd15, kd16.ToString(), kd17.ToString() };
                                                    cmd.Parameters.Clear();
                                                    foreach (object valore in valori)
                                                    {
                                                        cmd.Parameters.AddWithValue("?", valore);
                                                    }
                                                    cmd.ExecuteNonQuery();
                                                }

                                                catch (Exception Ex)
                                                {


                                                    StreamWriter recErrCon = new StreamWriter(VariabiliGlobali.Globals.pathper.Substring(0, 53) + "\\errori_insert_xls.txt");
                                                    recErrCon.WriteLine(record50.Substring(2, 6));
                                                    MessageBox.Show("errore in inserimento file excel " + cmd.CommandText);



                                                    recErrCon.WriteLine("Exception: " + Ex.Message);
                                                    recErrCon.WriteLine("->");
                                                    recErrCon.WriteLine(cmd.CommandText);
                                                    recErrCon.WriteLine("<-");
                                                    recErrCon.WriteLine(Ex.GetBaseException());
                                                    recErrCon.Close();

                                                    // After a failed insert, conn_xls becomes "E1" and
                                                    // Excel output stops for the rest of the run.
                                                    conn_xls = "E1";

                                                    recErrCon.Dispose();


                                                }


                                            }
                                        }

                                    }
                                    else
                                    {

                                        MessageBox.Show("Record mensilita' aggiuntiva non inserito : msg.INPS 3446 ");
                                    }

                                }
                                    
                                }
                            
                                    catch
                                    {
                                        // The line is written only after it is fully built, so a
                                        // failure while building record 50 never puts a partial
                                        // line in the file.
                                        MessageBox.Show("Errore gestione quadro D ! Lav.:" + textBox1.Text);
                                    }

                                    // num_lav goes up once for each converted worker, including
                                    // workers whose records 30, 40 or 50 failed.
                                    num_lav++;


                                  // fine lav

                        }

                    }

                }
                catch
                {

                    // Reached when a form has more than 273 fields, or for any exception outside
                    // the inner try blocks, such as a null name field. That worker gets no records
                    // and no progressive number.
                    MessageBox.Show(" Errore in lettura campi SR41: Versione non corretta del modello !");
                }

            }

            try
            {
                // num_lav is one more than the last number used, so it is stepped back to the
                // number of workers converted.
                num_lav--;
                // Record 80 holds the worker count in six digits, then the hours total in eight
                // digits and the ANF, gross, tax and TRA totals in ten digits each, in the same
                // units as the record fields. For example, a tot_ore of 123.45 becomes 12345 and
                // is written as "00012345".
                String record_80 = "80" + ("000000"+num_lav.ToString()).Substring(num_lav.ToString().Trim().Length,6);

                //   somma 40 ore


                record_80 += ("00000000" + Convert.ToInt32(tot_ore * 100).ToString()).Substring(Convert.ToInt32(tot_ore * 100).ToString().Trim().Length, 8);

                //   somma 40 anf

                record_80 += ("0000000000" + Convert.ToInt32(tot_anf * 100).ToString()).Substring(Convert.ToInt32(tot_anf * 100).ToString().Trim().Length, 10);

                // fisso vuoto
                record_80 += "0000000000";

                // somma 30 lordo


                record_80 += ("0000000000" + Convert.ToInt32(tot_lordo * 100).ToString()).Substring(Convert.ToInt32(tot_lordo * 100).ToString().Trim().Length, 10);

                // somma 30 irpef


                record_80 += ("0000000000" + Convert.ToInt32(tot_irpef * 100).ToString()).Substring(Convert.ToInt32(tot_irpef * 100).ToString().Trim().Length, 10);

                 
                // somma TRA 40 e 50

                record_80 += ("0000000000" + Convert.ToInt32(tot_tra * 100).ToString()).Substring(Convert.ToInt32(tot_tra * 100).ToString().Trim().Length, 10);

                // fisso zeri

                record_80 += "0000000000000000000000000000000000000000000000000000000000";


                record_80 += "                                                                                                                  ";
                c.WriteLine(record_80);

                // 90 scrittura record riepilogativo flusso

                String record_90 = "90" + sap_pe + "0000001" + ("0000000" + num_lav.ToString()).Substring(num_lav.ToString().Trim().Length, 7);
                // Record 90 closes the file. It holds sap_pe from the period file without padding,
                // a fixed "0000001", the worker count, and then the numbers of record 30, 40 and
                // 50 lines written, each as seven digits.
                record_90 += ("0000000" + tot_rec_30.ToString()).Substring(tot_rec_30.ToString().Trim().Length, 7);
                record_90 += ("0000000" + tot_rec_40.ToString()).Substring(tot_rec_40.ToString().Trim().Length, 7);
                record_90 += ("0000000" + tot_rec_50.ToString()).Substring(tot_rec_50.ToString().Trim().Length, 7);
                record_90 += "000000000000000000001                                                                                                                                                                                ";
                c.WriteLine(record_90);
                // Close flushes the buffered lines to disk, so the text file is complete only
                // after this call.
                c.Close();

                if (conn_xls == "V")
                {
                    Dbconn.Close();
                    Dbconn.Dispose();
                }

                // Hiding the progress box marks a finished run. If the closing records fail, the
                // box stays visible with the last worker's name.
                textBox1.Visible = false;

                
            }
            catch
            {
                MessageBox.Show(" Errore in scrittura records totali !");
            }
			
            



        }

        // importo del modulo SR41 ("8,00", "1.234,56", "40") in cifre, punto e due decimali ("8.00", "1234.56", "40.00")
        private void gest_campo()
        {
            // Rewrites the shared field campo in place. It trims the value, removes every '.' as a
            // thousands separator and splits on ','. Callers set campo right before calling and
            // parse it right after. A null campo throws here.
            string[] parti = campo.Trim().Replace(".", "").Split(',');
            if (parti.Length == 1)
            {
                // With no comma the value is a whole number: "40" gives "40.00", and an empty
                // value gives ".00".
                campo = parti[0] + ".00";
            }
            else
            {
                // Decimals are padded or cut to two digits without rounding: "1,5" gives "1.50"
                // and "1,239" gives "1.23". Text after a second comma is ignored. Callers parse
                // the result with Convert.ToDecimal, so what the '.' means depends on the current
                // culture.
                campo = parti[0] + "." + (parti[1] + "00").Substring(0, 2);
            }
        }
	}
}
