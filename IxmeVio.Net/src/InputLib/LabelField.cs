using System; 
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputLib
{
	/// <summary>
	/// 标签组件
	/// </summary>
	[ComImport]
	[Guid("9E23C4CA-167E-42FA-893C-F9760DF28F9D")]
	[TypeLibType (TypeLibTypeFlags.FDispatchable| TypeLibTypeFlags.FNonExtensible| TypeLibTypeFlags.FDual)]
	public interface LabelField
	{
		/// <summary>
		/// 列跨度
		/// </summary>
		[DispId(1)]int Width{get;}
		/// <summary>
		/// 行跨度
		/// </summary>
		[DispId(2)]int Height{get;}
        /// <summary>
        /// 列跨度像素数
        /// </summary>
        [DispId(3)]int WidthInPix{get;}
        /// <summary>
        /// 行跨度像素数
        /// </summary>
        [DispId(4)]int HeightInPix{get;}
        /// <summary>
        /// 相对控件原点的横坐标
        /// </summary>
        [DispId(5)]int Left          { get; }
        /// <summary>
        /// 相对控件原点的纵坐标
        /// </summary>
        [DispId(6)]int Top { get; }
        /// <summary>
        /// 横坐标像素数
        /// </summary>
        [DispId(7)]int LeftInPix { get; }
        /// <summary>
        /// 纵坐标像素数
        /// </summary>
        [DispId(8)]int TopInPix { get; }
        /// <summary>
        /// 标签文字内容
        /// </summary>
        [DispId(9)]
        string Text { [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// 横坐标排列方式
        /// </summary>
        [DispId(10)]
        int Align { get; }
        /// <summary>
        /// 功能类型。
        /// </summary>
        [DispId(11)]
        int ButtonTye { get; }
        /// <summary>
        /// 参数对象字符串。
        /// </summary>
        [DispId(12)]
        string Param { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
