/*
 * Drives the portal's input page over HTTP through SiteClient. It signs in, scrapes image-button
 * names and postback targets from the returned HTML with regular expressions, and posts the form
 * back to list, add, modify, view, delete, sort, page, pick a date and upload a file. Db opens a
 * new connection to the school database for every query, both to arrange rows before a test and to
 * confirm afterwards what the page saved. Every helper that posts reads the current page from
 * site.Html, so calls must follow the page's own order: open the list, click a button, then fill
 * the form that click returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using IxmeVio.Net.Dataset;
using Xunit;

namespace BackEnd.Tests.Portal
{
    // The portal's input page QInput.aspx (InputControl of the web library) with the page entries of
    // portal/QProtel.config: students1 (samples/input-school.xml, classid=1) and lessons
    // (samples/input-lesson.xml: table lesson of samples/school.sql, 20 rows, a date and a file
    // field), made by the QReport.Input stand-in in portal/bin on the SQL Server stand-in.
    public class InputPageTests
    {
        /// <summary>
        /// Signs in with the managing account and loads the lessons entry, leaving its list in
        /// site.Html for the next postback to read.
        /// </summary>
        private static SiteClient OpenLessons()
        {
            SiteClient site = PortalTests.SignIn("admin", "admin123");
            site.Get("QInput.aspx?id=lessons");
            return site;
        }

        /// <summary>
        /// WebForms takes an image-button click as the name.x and name.y coordinate fields; any
        /// values work, and the rest of the form comes from the hidden fields of the page last
        /// read.
        /// </summary>
        private static string Click(SiteClient site, string name)
        {
            return site.PostBack(new Dictionary<string, string> { { name + ".x", "1" }, { name + ".y", "1" } });
        }

        /// <summary>
        /// Imitates a __doPostBack link: the server raises the event of the control named by
        /// target, with argument as the event argument.
        /// </summary>
        private static string PostBackEvent(SiteClient site, string target, string argument)
        {
            return site.PostBack(new Dictionary<string, string> { { "__EVENTTARGET", target }, { "__EVENTARGUMENT", argument } });
        }

        // The name of an image button: the control's own (AddBtn, OK, Return) or, with a lesson id,
        // that row's (View, Modify, Delete).
        private static string Button(string html, string kind, int lessonid = 0)
        {
            // With a lesson id, the pattern first anchors on that id's cell, and the lazy
            // Singleline .*? then takes the first button of that kind after it, which is that
            // row's button. With 0 it takes the first such button on the page. With no match the
            // result is "".
            string row = lessonid == 0 ? "" : "<td>" + lessonid + "</td>.*?";
            return Regex.Match(html, row + "name=\"([^\"]*\\$" + kind + ")\"", RegexOptions.Singleline).Groups[1].Value;
        }

        // The target of a link that posts back, by its text (a column header, a page number).
        private static string LinkTarget(string html, string text)
        {
            // Matches the HTML-encoded __doPostBack('target','') of an anchor whose text is
            // exactly text, optionally followed by one character in parentheses. A sorted header
            // such as 编号(↓) therefore still matches 编号. Regex.Escape keeps text literal.
            return Regex.Match(html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">" + Regex.Escape(text) + "(?:\\(.\\))?<").Groups[1].Value;
        }

        private static List<int> ListedIds(string html)
        {
            // Takes the first cell of every grid item and alternate row, in page order; header and
            // pager rows have other classes and are skipped. int.Parse needs that cell to be
            // digits, which holds for the lessons list.
            return Regex.Matches(html, "<tr class=\"QGrid(?:Item|Alternate)\">\\s*<td>(\\d+)</td>").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
        }

        /// <summary>
        /// Returns the query's single value. The tests expect null when no row matches.
        /// </summary>
        private static object Db(string sql)
        {
            IxmeVioDB db = new IxmeVioDB();
            db.OpenSqlDB("127.0.0.1," + Settings.SqlPort, "sa", "sa", "school");
            return db.ExecuteToOneValue(sql);
        }

        /// <summary>
        /// Fills the add or modify form now in site.Html and clicks its OK button. The dictionary
        /// is built, reading the OK name from that form, before PostBack replaces site.Html.
        /// material defaults to "" so the file field posts empty.
        /// </summary>
        private static string Form(SiteClient site, int lessonid, string title, string date, string material = "")
        {
            return site.PostBack(new Dictionary<string, string> {
                { "lessonid", lessonid.ToString() }, { "title", title }, { "lessondate", date }, { "material", material },
                { Button(site.Html, "OK") + ".x", "1" }, { Button(site.Html, "OK") + ".y", "1" } });
        }

        [Fact]
        public void ListShowsThePageEntrysRecordsWithTheirButtons()
        {
            // students1 is filtered to classid 1, so two students of that class show and a student
            // of another class does not.
            using (SiteClient site = PortalTests.SignIn("admin", "admin123"))
            {
                string html = site.Get("QInput.aspx?id=students1");
                Assert.Contains("<td>S001</td><td>张三</td>", html);
                Assert.Contains("<td>S002</td><td>李四</td>", html);
                Assert.DoesNotContain("王五", html);
                // The add button's picture comes from the page itself through the
                // InputControlResource query, which the next test fetches.
                Assert.Contains("InputControlResource=images%2fadd.gif", html);
                // A lesson id of 0 means the first Modify button anywhere, proving the rows carry
                // their buttons.
                Assert.NotEqual("", Button(html, "Modify", 0));
                Assert.Contains("<LINK href='html/QTable.css'", html);
            }
        }

        [Fact]
        public void ControlImageIsWrittenByThePage()
        {
            using (SiteClient site = PortalTests.SignIn("admin", "admin123"))
            {
                // The resource query is answered with raw image bytes, not a page, so GetResponse
                // is used instead of Get.
                System.Net.Http.HttpResponseMessage image = site.GetResponse("QInput.aspx?id=lessons&InputControlResource=images%2fadd.gif");
                Assert.Equal("image/gif", image.Content.Headers.ContentType.MediaType);
                Assert.Equal("GIF8", Encoding.ASCII.GetString(image.Content.ReadAsByteArrayAsync().Result, 0, 4));
            }
        }

        [Fact]
        public void AddedRecordIsInTheListAndTheDatabase()
        {
            // Removes a row 101 left by an earlier run so the add does not hit an existing key.
            Db("delete from lesson where lessonid = 101");
            using (SiteClient site = OpenLessons())
            {
                // title is nvarchar(50): the page checks 50 characters, the save refuses 51.
                Assert.Contains("id=\"title\" type=\"text\" value=\"\" onchange=\"javascript:checkStr(this.value,50)\"", Click(site, Button(site.Html, "AddBtn")));
                // checkNum warns unless its pattern's match covers the whole value.
                Assert.Contains("onchange=\"javascript:checkNum(this.value)\"", site.Html);
                // The page's checkNum pattern is taken from its script and run with .NET's Regex,
                // requiring the match to start at 0 and cover the whole value. For "1a5" the match
                // is "1" at index 0 with length 1, not 3, so it fails.
                string number = Regex.Match(site.Html, "var pt=/(.*)/;").Groups[1].Value;
                Func<string, bool> passes = v => { Match m = Regex.Match(v, number); return m.Index == 0 && m.Length == v.Length; };
                Assert.True(passes("12") && passes("1.5") && passes("-3"));
                Assert.False(passes("1a5"));
                // 51 characters are one over the 50 limit, so the save reports the title as too
                // long and the next line shows no row was written.
                Assert.Contains("title---文本超长", Form(site, 101, new string('课', 51), "2026-10-01"));
                Assert.Null(Db("select title from lesson where lessonid = 101"));
                Assert.Contains("添加记录成功", Form(site, 101, "新课", "2026-10-01"));
                // After a successful add the page stays on the form; Return goes back to the list.
                string html = Click(site, Button(site.Html, "Return"));
                // The new row comes last; sorted by 编号 twice (descending) it is first.
                html = PostBackEvent(site, LinkTarget(html, "编号"), "");
                html = PostBackEvent(site, LinkTarget(html, "编号"), "");
                Assert.Equal(101, ListedIds(html)[0]);
                Assert.Contains("<td>101</td><td>新课</td>", html);
            }
            Assert.Equal("新课", Db("select title from lesson where lessonid = 101"));
            // The date posted as text comes back from the column as a DateTime equal to the one
            // entered.
            Assert.Equal(new DateTime(2026, 10, 1), Db("select lessondate from lesson where lessonid = 101"));
        }

        [Fact]
        public void ModifiedRecordIsInTheListAndTheDatabase()
        {
            using (SiteClient site = OpenLessons())
            {
                // Row 3's Modify opens the form with the title input already filled.
                string html = Click(site, Button(site.Html, "Modify", 3));
                Assert.Contains("name=\"title\" id=\"title\" type=\"text\" value=\"", html);
                // Unlike an add, a modify returns straight to the list, so the changed row is
                // checked in the same response.
                html = Form(site, 3, "第三课", "2026-09-03");
                Assert.Contains("<td>3</td><td>第三课</td>", html);
            }
            Assert.Equal("第三课", Db("select title from lesson where lessonid = 3"));
        }

        [Fact]
        public void ViewShowsTheRecordWithoutInputs()
        {
            using (SiteClient site = OpenLessons())
            {
                // View on row 2 shows the title as a plain cell with no input named title.
                string html = Click(site, Button(site.Html, "View", 2));
                Assert.Contains(">第2课</td>", html);
                Assert.DoesNotContain("name=\"title\"", html);
                html = Click(site, Button(html, "Return"));
                Assert.Contains("<td>2</td><td>第2课</td>", html);
            }
        }

        [Fact]
        public void DeletedRecordLeavesTheListAndTheDatabase()
        {
            using (SiteClient site = OpenLessons())
            {
                // Takes the last id on the first page, so the deleted row depends on what the
                // table holds at that moment.
                int last = ListedIds(site.Html).Last();
                string html = Click(site, Button(site.Html, "Delete", last));
                Assert.DoesNotContain("<td>" + last + "</td>", html);
                // The list still renders with row 1 after the delete.
                Assert.Contains("<td>1</td>", html);
                Assert.Null(Db("select title from lesson where lessonid = " + last));
            }
        }

        [Fact]
        public void HeaderSortsAndPagerPages()
        {
            using (SiteClient site = OpenLessons())
            {
                // The first page shows 15 rows, so the table's rows spread over more than one
                // page.
                Assert.Equal(15, ListedIds(site.Html).Count);
                string html = PostBackEvent(site, LinkTarget(site.Html, "编号"), "");
                Assert.Contains(">编号(↓)</a>", html);
                html = PostBackEvent(site, LinkTarget(html, "编号"), "");
                Assert.Contains(">编号(↑)</a>", html);
                List<int> ids = ListedIds(html);
                // The second click reverses to descending, so the ids must already be in falling
                // order.
                Assert.Equal(ids.OrderByDescending(i => i), ids);

                html = PostBackEvent(site, LinkTarget(html, "2"), "");
                // The current page number is shown as a span, not a link.
                Assert.Contains("<span>2</span>", html);
                List<int> page2 = ListedIds(html);
                Assert.NotEmpty(page2);
                // In a descending sort, page 2 holds only smaller ids than page 1; with 20 rows,
                // page 1 is 20 down to 6 and page 2 is 5 down to 1.
                Assert.True(page2.Max() < ids.Min());
            }
            using (SiteClient site = OpenLessons())
            {
                // description (d1..d20) sorts down on the second click too, though its name contains "desc".
                PostBackEvent(site, LinkTarget(site.Html, "说明"), "");
                string html = PostBackEvent(site, LinkTarget(site.Html, "说明"), "");
                Assert.Contains(">说明(↑)</a>", html);
                List<int> ids = ListedIds(html);
                // Descriptions sort as text in ordinal order, so descending puts d9 before d20 and
                // d20 before d2; the expected order is built the same way from the ids.
                Assert.Equal(ids.OrderByDescending(i => "d" + i, StringComparer.Ordinal), ids);
            }
            // A dictionary column keeps its texts, sorted either way.
            using (SiteClient site = PortalTests.SignIn("admin", "admin123"))
            {
                string html = site.Get("QInput.aspx?id=students1");
                html = PostBackEvent(site, LinkTarget(html, "班级"), "");
                // The class column shows the dictionary text, with the stored classid in the title
                // attribute.
                Assert.Contains("<td title=\"1\">一年级一班</td>", html);
                html = PostBackEvent(site, LinkTarget(html, "班级"), "");
                Assert.Contains(">班级(↑)</a>", html);
                Assert.Contains("<td title=\"1\">一年级一班</td>", html);
            }
        }

        [Fact]
        public void DatePickerHandsTheChosenDateBack()
        {
            using (SiteClient site = OpenLessons())
            {
                string form = Click(site, Button(site.Html, "AddBtn"));
                Assert.Contains("onclick=\"javascript:selectTime(&#39;lessondate&#39;)\"", form);
                // The popup URL is the one the page's script passes to window.open.
                // InputControlState=datetime makes the same page render the calendar.
                string url = Regex.Match(form, "window.open\\('([^']*InputControlState=datetime)'").Groups[1].Value;

                string html = site.Get(url);
                // The calendar's box starts at today's date, formatted yyyy-MM-dd.
                Assert.Contains("value=\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"", html);
                // Finds the calendar day link whose text is 15 and captures the control name and
                // its numeric postback argument.
                Match day = Regex.Match(html, "__doPostBack\\('([^']*Calendar)','(\\d+)'\\)[^>]*>15<");
                html = PostBackEvent(site, day.Groups[1].Value, day.Groups[2].Value);
                // The argument counts days from a fixed base date that falls on the first of a
                // month, so an argument of 14 gives day 15. The test adds it the same way and
                // checks for day 15.
                string chosen = new DateTime(2000, 1, 1).AddDays(int.Parse(day.Groups[2].Value)).ToString("yyyy-MM-dd");
                Assert.EndsWith("-15", chosen);
                // After the pick, the popup's text box holds the chosen date. Its id is what
                // returnValue reads to hand the date to the opener's field named by window.name.
                string box = Regex.Match(html, "<input type=\"text\" value=\"" + chosen + "\" name=\"[^\"]*\" id=\"([^\"]*)\"").Groups[1].Value;
                Assert.NotEqual("", box);
                Assert.Contains("returnValue(" + box + ".value);", html);
                Assert.Contains("var obj=window.opener.document.getElementById(window.name);", html);
                Assert.DoesNotContain("TreeView", html);
            }
        }

        [Fact]
        public void UploadSavesTheFileAndHandsItsLinkBack()
        {
            using (SiteClient site = OpenLessons())
            {
                // The material field is a hidden input filled by the selectDoc popup, not typed.
                string form = Click(site, Button(site.Html, "AddBtn"));
                Assert.Contains("onclick=\"javascript:selectDoc(&#39;material&#39;)\"", form);
                Assert.Contains("<input name=\"material\" id=\"material\" type=\"hidden\"", form);
                string url = Regex.Match(form, "window.open\\('([^']*InputControlState=upload)'").Groups[1].Value;

                string html = site.Get(url);
                // The popup's file input has a name ending in $File, and its Submit image button
                // is found with Button.
                string file = Regex.Match(html, "<input[^>]*name=\"([^\"]*\\$File)\"").Groups[1].Value;
                string submit = Button(html, "Submit");
                html = site.PostBack(new Dictionary<string, string> { { submit + ".x", "1" }, { submit + ".y", "1" } },
                    file, "notes.txt", Encoding.UTF8.GetBytes("lesson notes"));

                // The response script hands the saved path, uploadFiles/ then a dash-and-digit
                // folder, a number, and the file name, to the opener's addLinkToParent and closes
                // the window. The next line fetches that path and gets back the posted bytes.
                Match link = Regex.Match(html, "window.opener.addLinkToParent\\(window.opener.document.getElementById\\(window.name\\),\"(uploadFiles/[0-9-]+/\\d+/notes.txt)\",\"notes.txt\"\\);}window.close\\(\\);");
                Assert.True(link.Success, html);
                Assert.Equal("lesson notes", site.GetResponse(link.Groups[1].Value).Content.ReadAsStringAsync().Result);

                // The field's link (the popup's addLinkToParent) saves with the record.
                string a = "<a target='_blank' href='" + link.Groups[1].Value + "' title='notes.txt'>notes.txt</a>";
                Db("delete from lesson where lessonid = 102");
                // The list is reloaded because site.Html now holds the upload popup, and the
                // AddBtn name must come from the list.
                site.Get("QInput.aspx?id=lessons");
                Click(site, Button(site.Html, "AddBtn"));
                Assert.Contains("添加记录成功", Form(site, 102, "资料课", "2026-10-02", a));
                html = Click(site, Button(site.Html, "Return"));
                html = PostBackEvent(site, LinkTarget(html, "编号"), "");
                html = PostBackEvent(site, LinkTarget(html, "编号"), "");
                Assert.Contains("<td>102</td><td>资料课</td>", html);
                // The link is stored exactly as posted and written into the cell as markup, not
                // encoded.
                Assert.Contains("<td>" + a + "</td>", html);
                Assert.Equal(a, Db("select material from lesson where lessonid = 102"));
            }
        }
    }
}
