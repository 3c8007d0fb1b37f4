/*
 * Page state that shows a date picker. A text box holds the date, starting with today, and a
 * calendar below it writes the chosen date into the box on postback. Clicking the icon runs client
 * script that checks for an empty box, passes the value back to the window that opened this one,
 * and closes this one.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Globalization;

namespace IxmeVio.Net.WebInput
{
	class DateTimeSelectState : _state
	{
		protected override void Handle()
		{
			MyControl.Controls.Clear();

			Table table=new Table();
			table.Width=Unit.Percentage(100);

			TableRow row=new TableRow();
			TableCell cell=new TableCell();
			row.Cells.Add(cell);
			table.Rows.Add(row);

			textBox=new TextBox();
			textBox.ID="DateValue";
			// Uses the current culture's formatter, while SelectDate uses the invariant one.
			textBox.Text=System.DateTime.Now.ToString("yyyy-MM-dd");
			cell.Controls.Add(textBox);

			HtmlGenericControl img=new HtmlGenericControl("img");
			img.Style.Add("cursor","hand");
			img.Attributes.Add("src",ControlStateUrl.BuildResourceRequestUrl(MyControl.ReturnIcon));
            img.Attributes.Add("title", "返回并写入日期");
			cell.Controls.Add(img);

			cell.HorizontalAlign=HorizontalAlign.Right;

			row=new TableRow();
			cell=new TableCell();
			row.Cells.Add(cell);
			table.Rows.Add(row);

			System.Web.UI.WebControls.Calendar calend=new System.Web.UI.WebControls.Calendar();
			calend.Width=Unit.Percentage(100);
			calend.ID="Calendar";
			calend.SelectedDate=System.DateTime.Now;
			calend.Font.Size=10;
			// SelectDate runs on postback and needs textBox. That field is set only by Handle, so
			// the controls must be rebuilt before events fire.
			calend.SelectionChanged+=new EventHandler(SelectDate);
			cell.Controls.Add(calend);

			MyControl.Controls.Add(table);

			// Registered under a fixed key, so the page emits the script once. It writes the value
			// into the opener's element whose id equals this window's name, sets
			// window.returnValue, and closes. On any error it only closes.
			MyControl.Page.RegisterClientScriptBlock("DateSelectClientScript",@"
		<script language='javascript'>
			<!--
			function returnValue(strvalue)
			{
				try
				{
					if(window.opener)
					{
						var obj=window.opener.document.getElementById(window.name);
						if(obj)
							obj.value=strvalue;
					}
					window.returnValue=strvalue;
					window.close();
				}
				catch(e)
				{
					window.close();
				}
			}
			-->
		</script>
				");

			// Built after the table is added to MyControl, so ClientID reflects the text box's
			// place in the control tree. The script uses that id as a global name for the element.
			img.Attributes.Add("onclick","javascript:if(" + textBox.ClientID + @".value==''){alert('您还没有选择时间！');return;};returnValue(" + textBox.ClientID + ".value);");
		}
		private TextBox textBox=null;

		private void SelectDate(object sender, EventArgs e)
		{
			textBox.Text=((System.Web.UI.WebControls.Calendar)sender).SelectedDate.ToString("yyyy-MM-dd",DateTimeFormatInfo.InvariantInfo);
		}

	}
}
