/*
 * Runs the report exports end to end. Each test loads a template from the samples folder and runs
 * it against either an XML-file connection or a database opened on the configured port. It then
 * checks what lands in a temporary file, a string list, a DataTable or a zipped stream. Sample and
 * SchoolXml are also called by the window tests, so their paths and connections are shared by both
 * classes. The last test passes an unreadable template to every entry point and checks that each
 * reports failure and leaves no output file behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using IxmeVio.Net.CSCore;
using IQConnection = IxmeVio.Net.IData.IQConnection;
using Xunit;
using ReportHelper = IxmeVio.Net.Report.QHelper;

namespace BackEnd.Tests.Report
{
    // The report jobs through IxmeVio.Net's CSCore and Report helpers, on the report engine
    // stand-in (stubs/QReportExport) and the templates and data in samples/.
    public class ReportTests
    {
        /// <summary>
        /// Resolves a name under the samples folder of the test root without checking that the file
        /// exists, so a wrong name only shows up when a template fails to load.
        /// </summary>
        internal static string Sample(string name)
        {
            return Path.Combine(Settings.Root, "samples", name);
        }

        /// <summary>
        /// Sets ConnStr to the school.xml path and opens it; each call returns a new open
        /// connection, and no test closes it.
        /// </summary>
        internal static IQConnection SchoolXml()
        {
            IxmeVio.Net.Dataset.IxmeVio conn = new IxmeVio.Net.Dataset.IxmeVio();
            conn.ConnStr = Sample("school.xml");
            conn.Open();
            return conn;
        }

        private static string TempFile(string ext)
        {
            // A GUID in compact N form gives each call its own name, so tests never share an
            // output file.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        [Fact]
        public void ExportToHtmlWritesTheTextAndPicture()
        {
            string file = TempFile(".htm");
            new QHelper().ExportToHtml(Sample("notice.xml"), file);
            string html = File.ReadAllText(file);
            Assert.Contains("访客须知", html);
            Assert.Contains("Guests enter no data.", html);
            // The picture must be embedded inline as a base64 data URI built from the exact bytes
            // of logo.gif.
            Assert.Contains("data:image/gif;base64," + Convert.ToBase64String(File.ReadAllBytes(Sample("logo.gif"))), html);
        }

        [Fact]
        public void ExportToTextWritesOneLineAPartTabSeparated()
        {
            string file = TempFile(".txt");
            new QHelper().ExportToText(Sample("notice.xml"), file);
            // Each report part becomes one line: the title alone, then each numbered item with a
            // tab between its number and its text, and nothing after.
            Assert.Equal(new[] { "访客须知", "1.\tGuests may read the reports.", "2.\tGuests enter no data." }, File.ReadAllLines(file));
        }

        [Fact]
        public void ExportToArrayRunsTheParameterisedSqlOnTheConnection()
        {
            // The SQL Server stand-in that tests/run.sh starts, on samples/school.sql.
            IxmeVio.Net.Dataset.IxmeVioDB db = new IxmeVio.Net.Dataset.IxmeVioDB();
            db.OpenSqlDB("127.0.0.1," + Settings.SqlPort, "sa", "sa", "school");
            _ReportParam param = new _ReportParam();
            // The template's classid parameter selects class 2, which holds two students.
            param["classid"] = "2";
            List<string> ary = new List<string>();
            Assert.True(_ExportToMemory.ExportToArray(db, Sample("student.xml"), param, ary));
            // Fields within each row are joined by the character with code 5, and the first entry
            // of the list holds the column headers.
            string sep = char.ConvertFromUtf32(5);
            // The second student has no score, so that field is an empty string rather than being
            // dropped.
            Assert.Equal(new[] { string.Join(sep, "学号", "姓名", "班级", "成绩"), string.Join(sep, "S003", "王五", "2", "75.5"), string.Join(sep, "S004", "Mary Smith", "2", "") }, ary);

            DataTable dt = _ExportToMemory.ExportToDataTable(db, Sample("student.xml"), param);
            // The DataTable variant holds only the two data rows; the headers become column names
            // instead of a row.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Mary Smith", dt.Rows[1]["姓名"]);
        }

        [Fact]
        public void ZipExportDBToStreamWritesTheLengthThenZlib()
        {
            IxmeVio.Net.Report.IExport exp = ReportHelper.CreateExportClass();
            Assert.True(exp.ReadTemplateXML(Sample("student.xml")));
            exp.SetConnection("", SchoolXml());
            string text = (string)exp.ExportToDB();
            Assert.Contains("<name>张三</name>", text);

            MemoryStream ms = new MemoryStream();
            Assert.True(ReportHelper.ZipExportDBToStream(exp, ms));
            byte[] bin = ms.ToArray();
            // The first four bytes are the UTF-8 length of the text, little-endian: bytes 10 02 00
            // 00 give 0x0210, which is 528.
            int len = bin[0] | bin[1] << 8 | bin[2] << 16 | bin[3] << 24;
            // Byte 4 opens the zlib header, and 0x78 marks deflate with a 32K window.
            Assert.Equal(0x78, bin[4]);
            // Past the 2-byte zlib header the stream is deflate.
            using (DeflateStream z = new DeflateStream(new MemoryStream(bin, 6, bin.Length - 6), CompressionMode.Decompress))
            using (StreamReader r = new StreamReader(z, Encoding.UTF8))
            {
                string back = r.ReadToEnd();
                Assert.Equal(text, back);
                // The prefix counts UTF-8 bytes, not characters, so Chinese text makes it larger
                // than text.Length.
                Assert.Equal(Encoding.UTF8.GetByteCount(text), len);
            }
        }

        [Fact]
        public void TemplateThatCannotBeReadFailsTheExport()
        {
            string missing = Sample("missing.xml");
            Assert.False(ReportHelper.CreateExportClass().ReadTemplateXML(missing));
            // Each entry point reports the failure in its own way: false for the ones returning
            // bool, and null for the DataTable.
            Assert.False(_ExportToMemory.ExportToArray(SchoolXml(), missing, null, new List<string>()));
            Assert.Null(_ExportToMemory.ExportToDataTable(SchoolXml(), missing, null));
            Assert.False(_ExportToList.ExportToListView(SchoolXml(), missing, null, new ListView()));
            Assert.False(new _ExportPictureBox().AddReport(SchoolXml(), missing, null));
            string html = TempFile(".htm"), text = TempFile(".txt");
            new QHelper().ExportToHtml(missing, html);
            new QHelper().ExportToText(missing, text);
            // The file exports return nothing, so the only sign of failure is that neither output
            // file was created.
            Assert.False(File.Exists(html) || File.Exists(text));
        }
    }
}
