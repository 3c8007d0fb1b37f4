/*
 * Uses SiteClient without signing in to test the sample input site. InputList.aspx lists the
 * templates, and each edit button opens WebForm1.aspx on the chosen template, where the tests add,
 * modify, view and delete students and check each change in the list and in the school database.
 * Each change test first adds its own student with its own Q id through Add, so it does not depend
 * on rows from other tests. Click finds buttons by the end of their name, optionally within the
 * grid row of a given id. AssertResourcesLoad fails if any stylesheet, script or picture the page
 * names does not load.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using BackEnd.Tests.Portal;
using IxmeVio.Net.Dataset;
using Xunit;

namespace BackEnd.Tests.QInputSite
{
    // The sample input site served by tests/run.sh (QInput on QINPUT_PORT): InputList.aspx with
    // list.xml (student.xml, class.xml), WebForm1.aspx with the web data entry on the chosen
    // template, both templates on the SQL Server stand-in's school database.
    public class QInputSiteTests
    {
        /// <summary>
        /// Opens a new connection on every call.
        /// </summary>
        private static IxmeVioDB School()
        {
            IxmeVioDB db = new IxmeVioDB();
            db.OpenSqlDB("127.0.0.1," + Settings.SqlPort, "sa", "sa", "school");
            return db;
        }

        // Posts the page back, with fields, as a click on the image button whose name ends with
        // name; with row, the button of the grid row whose first cell is row.
        private static string Click(SiteClient site, string name, string row = null, Dictionary<string, string> fields = null)
        {
            // With row, the search is narrowed to the text from that row's first cell up to its
            // closing tag; ((?!</tr>).)* stops before </tr>, so the button found belongs to that
            // row.
            string html = row == null ? site.Html : Regex.Match(site.Html, "<tr[^>]*>\\s*<td>" + row + "</td>((?!</tr>).)*", RegexOptions.Singleline).Value;
            // The name is matched as the end of the full name, so $AddBtn finds the control
            // whatever prefix its containers add.
            string button = Regex.Match(html, "<input type=\"image\" name=\"([^\"]*" + Regex.Escape(name) + ")\"").Groups[1].Value;
            // If no button matched, the failure message shows the whole page.
            Assert.True(button != "", site.Html);
            // A dictionary passed by the caller gains the .x and .y entries.
            fields = fields ?? new Dictionary<string, string>();
            fields[button + ".x"] = "1";
            fields[button + ".y"] = "1";
            return site.PostBack(fields);
        }

        // Every stylesheet, script and picture the page names loads.
        private static void AssertResourcesLoad(SiteClient site)
        {
            // The attribute must follow a space, and input is included for image buttons' src.
            // URLs are HTML-decoded because an & in a query is written as &amp;.
            foreach (Match m in Regex.Matches(site.Html, "<(?:link|script|img|input)[^>]*? (?:href|src)=['\"]([^'\"]+)", RegexOptions.IgnoreCase))
                Assert.True(site.GetResponse(WebUtility.HtmlDecode(m.Groups[1].Value)).IsSuccessStatusCode, m.Value);
        }

        // Adds a student of class 3 on WebForm1's add form, then goes back to the list.
        private static void Add(SiteClient site, string id, string name)
        {
            // WebForm1 with no template chosen works on student.xml, the template Add needs.
            site.Get("WebForm1.aspx");
            Click(site, "$AddBtn");
            AssertResourcesLoad(site);
            // Class 3 is listed as its dictionary text, which AddedRecordIsListedAndStored checks.
            Click(site, "$OK", null, new Dictionary<string, string> { { "studentid", id }, { "name", name }, { "sex", "男" }, { "classid", "3" } });
            Assert.Contains("添加记录成功", site.Html);
            // Return leaves site.Html on the list, where callers look for the new row.
            Click(site, "$Return");
        }

        [Fact]
        public void InputListShowsOneRowPerTemplateWithItsNameFileAndEditButton()
        {
            using (SiteClient site = new SiteClient(Settings.QInputUrl))
            {
                string html = site.Get("InputList.aspx");
                Assert.Contains("<td><span>学生</span></td><td><span>student.xml</span></td><td><input type=\"image\" name=\"student.xml\" id=\"student.xml\" src=\"images/edit.gif\" /></td>", html);
                Assert.Contains("<td><span>班级</span></td><td><span>class.xml</span></td><td><input type=\"image\" name=\"class.xml\" id=\"class.xml\" src=\"images/edit.gif\" /></td>", html);
                // One header row and two template rows make three <tr tags.
                Assert.Equal(3, Regex.Matches(html, "<tr").Count);
                AssertResourcesLoad(site);
            }
        }

        [Fact]
        public void TemplateButtonOpensWebForm1OnThatTemplatesRecords()
        {
            using (SiteClient site = new SiteClient(Settings.QInputUrl))
            {
                site.Get("InputList.aspx");
                // Each template's edit button is named by its file name.
                Click(site, "class.xml");
                Assert.Equal("/WebForm1.aspx", site.Url.AbsolutePath);
                Assert.Contains(">王老师<", site.Html);
                Assert.DoesNotContain(">张三<", site.Html);
            }
        }

        [Fact]
        public void WithNoChoiceWebForm1ShowsStudentXmlRecords()
        {
            using (SiteClient site = new SiteClient(Settings.QInputUrl))
            {
                string html = site.Get("WebForm1.aspx");
                Assert.Contains(">张三<", html);
                Assert.Contains(">Mary Smith<", html);
                Assert.DoesNotContain(">王老师<", html);
                AssertResourcesLoad(site);
            }
        }

        [Fact]
        public void AddedRecordIsListedAndStored()
        {
            using (SiteClient site = new SiteClient(Settings.QInputUrl))
            {
                Add(site, "Q101", "钱七");
                Assert.Contains("<td>Q101</td><td>钱七</td><td>男</td><td title=\"3\">一年级三班</td>", site.Html);
                Assert.Equal("钱七", School().ExecuteToOneValue("select name from student where studentid = 'Q101'"));
            }
        }

        [Fact]
        public void ModifiedRecordIsListedAndStored()
        {
            using (SiteClient site = new SiteClient(Settings.QInputUrl))
            {
                Add(site, "Q102", "孙八");
                Click(site, "$Modify", "Q102");
                // The modify form opens with the stored name already in its input.
                Assert.Contains("<input name=\"name\" id=\"name\" type=\"text\" value=\"孙八\"", site.Html);
                AssertResourcesLoad(site);
                Click(site, "$OK", null, new Dictionary<string, string> { { "studentid", "Q102" }, { "name", "孙九" }, { "sex", "女" }, { "classid", "1" } });
                Assert.Contains("<td>Q102</td><td>孙九</td><td>女</td><td title=\"1\">一年级一班</td>", site.Html);
                Assert.Equal("孙九", School().ExecuteToOneValue("select name from student where studentid = 'Q102'"));
            }
        }

        [Fact]
        public void ViewShowsTheRecordWithoutInputs()
        {
            using (SiteClient site = new SiteClient(Settings.QInputUrl))
            {
                Add(site, "Q103", "周十");
                Click(site, "$View", "Q103");
                // The view writes each value into a ROWSPAN cell instead of an input.
                Assert.Contains("ROWSPAN=\"1\">周十</td>", site.Html);
                Assert.Contains("ROWSPAN=\"1\">一年级三班</td>", site.Html);
                Assert.DoesNotContain("<input name=\"name\"", site.Html);
                AssertResourcesLoad(site);
                Click(site, "$Return");
                Assert.Contains("<td>Q103</td>", site.Html);
            }
        }

        [Fact]
        public void DeletedRecordLeavesTheListAndTheDatabase()
        {
            using (SiteClient site = new SiteClient(Settings.QInputUrl))
            {
                Add(site, "Q104", "吴一");
                Click(site, "$Delete", "Q104");
                Assert.DoesNotContain("<td>Q104</td>", site.Html);
                // Other rows stay in the list after the delete.
                Assert.Contains("<td>S002</td>", site.Html);
                Assert.Null(School().ExecuteToOneValue("select name from student where studentid = 'Q104'"));
            }
        }
    }
}
