/*
 * Checks the first run of Form1 in a fresh working folder. A single confirmation question is asked
 * and answered Yes, and c:\CIG_SM is created under the folder. The first menu lists five jobs in
 * order, and choosing the first shows button1.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class StartTest
    {
        [Fact]
        public void FirstStartMakesTheDataFolderAndOpzioniListsTheJobs()
        {
            Ui ui = new Ui();
            string[] jobs = null;
            bool button1 = false;
            // Controls are read inside the scenario, which runs on the form's own thread.
            ui.Run(form =>
            {
                ToolStripMenuItem opzioni = (ToolStripMenuItem)Ui.Get<MenuStrip>(form, "menuStrip1").Items[0];
                jobs = opzioni.DropDownItems.Cast<ToolStripItem>().Select(item => item.Text).ToArray();
                Ui.Get<ToolStripMenuItem>(form, "creaPdfDaFileCIGToolStripMenuItem").PerformClick();
                button1 = Ui.Get<Button>(form, "button1").Visible;
            });
            Assert.Equal(new[] { "Prima attivazione: proseguire ?" }, ui.Messages);
            Assert.True(Directory.Exists(ui.Under("c:\\CIG_SM")));
            Assert.Equal(new[] { "Crea PDF da file CIG", "Crea file CIG da Excel", "Crea file CIG da PDF", "Controllo file CIG", "Crea file XML detrazioni" }, jobs);
            Assert.True(button1);
        }
    }
}
