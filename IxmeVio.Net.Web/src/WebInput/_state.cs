/*
 * Base for the input control's states. Handle(object, string) stores the InputControl, parses the
 * state arguments, clears the control's children, and then calls the subclass's Handle, which
 * rebuilds the UI. Subclasses read the arguments through StateArgs and reach helpers through
 * MyControl.
 */
using System;
using System.Web;
using System.Collections.Specialized;

namespace IxmeVio.Net.WebInput
{
	abstract class _state : IControlState
	{
		#region 处理
		abstract protected void Handle();
		public void Handle(object inputctrl,string stateargs)
		{
			inputControl=(InputControl)inputctrl;

			if(stateargs!=null)
			{
				// Pairs are split on '&' and both sides are URL-decoded. A pair without exactly
				// one '=' is dropped, such as "a" or "a=b=c". A repeated key keeps its last value,
				// and arguments from earlier calls on the same instance remain.
				foreach(string pair in stateargs.Split('&'))
				{
					string[] parts=pair.Split('=');
					if(parts.Length==2)
						stateArgs[HttpContext.Current.Server.UrlDecode(parts[0])]=HttpContext.Current.Server.UrlDecode(parts[1]);
				}
			}

			inputControl.Controls.Clear();

			Handle();
		}
		#endregion

		#region 公共属性
		private InputControl inputControl=null;
		protected InputControl MyControl { get { return inputControl; } }
		public IxmeVio.Net.InputLib.InputLib InputLib{ get { return inputControl.GetHelper().InputLib; } }
		internal QWebHelper WebHelper { get { return inputControl.GetHelper(); } }
		#endregion

		#region 继承的属性
		private NameValueCollection stateArgs=new NameValueCollection();

		protected NameValueCollection StateArgs { get { return stateArgs; } }
		#endregion
	}
}
