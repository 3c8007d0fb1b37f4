/*
 * Renders a report page. On load it sets the HTML of five toolbar buttons and then builds the
 * report. The build reads the page configuration named by the "id" web parameter into a Hashtable.
 * It merges optional extra pairs into that table's "Params" entry and passes the table to
 * BuildMyControls. The one-argument overload supplies no extra pairs.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Xml;
using IxmeVio.Net.Web;

public partial class QReport : QReportPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each button is an image link whose click calls a client-side script function: Print,
        // PrintView, ExportToExcel with false or true, or ExportToFile.
        SetBtnHtml(enumReportBtn.enumPrint
            , "<a href='#' onclick='Print()'><img src='images/print.png' alt='打印' border=0></a>    ");
        SetBtnHtml(enumReportBtn.enumPrintView
            , "<a href='#' onclick='PrintView()'><img src='images/printview.png' alt='打印预览' border=0></a>    ");
        SetBtnHtml(enumReportBtn.enumExcel
            , "<a href='#' onclick='ExportToExcel(false)'><img src='images/excel.png' alt='输出精致Excel' border=0></a>    ");
        SetBtnHtml(enumReportBtn.enumQExcel
            , "<a href='#' onclick='ExportToExcel(true)'><img src='images/qexcel.png' alt='快速输出Excel' border=0></a>    ");
        SetBtnHtml(enumReportBtn.enumFile
            , "<a href='#' onclick='ExportToFile()'><img src='images/pdf.png' alt='输出文件(JPG/GIF/BMP/PDF)' border=0></a>    ");

        BuildReportAll(this);
    }

    public void BuildReportAll(Page page)
    {
        BuildReportAll(page, null);
    }

    public void BuildReportAll(Page page, Dictionary<string, string> param)
    {
        Hashtable map = null;

        string id = GetMyWebParam("id");
        if (!string.IsNullOrEmpty(id))
        {
            System.Xml.XmlNode pageNode = XmlHelper.FindPageNode(this, id);
            if (map == null)
            {
                map = XmlHelper.XmlAttribToMap(pageNode);
            }
            else
            {
                XmlHelper.XmlAttribToMap(pageNode, map);
            }
        }

        // An empty table is used when no id is given, so that Params can still be added.
        if (map == null) map = new Hashtable();

        // Pairs are appended in the dictionary's enumeration order, each one ending in ';'. For
        // example, Params "x=1" with {y:"5", z:"6"} becomes "x=1;y=5;z=6;", and an empty Params
        // with the same pairs gives "y=5;z=6;".
        if (param != null)
        {
            string extParam = string.Empty;
            object o = map["Params"];
            if (o != null) extParam = o.ToString();

            if (!string.IsNullOrEmpty(extParam))
            {
                extParam += ";";
            }

            foreach (string key in param.Keys)
            {
                extParam += key;
                extParam += "=";
                extParam += param[key];
                extParam += ";";
            }

            map["Params"] = extParam;
        }

        BuildMyControls(this, map);
    }

}
