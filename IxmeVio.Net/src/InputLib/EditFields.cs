using System; 
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputLib
{
	/// <summary>
	/// 输入组件集合
	/// </summary>
	[ComImport]
	[Guid("4ABBB0D3-9F9C-4CE4-A3C6-6FD83806821E")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	public interface EditFields
	{
		/// <summary>
		/// 元素个数
		/// </summary>
		[DispId(1)]int EditFieldCount{get;}
		/// <summary>
		/// 获取元素方法
		/// </summary>
		/// <value>
		/// 用nItemNo指定元素
		/// </value>
		[DispId(2)]EditField this[int nItemNo]{[return: MarshalAs(UnmanagedType.Interface)] get;}

        /// <summary>
        /// 创建一个苦无输入控件HTML对象的模板
        /// </summary>
        /// <returns>控件模板</returns>
        [DispId(3)][return: MarshalAs(UnmanagedType.BStr)]string CreateEditHtmlTemplate();

		/// <summary>
		/// 寻找指定名称的输入组件
		/// </summary>
		/// <param name="sName">组件名称</param>
		/// <returns>输入组件对象</returns>
		[DispId(4)][return: MarshalAs(UnmanagedType.Interface)]EditField FindEditField([In,MarshalAs(UnmanagedType.BStr)]string sName);

		/// <summary>
		/// 获取组件名称
		/// </summary>
		[DispId(5)]string EditFieldNames{[return: MarshalAs(UnmanagedType.BStr)]get;}

	}
}
