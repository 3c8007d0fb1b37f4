using System; 
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputLib
{
	/// <summary>
	/// 字典元素
	/// </summary>
	[ComImport]
	[Guid("05554A57-F47B-40FD-A8A7-0558C13AFCFC")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	public interface DicItem
	{
		/// <summary>
		/// 关键字
		/// </summary>
		[DispId(1)]string Key{ [return: MarshalAs(UnmanagedType.BStr)] get; }
		
		/// <summary>
		/// 值
		/// </summary>
		[DispId(2)]string Value{ [return: MarshalAs(UnmanagedType.BStr)] get; }
	}
}
