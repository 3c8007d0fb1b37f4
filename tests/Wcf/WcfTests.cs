/*
 * Tests the client connection, created by ProgID, against the WCF server that the class fixture
 * starts once for all tests in the class. Open builds a new client on each call, and AddClass
 * checks that recordset edits reach the server's database. The PopupDlg test runs on a thread of
 * its own. Another thread types into its dialogs with xdotool, so the modal loop and the key
 * presses run at the same time.
 */
using System;
using System.IO;
using System.Threading;
using IxmeVio.Net.IData;
using Xunit;

namespace BackEnd.Tests.Wcf
{
    // The client connection (ProgID IxmeVio.Net.Wcf.Data) against the server that WcfServer starts;
    // in the WinForms collection, so that no other window takes the keys typed into the dialogs.
    [Collection("WinForms")]
    public class WcfTests : IClassFixture<WcfServer>
    {
        private readonly WcfServer __server;

        public WcfTests(WcfServer server)
        {
            // xUnit passes in the shared fixture, which exposes the ini path and the content
            // written before the server started.
            __server = server;
        }

        private static IQConnection Open()
        {
            // The class is looked up by ProgID at run time through COM, so the client must be
            // registered.
            IQConnection conn = (IQConnection)Microsoft.VisualBasic.Interaction.CreateObject("IxmeVio.Net.Wcf.Data");
            conn.ConnStr = WcfServer.Url;
            conn.Open();
            return conn;
        }

        [Fact]
        public void ServerOpensTheIniDatabaseAndWritesTheIniBack()
        {
            string ini = File.ReadAllText(__server.Ini);
            // The server rewrites the ini once the dialog is accepted, so the content differs from
            // what was written but still names the same catalog.
            Assert.NotEqual(__server.IniBefore, ini);
            Assert.Contains("Initial Catalog=" + __server.Catalog + ";", ini);
        }

        [Fact]
        public void OpenExecuteAndExecuteNonQueryGoThroughTheServer()
        {
            IQConnection conn = Open();
            Assert.True(conn.TableCount >= 2);
            Assert.Equal("class", conn.GetTableName(0));
            Assert.Equal("student", conn.GetTableName(1));
            Assert.False(conn.IsOracle);

            IQRecordset rs = conn.Execute("select classid, classname from class where classid <= 2 order by classid");
            Assert.Equal(2, rs.RecordCount);
            // Rows come in classid order, so one MoveNext reaches the second class.
            rs.MoveNext();
            Assert.Equal("一年级二班", rs.GetCollect("classname"));
            conn.ExecuteNonQuery("delete from class where classid = 91");
            conn.ExecuteNonQuery("insert into class (classid, classname) values (91, '九一班')");
            Assert.Equal("九一班", conn.ExecuteToOneValue("select classname from class where classid = 91"));
            Assert.Equal("张三", conn.ToDataSet().Tables["student"].Select("studentid = 'S001'")[0]["name"]);
        }

        [Fact]
        public void AddNewAndUpdateReachTheDatabase()
        {
            AddClass(Open(), 92, "九二班");
        }

        // Adds the class through a recordset's AddNew and Update, and reads it back.
        private static void AddClass(IQConnection conn, int classid, string classname)
        {
            // Deleting first lets the insert succeed on reruns without a duplicate key.
            conn.ExecuteNonQuery("delete from class where classid = " + classid);
            IQRecordset rs = conn.Execute("select * from class where classid = " + classid);
            rs.AddNew();
            rs.SetCollect("classid", classid);
            rs.SetCollect("classname", classname);
            rs.Update();
            Assert.Equal(classname, conn.ExecuteToOneValue("select classname from class where classid = " + classid));
        }

        [Fact]
        public void BadSqlComesBackAsTheServersError()
        {
            IQConnection conn = Open();
            Exception e = Assert.Throws<Exception>(() => conn.Execute("select * from nowhere"));
            // Server errors come back as a plain Exception whose message starts with this prefix
            // and keeps the server's text naming the table.
            Assert.StartsWith("WCF服务端出错:", e.Message);
            Assert.Contains("nowhere", e.Message);
        }

        [Fact]
        public void PopupDlgKeepsTheTypedUrlOnlyOnOkAndItsThreadIsAnswered()
        {
            // On a thread of its own, as in a program (the test runner's thread is no program's).
            Exception error = null;
            // Anything thrown on the thread is stored and rethrown on the test thread, so an
            // assertion failing there fails this test.
            Thread thread = new Thread(() => { try { PopupDlgThenCalls(); } catch (Exception e) { error = e; } }) { IsBackground = true };
            thread.Start();
            // A dialog nobody answers would block forever; the 60-second join turns that into a
            // failure.
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "no answer");
            if (error != null) throw error;
        }

        private static void PopupDlgThenCalls()
        {
            IQConnection conn = (IQConnection)Microsoft.VisualBasic.Interaction.CreateObject("IxmeVio.Net.Wcf.Data");
            // A starting URL that OK must replace with the typed one.
            conn.ConnStr = "http://localhost:1/old.svc";
            // The dialog opens on 确定: Shift+Tab goes to the URL, Tab back to 确定, Tab Tab to 退出.
            Answer(WcfServer.Url, "Tab space");
            // OK returns true and stores the typed URL in ConnStr.
            Assert.True(conn.PopupDlg(0));
            Assert.Equal(WcfServer.Url, conn.ConnStr);
            Answer("http://localhost:1/other.svc", "Tab Tab space");
            // Leaving by the other button returns false and keeps the URL from before.
            Assert.False(conn.PopupDlg(0));
            Assert.Equal(WcfServer.Url, conn.ConnStr);

            // The thread that showed the dialogs calls the server.
            conn.Open();
            Assert.Equal("class", conn.GetTableName(0));
            Assert.False(conn.IsOracle);
            AddClass(conn, 93, "九三班");
        }

        private static void Answer(string typed, string keys)
        {
            // The keys come from another thread because PopupDlg blocks its caller until the
            // dialog closes; Xdo.Keys waits for the window to appear.
            new Thread(() =>
            {
                // ctrl+a selects the URL already in the field, so the typed text replaces it.
                Xdo.Keys("设置WCF数据源", "shift+Tab ctrl+a");
                Xdo.Run("type " + typed);
                Xdo.Run("key " + keys);
            }) { IsBackground = true }.Start();
        }
    }
}
