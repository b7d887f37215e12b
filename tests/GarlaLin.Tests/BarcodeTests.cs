/*
 * Round-trips each barcode writer through ZXing: it writes to a temp file, decodes the image and
 * checks that the text comes back unchanged. Decode first pads the image with a white border,
 * because readers need blank space around a symbol. Each test picks its own padding.
 */
using System.Drawing;
using System.IO;
using Xunit;
using ZXing;

namespace GarlaLin.Tests
{
    public class BarcodeTests
    {
        static string Decode(string path, int quietZone)
        {
            using (var image = new Bitmap(path))
            using (var framed = new Bitmap(image.Width + 2 * quietZone, image.Height + 2 * quietZone))
            {
                using (var g = Graphics.FromImage(framed))
                {
                    g.Clear(Color.White);
                    g.DrawImage(image, quietZone, quietZone, image.Width, image.Height);
                }
                var result = new BarcodeReader().Decode(framed);
                // ZXing returns null when it finds no symbol, so a failed decode shows up as an
                // equality failure against null.
                return result == null ? null : result.Text;
            }
        }

        [Fact]
        public void QrCodeDecodesToItsText()
        {
            var path = Path.GetTempFileName();
            QuasaliaClientWebPrint.Create2DPic("订单 A-001 合计 ¥128", path, 200);
            Assert.Equal("订单 A-001 合计 ¥128", Decode(path, 20));
        }

        [Fact]
        public void Ean13DecodesToItsDigits()
        {
            var path = Path.GetTempFileName();
            QuasaliaClientWebPrint.CreateBarCode("4006381333931", path, new Size(300, 120));
            Assert.Equal("4006381333931", Decode(path, 40));
        }

        [Fact]
        public void Code128DecodesToItsText()
        {
            var path = Path.GetTempFileName();
            QuasaliaClientWebPrint.CreateBarCode128("GL-2026-0042", path, new Size(300, 100));
            // A zone of 0 decodes the image as it was written, with no added border.
            Assert.Equal("GL-2026-0042", Decode(path, 0));
        }
    }
}
