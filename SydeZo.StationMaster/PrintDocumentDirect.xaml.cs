/*
 * When loaded, this window fetches a voucher's printout from the API using the global user's URL
 * and token. It writes the Base64 content to a PDF in the temp folder and hands that file to the
 * shell's print verb. Any failure while fetching, decoding or writing is shown in a message box.
 */
using SydeZo.ApiClient;
using SydeZo.ApiClient.Authorization;
using SydeZo.ClientConnect.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Security.Cryptography;
using SydeZo.ClientConnect.Common.Model;

namespace SydeZo.StationMaster
{
    /// <summary>
    /// Interaction logic for PrintDocumentDirect.xaml
    /// </summary>
    public partial class PrintDocumentDirect : System.Windows.Window
    {
        #region Properties and Fields
        public int VoucherId { get; set; }
        public int VoucherProductId { get; set; }
        public string PrintType { get; set; }
        public string TargetPrinter { get; set; }
        public bool PrintQualityData { get; set; }
        public bool IsLineItem { get; set; }
        #endregion

        #region ctor
        public PrintDocumentDirect()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var sydeZoApiAccess = new SydeZoApiAccess(AppGlobal.SydeZoUser.ApiUrl);
                var accessToken = new AccessToken() { Token = AppGlobal.SydeZoUser.Token };
                // The handler waits synchronously on the task, so the window does not respond
                // until the printout arrives.
                var voucherPrintout = sydeZoApiAccess.GetVoucherPrintout(accessToken, VoucherId).GetAwaiter().GetResult();
                // The name depends only on the voucher id, e.g. VoucherId 42 gives Voucher42.pdf.
                // A later print of the same voucher overwrites that file.
                string strFileName = Path.Combine(Path.GetTempPath(), $"Voucher{VoucherId}.pdf");
                // Malformed Base64 throws a FormatException, which is caught below.
                File.WriteAllBytes(strFileName, Convert.FromBase64String(voucherPrintout.Content));
                Print(strFileName);

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void Print(string path)
        {
            if (File.Exists(path))
            {
                // A Verb needs UseShellExecute. The printing is done by whatever application the
                // system associates with .pdf, and disposing this Process does not stop that
                // application.
                using var proc = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = path,
                        UseShellExecute = true,
                        Verb = "print",
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        WorkingDirectory = Path.GetDirectoryName(path)
                    }
                };
                proc.Start();
            }

        }
        #endregion
    }
}
