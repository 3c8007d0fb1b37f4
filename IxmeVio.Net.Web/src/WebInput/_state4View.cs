/*
 * Read-only state of the input control. It clears append mode and sets view-only mode, seeds field
 * values from StateArgs, selects the record, and renders the generated input HTML with only a
 * Return button. An error from MODIFY_ERROR or from the selection is shown in red.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;

namespace IxmeVio.Net.WebInput
{
	class _state4View : _state
	{
		#region 处理
		protected override void Handle()
		{
			MyControl.Controls.Clear();
			

			// Both flags are set before the record is selected and the HTML is generated.
			MyControl.GetHelper().IsAppendState=false;
			MyControl.GetHelper().JustView=true;

			#region 重建控件
			Table table1=new Table();
			#endregion

			#region 放上功能按钮
			TableRow row=new TableRow();
			TableCell cell=new TableCell();
			row.Cells.Add(cell);
			table1.Rows.Add(row);

			ImageButton img=new ImageButton();
			img.ID="Return";
			img.ImageUrl=ControlStateUrl.BuildResourceRequestUrl(MyControl.ReturnIcon);
			img.ToolTip="返回数据表";
			img.CommandName="Return";
			img.Click+=new ImageClickEventHandler(ButtonClick);
			cell.Controls.Add(img);

			cell.HorizontalAlign=HorizontalAlign.Right;
			#endregion

			row=new TableRow();
			cell=new TableCell();
			row.Cells.Add(cell);
			table1.Rows.Add(row);

			#region 放上录入界面
			string error=null;

			// Every state argument except MODIFY_ERROR becomes an initial field value. This must
			// happen before RecordSelect, which runs after these values are set.
			foreach(string s in StateArgs.AllKeys)
			{
				if(s!="MODIFY_ERROR")
					MyControl.GetHelper().FieldInitSetVal(s,StateArgs[s]);
				else
					error=StateArgs[s];
			}

			try
			{
				// An exception here replaces any MODIFY_ERROR message.
				MyControl.GetHelper().RecordSelect(true);
			}
			catch(Exception ex)
			{
				error=ex.Message;
			}

			string html=MyControl.GetHelper().GenerateAllInternalScript();
			html+=MyControl.GetHelper().GenerateInputHtml();

			LiteralControl lit1=new LiteralControl(html);
			cell.Controls.Add(lit1);
			#endregion

			if(error!=null)//表示是返回的编辑信息
			{
				row=new TableRow();
				cell=new TableCell();
				row.Cells.Add(cell);
				table1.Rows.Add(row);

				cell.ForeColor=Color.Red;
				cell.Text=ContentEncoder.HtmlEncode(error);
			}

			MyControl.Controls.Add(table1);
		}
		#endregion

		private void ButtonClick(object sender,System.Web.UI.ImageClickEventArgs e)
		{
			ImageButton ib=(ImageButton)sender;

			// Return is the only command here, and it switches back to the "show" state.
			if(ib.CommandName=="Return")//表示要返回编辑界面
			{
					MyControl.ChangeState("show");
			}
		}
	}
}
