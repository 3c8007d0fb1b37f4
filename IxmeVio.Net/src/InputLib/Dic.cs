using System; 
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputLib
{
	/// <summary>
	/// 字典
	/// </summary>
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	[Guid("1186151D-4B3A-41E8-8182-0DCF79BB8E94")]
	public interface Dic
	{
		/// <summary>
		/// 元素个数
		/// </summary>
		[DispId(1)]int Count{ [DispId(1)] get; }
		/// <summary>
		/// 获取元素方法
		/// </summary>
		/// <value>
		/// 用nItemNo指定元素
		/// </value>
		[DispId(2)]
		DicItem this[int nItemNo]
		{ 
			// Items are fetched by integer position only; lookups by text go through GetValue and
			// GetKey, which map key to value and value to key over BStr strings.
			[DispId(2)][return: MarshalAs(UnmanagedType.Interface)] get;			
		}
		/// <summary>
		/// 通过关键字找值
		/// </summary>
		/// <param name="sKey">关键字</param>
		/// <returns>值</returns>
		[DispId(3)][return: MarshalAs(UnmanagedType.BStr)]string GetValue([In,MarshalAs(UnmanagedType.BStr)]string sKey);
		/// <summary>
		/// 通过值找关键字
		/// </summary>
		/// <param name="sValue">值</param>
		/// <returns>关键字</returns>
		[DispId(4)][return: MarshalAs(UnmanagedType.BStr)]string GetKey([In,MarshalAs(UnmanagedType.BStr)]string sValue);
	}
}
