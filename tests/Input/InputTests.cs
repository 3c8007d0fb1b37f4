/*
 * Drives the data-entry helper QHelper through reading a template, selecting a record by key,
 * updating it from field displays and checking input, on a connection opened on the sample XML
 * student data. The results are checked by reading the data back through that connection. Each
 * test builds its own connection with Students and its own helper, whose field displays are
 * Display objects that return fixed values. A last test renders a small grid layout with DFields
 * into HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxmeVio.Net.IData;
using Xunit;
using InputHelper = IxmeVio.Net.InputLib.QHelper;

namespace BackEnd.Tests.Input
{
    // InputLib.QHelper on the data-entry engine stand-in (stubs/QReportInput) with the input
    // template samples/input-student.xml on the XML DataSet file samples/students.xml.
    public class InputTests
    {
        internal static string Template { get { return Path.Combine(Settings.Root, "samples", "input-student.xml"); } }

        /// <summary>
        /// Each call opens a new connection on the sample file, so no two tests share a connection
        /// object.
        /// </summary>
        internal static IQConnection Students()
        {
            IxmeVio.Net.Dataset.IxmeVio conn = new IxmeVio.Net.Dataset.IxmeVio();
            conn.ConnStr = Path.Combine(Settings.Root, "samples", "students.xml");
            conn.Open();
            return conn;
        }

        // The first student's value in the connection's data.
        internal static object FirstStudent(IQConnection conn, string field)
        {
            IQRecordset rs = conn.Execute("select * from student");
            return rs.GetCollect(field);
        }

        // A field display that hands the helper a fixed value.
        internal class Display : InputHelper.IFieldDisplay
        {
            private object __value;
            public Display(object value) { __value = value; }
            /// <summary>
            /// The helper's save and write-to-memory calls do nothing on this display; getValue is
            /// the only thing it gives back.
            /// </summary>
            public void DataSave() { }
            public void DataWriteToMem() { }
            public object getValue() { return __value; }
        }

        /// <summary>
        /// fieldValues holds name and value pairs: ("studentid", "S001", "name", "张三丰") sets two
        /// displays. An odd count reads past the end of the array and throws.
        /// </summary>
        private static InputHelper Helper(IQConnection conn, params string[] fieldValues)
        {
            InputHelper h = new InputHelper(Template, conn);
            for (int i = 0; i < fieldValues.Length; i += 2)
                h.FieldDisplays[fieldValues[i]] = new Display(fieldValues[i + 1]);
            return h;
        }

        [Fact]
        public void ReadFromXmlConnectsByTheTemplateOrTakesTheGivenConnection()
        {
            // With no connection given, the helper has to open the one the template names, which
            // is the XML file whose first student is 张三.
            InputHelper h = new InputHelper(Template, null);
            IQConnection own = h.InputLib.GetDataBase(string.Empty) as IQConnection;
            Assert.IsType<IxmeVio.Net.Dataset.IxmeVio>(own);
            Assert.Equal("张三", FirstStudent(own, "name"));
            Assert.Equal(typeof(DateTime), h.FieldsType("birthday"));
            Assert.Equal(typeof(int), h.FieldsType("classid"));
            Assert.Equal(typeof(string), h.FieldsType("name"));

            IQConnection conn = Students();
            Assert.Same(conn, new InputHelper(Template, conn).InputLib.GetDataBase(string.Empty));
            // A template that is not well-formed XML makes ReadFromXML return false rather than
            // throw.
            Assert.False(new InputHelper().ReadFromXML("<QInput", null));
        }

        [Fact]
        public void RecordSelectReadsTheRecordOfTheKey()
        {
            InputHelper h = Helper(Students());
            h.FieldInitSetVal("studentid", "S001");
            Assert.True(h.RecordSelect(true));
            Assert.Equal("张三", h.FieldValueGetNew("name"));
            Assert.Equal(new DateTime(2010, 3, 15), h.FieldValueGetOld("birthday"));

            // A template naming the fields in another case than the data reads the same values.
            InputHelper u = new InputHelper(File.ReadAllText(Template).Replace("\"studentid\"", "\"StudentID\"").Replace("\"name\"", "\"NAME\""), Students());
            u.FieldInitSetVal("StudentID", "S001");
            Assert.True(u.RecordSelect(true));
            Assert.Equal("张三", u.FieldValueGetNew("NAME"));
            Assert.Equal("张三", u.FieldValueGetOld("NAME"));
        }

        [Fact]
        public void RecordUpdateWritesTheChangedValuesFromTheDisplays()
        {
            IQConnection conn = Students();
            InputHelper h = Helper(conn, "studentid", "S001", "name", "张三丰", "birthday", "2010-03-16");
            h.FieldInitSetVal("studentid", "S001");
            h.RecordSelect(true);
            h.RecordUpdate();
            Assert.Equal("张三丰", FirstStudent(conn, "name"));
            Assert.Equal(new DateTime(2010, 3, 16), FirstStudent(conn, "birthday"));
            // A successful update leaves the helper with no recordset.
            Assert.Null(h.InputLib.Recordset);
        }

        [Fact]
        public void CheckInputValueNamesTooLongTextBadDatesAndEmptyKeys()
        {
            InputHelper h = Helper(Students(), "studentid", "", "name", new string('x', 51), "birthday", "2010-13-45");
            // The condition 1=2 matches no row, so the helper holds an empty record and the
            // displays' values are checked against it.
            h.RecordSelect("1=2", false);
            h.GetInputValue();
            // The messages come in field order, one for each failing field, joined with no
            // separator: the empty key, 51 characters against a limit of 50, and month 13.
            Assert.Equal("studentid---关键字没填入有效值！name---文本超长，长度不应超过50！birthday---日期格式错误，应为yyyy-MM-dd！", h.CheckInputValue());
            Exception e = Assert.Throws<Exception>(() => h.RecordAppend());
            Assert.Contains("关键字没填入有效值", e.Message);
        }

        [Fact]
        public void DFieldsMakeHtmlClosesOnlyTheCellsItOpens()
        {
            IxmeVio.Net.InputBase.DFields d = new IxmeVio.Net.InputBase.DFields();
            d.ReadFromText("<Report><Input><HLines>100,100,100</HLines><VLines>20</VLines><Fields>"
                + "<Field Type='LableField' Text='学号' x0='0' y0='0' x1='0' y1='0' />"
                + "<Field Type='CuestmField' Text='studentid' x0='1' y0='0' x1='1' y1='0' />"
                + "<Field Type='ListField' Text='name;sex' x0='2' y0='0' x1='2' y1='0' /></Fields></Input></Report>");
            // Only the label field fills its cell; the custom and list fields each give an empty
            // cell, so the row has three cells, one for each field.
            Assert.Equal("<table>\n  <tr>\n    <td>学号</td>\n    <td></td>\n    <td></td>\n</tr>\n</table>\n", d.MakeHtml());
        }
    }
}
