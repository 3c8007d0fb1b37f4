/*
 * Requests the portal's report pages as guest and checks the rendered report. The checks cover
 * which class's students appear, which export buttons an entry gets, the message for a template
 * missing on the server, the template and data downloads, and a picture served by QImage.aspx
 * once. The assertions match fragments of the HTML the page writes, so a change to the report
 * markup changes what these tests must look for.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace BackEnd.Tests.Portal
{
    // The portal's report pages (QReport.aspx, QImage.aspx) with the page entries of
    // portal/QProtel.config on samples/student.xml (portal/xml is samples/), made by the
    // QReport.Export stand-in in portal/bin on the SQL Server stand-in's school database:
    // class1 (Report, classid=1, Buttons), class2 (ReportX, classid=2).
    public class ReportPageTests
    {
        [Fact]
        public void ReportPageShowsTheReportWithTheButtonsItsEntryNames()
        {
            using (SiteClient site = PortalTests.SignIn("guest", "guest123"))
            {
                string html = site.Get("QReport.aspx?id=class1");
                Assert.Contains(">学生名单</span>", html);
                Assert.Contains(">张三</span>", html);
                Assert.DoesNotContain(">王五</span>", html);
                // Each button named by class1's entry renders as a picture under images/.
                foreach (string image in new[] { "print", "printview", "excel", "qexcel", "pdf" })
                {
                    Assert.Contains("<img src='images/" + image + ".png'", html);
                }
                Assert.Contains("function ExportToExcel(quick)", html);
            }
        }

        [Fact]
        public void PageEntryWithReportXOpensItsReport()
        {
            using (SiteClient site = PortalTests.SignIn("guest", "guest123"))
            {
                string html = site.Get("QReport.aspx?id=class2");
                Assert.Contains(">王五</span>", html);
                Assert.DoesNotContain(">张三</span>", html);
                // class2's entry names no buttons, so no print button appears.
                Assert.DoesNotContain("images/print.png", html);
            }
        }

        [Fact]
        public void TemplateTheServerDoesNotHaveIsNamedInstead()
        {
            using (SiteClient site = PortalTests.SignIn("guest", "guest123"))
            {
                // The message names the requested file after a line break.
                Assert.Contains("没能在服务器上找到文件:\nnone.xml", site.Get("QReport.aspx?xml=none.xml"));
                // The name is shown as text; an item without "=" in the query string is passed over.
                Assert.Contains("没能在服务器上找到文件:\na&lt;b &amp; &quot;c&quot;.xml", site.Get("QReport.aspx?xml=" + Uri.EscapeDataString("a<b & \"c\".xml")));
                Assert.Contains("没能在服务器上找到文件:\nnone.xml", site.Get("QReport.aspx?print&xml=none.xml"));
            }
        }

        [Fact]
        public void ExportsDownloadTheTemplateAndTheZippedData()
        {
            using (SiteClient site = PortalTests.SignIn("guest", "guest123"))
            {
                // action=getxml returns the template itself, with its {classid} placeholder not
                // filled in.
                Assert.Contains("<MainSQL>select * from student where classid = {classid}</MainSQL>", site.Get("QReport.aspx?id=class1&action=getxml"));

                HttpResponseMessage zip = site.GetResponse("QReport.aspx?id=class1&action=getmemdb");
                Assert.Equal("application/zip", zip.Content.Headers.ContentType.MediaType);
                byte[] bytes = zip.Content.ReadAsByteArrayAsync().Result;
                // The first 4 bytes are the uncompressed length as a little-endian integer; for
                // example, bytes 16, 39, 0, 0 give 16 + 39 × 256 = 10000.
                int length = bytes[0] | bytes[1] << 8 | bytes[2] << 16 | bytes[3] << 24;
                // 4 length bytes, then zlib: its 2 header bytes, deflate data, a 4-byte checksum.
                MemoryStream text = new MemoryStream();
                // Starting at offset 6 skips the 4 length bytes and the 2 zlib header bytes, so
                // DeflateStream reads raw deflate data; the trailing checksum is not checked.
                using (DeflateStream inflate = new DeflateStream(new MemoryStream(bytes, 6, bytes.Length - 6), CompressionMode.Decompress))
                {
                    inflate.CopyTo(text);
                }
                Assert.Equal(length, (int)text.Length);
                Assert.Contains("<name>李四</name>", Encoding.UTF8.GetString(text.ToArray()));
            }
        }

        [Fact]
        public void PictureIsServedOnceWithItsContentType()
        {
            using (SiteClient site = PortalTests.SignIn("guest", "guest123"))
            {
                string src = Regex.Match(site.Get("QReport.aspx?id=class1"), "<img src='(QImage.aspx\\?imgbin=[^']*)'>").Groups[1].Value;
                // The report's first picture is referenced by the key QImgGif0.
                Assert.Equal("QImage.aspx?imgbin=QImgGif0", src);

                HttpResponseMessage first = site.GetResponse(src);
                Assert.Equal("image/gif", first.Content.Headers.ContentType.MediaType, StringComparer.OrdinalIgnoreCase);
                Assert.Equal("GIF8", Encoding.ASCII.GetString(first.Content.ReadAsByteArrayAsync().Result, 0, 4));

                // A second request for the same key gets an empty body, so each picture is handed
                // out once.
                Assert.Empty(site.GetResponse(src).Content.ReadAsByteArrayAsync().Result);
            }
        }
    }
}
