/*
 * Base page that finds a report or input XML file, gathers its parameters and hands both to a
 * virtual BuildMyControls that subclasses override. The public overloads fill in a null
 * connection, an empty XML name or a null dictionary, or wrap a DbConnection in IxmeVioDB. They
 * all reach the four-argument placeholder overload. That overload lowercases the dictionary keys,
 * takes the XML name from the arguments, the dictionary or the request, searches several folders
 * for the file, and then either builds controls or shows a not-found message.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using IxmeVio.Net.IData;
using IxmeVio.Net.Dataset;

namespace IxmeVio.Net.Web
{
	public class QPage : System.Web.UI.Page
	{
		protected virtual string __placeHolderBody { get { return "placeHolderBody"; } }

		#region 功能函数
		/// <summary>
		/// Keys tried in order when no XML name is passed. Empty entries left by the trailing
		/// separators are also tried.
		/// </summary>
		protected virtual string XmlKeyName{get{return "xml;qreport;reporttree;qreport;report;reportxml;reportx;qinput;" + 
									"inputtree;qinput;input;inputxml;inputx;";}}

		/// <summary>
		/// Depth-first search from parent, with IDs compared case-insensitively. It returns the
		/// first match, and parent itself is checked before its children.
		/// </summary>
		protected System.Web.UI.Control FindControlByID(System.Web.UI.Control parent,string id)
		{
			id=id.ToLower();
			if(parent.ID!=null && parent.ID.ToLower()==id)
				return parent;
			else
			{
				foreach(Control ctl in parent.Controls)
				{
					Control ctlFind=FindControlByID(ctl,id);
					if(ctlFind!=null)
						return ctlFind;
				}
				return null;
			}
		}

		/// <summary>
		/// Any failure from MapPath gives an empty string. File.Exists then returns false for it,
		/// so the search in BuildMyControls moves on to the next candidate.
		/// </summary>
		protected string MapMyPath(string filename)
		{
			try
			{
			return MapPath(filename);
			}
			catch
			{
				return string.Empty;
			}
		}

		private static string CombineInFolder(string folder,string name)
		{
			try
			{
				// The root is given exactly one trailing separator, so a sibling such as
				// "...\xml2\a" does not pass the prefix test. A name like "..\a.xml" resolves
				// outside root and gives an empty string.
				string root=Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;
				string full=Path.GetFullPath(Path.Combine(folder,name));
				return full.StartsWith(root,StringComparison.OrdinalIgnoreCase)?full:string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}
		#endregion

		#region 继承的过程
		/// <summary>
		/// 根据名称得到一个参数的值
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected string GetMyWebParam(string key)
		{
			// Compares keys case-insensitively. It checks the query string, then the form, then
			// Params, and returns the first match. It gives an empty string when the key is
			// absent.
			key=key.ToLower();
			foreach(string s in Request.QueryString.Keys)
			{
				string s1=s?.ToLower();
				if(s1==key) return Request.QueryString[s];
			}
			foreach(string s in Request.Form.Keys)
			{
				string s1=s?.ToLower();
				if(s1==key) return Request.Form[s];
			}
			foreach(string s in Request.Params.AllKeys)
			{
				string s1=s?.ToLower();
				if(s1==key) return Request.Params[s];
			}
			return string.Empty;
		}

		protected string GetMyMapParam(Hashtable map,string name)
		{
			// Only the lowercased name is looked up. It finds mixed-case keys only because
			// BuildMyControls first adds lowercase copies.
			name=name.ToLower();
			if(map==null) return string.Empty;
			if(map[name]==null) return string.Empty;
			return map[name].ToString();
		}
		#endregion

		#region 内部流程
		private PlaceHolder FindPlaceHolder()
		{
			// Throws rather than returning null when no PlaceHolder with that ID exists on the
			// page.
			Control ctl=FindControlByID(this,__placeHolderBody);
			PlaceHolder p=ctl as PlaceHolder;
			if(p==null)
			{
				throw new System.Exception(
					string.Format(@"您必须在页面上添加一个id为'{0}'的PlaceHolder.",
					__placeHolderBody));
			}
			return p;
		}

		/// <summary>
		/// Hook overridden by subclasses to build controls once the XML path is resolved. The base
		/// version does nothing.
		/// </summary>
		protected virtual void BuildMyControls(PlaceHolder placeHolder,
			IQConnection __conn,
			string __xml,Hashtable dicParams,string __param)
		{
		}

		/// <summary>
		/// Passes a null connection and goes through the connection-and-dictionary overload, so the
		/// XML name is resolved from the dictionary or the request.
		/// </summary>
		public void BuildMyControls(PlaceHolder placeHolder,Hashtable dicParams)
		{
			BuildMyControls(placeHolder,(IQConnection)null,dicParams);
		}
		public void BuildMyControls(PlaceHolder placeHolder,string __xml)
		{
			BuildMyControls(placeHolder,(IQConnection)null,__xml,null);
		}
		public void BuildMyControls(PlaceHolder placeHolder,string __xml,Hashtable dicParams)
		{
			BuildMyControls(placeHolder,(IQConnection)null,__xml,dicParams);
		}
		public void BuildMyControls(PlaceHolder placeHolder,IQConnection __conn,string __xml)
		{
			BuildMyControls(placeHolder,__conn,__xml,null);
		}
		public void BuildMyControls(PlaceHolder placeHolder,IQConnection __conn,Hashtable dicParams)
		{
			BuildMyControls(placeHolder,__conn,string.Empty,dicParams);
		}


		public void BuildMyControls(PlaceHolder placeHolder,
			IQConnection __conn,
			string __xml,Hashtable dicParams)
		{
			if(dicParams==null) dicParams=new Hashtable();

			// The keys are copied first because writing to the Hashtable while enumerating its
			// Keys would throw. Each original key stays, and a lowercase copy is added beside it.
			List<string> list=new List<string>();
			foreach(string key in dicParams.Keys)
			{
				list.Add(key);
			}
			foreach(string key in list)
			{
				if(string.IsNullOrEmpty(key)) continue;
				dicParams[key.ToLower()]=dicParams[key];
			}

			bool fromRequest=false;
			// The request "xml" value is checked before the loop, so it beats a dictionary "xml".
			// Inside the loop each key is tried in the dictionary and then in the request, and
			// fromRequest records which one supplied the name.
			if(string.IsNullOrEmpty(__xml))
			{
				__xml=GetMyWebParam("xml");
				fromRequest=!string.IsNullOrEmpty(__xml);
				string[] staticDeclare=XmlKeyName.Split(";,|/\\".ToCharArray());
				foreach(string s in staticDeclare)
				{
					if(!string.IsNullOrEmpty(__xml)) break;
					__xml=GetMyMapParam(dicParams,s);
					if(!string.IsNullOrEmpty(__xml)) break;
					__xml=GetMyWebParam(s);
					fromRequest=!string.IsNullOrEmpty(__xml);
				}
			}
			// A request "Params" value takes priority over the dictionary's. The title comes from
			// the dictionary only, from "Title" or else "Text".
			string __param=GetMyWebParam("Params");
			string titleName=GetMyMapParam(dicParams,"Title");
			if(string.IsNullOrEmpty(titleName))
				titleName=GetMyMapParam(dicParams,"Text");
			if(string.IsNullOrEmpty(__param))
				__param=GetMyMapParam(dicParams,"Params");
			if(!string.IsNullOrEmpty(titleName))
				base.Title=titleName;

			// Names from the request are never tried as raw paths. They are resolved only through
			// MapPath and, at the end, through CombineInFolder, which limits them to the fixed
			// folder.
			string fileName=fromRequest?string.Empty:__xml;
			if(!File.Exists(fileName))
				fileName=MapMyPath(__xml);
			if(!File.Exists(fileName))
				fileName=MapMyPath("xml\\" + __xml);
			if(!File.Exists(fileName))
				fileName=MapMyPath("..\\" + __xml);
			if(!File.Exists(fileName))
				fileName=MapMyPath("..\\xml\\" + __xml);
			if(!File.Exists(fileName))
				fileName=MapMyPath("..\\..\\xml\\" + __xml);
			if(!File.Exists(fileName))
			{
				if(fromRequest)
					fileName=CombineInFolder("C:\\Program Files\\QReport\\xml\\",__xml);
				else
					fileName=string.Format("C:\\Program Files\\QReport\\xml\\{0}",__xml);
			}
			// The overridden hook gets the full resolved path in place of the original name.
			if(File.Exists(fileName))
			{
				__xml=fileName;
				BuildMyControls(placeHolder,__conn,__xml,dicParams,__param);
			}
			else
			{
				string appath=MapPath(".");
				LiteralControl lit=new LiteralControl("没能在服务器上找到文件:\n" + HttpUtility.HtmlEncode(__xml));
				placeHolder.Controls.Add(lit);
			}
		}

		public void BuildMyControls(PlaceHolder placeHolder,DbConnection __conn,string __xml)
		{
			IxmeVioDB conn=new IxmeVioDB(__conn);
			BuildMyControls(placeHolder,conn,__xml);
		}
		public void BuildMyControls(PlaceHolder placeHolder,DbConnection __conn,Hashtable dicParams)
		{
			IxmeVioDB conn=new IxmeVioDB(__conn);
			BuildMyControls(placeHolder,conn,dicParams);
		}
		public void BuildMyControls(PlaceHolder placeHolder,DbConnection __conn,string __xml,Hashtable dicParams)
		{
			IxmeVioDB conn=new IxmeVioDB(__conn);
			BuildMyControls(placeHolder,conn,__xml,dicParams);
		}

		public void BuildMyControls(Page page,Hashtable dicParams)
		{
			BuildMyControls(page,(IQConnection)null,string.Empty,dicParams);
		}
		public void BuildMyControls(Page page,string __xml)
		{
			BuildMyControls(page,(IQConnection)null,__xml,null);
		}
		public void BuildMyControls(Page page,string __xml,Hashtable dicParams)
		{
			BuildMyControls(page,(IQConnection)null,__xml,dicParams);
		}
		public void BuildMyControls(Page page,IQConnection __conn,string __xml)
		{
			BuildMyControls(page,__conn,__xml,null);
		}
		public void BuildMyControls(Page page,IQConnection __conn,Hashtable dicParams)
		{
			BuildMyControls(page,__conn,string.Empty,dicParams);
		}

		protected virtual void BuildMyControls(Page page,IQConnection __conn,string __xml,Hashtable dicParams)
		{
			// Looks up the placeholder on this page and not on the page argument.
			PlaceHolder placeHolder=FindPlaceHolder();
			
			if(placeHolder==null) 
				return;

			BuildMyControls(placeHolder,__conn,__xml,dicParams);
		}

		public void BuildMyControls(Page page,DbConnection __conn,string __xml)
		{
			BuildMyControls(page,__conn,__xml,null);
		}
		public void BuildMyControls(Page page,DbConnection __conn,Hashtable dicParams)
		{
			BuildMyControls(page,__conn,null,dicParams);
		}
		public void BuildMyControls(Page page,DbConnection __conn,string __xml,Hashtable dicParams)
		{
			IxmeVioDB conn=new IxmeVioDB(__conn);
			BuildMyControls(page,conn,__xml,dicParams);
		}
		#endregion

	}
}
