/*
 * Page that builds an input form into the "placeHolderInput" placeholder. The base QPage resolves
 * the XML file and parameters and then calls the overridden BuildMyControls. Here an InputControl
 * reads that XML, gets its parameters, and is added to the placeholder.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using IxmeVio.Net.WebInput;
using IxmeVio.Net.IData;

namespace IxmeVio.Net.Web
{
	public class QInputPage : QPage
	{
		private InputControl InputControl1;
		protected override string __placeHolderBody { get { return "placeHolderInput"; } }

		protected override void BuildMyControls(PlaceHolder placeHolder,IQConnection __conn,string __xml,Hashtable dicParams,string __param)
		{
			__myconn=__conn;
			InputControl1=new InputControl();

			// The XML is read before any SetParam call, so parameters are applied to a control
			// that is already configured.
			InputControl1.ReadXML(__xml,__conn);

			//从置参数的值
			if(dicParams!=null)
			{
				// Entries with an empty key or a null value are skipped, and other values are
				// converted to strings.
				foreach(string key in dicParams.Keys)
				{
					if(string.IsNullOrEmpty(key)) continue;
					if(dicParams[key]==null) continue;
					InputControl1.SetParam(key,System.Convert.ToString(dicParams[key]));
				}
			}

			//给变量表中加参数
			if(!string.IsNullOrEmpty(__param))
			{
				// The "Params" string can use any of ';', ',', '|', '/' or '\' between pairs.
				// These are set after the dictionary values, so the same key here wins.
				string[] ss=__param.Split(";,|/\\".ToCharArray());
				foreach(string s in ss)
				{
					if(string.IsNullOrEmpty(s)) continue;
					// Only the first two pieces are used. For example, "a=b=c" sets a to "b", and
					// a bare "a" sets a to an empty string.
					string[] s1=s.Split('=');
					if(s1.Length>=2)
					{
						InputControl1.SetParam(s1[0],s1[1]);
					}
					else if(s1.Length>=1)
					{
						InputControl1.SetParam(s1[0],string.Empty);
					}
				}
			}

				

			InputControl1.AddToParent(placeHolder);
		}

		private IQConnection __myconn=null;
	}
}
