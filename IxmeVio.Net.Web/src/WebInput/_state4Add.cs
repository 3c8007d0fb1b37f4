/*
 * Add state of the input control. It puts the helper in append mode, loads default field values,
 * and renders the generated input HTML under OK and Return buttons. It also shows either an error
 * or a success tip carried in StateArgs. OK appends the record and re-enters "add" with the
 * outcome message, and Return switches to "show".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using IxmeVio.Net;
using IxmeVio.Net.InputLib;

namespace IxmeVio.Net.WebInput
{
	class _state4Add : _state
	{
		#region 处理
		protected override void Handle()
		{
			MyControl.Controls.Clear();
			

			// Set before RecordSelect and HTML generation, which run on the same helper.
			MyControl.GetHelper().IsAppendState=true;

			#region 重建控件
			Table table1=new Table();
			#endregion

			#region 放上功能按钮
			TableRow row=new TableRow();
			TableCell cell=new TableCell();
			row.Cells.Add(cell);
			table1.Rows.Add(row);

			ImageButton img=new ImageButton();
			img.ID="OK";
			img.ImageUrl=ControlStateUrl.BuildResourceRequestUrl(MyControl.AddIcon);
			img.ToolTip="提交录入的数据";
			img.CommandName="Ok";
			img.Click+=new ImageClickEventHandler(ButtonClick);
			cell.Controls.Add(img);

			img=new ImageButton();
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
			//放入界面链接
			MyControl.DateSelectUrl=MyControl.BuildRequestUrl("datetime");
			MyControl.FileUploadUrl=MyControl.BuildRequestUrl("upload");

			string error=null;
			try
			{
				// Runs with the never-true condition "1=2" and then fills default values. An
				// exception is caught, so the form is still rendered with the message in red below
				// it.
				MyControl.GetHelper().RecordSelect("1=2",false);
				MyControl.GetHelper().FieldValuePutDefault();
				//自动放入默认值
			}
			catch(Exception ex)
			{
				error=ex.Message;
			}

			string html=MyControl.GetHelper().GenerateAllInternalScript();
			html+=MyControl.GetHelper().GenerateInputHtml();

            LiteralControl lit1 =new LiteralControl(html);
			cell.Controls.Add(lit1);
			#endregion

			// An error from preparing the record takes priority over ADD_ERROR passed from the
			// previous submit.
			if(error==null) error=StateArgs["ADD_ERROR"];
			if(error!=null)//表示是返回的编辑信息或准备记录时的错误
			{
				row=new TableRow();
				cell=new TableCell();
				row.Cells.Add(cell);
				table1.Rows.Add(row);

				cell.ForeColor=Color.Red;
				cell.Text=ContentEncoder.HtmlEncode(error);
			}
			// The tip is independent of the error, so both rows can appear.
			string tip=StateArgs["ADD_TIP"];
			if(tip!=null)//表示是返回的编辑信息
			{
				row=new TableRow();
				cell=new TableCell();
				row.Cells.Add(cell);
				table1.Rows.Add(row);

				cell.ForeColor=Color.Blue;
				cell.Text=ContentEncoder.HtmlEncode(tip);
			}

			MyControl.Controls.Add(table1);
		}
		#endregion

		private void ButtonClick(object sender,System.Web.UI.ImageClickEventArgs e)
		{
			ImageButton ib=(ImageButton)sender;

			if(ib.CommandName=="Ok")//表示要提交数据
			{
				string result=null;
				try
				{
					// On failure the pending update is cancelled before the message is kept.
					// Either way the "add" state is entered again, which rebuilds a blank form for
					// the next record.
					MyControl.GetHelper().RecordAppend();
				}
				catch(System.Exception ex)
				{
					MyControl.GetHelper().RecordCancelUpdate();
					result=ex.Message;
				}

				if(result!=null)
				{
					MyControl.ChangeState("add",
						"ADD_ERROR",result);
				}
				else
				{
					MyControl.ChangeState("add",
						"ADD_TIP","添加记录成功,您可以继续添加下一记录或返回到数据表。");
				}
			}
			else if(ib.CommandName=="Return")//表示要返回编辑界面
			{
				MyControl.ChangeState("show");
			}
		}
	}
}
