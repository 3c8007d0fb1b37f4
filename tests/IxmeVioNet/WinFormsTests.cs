/*
 * Tests the WinForms parts of IxmeVio.Net.dll: reading a ListView directly and through its window
 * handle, and the server settings and file dialogs shown by PopupDlg. Answer starts a timer and
 * returns at once, so it is called before the blocking PopupDlg, whose modal loop delivers the
 * ticks. Each dialog is answered through its own controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxmeVio.Net.IData;
using Xunit;

namespace BackEnd.Tests.IxmeVioNet
{
    // The WinForms parts of IxmeVio.Net.dll under Xvfb (DISPLAY): the ListView source and the
    // settings dialogs, answered from a timer through the dialogs' own buttons.
    [Collection("WinForms")]
    public class WinFormsTests
    {
        // Calls act on each open form every 100 ms until it returns true; after 10 s closes them all.
        private static void Answer(Func<Form, bool> act)
        {
            // The WinForms timer runs on the UI thread, and 100 ticks of 100 ms make the 10 s
            // limit.
            Timer t = new Timer();
            t.Interval = 100;
            int ticks = 0;
            t.Tick += (s, e) =>
            {
                Form[] forms = Application.OpenForms.Cast<Form>().ToArray();
                if (++ticks > 100)
                {
                    t.Stop();
                    // A timeout only closes the forms. The test then fails on its own assertions.
                    foreach (Form f in forms) f.Close();
                    return;
                }
                foreach (Form f in forms)
                    if (act(f)) { t.Stop(); return; }
            };
            t.Start();
        }

        private static IEnumerable<Control> All(Control c)
        {
            foreach (Control k in c.Controls)
            {
                yield return k;
                foreach (Control g in All(k)) yield return g;
            }
        }

        // Mono's file dialog: the file-type box lists the filters, the other plain ComboBox takes the name.
        private static void AnswerFileDialog(string file, int filterIndex)
        {
            Answer(f =>
            {
                if (!(f.Text == "Open" && f.Visible)) return false;
                // Only plain ComboBox instances are kept. Subclassed boxes on the dialog are left
                // out.
                List<ComboBox> boxes = All(f).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToList();
                ComboBox type = boxes.First(c => c.Items.Cast<object>().Any(i => i.ToString().Contains("(*.")));
                // filterIndex counts from 1 and SelectedIndex from 0, so 1 picks the first filter.
                type.SelectedIndex = filterIndex - 1;
                boxes.First(c => c != type).Text = file;
                All(f).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                return true;
            });
        }

        private static void AnswerServerSettings(Action<Form> act)
        {
            Answer(f =>
            {
                if (f.Name != "frmServerSettings" || !f.Visible) return false;
                act(f);
                return true;
            });
        }

        private static Control Find(Form f, string name)
        {
            // The search is recursive. Indexing [0] throws when no control has that name.
            return f.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ListViewIsReadDirectlyAndThroughItsHandle()
        {
            using (ListView lv = new ListView())
            {
                lv.Columns.Add("name");
                lv.Columns.Add("age");
                lv.Items.Add(new ListViewItem(new[] { "Li", "30" }));
                lv.Items.Add(new ListViewItem(new[] { "Wang", "41" }));

                IQRecordset rs = new IxmeVio.Net.List.IxmeVio(lv).Execute("");
                Assert.Equal(2, rs.RecordCount);
                Assert.Equal("age", rs.Fields[1].Name);
                rs.MoveNext();
                // The field lookup ignores case: AGE finds the age column.
                Assert.Equal("41", rs.GetCollect("AGE"));

                IQConnection conn = QHelper.CreateListControlConnection();
                // The connection string is the ListView's window handle, and reading Handle
                // creates that handle.
                conn.ConnStr = lv.Handle.ToString();
                System.Data.DataTable dt = conn.ToDataSet().Tables[0];
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal("Wang", dt.Rows[1]["name"]);
            }
        }

        [Fact]
        public void ServerSettingsDialogOkCopiesTheSettingsAndCancelKeepsThem()
        {
            IQConnection db = new IxmeVio.Net.Dataset.IxmeVioDB();
            db.ConnStr = "DotNetDBType=Access;Data Source=h;Initial Catalog=a.mdb;User ID=u;Password=p;";
            string shown = null;
            AnswerServerSettings(f =>
            {
                shown = Find(f, "textBox2").Text;
                Find(f, "comboBox1").Text = "Sql";
                Find(f, "textBox1").Text = "127.0.0.1,14330";
                Find(f, "textBox2").Text = "school";
                Find(f, "textBox3").Text = "sa";
                Find(f, "textBox4").Text = "pw";
                ((Button)Find(f, "buttonOK")).PerformClick();
            });
            // OK returns true and rebuilds ConnStr from the fields in a fixed order.
            Assert.True(db.PopupDlg(0));
            // The database box was filled from Initial Catalog.
            Assert.Equal("a.mdb", shown);
            string expected = "DotNetDBType=Sql;Data Source=127.0.0.1,14330;Initial Catalog=school;User ID=sa;Password=pw;";
            Assert.Equal(expected, db.ConnStr);

            AnswerServerSettings(f =>
            {
                Find(f, "textBox1").Text = "elsewhere";
                ((Button)Find(f, "buttonExit")).PerformClick();
            });
            // Cancel returns false and leaves ConnStr as it was, despite the edited server box.
            Assert.False(db.PopupDlg(0));
            Assert.Equal(expected, db.ConnStr);
        }

        [Fact]
        public void FileDialogsKeepTheChosenFileAndTheFiltersDelimiter()
        {
            string xml = Path.Combine(Path.GetTempPath(), "ixmevio" + Guid.NewGuid().ToString("N") + ".xml");
            string txt = Path.ChangeExtension(xml, ".txt");
            System.Data.DataSet ds = new System.Data.DataSet();
            ds.Tables.Add("t").Columns.Add("c");
            ds.Tables[0].Rows.Add("v");
            ds.WriteXml(xml);
            File.WriteAllText(txt, "a;b,c\r\n1;2,3\r\n");
            try
            {
                IQConnection data = new IxmeVio.Net.Dataset.IxmeVio();
                // Filter 1 is chosen for the XML file, and the dialog's file name becomes the
                // whole ConnStr.
                AnswerFileDialog(xml, 1);
                Assert.True(data.PopupDlg(0));
                Assert.Equal(xml, data.ConnStr);
                data.Open();
                Assert.Equal("v", data.ExecuteToOneValue("select c from t"));

                IQConnection text = new IxmeVio.Net.Text.IxmeVio();
                // Filter 2 is chosen for text files and gives the ; split shown in ConnStr.
                AnswerFileDialog(txt, 2);
                Assert.True(text.PopupDlg(0));
                Assert.Equal("File=" + txt + ";Split=;|", text.ConnStr);
                // The header a;b,c is split only on ;, so b,c is one column and its value is
                // "2,3".
                Assert.Equal("2,3", text.Execute("").GetCollect("b,c"));
            }
            finally
            {
                File.Delete(xml);
                File.Delete(txt);
            }
        }
    }
}
