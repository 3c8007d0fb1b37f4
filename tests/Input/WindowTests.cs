/*
 * Drives the data-entry windows of IxmeVio.Net.InputCS by clicking and typing into their own
 * controls. Run calls a method that blocks while showing a window, and a timer hands each visible
 * window to a queue of steps. Dialog steps match a window by caption, and ListForm steps match a
 * list window once its list reaches an expected state. A test's steps must be in the order its
 * windows appear, because the only step tried is the one at the head of the queue. The tests then
 * check the database, or what the window last returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxmeVio.Net.IData;
using IxmeVio.Net.InputCS;
using Xunit;

namespace BackEnd.Tests.Input
{
    // The WinForms data-entry jobs (IxmeVio.Net.InputCS) under Xvfb (DISPLAY) on
    // samples/input-student.xml, answered from a timer through the windows' own controls.
    [Collection("WinForms")]
    public class WindowTests
    {
        /// <summary>
        /// Calls show, while a timer gives the newest visible window to each step in turn until
        /// the step returns true. A step's clicks go through BeginInvoke, so that the windows they
        /// open get answered too. After an exception, or 30 s, it closes the windows, newest first,
        /// and the test fails.
        /// </summary>
        private static void Run(Action show, params Func<Form, bool>[] steps)
        {
            // Steps are taken in order. A step that returns false stays at the head and is tried
            // again on the next tick, so it waits for its window to appear.
            Queue<Func<Form, bool>> queue = new Queue<Func<Form, bool>>(steps);
            Exception error = null;
            int ticks = 0;
            // This is the WinForms timer, so ticks arrive through the UI thread's message loop.
            // Steps run only while show is pumping messages, for example inside a modal
            // ShowDialog.
            Timer t = new Timer();
            t.Interval = 100;
            t.Tick += (s, e) =>
            {
                // The last visible entry of OpenForms is taken as the newest window, so a dialog
                // opened over a list window is answered before the list.
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(k => k.Visible);
                if (f == null) return;
                // After a failure, each tick closes one window, newest first, until show's window
                // closes and show returns.
                if (error != null)
                {
                    f.Close();
                    return;
                }
                try
                {
                    // Ticks are counted only while a window is visible and steps remain, so 300
                    // ticks at 100 ms give the 30 s limit.
                    if (queue.Count > 0 && ++ticks > 300) throw new TimeoutException(queue.Count + " steps left");
                    if (queue.Count > 0 && queue.Peek()(f)) queue.Dequeue();
                }
                catch (Exception ex)
                {
                    // The exception is kept rather than thrown, because a throw inside Tick would
                    // escape into the message loop instead of reaching the test.
                    error = ex;
                }
            };
            t.Start();
            try
            {
                show();
            }
            finally
            {
                // The timer is stopped so it does not keep answering windows that later tests
                // open.
                t.Stop();
            }
            // The failure is rethrown on the test thread with the same message, and the original
            // is kept as the inner exception.
            if (error != null) throw new Exception(error.Message, error);
            // A non-empty queue means show returned before every step was answered.
            Assert.Empty(queue);
        }

        /// <summary>
        /// Walks the control tree depth first, yielding each control before its children, so
        /// controls nested in panels or layouts are found too.
        /// </summary>
        private static IEnumerable<Control> All(Control c)
        {
            foreach (Control k in c.Controls)
            {
                yield return k;
                foreach (Control g in All(k)) yield return g;
            }
        }

        private static T Find<T>(Form f, string name) where T : Control
        {
            // Matches either Name or Text, so a field is found by its field name and a button by
            // its caption. First throws when nothing matches, and Run records that as the step's
            // failure.
            return All(f).OfType<T>().First(c => c.Name == name || c.Text == name);
        }

        private static void Click(Form f, string text)
        {
            Button b = Find<Button>(f, text);
            // Queued with BeginInvoke so the step returns true and is dequeued before the click
            // runs. A modal window the click opens is then handed to the next step, not to this
            // one again.
            f.BeginInvoke((Action)b.PerformClick);
        }

        private static void Tool(Form f, string text)
        {
            // Searches the items of every ToolStrip on the window by their text. The click is
            // queued for the same reason as in Click.
            ToolStripItem b = All(f).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).First(i => i.Text == text);
            f.BeginInvoke((Action)b.PerformClick);
        }

        private static ListView List(Form f)
        {
            return All(f).OfType<DatasListView>().First();
        }

        private static Func<Form, bool> Dialog(string caption, Action<Form> act)
        {
            return f =>
            {
                if (f.Text != caption) return false;
                act(f);
                return true;
            };
        }

        private static Func<Form, bool> ListForm(Func<ListView, bool> ready, Action<Form, ListView> act)
        {
            return f =>
            {
                // Edit windows and windows without a DatasListView are skipped. The ready check
                // then lets the step wait until the list shows the result of the previous step,
                // such as a new row count.
                if (f is DataEditForm || All(f).OfType<DatasListView>().Count() == 0) return false;
                ListView lv = List(f);
                if (!ready(lv)) return false;
                act(f, lv);
                return true;
            };
        }

        /// <summary>
        /// Answers the delete confirmation by clicking its Yes button. It is shared by every delete
        /// in the tests.
        /// </summary>
        private static readonly Func<Form, bool> Yes = Dialog("删除确认", f => Click(f, "Yes"));

        private static void Pick(ListView lv, int index)
        {
            // Clears the selection first so that exactly the one item at index is selected for the
            // following toolbar action.
            lv.SelectedItems.Clear();
            lv.Items[index].Selected = true;
        }

        [Fact]
        public void ShowAppendFrmAddsARecordWithTheDefaults()
        {
            // The window is captured inside the step so that its DialogResult can be checked after
            // ShowAppendFrm returns.
            Form shown = null;
            Run(() => new IxmeVio.Net.InputCS.QHelper().ShowAppendFrm(InputTests.Template),
                Dialog("添加学生", f =>
                {
                    shown = f;
                    // The empty add form already shows the template's default values for these two
                    // fields.
                    Assert.Equal("男", Find<ComboBox>(f, "sex").Text);
                    Assert.Equal("一年级一班", Find<ComboBox>(f, "classid").Text);
                    Find<TextBox>(f, "studentid").Text = "S005";
                    Find<TextBox>(f, "name").Text = "赵六";
                    Click(f, "确定");
                }));
            Assert.Equal(DialogResult.OK, shown.DialogResult);
        }

        [Fact]
        public void DataEditFormEditsOneRecordWithTextDateAndDictionaryFields()
        {
            IQConnection conn = InputTests.Students();
            ListViewItem item = new ListViewItem("S001");
            // The Tag maps the key field to its value, and the form loads record S001 from conn
            // through that key.
            item.Tag = new Dictionary<string, string> { { "studentid", "S001" } };
            DataEditForm form = new DataEditForm(item, InputTests.Template, conn);
            Run(() => form.ShowDialog(),
                Dialog("修改学生", f =>
                {
                    Assert.Equal("张三", Find<TextBox>(f, "name").Text);
                    Assert.Equal(new DateTime(2010, 3, 15), Find<DateTimePicker>(f, "birthday").Value);
                    Assert.Equal("男", Find<ComboBox>(f, "sex").Text);
                    ComboBox cls = Find<ComboBox>(f, "classid");
                    Assert.Equal("一年级一班", cls.Text);
                    // The class is chosen by its display text. The row check below shows the value
                    // 2 being stored for it.
                    cls.SelectedItem = "一年级二班";
                    Find<TextBox>(f, "name").Text = "张三丰";
                    Click(f, "确定");
                }));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal("张三丰", InputTests.FirstStudent(conn, "name"));
            Assert.Equal(2, InputTests.FirstStudent(conn, "classid"));
        }

        [Fact]
        public void ShowListFrmListsAddsModifiesViewsDeletesAndRefreshes()
        {
            IQConnection db = DatabaseTests.School();
            // Two records are seeded so the list starts with W001 and W002.
            DatabaseTests.Seed(db, "W001", "W002");
            int asked = 0;
            Run(() => new IxmeVio.Net.InputCS.QHelper().ShowListFrm(DatabaseTests.Template("W")),
                ListForm(lv => lv.Items.Count == 2, (f, lv) =>
                {
                    Assert.Equal(new[] { "学号", "姓名", "班级" }, lv.Columns.Cast<ColumnHeader>().Select(c => c.Text));
                    // The class column shows the stored value 3, not a display name.
                    Assert.Equal(new[] { "W001", "学生W001", "3" }, lv.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                    // The toolbar's blank placeholders are transparent.
                    Assert.All(All(f).OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>(), i => Assert.Equal(0, ((Bitmap)i.Image).GetPixel(8, 8).A));
                    // A BeforeListViewDel handler cancels the first delete.
                    All(f).OfType<DatasEditControl>().Single().InputInfo.BeforeListViewDel += (s, e) => e.__cancel = ++asked == 1;
                    Tool(f, "新增");
                }),
                Dialog("添加学生", f =>
                {
                    Find<TextBox>(f, "studentid").Text = "W003";
                    Find<TextBox>(f, "name").Text = "赵六";
                    Click(f, "确定");
                }),
                ListForm(lv => lv.Items.Count == 3, (f, lv) =>
                {
                    // The newly added record appears first in the list, which moves W001 to index
                    // 1.
                    Assert.Equal(new[] { "W003", "赵六", "3" }, lv.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                    Pick(lv, 1);
                    Tool(f, "修改");
                }),
                Dialog("修改学生", f =>
                {
                    Assert.Equal("学生W001", Find<TextBox>(f, "name").Text);
                    Find<TextBox>(f, "name").Text = "张三丰";
                    Click(f, "确定");
                }),
                ListForm(lv => lv.Items[1].SubItems[1].Text == "张三丰", (f, lv) =>
                {
                    Assert.Equal("张三丰", DatabaseTests.Name(db, "W001"));
                    // OnMouseDoubleClick is protected, so it is reached through reflection to
                    // raise a double click on the list.
                    MethodInfo dbl = typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
                    f.BeginInvoke((Action)(() => dbl.Invoke(lv, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) })));
                }),
                Dialog("修改学生", f =>
                {
                    Assert.Equal("张三丰", Find<TextBox>(f, "name").Text);
                    // A window opened by double click is view-only: it has no 确定 button, so it is
                    // left through 取消.
                    Assert.DoesNotContain(All(f), c => c.Text == "确定");
                    Click(f, "取消");
                }),
                ListForm(lv => true, (f, lv) => Tool(f, "删除")),
                Yes,
                ListForm(lv => asked == 1, (f, lv) =>
                {
                    Assert.Equal(3, lv.Items.Count);
                    Assert.Equal("张三丰", DatabaseTests.Name(db, "W001"));
                    // The second delete makes asked 2, so the handler no longer cancels it.
                    Tool(f, "删除");
                }),
                Yes,
                ListForm(lv => lv.Items.Count == 2, (f, lv) =>
                {
                    Assert.Null(DatabaseTests.Name(db, "W001"));
                    // After the refresh, the list is read back from the database: W002 comes
                    // first, then W003.
                    Tool(f, "刷新");
                }),
                ListForm(lv => lv.Items.Count == 2 && lv.Items[0].Text == "W002", (f, lv) =>
                {
                    Assert.Equal("W003", lv.Items[1].Text);
                    f.Close();
                }));
            // The seeded and added W records are removed so later tests start without them.
            db.ExecuteNonQuery("delete from student where studentid like 'W%'");
        }

        [Fact]
        public void DatasEditControlKeepsTheChangesUntilDataSave()
        {
            IQConnection db = DatabaseTests.School();
            DatabaseTests.Seed(db, "D001", "D002", "D003");
            Form form = new Form();
            DatasEditControl ctl = new DatasEditControl();
            ctl.Dock = DockStyle.Fill;
            form.Controls.Add(ctl);
            // Without the class's default, an added record has no old values; a second show field
            // captioned 姓名 gets no column.
            ctl.LoadFromXML(DatabaseTests.Template("D").Replace(" Default=\"3\" DefaultTm=\"1\"", "").Replace("<Show Caption=\"班级\"", "<Show Caption=\"姓名\" Field=\"sex\" /><Show Caption=\"班级\""), db);
            // After this call, the edits below stay in the control until DataSave. The database
            // checks before DataSave show that nothing was written yet.
            ctl.SaveeAtLast();
            // The field starts at None, so the later assertions prove that AfterListViewAppend
            // fired with the Append change.
            enumListViewDataChangeType appended = enumListViewDataChangeType.enumDataChangeNone;
            ctl.InputInfo.AfterListViewAppend += (s, e) => appended = e.__change;
            Run(() => form.ShowDialog(),
                ListForm(lv => lv.Items.Count == 3, (f, lv) =>
                {
                    Assert.Equal(new[] { "D001", "学生D001", "3" }, lv.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                    Pick(lv, 0);
                    Tool(f, "修改");
                }),
                Dialog("修改学生", f =>
                {
                    Find<TextBox>(f, "name").Text = "张三丰";
                    Click(f, "确定");
                }),
                ListForm(lv => lv.Items[0].SubItems[1].Text == "张三丰", (f, lv) =>
                {
                    Assert.Equal("3", lv.Items[0].SubItems[2].Text);
                    Tool(f, "新增");
                }),
                Dialog("添加学生", f =>
                {
                    Find<TextBox>(f, "studentid").Text = "D004";
                    Find<TextBox>(f, "name").Text = "赵六";
                    Find<ComboBox>(f, "classid").SelectedItem = "一年级三班";
                    Click(f, "确定");
                }),
                ListForm(lv => lv.Items.Count == 4, (f, lv) =>
                {
                    Assert.Equal(enumListViewDataChangeType.enumDataChangeAppend, appended);
                    Assert.NotEqual(enumListViewDataChangeType.enumDataChangeNone, appended);
                    Pick(lv, 2);
                    Tool(f, "修改");
                }),
                Dialog("修改学生", f =>
                {
                    Find<TextBox>(f, "name").Text = "李四光";
                    Click(f, "确定");
                }),
                ListForm(lv => lv.Items[2].SubItems[1].Text == "李四光", (f, lv) => Tool(f, "删除")),
                Yes,
                ListForm(lv => lv.Items.Count == 3, (f, lv) =>
                {
                    // After the first delete the list reads D004, D001 and D003, so index 2 is
                    // D003.
                    Pick(lv, 2);
                    Tool(f, "删除");
                }),
                Yes,
                ListForm(lv => lv.Items.Count == 2, (f, lv) =>
                {
                    Assert.Equal(new[] { "D004", "D001" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));
                    Assert.Equal("学生D001", DatabaseTests.Name(db, "D001"));
                    Assert.NotNull(DatabaseTests.Name(db, "D003"));
                    // A change that fails (D004 taken meanwhile) stays with the ones after it for the next save.
                    DatabaseTests.Seed(db, "D004");
                    // The save fails on D004. The D001 edit is still written, so changes made
                    // before the failing append are applied.
                    Assert.False(ctl.DataSave(false));
                    Assert.Equal("张三丰", DatabaseTests.Name(db, "D001"));
                    db.ExecuteNonQuery("delete from student where studentid = 'D004'");
                    // With the conflicting row gone, the save succeeds. It inserts D004 with the
                    // stored class 3 and deletes D002 and D003.
                    Assert.True(ctl.DataSave(false));
                    Assert.Equal("张三丰", DatabaseTests.Name(db, "D001"));
                    Assert.Equal(3, Convert.ToInt32(db.ExecuteToOneValue("select classid from student where studentid = 'D004' and name = '赵六'")));
                    Assert.Null(DatabaseTests.Name(db, "D002"));
                    Assert.Null(DatabaseTests.Name(db, "D003"));
                    f.Close();
                }));
            db.ExecuteNonQuery("delete from student where studentid like 'D%'");
        }

        [Fact]
        public void EditViewLoadLaysTheFieldsOutOnTheTemplatesLines()
        {
            InputHelper h = new InputHelper();
            h.ReadFromXML(InputTests.Template, InputTests.Students());
            Panel parent = new Panel();
            TableLayoutPanel layout = new TableLayoutPanel();
            h.EditViewLoad(null, parent, layout, true);
            // The heights are scaled by 200 for the comparison: six field rows of 0.14 and a
            // button row of 0.16, which add up to 1.0. The widths, scaled by 250, are 0.28 for
            // labels and 0.72 for inputs.
            Assert.Equal(new[] { 28f, 28, 28, 28, 28, 28, 32 }, layout.RowStyles.Cast<RowStyle>().Select(r => r.Height * 200));
            Assert.Equal(new[] { 70f, 180 }, layout.ColumnStyles.Cast<ColumnStyle>().Select(c => c.Width * 250));
            Assert.Equal(6, h.FieldDisplays.Count);
            Control name = layout.Controls.Find("name", true)[0];
            // Labels sit in column 0 and inputs in column 1, one field per row, so name, the
            // second field, is at (1, 1).
            Assert.Equal(new TableLayoutPanelCellPosition(1, 1), layout.GetPositionFromControl(name));
            Control label = layout.Controls.Cast<Control>().First(c => c.Text == "学号");
            Assert.Equal(new TableLayoutPanelCellPosition(0, 0), layout.GetPositionFromControl(label));
            // The last row, row 6, holds only the 取消 button, with no 确定 button.
            Assert.Equal(new TableLayoutPanelCellPosition(1, 6), layout.GetPositionFromControl(layout.Controls.Cast<Control>().First(c => c.Text == "取消")));
            Assert.DoesNotContain(layout.Controls.Cast<Control>(), c => c.Text == "确定");
        }
    }
}
