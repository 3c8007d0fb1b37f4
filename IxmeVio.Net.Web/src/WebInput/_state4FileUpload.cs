using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace IxmeVio.Net.WebInput
{
	/// <summary>
	/// The upload popup (InputControlState=upload): a file input and a submit button. The file is
	/// saved in a dated folder under UploadFileVirtualPath, then the popup hands its link to the
	/// opener's field (the window's name) through addLinkToParent and closes.
	/// </summary>
	class _state4FileUpload : _state
	{
		private HtmlInputFile file=null;

		protected override void Handle()
		{
			MyControl.Controls.Clear();
			MyControl.Page.Form.Enctype="multipart/form-data";

			Table table=new Table();
			TableRow row=new TableRow();
			TableCell cell=new TableCell();
			row.Cells.Add(cell);
			table.Rows.Add(row);

			file=new HtmlInputFile();
			file.ID="File";
			cell.Controls.Add(file);

			ImageButton img=new ImageButton();
			img.ID="Submit";
			img.ImageUrl=ControlStateUrl.BuildResourceRequestUrl(MyControl.SubmitIcon);
			img.ToolTip="上传文件";
			img.Click+=new ImageClickEventHandler(ButtonClick);
			cell.Controls.Add(img);

			MyControl.Controls.Add(table);
		}

		private void ButtonClick(object sender,ImageClickEventArgs e)
		{
			HttpPostedFile posted=file.PostedFile;
			if (posted==null || posted.ContentLength==0)
				return;
			string name=Path.GetFileName(posted.FileName);
			string vpath=MyControl.UploadFileVirtualPath;
			string path=HttpContext.Current.Server.MapPath(vpath);
			string subPath1,subPath2;
			QWebHelper.GenFilePath(path,out subPath1,out subPath2);
			posted.SaveAs(Path.Combine(Path.Combine(Path.Combine(path,subPath1),subPath2),name));

			string url=vpath+"/"+subPath1+"/"+subPath2+"/"+HttpUtility.UrlPathEncode(name);
			MyControl.Page.ClientScript.RegisterStartupScript(typeof(_state4FileUpload),"FileUploaded",
				"if(window.opener){window.opener.addLinkToParent(window.opener.document.getElementById(window.name),"
				+HttpUtility.JavaScriptStringEncode(url,true)+","+HttpUtility.JavaScriptStringEncode(name,true)+");}window.close();",true);
		}
	}
}
