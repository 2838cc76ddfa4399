/*
 * Tests that drive the main form through reflection on its private members. Each test gets a fresh
 * temporary directory as the current directory and a new FrmMain, and both are cleaned up in
 * Dispose. MakeData writes a small workbook and puts its path in the form's path box.
 * ExecuteOutput is then called with 0, where the tests expect PDF files in Output, or with 1,
 * where the printed cells are captured from standard output. Answering runs an action while a
 * timer answers any dialog the form shows.
 */
using NPOI.XSSF.UserModel;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests share the current directory and Windows Forms state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DoInvoice.Tests
{
    public class FrmMainTests : IDisposable
    {
        /// <summary>
        /// The field initializers run before the constructor, so this holds the directory from
        /// before the switch, and Dispose can restore it.
        /// </summary>
        private readonly string _oldDir = Environment.CurrentDirectory;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly FrmMain _frm = new FrmMain();

        public FrmMainTests()
        {
            Directory.CreateDirectory(_dir);
            // The tests look for Output and Template.xlsx in _dir, so _dir is made the current
            // directory.
            Environment.CurrentDirectory = _dir;
        }

        public void Dispose()
        {
            // The old directory is restored before _dir is deleted, so the process is not left
            // inside a removed directory.
            Environment.CurrentDirectory = _oldDir;
            _frm.Dispose();
            Directory.Delete(_dir, true);
        }

        private TextBox PathBox => (TextBox)typeof(FrmMain).GetField("TxtPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_frm);

        private static object Call(object target, string name, params object[] args)
        {
            try
            {
                // GetMethod with NonPublic and Instance also finds protected methods such as
                // TextBox.OnDragEnter.
                return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrowing the inner exception lets Assert.Throws match the form's own exception
                // type and message, not the reflection wrapper.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Answers every form but FrmMain that opens meanwhile (a MessageBox under Mono) with the
        /// given result, and counts them.
        /// </summary>
        private static int Answering(DialogResult result, Action action)
        {
            var count = 0;
            // This is the Windows Forms timer, which ticks on the UI thread. It can only tick
            // while a message loop runs, such as the loop of a modal MessageBox that the action
            // opens.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The forms are copied to a list first, because setting DialogResult closes a
                    // modal form and changes OpenForms while it is being walked.
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => !(f is FrmMain) && f.Visible).ToList())
                    {
                        count++;
                        f.DialogResult = result;
                    }
                };
                timer.Start();
                action();
            }
            return count;
        }

        /// <summary>
        /// C2 to C6 hold the header; rows 10 to 12 hold A01/Tanaka, A02 with column C empty, and
        /// Suzuki with column B empty.
        /// </summary>
        private string MakeData()
        {
            var wb = new XSSFWorkbook();
            var sh = wb.CreateSheet();
            // Rows with index 1 to 5, column index 2, give C2 to C6, holding H1 to H5.
            for (var r = 1; r <= 5; r++)
                sh.CreateRow(r).CreateCell(2).SetCellValue("H" + r);
            var rows = new[] { new object[] { "A01", "Tanaka", 4 }, new object[] { "A02", null, 20 }, new object[] { null, "Suzuki", 30 } };
            for (var i = 0; i < rows.Length; i++)
            {
                var row = sh.CreateRow(9 + i);
                if (rows[i][0] != null) row.CreateCell(1).SetCellValue((string)rows[i][0]);
                if (rows[i][1] != null) row.CreateCell(2).SetCellValue((string)rows[i][1]);
                // Columns D to K take the row's base number plus the offset, so the A01 row runs
                // from 4 to 11 and the Suzuki row runs from 30 to 37.
                for (var c = 3; c <= 10; c++)
                    row.CreateCell(c).SetCellValue((int)rows[i][2] + c - 3);
            }
            var path = Path.Combine(_dir, "data.xlsx");
            using (var fs = File.Create(path))
                wb.Write(fs);
            // The path box is the input that ExecuteOutput and CheckInput are expected to read.
            PathBox.Text = path;
            return path;
        }

        [Fact]
        public void MainOpensTitledWindow()
        {
            string title = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var f in Application.OpenForms.OfType<FrmMain>().Where(f => f.Visible).ToList())
                    {
                        title = f.Text;
                        f.Close();
                    }
                };
                timer.Start();
                // Main runs the form's message loop. The timer reads the title and closes the
                // form, so that Main returns.
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            Assert.Equal("DoInvoice v1.0.0", title);
        }

        [Fact]
        public void DroppedFileIsAcceptedAndTaken()
        {
            var data = new DataObject(DataFormats.FileDrop, new[] { "/data/first.xlsx", "/data/second.xlsx" });
            var enter = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Call(PathBox, "OnDragEnter", enter);
            Assert.Equal(DragDropEffects.Copy, enter.Effect);

            // The box is cleared first, so the next assertion shows that the drop itself set the
            // text.
            PathBox.Text = string.Empty;
            Call(PathBox, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
            Assert.Equal("/data/first.xlsx", PathBox.Text);
        }

        [Fact]
        public void PdfBatchWritesOnePdfPerFilledRow()
        {
            MakeData();
            Call(_frm, "ExecuteOutput", 0);

            var files = Directory.GetFiles(Path.Combine(_dir, "Output")).Select(Path.GetFileName).OrderBy(f => f).ToList();
            Assert.Equal(2, files.Count);
            // The A02 row has column C empty and gets no PDF. The Suzuki row, with column B empty,
            // is named from column C alone.
            Assert.Matches(@"^\d{8}_\d{6}_A01_Tanaka\.pdf$", files[0]);
            Assert.Matches(@"^\d{8}_\d{6}_Suzuki\.pdf$", files[1]);
            Assert.Equal("%PDF", new string(File.ReadAllText(Path.Combine(_dir, "Output", files[0])).Take(4).ToArray()));
            Assert.False(File.Exists(Path.Combine(_dir, "Template.xlsx")));
        }

        [Fact]
        public void PrintBatchPrintsEachFilledRow()
        {
            MakeData();
            var printed = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(printed);
            try
            {
                // PrintOutEx writes each filled cell to standard output, so the printed sheets end
                // up in the captured writer.
                Call(_frm, "ExecuteOutput", 1);
            }
            finally
            {
                Console.SetOut(stdout);
            }

            var lines = printed.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // These are the first 15 lines of the A01 print. For example, D10 (4) lands in H3, K10
            // (11) lands in E7, and the header C2 to C6 lands in F10 to F14.
            Assert.Equal(new[] { "B3\tA01", "H3\t4", "B4\tTanaka", "H4\t5", "D6\t6", "E7\t11", "F10\tH1", "D11\t7", "F11\tH2", "D12\t8", "F12\tH3", "D13\t9", "F13\tH4", "D14\t10", "F14\tH5" },
                lines.Where(l => !l.StartsWith("A1\t")).Take(15));
            Assert.Contains("B4\tSuzuki", lines);
            Assert.Contains("E7\t37", lines);
            Assert.DoesNotContain(lines, l => l.Contains("A02"));
            // GetFiles throws if Output is missing, so printing is also expected to create Output
            // but leave it empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(_dir, "Output")));
        }

        [Fact]
        public void ExecuteOutputRefusesAFileThatIsNotAWorkbook()
        {
            File.WriteAllText(Path.Combine(_dir, "bad.xlsx"), "not a workbook");
            PathBox.Text = Path.Combine(_dir, "bad.xlsx");

            var ex = Assert.Throws<Exception>(() => Call(_frm, "ExecuteOutput", 0));
            Assert.Equal("データ読込できません。", ex.Message);
            // After the failure, the form is expected to be enabled again.
            Assert.True(_frm.Enabled);
        }

        [Fact]
        public void CheckInputRefusesMissingAndNonExcelFilesAndANo()
        {
            PathBox.Text = Path.Combine(_dir, "missing.xlsx");
            // A missing file is expected to show exactly one dialog and to return false.
            Assert.Equal(1, Answering(DialogResult.Yes, () => Assert.False((bool)Call(_frm, "CheckInput", 0))));

            File.WriteAllText(Path.Combine(_dir, "data.txt"), "text");
            PathBox.Text = Path.Combine(_dir, "data.txt");
            Assert.Equal(1, Answering(DialogResult.Yes, () => Assert.False((bool)Call(_frm, "CheckInput", 0))));

            MakeData();
            // With valid data, mode 1 asks a question. Answering No is expected to return false,
            // and answering Yes to return true.
            Answering(DialogResult.No, () => Assert.False((bool)Call(_frm, "CheckInput", 1)));
            Answering(DialogResult.Yes, () => Assert.True((bool)Call(_frm, "CheckInput", 1)));
        }
    }
}
