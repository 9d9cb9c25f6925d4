/*
 * Runs the "Controllo file CIG" menu item on SR41 files built by Cig, each with one field spoiled
 * at a time, and asserts on the lines that Form7's list box shows. Check writes the records to a
 * data folder and queues that file for the run. It reads the list and presses Fine; a null result
 * means Form7 never opened.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    // "Controllo file CIG"
    public class CheckCigTest
    {
        private static string[] Check(Ui ui, string[] records)
        {
            string[] errors = null;
            ui.Paths.Enqueue(Cig.Write(ui.Folder + "_dati", "cig.txt", records));
            ui.Forms["Form7"] = form7 =>
            {
                errors = Ui.Get<ListBox>(form7, "listBox1").Items.Cast<string>().ToArray();
                Ui.Press(form7, "Fine");
            };
            ui.Run(form => Ui.Get<ToolStripMenuItem>(form, "controlloFileCIGToolStripMenuItem").PerformClick());
            return errors;
        }

        [Fact]
        public void AValidFileHasNoFormalErrors()
        {
            Ui ui = new Ui();
            Assert.Null(Check(ui, Cig.TwoWorkers()));
            // Totals(2, 2400) agrees with the hours 1600 and 0800 of the two months: 2400
            // hundredths are 24 hours, shown with a decimal comma.
            Assert.Contains(ui.Messages, text => text.StartsWith("Il file non presenta errori formali !")
                && text.Contains("Rec. lavoratori  ... 2") && text.Contains("Rec. mens.corr.    2") && text.Contains("Numero ore totali   24,00"));

            // on a machine whose dates are month first, the period still holds the months
            CultureInfo italiano = CultureInfo.DefaultThreadCurrentCulture;
            // The culture is restored in finally, so a failing assertion cannot leave en-US in
            // place for later tests.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
            try
            {
                ui = new Ui();
                Assert.Null(Check(ui, Cig.TwoWorkers()));
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = italiano;
            }
        }

        [Fact]
        public void WrongNumbersInTheCompanyAndMonthRecordsAreListed()
        {
            string[] records = Cig.TwoWorkers();
            records[1] = Cig.Record(records[1], 143, "000000", 157, "000000000000");
            // A record 40 holds its year at 10 and its month at 14, so next year and month 13 each
            // fail.
            records[4] = Cig.Record(records[4], 10, (Cig.Al.Year + 1).ToString());
            records[7] = Cig.Record(records[7], 14, "13");
            string[] errors = Check(new Ui(), records);
            Assert.Contains("   2 - Numero decreto assente con data decreto impostata", errors);
            Assert.Contains("   2 - Numero autorizzazione assente con data autorizzazione impostata", errors);
            Assert.Contains("   5 - ROSSI/MARIO - Anno mensilita' assente/errato", errors);
            Assert.Contains("   8 - BIANCHI/LAURA - Mese mensilita' errato", errors);
        }

        [Fact]
        public void ACheckStoppedByAShortRecordLeavesTheFileClosed()
        {
            Ui ui = new Ui();
            string[] records = Cig.TwoWorkers();
            // Cut to 60 characters, this record stops the check with an exception. The exception
            // is swallowed so the test can still ask whether the file is still held open.
            records[7] = records[7].Substring(0, 60);
            Record.Exception(() => Check(ui, records));
            Assert.True(Ui.Released(Path.Combine(ui.Folder + "_dati", "cig.txt")));
        }

        [Fact]
        public void WrongCountsAndCodiceFiscaleAreListed()
        {
            string[] records = Cig.TwoWorkers();
            // The footer claims three records 20 against the two in the file. The last character
            // of the second worker's codice fiscale, its check character, is also altered.
            records[9] = Cig.Footer(3, 1, 2, 1);
            records[6] = Cig.Worker(2, "BIANCHI/LAURA", "19850801", "BNCLRA85M41F205X", "F", "L");
            string[] errors = Check(new Ui(), records);
            Assert.Contains("   7 - BIANCHI/LAURA - Carattere di controllo del CF errato", errors);
            Assert.Contains("  10 - Numero rec.20 diverso da rec.20 presenti nel file", errors);
        }

        [Fact]
        public void AShortWorkerRecordAndInvalidUnionCodesAreListed()
        {
            string[] records = Cig.TwoWorkers();
            // no schedule in the company record: the check takes 40 hours in 5 days for both
            records[1] = Cig.Record(records[1], 183, "0000000000");
            // Rossi's record cut short: the file is no longer read 240 bytes at a time but a line at a time
            records[2] = records[2].Substring(0, 200);
            records[4] = Cig.Record(records[4], 111, "0050");
            records[5] = Cig.Record(records[5], 61, "0050");
            records[6] = Cig.Record(records[6], 182, "0050");
            string[] errors = Check(new Ui(), records);
            Assert.Contains("   3 - ROSSI/MARIO - Record anagrafico < 238 byte", errors);
            Assert.Contains("   5 - ROSSI/MARIO - Codice sindacato  rec.40 non valido", errors);
            Assert.Contains("   6 - ROSSI/MARIO -  Mens.agg. 1 codice sindacato non valido", errors);
            Assert.Contains("   7 - BIANCHI/LAURA - Codice sindacato non valido", errors);
        }
    }
}
