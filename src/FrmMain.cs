/*
 * Collects a data workbook path, which can be typed, chosen with a double-click dialog, or
 * dropped, and then produces one invoice per data row. After CheckInput confirms the file and the
 * default printer, ExecuteOutput reads the data, writes the embedded template into the working
 * directory and fills its five shared cells. CreateReports then copies the template into Output
 * for each row that has a value in column C and has ExcelHandler print it or export it to PDF. The
 * button type is 0 for PDF and 1 for printing. Every path hangs off Environment.CurrentDirectory.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace DoInvoice
{
    partial class FrmMain : Form
    {
        /// <summary>
        /// Both constants start with a backslash because they are appended directly to
        /// Environment.CurrentDirectory.
        /// </summary>
        private const string C_TEMPLATE = @"\Template.xlsx";
        private const string C_OUT_DIR = @"\Output";
        /// <summary>
        /// Rows 1 to 9 are skipped. For data rows 10 to 109, i minus 9 gives progress values 1 to
        /// 100, which matches the bar's Maximum.
        /// </summary>
        private const int C_ROW_HEADER = 9;

        internal FrmMain()
        {
            InitializeComponent();
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Program._sFrmTitle;
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty)
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void TxtPath_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog
                {
                    InitialDirectory = Environment.CurrentDirectory,
                    Filter = "Excelファイル(*.xls*;)|*.xls*;",
                    Title = "開くファイルを選択してください",
                };
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    TxtPath.Text = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty)
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void TxtPath_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                e.Effect = DragDropEffects.Copy;
                // Fills the path as soon as the drag enters. When several files are dropped, only
                // the first is kept.
                var sPath = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                TxtPath.Text = sPath[0];
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty)
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void TxtPath_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                var sPath = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                TxtPath.Text = sPath[0];
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty)
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnPdf_Click(object sender, EventArgs e)
        {
            try
            {
                // CheckInput has already shown its own warning or the user declined, so an
                // exception with an empty message ends the click without a second dialog.
                if (!CheckInput(0))
                    throw new Exception(string.Empty);

                ExecuteOutput(0);
                MessageBox.Show("一括処理完了！！", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty)
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckInput(1))
                    throw new Exception(string.Empty);

                ExecuteOutput(1);
                MessageBox.Show("一括処理完了！！", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                if (ex.Message != string.Empty)
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// iBtnType only changes the wording of the prompt. A new PrinterSettings names the default
        /// printer, and answering No returns false.
        /// </summary>
        private bool CheckInput(int iBtnType)
        {
            if (!File.Exists(TxtPath.Text))
            {
                MessageBox.Show("指定されたファイルがありません。", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Accepts any extension containing ".xls" in any case, which covers .xls, .xlsx and .xlsm.
            if (Path.GetExtension(TxtPath.Text).IndexOf(".xls", StringComparison.OrdinalIgnoreCase) == -1)
            {
                MessageBox.Show("Excelファイルではありません。", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            var pSettings = new PrinterSettings();
            var sType = (iBtnType == 1) ? "印刷" : "PDF出力";
            if (MessageBox.Show("使用されるプリンタは " + pSettings.PrinterName + " となっています。" + Environment.NewLine + sType + "してよろしいですか？", Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return false;
            }
            return true;
        }

        private void ExecuteOutput(int iBtnType)
        {
            ExcelHandler xHl = null;
            try
            {
                // Disables the form so no second run can start while DoEvents in CreateReports
                // pumps messages.
                Enabled = false;
                xHl = new ExcelHandler { _iBtnType = iBtnType };
                var oVl = xHl.ReadExcelData(TxtPath.Text) ?? throw new Exception("データ読込できません。");

                // 雛型ファイルを作成
                CreateTemplate();
                // Header cells are written once into the template before any copy is made.
                xHl.WriteTemplateFrom(oVl, Environment.CurrentDirectory + C_TEMPLATE);
                Directory.CreateDirectory(Environment.CurrentDirectory + C_OUT_DIR);

                // 印刷＆PDF作成
                CreateReports(ref xHl, oVl);

                // 雛型ファイルを削除
                File.Delete(Environment.CurrentDirectory + C_TEMPLATE);
            }
            catch
            {
                // Errors go up to the button handler's message box. Before that, finally quits
                // Excel, resets the bar and re-enables the form. When an error occurs, the
                // template is not deleted, and the next CreateTemplate overwrites it.
                throw;
            }
            finally
            {
                xHl?.Dispose();
                PrgBar.Value = PrgBar.Minimum;
                Enabled = true;
            }
        }

        /// <summary>
        /// ExcelにWriteして印刷、PDF作成(請求書フォーマット)
        /// </summary>
        /// <param name="xHl">ExcelHandlerクラス</param>
        /// <param name="oVl">読込したデータの2次配列</param>
        private void CreateReports(ref ExcelHandler xHl, object[,] oVl)
        {
            var sTemplatePath = Environment.CurrentDirectory + C_TEMPLATE;
            PrgBar.Minimum = 0; PrgBar.Maximum = 100; PrgBar.Value = PrgBar.Minimum;
            for (var i = C_ROW_HEADER + 1; i < 110; i++)
            {
                if (oVl[i, 3] != null)
                {
                    // Builds the name from column B and column C: "X" and "Y" give "X_Y", and an
                    // empty B gives just "Y".
                    var sPath = (oVl[i, 2] == null ? string.Empty : oVl[i, 2] + "_") + oVl[i, 3];
                    // The timestamp has one-second resolution, so a name whose PDF already stands
                    // is made again once the second has turned, and no report is overwritten.
                    string sPjPath;
                    do
                        sPjPath = Environment.CurrentDirectory + C_OUT_DIR + @"\" + DateTime.Now.ToString("yyyyMMdd_HHmmss_") + sPath + ".xlsx";
                    while (File.Exists(Path.ChangeExtension(sPjPath, "pdf")));
                    File.Copy(sTemplatePath, sPjPath);
                    // WriteReports has already shown the error, so the empty message ends the run
                    // silently and leaves any later rows unprocessed.
                    if (!xHl.WriteReports(oVl, i, sPjPath))
                        throw new Exception(string.Empty);
                    // Removes the filled workbook copy, so only the PDF, or the print job,
                    // remains.
                    File.Delete(sPjPath);
                }
                PrgBar.Value = i - C_ROW_HEADER;
                // Refresh and DoEvents let the bar repaint between rows, because the Excel calls
                // block the UI thread.
                Refresh();
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// 印刷用テンプレートの作成
        /// </summary>
        private void CreateTemplate()
        {

            // Writes the embedded template bytes to Template.xlsx in the working directory, and
            // FileMode.Create replaces any file already there.
            var bVl = Properties.Resources.Template;

            using (var fs = new FileStream(Environment.CurrentDirectory + C_TEMPLATE, FileMode.Create, FileAccess.Write))
            {
                fs.Write(bVl, 0, bVl.Length);
                fs.Close();
                fs.Dispose();
            }
        }
    }
}
