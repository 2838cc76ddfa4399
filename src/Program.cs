/*
 * Entry point that builds the window title from the product name and version, lets only one
 * instance run by holding a mutex named after the product, and then runs FrmMain.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace DoInvoice
{
    static class Program
    {
        /// <summary>
        /// Shared caption for the message boxes of FrmMain and ExcelHandler and for FrmMain's title
        /// bar, in the form of the product name followed by " v" and the version.
        /// </summary>
        internal static string _sFrmTitle = string.Empty;
        private const string C_VERSION = " v";
        private const string C_MUTEX_MSG = "It is already running.";

        [STAThread]
        static void Main()
        {
            Mutex oMt = null;
            try
            {
                _sFrmTitle = Application.ProductName + C_VERSION + Application.ProductVersion;
                oMt = new Mutex(false, Application.ProductName);
                // A timeout of 0 returns at once. It is false when another process already holds
                // the mutex.
                if (!oMt.WaitOne(0, false))
                    throw new Exception(C_MUTEX_MSG);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FrmMain());
            }
            catch (Exception ex)
            {
                MessageBoxIcon icon = MessageBoxIcon.Error;
                // The duplicate-instance case is recognized by its message text and shown as
                // information instead of an error.
                if (ex.Message == C_MUTEX_MSG)
                    icon = MessageBoxIcon.Information;
                MessageBox.Show(ex.Message, _sFrmTitle, MessageBoxButtons.OK, icon);
            }
            finally
            {
                // Mutex開放
                oMt.Close();
                oMt.Dispose();
                GC.Collect();
            }
        }
    }
}
