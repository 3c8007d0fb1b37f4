/*
 * Hosts a data-entry web control whose display is chosen by a named state (show, add, modify,
 * view, datetime, upload) kept in session. CreateChildControls takes the state from the
 * InputControlState request value or from session. ChangeState encodes its arguments into a
 * query-style string, saves the state and arguments, raises OnChangeState and hands the control to
 * a new state object that builds the child controls. Connection string, SQL, parameters and XML
 * configuration pass through to a lazily created QWebHelper. Session keys for state, arguments,
 * sorting and search all end with UniqueControlID, so ConnectionString and SQL should be set
 * before any of them are used.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using IxmeVio.Net;
using IxmeVio.Net.IData;

namespace IxmeVio.Net.WebInput
{
	//定义控件的属性
	[ToolboxData("<{0}:InputControl runat=server></{0}:InputControl>")]
	public class InputControl : System.Web.UI.WebControls.WebControl, INamingContainer,InputSetting
	{
		/// <summary>
		/// Handler list behind OnChangeState. ChangeState invokes it with the state name and the
		/// raw argument array just before each known state object is built.
		/// </summary>
		private ChangeStateEvent changeStateHandler=null;
		public event ChangeStateEvent OnChangeState
		{
			add
			{
				changeStateHandler += value;
			}
			remove
			{
				changeStateHandler -= value;
			}
		}
		/// <summary>
		/// State object built by the latest ChangeState call. It is replaced for each known state
		/// and left as it was for an unknown one.
		/// </summary>
		private _state controlState=null;
		/// <summary>
		/// Created on the first GetHelper call and then reused for the life of this control
		/// instance.
		/// </summary>
		private QWebHelper __helper=null;

		//几个图标的路径
		private string editIcon = "images/edit.gif";
		//文件上传文件的路径
		private string fileUploadUrl = "UpLoad.aspx";
		//日期选择器URL
		private string dateSelectUrl = "DateSel.aspx";

		//checkBox
		private int checkBoxesCols = 2;
		//最大记录数
		private int maxRecordNumber = 100;
		//最大字段宽度
		private int maxFieldWidth = 16;
		//上传的文件的虚拟路径
		private string uploadFileVPath = "uploadFiles";

		//各按钮路径
		private string addIcon = "images/add.gif";
		//[编辑
		private string modifyIcon = "images/modify.gif";

		//[查看
		private string viewIcon = "images/viewdetail.gif";
		//[删除
		private string deleteIcon = "images/delete.gif";
		//[返回
		private string returnIcon = "images/return.gif";
		//[确定修改
		private string modifyOkIcon = "images/modifyOK.gif";
		//[提交
		private string submitIcon = "images/submit.gif";
		//[文件浏览
		private string browseIcon = "images/browse.gif";
		//[日期选择
		private string dateSelectIcon = "images/selecttime.gif";

		//控件的CSS文件
		private string cssUrl = "html/QTable.css";
		//数据时间额格式 默认 yyyy-MM-dd
		private string datatimeformat = "yyyy-MM-dd";

		public InputControl()
		{
		}

		#region 属性
		/// <summary>
		/// 选择框每行显示多少个CheckBox
		/// </summary>
		public int CheckBoxesCols
		{
			set
			{
				this.checkBoxesCols=value;
			}
			get
			{
				return this.checkBoxesCols;
			}
		}
		public string DateSelectUrl
		{
			set
			{
				this.dateSelectUrl=value;
			}
			get
			{
				return this.dateSelectUrl;
			}
		}
		public string FileUploadUrl
		{
			set
			{
				this.fileUploadUrl=value;
			}
			get
			{
				return this.fileUploadUrl;
			}

		}
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string EditIcon
		{
			set
			{
				this.editIcon=value;
			}
			get
			{
				return this.editIcon ;
			}
		}
		public string ConnectionString
		{
			set
			{
				// Both accessors go through the helper's InputLib, so they act on whichever
				// InputLib the helper holds at the time; ReadXML replaces that object.
				GetHelper().InputLib.SetConnStr("",value);
			}
			get
			{
				return  GetHelper().InputLib.GetConnStr("");
			}
		}

		public string SQL
		{
			set
			{
				GetHelper().InputLib.SQL=value;
			}
			get
			{
				// The getter returns the result of ReplaceByParam rather than the stored text, and
				// that result feeds UniqueControlID.
				return  GetHelper().InputLib.ReplaceByParam(GetHelper().InputLib.SQL);
			}
		}

		public int MaxRecordNumber
		{
			set
			{
				this.maxRecordNumber=value;
			}
			get
			{
				return this.maxRecordNumber;
			}
		}
		public int  MaxFieldWidth
		{
			get
			{
				return this.maxFieldWidth;
			}
			set
			{
				this.maxFieldWidth=value;
			}
		}
		public string UploadFileVirtualPath
		{
			set
			{
				this.uploadFileVPath=value;
			}
			get
			{
				return this.uploadFileVPath;
			}
		}
		/// <summary>
		/// 增加记录icon
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string  AddIcon
		{
			set
			{
				this.addIcon=value;
			}
			get
			{
				return this.addIcon;
			}
		}
		/// <summary>
		/// 查看
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string  ViewIcon
		{
			set
			{
				this.viewIcon=value;
			}
			get
			{
				return this.viewIcon;
			}
		}
		/// <summary>
		/// 编辑Icon
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string  ModifyIcon
		{
			set
			{
				this.modifyIcon=value;
			}
			get
			{
				return this.modifyIcon;
			}
		}
		/// <summary>
		/// 删除Icon
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string  DeleteIcon
		{
			set
			{
				this.deleteIcon=value;
			}
			get
			{
				return this.deleteIcon;
			}
		}
		/// <summary>
		/// 返回Icon
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string ReturnIcon
		{
			set
			{
				this.returnIcon=value;
			}
			get
			{
				return this.returnIcon;
			}
		}
		/// <summary>
		/// 确认修改Icon
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string  ModifyOKIcon
		{
			set
			{
				this.modifyOkIcon=value;
			}
			get
			{
				return this.modifyOkIcon;
			}
		}
		/// <summary>
		/// 提交Icon
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string  SubmitIcon
		{
			set
			{
				this.submitIcon=value;
			}
			get
			{
				return this.submitIcon;
			}
		}
		/// <summary>
		/// 文件选择 Icon
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string  BrowseIcon
		{
			set
			{
				this.browseIcon=value;
			}
			get
			{
				return this.browseIcon;
			}
		}
		/// <summary>
		/// 日期控件的 Icon
		/// </summary>
		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string  DateSelectIcon
		{
			get
			{
				return dateSelectIcon;
			}
			set
			{
				this.dateSelectIcon=value;
			}
		}

		[System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor ), typeof(System.Drawing.Design.UITypeEditor))]
		public string CssUrl
		{
			get
			{
				return cssUrl;
			}
			set
			{
				cssUrl=value;
			}
		}
		public string DataTimeFormat
		{
			get
			{
				return datatimeformat;
			}
			set
			{
				this.datatimeformat=value;
			}
		}
		#endregion

		//############################################################
		//##  Public Methods..
		//############################################################
		public bool ReadXML(string s,IQConnection conn)
		{
			// Null or empty XML returns false and keeps the current InputLib. Otherwise a new
			// InputLib from CreateInputCoreClass is installed before ReadFromXML runs.
			if (s!=null && s.Length>0)
			{
				GetHelper().InputLib=IxmeVio.Net.InputLib.QHelper.CreateInputCoreClass();

				return GetHelper().ReadFromXML(s,conn);
			}
			else
			{
				return false;
			}

		}
		public void SetParam(string name,string val)
		{
			GetHelper().InputLib.SetParam(name,val);
		}

		[System.ComponentModel.Browsable(false)]
		internal QWebHelper GetHelper()
		{
			// Built with this control as owner; every property that reaches InputLib comes through
			// here.
			if (__helper==null)
				__helper=new QWebHelper(this);

			return __helper;
		}
		[System.ComponentModel.Browsable(false)]
		internal string BuildRequestUrl(string state)
		{
			return ControlStateUrl.BuildStateRequestUrl("InputControlState", state);
		}
		internal string UniqueControlID
		{
			get
			{
				// The key suffix is the session ID, then the unsigned hash of the raw URL, then
				// unsigned hashes of ConnectionString and SQL when they are non-null. Changing the
				// URL, connection string or SQL moves every session-backed property to fresh,
				// empty slots. A null connection string or SQL adds an empty part.
				string s1="";
				if (this.ConnectionString!=null)
				{
					// The (uint) cast keeps the hash non-negative, so no minus sign enters the
					// key.
					s1=(uint)this.ConnectionString.GetHashCode()+"";
				}
				string s2="";
				if (this.SQL!=null)
				{
					s2=(uint)this.SQL.GetHashCode()+"";
				}

				return HttpContext.Current.Session.SessionID+(uint)HttpContext.Current.Request.RawUrl.GetHashCode()+s1+s2;
			}
		}
		internal string SearchCondition
		{
			get
			{
				// Stored per session and per control key. Assigning null removes the entry instead
				// of storing null.
				return HttpContext.Current.Session["SearchCondition"+UniqueControlID] as string;

			}
			set
			{
				if (value==null)
					HttpContext.Current.Session.Remove("SearchCondition"+UniqueControlID);
				else
					HttpContext.Current.Session["SearchCondition"+UniqueControlID]=value;

			}
		}
		internal string[] Sorts
		{

			get
			{

				return HttpContext.Current.Session["Sorts"+UniqueControlID] as string[];

			}
			set
			{
				if (value==null)
					HttpContext.Current.Session.Remove("Sorts"+UniqueControlID);
				else
				{
					// Joining with commas and assigning SortExpression applies its toggle rule.
					// Setting {"Name"} twice gives "Name desc", while {"Name","Age"} gives
					// "Name,Age" unchanged. A null array removes only the Sorts entry and leaves
					// SortExpression as it was.
					HttpContext.Current.Session["Sorts"+UniqueControlID]=value;
					this.SortExpression=string.Join(",",value);
				}

			}
		}
		internal string SortExpression
		{
			get
			{

				return HttpContext.Current.Session["SortExpression"+UniqueControlID] as string;

			}
			set
			{
				if (value==null)
					HttpContext.Current.Session.Remove("SortExpression"+UniqueControlID);
				else
				{
					string temp=HttpContext.Current.Session["SortExpression"+UniqueControlID] as string;


					// Setting the same single-column expression twice in a row appends " desc", so
					// a repeated click toggles the direction. "Name" is stored as "Name", a second
					// "Name" is stored as "Name desc", and a third "Name" is stored as "Name"
					// because it no longer matches. Multi-column values, and values already
					// containing " desc" in any case, are stored as given.
					if (temp==value
						&& value.Trim().Length>0 
						&& temp.IndexOf(",")<0 
						&& temp.ToLower().IndexOf(" desc")<0)
						HttpContext.Current.Session["SortExpression"+UniqueControlID]=value+" desc";
					else
						HttpContext.Current.Session["SortExpression"+UniqueControlID]=value;
				}
			}
		}



		//############################################################
		//##  Public Methods..
		//############################################################
		public bool AddToParent(Control parent)
		{
			// Returns true only when ControlStateUrl.HandleResourceRequest reports the request
			// handled. Otherwise it returns false, whether or not the control was added.
			return this.AdjustControlEnvironment(parent,true);
		}
		//############################################################
		//##  Private Methods..
		//############################################################
		bool AdjustControlEnvironment()
		{
			// Uses the current parent and never adds, so only the resource check or the popup
			// rearrangement can act.
			return this.AdjustControlEnvironment(this.Parent,false);
		}
		bool AdjustControlEnvironment(Control parent,bool forAdd)
		{
			if (ControlStateUrl.HandleResourceRequest())
				return true;
			// A parent without a Page stops here, before any request value is read.
			if (parent.Page==null)
				return false;

			string s= HttpContext.Current.Request["InputControlState"];
			// The date picker, upload and editor popups reuse this page. The page's form is emptied
			// and holds only this control, so nothing else renders. Returns false even after
			// rearranging.
			if (s=="datetime" || s=="upload" || s=="htmleditor")
			{
				// Only Page.Form is examined. If it is null or not an HtmlForm, nothing is moved
				// and false is still returned.
				foreach(Control c in new Control[]{parent.Page.Form})
				{
					if (c is HtmlForm)
					{
						// Children are removed from the front until none remain; then this control
						// is added at full width as the form's only child.
						while(c.Controls.Count>0)
							c.Controls.RemoveAt(0);
						this.Width = Unit.Percentage(100);
						c.Controls.Add(this);
						break;
					}
				}
				return false;
			}
			else if(forAdd)
			{
				// On a normal request through AddToParent, the control is appended at full width
				// to the given parent.
				this.Width = Unit.Percentage(100);
				parent.Controls.Add(this);
			}
			return false;
		}


		//############################################################
		//##  The 运行级控制...
		//############################################################
		internal void ChangeState(string state,NameValueCollection args)
		{
			string args2 = "";
			string fix = "";
			// Builds key=value pairs joined by &, with both sides URL-encoded. For example, {id:"a
			// b", x:"1"} gives "id=a+b&x=1" and an empty collection gives "". The result is passed
			// as one string, so the other overload stores it unchanged.
			foreach(string akey in args.AllKeys)
			{
				args2 += fix + "" + HttpContext.Current.Server.UrlEncode(akey) + "" +
					"=" + HttpContext.Current.Server.UrlEncode(args[akey]) + "";
				fix = "&";
			}
			ChangeState(state,args2);
		}
		
		internal void ChangeState(string state,params string[] args)
		{
			string args2 = "";
			string fix = "";
			// A single argument is taken as an already encoded string and stored as is; a null one
			// removes the session entry. Otherwise arguments are read as name/value pairs and an
			// odd last element is dropped. For example, ("id","7","x") gives "id=7", and no
			// arguments give "".
			if (args.Length==1)
			{
				args2=args[0];
			}
			else
			{
				for (int i=0;i<args.Length-1;i+=2)
				{
					args2 += fix + "" + HttpContext.Current.Server.UrlEncode(args[i]) + "" +
						"=" + HttpContext.Current.Server.UrlEncode(args[i+1]) + "";
					fix = "&";
				}
			}
			// Arguments and state are stored before the handler and state object run, so anything
			// reading State or StateArgs during them sees the new values.
			this.StateArgs = args2;
			this.State = state;
			// Each known state raises OnChangeState first, then builds a new state object and
			// calls Handle with the stored argument string. Any other value, including
			// "htmleditor", raises nothing and builds nothing here.
			if (state == "show")
			{
				if (changeStateHandler!=null)
					changeStateHandler(state,args);
				controlState = new _state4ListView();
				controlState.Handle(this, this.StateArgs);
			}
			else if(state == "add")
			{
				if (changeStateHandler!=null)
					changeStateHandler(state,args);
				controlState = new _state4Add();
				controlState.Handle(this, this.StateArgs);
			}
			else if(state=="modify")
			{
				if (changeStateHandler!=null)
					changeStateHandler(state,args);
				controlState = new _state4Modify();
				controlState.Handle(this, this.StateArgs);
			}
			else if(state == "view")
			{
				if (changeStateHandler!=null)
					changeStateHandler(state,args);
				controlState = new _state4View();
				controlState.Handle(this, this.StateArgs);
			}
			else if(state == "datetime")
			{
				if (changeStateHandler!=null)
					changeStateHandler(state,args);
				controlState = new DateTimeSelectState();
				controlState.Handle(this,this.StateArgs);
			}
			else if(state == "upload")
			{
				if (changeStateHandler!=null)
					changeStateHandler(state,args);
				controlState = new _state4FileUpload();
				controlState.Handle(this,this.StateArgs);
			}

		}
		protected override void CreateChildControls()
		{
			base.CreateChildControls();			
			//初始化控制的状态 根据状态的不同去构建不同的子级控件:增加 修改 删除 查看 查询 排序.....

			string state0 = this.Page.Request["InputControlState"];
			if (state0!=null)
				this.State = state0;
			// StateArgs is a single string, so it binds to the params overload as one element and
			// is stored back unchanged.
			this.ChangeState(this.State,this.StateArgs);
			

		}
		public string State
		{
			set
			{
				if (value==null)
					HttpContext.Current.Session.Remove("State"+this.UniqueControlID);
				else
					HttpContext.Current.Session["State"+this.UniqueControlID]=value;
			}
			get
			{
				// With no stored state the getter returns "show", so a fresh session or a new
				// UniqueControlID starts in that state.
				if (HttpContext.Current.Session["State"+this.UniqueControlID]==null)
					return "show";
				else
					return HttpContext.Current.Session["State"+this.UniqueControlID] as string;
			}
		}
		string StateArgs
		{
			set
			{
				if (value==null)
					HttpContext.Current.Session.Remove("StateArgs"+this.UniqueControlID);
				else
					HttpContext.Current.Session["StateArgs"+this.UniqueControlID]=value;
			}
			get
			{
				// Encoded argument string for the current state, read back by CreateChildControls
				// on every later request.
				return HttpContext.Current.Session["StateArgs"+this.UniqueControlID] as string;
			}
		}
		
	}
	//创建控件的模版类
	internal class TemplateItem : ITemplate
	{
		/// <summary>
		/// InstantiateIn passes the container to every subscribed CreateChild handler. With no
		/// handler, the container is left as it was.
		/// </summary>
		private CreateChildDelegate createChildHandler=null;
		public event CreateChildDelegate CreateChild
		{
			add
			{
				createChildHandler += value;
			}
			remove
			{
				createChildHandler -= value;
			}
		}
		public void InstantiateIn(System.Web.UI.Control container)
		{
			if (createChildHandler!=null)
				createChildHandler(container);
		}
	}

	/// <summary>
	/// 用于控件输出HTML时对内容编码的类
	/// </summary>
	internal sealed class ContentEncoder 
	{       
		// Prevent instantiation of this class
		private ContentEncoder() {}
   
		// HTML encoding
		internal static string HtmlEncode(string s)
		{
			string s2=HttpContext.Current.Server.HtmlEncode(s);
			// Apostrophes become &#39; so the text can sit inside single-quoted attributes or
			// script strings.
			return s2.Replace("'","&#39;");
		}
		// C# string encoding
		internal static string StringEncode(string s) 
		{
			// Backslashes are doubled first, so the ones added before quotes are not doubled
			// again. For example, a'b\c becomes a\'b\\c.
			return s.Replace("\\","\\\\").Replace("'","\\'").Replace("\"","\\\"");
		}
		// URL encoding
		internal static string UrlEncode(string s)
		{
			string s2=HttpContext.Current.Server.UrlEncode(s);
			return s2;
		}
	}
}
