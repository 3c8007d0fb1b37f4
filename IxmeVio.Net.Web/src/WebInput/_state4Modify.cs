/*
 * Builds the record-editing view and handles its two buttons. Handle clears the control and lays
 * out a table with OK and Return buttons. It loads field values from the state arguments, selects
 * the record and renders the helper's script and input HTML, with any error shown in a red row. OK
 * runs the update; on failure it re-enters the "modify" state with the fields' old values and the
 * error under MODIFY_ERROR, so the next Handle shows both. A successful OK, or Return, goes to
 * "show".
 */
using System;

namespace IxmeVio.Net.WebInput
{
	internal class _state4Modify : _state
	{
		override protected void Handle()
		{
			// Existing children are cleared first because ButtonClick can call ChangeState, and so
			// this method, again during the same postback.
			MyControl.Controls.Clear();
			this.MyControl.GetHelper().IsAppendState=false;
			System.Web.UI.WebControls.Table t=new System.Web.UI.WebControls.Table();
			
			System.Web.UI.WebControls.TableRow tr=new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell td=new System.Web.UI.WebControls.TableCell();
			tr.Cells.Add(td);
			t.Rows.Add(tr);

			//--OK--
			System.Web.UI.WebControls.ImageButton _butOK=new System.Web.UI.WebControls.ImageButton();
			_butOK.ID="OK";
			_butOK.ImageUrl=ControlStateUrl.BuildResourceRequestUrl(MyControl.ModifyOKIcon);
			_butOK.ToolTip="提交修改的数据";
			_butOK.CommandName="Ok";
			_butOK.Click+=new System.Web.UI.ImageClickEventHandler(ButtonClick);
			td.Controls.Add(_butOK);
			//--Return--
			System.Web.UI.WebControls.ImageButton _butReturn=new System.Web.UI.WebControls.ImageButton();
			_butReturn.ID="Return";
			_butReturn.ImageUrl=ControlStateUrl.BuildResourceRequestUrl(MyControl.ReturnIcon);
			_butReturn.ToolTip="返回数据表";
			_butReturn.CommandName="Return";
			_butReturn.Click+=new System.Web.UI.ImageClickEventHandler(ButtonClick);
			td.Controls.Add(_butReturn);

			td.HorizontalAlign=System.Web.UI.WebControls.HorizontalAlign.Right;
			
			//-----------
			tr=new System.Web.UI.WebControls.TableRow();
			td=new System.Web.UI.WebControls.TableCell();
			tr.Cells.Add(td);
			t.Rows.Add(tr);

			// Date picker and upload popup URLs point back at this page with the matching state.
			this.MyControl.DateSelectUrl=this.MyControl.BuildRequestUrl("datetime");
			this.MyControl.FileUploadUrl=this.MyControl.BuildRequestUrl("upload");
			string errmsg=null;

			foreach(string s in StateArgs.AllKeys)
			{
				// Every argument except MODIFY_ERROR is taken as a field name and value.
				// MODIFY_ERROR carries the message from a failed update.
				if (s!="MODIFY_ERROR")
				{
					this.MyControl.GetHelper().FieldInitSetVal(s,StateArgs[s]);
				}
				else
				{
					errmsg = StateArgs[s];
				}
			}

			//get fields
			try
			{
				// A select failure replaces any MODIFY_ERROR message, but rendering still goes on.
				this.MyControl.GetHelper().RecordSelect(true);
			}
			catch(Exception ex)
			{
				errmsg=ex.Message;
			}
			
			string _body = this.MyControl.GetHelper().GenerateAllInternalScript();
			_body += this.MyControl.GetHelper().GenerateInputHtml();

			System.Web.UI.LiteralControl _ltrlOut=new System.Web.UI.LiteralControl(_body);
			td.Controls.Add(_ltrlOut);
			
			if (errmsg!=null && errmsg.Length>0)
			{
				tr=new System.Web.UI.WebControls.TableRow();
				td=new System.Web.UI.WebControls.TableCell();
				tr.Cells.Add(td);
				t.Rows.Add(tr);
				td.ForeColor=System.Drawing.Color.Red;
				// Encoded because Text is written into the cell as raw HTML.
				td.Text=ContentEncoder.HtmlEncode(errmsg);
			}
			//add 
			MyControl.Controls.Add(t);
	
		}
		void ButtonClick(object sender,System.Web.UI.ImageClickEventArgs e)
		{
			System.Web.UI.WebControls.ImageButton _but=(System.Web.UI.WebControls.ImageButton) sender;
			if (_but.CommandName=="Ok")
			{
				string msg=null;
				//配置数据库连接
				try
				{
					MyControl.GetHelper().ConnectDB();
					MyControl.GetHelper().RecordUpdate();
					MyControl.GetHelper().CloseDB();
				}
				catch(Exception ex)
				{
					msg=ex.Message;
				}
				if (msg!=null)
				{
					// Only on failure do the old values of key and edit fields (null becomes an
					// empty string), plus the message, become the arguments for a rebuilt modify
					// view.
					System.Collections.Specialized.NameValueCollection _coll=new System.Collections.Specialized.NameValueCollection();
					foreach(string s in MyControl.GetHelper().KeyFieldNames)
					{
						object _oldVal=MyControl.GetHelper().FieldValueGetOld(s);
						_coll[s] = (_oldVal==null?string.Empty:_oldVal.ToString());
					}
					foreach(string s in MyControl.GetHelper().EditFieldNames)
					{
						object _oldVal=MyControl.GetHelper().FieldValueGetOld(s);
						_coll[s] = (_oldVal==null?string.Empty:_oldVal.ToString());
					}
					_coll["MODIFY_ERROR"] = msg;
					MyControl.ChangeState("modify",_coll);
					// Runs after the rebuild, because the CloseDB inside the try is skipped when
					// ConnectDB or RecordUpdate throws.
					MyControl.GetHelper().CloseDB();
				}
				else
					MyControl.ChangeState("show");
			}
			else if (_but.CommandName=="Return")
			{
				//返回显示状态
				MyControl.ChangeState("show");
			}
		}
	}

}
