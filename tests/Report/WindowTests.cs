/*
 * Drives the exports that open windows and answers those windows from the test itself. Answer
 * polls the open forms with a WinForms timer and hands the matching one to a callback, while the
 * export runs a modal loop on the same thread. SaveAs builds on Answer to fill in and confirm the
 * save dialog, using Find to walk the dialog's control tree. The ListView test feeds the same
 * student data from several kinds of source and checks that each gives the same columns and rows.
 * The picture test captures the drawn report and checks where its dark pixels fall.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using IxmeVio.Net.CSCore;
using Xunit;

namespace BackEnd.Tests.Report
{
    // The report jobs that show a window (DISPLAY, Xvfb under tests/run.sh).
    [Collection("WinForms")]
    public class WindowTests
    {
        /// <summary>
        /// Its property names match the data column names, so a list of these can serve as a source
        /// that is mapped column by column.
        /// </summary>
        public class Student
        {
            public string studentid { get; set; }
            public string name { get; set; }
            public string classid { get; set; }
            public string score { get; set; }
        }

        /// <summary>
        /// Depth-first and lazy: each child is yielded before its own descendants, so controls
        /// nested in the dialog's panels are found too.
        /// </summary>
        private static IEnumerable<T> Find<T>(Control c) where T : Control
        {
            foreach (Control k in c.Controls)
            {
                if (k is T) yield return (T)k;
                foreach (T t in Find<T>(k)) yield return t;
            }
        }

        /// <summary>
        /// Runs act while a timer answers the window with that title when it shows.
        /// </summary>
        private static void Answer(string title, Action<Form> answer, Action act)
        {
            // A Windows Forms timer ticks on the message loop of this thread, so it fires only
            // while that thread pumps messages, as the modal dialog shown by act does.
            Timer timer = new Timer();
            // Polls every 200 ms until a visible window with the title appears.
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.Text == title && f.Visible)
                    {
                        // Stopped before answering, so a later tick cannot hand the same window to
                        // the callback a second time while it is being closed.
                        timer.Stop();
                        answer(f);
                        return;
                    }
            };
            timer.Start();
            act();
        }

        private static void SaveAs(string file, Action act)
        {
            Answer("Save As", dlg =>
            {
                // The exact type test skips ComboBox subclasses, so only a plain, editable
                // DropDown combo box receives the file name.
                foreach (ComboBox cb in Find<ComboBox>(dlg))
                    if (cb.GetType() == typeof(ComboBox) && cb.DropDownStyle == ComboBoxStyle.DropDown) cb.Text = file;
                // Clicking Save closes the dialog, and the export then goes on with the path that
                // was typed.
                foreach (Button b in Find<Button>(dlg))
                    if (b.Text == "Save") b.PerformClick();
            }, act);
        }

        [Fact]
        public void SaveFileDialogFormsWriteTheChosenFile()
        {
            string html = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".htm");
            // The overload without a path asks for one through a save dialog, which SaveAs fills
            // with the temporary name.
            SaveAs(html, () => new QHelper().ExportToHtml(ReportTests.Sample("notice.xml")));
            Assert.Contains("访客须知", File.ReadAllText(html));

            string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            SaveAs(text, () => new QHelper().ExportToText(ReportTests.Sample("notice.xml")));
            Assert.Equal("访客须知", File.ReadAllLines(text)[0]);
        }

        private static void AssertStudents(ListView view)
        {
            Assert.Equal(new[] { "学号", "姓名", "班级", "成绩" }, new[] { view.Columns[0].Text, view.Columns[1].Text, view.Columns[2].Text, view.Columns[3].Text });
            // The score column must come out right-aligned, unlike the text columns.
            Assert.Equal(HorizontalAlignment.Right, view.Columns[3].TextAlign);
            // No parameter is passed, so all four students of the sample are listed, in the data's
            // order.
            Assert.Equal(4, view.Items.Count);
            Assert.Equal("王五", view.Items[2].SubItems[1].Text);
            Assert.Equal("92.5", view.Items[0].SubItems[3].Text);
        }

        [Fact]
        public void ExportToListViewFromEachSource()
        {
            string xml = ReportTests.Sample("student.xml");
            DataSet set = new DataSet();
            set.ReadXml(ReportTests.Sample("school.xml"));
            ListView fromSet = new ListView();
            // A DataSet read from school.xml is the first source; its first table supplies the
            // rows.
            Assert.True(_ExportToList.ExportToListView(set, xml, fromSet));
            AssertStudents(fromSet);
            // A view with its own columns, in another order and one more: each value under its header.
            ListView own = new ListView();
            foreach (string c in new[] { "备注", "成绩", "学号", "姓名" }) own.Columns.Add(c);
            Assert.True(_ExportToList.ExportToListView(set, xml, own));
            // A header with no matching data column gets an empty cell; here that column is first,
            // so the item's own text is the empty one.
            Assert.Equal(new[] { "", "92.5", "S001", "张三" }, new[] { own.Items[0].Text, own.Items[0].SubItems[1].Text, own.Items[0].SubItems[2].Text, own.Items[0].SubItems[3].Text });

            ListView fromText = new ListView();
            // A text file of the same rows serves as a source too.
            Assert.True(_ExportToList.ExportToListView(ReportTests.Sample("student.txt"), xml, fromText));
            AssertStudents(fromText);

            // A ListView source: its column headers name the data columns.
            ListView source = new ListView();
            foreach (string c in new[] { "studentid", "name", "classid", "score" }) source.Columns.Add(c);
            List<Student> students = new List<Student>();
            foreach (DataRow r in set.Tables[0].Rows)
            {
                // score can be missing in the data, so it is read with as rather than a cast,
                // which gives null instead of throwing.
                students.Add(new Student { studentid = (string)r["studentid"], name = (string)r["name"], classid = (string)r["classid"], score = r["score"] as string });
                source.Items.Add(new ListViewItem(new[] { (string)r["studentid"], (string)r["name"], (string)r["classid"], r["score"] as string }));
            }
            ListView fromList = new ListView();
            Assert.True(_ExportToList.ExportToListView(source, xml, fromList));
            AssertStudents(fromList);

            ListView fromIList = new ListView();
            Assert.True(_ExportToList.ExportToListView(students, xml, fromIList));
            AssertStudents(fromIList);

            ListView fromHandle = new ListView();
            // The exporter receives the native window handle of the source ListView; reading
            // Handle creates that window if it does not exist yet.
            Assert.True(_ExportToList.ExportToListView(source.Handle, xml, fromHandle));
            AssertStudents(fromHandle);
        }

        [Fact]
        public void ExportToPictureShowsTheDrawnReport()
        {
            Bitmap shot = null;
            Answer("输出图片", form =>
            {
                // The picture box is the window's first control; its drawing is copied into a
                // bitmap before the form closes.
                _ExportPictureBox box = (_ExportPictureBox)form.Controls[0];
                shot = new Bitmap(box.Width, box.Height);
                box.DrawToBitmap(shot, new Rectangle(0, 0, box.Width, box.Height));
                // Closing the form ends its modal loop, so ExportToPicture returns and the test
                // goes on.
                form.Close();
            }, () => new QHelper().ExportToPicture(ReportTests.Sample("student.xml"), ReportTests.SchoolXml()));
            Assert.NotNull(shot);
            // Seven lines of 20 pixels (title, header, four rows, bottom): text above 140, white below.
            int dark = 0, below = 0;
            // Only the leftmost 360 pixel columns are sampled.
            for (int y = 0; y < shot.Height; y++)
                for (int x = 0; x < Math.Min(shot.Width, 360); x++)
                    if (shot.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        // Seven 20-pixel lines end the report at y 140, so any dark pixel from
                        // there down counts against the layout.
                        if (y < 140) dark++; else below++;
                    }
            Assert.True(dark > 200, "dark pixels: " + dark);
            Assert.Equal(0, below);
        }
    }
}
