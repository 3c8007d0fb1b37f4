/*
 * Builds an input form when the page loads. The page configuration named by the "id" web parameter
 * is read into a Hashtable of its attributes. Optional extra key/value pairs are appended to that
 * table's "Params" entry, and the table is handed to BuildMyControls. The one-argument overload
 * supplies no extra pairs.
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

public partial class QInput : QInputPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        BuildInputControl(this);
    }

    public void BuildInputControl(Page page)
    {
        BuildInputControl(page, null);
    }

    public void BuildInputControl(Page page, Dictionary<string, string> param)
    {
        Hashtable map = null;

        string id = GetMyWebParam("id");
        if (!string.IsNullOrEmpty(id))
        {
            XmlNode pageNode = XmlHelper.FindPageNode(this, id);
            map = XmlHelper.XmlAttribToMap(pageNode);
        }

        // With no id given, an empty table is used so that Params can still be set and
        // BuildMyControls never receives null.
        if(map == null) map = new Hashtable();

        // Each pair is written as key=value; after any existing Params text, with a ';' added
        // first only when that text is non-empty. For example, existing "a=1" plus {b:"2"} gives
        // "a=1;b=2;".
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
        
        BuildMyControls(page, map);
    }
}
