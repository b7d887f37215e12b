/*
 * Maps the first argument to a barcode writer, a template print or the WPF report, and otherwise
 * prints the usage text and returns exit code 1. A verb is accepted only with its exact argument
 * count; print is the exception and needs two or more. Numeric arguments go through int.Parse, so
 * a non-number throws instead of showing the usage text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GarlaLin.Example
{
    static class Program
    {
        const string Usage = @"用法:
  qr TEXT FILE SIZE
  ean13 DIGITS FILE WIDTH HEIGHT
  code128 TEXT FILE WIDTH HEIGHT
  print TEMPLATE KEY=VALUE...
  report            (仅 Windows: WPF)";

        [STAThread]
        static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            if (command == "qr" && args.Length == 4)
            {
                QuasaliaClientWebPrint.Create2DPic(args[1], args[2], int.Parse(args[3]));
            }
            else if (command == "ean13" && args.Length == 5)
            {
                QuasaliaClientWebPrint.CreateBarCode(args[1], args[2], new Size(int.Parse(args[3]), int.Parse(args[4])));
            }
            else if (command == "code128" && args.Length == 5)
            {
                QuasaliaClientWebPrint.CreateBarCode128(args[1], args[2], new Size(int.Parse(args[3]), int.Parse(args[4])));
            }
            else if (command == "print" && args.Length >= 2 && args.Skip(2).All(a => a.Contains("=")))
            {
                // Each pair splits at its first '=', so "a=b=c" gives key "a" and value "b=c". A
                // repeated key makes ToDictionary throw.
                Print(args[1], args.Skip(2).ToDictionary(a => a.Substring(0, a.IndexOf('=')), a => a.Substring(a.IndexOf('=') + 1)));
            }
            else if (command == "report" && args.Length == 1)
            {
                Report.Run();
            }
            else
            {
                Console.WriteLine(Usage);
                return 1;
            }
            return 0;
        }

        static void Print(string template, IDictionary<string, string> values)
        {
            QuasaliaClientWebPrint.Print(template, values);
            // This is the file that Print fills from the template, as PrintTests reads it back.
            Console.WriteLine(Path.Combine(Application.StartupPath, "print.html"));

            //  像调用方的窗口一样运行消息循环，让 WebBrowser 加载页面并打印
            var timer = new Timer { Interval = 5000 };
            // Application.Exit ends the Application.Run loop below. Without the timer, Run would
            // block forever, because no form is ever closed.
            timer.Tick += (sender, e) => Application.Exit();
            timer.Start();
            Application.Run();
        }
    }
}
