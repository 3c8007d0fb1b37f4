/*
 * Logs out by removing the three session keys also cleared in QLogin, then sends the browser back
 * to the login page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;


public partial class QLogout : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Session.Remove("QGrupNames");
        Session.Remove("QAccount");
        Session.Remove("QUserName");

        Response.Redirect("QLogin.aspx");
    }
}
