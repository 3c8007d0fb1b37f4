/*
 * Streams image bytes that an earlier request left in session state, then removes them. The
 * session key comes from "imgbin", looked up in the query string, then the form, then all request
 * parameters, and the key's text also picks the content type.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace IxmeVio.Net.Web
{
	/// <summary>
	/// 所有带有图像显示功能的页面控制的统一处理类
	/// </summary>
	public class QImage : System.Web.UI.Page
	{

		protected void WriteBitmap()
		{
			string binsession=Request.QueryString["imgbin"];
			if(string.IsNullOrEmpty(binsession)) 
				binsession=Request.Form["imgbin"];
			if(string.IsNullOrEmpty(binsession))
				binsession=Request.Params["imgbin"];
			if(string.IsNullOrEmpty(binsession)) return;
			
			object oBinData=null;
			oBinData=Session[binsession];
			if(oBinData==null) return;
			Response.ClearContent();

			// Matching is case-sensitive and needs the word after position 0. For example,
			// "chartJpeg1" gives index 5 and is served as JPEG, but "Jpeg1" gives 0 and matches
			// nothing. A key with no match returns after the content is cleared, without writing
			// the bytes or removing the session entry.
			if(binsession.IndexOf("Bmp")>0)
				Response.ContentType = "image/Bmp";
			else if(binsession.IndexOf("Jpeg")>0)
				Response.ContentType = "image/Jpeg";
			else if(binsession.IndexOf("Gif")>0)
				Response.ContentType = "image/Gif";
			else return;

			Response.BinaryWrite((byte[])oBinData);

			// The entry is removed only after a successful write, so each stored image can be
			// fetched once.
			Session.Remove(binsession);
		}
	}
}
