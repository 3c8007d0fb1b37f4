/*
 * Builds the HTML controls for one form field inside a table cell and later reads the posted value
 * back for that field. Create picks a concrete subclass from the view mode and the edit field's
 * show type, then sets its field name and InputInfo, both of which every build step reads.
 * BuildDisplayControl fills the cell exposed by DisplayControl through the overridable
 * BuildInputCell, and BuildFieldValue reads the field from the current request and hands it to
 * InputInfo as the new value. Most editable layouts also emit a hidden "<field>_old" control
 * carrying the value shown when the page was built.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace IxmeVio.Net.WebInput
{
	internal abstract class FieldDisplay : IxmeVio.Net.InputLib.QHelper.IFieldDisplay
	{
        public void DataSave()
        {
        }

		/// <summary>
		/// The one cell this display fills; it is created here, so DisplayControl is never null
		/// even before BuildDisplayControl runs.
		/// </summary>
		private HtmlTableCell parentControl=new HtmlTableCell();
		private string fieldname=null;
		private QWebHelper inputinfo=null;

		public string FieldName
		{
			get
			{
				return fieldname;
			}
			set
			{
				fieldname=value;
			}
		}

		public QWebHelper InputInfo
		{
			get
			{
				return inputinfo;
			}
			set
			{
				inputinfo=value;
			}
		}

	
		public HtmlTableCell DisplayControl
		{
			get
			{
				return parentControl;
			}
		}

		/// <summary>
		/// Width is passed through to the subclass's layout, where the helpers below turn it into a
		/// CSS pixel width.
		/// </summary>
		public void BuildDisplayControl(int width)
		{
			BuildInputCell(parentControl,width);
		}

		/// <summary>
		/// Reads the posted value by the field name, which is the Name that the helpers give to the
		/// main input control.
		/// </summary>
		public void BuildFieldValue()
		{
			string oldvalue=HttpContext.Current.Request[fieldname+"_old"];
			string newvalue=null;
			string showType=string.Empty;
			IxmeVio.Net.InputLib.EditField editField=inputinfo.FindEditField(fieldname);
			if(editField!=null) showType=editField.ShowType.ToLower();

			IxmeVio.Net.InputLib.QHelper.ReleaseObject(editField);
			editField=null;

			newvalue=HttpContext.Current.Request[fieldname];

			// A field that did not come back in the request leaves the stored value untouched
			// instead of being set to null or empty.
			if(newvalue==null) return;

			// Trimming means input such as " 12 " is stored as "12".
			newvalue=newvalue.Trim();
			if(oldvalue!=null)
				oldvalue=oldvalue.Trim();
			InputInfo.FieldValueSetNew(fieldname,newvalue);
		}

		protected virtual void BuildInputCell(HtmlTableCell cell,int width)
		{			
		}
	
		/// <summary>
		/// Read-only pages always get a ViewFieldDisplay, whatever the show type is.
		/// </summary>
		public static FieldDisplay Create(string fieldname,QWebHelper inputinfo)
		{
			FieldDisplay display=null;
			if(inputinfo.JustView)
			{
				display=new ViewFieldDisplay();
			}
			else
			{
				string showType=string.Empty;
				IxmeVio.Net.InputLib.EditField editField=inputinfo.FindEditField(fieldname);
				if(editField!=null) showType=editField.ShowType.ToLower();
				// Show types are matched by substring in the order of these branches, so the first
				// branch that matches wins; for example "dateedit" contains "edit" and gets a text
				// control, not a date control.
				if(showType.IndexOf("edit")>=0 || showType.IndexOf("editbox")>=0 || showType.IndexOf("textbox")>=0)
				{
					// A height or width greater than 1 turns a text field into a multi-line area;
					// for example Height 3 and Width 1 gives a TextAreaFieldDisplay.
					if(editField.Height>1 || editField.Width>1)
						display=new TextAreaFieldDisplay();
					else
						display=new TextBoxFieldDisplay();
				}
				else if(showType.IndexOf("select")>=0 || showType.IndexOf("dropdown")>=0 || showType.IndexOf("dropdownlist")>=0)
				{               
                    display = new ComboBoxFieldDisplay();
				}
				else if(showType.IndexOf("date")>=0 || showType.IndexOf("datetime")>=0)
				{
					display =new DateTimeFieldDisplay();
				}
				else if(showType.IndexOf("file")>=0 || showType.IndexOf("upload")>=0)
				{
					display =new FileUploadFieldDisplay();
				}
				else
				{
					display=new HiddenFieldDisplay();
				}
			}
			if(display==null)
			{
				throw new Exception("不可知的显示域类型("+fieldname+")!");				
			}
			display.fieldname=fieldname;
			display.InputInfo=inputinfo;
			return display;
		}

		/// <summary>
		/// ID and Name are both set to id so that Request[id] in BuildFieldValue finds the posted
		/// value; val null becomes "".
		/// </summary>
		protected static HtmlInputText CreateInput(string id,string val,System.Type type,bool readOnly,int len,int width)
		{
			HtmlInputText inputText=new HtmlInputText();
			inputText.ID=id;
			inputText.Name=id;
			if(val==null) val="";
			inputText.Value=val;
			// The field's type chooses the client-side onchange check; for a string with len 20
			// the attribute is "javascript:checkStr(this.value,20)".
			if(type==typeof(string)) 
            {
                inputText.Attributes.Add("onchange", "javascript:checkStr(this.value," + len + ")");
			    inputText.Attributes.Add("style","width:"+width.ToString()+"px;");
            }
			else if(!(type.IsArray || type==typeof(DateTime)))
            {
                inputText.Attributes.Add("onchange", "javascript:checkNum(this.value)");
			    inputText.Attributes.Add("style","width:"+width.ToString()+"px;");
            }
			else if(type==typeof(DateTime))
            {
			    inputText.Attributes.Add("onchange","javascript:checkDate(this.value)");
			    inputText.Attributes.Add("style","width:"+width.ToString()+"px;");                
            }
			else inputText.Attributes.Add("style","width:"+width.ToString()+"px;");
			if(readOnly) inputText.Attributes.Add("readonly","true");
			return inputText;
		}

		/// <summary>
		/// Rows comes from the caller; TextAreaFieldDisplay passes the edit field's Height, or 0
		/// when there is no edit field.
		/// </summary>
		protected static HtmlTextArea CreateTextArea(string id,string val,bool readOnly,int rows,int len,int width)
		{
			HtmlTextArea area=new HtmlTextArea();
			area.ID=id;
			area.Name=id;
			if(val==null) val="";
			area.Value=val;
			area.Rows=rows;
			area.Attributes.Add("onchange","javascript:checkStr(this.value,"+len+")");
			area.Attributes.Add("style","width:"+width.ToString()+"px;");
			if(readOnly) area.Attributes.Add("readonly","true");
			return area;
		}

		protected static HtmlInputHidden CreateHidden(string id,string val)
		{
			HtmlInputHidden hidden=new HtmlInputHidden();
			hidden.ID=id;
			hidden.Name=id;
			if(val==null) val="";
			hidden.Value=val;
			return hidden;
		}

		/// <summary>
		/// A show type containing "file" or "upload" makes the image call selectDoc with the field
		/// id; every other show type makes it call selectTime.
		/// </summary>
		protected static HtmlImage CreateImage(string url,string title,string showType,string id)
		{
			HtmlImage image=new HtmlImage();
			image.Src=url;
			image.Border=0;
			image.Attributes.Add("title",title);
			image.Style.Add("cursor","hand");
			if(showType.IndexOf("file")>=0 || showType.IndexOf("upload")>=0) image.Attributes.Add("onclick","javascript:selectDoc('"+id+"')");
			else image.Attributes.Add("onclick","javascript:selectTime('"+id+"')");
			return image;
		}
 
		/// <summary>
		/// With useClassValue each option's value is the dictionary's display text, otherwise it is
		/// the key. When several items match val, the last match stays selected.
		/// </summary>
		protected static HtmlSelect CreateSelect(string id,string val,IxmeVio.Net.InputLib.Dic vals,bool useClassValue,bool bEnableEmpty,bool bIsAppendMode,int width)
		{
			HtmlSelect sel=new HtmlSelect();
			sel.ID=id;
			sel.Attributes.Add("style","width:"+width.ToString()+"px;");			
			// With no dictionary the select has no options at all, not even the current value.
			if(vals==null) return sel;
			int count=vals.Count;
			bool selected=false;
			for(int i=0;i<count;i++)
			{
				IxmeVio.Net.InputLib.DicItem item=vals[i];
				string key=item.Key;
				if(useClassValue)
				{
					sel.Items.Add(new ListItem(item.Value,item.Value));
					if(val==item.Value) 
					{
						sel.SelectedIndex=sel.Items.Count-1;
						selected=true;
					}
				}
				else
				{
					sel.Items.Add(new ListItem(item.Value,key));
					if(val==key) 
					{
						sel.SelectedIndex=sel.Items.Count-1;
						selected=true;
					}
				}
			}
			//添加枚举中没找到的值
			if(bIsAppendMode) return sel;

			// A value not found in the dictionary is added as its own option and selected, so it
			// is still shown and posted; for keys A and B and val "C" the options are A, B, C with
			// C selected.
			if(!selected)
			{
				sel.Items.Add(new ListItem(val,val));
				sel.SelectedIndex=sel.Items.Count-1;
			}
			//有值时再添加一个空选项
			if(bEnableEmpty)
			{
				if(val!=null && val.Length>0)
				{
					sel.Items.Add(new ListItem("",""));
				}
			}
			return sel;
		}

		protected static HtmlInputCheckBox CreateCheckBox(string id,bool _checked)
		{
			HtmlInputCheckBox chk=new HtmlInputCheckBox();
			chk.ID=id;
			chk.Name=id;
			chk.Checked=_checked;
			return chk;
		}

		/// <summary>
		/// Lays the checkboxes out cols per row, named id_0, id_1 and so on.
		/// </summary>
		protected static HtmlTable CreateCheckBoxes(string id,string val,IxmeVio.Net.InputLib.Dic vals,bool useClassValue,int cols)
		{
			HtmlTable table=new HtmlTable();
			table.Border=0;
			table.CellSpacing=0;
			table.CellPadding=0;
			table.Attributes.Add("class","QCheckBoxTable");
			if(vals==null) return table;

			HtmlTableRow row=null;
			HtmlTableCell cell=null;
			HtmlInputCheckBox chk=null;
			int count=vals.Count;
			for(int i=0;i<count;i++)
			{
				IxmeVio.Net.InputLib.DicItem item=vals[i];
				string key=item.Key;
				string nid=id+"_"+i.ToString();
				// A new row starts every cols items; with cols 3 and 7 items the rows hold 3, 3
				// and 1 boxes.
				if(i%cols==0)
				{
					row=new HtmlTableRow();
					table.Rows.Add(row);
				}
				cell=new HtmlTableCell();
				row.Cells.Add(cell);
				chk=new HtmlInputCheckBox();
				cell.Controls.Add(chk);
				chk.Attributes.Add("class","QCheckBox");
				chk.ID=nid;
				chk.Name=nid;
				if(useClassValue)
				{
					// val is a ";"-terminated list; "1;3;" checks the items whose value, or key in
					// the branch below, is "1" or "3".
					if(val.IndexOf(item.Value+";")>=0) chk.Checked=true;
					else chk.Checked=false;
				}
				else
				{
					if(val.IndexOf(key+";")>=0) chk.Checked=true;
					else chk.Checked=false;
				}
				cell.Controls.Add(new LiteralControl(item.Value));
			}
			return table;
		}

		/// <summary>
		/// Returns the value stored before editing, not the posted one, with null turned into an
		/// empty string.
		/// </summary>
		protected string GetFieldValue()
		{
			object val=InputInfo.FieldValueGetOld(fieldname);
			if(val==null)
				return String.Empty;
			else
				return val.ToString();
		}

		public object getValue()
		{
			return HttpContext.Current.Request[fieldname];
		}
		public void DataWriteToMem()
		{
                
		}
	}

//==========================================================

	internal sealed class TextBoxFieldDisplay : FieldDisplay
	{
		/// <summary>
		/// The maximum length defaults to 10 and is taken from the report field's Length when that
		/// field is found.
		/// </summary>
		protected override void  BuildInputCell(HtmlTableCell cell, int width)
		{
			bool readOnly=false;
			IxmeVio.Net.InputLib.EditField editField=InputInfo.FindEditField(FieldName);
			if(editField!=null && editField.IsReadOnly) readOnly=true;
			System.Type ftype=InputInfo.FieldsType(FieldName);
			int maxlen=10;
			IxmeVio.Net.IData.IQField ff=InputInfo.FindQReportFieldByName(FieldName);
			if(ff!=null) maxlen=ff.Length;
			HtmlInputText inputText=CreateInput(FieldName,GetFieldValue(),ftype,readOnly,maxlen,width);
			cell.Controls.Add(inputText);
			cell.Controls.Add(CreateHidden(FieldName+"_old",GetFieldValue()));
		}
	}
	internal sealed class TextAreaFieldDisplay : FieldDisplay
	{
		
		protected override void BuildInputCell(HtmlTableCell cell, int width)
		{
			bool readOnly=false;
			IxmeVio.Net.InputLib.EditField editField=InputInfo.FindEditField(FieldName);
			int height=0;
			if(editField!=null)
			{
				height=editField.Height;
				readOnly=editField.IsReadOnly;
			}
			int maxlen=10;
			IxmeVio.Net.IData.IQField ff=InputInfo.FindQReportFieldByName(FieldName);
			if(ff!=null) maxlen=ff.Length;
			cell.Controls.Add(CreateTextArea(FieldName,GetFieldValue(),readOnly,height,maxlen,width));
			cell.Controls.Add(CreateHidden(FieldName+"_old",GetFieldValue()));
		}
	}
	internal sealed class DateTimeFieldDisplay : FieldDisplay
	{		
		protected override void BuildInputCell(HtmlTableCell cell, int width)
		{
			int maxlen=10;
			IxmeVio.Net.IData.IQField ff=InputInfo.FindQReportFieldByName(FieldName);
			if(ff!=null) maxlen=ff.Length;
            
			HtmlTable table=new HtmlTable();
			table.Border=0;
			table.CellPadding=0;
			table.CellSpacing=0;
			cell.Controls.Add(table);
			HtmlTableRow row=new HtmlTableRow();
			table.Rows.Add(row);
			HtmlTableCell tcell=new HtmlTableCell();
			row.Cells.Add(tcell);
			// The input is 50 pixels narrower than the cell width, leaving room for the picker
			// image in the next cell, and it is never read-only.
			tcell.Controls.Add(CreateInput(FieldName,GetFieldValue(),
				InputInfo.FieldsType(FieldName),false,maxlen,width-50));
			tcell=new HtmlTableCell();
			row.Cells.Add(tcell);
			IxmeVio.Net.InputLib.EditField editField=InputInfo.FindEditField(FieldName);
			string showType=string.Empty;
			if(editField!=null) showType=editField.ShowType.ToLower();
			tcell.Controls.Add(CreateImage(InputInfo.DateSelectIcon,"选取时间",showType,FieldName));
			tcell.Controls.Add(CreateHidden(FieldName+"_old",GetFieldValue()));

		}
	}
	internal sealed class FileUploadFieldDisplay : FieldDisplay
	{
		
		/// <summary>
		/// The value is shown as HTML-encoded text, and the hidden control takes the field name
		/// itself, so the posted value comes from this hidden input, not from an "_old" copy.
		/// </summary>
		protected override void BuildInputCell(HtmlTableCell cell, int width)
		{
			HtmlTable table=new HtmlTable();
			table.Border=0;
			table.CellPadding=0;
			table.CellSpacing=0;
			cell.Controls.Add(table);
			HtmlTableRow row=new HtmlTableRow();
			table.Rows.Add(row);
			HtmlTableCell tcell=new HtmlTableCell();
			tcell.Attributes.Add("class","QInputCell");
			tcell.Align="center";
			row.Cells.Add(tcell);
			if(GetFieldValue()!=null)
			{
				tcell.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(GetFieldValue().ToString())));
			}
			tcell.Controls.Add(CreateHidden(FieldName,GetFieldValue()));
			tcell=new HtmlTableCell();
			row.Cells.Add(tcell);
			IxmeVio.Net.InputLib.EditField editField=InputInfo.FindEditField(FieldName);
			tcell.Controls.Add(CreateImage(InputInfo.BrowseIcon,"选择文件",editField.ShowType.ToLower(),FieldName));
		}
	}

	internal sealed class FileFieldDisplay : FieldDisplay
	{
		
		/// <summary>
		/// InnerText makes the control encode the value as text, unlike RawValueFieldDisplay, which
		/// writes it as markup.
		/// </summary>
		protected override void BuildInputCell(HtmlTableCell cell, int width)
		{
			cell.InnerText=GetFieldValue();
		}
	}

	internal sealed class HiddenFieldDisplay : FieldDisplay
	{
		
		/// <summary>
		/// Both the value and its "_old" copy post back, so BuildFieldValue finds the field even
		/// though nothing is visible.
		/// </summary>
		protected override void BuildInputCell(HtmlTableCell cell, int width)
		{
			cell.Controls.Add(CreateHidden(FieldName, GetFieldValue()));
			cell.Controls.Add(CreateHidden(FieldName + "_old", GetFieldValue()));
		}
	}

	internal sealed class RawValueFieldDisplay : FieldDisplay
	{
		
		protected override void BuildInputCell(HtmlTableCell cell, int width)
		{
			// InnerHtml writes the stored value as markup without encoding it.
			cell.InnerHtml=GetFieldValue();
		}
	}

	/// <summary>
	/// Without an override the base BuildInputCell adds nothing, so the cell stays empty.
	/// </summary>
	internal sealed class NoValueFieldDisplay : FieldDisplay
	{		
	}

	internal sealed class ComboBoxFieldDisplay : FieldDisplay
	{		
		protected override void BuildInputCell(HtmlTableCell cell, int width)
		{
			IxmeVio.Net.InputLib.RealField realField=InputInfo.FindRealField(FieldName);
			IxmeVio.Net.InputLib.Dic Dic=null;
			if(realField!=null) Dic=realField.Dic;
			// Options carry display text as their values when the dictionary is not set to fill
			// keys; emptying is allowed only when the real field allows it, and append state comes
			// from InputInfo.
			cell.Controls.Add(CreateSelect(FieldName,GetFieldValue(),Dic,realField!=null && !realField.DicIsFillKey,realField!=null && realField.DicIsEnableEmpty,InputInfo.IsAppendState,width));
			cell.Controls.Add(CreateHidden(FieldName+"_old",GetFieldValue()));

		}
	}

	internal sealed class ViewFieldDisplay : FieldDisplay
	{
		
		/// <summary>
		/// For select-like show types the stored key is translated through the dictionary to its
		/// display text, and all other cases show the stored value as plain text.
		/// </summary>
		protected override void  BuildInputCell(HtmlTableCell cell, int width)
		{
			IxmeVio.Net.InputLib.EditField editField=InputInfo.FindEditField(FieldName);
			IxmeVio.Net.InputLib.RealField realField=InputInfo.FindRealField(FieldName);
			IxmeVio.Net.InputLib.Dic Dic=null;
			if(realField!=null) Dic=realField.Dic;
			if(Dic!=null)
			{
				string showType=string.Empty;
				if(editField!=null) showType=editField.ShowType.ToLower();
				if(showType.IndexOf("select")>=0 || showType.IndexOf("dropdown")>=0 || showType.IndexOf("dropdownlist")>=0)
				{
					string val=GetFieldValue();
					if(Dic!=null)  val=Dic.GetValue(GetFieldValue());
					// When the dictionary has no entry for the key, the raw stored value is shown
					// instead.
					if(val==null) cell.InnerText=GetFieldValue();
					else cell.InnerText=val;
				}
				else
				{
					cell.InnerText=GetFieldValue();
				}
				IxmeVio.Net.InputLib.QHelper.ReleaseObject(Dic);
				Dic=null;
			}
			else
			{
				cell.InnerText=GetFieldValue();
			}

			// The edit field and real field are released after use, and the dictionary too when
			// one was present.
			IxmeVio.Net.InputLib.QHelper.ReleaseObject(editField);
			editField=null;
			IxmeVio.Net.InputLib.QHelper.ReleaseObject(realField);
			realField=null;
		}
	}
}
