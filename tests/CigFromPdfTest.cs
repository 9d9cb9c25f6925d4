/*
 * Drives "Crea file CIG da PDF" on SR41 forms made from Cig records by PdfFromCigTest.MakePdfs and
 * moved into a folder of their own, in some tests altered with iTextSharp's PdfStamper. CigOf
 * first saves the company and period files, so Form6 needs only the matricola. It then reads back
 * the text file written in the period folder. The tests compare that file with the original
 * records and check the workbook copy saved beside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NPOI.HSSF.UserModel;
using Xunit;

namespace Tests
{
    // "Crea file CIG da PDF"
    public class CigFromPdfTest
    {
        // the SR41 forms that "Crea PDF da file CIG" makes of the two workers, in a folder of their own
        private static string Pdfs(Ui ui, string[] records)
        {
            PdfFromCigTest.MakePdfs(ui, Cig.Write(ui.Folder + "_dati", "cig.txt", records));
            string folder = Directory.CreateDirectory(ui.Folder + "_pdf").FullName;
            foreach (string pdf in Directory.GetFiles(ui.Under(Cig.Period), "*.pdf"))
            {
                File.Move(pdf, Path.Combine(folder, Path.GetFileName(pdf)));
            }
            return folder;
        }

        /// <summary>
        /// This name has two underscores after SR41, unlike the Excel test's file;
        /// Name.Substring(7) drops the seven characters of \SR41__ for the message check.
        /// </summary>
        private static readonly string Name = "\\SR41__" + Cig.Azienda + "_" + Cig.Dal.ToString("MM") + "_" + Cig.Dal.Year + ".TXT";

        // "Crea file CIG da PDF" answered with these folders, the company and its period saved before; the records of the file it writes
        private static string[] CigOf(Ui ui, params string[] folders)
        {
            // In TheFormsGiveBackTheWorkersData an empty folder is queued first, and the first
            // message is the one refusing it.
            foreach (string folder in folders)
            {
                ui.Paths.Enqueue(folder);
            }
            // Messages left from building the pdfs are cleared, so Messages[0] belongs to this
            // run.
            ui.Messages.Clear();
            ui.Forms["Form2"] = Cig.Presenter;
            // typing the matricola brings the company and its period back
            File.WriteAllLines(ui.Under("c:\\CIG_SM\\CIG_AZI_" + Cig.Azienda + "\\" + Cig.Azienda + ".TXT"), Cig.CompanyLines);
            // Substring(29) cuts the company folder prefix off Period, so the period file is named
            // after its own folder.
            File.WriteAllLines(ui.Under(Cig.Period + "\\" + Cig.Period.Substring(29) + ".TXT"), Cig.PeriodLines);
            ui.Forms["Form6"] = form6 =>
            {
                // Index 7 of the azienda boxes matches where CompanyLines holds the matricola.
                Ui.Get<TextBox[]>(form6, "azienda")[7].Text = Cig.Azienda;
                Ui.Press(form6, "Conferma");
            };
            ui.Forms["Form7"] = form7 => Ui.Press(form7, "Fine");
            ui.Run(form =>
            {
                Ui.Get<ToolStripMenuItem>(form, "creaFileCIGDaPdfToolStripMenuItem").PerformClick();
                Ui.Get<Button>(form, "button3").PerformClick();
            });
            return File.ReadAllLines(ui.Under(Cig.Period + Name));
        }

        [Fact]
        public void TheFormsGiveBackTheWorkersData()
        {
            Ui ui = new Ui();
            string[] original = Cig.TwoWorkers();
            string pdfs = Pdfs(ui, original);
            string[] records = CigOf(ui, Directory.CreateDirectory(ui.Folder + "_vuota").FullName, pdfs);

            Assert.Equal("La cartella selezionata non contiene pdf !", ui.Messages[0]);
            Assert.Equal(new[] { "00", "10", "20", "40", "50", "20", "40", "80", "90" }, records.Select(record => record.Substring(0, 2)));
            // Each pair maps an original index to a new one: the first worker stays at 2, and the
            // second moves from 6 to 5 because no record 30 is written. The 14 characters from 186
            // are not compared.
            foreach (int[] pair in new[] { new[] { 2, 2 }, new[] { 6, 5 } })
            {
                Assert.Equal(original[pair[0]].Substring(0, 186), records[pair[1]].Substring(0, 186));
                Assert.Equal(original[pair[0]].Substring(200), records[pair[1]].Substring(200));
            }
            // Characters 133 to 140 of each month are left out; Cig.Month puts January 1 of the
            // current year there. The extra month and the totals must match whole.
            Assert.Equal(original[4].Substring(0, 133) + original[4].Substring(141), records[3].Substring(0, 133) + records[3].Substring(141));
            Assert.Equal(original[5], records[4]);
            Assert.Equal(original[7].Substring(0, 133) + original[7].Substring(141), records[6].Substring(0, 133) + records[6].Substring(141));
            Assert.Equal(original[8], records[7]);
            Assert.Contains("Creazione file CIG eseguita regolarmente:" + Cig.Period + "\\ SR41__" + Name.Substring(7), ui.Messages);
            Assert.Contains(ui.Messages, text => text.StartsWith("Il file non presenta errori formali !"));
            // In the workbook named after the company, row 0 is a heading row. So row 2 is the
            // second worker, and LastRowNum 2 means two month rows.
            HSSFWorkbook copy = new HSSFWorkbook(File.OpenRead(ui.Under(Cig.Period + "\\" + Cig.Azienda + ".xls")));
            Assert.Equal(Cig.Bianchi, copy.GetSheet("CIG_20").GetRow(2).GetCell(11).StringCellValue);
            Assert.Equal("16", copy.GetSheet("CIG_40").GetRow(1).GetCell(10).ToString());
            Assert.Equal(2, copy.GetSheet("CIG_40").LastRowNum);
            Assert.Equal("13", copy.GetSheet("CIG_50").GetRow(1).GetCell(5).ToString());
        }

        // a copy of a form, changed as another program would change it
        private static void Stamp(string form, string copy, Action<PdfStamper> change)
        {
            // The form is read into memory before File.Create truncates the path, so form and copy
            // may be the same file.
            PdfReader reader = new PdfReader(File.ReadAllBytes(form));
            using (FileStream output = File.Create(copy))
            {
                PdfStamper stamper = new PdfStamper(reader, output);
                change(stamper);
                // Closing the stamper writes the changed pdf into the still-open stream.
                stamper.Close();
            }
        }

        [Fact]
        public void AWorkerWhoseFormCannotBeReadIsLeftOutWhole()
        {
            Ui ui = new Ui();
            string pdfs = Pdfs(ui, Cig.TwoWorkers());
            // Rossi's IBAN cut short, and a form of another version, with more fields than the SR41
            string rossi = Path.Combine(pdfs, "0001_" + Cig.Rossi + ".pdf");
            Stamp(rossi, rossi, stamper => stamper.AcroFields.SetField("iban", "IT60X05428111010000"));
            Stamp(Path.Combine(pdfs, "0002_" + Cig.Bianchi + ".pdf"), Path.Combine(pdfs, "0003_ALTRO.pdf"), stamper =>
            {
                // Forty extra text fields on page 1 give the copy a field count unlike the SR41's.
                for (int i = 0; i < 40; i++)
                {
                    stamper.AddAnnotation(new TextField(stamper.Writer, new Rectangle(10, 10 + i, 20, 11 + i), "altro" + i).GetTextField(), 1);
                }
            });
            string[] records = CigOf(ui, pdfs);

            Assert.Contains("Errore gestione quadro anagrafico ! Lav.:ROSSI/MARIO", ui.Messages);
            Assert.Contains(" Errore in lettura campi SR41: Versione non corretta del modello !", ui.Messages);
            // The first worker is dropped with all of their records, and the second is renumbered
            // 000001. The totals become 1 worker and 800 hundredths.
            Assert.Equal(new[] { "00", "10", "20", "40", "80", "90" }, records.Select(record => record.Substring(0, 2)));
            Assert.Equal("000001BIANCHI/LAURA", records[2].Substring(2, 19));
            Assert.Equal("00000100000800", records[4].Substring(2, 14));
        }

        [Fact]
        public void AnIbanWithSpacesIsCancelledAndTheWorkerPaidInCash()
        {
            Ui ui = new Ui();
            string pdfs = Pdfs(ui, Cig.TwoWorkers());
            string rossi = Path.Combine(pdfs, "0001_" + Cig.Rossi + ".pdf");
            // One space inside the IBAN drops the bank data. The worker record stays 238 long,
            // with 23 blanks from 203 and payment L.
            Stamp(rossi, rossi, stamper => stamper.AcroFields.SetField("iban", "IT60X0542811101000 00123456"));
            string[] records = CigOf(ui, pdfs);

            Assert.Contains("Cancellata la coordinata bancaria di ROSSI/MARIO: contiene degli spazi !", ui.Messages);
            Assert.Equal(new[] { "00", "10", "20", "40", "50", "20", "40", "80", "90" }, records.Select(record => record.Substring(0, 2)));
            Assert.Equal(238, records[2].Length);
            Assert.Equal(Cig.Rossi, records[2].Substring(146, 16));
            Assert.Equal(new string(' ', 23) + "L", records[2].Substring(203, 24));
        }
    }
}
