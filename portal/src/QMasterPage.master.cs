/*
 * Frames every content page. It turns away sessions that fail XmlHelper.IsLogin, fills TreeView1
 * with links, and adds a header greeting plus a logout link.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class QMasterPage : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!XmlHelper.IsLogin(this.Session))
        {
            // Redirect ends the response, so the tree and header are not built.
            this.Response.Redirect("QLogin.aspx");
        }
        XmlHelper.BuildLinkTreeView(this, this.TreeView1);

        string strHtml = string.Empty;
        // Convert.ToString maps a missing value to an empty string, so the greeting is skipped.
        string strUserName = Convert.ToString(this.Session["QUserName"]);
        if (!string.IsNullOrEmpty(strUserName))
        {
            strHtml = string.Format("HI , {0} : 您好   <a href='QLogout.aspx' target='_self'>[退出]</a><br>", strUserName);
        }
        strHtml += string.Format("欢迎使用<a href='http://www.product-site.example' target='_blank'>QReport</a> , 联系电话 : 010-55501234");
        LiteralControl control = new LiteralControl(strHtml);
        this.placeHolderUserName.Controls.Add(control);
    }
}
