using System; 
using System.Runtime.InteropServices;
namespace IxmeVio.Net.IData
{
	/// <summary>
	/// 数据对象。实现Recordset对象的功能
	/// </summary>
	/// <request>
	///     <error>
	///         <type>InternalError</type>
	///         <description>内部错误</description>
	///     </error>
	///     <error>
	///         <type>ParamesError</type>
	///         <description>参数错误</description>
	///     </error>
	///     <error>
	///         <type>ServiceING</type>
	///         <description>服务正在进行</description>
	///     </error>
	///     <error>
	///         <type>ServiceError</type>
	///         <description>服务异常</description>
	///     </error>
	///     <error>
	///         <type>DataBaseError</type>
	///         <description>数据库异常</description>
	///     </error>
	/// </request>
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	[Guid("AB907084-FA07-4040-B5AF-2042018589F9")]
	public interface IQRecordset
	{
		/// <summary>
		/// 开始行
		/// </summary>
		[DispId(1)]
		bool BOF { 
			// BOF and EOF are read through dual dispatch, so the DispId on each accessor must
			// match the one on its property; a mismatch breaks late-bound callers.
			[DispId(1)] get; 
		} 

		/// <summary>
		/// 结束行
		/// </summary>
		[DispId(2)]
		bool EOF { 
			[DispId(2)] get;  
		}

		/// <summary>
		/// 字段改变事件关联的字段集合
		/// </summary>
		[DispId(3)]
		IQFields Fields
		{
			// The field collection crosses COM as an interface pointer, not a variant, so callers
			// get an IQFields they can index straight away.
			[DispId(3)][return: MarshalAs(UnmanagedType.Interface)] get;  
		} 

		/// <summary>
		/// 记录集的记录数
		/// </summary>
		[DispId(4)]
		int RecordCount { 
			// DispIds 1 to 17 are fixed slots in the COM contract; inserting or renumbering a
			// member shifts dispatch for every existing client.
			[DispId(4)] get; 
		}

		/// <summary>
		/// 获取记录集值
		/// </summary>
		/// <param name="vIndex">索引号</param>
		/// <returns>值</returns>
		[DispId(5)]
		[return: MarshalAs(UnmanagedType.Struct)] 
		Object GetCollect([In, MarshalAs(UnmanagedType.Struct)] object vIndex);   

		/// <summary>
		/// 设置记录集值。
		/// </summary>
		/// <param name="vIndex">索引号</param>
		/// <param name="newVal">值</param>
		[DispId(6)]
		void SetCollect([In, MarshalAs(UnmanagedType.Struct)] object vIndex, [In, MarshalAs(UnmanagedType.Struct)] object newVal);  
		
		/// <summary>
		/// 移到下一行
		/// </summary>
		[DispId(7)]
		void MoveNext();
		/// <summary>
		/// 移到上一行
		/// </summary>
		[DispId(8)]
		void MovePrevious();

		/// <summary>
		/// 移到第一行
		/// </summary>
		[DispId(9)]
		void MoveFirst();

		/// <summary>
		/// 移动到最后一行
		/// </summary>
		[DispId(10)]
		void MoveLast();

		/// <summary>
		/// 当前记录绝对位置
		/// </summary>
		[DispId(11)]
		long AbsolutePosition
		{ 
			// AbsolutePosition is a 64-bit long here while RecordCount is a 32-bit int, so
			// positions must stay within the int range to be meaningful.
			[DispId(11)] get;  
			// The setter uses the same DispId as the getter, so property-put and property-get
			// resolve to one dispatch member.
			[DispId(11)][param: In] set;  
		} 

		/// <summary>
		/// 刷新记录集
		/// </summary>
		[DispId(12)]
		void Update();	

		/// <summary>
		/// 删除一条记录
		/// </summary>
		[DispId(13)]
		void Delete();

		/// <summary>
		/// 增加一条记录
		/// </summary>
		[DispId(14)]
		void AddNew();	

		/// <summary>
		/// 关闭记录集
		/// </summary>
		[DispId(15)]
		void Close(); 

		/// <summary>
		/// 检查数据集关键字列是否唯一
		/// </summary>
		[DispId(16)]
		void CheckKeyColums();

		/// <summary>
		/// 取消记录更新
		/// </summary>
		[DispId(17)]
		void CancelUpdate();

		/// <summary>
		/// 转换成DataTable数据表
		/// </summary>
		/// <returns>数据表</returns>
		System.Data.DataTable ToDataTable();
	}
}
