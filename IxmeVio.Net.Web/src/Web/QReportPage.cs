/*
 * Builds a paged report page. A report export object reads an XML template and takes the
 * connection and request parameters, then renders the report into HTML pieces that are joined into
 * one literal control. Image pieces are kept in Session so a separate image page can serve them.
 * The Page overload of BuildMyControls adds export buttons, runs the base build, then adds page
 * links, because the PlaceHolder overload is where CurPageNo and __allpagelinkhtml get set. Export
 * buttons are picked from a parameter string, kept without duplicates in __lstButtons, and
 * rendered from the per-button HTML in __btnhtmls.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using IxmeVio.Net.Web.Properties;
using IxmeVio.Net.IData;
using IxmeVio.Net.Report;
using System.Collections;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Web
{
    public class QReportPage : IxmeVio.Net.Web.QPage
    {
        /// <summary>
        /// Serves both as the key into __btnhtmls and as the entries of __lstButtons.
        /// </summary>
        protected enum enumReportBtn
        {
            enumPrint = 0,
            enumPrintView = 1,
            enumExcel = 2,
            enumQExcel = 3,
            enumFile = 4,
        }
        /// <summary>
        /// Maps each button type to the HTML rendered for it; the constructor fills the defaults
        /// and SetBtnHtml can replace them.
        /// </summary>
        private System.Collections.Hashtable __btnhtmls = new System.Collections.Hashtable();
        protected QReportPage()
        {
            // Each default button only calls a client function by name; those functions come from
            // the script block registered when the buttons are built.
            __btnhtmls[enumReportBtn.enumPrint] = "<input onclick='Print()' type='button' value='" + "打印" + "' />";
            __btnhtmls[enumReportBtn.enumPrintView] = "<input onclick='PrintView()' type='button' value='" + "打印预览" + "' />";
            __btnhtmls[enumReportBtn.enumExcel] = "<input onclick='ExportToExcel(false)' type='button' value='" + "高质量输出Excel" + "' />";
            __btnhtmls[enumReportBtn.enumQExcel] = "<input onclick='ExportToExcel(true)' type='button' value='" + "快速输出Excel" + "' />";
            __btnhtmls[enumReportBtn.enumFile] = "<input onclick='ExportToFile()' type='button' value='" + "输出文件(JPG/GIF/BMP/PDF)" + "' />";
        }
        /// <summary>
        /// ID of the placeholder that receives the rendered report HTML.
        /// </summary>
        protected override string __placeHolderBody
        {
            get
            {
                return "placeHolderReportBody";
            } 
        }
        /// <summary>
        /// 分页组件的 PlaceHolder 
        /// </summary>
        protected static string __placeHolderPageButtons = "placeHolderPageButtons";
        /// <summary>
        /// 输出组件 的 PlaceHolder 
        /// </summary>
        private static string __placeHolderExportButtons = "placeHolderExportButtons";
        /// <summary>
        /// Page size in rows, used both for the row range handed to the exporter and for counting
        /// page links.
        /// </summary>
        public int RowCountInPage = 0xeffffff;
        public int CurPageNo = 1;
        /// <summary>
        /// The text "[no]" is replaced by the page number, so page 2 becomes "[&lt;a
        /// href=Default.aspx?page=2&gt;2&lt;/a&gt;] ".
        /// </summary>
        public string PageLink = "[<a href=Default.aspx?page=[no]>[no]</a>] ";
        public string CurPageLink = "[[no]] ";
        /// <summary>
        /// Button order here is the order the buttons render in; AddExportButtons keeps it free of
        /// duplicates, and each new button set clears it first.
        /// </summary>
        private List<enumReportBtn> __lstButtons = new List<enumReportBtn>();
        /// <summary>
        /// 显示分页
        /// </summary>
        /// <param name="placeHolder"></param>
        protected void BuildPageButtons(PlaceHolder placeHolder)
        {
            // Inserts whatever __allpagelinkhtml holds; it is empty when the report has at most
            // one page or has not been built yet.
            LiteralControl c = new LiteralControl(this.__allpagelinkhtml);
            placeHolder.Controls.Add(c);
        }

        /// <summary>
        /// 显示分页
        /// </summary>
        /// <param name="page"></param>
        protected void BuildPageButtons(Page page)
        {
            // If the control is missing or is not a PlaceHolder, nothing is added and no error is
            // raised.
            Control c = FindControlByID(page, __placeHolderPageButtons);
            if (c == null) return;
            PlaceHolder ph = c as PlaceHolder;
            if (ph == null) return;
            BuildPageButtons(ph);
        }
        /// <summary>
        /// 显示输出按钮 
        /// </summary>
        /// <param name="page">当前页</param>
        protected void BuildExportButtons(Page page,System.Collections.Hashtable dicParams)
        {
            Control c = FindControlByID(page, __placeHolderExportButtons);
            if (c == null) return;
            PlaceHolder ph = c as PlaceHolder;
            if (ph == null) return;
            BuildExportButtons(ph,dicParams);
        }
        /// <summary>
        /// 设置用Html代码 
        /// </summary>
        /// <param name="btnType">可做的按钮类型 </param>
        /// <param name="html">Html代码 </param>
        protected void SetBtnHtml(enumReportBtn btnType, string html)
        {
            // HTML is read only when buttons are built, so a replacement takes effect only if it
            // is set before that.
            __btnhtmls[btnType] = html;
        }
        /// <summary>
        /// 添加输出按钮 
        /// </summary>
        /// <param name="btnType">按钮类型</param>
        private void AddExportButtons(enumReportBtn btnType)
        {
            // Linear duplicate check; a type already listed is ignored, so "print;print" yields
            // one button.
            foreach(enumReportBtn a in __lstButtons)
            {
                if(a==btnType) return;
            }
            __lstButtons.Add(btnType);
        }
        /// <summary>
        /// 显示输出按钮 
        /// </summary>
        /// <param name="placeHolder">存放的PlaceHolder</param>
        private void BuildExportButtons(PlaceHolder placeHolder)
        {
            string str = string.Empty;
            // Each listed type appends its own HTML, so output follows the order of __lstButtons
            // and not the enum order.
            foreach (enumReportBtn v in __lstButtons)
            {
                if (v == enumReportBtn.enumPrintView) str += Convert.ToString(__btnhtmls[enumReportBtn.enumPrintView]);
                if (v == enumReportBtn.enumPrint) str += Convert.ToString(__btnhtmls[enumReportBtn.enumPrint]);
                if (v == enumReportBtn.enumQExcel) str += Convert.ToString(__btnhtmls[enumReportBtn.enumQExcel]);
                if (v == enumReportBtn.enumExcel) str += Convert.ToString(__btnhtmls[enumReportBtn.enumExcel]);
                if (v == enumReportBtn.enumFile) str += Convert.ToString(__btnhtmls[enumReportBtn.enumFile]);
            }
            if(!string.IsNullOrEmpty(str) )
            {
                str += "<br>";
                LiteralControl c = new LiteralControl(str);
                placeHolder.Controls.Add(c);
                // The script is registered only when at least one button exists, and the fixed key
                // keeps it to one registration per page type.
                this.ClientScript.RegisterClientScriptBlock(this.GetType(), "QReportPrintScript",Resources.QReport, true);
            }
        }
        protected void BuildExportButtons(PlaceHolder placeHolder, params enumReportBtn [] buttons)
        {
            __lstButtons.Clear();
            foreach(enumReportBtn b in buttons)
            {
                AddExportButtons(b);
            }
            BuildExportButtons(placeHolder);
        }
        protected void BuildExportButtons(PlaceHolder placeHolder, string buttons)
        {
            __lstButtons.Clear();
            // Any of ; , | / \ separates entries, so "Print,QExcel" and "print|qexcel" both give a
            // print and a quick-Excel button.
            string[] ss = buttons.Split(";,|/\\".ToCharArray());
            foreach (string s in ss)
            {
                string ts = s.ToLower();
                // Longer names are tested first because "printview" contains "print" and
                // "quickexcel"/"qexcel" contain "excel"; the else-chain stops at the first match.
                if (ts.IndexOf("printview") >= 0) AddExportButtons(enumReportBtn.enumPrintView);
                else if (ts.IndexOf("print") >= 0) AddExportButtons(enumReportBtn.enumPrint);
                else if (ts.IndexOf("quickexcel") >= 0) AddExportButtons(enumReportBtn.enumQExcel);
                else if (ts.IndexOf("qexcel") >= 0) AddExportButtons(enumReportBtn.enumQExcel);
                else if (ts.IndexOf("excel") >= 0) AddExportButtons(enumReportBtn.enumExcel);
                else if (ts.IndexOf("file") >= 0) AddExportButtons(enumReportBtn.enumFile);
            }
            BuildExportButtons(placeHolder);
        }
        private void BuildExportButtons(PlaceHolder placeHolder, System.Collections.Hashtable dicParams)
        {
            if (dicParams == null) return;
            List<string> ls = new List<string>();
            // Keys are copied to a list first, because writing to the Hashtable while enumerating
            // its Keys would invalidate the enumerator.
            foreach (string s in dicParams.Keys)
            {
                ls.Add(s);
            }
            foreach (string s in ls)
            {
                if (string.IsNullOrEmpty(s))
                {
                    continue;
                }
                // Adds a lowercase copy beside the original key, which stays in place, so
                // mixed-case entries remain visible to later code too.
                dicParams[s.ToLower()] = dicParams[s];
            }
            // Aliases are tried in this order and the first non-empty value wins; if all are
            // empty, no buttons are built.
            string ts = GetMyMapParam(dicParams, "Button");
            if (string.IsNullOrEmpty(ts)) ts = GetMyMapParam(dicParams, "Btn");
            if (string.IsNullOrEmpty(ts)) ts = GetMyMapParam(dicParams, "Btns");
            if (string.IsNullOrEmpty(ts)) ts = GetMyMapParam(dicParams, "Btnes");
            if (string.IsNullOrEmpty(ts)) ts = GetMyMapParam(dicParams, "Buttons");
            if (string.IsNullOrEmpty(ts)) ts = GetMyMapParam(dicParams, "Buttones");
            if (string.IsNullOrEmpty(ts)) ts = GetMyMapParam(dicParams, "QButton");
            if (string.IsNullOrEmpty(ts)) ts = GetMyMapParam(dicParams, "QButtons");
            if (string.IsNullOrEmpty(ts)) ts = GetMyMapParam(dicParams, "QButtones");
            if (string.IsNullOrEmpty(ts)) return;
            BuildExportButtons(placeHolder, ts);
        }
        protected override void BuildMyControls(System.Web.UI.Page page, IData.IQConnection __conn, string __xml, Hashtable dicParams)
        {
            BuildExportButtons(page, dicParams);
            base.BuildMyControls(page, __conn, __xml, dicParams);
            // Runs after the base build, since it reads __allpagelinkhtml, which is assigned only
            // in the PlaceHolder overload below.
            BuildPageButtons(page);
        }
        protected override void BuildMyControls(System.Web.UI.WebControls.PlaceHolder placeHolder, IData.IQConnection __conn, string __xml, System.Collections.Hashtable dicParams, string __param)
        {
            string action = this.GetMyWebParam("action");
            if (!string.IsNullOrEmpty(action)) action = action.ToLower();
            IExport exp = IxmeVio.Net.Report.QHelper.CreateExportClass();
            // The page number may come from "pageno", "page" or "no", tried in that order.
            string spageno = this.GetMyWebParam("pageno");
            if (string.IsNullOrEmpty(spageno)) spageno = this.GetMyWebParam("page");
            if (string.IsNullOrEmpty(spageno)) spageno = this.GetMyWebParam("no");
            try
            {
                // A non-numeric value is swallowed, so CurPageNo keeps its previous value, 1 by
                // default.
                if (!string.IsNullOrEmpty(spageno))
                    CurPageNo = int.Parse(spageno);
            }
            catch
            {
            }
            if (CurPageNo < 1) CurPageNo = 1;
            // The range is computed from CurPageNo and RowCountInPage; with page 3 and 20 rows per
            // page the exporter gets 40 to 60.
            exp.SetCurPageRange((CurPageNo - 1) * RowCountInPage, CurPageNo * RowCountInPage);
            // If the template cannot be read, nothing is rendered and the placeholder stays empty.
            if (!exp.ReadTemplateXML(__xml)) return;
            if (__conn != null) exp.SetConnection(string.Empty, __conn);
            if (dicParams != null)
            {
                // Null or empty names and null values are skipped; other values are passed as
                // strings.
                foreach (string strname in dicParams.Keys)
                {
                    if (string.IsNullOrEmpty(strname)) continue;
                    if (dicParams[strname] == null) continue;
                    exp.SetParameter(strname, Convert.ToString(dicParams[strname]));
                }
            }
            if (!string.IsNullOrEmpty(__param))
            {
                // Each entry is split on '=': "a=1;b" sets a to "1" and b to empty, and in "a=b=c"
                // only "b" is used as the value. These run after dicParams.
                string[] ss = __param.Split(";,|/\\".ToCharArray());
                foreach (string s in ss)
                {
                    if (string.IsNullOrEmpty(s)) continue;
                    string[] sa = s.Split("=".ToCharArray());
                    if (sa.Length >= 2)
                    {
                        exp.SetParameter(sa[0], sa[1]);
                    }
                    else if (sa.Length >= 1)
                    {
                        exp.SetParameter(sa[0], string.Empty);
                    }
                }
            }
            // Both actions run after the parameters are applied, and each ends the response
            // instead of rendering HTML.
            if (action == "getmemdb")
            {
                this.WriteMemDB(exp);
                return;
            }
            else if (action == "getxml")
            {
                this.Response.WriteFile(__xml);
                this.Response.End();
                return;
            }
            // A failed HTML export leaves the placeholder empty and the page links unchanged.
            if (!exp.ExportToHtmlFile(null)) return;

            int th = exp.GetTotalLine(enumQPartPosition.enumQPosBody);
            int th0 = exp.GetTotalLine(enumQPartPosition.enumQPosTitle);
            int th1 = exp.GetTotalLine(enumQPartPosition.enumQPosTop);
            int th2 = exp.GetTotalLine(enumQPartPosition.enumQPosBottom);
            string strlines = string.Empty;
            int xno = 0;
            // One link per started block of RowCountInPage body lines: 45 lines at 20 per page
            // gives s = 0, 20, 40, so three links, and the current one uses CurPageLink.
            for (int s = 0; s < th; s += this.RowCountInPage)
            {
                xno++;
                string str = string.Empty;
                if (xno == this.CurPageNo) str = CurPageLink.Replace("[no]", xno.ToString());
                else str = PageLink.Replace("[no]", xno.ToString());
                strlines += str;
            }
            // A single page shows no links at all.
            if (xno <= 1) strlines = string.Empty;
            if (CurPageNo >= xno) CurPageNo = xno;

            // Stored for BuildPageButtons, which inserts it into a different placeholder.
            __allpagelinkhtml = strlines;

            string __s = this.MakeHtml(exp);
            LiteralControl lt = new LiteralControl(__s);
            placeHolder.Controls.Add(lt);
            // Released only after MakeHtml, because MakeHtml still reads buffers from exp.
            if (Marshal.IsComObject(exp)) //先提前释放掉
            {
                Marshal.ReleaseComObject(exp);
            }
        }
        /// <summary>
        /// Streams the exporter's data as a zip download named qreport.db.zip and ends the
        /// response.
        /// </summary>
        private void WriteMemDB(IExport __exp)
        {
            this.Response.ContentType = "application/zip";
            this.Response.AddHeader("content-disposition", "attachment; filename=qreport.db.zip");
            IxmeVio.Net.Report.QHelper.ZipExportDBToStream(__exp, this.Response.OutputStream);
            this.Response.End();
        }
        private string MakeHtml(IExport __exp)
        {
            string strhtml = string.Empty;
            string imb = string.Empty;
            int i = 0;
            int ics = 0;
            object objbin = null;
            // Fetches buffers by index from 0 until the exporter returns enumQHtmlEnd; buffer
            // types not handled below are skipped.
            enumQOutType4Html qhtmltype = __exp.GetHtmlBuffer(i, out objbin);
            while (qhtmltype != enumQOutType4Html.enumQHtmlEnd)
            {
                if (qhtmltype == enumQOutType4Html.enumQHtmlBmp)
                {
                    // ics is shared by all image types, so keys are unique within one call; a
                    // bitmap then a JPEG yields "QImgBmp0" and "QImgJpeg1". Each image binary is
                    // kept in Session under that key and referenced by an img tag.
                    imb = "QImgBmp" + ics.ToString();
                    ics++;
                    this.Session[imb] = objbin;
                    string ss = string.Format("    <img src='{0}?imgbin={1}'>\n", this.ImgPageUrl, imb);
                    strhtml += ss;
                }
                else if (qhtmltype == enumQOutType4Html.enumQHtmlJpeg)
                {
                    imb = "QImgJpeg" + ics.ToString();
                    ics++;
                    this.Session[imb] = objbin;
                    string ss = string.Format("    <img src='{0}?imgbin={1}'>\n", this.ImgPageUrl, imb);
                    strhtml += ss;
                }
                else if (qhtmltype == enumQOutType4Html.enumQHtmlGif)
                {
                    imb = "QImgGif" + ics.ToString();
                    ics++;
                    this.Session[imb] = objbin;
                    string ss = string.Format("    <img src='{0}?imgbin={1}'>\n", this.ImgPageUrl, imb);
                    strhtml += ss;
                }
                else if (qhtmltype == enumQOutType4Html.enumQHtmlCompress)
                {
                    imb = "QImgCompress" + ics.ToString();
                    ics++;
                    this.Session[imb] = objbin;
                    string ss = string.Format("    <img src='{0}?imgbin={1}'>\n", this.ImgPageUrl, imb);
                    strhtml += ss;
                }
                else if (qhtmltype == enumQOutType4Html.enumQHtmlText)
                {
                    // Text buffers are appended as their string form, each followed by a newline.
                    strhtml += objbin.ToString();
                    strhtml += "\n";
                }
                i++;
                qhtmltype = __exp.GetHtmlBuffer(i, out objbin);
            }
            return (strhtml);
        }
        /// <summary>
        /// Page that the generated img tags point to, passing the Session key as the imgbin query
        /// value.
        /// </summary>
        protected string ImgPageUrl = "QImage.aspx";
        private string __allpagelinkhtml = string.Empty;
    }
}
