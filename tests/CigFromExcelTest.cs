/*
 * Drives the "Crea file CIG da Excel" menu item with a copy of the sm_cig.xls template, into which
 * Excel.Add writes rows by sheet. MakeCig queues the workbook path and answers Form2 and Form6
 * with Cig's presenter, company and period. It then clicks the menu item and button4. Each test
 * reads the SR41 text file written in the period folder and checks record order, lengths, fields
 * at fixed positions and the messages shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    // "Crea file CIG da Excel"
    public class CigFromExcelTest
    {
        /// <summary>
        /// Rows go into a copy in the test's data folder, so the template in Ui.Bin is left
        /// untouched.
        /// </summary>
        private static string Model(Ui ui)
        {
            Directory.CreateDirectory(ui.Folder + "_dati");
            string file = Path.Combine(ui.Folder + "_dati", "lavoratori.xls");
            File.Copy(Path.Combine(Ui.Bin, "sm_cig.xls"), file);
            return file;
        }

        private static void MakeCig(Ui ui, string workbook)
        {
            ui.Paths.Enqueue(workbook);
            ui.Forms["Form2"] = Cig.Presenter;
            ui.Forms["Form6"] = Cig.CompanyAndPeriod;
            ui.Run(form =>
            {
                Ui.Get<ToolStripMenuItem>(form, "creaFileCIGDaExcelToolStripMenuItem").PerformClick();
                // button4 starts hidden in the designer, and Button.PerformClick does nothing
                // while a button cannot be selected, so this click comes after the menu click.
                Ui.Get<Button>(form, "button4").PerformClick();
            });
        }

        private static string CigFile(Ui ui)
        {
            // The text file has a single underscore after SR41 and carries Dal's two-digit month:
            // a February period gives SR41_, the company, _02_ and the year.
            return ui.Under(Cig.Period + "\\SR41_" + Cig.Azienda + "_" + Cig.Dal.ToString("MM") + "_" + Cig.Dal.Year + ".TXT");
        }

        // Rossi, paid by bank with this account number
        private static void AddRossi(string workbook, string account)
        {
            // LOC_PAGAM C with CIN, ABI, CAB and CC is what puts bank data from position 203 into
            // the first worker's record.
            Excel.Add(workbook, "CIG_20", "PROG_IND", 1, "COGNOME", "ROSSI", "NOME", "MARIO", "DATA NASCITA", new DateTime(1980, 1, 1),
                "COMUNE NASCITA", "MILANO", "PROV_NASCITA", "MI", "SESSO", "M", "INDIRIZZO", "VIA VERDI 1", "CAP", 20100, "COMUNE RES", "MILANO",
                "PROV_RES", "MI", "COD_FISC", Cig.Rossi, "QUALIFICA", 1, "DATA ASSUNZIONE", new DateTime(2010, 1, 1), "STATO CIVILE", 1,
                "TIT PENS", "N", "TIT STUDIO", 3, "LOC_PAGAM", "C", "CIN", "X", "ABI", 5428, "CAB", 11101, "CC", account);
        }

        [Fact]
        public void TwoWorkersMakeACigFileWithoutFormalErrors()
        {
            Ui ui = new Ui();
            string workbook = Model(ui);
            AddRossi(workbook, "000000123456");
            Excel.Add(workbook, "CIG_20", "PROG_IND", 2, "COGNOME", "BIANCHI", "NOME", "LAURA", "DATA NASCITA", new DateTime(1985, 8, 1),
                "COMUNE NASCITA", "MILANO", "PROV_NASCITA", "MI", "SESSO", "F", "INDIRIZZO", "VIA VERDI 1", "CAP", 20100, "COMUNE RES", "MILANO",
                "PROV_RES", "MI", "COD_FISC", Cig.Bianchi, "QUALIFICA", 1, "DATA ASSUNZIONE", new DateTime(2010, 1, 1), "STATO CIVILE", 1,
                "TIT PENS", "N", "TIT STUDIO", 3, "LOC_PAGAM", "L");
            // A CIG_30 row is added, yet the expected records hold no type 30 and the footer
            // counts none.
            Excel.Add(workbook, "CIG_30", "PROG_IND", 1, "CONTO 1", "GAU2467", "IMP 1", 10, "TIPO 1", "I");
            DateTime detrazioni = new DateTime(DateTime.Today.Year, 1, 1);
            Excel.Add(workbook, "CIG_40", "PROG_IND", 1, "ANNO MENSILITA", Cig.Dal.Year, "MESE MENSILITA", Cig.Dal.Month, "TIPO INT", 0,
                "ORE SET2", 16, "RET ORARIA", 9.5, "OR SETT", 40, "GG SETT", 5, "RET MENS", 1500, "LSU", "N", "GG FISC", 20,
                "INIZIO APPL DETR", detrazioni, "DETR A11", "N", "COD ORARIO", 1);
            Excel.Add(workbook, "CIG_40", "PROG_IND", 2, "ANNO MENSILITA", Cig.Dal.Year, "MESE MENSILITA", Cig.Dal.Month, "TIPO INT", 0,
                "ORE SET2", 8, "RET ORARIA", 9.5, "RET MENS", 1500, "LSU", "N", "GG FISC", 20, "INIZIO APPL DETR", detrazioni, "DETR A11", "N");
            Excel.Add(workbook, "CIG_50", "PROG_IND", 1, "INIZIO MA1", new DateTime(2015, 1, 1), "FINE MA1", new DateTime(2015, 6, 30),
                "ANNO MA1", 2015, "MA1", 13, "ORE MA1", 8, "RATEO MA1", 9.5);

            MakeCig(ui, workbook);

            string[] records = File.ReadAllLines(CigFile(ui));
            Assert.Equal(new[] { "00", "10", "20", "40", "50", "20", "40", "80", "90" }, records.Select(record => record.Substring(0, 2)));
            Assert.All(records, record => Assert.Equal(238, record.Length));
            Assert.Equal(Cig.Presentatore, records[0].Substring(135, 10));
            Assert.Equal(Cig.Azienda + "OFFICINE RIUNITE SPA", records[1].Substring(2, 30));
            Assert.Equal(Cig.Day(Cig.Dal) + Cig.Day(Cig.Al), records[1].Substring(127, 16));
            Assert.Equal("ROSSI/MARIO", records[2].Substring(8, 32).Trim());
            Assert.Equal(Cig.Rossi + "1", records[2].Substring(146, 17));
            // ABI 5428 and CAB 11101 come out zero-padded as 05428 and 11101, after CIN X and
            // before the twelve-digit account. C follows at 226 and IT60 at 230.
            Assert.Equal("X0542811101000000123456CIT60", records[2].Substring(203, 24) + records[2].Substring(230, 4));
            // ORE SET2 16 becomes 1600 at 23. At 96, OR SETT 40 and GG SETT 5 make 40005, and COD
            // ORARIO 1 gives 01 at 168.
            Assert.Equal("01" + Cig.Dal.ToString("yyyyMM") + "0000000" + "1600", records[3].Substring(8, 19));
            Assert.Equal("4000501", records[3].Substring(96, 5) + records[3].Substring(168, 2));
            // ORE MA1 8 is written as 000800, and its first four characters close the 26 compared.
            Assert.Equal("20150101201506302015130008", records[4].Substring(8, 26));
            Assert.Equal(Cig.Bianchi, records[5].Substring(146, 16));
            Assert.Equal("0800", records[6].Substring(23, 4));
            // Two workers and 2400 hundredths, the sum of the months' 1600 and 0800.
            Assert.Equal("00000200002400", records[7].Substring(2, 14));
            // After Sede and 0000001 come 2 records 20, 0 records 30 and 2 records 40.
            Assert.Equal(Cig.Sede + "0000001000000200000000000002", records[8].Substring(2, 32));
            Assert.Contains(ui.Messages, text => text.StartsWith("Il file non presenta errori formali !"));
        }

        [Fact]
        public void BankCoordinatesWithSpacesAndBrokenRowsLoseOnlyTheirOwnData()
        {
            Ui ui = new Ui();
            string workbook = Model(ui);
            // A single space inside the account is enough for the whole bank coordinate to be
            // dropped: the record keeps 23 blanks from 203 and payment L instead of C.
            AddRossi(workbook, "0000 0123456");
            DateTime detrazioni = new DateTime(DateTime.Today.Year, 1, 1);
            Excel.Add(workbook, "CIG_40", "PROG_IND", 1, "ANNO MENSILITA", Cig.Dal.Year, "MESE MENSILITA", Cig.Dal.Month, "TIPO INT", 0,
                "ORE SET2", 16, "RET ORARIA", 9.5, "RET MENS", 1500, "LSU", "N", "GG FISC", 20, "INIZIO APPL DETR", detrazioni, "DETR A11", "N");
            // a month with text where a number goes, and an extra month the same
            Excel.Add(workbook, "CIG_40", "PROG_IND", 1, "ANNO MENSILITA", Cig.Dal.Year, "MESE MENSILITA", Cig.Dal.Month, "TIPO INT", 0,
                "RET ORARIA", 9.5, "NUM FIGLI", "due");
            Excel.Add(workbook, "CIG_50", "PROG_IND", 1, "INIZIO MA1", new DateTime(2015, 1, 1), "FINE MA1", new DateTime(2015, 6, 30),
                "ANNO MA1", 2015, "MA1", 13, "ORE MA1", 8, "RATEO MA1", "nove");
            ui.Forms["Form7"] = form7 => Ui.Press(form7, "Fine");

            MakeCig(ui, workbook);

            Assert.Contains("Cancellata la coordinata bancaria di ROSSI/MARIO: contiene degli spazi !", ui.Messages);
            string[] records = File.ReadAllLines(CigFile(ui));
            // The month with text in a number column and the extra month with text in RATEO MA1
            // are both left out, while the worker and the good month stay.
            Assert.Equal(new[] { "00", "10", "20", "40", "80", "90" }, records.Select(record => record.Substring(0, 2)));
            Assert.All(records, record => Assert.Equal(238, record.Length));
            Assert.Equal(Cig.Rossi, records[2].Substring(146, 16));
            Assert.Equal(new string(' ', 23) + "L", records[2].Substring(203, 24));
        }

        [Fact]
        public void AWorkbookWithoutWorkersOrAFileThatIsNoWorkbookMakesNoFile()
        {
            Ui ui = new Ui();
            MakeCig(ui, Model(ui));

            // The exact list holds the first-run confirmation, then the no-data message, and
            // nothing else.
            Assert.Equal(new[] { "Prima attivazione: proseguire ?", "Non esistono dati anagrafici" }, ui.Messages);
            Assert.DoesNotContain(Directory.GetFileSystemEntries(ui.Folder), name => Path.GetFileName(name).StartsWith("c:\\CIG_SM\\CIG_AZI_"));

            ui = new Ui();
            // A text file of SR41 records under an .xls name is rejected as an invalid workbook.
            MakeCig(ui, Cig.Write(ui.Folder + "_dati", "lavoratori.xls", Cig.TwoWorkers()));

            Assert.Equal(new[] { "Prima attivazione: proseguire ?", "Il file selezionato non è valido" }, ui.Messages);
        }
    }
}
