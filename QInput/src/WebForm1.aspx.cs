/*
 * Chooses an XML file path and passes it, with PlaceHolder1 and the connection field, to the
 * inherited BuildMyControls on every load.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using IxmeVio.Net;
using IxmeVio.Net.Web;
using IxmeVio.Net.IData;

namespace QInput
{
	///	<summary>
	///		Summary description for WebForm1.
	///	</summary>
	public class WebForm1 : QInputPage, IRequiresSessionState
	{
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		private IQConnection __conn;
	
		protected System.Web.Profile.DefaultProfile Profile 
		{ 
			get 
			{ 
				return (System.Web.Profile.DefaultProfile)this.Context.Profile; 
			} 
		}
		protected System.Web.HttpApplication ApplicationInstance
		{
			get
			{
				return this.Context.ApplicationInstance;
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			string f="student.xml";
			// Without a value stored by InputList, the default student.xml is used.
			object o = HttpContext.Current.Session["input-xml"];
			if (o!=null)
			{
				f = o.ToString();
			}
			// A value with no colon is treated as relative to this page's directory: "a.xml"
			// becomes that directory plus "\a.xml", while "C:\data\a.xml" is used as given.
			if (f.IndexOf(":")<0)
			{
				f = HttpContext.Current.Server.MapPath(".")+"\\"+f;
			}
			BuildMyControls(PlaceHolder1,__conn, f);
		}
	}
}
