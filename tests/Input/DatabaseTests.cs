using System;
using System.IO;
using IxmeVio.Net.IData;
using Xunit;
using InputHelper = IxmeVio.Net.InputLib.QHelper;

namespace BackEnd.Tests.Input
{
    // InputLib.QHelper with samples/input-school.xml on the SQL Server stand-in's school database.
    public class DatabaseTests
    {
        // The school database of the SQL Server stand-in (tests/run.sh starts it on SQL_PORT).
        internal static IQConnection School()
        {
            IxmeVio.Net.Dataset.IxmeVioDB db = new IxmeVio.Net.Dataset.IxmeVioDB();
            db.ConnStr = "DotNetDBType=Sql;Data Source=127.0.0.1," + Settings.SqlPort + ";Initial Catalog=school;User ID=sa;Password=sa;";
            db.Open();
            return db;
        }

        // samples/input-school.xml on SQL_PORT for class 3's students whose studentid starts with prefix.
        internal static string Template(string prefix)
        {
            return File.ReadAllText(Path.Combine(Settings.Root, "samples", "input-school.xml")).Replace(",14330;", "," + Settings.SqlPort + ";")
                .Replace("classid = {classid}", "classid = 3 and studentid like '" + prefix + "%'").Replace("{classid}", "3");
        }

        internal static void Seed(IQConnection db, params string[] ids)
        {
            foreach (string id in ids)
                db.ExecuteNonQuery("insert into student values ('" + id + "', '学生" + id + "', '男', '2010-01-01 00:00:00', 3, null)");
        }

        internal static object Name(IQConnection db, string id)
        {
            return db.ExecuteToOneValue("select name from student where studentid = '" + id + "'");
        }

        [Fact]
        public void OnADatabaseAppendUpdateAndDeleteKeepTheChangeAndTheEventSqlTakesItsValues()
        {
            IQConnection db = School();
            string xml = File.ReadAllText(Path.Combine(Settings.Root, "samples", "input-school.xml"))
                .Replace("</QInput>", "<Event Tm=\"1\">update student set score = 60 where studentid = @studentid and classid = @classid</Event></QInput>");
            for (int tm = 2; tm <= 5; tm++)
                xml = xml.Replace("</QInput>", "<Event Tm=\"" + tm + "\">insert into class (classid, classname) values (130" + tm + ", @studentid || @name)</Event></QInput>");
            InputHelper h = new InputHelper();
            h.ReadFromXML(xml, db);
            h.InputLib.SetParam("classid", "3");
            h.FieldDisplays["studentid"] = new InputTests.Display("S905");
            h.FieldDisplays["name"] = new InputTests.Display("赵六");
            h.RecordAppend();
            Assert.Equal("赵六", db.ExecuteToOneValue("select name from student where studentid = 'S905'"));
            Assert.Equal(3, Convert.ToInt32(db.ExecuteToOneValue("select classid from student where studentid = 'S905'")));
            Assert.Equal(60.0, db.ExecuteToOneValue("select score from student where studentid = 'S905'"));

            h.FieldDisplays["name"] = new InputTests.Display("赵七");
            h.FieldInitSetVal("studentid", "S905");
            h.RecordSelect(true);
            h.RecordUpdate();
            Assert.Equal("赵七", db.ExecuteToOneValue("select name from student where studentid = 'S905'"));
            // name is nvarchar(50): 51 characters are refused and not saved.
            h.FieldDisplays["name"] = new InputTests.Display(new string('长', 51));
            Assert.Contains("name---文本超长", Assert.Throws<Exception>(() => h.RecordUpdate()).Message);
            Assert.Equal("赵七", db.ExecuteToOneValue("select name from student where studentid = 'S905'"));
            // The template's SQL keeps its {classid}: in another class the student is not found.
            h.InputLib.SetParam("classid", "1");
            Assert.False(h.RecordSelect(true));
            h.InputLib.SetParam("classid", "3");

            h.FieldInitSetVal("studentid", "S905");
            h.RecordDelete();
            Assert.Null(db.ExecuteToOneValue("select name from student where studentid = 'S905'"));
            // Events 2 to 5 ran once each (a second run breaks the key) with the record's values.
            Assert.Equal(4, Convert.ToInt32(db.ExecuteToOneValue("select count(*) from class where classid between 1302 and 1305 and classname = 'S905赵七'")));

            // A date key read from the database finds its record, and SQL with a line break after
            // the table name deletes from that table.
            Seed(db, "S906");
            InputHelper d = new InputHelper(Template("S906").Replace("from student where", "from student\nwhere").Replace("<Field Name=\"birthday\"", "<Field Name=\"birthday\" Key=\"1\""), db);
            Assert.Equal("student", d.GetTableName());
            d.FieldInitSetVal("studentid", "S906");
            Assert.True(d.RecordSelect(true));
            d.RecordDelete();
            Assert.Null(Name(db, "S906"));
        }
    }
}
