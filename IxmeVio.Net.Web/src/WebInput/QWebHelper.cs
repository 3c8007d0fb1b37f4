/*
 * Builds the HTML and client-side JavaScript for a web data-entry form on top of the QHelper base.
 * Most of its settings (stylesheet URL, icons, popup URLs, widths, checkbox columns) read and
 * write the InputSetting passed to the constructor. GenerateInputHtml takes the edit template from
 * InputLib, wraps it in a table after a stylesheet link, and swaps each field placeholder for that
 * field's rendered control, registering every display in FieldDisplays. It then appends controls
 * for key fields that have no edit field, unless the form is view-only. GenerateAllInternalScript
 * joins the validation and popup script blocks, and the static GenFilePath picks a month folder
 * and numbered subfolder for stored files.
 */
using System;
using System.IO;
using IxmeVio.Net;
using IxmeVio.Net.IData;
using IxmeVio.Net.InputLib;

using System.Web;
using System.Web.UI;

using System.Web.UI.WebControls;


namespace IxmeVio.Net.WebInput
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class QWebHelper:IxmeVio.Net.InputLib.QHelper
	{
		public bool  isAppendState=false;
		public bool  justView=false;
		/// <summary>
		/// Shared by every setting property below, so a null InputSetting makes each of them throw
		/// NullReferenceException.
		/// </summary>
		InputSetting inputsetting=null;
		internal QWebHelper(InputSetting set)
		{
			inputsetting=set;
		}
		/// <summary>
		/// Chains to the one-argument constructor so inputsetting is already assigned when
		/// ReadFromXML runs.
		/// </summary>
		internal QWebHelper(InputSetting set,string sXML,IxmeVio.Net.IData.IQConnection conn):this(set)
		{
			ReadFromXML(sXML,conn);
		}
		internal string CssUrl
		{
			get {return inputsetting.CssUrl;
			}
			set{inputsetting.CssUrl=value;
			}
		}
		internal int MaxFieldWidth
		{
			get {
				return inputsetting.MaxFieldWidth;
			}
			set
				{
					inputsetting.MaxFieldWidth=value;
				}
		}
		internal string EditIcon
		{
			get {
				return inputsetting.EditIcon;

			}
			set{
				inputsetting.EditIcon=value;
			}
		}
		internal string BrowseIcon
		{
			get {return inputsetting.BrowseIcon;
			}
			set{inputsetting.BrowseIcon=value;
			}
		}
		internal bool IsAppendState
		{
			get{return isAppendState;}
			set{isAppendState=value;}
		}
		internal bool JustView
		{
			get{
				// Append state overrides view-only: with both flags true this returns false, so
				// key field controls are still rendered.
				if(IsAppendState)return false;
				else
					return justView;
			}
			set{
				justView=value;}
		}
		internal int CheckBoxesCols
		{
			get{ return inputsetting.CheckBoxesCols;
			}
			set{inputsetting.CheckBoxesCols=value;
			}
		}
		
		internal string DateSelectIcon
		{
			get{return inputsetting.DateSelectIcon;
			}
			set{inputsetting.DateSelectIcon=value;
			}
		}
		internal string DateSelectUrl
		{
			get{return inputsetting.DateSelectUrl;
			}
			set{inputsetting.DateSelectUrl=value;
			}
		}
		internal string FileUploadUrl
		{
			get{return inputsetting.FileUploadUrl;
			}
			set{inputsetting.FileUploadUrl=value;
			}
		}
		


		internal string GenerateInputHtml()
		{
			// Cleared so FieldDisplays holds only this call's displays; the indexer assignments
			// below overwrite a repeated field name.
			FieldDisplays.Clear();
			// The as cast yields null when InputLib is not an EditFields, and the next line then
			// throws.
			EditFields efs=InputLib as EditFields;
			string res=efs.CreateEditHtmlTemplate();
			res=res.Insert(0,"<TABLE BORDER=\"1\" CELLPADDING=\"0\" CELLSPACING=\"0\" CLASS=\"QInputTable\">\r\n");
			res+="</TABLE>\r\n";
			// Inserted at position 0 after the table tag, so the output starts with the LINK
			// element and then the TABLE.
			res=res.Insert(0,"<LINK HREF='"+CssUrl+"' type='text/css' rel='stylesheet'>\r\n");
			foreach(EditField efd in EditFields)
			{
				string fieldname=efd.FieldName;
				int width=efd.WidthInPix;
				FieldDisplay fdisp=FieldDisplay.Create(fieldname,this);
				FieldDisplays[fieldname]=fdisp;
				fdisp.BuildDisplayControl(width);
				
				StringWriter sw=new StringWriter();
				HtmlTextWriter output=new HtmlTextWriter(sw);
				fdisp.DisplayControl.RenderControl(output);

				sw.Close();
				string html=sw.ToString();
				
				// Strips one leading <TD> and one trailing </TD> from the rendered control, using
				// a marker so only the very first and very last tags match; 9 characters is the
				// length of "<TD></TD>", the shortest string holding both. Example:
				// "<td><input></td>" becomes "<input>".
				if(html.Length>8)
				{
					html=html.Insert(0,"||---------||");
					html=html.Replace("||---------||<TD>","");
					html=html.Replace("||---------||<td>","");
					html=html.Replace("||---------||","");
					html+="||---------||";
					html=html.Replace("</TD>||---------||","");
					html=html.Replace("</td>||---------||","");
					html=html.Replace("||---------||","");
				}
				
				// A field with no matching "[--FIELD--]name[--FIELD--]" placeholder in the
				// template has its rendered HTML dropped.
				res=res.Replace("[--FIELD--]"+fieldname+"[--FIELD--]",html);
			}
			
			foreach(string fieldname in KeyFieldNames)
			{
				// View-only mode skips all key fields, not just the current one.
				if(JustView)break;
                
				// Keys already rendered as edit fields are skipped, so each field gets only one
				// control.
				if(FindEditField(fieldname)!=null)continue;
				FieldDisplay fdisp=FieldDisplay.Create(fieldname,this);
				FieldDisplays[fieldname]=fdisp;

				fdisp.BuildDisplayControl(0);
				
				StringWriter sw=new StringWriter();
				HtmlTextWriter output=new HtmlTextWriter(sw);
				fdisp.DisplayControl.RenderControl(output);

				sw.Close();
				string html=sw.ToString();
				
				// Same tag stripping as for edit fields; the final Replace removes any marker left
				// when no tag matched.
				if(html.Length>8)
				{
					html=html.Insert(0,"||---------||");
					html=html.Replace("||---------||<TD>","");
					html=html.Replace("||---------||<td>","");
					html+="||---------||";
					html=html.Replace("</TD>||---------||","");
					html=html.Replace("</td>||---------||","");
                    html=html.Replace("||---------||","");
				}
				
				// Appended after the closing TABLE tag, so these controls sit outside the table.
				res+=html;
			}
			return res;
		}
		public static void GenFilePath(string path,out string subPath1,out string subPath2)
		{
			// Month folder name in yyyy-MM form from the server clock, so files are grouped per
			// calendar month.
			subPath1=DateTime.Now.ToString("yyyy-MM");
			if(!System.IO.Directory.Exists(path))System.IO.Directory.CreateDirectory(path);
			if(!System.IO.Directory.Exists(path + @"\" + subPath1))System.IO.Directory.CreateDirectory(path +@"\" + subPath1);
			subPath2="1";
			// Folder "1" is always created, so the scan below finds its first missing folder at 2
			// or higher and i-1 is never 0.
			if(!System.IO.Directory.Exists(path + @"\" +subPath1+ @"\" + subPath2))System.IO.Directory.CreateDirectory(path + @"\" +subPath1 +@"\" + subPath2);
			int i;
			for(i=1;true;i++)
			{
				// Stops at the first missing number, so i-1 is the last folder in an unbroken run
				// from 1; gaps after it are not seen.
				if(!System.IO.Directory.Exists(path + @"\" + subPath1 + @"\" + i))
				{
					int j=System.IO.Directory.GetFiles(path + @"\" + subPath1 + @"\" + (i-1) ).Length;
					// GetFiles counts files only, not subfolders. Example: folders 1 to 3 exist
					// and 3 holds 100 files, so i is 4 and subPath2 becomes "4", created below;
					// with 99 files it stays "3".
					if(j>=100)
					{
						subPath2=(i).ToString();
					}
					else
					{
						subPath2=(i-1).ToString();
					}
					break;
				}
			}
			if(!System.IO.Directory.Exists(path + @"\" +subPath1 +@"\" + subPath2))System.IO.Directory.CreateDirectory(path +@"\" +subPath1 + @"\" + subPath2);
		}

		/// <summary>
		/// Each generator returns its own script element, so the blocks are independent and only
		/// their concatenation order differs.
		/// </summary>
		internal string GenerateAllInternalScript()
		{
			string res;
			res=GenerateNumCheckScript();
			res+=GenerateStrCheckScript();
			res+=GenerateFileUploadScript();
			res+=GenerateDateSelectScript();
			res+=GenerateDateCheckScript();
			return res;
		}
		private string GenerateDateSelectScript()
		{
			string res="\r\n\t\t<script language='javascript'>\r\n";
					
			res+=
"\t\t\t<!--\r\n\t\t\tvar myWindow=null;\r\n";
			res+=
"\t\t\tfunction selectTime(strtag)\r\n\t\t\t{\t\r\n";
		
			// Uses window.event for the click position and clamps it so the 300-pixel-wide popup
			// and a 280-pixel height fit on the available screen.
			res+=
"\t\t\t\tx=window.event.screenX;\r\n\t\t\t\ty=window.event.screenY;\r\n\t\t\t\tw=screen.availWidth;\r\n\t\t\t\th=screen.availHeight;\r\n\t\t\t\tif(x>w-300)x=w-300;\r\n\t\t\t\tif(y>h-280)y=h-280;\r\n";

			// An open popup is reused and focused rather than reopened; strtag becomes the window
			// name.
			res+=
"\t\t\t\tif(!myWindow||myWindow.closed)\r\n\t\t\t\t{myWindow=window.open('"+DateSelectUrl+"',strtag,'left='+x+',top='+y+',height=240,width=300,status=no,toolbar=no,menubar=no,location=no');}\r\n";

			res+=
"\r\n\t\t\t\telse\r\n\t\t\t\t{\r\n\t\t\t\t\tmyWindow.focus();\r\n\t\t\t\t}\r\n\t\t\t}\r\n\t\t\t-->\r\n\t\t</script>\r\n\t\t\t";
			return res;
		}
		
		private string GenerateFileUploadScript()
		{
			// addLinkToParent shows an anchor to the uploaded file before obj and stores the
			// anchor markup in obj.value. Text longer than MaxFieldWidth+1 is cut to MaxFieldWidth
			// characters plus "...": with 10, a 12-character name shows 10 characters and "...",
			// an 11-character name shows in full. An existing first-child anchor is replaced
			// rather than duplicated.
			string res=
"\r\n\t\t<script language='javascript'>\r\n\t\t\t<!--\r\n\t\t\t\tfunction addLinkToParent(obj,fileUrl,docName)\r\n\t\t\t\t{\r\n\t\t\t\t\tif(obj)\r\n\t\t\t\t\t{\r\n\t\t\t\t\t\tvar pobj=obj.parentElement;\r\n\t\t\t\t\t\tif(pobj)\r\n\t\t\t\t\t\t{\r\n\t\t\t\t\t\t\tvar link=document.createElement('a');\r\n\t\t\t\t\t\t\tlink.href=fileUrl;\r\n\t\t\t\t\t\t\tif(docName.length>"+(MaxFieldWidth+1)+")\r\n\t\t\t{\r\n\t\t\t\tlink.innerText=docName.substr(0,"+MaxFieldWidth+")+'...';\r\n\t\t\t}\r\n" +
"\r\n\t\t\t\t\t\t\telse\r\n\t\t\t\t\t\t\t\tlink.innerText=docName;\r\n\t\t\t\t\t\t\tlink.title=docName;\r\n\t\t\t\t\t\t\tlink.target='_blank';\r\n\t\t\t\t\t\t\tobj.value='<a target=\\'_blank\\' href=\\''+fileUrl+'\\' title=\\''+docName+'\\'>'+link.innerText+'</a>';\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\tvar cobj=pobj.firstChild;\r\n\t\t\t\t\t\t\tif(cobj)\r\n\t\t\t\t\t\t\t{\r\n\t\t\t\t\t\t\t\tif(cobj.tagName=='A')\r\n\t\t\t\t\t\t\t\t\tcobj.replaceNode(link);\r\n\t\t\t\t\t\t\t\telse\r\n\t\t\t\t\t\t\t\t\tpobj.insertBefore(link,cobj);\r\n\t\t\t\t\t\t\t}\r\n\t\t\t\t\t\t\telse\r\n\t\t\t\t\t\t\t\tpobj.appendChild(link);\r\n\t\t\t\t\t\t}\r\n\t\t\t\t\t}\r\n\t\t\t\t}\r\n";
				// selectDoc clamps the click position for a 270 by 140 area and opens
				// FileUploadUrl in a 270 by 100 popup named strtag.
				res+=
"\t\t\t\tfunction selectDoc(strtag)\r\n\t\t\t\t{\tx=window.event.screenX;\r\n\t\t\t\t\ty=window.event.screenY;\r\n\t\t\t\t\tw=screen.availWidth;\r\n\t\t\t\t\th=screen.availHeight;\r\n\t\t\t\t\tif(x>w-270)x=w-270;\r\n\t\t\t\t\tif(y>h-140)y=h-140;\r\n";
				
				
				res+=
"\t\t\t\t\twindow.open('" +FileUploadUrl+"',strtag,'left='+x+',top='+y+',height=100,width=270,status=no,toolbar=no,menubar=no,location=no');\r\n\r\n\t\t\t\t}\r\n\t\t\t-->\r\n\t\t</script>\r\n\t\t\t";
			return res;
		}
		
		private string GenerateStrCheckScript()
		{
			// checkStr only alerts when the length exceeds l; it neither blocks input nor trims
			// it.
			string res="\r\n\t\t<script language='javascript'>\r\n\t\t\t<!--\r\n\t\t\t\tfunction checkStr(str,l)\r\n\t\t\t\t{\r\n\t\t\t\t\tvar ll=str.length;\r\n\t\t\t\t\tif(ll>l)alert(str+'---文本过长,长度不超过'+l+'!');\r\n\t\t\t\t}\r\n\t\t\t-->\r\n\t\t</script>\r\n\t\t\t";
			return res;
		}
		
		private string GenerateNumCheckScript()
		{
			// checkNum allows an optional minus, digits, an optional point and digits, and alerts
			// unless the match covers the whole string. Example: "-12.5" passes; "12a" matches
			// only "12", length 2 against 3, and alerts. Empty input is skipped.
			string res="\r\n\t\t<script language='javascript'>\r\n\t\t\t<!--\r\n\t\t\t\tfunction checkNum(num)\r\n\t\t\t\t{\r\n\t\t\t\t\tvar pt=/-?([0-9]*)\\.?([0-9]*)/;\r\n\t\t\t\t\tvar r=num.match(pt);\r\n\t\t\t\t\tvar l=num.length;\r\n\t\t\t\t\tif(l>0)\r\n\t\t\t\t\t{\r\n\t\t\t\t\t\tif(r.index!=0||r.index+r[0].length!=l)alert(num+'---数值格式错误!');\r\n\t\t\t\t\t}\r\n\t\t\t\t}\r\n\t\t\t-->\r\n\t\t</script>\r\n\t\t\t";
			return res;
		}
		
		
		/// <summary>
		/// checkDate accepts yyyy-M-d with dashes and surrounding whitespace, skips empty input,
		/// and alerts on year below 1, month outside 1 to 12 or a day beyond the month's length.
		/// February allows 29 days in Gregorian leap years: 2000 is leap (divisible by 400), 1900
		/// is not, so 1900-02-29 alerts.
		/// </summary>
		private string GenerateDateCheckScript()
		{
			return
"\r\n\t\t<script language='javascript' >\r\n\t\t\t<!--\r\n"+
"\t\t\t\tfunction checkDate(val)\r\n"+
"\t\t\t\t{  if(val=='')return;\r\n"+
"\t\t\t\t\texp=new RegExp('^\\\\s*(\\\\d{4})(?:[-])(\\\\d{1,2})(?:[-])(\\\\d{1,2})\\\\s*$');\r\n"+
"\t\t\t\t\tm=val.match(exp);\r\n"+
"\t\t\t\t\tif(m==null)\r\n"+
"\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\talert(val+'---日期格式错误,格式应为:yyyy-MM-dd.');\r\n"+
"\t\t\t\t\t\treturn;\r\n"+
"\t\t\t\t\t}\r\n"+
"\t\t\t\t\tvar year=parseInt('0'+RegExp.$1,10);\r\n"+
"\t\t\t\t\tvar month=parseInt('0'+RegExp.$2,10);\r\n"+
"\t\t\t\t\tvar day=parseInt('0'+RegExp.$3,10);\r\n"+
"\t\t\t\t\tif(year<1)\r\n"+
"\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\talert(val+'---年份错!');\r\n"+
"\t\t\t\t\t\treturn;\r\n"+
"\t\t\t\t\t}\r\n"+
"\t\t\t\t\tswitch(month)\r\n"+
"\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\tcase 1:\r\n"+
"\t\t\t\t\t\tcase 3:\r\n"+
"\t\t\t\t\t\tcase 5:\r\n"+
"\t\t\t\t\t\tcase 7:\r\n"+
"\t\t\t\t\t\tcase 8:\r\n"+
"\t\t\t\t\t\tcase 10:\r\n"+
"\t\t\t\t\t\tcase 12:\r\n"+
"\t\t\t\t\t\t\tif(day<1 || day>31)\r\n"+
"\t\t\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\t\t\talert(val+'---日期错!');\r\n"+
"\t\t\t\t\t\t\t\treturn;\r\n"+
"\t\t\t\t\t\t\t}\r\n"+
"\t\t\t\t\t\t\tbreak;\r\n"+
"\t\t\t\t\t\tcase 4:\r\n"+
"\t\t\t\t\t\tcase 6:\r\n"+
"\t\t\t\t\t\tcase 9:\r\n"+
"\t\t\t\t\t\tcase 11:\r\n"+
"\t\t\t\t\t\t\tif(day<1 || day>30)\r\n"+
"\t\t\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\t\t\talert(val+'---日期错!');\r\n"+
"\t\t\t\t\t\t\t\treturn;\r\n"+
"\t\t\t\t\t\t\t}\r\n"+
"\t\t\t\t\t\t\tbreak;\r\n"+
"\t\t\t\t\t\tcase 2:\r\n"+
"\t\t\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\t\t\tif(  (year % 100!=0 && year%4==0)\r\n"+
"\t\t\t\t\t\t\t\t\t||\r\n"+
"\t\t\t\t\t\t\t\t\t(year%100==0 &&year%400==0) )\r\n"+
"\t\t\t\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\t\t\t\tif(day<1|| day>29)\r\n"+
"\t\t\t\t\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\t\t\t\t\talert(val+'---日期错!');\r\n"+
"\t\t\t\t\t\t\t\t\t\treturn;\r\n"+
"\t\t\t\t\t\t\t\t\t}\r\n"+
"\t\t\t\t\t\t\t\t}\r\n"+
"\t\t\t\t\t\t\t\telse\r\n"+
"\t\t\t\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\t\t\t\tif(day<1 || day>28)\r\n"+
"\t\t\t\t\t\t\t\t\t{\r\n"+
"\t\t\t\t\t\t\t\t\t\talert(val+'---日期错!');\r\n"+
"\t\t\t\t\t\t\t\t\t\treturn;\r\n"+
"\t\t\t\t\t\t\t\t\t}\r\n"+
"\t\t\t\t\t\t\t\t}\r\n"+
"\t\t\t\t\t\t\t}\r\n"+
"\t\t\t\t\t\t\tbreak;\r\n"+
"\t\t\t\t\t\tdefault:\r\n"+
"\t\t\t\t\t\t\talert(val+'---月份错!');\r\n"+
"\t\t\t\t\t}\r\n"+
"\t\t\t\t}\r\n"+
"\t\t\t-->\r\n\t\t</script>\r\n\t\t\t";
		}
	}
}
