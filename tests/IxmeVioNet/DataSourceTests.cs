/*
 * Tests the IQConnection and IQRecordset data sources: XML DataSet files, in-memory DataSets and
 * lists, delimited text files and inline text, a database connection string, and the zlib output
 * stream. Orders builds a two-table DataSet that several tests query. TempFile gives unique file
 * paths, which each test deletes in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using IxmeVio.Net.IData;
using Xunit;

namespace BackEnd.Tests.IxmeVioNet
{
    // The data sources of IxmeVio.Net.dll behind IQConnection / IQRecordset.
    public class DataSourceTests
    {
        /// <summary>
        /// Each list element becomes a row, with Name and Age as its columns.
        /// </summary>
        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        private static DataSet Orders()
        {
            DataSet ds = new DataSet("Shop");
            DataTable t = ds.Tables.Add("orders");
            t.Columns.Add("id", typeof(int));
            t.Columns.Add("name", typeof(string));
            t.Rows.Add(1, "pen");
            t.Rows.Add(2, "ink");
            DataTable c = ds.Tables.Add("clients");
            c.Columns.Add("city", typeof(string));
            c.Rows.Add("Xian");
            return ds;
        }

        private static string TempFile(string ext)
        {
            // A fresh GUID in the name keeps parallel or repeated runs from sharing a file.
            return Path.Combine(Path.GetTempPath(), "ixmevio" + Guid.NewGuid().ToString("N") + ext);
        }

        [Fact]
        public void XmlDataSetFileIsQueriedByTableAndColumn()
        {
            string file = TempFile(".xml");
            // WriteSchema stores the column types, so id reads back as int further down.
            Orders().WriteXml(file, XmlWriteMode.WriteSchema);
            try
            {
                IQConnection conn = new IxmeVio.Net.Dataset.IxmeVio();
                conn.ConnStr = file;
                conn.Open();
                Assert.Equal(file, conn.ConnStr);
                Assert.Equal(2, conn.TableCount);
                Assert.Equal("clients", conn.GetTableName(1));
                // An index past the last table gives an empty name rather than an exception.
                Assert.Equal(string.Empty, conn.GetTableName(2));

                IQRecordset rs = conn.Execute("select * from orders");
                Assert.Equal(2, rs.RecordCount);
                Assert.Equal("Xian", conn.Execute("select * from clients").GetCollect("city"));

                // A column list in the query still reads the name column. Its first value is pen.
                IQRecordset one = conn.Execute("select name from orders");
                Assert.Equal(1, one.RecordCount);
                Assert.Equal("pen", one.GetCollect(0));
                Assert.Equal("pen", conn.ExecuteToOneValue("select name from orders"));
                // A column that does not exist gives null rather than throwing.
                Assert.Null(conn.ExecuteToOneValue("select price from orders"));

                DataSet back = conn.ToDataSet();
                Assert.Equal(2, back.Tables.Count);
                Assert.Equal("ink", back.Tables["orders"].Rows[1]["name"]);
                Assert.Equal(typeof(int), back.Tables["orders"].Columns["id"].DataType);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void InMemoryDataSetAndListAreQueried()
        {
            IQConnection conn = new IxmeVio.Net.Dataset.IxmeVio(Orders());
            Assert.Equal(2, conn.Execute("select * from orders").RecordCount);

            List<Person> people = new List<Person> { new Person { Name = "Li", Age = 30 }, new Person { Name = "Wang", Age = 41 } };
            IQConnection list = QHelper.ConnFromList(people);
            IQRecordset rs = list.Execute("select * from people");
            Assert.Equal(2, rs.RecordCount);
            rs.MoveNext();
            Assert.Equal("Wang", rs.GetCollect("Name"));
            // The column lookup ignores case (age finds Age), and the value keeps its int type.
            Assert.Equal(41, rs.GetCollect("age"));

            // A string's indexer is no column; a reused converter takes a list of another type.
            IQRecordset words = QHelper.ConnFromList(new List<string> { "ab", "cde" }).Execute("select * from words");
            words.MoveLast();
            // The last string, cde, has a Length of 3.
            Assert.Equal(3, words.GetCollect("Length"));
            Type converter = typeof(IxmeVio.Net.Dataset.IxmeVio).Assembly.GetType("IxmeVio.Net.Dataset.List2DataSet");
            // The converter is reached through reflection, and true allows its non-public
            // constructor.
            object reused = Activator.CreateInstance(converter, true);
            converter.GetMethod("SetListData").Invoke(reused, new object[] { people });
            converter.GetMethod("GetDataSet").Invoke(reused, null);
            // Reusing the converter with a list of strings replaces the Person columns, so row 1
            // gives cde's Length, 3.
            converter.GetMethod("SetListData").Invoke(reused, new object[] { new List<string> { "ab", "cde" } });
            DataSet again = (DataSet)converter.GetMethod("GetDataSet").Invoke(reused, null);
            Assert.Equal(3, again.Tables[0].Rows[1]["Length"]);
        }

        [Fact]
        public void RecordsetIsWalkedAndTurnedIntoADataTable()
        {
            IQRecordset rs = new IxmeVio.Net.Dataset.IxmeVio(Orders()).Execute("select * from orders");
            IQFields fields = rs.Fields;
            Assert.Equal(2, fields.Count);
            Assert.Equal("name", fields[1].Name);
            // Fields can be looked up by name without regard to case, here ID for the id column.
            Assert.Equal(IxmeVioTypeEnum.adQInteger, fields["ID"].Type);

            List<object> names = new List<object>();
            for (rs.MoveFirst(); !rs.EOF; rs.MoveNext())
                names.Add(rs.GetCollect("name"));
            Assert.Equal(new object[] { "pen", "ink" }, names.ToArray());
            // Past the last row, GetCollect gives null.
            Assert.Null(rs.GetCollect("name"));
            rs.MoveFirst();
            // MovePrevious from the first row sets BOF.
            rs.MovePrevious();
            Assert.True(rs.BOF);

            rs.MoveFirst();
            rs.MoveNext();
            // ToDataTable returns every row whatever the cursor position, and leaves the cursor on
            // the second row.
            DataTable dt = rs.ToDataTable();
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("ink", dt.Rows[1]["name"]);
            Assert.Equal("ink", rs.GetCollect("name"));
        }

        [Fact]
        public void DelimitedTextFileAndInlineTextAreRead()
        {
            // The upper-case extension checks that the file is still read as text.
            string file = TempFile("Names.TXT");
            // The blank line in the data is skipped, which leaves two records.
            File.WriteAllText(file, "name;age\r\nLi;30\r\n\r\nWang;41\r\n");
            try
            {
                IQConnection conn = new IxmeVio.Net.Text.IxmeVio();
                conn.ConnStr = "File=" + file + ";Split=;";
                // The connection string is read back with | added after the split character.
                Assert.Equal("File=" + file + ";Split=;|", conn.ConnStr);
                IQRecordset rs = conn.Execute("select * from anything");
                Assert.Equal(2, rs.RecordCount);
                rs.MoveLast();
                Assert.Equal("Wang", rs.GetCollect("NAME"));
                // Values from text are strings, so the age comes back as "41".
                Assert.Equal("41", rs.GetCollect(1));
                Assert.Equal("Li", conn.ToDataSet().Tables[0].Rows[0]["name"]);
            }
            finally { File.Delete(file); }

            IQConnection inline = new IxmeVio.Net.Text.IxmeVio();
            // The FILE value holds the data itself, with \n separating lines, and the escape \t
            // stands for a tab.
            inline.ConnStr = "FILE=a\tName\n1\tAnn\n3\tBo;Split=\\t";
            IQRecordset r2 = inline.Execute("");
            Assert.Equal(2, r2.RecordCount);
            r2.MoveNext();
            Assert.Equal("Bo", r2.GetCollect("Name"));
            // The empty header between the two commas does not shift the Name column.
            inline.ConnStr = "FILE=a,,Name\n1,x,Ann;Split=,";
            Assert.Equal("Ann", inline.Execute("").GetCollect("Name"));
        }

        [Fact]
        public void IxmeVioDBConnStrIsReadBackAndAnUnknownTypeIsRefused()
        {
            IQConnection db = new IxmeVio.Net.Dataset.IxmeVioDB();
            db.ConnStr = "DotNetDBType=Oracle;Data Source=orcl;User ID=scott;Password=tiger;";
            // When Initial Catalog is missing, it is filled in with school.mdb on read-back.
            Assert.Equal("DotNetDBType=Oracle;Data Source=orcl;Initial Catalog=school.mdb;User ID=scott;Password=tiger;", db.ConnStr);
            Assert.True(db.IsOracle);
            // No Oracle client here: the operator in use answers.
            IxmeVio.Net.Dataset.IxmeVioDB ora = new IxmeVio.Net.Dataset.IxmeVioDB();
            ora.OpenOracleDB("orcl", "scott", "tiger");
            Assert.True(ora.IsOracle);

            db.ConnStr = "DotNetDBType=Paradox;Data Source=x;";
            // An unknown DotNetDBType makes Open throw with this message, and Execute then returns
            // null.
            Exception ex = Assert.Throws<Exception>(() => db.Open());
            Assert.Equal("连接字符串不正确.", ex.Message);
            Assert.Null(db.Execute("select 1"));
        }

        [Fact]
        public void ZOutputStreamWritesRawBytesThenAZlibStream()
        {
            // 3000 'x' bytes plus two CJK characters of 3 UTF-8 bytes each give 3006 bytes. The
            // split write below divides them at byte 1000.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(new string('x', 3000) + "数据");
            MemoryStream ms = new MemoryStream();
            IxmeVio.Net.ZLib.ZOutputStream z = new IxmeVio.Net.ZLib.ZOutputStream(ms, -1);
            // The byte is written before the zlib header, uncompressed.
            z.WriteByteDirect(7);
            z.Write(data, 0, 1000);
            z.Write(data, 1000, data.Length - 1000);
            z.Flush();
            z.Close();
            byte[] all = ms.ToArray();

            Assert.Equal(7, all[0]);
            Assert.Equal(0x78, all[1]);
            // This is the zlib header rule: the two header bytes, read as a 16-bit number, divide
            // by 31.
            Assert.Equal(0, (all[1] * 256 + all[2]) % 31);
            MemoryStream back = new MemoryStream();
            // The compressed data lies between the raw byte plus the two-byte header and the
            // four-byte checksum, so the span starts at offset 3 and is n - 7 bytes long.
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(all, 3, all.Length - 7), CompressionMode.Decompress))
                inflate.CopyTo(back);
            Assert.Equal(data, back.ToArray());

            long s1 = 1, s2 = 0;
            // This computes the Adler-32 checksum of the uncompressed data, which the stream ends
            // with in big-endian order.
            foreach (byte b in data) { s1 = (s1 + b) % 65521; s2 = (s2 + s1) % 65521; }
            int n = all.Length;
            Assert.Equal((s2 << 16) | s1, ((long)all[n - 4] << 24) | ((long)all[n - 3] << 16) | ((long)all[n - 2] << 8) | all[n - 1]);
        }
    }
}
