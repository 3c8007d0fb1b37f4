using System; 
using System.Runtime.InteropServices;
namespace IxmeVio.Net.IData
{
	/// <summary>
	/// 字段对象集合。实现Fields对象的功能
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
	[Guid("AC587182-AC49-40B5-A4DA-C61A8EBE6009")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	public interface IQFields
	{
		/// <summary>
		/// 字段个数
		/// </summary>
		[DispId(1)]
		int  Count { [DispId(1)] get; } 	

		/// <summary>
		/// 返回字段对象。
		/// </summary>
		/// <value>
		/// 用vIndex指定索引
		/// </value>
		[DispId(2)]
		IQField this[object vIndex]{
			// The indexer takes a variant, so a caller may pass either a field position or a field
			// name through the same slot; the result is marshalled as an interface pointer.
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.Interface)] 
			get;  
		} 
		
	}
}
