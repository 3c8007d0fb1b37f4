/*
 * Defines the delegate and interface contracts shared by the web input controls. They are a
 * generic sender-plus-argument event, a host callback taking a state name and string arguments,
 * settings for paths, icons, widths and the data source, and a per-control state handler.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using IxmeVio.Net ;
using IxmeVio.Net.IData ;
using IxmeVio.Net.InputLib ;

namespace IxmeVio.Net.WebInput
{
	/// <summary>
	/// ComVisible(false) keeps the generic delegate out of COM, which cannot expose generic types.
	/// </summary>
	[ComVisible(false)]
	public delegate void MyEventHandler<T>(Object sender, T e);

	// for host use
	public delegate bool ChangeStateEvent(string state,params string[] args);

	internal interface InputSetting
	{
		string CssUrl{get;set;}
		int MaxFieldWidth{get;set;}
		int CheckBoxesCols{get;set;}
		string DateSelectIcon{get;set;}
		string DateSelectUrl{get;set;}
		string FileUploadUrl{get;set;}
		string UploadFileVirtualPath{get;set;}
		string DataTimeFormat{get;set;}
		string EditIcon{get;set;}
		string BrowseIcon{get;set;}
		string ConnectionString{get;set;}
		string SQL{get;set;}
	}

	internal interface IControlState
	{
		void Handle(object ctrl,string stateargs);
	}
}
