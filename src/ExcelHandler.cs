/*
 * Drives one Excel instance through COM: ReadExcelData pulls a fixed block from the first sheet of
 * the data workbook, WriteTemplateFrom fills five cells of the template, and WriteReports fills
 * one copy of the template from a single data row and then prints or exports it. Each method opens
 * its workbook, works on it, and in finally closes it and releases its COM objects, so only the
 * Application stays alive between calls. _iBtnType must be set before WriteReports runs, and
 * Dispose must be called last to quit Excel.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace DoInvoice
{
    class ExcelHandler
    {
        /// <summary>
        /// The one Excel process shared by every call. It starts when the handler is constructed
        /// and lives until Dispose.
        /// </summary>
        readonly Application _xAp;
        /// <summary>
        /// Read only by WriteReports: 1 prints the sheet, any other value exports it as PDF.
        /// </summary>
        internal int _iBtnType = 0;

        internal ExcelHandler()
        {
            _xAp = new Application();
        }

        /// <summary>
        /// Quits Excel before releasing the Application wrapper, then forces a collection so COM
        /// wrappers that were not released explicitly are finalized as well.
        /// </summary>
        internal void Dispose()
        {
            _xAp?.Quit();
            if (_xAp != null) Marshal.ReleaseComObject(_xAp);
            GC.Collect();
        }

        /// <summary>
        /// Reads A1:K109 of the first sheet as Excel's 1-based array; null when the file can't be
        /// read.
        /// </summary>
        internal object[,] ReadExcelData(string sFileName)
        {
            // These are declared outside try so that finally can release whatever was obtained
            // before a failure.
            Workbooks xWbs = null;
            Workbook xWb = null;
            Worksheet xWs = null;
            Range xRng = null;
            try
            {
                // Excel操作
                xWbs = _xAp.Workbooks;
                xWb = xWbs.Open(sFileName);
                // Takes the first sheet by position, whatever its name.
                xWs = xWb.Sheets[1];
                xRng = xWs.Range["A1", "K109"];
                // A multi-cell range yields a 1-based object[1..109, 1..11] in which empty cells
                // are null. CreateReports indexes rows up to 109 and WriteReports indexes columns
                // up to 11, so both depend on these bounds.
                return (object[,])xRng.Value;
            }
            catch
            {
                // Any failure, such as opening or reading the file, becomes null, and
                // ExecuteOutput turns that null into its read-error message.
                return null;
            }
            finally
            {
                // Excelワークブッククローズ
                if (xWb != null) xWb.Close();

                // COMリソース開放
                if (xRng != null) Marshal.ReleaseComObject(xRng);
                // Releases run after Close and in the reverse order of acquisition: range, sheet,
                // workbook, then the Workbooks collection.
                if (xWs != null) Marshal.ReleaseComObject(xWs);
                if (xWb != null) Marshal.ReleaseComObject(xWb);
                if (xWbs != null) Marshal.ReleaseComObject(xWbs);

                // クリーンアップ
                GC.Collect();
            }
        }

        /// <summary>
        /// Copies rows 2 to 6 of column C into F10:F14 of the template; for example, oVl[4,3] lands
        /// in F12. A null becomes an empty string. The workbook is saved in place, so every report
        /// copy taken later inherits these cells.
        /// </summary>
        internal void WriteTemplateFrom(object[,] oVl, string sFileName)
        {
            Workbooks xWbs = null;
            Workbook xWb = null;
            Worksheet xWs = null;
            Range xRng = null;
            try
            {
                // Excel操作
                xWbs = _xAp.Workbooks;
                xWb = xWbs.Open(sFileName);
                xWs = xWb.Sheets[1];
                xRng = xWs.Cells;
                xRng[10, 6] = (oVl[2, 3] == null) ? string.Empty : oVl[2, 3].ToString();
                xRng[11, 6] = (oVl[3, 3] == null) ? string.Empty : oVl[3, 3].ToString();
                xRng[12, 6] = (oVl[4, 3] == null) ? string.Empty : oVl[4, 3].ToString();
                xRng[13, 6] = (oVl[5, 3] == null) ? string.Empty : oVl[5, 3].ToString();
                xRng[14, 6] = (oVl[6, 3] == null) ? string.Empty : oVl[6, 3].ToString();
                // 保存、クローズ
                xWb.Save();
            }
            catch
            {
                // Passes the error on to ExecuteOutput and the button handler after finally has
                // closed and released everything.
                throw;
            }
            finally
            {
                // Excelワークブッククローズ
                if (xWb != null) xWb.Close();

                // COMリソース開放
                if (xRng != null) Marshal.ReleaseComObject(xRng);
                if (xWs != null) Marshal.ReleaseComObject(xWs);
                if (xWb != null) Marshal.ReleaseComObject(xWb);
                if (xWbs != null) Marshal.ReleaseComObject(xWbs);

                // クリーンアップ
                GC.Collect();
            }
        }

        /// <summary>
        /// Maps columns B to K of row iRow to fixed cells: B→B3, C→B4, D→H3, E→H4, F→D6, G to J→D11
        /// to D14, K→E7. For example, with iRow 10, oVl[10,7] is written to D11.
        /// </summary>
        internal bool WriteReports(object[,] oVl, int iRow, string sFileName)
        {
            Workbooks xWbs = null;
            Workbook xWb = null;
            Worksheet xWs = null;
            Range xRng = null;
            try
            {
                // Excel操作
                xWbs = _xAp.Workbooks;
                xWb = xWbs.Open(sFileName);
                xWs = xWb.Sheets[1];
                xRng = xWs.Cells;
                xRng[3, 02] = (oVl[iRow, 02] == null) ? string.Empty : oVl[iRow, 02].ToString();
                xRng[4, 02] = (oVl[iRow, 03] == null) ? string.Empty : oVl[iRow, 03].ToString();
                xRng[3, 08] = (oVl[iRow, 04] == null) ? string.Empty : oVl[iRow, 04].ToString();
                xRng[4, 08] = (oVl[iRow, 05] == null) ? string.Empty : oVl[iRow, 05].ToString();
                xRng[06, 04] = (oVl[iRow, 06] == null) ? string.Empty : oVl[iRow, 06].ToString();
                xRng[11, 04] = (oVl[iRow, 07] == null) ? string.Empty : oVl[iRow, 07].ToString();
                xRng[12, 04] = (oVl[iRow, 08] == null) ? string.Empty : oVl[iRow, 08].ToString();
                xRng[13, 04] = (oVl[iRow, 09] == null) ? string.Empty : oVl[iRow, 09].ToString();
                xRng[14, 04] = (oVl[iRow, 10] == null) ? string.Empty : oVl[iRow, 10].ToString();
                xRng[7, 05] = (oVl[iRow, 11] == null) ? string.Empty : oVl[iRow, 11].ToString();

                // 印刷命令
                if (_iBtnType == 1)
                {
                    // 状況次第で指示方法を変更
                    xWs.PrintOutEx();
                }
                else
                {
                    // 状況次第で指示方法を変更
                    xWs.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, Path.ChangeExtension(sFileName, "pdf"), XlFixedFormatQuality.xlQualityStandard, true, true, OpenAfterPublish: false);
                }
                // Saves the filled copy after the output step.
                xWb.Save();
                return true;
            }
            catch (Exception ex)
            {
                // An exception with an empty message shows nothing. Returning false makes
                // CreateReports stop the whole run.
                if (ex.Message != string.Empty)
                    MessageBox.Show(ex.Message, Program._sFrmTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // Excelワークブッククローズ
                if (xWb != null) xWb.Close();

                // COMリソース開放
                if (xRng != null) Marshal.ReleaseComObject(xRng);
                if (xWs != null) Marshal.ReleaseComObject(xWs);
                if (xWb != null) Marshal.ReleaseComObject(xWb);
                if (xWbs != null) Marshal.ReleaseComObject(xWbs);

                // クリーンアップ
                GC.Collect();
            }
        }
    }
}
