/*
 * Drives the "Crea PDF da file CIG" job of Form1 end to end and checks its output. Each test
 * writes a CIG text file into a data folder beside the working folder. MakePdfs then queues that
 * file's path for the open dialog and clicks the job's menu item and button1, while Ui answers
 * every message box and records its text. The tests assert on those texts, on the folder named
 * after Cig.Period, and on the form fields of each generated PDF read with iTextSharp. Several
 * tests alter single records by index to reach the program's error paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Xunit;

namespace Tests
{
    // "Crea PDF da file CIG"
    public class PdfFromCigTest
    {
        /// <summary>
        /// The path is enqueued before Run because the file dialog opened by button1 takes its
        /// answer from Ui.Paths when it appears, and the menu click comes first because it is what
        /// shows button1.
        /// </summary>
        internal static void MakePdfs(Ui ui, string cig)
        {
            ui.Paths.Enqueue(cig);
            ui.Run(form =>
            {
                Ui.Get<ToolStripMenuItem>(form, "creaPdfDaFileCIGToolStripMenuItem").PerformClick();
                Ui.Get<Button>(form, "button1").PerformClick();
            });
        }

        [Fact]
        public void EachWorkerGetsAFilledSr41()
        {
            Ui ui = new Ui();
            MakePdfs(ui, Cig.Write(ui.Folder + "_dati", "cig.txt", Cig.TwoWorkers()));

            string folder = ui.Under(Cig.Period);
            Assert.Contains("Programma terminato regolarmente ! Files PDF creati nella cartella: " + Cig.Period.ToUpper(), ui.Messages);
            // PDFs are named by a four-digit sequence number and the worker's fiscal code: 0001
            // for the first worker and 0002 for the second.
            AcroFields rossi = new PdfReader(Path.Combine(folder, "0001_" + Cig.Rossi + ".pdf")).AcroFields;
            Assert.Equal("ROSSI", rossi.GetField("cognome"));
            Assert.Equal(Cig.Rossi, rossi.GetField("codfisc"));
            Assert.Equal(Cig.Azienda, rossi.GetField("MATRICOLA AZ"));
            Assert.Equal(Cig.Dal.ToString("yyyy"), rossi.GetField("DA1"));
            // Hours appear with a comma decimal and two digits before it, as 08,00 for the second
            // worker below.
            Assert.Equal("16,00", rossi.GetField("B1"));
            Assert.Equal("40,00", rossi.GetField("B_ore_1"));
            Assert.Equal("9,00", rossi.GetField("B_lun"));
            Assert.Equal("IT60X0542811101000000123456", rossi.GetField("iban"));
            Assert.Equal("Trattenute varie GAU2467 €.10,00", rossi.GetField("ev_tratt"));
            Assert.Equal("13", rossi.GetField("E_MESE_1"));
            Assert.Equal("8,00", rossi.GetField("PER1"));
            AcroFields bianchi = new PdfReader(Path.Combine(folder, "0002_" + Cig.Bianchi + ".pdf")).AcroFields;
            Assert.Equal("LAURA", bianchi.GetField("nome").Trim());
            Assert.Equal("2", bianchi.GetField("sesso"));
            Assert.Equal("08,00", bianchi.GetField("B1"));
            Assert.Equal("", bianchi.GetField("E_MESE_1"));
            Assert.Equal('%', (char)File.ReadAllBytes(ui.Folder + "\\SM_CIG.srn")[4]);
        }

        [Fact]
        public void AFileUnder1440BytesOrWithoutRecord90IsRefused()
        {
            Ui ui = new Ui();
            MakePdfs(ui, Cig.Write(ui.Folder + "_dati", "corto.txt", new[] { Cig.Header(), Cig.Company() }));

            Assert.Contains("Il file selezionato non ha una dimensione valida", ui.Messages);
            // A file the program wrote into its c:\CIG_SM\ tree would sit in the working folder
            // under a name with that prefix, and the refused file must leave none.
            Assert.DoesNotContain(Directory.GetFileSystemEntries(ui.Folder), name => Path.GetFileName(name).StartsWith("c:\\CIG_SM\\"));

            // a file cut before its closing record, read a line at a time
            ui = new Ui();
            // Take(9) keeps the first nine records, dropping the rest of the file along with its
            // closing record.
            MakePdfs(ui, Lines(ui, Cig.TwoWorkers().Take(9)));

            Assert.Contains("Il file selezionato non è un file valido", ui.Messages);
            Assert.False(Directory.Exists(ui.Under(Cig.Period)));
        }

        // records ended by a line feed alone: the program reads them a line at a time
        private static string Lines(Ui ui, IEnumerable<string> records)
        {
            Directory.CreateDirectory(ui.Folder + "_dati");
            string cig = Path.Combine(ui.Folder + "_dati", "cig.txt");
            File.WriteAllText(cig, string.Join("\n", records) + "\n");
            return cig;
        }

        [Fact]
        public void ARunStoppedByAnErrorLeavesNoFileOpen()
        {
            // an empty line stops the reading of the file
            Ui ui = new Ui();
            // The empty line is placed right after the eighth record, ahead of the remaining ones.
            string cig = Lines(ui, Cig.TwoWorkers().Take(8).Concat(new[] { "" }).Concat(Cig.TwoWorkers().Skip(8)));
            // Record.Exception swallows whatever Ui.Run rethrows, since only the state of the
            // files is checked.
            Record.Exception(() => MakePdfs(ui, cig));
            Assert.True(Ui.Released(cig));

            // hours that are no number stop the filling of Rossi's form
            ui = new Ui();
            string[] records = Cig.TwoWorkers();
            records[4] = Cig.Month(1, "1X00", "01");
            cig = Lines(ui, records);
            Record.Exception(() => MakePdfs(ui, cig));
            Assert.True(Ui.Released(cig));
            // The first worker's partly written PDF must be closed too, not only the input file.
            Assert.True(Ui.Released(Path.Combine(ui.Under(Cig.Period), "0001_" + Cig.Rossi + ".pdf")));
        }

        [Fact]
        public void ADeductionAmountThatIsNoNumberIsReported()
        {
            Ui ui = new Ui();
            string[] records = Cig.TwoWorkers();
            // Cig.Record puts a value containing a letter into the fourth record's deduction
            // amount.
            records[3] = Cig.Record(records[3], 71, "0010X0");
            MakePdfs(ui, Cig.Write(ui.Folder + "_dati", "cig.txt", records));

            // The warning names the worker as surname/name padded to 32 characters, and the run
            // still ends normally.
            Assert.Contains("ROSSI/MARIO".PadRight(32) + " : Trattenute varie errate nel record 30", ui.Messages);
            Assert.Contains("Programma terminato regolarmente ! Files PDF creati nella cartella: " + Cig.Period.ToUpper(), ui.Messages);
        }

        [Fact]
        public void AnsweringNoAsksAgainForTheNextFolder()
        {
            Ui ui = new Ui();
            string next = Cig.Period.Substring(0, Cig.Period.Length - 1) + "1";
            foreach (string folder in new[] { Cig.Period, next })
            {
                Directory.CreateDirectory(ui.Under(folder));
                File.WriteAllText(Path.Combine(ui.Under(folder), "vecchio.pdf"), "");
            }
            // Only the question naming Cig.Period followed by a space gets No, while every other
            // message box, including the one for next, gets the default Yes or OK.
            ui.Reply = text => text.Contains(Cig.Period + " ") ? "No" : null;
            MakePdfs(ui, Cig.Write(ui.Folder + "_dati", "cig.txt", Cig.TwoWorkers()));

            Assert.Equal(2, ui.Messages.Count(text => text.StartsWith("File gia' presenti:")));
            Assert.True(File.Exists(Path.Combine(ui.Under(Cig.Period), "vecchio.pdf")));
            // Answering Yes for next leaves only the two new PDFs there, so its vecchio.pdf is
            // gone.
            Assert.Equal(new[] { "0001_" + Cig.Rossi + ".pdf", "0002_" + Cig.Bianchi + ".pdf" },
                Directory.GetFiles(ui.Under(next)).Select(Path.GetFileName).OrderBy(name => name));
        }

        [Fact]
        public void NoScheduleAndEightMonthsInALineEndedFileStillMakeTheForms()
        {
            Ui ui = new Ui();
            string[] records = Cig.TwoWorkers();
            // Cig.Record with 183 and ten zeros gives the second record what the test's name calls
            // no schedule.
            records[1] = Cig.Record(records[1], 183, "0000000000");
            // The month record is repeated eight times, each copy on its own line.
            records[4] = string.Join("\n", Enumerable.Repeat(records[4], 8));
            Directory.CreateDirectory(ui.Folder + "_dati");
            string cig = Path.Combine(ui.Folder + "_dati", "cig.txt");
            File.WriteAllText(cig, string.Join("\n", records) + "\n");
            MakePdfs(ui, cig);

            Assert.Contains("Programma terminato regolarmente ! Files PDF creati nella cartella: " + Cig.Period.ToUpper(), ui.Messages);
            // The more-than-six warning appears twice, yet the forms are still filled, B6
            // included.
            Assert.Equal(2, ui.Messages.Count(text => text.EndsWith(" : Numero Mens.Corr. superiore a 6")));
            AcroFields rossi = new PdfReader(Path.Combine(ui.Under(Cig.Period), "0001_" + Cig.Rossi + ".pdf")).AcroFields;
            Assert.Equal("40,00", rossi.GetField("B_ore_1"));
            Assert.Equal("16,00", rossi.GetField("B6"));
        }
    }
}
