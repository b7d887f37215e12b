/*
 * Prints an HTML template through the Windows Forms WebBrowser control and writes barcode images
 * with ZXing. Print first writes browser page-setup values to the current user's registry. It then
 * copies the template to print.html in the startup folder, replacing each placeholder key with its
 * value, and finally loads that file and prints it once loading completes. The barcode helpers
 * work independently: each encodes a string and saves a PNG at the given path.
 */
using System;
using System.Collections.Generic;
using ZXing;
using System.Drawing;

namespace GarlaLin
{
    public class QuasaliaClientWebPrint
    {
        /// <summary>
        /// A single shared output path, so every Print call overwrites the same print.html.
        /// </summary>
        static string htmlPath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "print.html");

        public static void Print(string templatePath, IDictionary<string, string> parameters)
        {
            if (!System.IO.File.Exists(templatePath))
            {
                throw new Exception("打印模板不存在！");
            }
            // Page setup is written before the browser loads and prints, so the settings are in
            // place when printing starts.
            ChangePageSettingByRegist();
            CreatePrintHtml(templatePath, parameters);
            PrintHtml();
        }


        static void CreatePrintHtml(string templatePath, IDictionary<string, string> dic)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(htmlPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
            {
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
                {

                    var html = System.IO.File.ReadAllText(templatePath);
                    // Plain text substitution in dictionary order: every occurrence of a key is
                    // replaced, and a value that itself contains a later key is replaced again.
                    foreach (var kvp in dic)
                    {
                        html = html.Replace(kvp.Key, kvp.Value);
                    }

                    sw.Write(html);
                    sw.Close();
                    fs.Close();

                }
            }
        }


        /// <summary>
        /// Produces a square QR code, size by size pixels, with no margin; the UTF-8 hint lets
        /// non-ASCII content be encoded.
        /// </summary>
        public static void Create2DPic(string content, string path, int size)
        {
            BarcodeWriter bw = new BarcodeWriter();
            bw.Options.Margin = 0;
            bw.Options.Width = size;
            bw.Options.Height = size;
            bw.Format = BarcodeFormat.QR_CODE;
            bw.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            using (var bimg = bw.Write(content))
            {
                bimg.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public static void CreateBarCode(string content, string path, System.Drawing.Size size)
        {
            BarcodeWriter bw = new BarcodeWriter();
            bw.Options.PureBarcode = false;
            bw.Options.Margin = 1;
            bw.Options.Width = size.Width;
            bw.Options.Height = size.Height;
            // EAN-13 content must be digits of that symbology's length; PureBarcode false keeps
            // the human-readable digits under the bars.
            bw.Format = BarcodeFormat.EAN_13;
            bw.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            using (var bimg = bw.Write(content))
            {
                bimg.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public static void CreateBarCode128(string content, string path, System.Drawing.Size size)
        {
            BarcodeWriter bw = new BarcodeWriter();
            bw.Options.PureBarcode = false;
            bw.Options.Margin = 1;
            bw.Options.Width = size.Width;
            bw.Options.Height = size.Height;
            // Code 128 encodes general ASCII text, unlike the EAN-13 helper above.
            bw.Format = BarcodeFormat.CODE_128;

            bw.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            using (var bimg = bw.Write(content))
            {
                bimg.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
        }


        private static void ChangePageSettingByRegist()
        {

            // CreateSubKey opens the key under the current user's hive, creating it if needed. The
            // values clear the header and footer, narrow the margins and turn on shrink-to-fit.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\PageSetup".ToUpper());
            key.SetValue("header", "");
            key.SetValue("footer", "");
            key.SetValue("margin_bottom", 0);
            key.SetValue("margin_left", 0.10);
            key.SetValue("margin_right", 0.05);
            key.SetValue("margin_top", 0.10);
            key.SetValue("Shrink_To_Fit", "yes");


        }
        /// <summary>
        /// The control is never shown. Printing happens later in PrintDocument when
        /// DocumentCompleted fires, so Print returns before the page is printed.
        /// </summary>
        private static void PrintHtml()
        {
            System.Windows.Forms.WebBrowser webBrowser = new System.Windows.Forms.WebBrowser();
            webBrowser.Url = new Uri(htmlPath);
            webBrowser.DocumentCompleted += PrintDocument;
        }
        private static void PrintDocument(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            var wb = (System.Windows.Forms.WebBrowser)sender;
            // The control is disposed right after Print is called, inside its own completion
            // handler.
            wb.Print();
            wb.Dispose();
        }
    }
}
