/*
 * Renders a paged, sortable list of records inside MyControl and turns row button clicks into
 * state changes. Handle rebuilds the whole control tree on each call: an optional Add button row,
 * the grid row and an optional delete-error row, then it binds data through ShowData. Columns come
 * from the helper's show fields and key fields. ShowData fills them through QueryData into a
 * DataView that ItemCommand and DataGridItemBound later read back by row index. The page index
 * lives in session state per control, while the sort expression lives on MyControl.
 */
using System ;
using System.Data ;
using System.Collections.Specialized ;
using System.Collections.Generic ;
using System.ComponentModel ;
using System.Drawing ;
using System.Web ;
using System.Web.Caching ;
using System.Web.SessionState ;
using System.Web.UI ;
using System.Web.UI.WebControls ;
using System.Web.UI.HtmlControls ;
using System.Xml.Serialization ;
using IxmeVio.Net ;
using IxmeVio.Net.IData ;
using IxmeVio.Net.InputLib ;

namespace IxmeVio.Net.WebInput
{
	class _state4ListView:_state
	{
		/// <summary>
		/// Clears and rebuilds everything, so every column, button and handler is recreated before
		/// ShowData binds. The grid sits in the second row of tb, and ItemCommand relies on this
		/// when it walks up from the grid to add an error row.
		/// </summary>
		protected override void Handle()
		{
			MyControl.Controls.Clear();
			Table tb = new Table();
			tb.Width = Unit.Percentage(100);
			TableRow tr = new TableRow();
			TableCell td = new TableCell();
			tr.Cells.Add(td);
			tb.Rows.Add(tr);        
			// The Add button is outside the grid, so it raises ButtonClick directly rather than an
			// item command.
			if(InputLib.EnableAddBtn )
			{
				ImageButton btn = new ImageButton();
				btn.ID = "AddBtn";
				btn.ImageUrl = ControlStateUrl.BuildResourceRequestUrl(MyControl.AddIcon);
				btn.ToolTip = "添加数据";
				btn.CommandName = "Add";
				btn.Click += new ImageClickEventHandler(ButtonClick);
				td.Controls.Add(btn);
			}
			td.HorizontalAlign = HorizontalAlign.Right;


			tr = new TableRow();
			td = new TableCell();
			tr.Cells.Add(td);
			tb.Rows.Add(tr);
			
			// Reuses the grid held in dataGrid if one already exists; GetDataGrid decides when
			// none is returned.
			dataGrid=GetDataGrid();

			// Bound columns are added before the button columns, so data columns come first and
			// each column index matches the cell index that ItemCommand and DataGridItemBound
			// read.
			CreateBoundColumn();
			// Each enabled button gets its own 20-pixel template column headed 操作;
			// DataGridItemBound later merges adjacent header cells of such columns into one.
			if(InputLib.EnableViewBtn )
			{
				//查询
				TemplateItem item = new TemplateItem();
				item.CreateChild += new CreateChildDelegate(CreateViewButton);
				TemplateColumn colBtn = new TemplateColumn();
				colBtn.HeaderStyle.Width = Unit.Pixel(20);
				colBtn.ItemTemplate = item;
				colBtn.HeaderText = "操作";
				dataGrid.Columns.Add(colBtn);
			}
			if(InputLib.EnableModifyBtn)
			{
				//修改
				TemplateItem item = new TemplateItem();
				item.CreateChild += new CreateChildDelegate(CreateModifyButton);
				TemplateColumn colBtn = new TemplateColumn();
				colBtn.HeaderStyle.Width = Unit.Pixel(20);
				colBtn.ItemTemplate = item;
				colBtn.HeaderText = "操作";
				dataGrid.Columns.Add(colBtn);
			}
			if(InputLib.EnableDelBtn )
			{
				//删除
				TemplateItem item = new TemplateItem();
				item.CreateChild += new CreateChildDelegate(CreateDeleteButton);
				TemplateColumn colBtn = new TemplateColumn();
				colBtn.HeaderStyle.Width = Unit.Pixel(20);
				colBtn.ItemTemplate = item;
				colBtn.HeaderText = "操作";
				dataGrid.Columns.Add(colBtn);
			}
			// ItemCommand receives the View, Edit and Delete commands raised by the template
			// buttons through their CommandName.
			dataGrid.ItemCommand +=new DataGridCommandEventHandler(ItemCommand);

			td.Controls.Add(dataGrid);
			//err
			string err = StateArgs["DELETE_ERROR"];
			if(err != null)
			{
				tr = new TableRow();
				td = new TableCell();
				tr.Cells.Add(td);
				tb.Rows.Add(tr);
				td.ForeColor = Color.Red;
				td.Text = HttpUtility.HtmlEncode(err);
			}

			// The stylesheet link precedes the table in the control's output.
			MyControl.Controls.Add( new LiteralControl("<LINK href='"+MyControl.CssUrl+"' type='text/css' rel='stylesheet'>" ) );
			MyControl.Controls.Add(tb);

			// Binding runs last, after columns and handlers exist, so ItemDataBound fires for
			// every bound row.
			ShowData();
		}
		/// <summary>
		/// Adds one visible bound column per distinct show-field caption and one hidden bound
		/// column per key field not already shown. This way a row's key values are among the bound
		/// columns that ItemCommand collects. No column is added when the helper has no InputLib.
		/// </summary>
		private void CreateBoundColumn()
		{
			List<string> names=new List<string>();
			List<string> captions=new List<string>();


			QWebHelper helper=MyControl.GetHelper();
			IxmeVio.Net.InputLib.InputLib inputLib=helper.InputLib;

			if(inputLib==null)return;

			foreach(ShowField shfld in helper.ShowFields)
			{
				// A caption already used is skipped; names keeps the field names for the key columns.
				if(captions.Contains(shfld.CaptionText))
				{
					continue;
				}
				captions.Add(shfld.CaptionText);
				BoundColumn bfld=new BoundColumn();
				bfld.HeaderText =  shfld.CaptionText;

				dataGrid.Columns.Add(bfld);
				bfld.Visible = true;
				RealField rfield=shfld.RealField;
				// A show field without a real field gets a column with no data field or sort
				// expression, and its name is not recorded.
				if(rfield!=null)
				{
					bfld.DataField = rfield.FieldName;
					bfld.SortExpression = rfield.FieldName;
					names.Add(rfield.FieldName);
				}
			}

			//bind up the datakey field
			foreach(string fldName in helper.KeyFieldNames)
			{
				RealField rfield;
				rfield=helper.FindRealField(fldName);
				if(rfield==null)continue;
				// Skips a key field whose real field name a visible column has already recorded.
				if(names.Contains(rfield.FieldName))continue;
				BoundColumn bfld=new BoundColumn();
				bfld.DataField = fldName;
				bfld.SortExpression = fldName;
				// The header is the field name, not a caption, so DataGridItemBound finds no show
				// field for a hidden key column unless some caption equals that name.
				bfld.HeaderText =  fldName;
				dataGrid.Columns.Add(bfld);
				bfld.Visible = false;
			}

			// Runs after the bound columns exist, since it only marks BoundColumn headers.
			SetSortHeader();

			dataGrid.ItemDataBound +=new DataGridItemEventHandler(DataGridItemBound);
			dataGrid.AllowPaging = true;
			dataGrid.PageIndexChanged +=new DataGridPageChangedEventHandler(PageChange);
			dataGrid.AllowSorting = true;
			dataGrid.SortCommand +=new DataGridSortCommandEventHandler(SortChange);
			// The page index comes from session state, so the grid reopens on the page last shown
			// for this control.
			dataGrid.CurrentPageIndex = CurrentPageIndex;
		}
		private void CreateViewButton(Control container)
		{
			ImageButton btn = new ImageButton();
			btn.ID = "View";
			btn.ImageUrl =  ControlStateUrl.BuildResourceRequestUrl(MyControl.ViewIcon);
			btn.ToolTip = "查看";
			btn.CommandName = "View";
			container.Controls.Add( btn );
		}
		private void CreateModifyButton(Control container)
		{
			ImageButton btn = new ImageButton();
			btn.ID = "Modify";
			btn.ImageUrl =  ControlStateUrl.BuildResourceRequestUrl(MyControl.ModifyIcon);
			btn.ToolTip = "修改";
			btn.CommandName = "Edit";
			container.Controls.Add( btn );
		}
		private void CreateDeleteButton(Control container)
		{
			ImageButton btn = new ImageButton();
			btn.ID = "Delete";
			btn.ImageUrl =  ControlStateUrl.BuildResourceRequestUrl(MyControl.DeleteIcon);
			btn.ToolTip = "删除";
			btn.CommandName = "Delete";

			// Wrapping the button in a span lets its onclick ask for confirmation first; on cancel
			// it sets event.returnValue to false to stop the click.
			HtmlGenericControl hgc = new HtmlGenericControl("span");
			hgc.Attributes.Add("onclick", "javascript:if(!confirm('真的删除吗？'))event.returnValue=false;");
			hgc.Controls.Add(btn);
			container.Controls.Add( hgc );
		}
		/// <summary>
		/// Builds a DataTable with key-field columns first and then show-field columns, and copies
		/// recordset rows into it. Returns null when InputLib or the recordset is missing or no
		/// columns result, and throws when the database object is not an IQConnection. Copying
		/// stops after maxCount rows, so a 2500-row result yields the first 1000.
		/// </summary>
		private DataTable QueryData()
		{
			int maxCount = 1000;
			if(InputLib == null) return null;

			// The substituted text is written back into InputLib.SQL itself before the recordset
			// opens.
			InputLib.SQL = InputLib.ReplaceByParam( InputLib.SQL );
			InputLib.OpenRecordset();

			DataTable tb=new DataTable("TABLE");
			IQConnection conn=InputLib.GetDataBase("") as IQConnection;
			if(conn==null)
			{
				throw new Exception("打开数据源错误");
			}
			IQRecordset rds=InputLib.Recordset as IQRecordset;
			if(rds==null)return null;

			InputLib.Recordset = rds;
			//add key row
			foreach(string keyName in WebHelper.KeyFieldNames)
			{
				// A name already present is skipped, since DataTable column names must be unique.
				if(tb.Columns.IndexOf(keyName) != -1 )
				{
					continue;
				}
				Type ftype=WebHelper.FieldsType(keyName);
				// Array-typed key fields get no column at all, while array-typed show fields below
				// become string columns.
				if(ftype.IsArray) continue;
				tb.Columns.Add(keyName, ftype);
			}
			//add show row
			foreach(string shfldName in WebHelper.ShowFieldNames)
			{
				if(tb.Columns.IndexOf(shfldName) != -1 )
				{
					continue;
				}
				Type ftype=WebHelper.FieldsType(shfldName);
				if(ftype.IsArray)
				{
					tb.Columns.Add(shfldName,typeof(string));
				}
				else
				{
					tb.Columns.Add(shfldName,ftype);
				}
			}
			string[] columnNames;
			columnNames = new string[tb.Columns.Count ];
			int LEN=columnNames.Length ;
			// With no key or show fields there is nothing to copy, and ShowData receives null.
			if(LEN==0)return null;
			for(int i=0;i<LEN;++i)
			{
				columnNames[i] = tb.Columns[i].ColumnName ;
			}
			int rt=0;
			//for bile index ,one thousand must be max record count;
			for(;!rds.EOF && rt < maxCount ; ++rt)
			{
				DataRow dr=tb.NewRow();
				foreach(string cName in columnNames)
				{
					Type colType=WebHelper.FieldsType(cName);
					// Array-typed columns are filled with an empty string rather than the
					// recordset value.
					if(colType.IsArray )
					{
						Object o=rds.GetCollect(cName);
						string strVal="";
						dr[cName] = strVal;
					}
					else
					{
						dr[cName] = rds.GetCollect(cName);
					}
				}
				tb.Rows.Add(dr);
				// The loop ends at EOF or at maxCount, whichever comes first.
				rds.MoveNext();
			}

			return tb;
		}
		/// <summary>
		/// Re-queries and rebinds on each call, sorted by MyControl.SortExpression when set. The
		/// DataView stays in DataSource for ItemCommand and DataGridItemBound to index.
		/// </summary>
		private void ShowData()
		{
			DataView dv=new DataView(QueryData());
			if(MyControl.SortExpression != null)
				dv.Sort = MyControl.SortExpression;

			dataGrid.DataSource=dv;
			try
			{
				dataGrid.DataBind();
			}
			catch(System.Web.HttpException)
			{
				if(CurrentPageIndex >= dataGrid.PageCount)CurrentPageIndex = dataGrid.PageCount-1;
				if(CurrentPageIndex<0) CurrentPageIndex=0;
				dataGrid.CurrentPageIndex = CurrentPageIndex;
				dataGrid.DataBind();
			}
		}

		private void ButtonClick(object sender, ImageClickEventArgs e)
		{
			// Only the Add command is acted on; it moves MyControl to the add state.
			ImageButton btn = (ImageButton)sender;
			if(btn.CommandName=="Add") 
			{
				MyControl.ChangeState("add");
			}
		}
		/// <summary>
		/// Turns a row's View, Edit or Delete button into a state change carrying that row's
		/// values, keyed by each bound column's DataField. The row comes from the DataView left in
		/// DataSource, indexed by DataSetIndex, which counts across pages. So the first row of page
		/// 1 at 15 per page is dv[15].
		/// </summary>
		private void ItemCommand(object source, DataGridCommandEventArgs e) 
		{
			if(e.CommandName!="View" && e.CommandName!="Edit" &&  e.CommandName!="Delete" )return;
			if(e.Item.ItemType == ListItemType.Header
				|| e.Item.ItemType == ListItemType.Footer
				|| e.Item.ItemType == ListItemType.Pager
				|| e.Item.ItemType == ListItemType.Separator)return;
			DataView dv=(DataView)dataGrid.DataSource;
			DataRowView view=dv[e.Item.DataSetIndex];

			if(e.CommandName=="View")
			{
				NameValueCollection nv = new NameValueCollection();
				for (int i=0; i < e.Item.Cells.Count; i++) 
				{
					if(dataGrid.Columns[i] as BoundColumn == null) continue;
					string key=(dataGrid.Columns[i] as BoundColumn).DataField;
					Object o=view[key];
					// Null and DBNull become an empty string, other values their trimmed text; the
					// Edit and Delete branches collect the same way.
					if(o==null || o==DBNull.Value)nv[ key ]="";
					else nv[ key ]=o.ToString().Trim();
				}
				MyControl.ChangeState("view",nv);
			}
			else if(e.CommandName=="Edit")
			{
				NameValueCollection nv = new NameValueCollection();
				for (int i=0; i < e.Item.Cells.Count; i++) 
				{
					if(dataGrid.Columns[i] as BoundColumn == null) continue;
					string key=(dataGrid.Columns[i] as BoundColumn).DataField;
					Object o=view[key];
					if(o==null || o==DBNull.Value)nv[ key ]="";
					else nv[ key ]=o.ToString().Trim();
				}
				// Edit maps to the modify state, View to the view state, each with the same
				// collected values.
				MyControl.ChangeState("modify",nv);
			}
			else if(e.CommandName=="Delete")
			{
				NameValueCollection nv = new NameValueCollection();
				for (int i=0; i < e.Item.Cells.Count; i++) 
				{
					if(dataGrid.Columns[i] as BoundColumn == null) continue;
					string key=(dataGrid.Columns[i] as BoundColumn).DataField;
					Object o=view[key];
					if(o==null || o==DBNull.Value)nv[ key ]="";
					else nv[ key ]=o.ToString().Trim();
				}
				// The collected values are loaded into the helper's key and show fields before
				// RecordDelete. A field with no bound column gets null, which NameValueCollection
				// returns for a missing key.
				foreach(string fldName in MyControl.GetHelper().KeyFieldNames  )
				{
					MyControl.GetHelper().FieldInitSetVal(fldName,nv[fldName] );
				}
				foreach(string fldName in MyControl.GetHelper().ShowFieldNames )
				{
					MyControl.GetHelper().FieldInitSetVal(fldName,nv[ fldName ] );
				}
				string err=null;
				try
				{
					MyControl.GetHelper().RecordDelete();
				}
				catch(Exception ex)
				{
					err = ex.Message;
				}
				// A failed delete shows its message in a new red row of the outer table, reached
				// from the grid through td and tr; the grid is re-queried either way.
				if(err != null)
				{
					Table tb = (Table)dataGrid.Parent.Parent.Parent;//=parent.table->tr->td->dataGrid

					TableRow tr = new TableRow();
					TableCell td = new TableCell();
					tr.Cells.Add(td);
					tb.Rows.Add(tr);
					td.ForeColor = Color.Red;
					td.Text = HttpUtility.HtmlEncode(err);
				}
				ShowData();
			}
		}
		private void PageChange(object sender, DataGridPageChangedEventArgs e) 
		{
			// Saves the new page in session and on the grid, then re-queries and rebinds.
			CurrentPageIndex = e.NewPageIndex;
			dataGrid.CurrentPageIndex = e.NewPageIndex;
			ShowData();
		}
		/// <summary>
		/// Strips any arrow from every bound header, then marks the sorted column with (↑) when "
		/// desc" follows the field name and (↓) otherwise. For "Price desc", i1 is 5, the field is
		/// "Price", and the column bound to Price shows its caption plus (↑).
		/// </summary>
		private void SetSortHeader()
		{
			string expression = MyControl.SortExpression;
			if(expression==null)expression="";
			int i1 = expression.IndexOf(" desc");
			if(i1 > 0)
				expression = expression.Substring(0,i1);

			int colCount=dataGrid.Columns.Count;
			for(int col=0;col<colCount;++col)
			{
				DataGridColumn dgc=dataGrid.Columns[col];
				if(dgc as BoundColumn==null)continue;
				BoundColumn bdc=dgc as BoundColumn;
				string fldName=bdc.DataField ;
				string shhdr=bdc.HeaderText ;
				shhdr = shhdr.Replace("(↑)","");
				shhdr = shhdr.Replace("(↓)","");

				if(expression == fldName)
				{
					if(i1>0) shhdr +="(↑)"; else shhdr +="(↓)";
				}
				bdc.HeaderText = shhdr;
			}
		}
		private void SortChange(object sender, DataGridSortCommandEventArgs e) 
		{
			// The new expression is the clicked column's SortExpression, which CreateBoundColumn
			// set to its field name.
			MyControl.SortExpression =  e.SortExpression ;
			SetSortHeader();
			ShowData();
		}

		/// <summary>
		/// Returns the first show field with that caption, or null; DataGridItemBound passes header
		/// text with arrows removed.
		/// </summary>
		private ShowField FindShowField(string caption)
		{
			foreach(ShowField sfld in MyControl.GetHelper().ShowFields)
			{
				if(sfld.CaptionText==caption)return sfld;
			}
			return null;
		}

		/// <summary>
		/// Returns null, dropping any held grid, when the request's InputControlState is datetime,
		/// upload or htmleditor. Otherwise it creates the grid once, with manual columns, numeric
		/// paging at pageSize rows and Q-prefixed CSS classes, and returns that same instance
		/// afterwards.
		/// </summary>
		[Browsable(false)]
		internal DataGrid GetDataGrid()
		{			
			string state=HttpContext.Current.Request["InputControlState"];
			if(state=="datetime"||state=="upload" || state=="htmleditor")
			{
				dataGrid=null;
			}
			else
			{
				if ( dataGrid==null)
				{
					dataGrid=new DataGrid();
					dataGrid.ID="DataGrid";
					dataGrid.Width = Unit.Percentage(100);
					dataGrid.AutoGenerateColumns = false;
					dataGrid.PagerStyle.Mode=PagerMode.NumericPages;
					dataGrid.PageSize= pageSize;

					dataGrid.FooterStyle.CssClass ="QGridFooter";
					dataGrid.HeaderStyle.CssClass ="QGridHeader";
					dataGrid.PagerStyle.CssClass ="QGridPager";
					dataGrid.ItemStyle.CssClass ="QGridItem";
					dataGrid.AlternatingItemStyle.CssClass ="QGridAlternate";
					dataGrid.CssClass ="QGrid";
				}
			}
			return dataGrid;
		}

		/// <summary>
		/// Formats each data cell after binding and merges the header cells of adjacent button
		/// columns. Header, footer, pager and separator items skip the per-cell loop; button-column
		/// cells get a fixed, centred 20-pixel width.
		/// </summary>
		private void DataGridItemBound(Object sender, DataGridItemEventArgs e)
		{
			int MAX_WIDTH=20;//pix
			int cellCount=e.Item.Cells.Count;
			for(int i=0;i<cellCount;++i)
			{
				TableCell cell=e.Item.Cells[i];
				if(cell==null)continue;
				if(e.Item.ItemType==ListItemType.Header
					|| e.Item.ItemType==ListItemType.Footer
					|| e.Item.ItemType==ListItemType.Pager
					|| e.Item.ItemType==ListItemType.Separator)continue;

				//col deploys
				if(dataGrid.Columns[i]  as BoundColumn == null)
				{
					cell.Width=Unit.Pixel(MAX_WIDTH);
					cell.HorizontalAlign=HorizontalAlign.Center ;

					continue;
				}

				// The header text, without the arrow SetSortHeader adds, names the show field.
				string fldName=(dataGrid.Columns[i]  as BoundColumn).HeaderText.Replace("(↑)","").Replace("(↓)","");
				ShowField shField=FindShowField(fldName);
				int align=0;
				// Align 1 centres, 2 right-aligns, and any other value keeps the default.
				if(shField!=null)align=shField.Align;
				if(align==1)
				{
					cell.HorizontalAlign=HorizontalAlign.Center ;
				}
				else if(align==2)
				{
					cell.HorizontalAlign=HorizontalAlign.Right  ;
				}
				//弹性字段
				if(shField==null)continue;

				RealField rfield=shField.RealField ;
				if(rfield==null)
				{
					continue;
				}
				fldName=rfield.FieldName;
				Type ftype=MyControl.GetHelper().FieldsType(fldName);
				if(ftype.IsArray)
				{
					continue;
				}
				// Boolean text becomes 1 or 0 so the dictionary lookup below sees that form;
				// without a fill-key dictionary the text is replaced from the row value further
				// down anyway.
				if(ftype==typeof(Boolean))
				{
					string strVal=cell.Text ;
					if(strVal.ToLower()=="true")cell.Text ="1";
					else if(strVal.ToLower()=="false")cell.Text ="0";
				}
				Dic dics=rfield.Dic;
				// With a fill-key dictionary, the cell shows the dictionary's value for the raw
				// text and keeps the raw text as its tooltip; text with no entry stays as it is.
				if(dics!=null && rfield.DicIsFillKey)
				{
					string text=cell.Text.Trim();
					cell.ToolTip =text;
					string text2=dics.GetValue(text);
					if(text2!=null)
						cell.Text =text2;
					continue;
				}
				cell.ToolTip="";
				// The raw value is read from the same DataView row that ItemCommand uses, not from
				// the cell text.
				DataView dv=(DataView)dataGrid.DataSource;
				DataRowView view=dv[e.Item.DataSetIndex];
				string formatted=MyControl.GetHelper().FormatValue(fldName,view[fldName]);

				// Values trim only when they exceed the width by two or more characters; with
				// width 10, an 11-character value shows whole and a 12-character one shows 10
				// characters plus "...". An uploaded file's link, its text cut so by the upload
				// popup, shows whole.
				if(formatted.Length > MyControl.MaxFieldWidth + 1 && !formatted.StartsWith("<a "))
				{
					cell.Text = formatted.Substring(0,MyControl.MaxFieldWidth)+"...";
					cell.ToolTip = formatted;
				}
				else
				{
					cell.Text=formatted;
				}
			}//for()
			//set header arg
			if(e.Item.ItemType==ListItemType.Header )
			{
				int width=0;
				TableCell prevCell=e.Item.Cells[0];
				prevCell.HorizontalAlign = HorizontalAlign.Center ;

				bool preColIn=(dataGrid.Columns[0]  as BoundColumn != null);
				for(int i=1;i<cellCount;++i)
				{
					TableCell cell=e.Item.Cells[i];
					cell.HorizontalAlign = HorizontalAlign.Center ;

					bool curColIn=(dataGrid.Columns[i]  as BoundColumn   != null);
					//弹性列由于没有数据绑定所以合并
					if(!preColIn && !curColIn)
					{
						width += MAX_WIDTH;
						cell.Visible = false;
						// ColumnSpan defaults to 0, meaning no span set, so counting starts from
						// 1.
						if(prevCell.ColumnSpan == 0)
						{
							prevCell.ColumnSpan = 1;
						}
						prevCell.Width = Unit.Pixel(width+MAX_WIDTH);
						prevCell.ColumnSpan ++;
						continue;
					}

					// A bound column ends a run, so the next run of button columns starts a fresh
					// width count.
					width = 0;

					preColIn = curColIn;
					prevCell = cell;
				}
			}
		}
		private const int CURRENT_PAGE_INDEX=0;
		/// <summary>
		/// Kept in session under a key suffixed with the control's unique ID, so each control keeps
		/// its own page across requests; 0 when nothing is stored.
		/// </summary>
		private int CurrentPageIndex
		{
			get
			{
				Object o=	HttpContext.Current.Session["CurrentPageIndex"+MyControl.UniqueControlID];
				if(o != null) return (int)o;
				return CURRENT_PAGE_INDEX;
			}
			set 
			{
				HttpContext.Current.Session["CurrentPageIndex"+MyControl.UniqueControlID] = value;
			}
		}

		/// <summary>
		/// Rows per page; read only when GetDataGrid creates the grid.
		/// </summary>
		private int pageSize=15;

		private bool enableAddBtn=true;

		/// <summary>
		/// The grid GetDataGrid creates and every binding or row-reading method uses.
		/// </summary>
		private DataGrid dataGrid=null;
	}
}
