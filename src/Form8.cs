/*
 * Collects a company identifier through a modal dialog, loads that company's details from a text
 * file, and on confirmation turns an Excel workbook into an XML file of deduction declarations.
 * The constructor must finish first, because the confirm handler builds the output path from the
 * identifier it stores. The confirm handler reads the people on sheet CIG_20. For each person it
 * queries CIG_40 and CIG_70 on the same OLE DB connection and writes that person's elements
 * through one writer. Per-person scratch fields are reset before each person's CIG_70 rows are
 * loaded. A writer subclass counts open elements, so a person whose data fails midway can be
 * closed off and the loop can continue.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using iTextSharp.text;
using iTextSharp.text.pdf;
using VariabiliGlobali;

namespace sm_cig_pdf
{
    public class Form8 : Form
    {
        /// <summary>
        /// Company identifier copied from Globals after the dialog; it names both the input text
        /// file and the output XML file, and its folder.
        /// </summary>
        private String matazi;
        /// <summary>
        /// Filled from the first of ten lines of the company text file, in the order read in the
        /// constructor; if the file has fewer lines, ReadLine returns null at end of stream, so the
        /// later fields end up null.
        /// </summary>
        private String den_10;
        private String cf_10;
        private String ind_10;
        private String nci_10;
        private String com_10;
        private String pro_10;
        private String cap_10;
        private String mat_10;
        private String mail_10;
        private String tel_10;
        /// <summary>
        /// Ten deduction codes set in the constructor; they are the same codes the XML branches of
        /// the confirm handler test as literals.
        /// </summary>
        private string[] tbl_coddet = new string[10];
        private Int32 prog_70;
        /// <summary>
        /// Group flags, set to "S" when a code of that group appears for the current person; each
        /// is reset to "" before that person's codes are scanned.
        /// </summary>
        private string coniuge = "";
        private string figli = "";
        private string figlio_1 = "";
        private string altri = "";
        /// <summary>
        /// Holds the CIG_70 row count from the COUNT query first, and is then reused as a counter
        /// of the rows actually read.
        /// </summary>
        private Int32 num_70;
        /// <summary>
        /// Shared cursor into cod_det and cod_fis; each scan loop sets it back to 0 before it
        /// starts.
        /// </summary>
        private Int32 ind_cod_det;
        Int32 ciclo_dec = 0;
        /// <summary>
        /// Cleared for every person.
        /// </summary>
        private string[] rec_70 = new string[5];
        /// <summary>
        /// Up to 25 deduction codes, five for each CIG_70 row, so five rows fill every slot; the
        /// first empty string marks the end of the list for all the scan loops.
        /// </summary>
        private string[] cod_det = new string[25];
        /// <summary>
        /// Tax codes kept in parallel with cod_det, so slot k holds the person for code k.
        /// </summary>
        private string[] cod_fis = new string[25];
        /// <summary>
        /// Italian culture used for every parse, so "05/03/1970" reads as 5 March 1970, not 3 May.
        /// </summary>
        System.Globalization.CultureInfo format = new System.Globalization.CultureInfo("it-IT", true);
        /// <summary>
        /// Today's date; it is the default shown in the date box and is written as the
        /// declaration's "data" attribute.
        /// </summary>
        DateTime oggi = DateTime.Today;
        /// <summary>
        /// Only the output target of the date check in the confirm handler.
        /// </summary>
        DateTime myDateTime;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sets up the code table and default inputs, then shows the identifier dialog modally
        /// before doing anything else. The process exits if that dialog leaves Globals.ciclo at
        /// "9", or if the company text file cannot be read; otherwise the ten company fields are
        /// loaded.
        /// </summary>
        public Form8(string path_file)
        {
            tbl_coddet[0] = "DET02";
            tbl_coddet[1] = "DET03";
            tbl_coddet[2] = "DET04";
            tbl_coddet[3] = "DET05";
            tbl_coddet[4] = "DET07";
            tbl_coddet[5] = "DET08";
            tbl_coddet[6] = "DET09";
            tbl_coddet[7] = "DET10";
            tbl_coddet[8] = "DET12";
            tbl_coddet[9] = "DET13";
            InitializeComponent();
            // The "d" format gives the current culture's short date, which the confirm handler
            // later parses with the Italian culture.
            textBox2.Text = oggi.ToString("d");
            // "0000" is a placeholder that the confirm handler rejects, so the user has to type a
            // real four-character office code.
            textBox3.Text = "0000";
            button2.Visible = true;
            textBox1.Visible = false;
            ciclo_dec = 0;
            // The dialog below may change Globals.ciclo, so it is set to "2" first and read again
            // once the dialog returns.
            Globals.ciclo = "2";
            Form f6 = new Form6("0000000000");
            Form.ActiveForm.Activate();
            f6.ShowDialog();
            f6.Focus();
            // A value of "9" after the modal dialog ends the whole process instead of showing this
            // form.
            if (Globals.ciclo == "9" )
            {
                Environment.Exit(0);
            }
            try
            {
                matazi = Globals.matazi;
                // Path is dove_cig_sm\CIG_AZI_<matazi>\<matazi>.TXT; the output XML is written
                // into the same folder under the same base name.
                StreamReader Filegg = File.OpenText(Globals.dove_cig_sm + "\\CIG_AZI_" + matazi + "\\" + matazi + ".TXT");
                den_10 = Filegg.ReadLine();
                cf_10 = Filegg.ReadLine();
                ind_10 = Filegg.ReadLine();
                nci_10 = Filegg.ReadLine();
                com_10 = Filegg.ReadLine();
                pro_10 = Filegg.ReadLine();
                cap_10 = Filegg.ReadLine();
                mat_10 = Filegg.ReadLine();
                mail_10 = Filegg.ReadLine();
                tel_10 = Filegg.ReadLine();
                // The reader is closed only on success; on any exception the catch ends the
                // process anyway.
                Filegg.Close();
            }
            catch
            {
                // Any failure to open or read the file shows a message and ends the process.
                MessageBox.Show("Impossibile leggere i dati aziendali");
                Environment.Exit(0);
            }
        }

        // XmlTextWriter che conta gli elementi aperti, per chiudere quelli di un titolare interrotto da un errore
        private class XmlScrittore : XmlTextWriter
        {
            /// <summary>
            /// Number of elements currently open: each start raises it by one and each end lowers
            /// it by one. The convenience WriteStartElement overloads of XmlWriter route through
            /// the three-argument override, so every element this form writes is counted.
            /// </summary>
            public int aperti;

            public XmlScrittore(string filename, Encoding encoding) : base(filename, encoding)
            {
            }

            /// <summary>
            /// Counts first, then writes, so the count also covers an element whose base call
            /// throws.
            /// </summary>
            public override void WriteStartElement(string prefix, string localName, string ns)
            {
                aperti++;
                base.WriteStartElement(prefix, localName, ns);
            }

            /// <summary>
            /// Decrements before closing; callers must not end more elements than they started, or
            /// the count goes below the real depth.
            /// </summary>
            public override void WriteEndElement()
            {
                aperti--;
                base.WriteEndElement();
            }
        }

        /// <summary>
        /// Sets Globals.ciclo to "9" before closing, so code that reads that global afterwards can
        /// tell the form was ended with this button.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Globals.ciclo = "9";
            this.Close();
        }

        /// <summary>
        /// Validates the office code and date, asks for an .xls file and writes one XML declaration
        /// for the whole workbook. All OLE DB work shares one connection. The root and
        /// dichiarazione elements stay open across the person loop and are closed only after it
        /// ends.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            // The office code must be exactly four characters and not the placeholder; for example
            // "0000" or "123" both lead to the "errore sede" message.
            if (textBox3.Text != "0000" && textBox3.Text.Length == 4)
            {
                // A date that does not parse in the Italian culture stops here, before any file
                // dialog or output file is created.
                if (!DateTime.TryParse(textBox2.Text, format, System.Globalization.DateTimeStyles.None, out myDateTime))
                {
                    MessageBox.Show("errore  data");
                    return;
                }
                // The inputs are locked once validated, so the date and office code used for the
                // output match what stays on screen.
                textBox1.Visible = true;
                textBox2.Enabled = false;
                textBox3.Enabled = false;
                Globals.ciclo = "0";
                String repertorio = Path.GetFullPath(".");
                // The file name is preset to "*.xls"; if the dialog is cancelled that value stays,
                // and the check below treats it as no selection.
                openFileDialog1.FileName = "*.xls";
                openFileDialog1.DefaultExt = "xls";
                openFileDialog1.Multiselect = false;
                openFileDialog1.Filter = "Files di Microsoft Excel (*.xls)|*.xls";
                openFileDialog1.Title = "Importazione da documento Microsoft Excel";
                DialogResult result = new DialogResult();
                result = this.openFileDialog1.ShowDialog();
                String file = openFileDialog1.FileName;
                if (file.Length == 0 || file == "*.xls")
                {
                    MessageBox.Show("Nessun file selezionato");
                }
                else
                {
                    int i = 0;
                    XmlScrittore file_rec;

                    // Only people with a positive PROG_IND are read; PROG_IND is the key used to
                    // find each person's rows on the other two sheets.
                    String query_ciclo_20 = "SELECT * FROM [CIG_20$] where PROG_IND > 0"; 
                    // Built here with i still 0; both queries are rebuilt with the real PROG_IND
                    // inside the loop.
                    String query_ciclo_40 = "SELECT * FROM [CIG_40$] where PROG_IND=" + i;
                    String query_ciclo_70 = "SELECT * FROM [CIG_70$] where PROG_IND=" + i;

                    System.Data.OleDb.OleDbCommand cmd_ciclo_70;
 
                    System.Data.OleDb.OleDbConnection conn_ciclo_20;
                    System.Data.OleDb.OleDbCommand cmd_ciclo_20;
                    System.Data.OleDb.OleDbDataReader rdr_ciclo_20;
                    System.Data.OleDb.OleDbDataReader rdr_ciclo_70;

                    System.Data.OleDb.OleDbCommand cmd_ciclo_40;
                    System.Data.OleDb.OleDbDataReader rdr_ciclo_40;

                    // Jet 4.0 reads the workbook as Excel 8.0; HDR=YES takes column names from the
                    // first row, and IMEX=1 reads mixed-type columns as text.
                    string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + openFileDialog1.FileName + ";Extended Properties='Excel 8.0; HDR=YES; IMEX=1;'";

                    /* apertura  file anagrafico  col20  */

                    conn_ciclo_20 = new System.Data.OleDb.OleDbConnection(strConn);
                    cmd_ciclo_20 = new System.Data.OleDb.OleDbCommand();
                    // A file Jet cannot open shows a message and returns before the output XML is
                    // created.
                    try
                    {
                        conn_ciclo_20.Open();
                    }
                    catch
                    {
                        MessageBox.Show("Il file selezionato non è valido");
                        return;
                    }
                    cmd_ciclo_20.Connection = conn_ciclo_20;
                    cmd_ciclo_20.CommandText = query_ciclo_20;
                    // This reader stays open for the whole person loop, while the CIG_40 and
                    // CIG_70 commands run on the same connection.
                    rdr_ciclo_20 = cmd_ciclo_20.ExecuteReader();

                    cmd_ciclo_40 = new System.Data.OleDb.OleDbCommand();
                    rdr_ciclo_70 = null;

                    cmd_ciclo_70 = new System.Data.OleDb.OleDbCommand();

                    String dds = textBox2.Text;
                    // This text already passed TryParse with the same culture above.
                    DateTime data_dec_detr = DateTime.Parse(dds, format);
 
                    // XmlTextWriter opened on a path creates the file or overwrites an existing
                    // one with the same name.
                    file_rec = new XmlScrittore(Globals.dove_cig_sm + "\\CIG_AZI_" + matazi + "\\" + matazi + ".xml", Encoding.UTF8);
                    file_rec.Formatting = Formatting.Indented;

                    // Opens dichiarazioni, then dichiarazione, then intestazione with azienda; the
                    // two end calls below close azienda and intestazione. That leaves aperti at 2,
                    // the level the error handler returns to.
                    file_rec.WriteStartElement("dichiarazioni");
                    file_rec.WriteAttributeString("xmlns", "http://spcoop.inps.it/dsDetrazioni/sr26.xsd");
                    file_rec.WriteStartElement("dichiarazione");
                    file_rec.WriteAttributeString("tipoPrestazione", "CIG");
                    // The "s" format gives yyyy-MM-ddTHH:mm:ss, and the first ten characters keep
                    // only the date, e.g. 2010-03-05.
                    file_rec.WriteAttributeString("data", oggi.ToString("s").Substring(0, 10));
                    file_rec.WriteAttributeString("dataDecorrenza", data_dec_detr.ToString("s").Substring(0, 10));
                    file_rec.WriteAttributeString("firma", "true");
                    file_rec.WriteStartElement("intestazione");
                    file_rec.WriteAttributeString("sede", textBox3.Text);
                    file_rec.WriteStartElement("azienda");
                    file_rec.WriteAttributeString("matricola", Globals.matazi);
                    file_rec.WriteEndElement();
                    file_rec.WriteEndElement();

                    // One pass per person row; any exception inside a pass closes that person's
                    // open elements and moves on to the next row.
                    while (rdr_ciclo_20.Read())
                    {
                        try
                        {
                            // Shows progress as surname/name while the person is processed.
                            textBox1.Text = rdr_ciclo_20["COGNOME"].ToString().Trim() + "/" + rdr_ciclo_20["NOME"].ToString();
                            // A PROG_IND that is empty, not numeric, or beyond the Int16 range
                            // throws here, and the person is skipped through the catch below.
                            Int32 prog_ind = Convert.ToInt16(rdr_ciclo_20["PROG_IND"].ToString());

                            if (rdr_ciclo_20["PROG_IND"].ToString() != "")
                            {
                                i = Convert.ToInt32(rdr_ciclo_20["PROG_IND"].ToString().Trim());
                                cmd_ciclo_70.Connection = conn_ciclo_20;
                                // A person with no CIG_70 rows gets no output at all; the count
                                // only decides whether to write the person.
                                cmd_ciclo_70.CommandText = "SELECT COUNT(*) FROM [CIG_70$] WHERE PROG_IND=" + i;
                                num_70 = Convert.ToInt32(cmd_ciclo_70.ExecuteScalar().ToString());

                                if (num_70 > 0)
                                {
                                    // This titolare element is closed at "Chiusura titolare". The
                                    // spouse, child and relative elements written after it are
                                    // therefore siblings of titolare inside dichiarazione.
                                    file_rec.WriteStartElement("titolare");
                                    file_rec.WriteStartElement("datiTitolare");
                                    file_rec.WriteStartElement("nome");
                                    file_rec.WriteString(rdr_ciclo_20["NOME"].ToString().Trim());
                                    file_rec.WriteEndElement();
                                    file_rec.WriteStartElement("cognome");
                                    file_rec.WriteString(rdr_ciclo_20["COGNOME"].ToString().Trim());
                                    file_rec.WriteEndElement();
                                    file_rec.WriteStartElement("codiceFiscale");
                                    file_rec.WriteString(rdr_ciclo_20["COD_FISC"].ToString().Trim());
                                    file_rec.WriteEndElement();
                                    // allineamento output date in forma canonica   
                                    file_rec.WriteStartElement("dataNascita");
                                    // A birth date that cannot be parsed throws here, after
                                    // titolare and datiTitolare are open; the catch closes both.
                                    DateTime dn = DateTime.Parse(rdr_ciclo_20["DATA NASCITA"].ToString(), format);
                                    file_rec.WriteString(dn.ToString("s").Substring(0, 10));
                                    file_rec.WriteEndElement();

                                    file_rec.WriteStartElement("nascita");
                                    file_rec.WriteAttributeString("comune", rdr_ciclo_20["COMUNE NASCITA"].ToString().Trim());
                                    file_rec.WriteAttributeString("provincia", rdr_ciclo_20["PROV_NASCITA"].ToString().Trim());
                                    // When the province is "EE", the comune column value is also
                                    // written as the state; otherwise the state is ITALIA.
                                    // Residence uses the same rule.
                                    if (rdr_ciclo_20["PROV_NASCITA"].ToString().Trim() == "EE")
                                    {
                                        file_rec.WriteAttributeString("stato", rdr_ciclo_20["COMUNE NASCITA"].ToString().Trim());
                                    }
                                    else
                                    {
                                        file_rec.WriteAttributeString("stato", "ITALIA");
                                    }
                                    file_rec.WriteEndElement();

                                    file_rec.WriteStartElement("residenza");
                                    file_rec.WriteAttributeString("comune", rdr_ciclo_20["COMUNE RES"].ToString().Trim());
                                    file_rec.WriteAttributeString("provincia", rdr_ciclo_20["PROV_RES"].ToString().Trim());
                                    if (rdr_ciclo_20["PROV_RES"].ToString().Trim() == "EE")
                                    {
                                        file_rec.WriteAttributeString("stato", rdr_ciclo_20["COMUNE RES"].ToString().Trim());
                                    }
                                    else
                                    {
                                        file_rec.WriteAttributeString("stato", "ITALIA");
                                    }
                                    file_rec.WriteEndElement();

                                    file_rec.WriteStartElement("indirizzo");
                                    file_rec.WriteString(rdr_ciclo_20["INDIRIZZO"].ToString().Trim());
                                    file_rec.WriteEndElement();
                                    file_rec.WriteStartElement("CAP");
                                    file_rec.WriteString(rdr_ciclo_20["CAP"].ToString().Trim());
                                    file_rec.WriteEndElement();
                                    file_rec.WriteStartElement("domicilioFiscale");
                                    // The same INDIRIZZO column fills both indirizzo and
                                    // domicilioFiscale.
                                    file_rec.WriteString(rdr_ciclo_20["INDIRIZZO"].ToString().Trim());
                                    file_rec.WriteEndElement();
                                    // Closes datiTitolare; titolare is still open.
                                    file_rec.WriteEndElement();
                                    file_rec.WriteStartElement("tipologiaTitolare");
                                    file_rec.WriteStartElement("redditoAssimilatoLavoroDipendente");
                                    // Every person written here is given the same titolare type.
                                    file_rec.WriteAttributeString("selezionato", "true");
                                    file_rec.WriteEndElement();
                                    file_rec.WriteEndElement();
                                    file_rec.WriteStartElement("statoCivile");
                                    file_rec.WriteAttributeString("stato", rdr_ciclo_20["STATO CIVILE"].ToString().Trim());
                                    // Any marital status other than "1" also gets the decorrenza
                                    // date from the form as its start date.
                                    if (rdr_ciclo_20["STATO CIVILE"].ToString().Trim() != "1")
                                    {
                                        file_rec.WriteAttributeString("dataDecorrenza", data_dec_detr.ToString("s").Substring(0, 10));
                                    }
                                    file_rec.WriteEndElement();

                                    query_ciclo_40 = "SELECT * FROM [CIG_40$] WHERE PROG_IND=" + i;
                                    cmd_ciclo_40.Connection = conn_ciclo_20;
                                    cmd_ciclo_40.CommandText = query_ciclo_40;
                                    // Only the first CIG_40 row for the person is used.
                                    rdr_ciclo_40 = cmd_ciclo_40.ExecuteReader();

                                    // If there is no row, or no "DETR A11" column, the indexer
                                    // throws; that error is swallowed, lav_ass stays null and no
                                    // agevolazioni element is written.
                                    rdr_ciclo_40.Read();

                                    String lav_ass = null;
                                    try
                                    {
                                        lav_ass = rdr_ciclo_40["DETR A11"].ToString().Trim();
                                    }
                                    catch
                                    {
                                    }

                                    // Closed before the CIG_70 reader opens on the same
                                    // connection.
                                    rdr_ciclo_40.Close();

                                    query_ciclo_70 = "SELECT * FROM [CIG_70$] WHERE PROG_IND=" + i;
                                    cmd_ciclo_70.Connection = conn_ciclo_20;
                                    cmd_ciclo_70.CommandText = query_ciclo_70;
                                    rdr_ciclo_70 = cmd_ciclo_70.ExecuteReader();
                 
                                    // Every per-person field is reset here, so codes and flags
                                    // from the previous person cannot carry over.
                                    num_70 = 0;
                                    ind_cod_det = 0;
                                    coniuge = "";
                                    altri = "";
                                    figli = "";
                                    figlio_1 = "";
                                    rec_70[0] = "";
                                    rec_70[1] = "";
                                    rec_70[2] = "";
                                    rec_70[3] = "";
                                    rec_70[4] = "";
                                    ind_cod_det = 0;

                                    // All 25 slots are blanked, not just the used ones, because
                                    // the scans stop at the first empty code; a leftover code from
                                    // a longer earlier list would otherwise be read.
                                    while (ind_cod_det < cod_det.Length)
                                    {
                                        cod_det[ind_cod_det] = "";
                                        cod_fis[ind_cod_det] = "";
                                        ind_cod_det++;
                                    }
                                    ind_cod_det = 0;
                                    try
                                    {
                                        // Each row stores its five code/tax-code pairs in order.
                                        // For example, two rows fill slots 0–9 and slot 10 stays
                                        // "", which ends every scan. A blank COD_DET column is
                                        // stored as "" as well and ends the scan at that slot.
                                        while (rdr_ciclo_70.Read())
                                        {
                                            cod_det[ind_cod_det] = rdr_ciclo_70["COD_DET_1"].ToString().Trim();
                                            cod_fis[ind_cod_det] = rdr_ciclo_70["COD_FIS_1"].ToString().Trim();
                                            ind_cod_det++;
                                            cod_det[ind_cod_det] = rdr_ciclo_70["COD_DET_2"].ToString().Trim();
                                            cod_fis[ind_cod_det] = rdr_ciclo_70["COD_FIS_2"].ToString().Trim();
                                            ind_cod_det++;
                                            cod_det[ind_cod_det] = rdr_ciclo_70["COD_DET_3"].ToString().Trim();
                                            cod_fis[ind_cod_det] = rdr_ciclo_70["COD_FIS_3"].ToString().Trim();
                                            ind_cod_det++;
                                            cod_det[ind_cod_det] = rdr_ciclo_70["COD_DET_4"].ToString().Trim();
                                            cod_fis[ind_cod_det] = rdr_ciclo_70["COD_FIS_4"].ToString().Trim();
                                            ind_cod_det++;
                                            cod_det[ind_cod_det] = rdr_ciclo_70["COD_DET_5"].ToString().Trim();
                                            cod_fis[ind_cod_det] = rdr_ciclo_70["COD_FIS_5"].ToString().Trim();
                                            ind_cod_det++;
                                            num_70 = num_70 + 1;
                                            // Progress shows the name on the current CIG_70 row.
                                            textBox1.Text = rdr_ciclo_70["COGNOME"].ToString().Trim() + "/" + rdr_ciclo_70["NOME"].ToString();
                                        }
                                    }
                                    catch
                                    {
                                        // A read error shows a message but keeps the pairs already
                                        // stored, and the person's output goes on with them.
                                        MessageBox.Show("errore  ciclo 70");
                                    }
                                    rdr_ciclo_70.Close();
                                    // Fine caricamento dettraz.

                                    if (lav_ass != null)
                                    {
                                        file_rec.WriteStartElement("agevolazioni");
                                        if (lav_ass == "S")
                                        {
                                            file_rec.WriteAttributeString("lavoroDipendente", "true");
                                        }
                                        else
                                        {
                                            file_rec.WriteAttributeString("lavoroDipendente", "false");
                                        }
                                        // The pension flag comes from the person's CIG_20 row, not
                                        // from CIG_40.
                                        if (rdr_ciclo_20["TIT PENS"].ToString().Trim() == "S")
                                        {
                                            file_rec.WriteAttributeString("redditiDaPensione", "true");
                                        }
                                        else
                                        {
                                            file_rec.WriteAttributeString("redditiDaPensione", "false");
                                        }
                                        file_rec.WriteEndElement();
                                    }
                                    // Impostazione voci di carico
                                    ind_cod_det = 0;

                                    // Sorts the codes into groups: DET02 spouse, DET03 first
                                    // child, DET04/05/07/08/12/13 other children, DET09/10 other
                                    // relatives. For example, the list DET02, DET04, "" sets
                                    // coniuge and figli to "S".
                                    while(cod_det[ind_cod_det] != "") 
                                    {
                                        if (cod_det[ind_cod_det] == "DET02")
                                        {
                                            coniuge = "S";
                                        }
                                        if ((cod_det[ind_cod_det] == "DET09") || (cod_det[ind_cod_det] == "DET10"))
                                        {
                                            altri = "S";
                                        }
                                        if (cod_det[ind_cod_det] == "DET03")
                                        {
                                            figlio_1 = "S";
                                        }
                                        if ((cod_det[ind_cod_det] == "DET04") || (cod_det[ind_cod_det] == "DET05") ||
                                            (cod_det[ind_cod_det] == "DET07") || (cod_det[ind_cod_det] == "DET08") ||
                                            (cod_det[ind_cod_det] == "DET12") || (cod_det[ind_cod_det] == "DET13"))
                                        {
                                            figli = "S";
                                        }
                                        ind_cod_det = ind_cod_det + 1;
                                    }
                                    // Other relatives alone do not produce carichiDiFamiglia; only
                                    // a spouse or a child does.
                                    if ((coniuge == "S") || (figlio_1 == "S") || (figli == "S"))
                                    {
                                        file_rec.WriteStartElement("carichiDiFamiglia");
                                        if (coniuge == "S")
                                        {
                                            file_rec.WriteAttributeString("coniugeACarico", "true");
                                        }
                                        else
                                        {
                                            file_rec.WriteAttributeString("coniugeACarico", "false");
                                        }

                                        if ((figlio_1 == "S") || (figli == "S"))
                                        {
                                            file_rec.WriteAttributeString("figliACarico", "true");
                                        }
                                        else
                                        {
                                            file_rec.WriteAttributeString("figliACarico", "false");
                                        }
                                        file_rec.WriteEndElement();
                                    }
                                    // Chiusura titolare
                                    file_rec.WriteEndElement();
                                    ind_cod_det = 0;
                                    // Each DET03 code writes a primofiglio with its tax code and
                                    // the decorrenza date. Each DET02 code writes a coniuge with
                                    // only its tax code.
                                    while (cod_det[ind_cod_det] != "")
                                    {
                                        if (cod_det[ind_cod_det] == "DET03")
                                        {
                                            file_rec.WriteStartElement("primofiglio");
                                            file_rec.WriteStartElement("codiceFiscale");
                                            file_rec.WriteString(cod_fis[ind_cod_det]);
                                            file_rec.WriteEndElement();
                                            file_rec.WriteStartElement("dataInCarico");
                                            file_rec.WriteString(data_dec_detr.ToString("s").Substring(0, 10));
                                            file_rec.WriteEndElement();
                                            file_rec.WriteEndElement();
                                        }
                                        if (cod_det[ind_cod_det] == "DET02")
                                        {
                                            file_rec.WriteStartElement("coniuge");
                                            file_rec.WriteStartElement("codiceFiscale");
                                            file_rec.WriteString(cod_fis[ind_cod_det]);
                                            file_rec.WriteEndElement();
                                            file_rec.WriteEndElement();
                                        }
                                        ind_cod_det++;
                                    }
                                    // One figli wrapper holds a figlio for each child code; it is
                                    // written only if at least one such code was found.
                                    if (figli == "S")
                                    {
                                        file_rec.WriteStartElement("figli");
                                        ind_cod_det = 0;
                                        while (cod_det[ind_cod_det] != "")
                                        {
                                            if ((cod_det[ind_cod_det] == "DET04") || (cod_det[ind_cod_det] == "DET05") ||
                                                (cod_det[ind_cod_det] == "DET07") || (cod_det[ind_cod_det] == "DET08") ||
                                                (cod_det[ind_cod_det] == "DET12") || (cod_det[ind_cod_det] == "DET13"))
                                            {
                                                file_rec.WriteStartElement("figlio");
                                                file_rec.WriteStartElement("codiceFiscale");
                                                file_rec.WriteString(cod_fis[ind_cod_det]);
                                                file_rec.WriteEndElement();
                                                file_rec.WriteStartElement("dataInCarico");
                                                file_rec.WriteString(data_dec_detr.ToString("s").Substring(0, 10));
                                                file_rec.WriteEndElement();
                                                file_rec.WriteStartElement("percentualeInCarico");
                                                // dettrazione piena
                                                if ((cod_det[ind_cod_det] == "DET04") || (cod_det[ind_cod_det] == "DET07") || (cod_det[ind_cod_det] == "DET12"))
                                                {
                                                    file_rec.WriteString("100");
                                                }
                                                // dettrazione ridotta
                                                else
                                                {
                                                    file_rec.WriteString("50");
                                                }
                                                file_rec.WriteEndElement();
                                                // minore3Anni is true for DET04 and DET05, false for
                                                // DET07 and DET08, and left out for DET12 and DET13.
                                                // For example, DET05 gives 50, true, and disabile
                                                // false.
                                                if ((cod_det[ind_cod_det] == "DET04") || (cod_det[ind_cod_det] == "DET05") ||
                                                    (cod_det[ind_cod_det] == "DET07") || (cod_det[ind_cod_det] == "DET08"))
                                                {
                                                    file_rec.WriteStartElement("minore3Anni");
                                                    if ((cod_det[ind_cod_det] == "DET04") || (cod_det[ind_cod_det] == "DET05"))
                                                    {
                                                        file_rec.WriteString("true");
                                                    }
                                                    else
                                                    {
                                                        file_rec.WriteString("false");
                                                    }
                                                    file_rec.WriteEndElement();
                                                }
                                                file_rec.WriteStartElement("disabile");
                                                // Only DET12 and DET13 are marked as disabled.
                                                if ((cod_det[ind_cod_det] == "DET12") || (cod_det[ind_cod_det] == "DET13"))
                                                {
                                                    file_rec.WriteString("true");
                                                }
                                                else
                                                {
                                                    file_rec.WriteString("false");
                                                }
                                                file_rec.WriteEndElement();
                                                file_rec.WriteEndElement();
                                            }
                                            ind_cod_det = ind_cod_det + 1;
                                        }
                                        file_rec.WriteEndElement();
                                    }
                                    // DET09 counts at 100 percent and DET10 at 50, each dated from
                                    // the decorrenza date.
                                    if (altri == "S")
                                    {
                                        file_rec.WriteStartElement("altriFamiliari");
                                        ind_cod_det = 0;
                                        while (cod_det[ind_cod_det] != "")
                                        {
                                            if ((cod_det[ind_cod_det] == "DET09") || (cod_det[ind_cod_det] == "DET10"))
                                            {
                                                file_rec.WriteStartElement("altroFamiliare");
                                                file_rec.WriteStartElement("codiceFiscale");
                                                file_rec.WriteString(cod_fis[ind_cod_det]);
                                                file_rec.WriteEndElement();
                                                file_rec.WriteStartElement("dataInCarico");
                                                file_rec.WriteString(data_dec_detr.ToString("s").Substring(0, 10));
                                                file_rec.WriteEndElement();
                                                file_rec.WriteStartElement("percentualeInCarico");
                                                if (cod_det[ind_cod_det] == "DET09")
                                                {
                                                    file_rec.WriteString("100");
                                                }
                                                else
                                                {
                                                    file_rec.WriteString("50");
                                                }
                                                file_rec.WriteEndElement();
                                                file_rec.WriteEndElement();
                                            }
                                            ind_cod_det = ind_cod_det + 1;
                                        }
                                        file_rec.WriteEndElement();
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Writing resumes at the dichiarazione level. For example, a failure
                            // while dataNascita is open leaves aperti at 5 (dichiarazioni,
                            // dichiarazione, titolare, datiTitolare, dataNascita), so three end
                            // calls run.
                            MessageBox.Show("errore PROG_IND ciclo anagrafico");
                            // restano aperti solo dichiarazioni e dichiarazione
                            while (file_rec.aperti > 2)
                            {
                                file_rec.WriteEndElement();
                            }
                        }
                        //Fine loop
                    }

                    // The readers and connection are closed before the two remaining root elements
                    // are closed; Close then flushes and releases the XML file.
                    rdr_ciclo_20.Close();
                    conn_ciclo_20.Close();
                    file_rec.WriteEndElement();
                    file_rec.WriteEndElement();
                    file_rec.Close();
                    // The confirm button is hidden, so the workbook is imported once for each time
                    // the form is opened.
                    button2.Visible = false;
                }
            }
            else
            {
                // Reached when the office code is still "0000" or not four characters long;
                // nothing is read or written.
                MessageBox.Show("errore  sede");
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components; it is disposed only on an explicit
            // Dispose, not during finalization.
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
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Image = global::sm_cig_pdf.Properties.Resources.sfondoLOGO;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.MinimumSize = new System.Drawing.Size(270, 80);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(270, 80);
            this.label1.TabIndex = 7;
            // 
            // textBox1
            // 
            this.textBox1.Enabled = false;
            this.textBox1.Location = new System.Drawing.Point(283, 144);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(319, 20);
            this.textBox1.TabIndex = 8;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(470, 200);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 28);
            this.button1.TabIndex = 9;
            this.button1.Text = "Fine";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(283, 111);
            this.textBox2.MaxLength = 10;
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(116, 20);
            this.textBox2.TabIndex = 10;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(362, 200);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(63, 28);
            this.button2.TabIndex = 11;
            this.button2.Text = "Conferma";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(130, 114);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(134, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Data decorrenza detrazioni";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(416, 114);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(104, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Sede di competenza";
            // 
            // textBox3
            // 
            this.textBox3.Location = new System.Drawing.Point(536, 111);
            this.textBox3.MaxLength = 4;
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(66, 20);
            this.textBox3.TabIndex = 14;
            // 
            // Form8
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(677, 273);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Name = "Form8";
            this.Text = "Supporti magnetici  pagamenti diretti CIG";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Read-only progress box showing surname/name of the person being processed; it becomes
        /// visible once the inputs are valid.
        /// </summary>
        private System.Windows.Forms.TextBox textBox1;
        /// <summary>
        /// "Fine" button: sets Globals.ciclo to "9" and closes the form.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary>
        /// Decorrenza date, up to 10 characters, parsed with the Italian culture and disabled once
        /// accepted.
        /// </summary>
        private System.Windows.Forms.TextBox textBox2;
        /// <summary>
        /// "Conferma" button: starts the import, and is hidden once the XML file is written.
        /// </summary>
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Four-character office code, written as the sede attribute of intestazione.
        /// </summary>
        private System.Windows.Forms.TextBox textBox3;
    }
}
