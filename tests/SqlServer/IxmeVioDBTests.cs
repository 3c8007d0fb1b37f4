/*
 * Tests the database wrapper against a live SQL database reached on the configured port. It covers
 * opening by arguments and by connection string, field metadata, recordset edits, zipped XML
 * export and wrapping a connection that is already open. Each test opens its own wrapper. Before
 * inserting, each test deletes the rows it is about to add, so a rerun on the same database starts
 * from the same state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Text;
using IxmeVio.Net.Dataset;
using IxmeVio.Net.IData;
using Xunit;

namespace BackEnd.Tests.SqlServer
{
    // IxmeVioDB with DotNetDBType=Sql, against the SQL Server stand-in that tests/run.sh starts on
    // SQL_PORT with a fresh copy of samples/school.sql (tables class and student).
    public class IxmeVioDBTests
    {
        /// <summary>
        /// Host and port are joined with a comma, the SQL client's form for a non-default port.
        /// </summary>
        private static string Server { get { return "127.0.0.1," + Settings.SqlPort; } }

        private static IxmeVioDB Open()
        {
            IxmeVioDB db = new IxmeVioDB();
            db.OpenSqlDB(Server, "sa", "sa", "school");
            return db;
        }

        [Fact]
        public void OpensByArgumentsAndByConnStrAndListsTheTables()
        {
            // Other tests add tables to the same database; the sample's come first.
            IxmeVioDB db = Open();
            Assert.True(db.TableCount >= 2);
            Assert.Equal("class", db.GetTableName(0));
            Assert.Equal("student", db.GetTableName(1));
            // Opening a wrapper that is already open throws a plain Exception with the message
            // checked below instead of reopening.
            Exception ex = Assert.Throws<Exception>(() => db.OpenSqlDB(Server, "sa", "sa", "school"));
            Assert.Equal("数据库已经打开.", ex.Message);

            IxmeVioDB byStr = new IxmeVioDB();
            // The DotNetDBType key selects the SQL provider; the rest reads as an ordinary
            // SqlClient connection string.
            byStr.ConnStr = "DotNetDBType=Sql;Data Source=" + Server + ";Initial Catalog=school;User ID=sa;Password=sa;";
            byStr.Open();
            Assert.Equal("student", byStr.GetTableName(1));
        }

        [Fact]
        public void ExecuteGivesFieldsWithKeyAndBaseNamesAndValues()
        {
            IxmeVioDB db = Open();
            // Deleting first makes the insert repeatable when the test runs again.
            db.ExecuteNonQuery("delete from student where studentid = 'T050'");
            db.ExecuteNonQuery("insert into student (studentid, name, birthday, classid, score) values ('T050', '孙七', '2010-05-06 00:00:00', 50, 66.5)");
            // The alias studentname must still report name and student as its base column and
            // table, and studentid must be reported as the key.
            IQRecordset rs = db.Execute("select studentid, name as studentname, birthday, score from student where classid = 50");
            Assert.Equal(1, rs.RecordCount);
            Assert.True(rs.Fields["studentid"].IsKeyColum);
            Assert.False(rs.Fields["studentname"].IsKeyColum);
            Assert.Equal("name", rs.Fields["studentname"].BaseColumnName);
            Assert.Equal("student", rs.Fields["studentname"].BaseTableName);
            // Text fields are as long as declared (nvarchar(10), nvarchar(50)).
            Assert.Equal(10, rs.Fields["studentid"].Length);
            Assert.Equal(50, rs.Fields["studentname"].Length);
            Assert.Equal("孙七", rs.GetCollect("studentname"));
            // Date and decimal columns come back as DateTime and double, not as strings.
            Assert.Equal(new DateTime(2010, 5, 6), rs.GetCollect("birthday"));
            Assert.Equal(66.5, rs.GetCollect("score"));

            Assert.Equal("孙七", db.ExecuteToOneValue("select name from student where studentid = 'T050'"));
            // A query that matches no row gives null rather than an exception.
            Assert.Null(db.Operate.ExeReturnValue("select name from student where studentid = 'T051'"));
            // A join gives classid twice; the table keeps the first and every value its own column.
            IQRecordset join = db.Execute("select s.name, s.classid, c.classid, c.classname from student s join class c on c.classid = s.classid where s.studentid = 'S003'");
            // Both classid columns hold 2 for student S003, so the first one kept reads 2.
            Assert.Equal(2, join.GetCollect("classid"));
            Assert.Equal("一年级二班", join.GetCollect("classname"));
            DataSet ds = db.Execute4DataSet("select * from student where classid = 50");
            Assert.Single(ds.Tables);
            Assert.Equal("T050", ds.Tables[0].Rows[0]["studentid"]);
            // ToDataSet loads every table under its own name, so the row inserted above is visible
            // there.
            DataSet all = db.ToDataSet();
            Assert.Equal("孙七", all.Tables["student"].Select("studentid = 'T050'")[0]["name"]);
        }

        [Fact]
        public void RecordsetEditsAreSavedThroughTheCommandBuilder()
        {
            IxmeVioDB db = Open();
            db.ExecuteNonQuery("delete from class where classid = 40");
            // After the delete this matches nothing, giving an empty recordset that still carries
            // the schema AddNew needs.
            IQRecordset rs = db.Execute("select * from class where classid >= 40");
            rs.AddNew();
            rs.SetCollect("classid", 40);
            rs.SetCollect("classname", "四年级");
            // Update writes the new row through generated insert SQL, which relies on the key
            // classid being in the select list.
            rs.Update();
            Assert.Equal("四年级", db.ExecuteToOneValue("select classname from class where classid = 40"));

            rs = db.Execute("select * from class where classid = 40");
            // The fresh recordset's current row is its only match, so SetCollect edits that row in
            // place.
            rs.SetCollect("teacher", "钱老师");
            rs.Update();
            Assert.Equal("钱老师", db.ExecuteToOneValue("select teacher from class where classid = 40"));
            // Exactly one row shows the edit was written as an update, not as a second insert.
            Assert.Equal(1L, Convert.ToInt64(db.ExecuteToOneValue("select count(*) from class where classid = 40")));

            rs = db.Execute("select * from class where classid = 40");
            rs.Delete();
            rs.Update();
            Assert.Equal(0L, Convert.ToInt64(db.ExecuteToOneValue("select count(*) from class where classid = 40")));
        }

        [Fact]
        public void WriteDBToZIPWritesTheLengthThenTheZippedTableXml()
        {
            IxmeVioDB db = Open();
            db.ExecuteNonQuery("delete from class where classid = 60");
            db.ExecuteNonQuery("insert into class (classid, classname) values (60, '六年级')");
            MemoryStream ms = new MemoryStream();
            Assert.True(db.WriteDBToZIP(ms, "select * from class where classid = 60"));
            byte[] all = ms.ToArray();
            // Little-endian length of the uncompressed XML.
            int length = all[0] | all[1] << 8 | all[2] << 16 | all[3] << 24;
            MemoryStream back = new MemoryStream();
            // Skips the 4 length bytes and the 2-byte zlib header, and leaves out the last 4
            // bytes, the Adler-32 checksum that ends a zlib stream.
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(all, 6, all.Length - 10), CompressionMode.Decompress))
                inflate.CopyTo(back);
            Assert.Equal(length, back.Length);
            string xml = Encoding.UTF8.GetString(back.ToArray());
            // A byte order mark may come before the root element, so it is trimmed before the
            // check.
            Assert.StartsWith("<Recordset>", xml.TrimStart('\uFEFF'));
            Assert.Contains("IsKey=\"true\"", xml);
            Assert.Contains("六年级", xml);

            // A second export still names the fields, and SQL without a from exports too.
            QTable rs = (QTable)db.Execute("select * from class where classid = 60");
            rs.WriteToMemoryStream();
            // The first result is discarded; the second write must still carry the key attribute,
            // so writing once must not use up the field metadata.
            Assert.Contains("IsKey=\"true\"", Encoding.UTF8.GetString(rs.WriteToMemoryStream().ToArray()));
            // A constant query with no table must export too.
            Assert.True(db.WriteDBToZIP(new MemoryStream(), "select 6 * 7"));
        }

        [Fact]
        public void OpenSqlConnectionIsUsedAsItStands()
        {
            using (SqlConnection cnn = new SqlConnection("Data Source=" + Server + ";Initial Catalog=school;User ID=sa;Password=sa;"))
            {
                cnn.Open();
                IxmeVioDB db = new IxmeVioDB(cnn);
                // The integer expression comes back as a long.
                Assert.Equal(42L, db.ExecuteToOneValue("select 6 * 7"));
                // The wrapper leaves the connection it was given open after use.
                Assert.Equal(ConnectionState.Open, cnn.State);
            }
        }

        [Fact]
        public void BadSqlThrowsTheServersMessage()
        {
            IxmeVioDB db = Open();
            // ThrowsAny accepts any exception type; only the message text is checked.
            Exception ex = Assert.ThrowsAny<Exception>(() => db.ExecuteNonQuery("select nosuch from student"));
            Assert.Contains("no such column: nosuch", ex.Message);
            ex = Assert.ThrowsAny<Exception>(() => db.Execute("select * from nosuchtable"));
            Assert.Contains("no such table: nosuchtable", ex.Message);
        }
    }
}
