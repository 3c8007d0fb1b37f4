/*
 * Reads list.xml from this page's physical directory and renders it as a table. Each child of a
 * top-level "inputs" node becomes a row showing its name and file values plus an edit image
 * button. Clicking a button stores that row's file value in session under "input-xml" and
 * redirects to WebForm1.aspx, which reads the same key. The rows are rebuilt on every load,
 * postbacks included, so the buttons exist again when their click events are raised.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Xml;
namespace QInput
{
	///	<summary>
	///		Summary description for InputList.
	///	</summary>
	public class InputList : System.Web.UI.Page, IRequiresSessionState
	{
		protected System.Web.UI.WebControls.Table Table1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
	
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
		/// <summary>
		/// Builds the header row with three centered cells: two text labels and an empty cell above
		/// the button column. Page_Load calls this before adding data rows, so it stays the first
		/// row of Table1.
		/// </summary>
		private void AddHeader()
		{
			TableRow tr = new TableRow();
			Table1.Rows.Add(tr);
			tr.CssClass = "QGridHeader";

			TableCell tc = new TableCell();
			tc.HorizontalAlign = HorizontalAlign.Center;
			tr.Cells.Add(tc);
			Label lb = new Label();
			tc.Controls.Add(lb);
			lb.Text = "填报名称";

			tc = new TableCell();
			tc.HorizontalAlign = HorizontalAlign.Center;
			tr.Cells.Add(tc);
			lb = new Label();
			tc.Controls.Add(lb);
			lb.Text = "模板文件";
			
			
			tc = new TableCell();
			tc.HorizontalAlign = HorizontalAlign.Center;
			tr.Cells.Add(tc);
			lb = new Label();
			tc.Controls.Add(lb);
			lb.Text = "";
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			AddHeader();
			// MapPath(".") gives the physical directory of the current request, so list.xml is
			// looked up beside this page.
			string rootpath = HttpContext.Current.Server.MapPath(".");
			
			XmlDocument xml = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities referenced by the
			// file.
			xml.XmlResolver = null;
			xml.Load(rootpath+"\\list.xml");
			// Only top-level nodes named "inputs" are scanned, and any child node of one produces
			// a row.
			foreach(XmlNode ns in xml.ChildNodes)
			{
				if (ns.Name!="inputs") continue;
				foreach(XmlNode n in ns.ChildNodes)
				{
					TableRow tr = new TableRow();
					Table1.Rows.Add(tr);
					string name="";
					string file="";
					// A repeated name or file element overwrites the earlier value, and a missing
					// one leaves the empty string.
					foreach(XmlNode n2 in n.ChildNodes)
					{
						if (n2.Name=="name")
						{
							name = n2.InnerText;
						}
						if (n2.Name=="file")
						{
							file = n2.InnerText;
						}
					}
					TableCell tc = new TableCell();
					tr.Cells.Add(tc);
					Label lb = new Label();
					lb.Text = name;
					tc.Controls.Add(lb);

					tc = new TableCell();
					tr.Cells.Add(tc);
					lb = new Label();
					lb.Text = file;
					tc.Controls.Add(lb);

					tc = new TableCell();
					tr.Cells.Add(tc);
					ImageButton img = new ImageButton();
					img.ImageUrl = "images/edit.gif";
					// The button ID carries the file value so img_Click can read it back from the
					// sender.
					img.ID = file;
					// Because the rows are recreated on each load with the same IDs, the clicked
					// button exists on postback and this handler can run.
					img.Click += new System.Web.UI.ImageClickEventHandler(img_Click);
					tc.Controls.Add(img);
				}
			}
		}// end of page load

		///	<summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		///	</summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		///	<summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		///	</summary>
		private void InitializeComponent()
		{    
		}

		private void img_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			ImageButton img = sender as ImageButton;
			// WebForm1 reads this session key to choose which XML file to use.
			HttpContext.Current.Session["input-xml"] = img.ID;
			Response.Redirect("WebForm1.aspx");
		}
	}
}
