using System;
using System.Runtime.InteropServices;
namespace IxmeVio.Net.InputLib
{
	/// <summary>
	/// 输入组件
	/// </summary>
	[ComImport]
	[Guid("E4468807-84AC-4774-99F2-40228734D9F2")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	public interface EditField
	{
		/// <summary>
		/// 输入类型
		/// </summary>
		[DispId(1)]string ShowType{[return: MarshalAs(UnmanagedType.BStr)]get;}
		
		/// <summary>
		/// 只读
		/// </summary>
		[DispId(2)]bool IsReadOnly{get;}
		
		/// <summary>
		/// 列跨度
		/// </summary>
		[DispId(3)]int Width{get;}
		
		/// <summary>
		/// 行跨度
		/// </summary>
		[DispId(4)]int Height{get;}
		
		/// <summary>
		/// 查询字段
		/// </summary>
		[DispId(5)]bool IsField{get;}
		
		/// <summary>
		/// 字段名
		/// </summary>
		[DispId(6)]string FieldName{[return: MarshalAs(UnmanagedType.BStr)]get;}
        /// <summary>
        /// 列跨度像素数
        /// </summary>
        [DispId(7)]int WidthInPix{get;}
        /// <summary>
        /// 行跨度像素数
        /// </summary>
        [DispId(8)]int HeightInPix{get;}
        /// <summary>
        /// 相对控件原点的横坐标
        /// </summary>
        [DispId(9)]int Left          { get; }
        /// <summary>
        /// 相对控件原点的纵坐标
        /// </summary>
        [DispId(10)]int Top { get; }
        /// <summary>
        /// 横坐标像素数
        /// </summary>
        [DispId(11)]int LeftInPix { get; }
        /// <summary>
        /// 纵坐标像素数
        /// </summary>
        [DispId(12)]int TopInPix { get; }
        /// <summary>
        /// 参数对象字符串。
        /// </summary>
        [DispId(13)]
        string Param { [return: MarshalAs(UnmanagedType.BStr)] get; }

    }
}
