/*
 * Presents a Windows Forms ListView as a data connection through the IQConnection and IQField
 * interfaces. A connection gets its ListView from the constructor or from a handle number written
 * to ConnStr. Execute wraps that ListView in a QTable whatever the SQL text, and each QField
 * forwards value, name, type and length requests to that QTable with its stored index.
 */
using System;
using System.Windows.Forms;
using IxmeVio.Net.IData;

namespace IxmeVio.Net.List
{
	#region QField

	[global::System.Runtime.InteropServices.ComVisible(false)]  
	public class QField:IQField
	{
		private QTable m_rs=null;
		private object vIndex;
		/// <summary>
		/// The index is stored as given and passed unchanged to every QTable call.
		/// </summary>
		internal QField(QTable rs,object index)
		{
			m_rs=rs;
			vIndex=index;
		}
		public object Value 
		{ 
			get { return m_rs.GetCollect(vIndex); }
			set { m_rs.SetCollect(vIndex,value); }
		}	

		public string Name 
		{
			get { return m_rs.FieldName(vIndex); }
		}
		public IxmeVioTypeEnum Type 
		{
			get { return m_rs.FieldType(vIndex); }
		}
		public bool IsKeyColum 
		{
			get { return false; }
		}
		public int Length 
		{
			get { return m_rs.FieldLength(vIndex); }
		}
		public string BaseColumnName
		{
			get { return m_rs.FieldName(vIndex); }
		}
		public string BaseTableName 
		{
			get { throw(new System.NotSupportedException()); }
		}
	}

	#endregion

	#region IxmeVio

	[global::System.Runtime.InteropServices.ComVisible(true)]  
	[global::System.Runtime.InteropServices.ProgId("IxmeVio.Net.List.Data")] 
	public class IxmeVio:IQConnection
	{
		ListView listview=null;
		public IxmeVio()
		{
		}
		public IxmeVio(ListView lst)
		{
			listview=lst;
		}

		public void Close()
		{	
		}
		public string ConnStr 
		{
			get { return String.Empty; }
			// Text that does not parse as a number leaves the current ListView unchanged; a handle
			// that is not a ListView sets it to null.
			set { long h; if (long.TryParse(value, out h)) listview = Control.FromHandle(new IntPtr(h)) as ListView; }
		}
		public string DRIVER 
		{
			get { return "IxmeVio.Net.List.Data"; }
		}
		public IQRecordset Execute(string sSQL)
		{
			// The SQL text is ignored; each call builds a new QTable over the same ListView.
			return new QTable(listview);	
		}
		public void ExecuteNonQuery(string sSQL)
		{		
		}
		public object ExecuteToOneValue(string sSQL)
		{
			return null;	
		}
		public bool IsOracle 
		{
			get { return false; }
		}
		public void Open()
		{
		}
		public bool PopupDlg(int hWnd)
		{
			return true;
		}
		public int TableCount 
		{
			// A single table is reported, matching GetTableName, which returns the same name for
			// any index.
			get { return 1; }
		}
		public string GetTableName(int nItemNo)
		{
			return "MyList";
		}
		public System.Data.DataSet ToDataSet()
		{
			return  QHelper.ConnToDataset(this);
		}
	}

	#endregion
}
