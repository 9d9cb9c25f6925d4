/*
 * Starts the program's main form in a fresh working folder and plays the user for it. The
 * constructor builds that folder under the temp path, copies the program's data files from the
 * build output and makes it the current directory. Run drives Form1 on its own STA thread, where a
 * WinForms timer calls Answer every 150 ms. Answer finds newly visible dialogs and answers message
 * boxes through Reply, file and folder dialogs from Paths, and the program's own forms through
 * Forms, reading the dialogs' private fields with Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using sm_cig_pdf;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Form1 started in a folder laid out as the start script lays it out, its dialogs answered as a user answers them
    public class Ui
    {
        public readonly string Folder;
        /// <summary>
        /// Texts of the message boxes, in the order they appeared, read by tests after Run.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        // answers of the file and folder dialogs, in order
        public readonly Queue<string> Paths = new Queue<string>();
        // button of a message box by its text; null: Yes or OK
        public Func<string, string> Reply = text => null;
        // the program's own dialogs (Form2, Form6, Form7, Form8) by type name
        public readonly Dictionary<string, Action<Form>> Forms = new Dictionary<string, Action<Form>>();
        /// <summary>
        /// Dialogs already answered and still visible, so that a later tick does not answer them
        /// twice.
        /// </summary>
        private readonly HashSet<Form> seen = new HashSet<Form>();
        // every dialog shown, disposed at the end: Mono finalizing them at exit, after GDI+ has stopped, ends the run in error
        private readonly HashSet<Form> shown = new HashSet<Form>();
        // the build output, where the program's files are
        public static readonly string Bin = Path.GetDirectoryName(typeof(Ui).Assembly.Location);

        public Ui()
        {
            // Eight hex digits of a new Guid make the parent folder unique per instance, and tests
            // put their data in the sibling Folder + "_dati".
            Folder = Path.Combine(Path.GetTempPath(), "sm_cig_" + Guid.NewGuid().ToString("N").Substring(0, 8), "sm_cig_pdf");
            Directory.CreateDirectory(Folder);
            foreach (string name in new[] { "CIG_orari.txt", "SM_CIG.srn", "iTextSharp.LGPLv2.Core.dll", "sm_cig.xls" })
            {
                if (File.Exists(Path.Combine(Bin, name)))
                {
                    File.Copy(Path.Combine(Bin, name), Folder + "\\" + name);
                }
            }
            // The current directory is process-wide, so tests must not run at once, which is why
            // the assembly attribute above turns off parallel runs.
            Directory.SetCurrentDirectory(Folder);
        }

        // a file or folder that the program names with Windows separators under its working folder
        public string Under(string name)
        {
            return Path.Combine(Folder, name);
        }

        public void Run(Action<Form1> scenario)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // The timer is created on the UI thread so its ticks arrive through that thread's
                // message loop, including the nested loops of modal dialogs while the program
                // waits in them.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 150 };
                timer.Tick += (s, e) => Answer();
                timer.Start();
                try
                {
                    Form1 form = new Form1();
                    // BeginInvoke lets Shown finish first, and the loop then tries to make the
                    // form active for at most 40 tries of 50 ms, about two seconds, running the
                    // scenario either way.
                    form.Shown += (s, e) => form.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            for (int i = 0; i < 40 && Form.ActiveForm != form; i++)
                            {
                                form.Activate();
                                Application.DoEvents();
                                Thread.Sleep(50);
                            }
                            scenario(form);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        // The form is closed even after an error, so Application.Run returns and
                        // the thread ends.
                        form.Close();
                    }));
                    Application.Run(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                timer.Stop();
                foreach (Form dialog in shown)
                {
                    dialog.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // After two minutes the test fails with the messages seen so far, and errors from the
            // thread are rethrown together with them.
            if (!thread.Join(TimeSpan.FromMinutes(2)))
            {
                throw new TimeoutException("Form1 still running; messages: " + string.Join(" | ", Messages));
            }
            if (error != null)
            {
                throw new Exception("messages: " + string.Join(" | ", Messages), error);
            }
        }

        private void Answer()
        {
            // A dialog that was hidden leaves seen, so it is answered again when shown again.
            seen.RemoveWhere(dialog => !dialog.Visible);
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!dialog.Visible || seen.Contains(dialog))
                {
                    continue;
                }
                shown.Add(dialog);
                string kind = dialog.GetType().Name;
                if (kind == "MessageBoxForm")
                {
                    string text = Get<string>(dialog, "msgbox_text");
                    Messages.Add(text);
                    Button[] buttons = Get<Button[]>(dialog, "buttons");
                    string wanted = Reply(text);
                    // Reply's button is taken when one has that text; if Reply gives null or no
                    // button matches, the first Yes or OK button is pressed.
                    Button button = buttons.FirstOrDefault(b => b != null && b.Text == wanted)
                        ?? buttons.FirstOrDefault(b => b != null && (b.Text == "Yes" || b.Text == "OK"));
                    Click(dialog, button);
                }
                else if (kind == "DialogForm")
                {
                    object owner = Get<object>(dialog, "owner");
                    // Each file or folder dialog takes the next queued path, and an empty queue
                    // makes Dequeue throw InvalidOperationException.
                    string path = Paths.Dequeue();
                    if (owner is FolderBrowserDialog folders)
                    {
                        folders.SelectedPath = path;
                        Click(dialog, Get<Button>(owner, "okButton"));
                    }
                    else
                    {
                        Get<ComboBox>(owner, "fileNameComboBox").Text = path;
                        Click(dialog, Get<Button>(owner, "openSaveButton"));
                    }
                }
                else if (Forms.TryGetValue(kind, out Action<Form> act))
                {
                    seen.Add(dialog);
                    // The handler is posted so it runs after this tick, inside the dialog's own
                    // message loop, and because the dialog stays in seen until hidden, its handler
                    // runs once per showing.
                    dialog.BeginInvoke(new Action(() => act(dialog)));
                }
            }
        }

        private void Click(Form dialog, Button button)
        {
            // The dialog is marked seen before the click is posted, so the next tick cannot press
            // a button twice.
            seen.Add(dialog);
            dialog.BeginInvoke(new Action(() => button.PerformClick()));
        }

        public static T Get<T>(object owner, string name)
        {
            // Walks up the base types because GetField does not return private fields declared on
            // a base class.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        // fills a dialog's text boxes, kept in the array field 'name', in order
        public static void Fill(Form dialog, string name, params string[] values)
        {
            TextBox[] boxes = Get<TextBox[]>(dialog, name);
            for (int i = 0; i < values.Length; i++)
            {
                // The values must not outnumber the boxes, and each box written must be visible.
                Xunit.Assert.True(boxes[i].Visible, name + " " + i + " hidden");
                boxes[i].Text = values[i];
            }
        }

        // true when nothing in the program holds the file open: Mono refuses an exclusive open of a file open in the same process, as Windows does
        public static bool Released(string file)
        {
            try
            {
                new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
                return true;
            }
            catch (IOException)
            {
                // A missing file also ends here, since FileNotFoundException is an IOException.
                return false;
            }
        }

        public static void Press(Form dialog, string text)
        {
            // Only buttons directly in dialog.Controls are searched, and First throws if none has
            // the text.
            dialog.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }
    }
}
