/*
 * Streams the inherited bitmap, but only for a session that XmlHelper.IsLogin accepts.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class QImage : IxmeVio.Net.Web.QImage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!XmlHelper.IsLogin(this.Session))
        {
            // Redirect ends the response here, so WriteBitmap is never reached.
            Response.Redirect("QLogin.aspx");
        }

        WriteBitmap();
    }
}
