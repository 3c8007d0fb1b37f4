/*
 * Handles sign-in against XmlHelper. When the site XML has no QUsers node, the page marks the
 * session with a no-users account and skips the form. Otherwise the Login control checks
 * credentials and, on success, goes to the first URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using System.Xml;

public partial class QLogin : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        XmlNode xmlRoot = XmlHelper.GetXmlRoot(this);
        xmlRoot = XmlHelper.XmlFindChild(xmlRoot, "QUsers");
        if (xmlRoot == null)
        {
            // Clears the same keys QLogout removes before setting the marker.
            Session.Remove("QGrupNames");
            Session.Remove("QAccount");
            Session.Remove("QUserName");

            Session["QAccount"] = "---NoUsers---";
            Response.Redirect(XmlHelper.GetFirstURL(this));
            return;
        }

        // Fallback destination if GetFirstURL gives nothing after a successful login.
        Login1.DestinationPageUrl = "QLogin.aspx";
    }

    protected void Login1_Authenticate(object sender, AuthenticateEventArgs e)
    {
        string errText = XmlHelper.Login(this, Login1.UserName, Login1.Password);
        if (string.IsNullOrEmpty(errText))
        {
            string urlFirst = XmlHelper.GetFirstURL(this);
            if (!string.IsNullOrEmpty(urlFirst))
            {
                Login1.DestinationPageUrl = urlFirst;
            }
        }
        // An empty error text is success; any other text fails authentication and is shown to the
        // user.
        e.Authenticated = string.IsNullOrEmpty(errText);

        Login1.FailureText = errText;
    }
}
