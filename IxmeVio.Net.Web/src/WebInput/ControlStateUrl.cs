using System;
using System.Collections.Specialized;
using System.Web;

namespace IxmeVio.Net.WebInput
{
	/// <summary>
	/// URLs back to the page that holds the control: a state (InputControlState=...) or an image
	/// the control shows, which the page then writes out itself.
	/// </summary>
	internal sealed class ControlStateUrl
	{
		private ControlStateUrl() {}

		private const string ResourceKey="InputControlResource";

		/// <summary>
		/// The current request's URL with key=value set; its other parameters (such as id) stay.
		/// </summary>
		internal static string BuildStateRequestUrl(string key,string value)
		{
			HttpRequest request=HttpContext.Current.Request;
			NameValueCollection query=HttpUtility.ParseQueryString(request.Url.Query);
			query[key]=value;
			return request.Path+"?"+query.ToString();
		}

		internal static string BuildResourceRequestUrl(string url)
		{
			return BuildStateRequestUrl(ResourceKey,url);
		}

		/// <summary>
		/// When the request asks for an image of the control, writes the file (a path relative to
		/// the page) and ends the response; a file that is no image is not written.
		/// </summary>
		internal static bool HandleResourceRequest()
		{
			HttpContext context=HttpContext.Current;
			string url=context.Request.QueryString[ResourceKey];
			if (url==null)
				return false;
			string file=context.Server.MapPath(url);
			string type=MimeMapping.GetMimeMapping(file);
			if (!type.StartsWith("image/"))
				throw new HttpException(404,url);
			context.Response.ContentType=type;
			context.Response.WriteFile(file);
			context.Response.End();
			return true;
		}
	}
}
