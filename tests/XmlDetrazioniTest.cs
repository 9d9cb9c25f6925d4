/*
 * Tests the "Crea file XML detrazioni" job. Workbook copies the program's Excel model and fills it
 * through Excel.Add with two workers, their deduction flag and their family members. Xml queues
 * that workbook for the file dialog, answers Form6 with the company lines and Form8 with a sede
 * and a decorrenza, runs the job from its menu item and returns the path where the XML is
 * expected. The tests parse that XML by local names, or check that no file was written when an
 * input is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    // "Crea file XML detrazioni"
    public class XmlDetrazioniTest
    {
        /// <summary>
        /// Fiscal codes of the family members, tied in the CIG_70 rows to DET02, DET04 and DET03,
        /// which the XML lists as coniuge, figlio and primofiglio.
        /// </summary>
        private const string Coniuge = "NREFNC90T50A944S";
        private const string Figlio = "BNCGNN10A01F205D";
        private const string PrimoFiglio = "VRDGPP75C15L219H";

        // a copy of the Excel model with two workers and their family; Rossi's birth date as typed in its cell
        private static string Workbook(Ui ui, object nascitaRossi)
        {
            Directory.CreateDirectory(ui.Folder + "_dati");
            string workbook = Path.Combine(ui.Folder + "_dati", "detrazioni.xls");
            // File.Copy throws if the target exists, and each Ui gets a fresh folder, so Workbook
            // runs once per Ui.
            File.Copy(Path.Combine(Ui.Bin, "sm_cig.xls"), workbook);
            // nascitaRossi is an object so that a DateTime becomes a formatted date cell and a
            // string becomes a text cell.
            foreach (object[] worker in new[] { new object[] { 1, "ROSSI", "MARIO", Cig.Rossi, nascitaRossi }, new object[] { 2, "BIANCHI", "LAURA", Cig.Bianchi, new DateTime(1985, 1, 1) } })
            {
                Excel.Add(workbook, "CIG_20", "PROG_IND", worker[0], "COGNOME", worker[1], "NOME", worker[2], "COD_FISC", worker[3],
                    "DATA NASCITA", worker[4], "COMUNE NASCITA", "MILANO", "PROV_NASCITA", "MI", "COMUNE RES", "MILANO",
                    "PROV_RES", "MI", "INDIRIZZO", "VIA VERDI 1", "CAP", 20100, "STATO CIVILE", 2, "TIT PENS", "N");
                Excel.Add(workbook, "CIG_40", "PROG_IND", worker[0], "DETR A11", "S");
            }
            // The first worker gets two family members in one row, the second worker one.
            Excel.Add(workbook, "CIG_70", "PROG_IND", 1, "COGNOME", "ROSSI", "NOME", "MARIO", "COD_DET_1", "DET02", "COD_FIS_1", Coniuge,
                "COD_DET_2", "DET04", "COD_FIS_2", Figlio);
            Excel.Add(workbook, "CIG_70", "PROG_IND", 2, "COGNOME", "BIANCHI", "NOME", "LAURA", "COD_DET_1", "DET03", "COD_FIS_1", PrimoFiglio);
            return workbook;
        }

        // Form8 answered with the sede and the date of decorrenza (null: as it comes), then the workbook; the XML file it writes
        private static string Xml(Ui ui, string workbook, string sede, string decorrenza = null)
        {
            ui.Paths.Enqueue(workbook);
            ui.Forms["Form6"] = form6 =>
            {
                Ui.Fill(form6, "azienda", Cig.CompanyLines);
                Ui.Press(form6, "Conferma");
            };
            ui.Forms["Form8"] = form8 =>
            {
                Ui.Get<TextBox>(form8, "textBox3").Text = sede;
                // With decorrenza null, the box keeps the value Form8 showed.
                Ui.Get<TextBox>(form8, "textBox2").Text = decorrenza ?? Ui.Get<TextBox>(form8, "textBox2").Text;
                Ui.Press(form8, "Conferma");
                Ui.Press(form8, "Fine");
            };
            ui.Run(form => Ui.Get<ToolStripMenuItem>(form, "creaFileCIToolStripMenuItem").PerformClick());
            // The path is returned whether or not the job wrote the file, and the refusing tests
            // check that it does not exist.
            return ui.Under("c:\\CIG_SM\\CIG_AZI_" + Cig.Azienda + "\\" + Cig.Azienda + ".xml");
        }

        [Fact]
        public void BothWorkersAndTheirFamilyAreDeclared()
        {
            Ui ui = new Ui();
            string file = Xml(ui, Workbook(ui, new DateTime(1980, 1, 1)), Cig.Sede);

            XDocument xml = XDocument.Parse(File.ReadAllText(file));
            // Local names are compared so the match does not depend on the XML namespace.
            string[] titolari = xml.Descendants().Where(e => e.Name.LocalName == "datiTitolare")
                .Select(e => e.Elements().First(c => c.Name.LocalName == "codiceFiscale").Value).ToArray();
            Assert.Equal(new[] { Cig.Rossi, Cig.Bianchi }, titolari);
            // The first child element of each family member holds its fiscal code, as the
            // assertion below expects.
            string[] familiari = xml.Descendants().Where(e => e.Name.LocalName == "coniuge" || e.Name.LocalName == "figlio" || e.Name.LocalName == "primofiglio")
                .Select(e => e.Name.LocalName + " " + e.Elements().First().Value).ToArray();
            Assert.Equal(new[] { "coniuge " + Coniuge, "figlio " + Figlio, "primofiglio " + PrimoFiglio }, familiari);
            Assert.Equal(Cig.Sede, xml.Descendants().First(e => e.Name.LocalName == "intestazione").Attribute("sede").Value);
        }

        [Fact]
        public void AWorkerWithAWrongBirthDateLeavesTheNextOutsideHisRecord()
        {
            Ui ui = new Ui();
            string file = Xml(ui, Workbook(ui, "31/02/1980"), Cig.Sede);

            Assert.Contains("errore PROG_IND ciclo anagrafico", ui.Messages);
            // The second worker's fiscal code must sit in a titolare directly under a
            // dichiarazione, not inside the first worker's record.
            XElement bianchi = XDocument.Parse(File.ReadAllText(file)).Descendants().Single(e => e.Value == Cig.Bianchi).Parent.Parent;
            Assert.Equal("titolare", bianchi.Name.LocalName);
            Assert.Equal("dichiarazione", bianchi.Parent.Name.LocalName);
        }

        [Fact]
        public void SedeLeftAt0000AWrongDateOrAFileThatIsNoWorkbookWritesNoFile()
        {
            Ui ui = new Ui();
            string file = Xml(ui, Workbook(ui, new DateTime(1980, 1, 1)), "0000");
            Assert.Contains("errore  sede", ui.Messages);
            Assert.False(File.Exists(file));

            ui = new Ui();
            // The decorrenza is a 31st of February, which does not exist.
            file = Xml(ui, Workbook(ui, new DateTime(1980, 1, 1)), Cig.Sede, "31/02/2026");
            Assert.Contains("errore  data", ui.Messages);
            Assert.False(File.Exists(file));

            ui = new Ui();
            // A CIG text file given an .xls name is not a workbook.
            file = Xml(ui, Cig.Write(ui.Folder + "_dati", "detrazioni.xls", Cig.TwoWorkers()), Cig.Sede);
            Assert.Contains("Il file selezionato non è valido", ui.Messages);
            Assert.False(File.Exists(file));
        }
    }
}
