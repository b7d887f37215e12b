/*
 * Checks QuasaliaClientWebPrint.Print. A missing template throws a plain Exception with a fixed
 * message. A valid template has its placeholder keys replaced, is written to print.html in the
 * startup folder, and the PageSetup values under the current user's registry are set. Both tests
 * change real machine state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace GarlaLin.Tests
{
    public class PrintTests
    {
        [Fact]
        public void MissingTemplateIsRefused()
        {
            // Assert.Throws demands the exact Exception type, so a subclass would fail.
            var e = Assert.Throws<Exception>(() => QuasaliaClientWebPrint.Print(Path.Combine(Path.GetTempPath(), "没有这个模板.html"), new Dictionary<string, string>()));
            Assert.Equal("打印模板不存在！", e.Message);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PrintFillsTheTemplateAndSetsUpThePage(bool pageSetupKeyExists)
        {
            var template = Path.GetTempFileName();
            File.WriteAllText(template, "<html><body><p>{name}</p><p>{amount} 元</p></body></html>");
            var printed = Path.Combine(Application.StartupPath, "print.html");
            // Deleting first makes the assertion read this run's output. File.Delete does not
            // throw when the file is absent.
            File.Delete(printed);
            //  在 Windows 上这个键通常由 Internet Explorer 建立
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer\PageSetup", false);
            if (pageSetupKeyExists)
            {
                Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\PageSetup").Close();
            }

            // The keys include their braces, so the replacement matches the literal text "{name}".
            QuasaliaClientWebPrint.Print(template, new Dictionary<string, string> { { "{name}", "张三" }, { "{amount}", "128.50" } });

            Assert.Equal("<html><body><p>张三</p><p>128.50 元</p></body></html>", File.ReadAllText(printed));
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\PageSetup"))
            {
                Assert.Equal("", key.GetValue("header"));
                Assert.Equal("", key.GetValue("footer"));
                // Here the expected value is the int 0, so the value must be stored as a DWORD.
                // The margins below are compared as text instead.
                Assert.Equal(0, key.GetValue("margin_bottom"));
                Assert.Equal("0.1", key.GetValue("margin_left").ToString());
                Assert.Equal("0.05", key.GetValue("margin_right").ToString());
                Assert.Equal("0.1", key.GetValue("margin_top").ToString());
                Assert.Equal("yes", key.GetValue("Shrink_To_Fit"));
            }
        }
    }
}
