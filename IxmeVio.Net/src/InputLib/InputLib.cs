using System; 
using System.Runtime.InteropServices;

namespace IxmeVio.Net.InputLib
{
	/// <summary>
	/// 输入定义库
	/// </summary>
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	[Guid("0C129434-5E3B-4BA0-8B1D-BC1C60FE15C3")]
	public interface InputLib
	{
		/// <summary>
		/// 苦无框架命令脚本（SQL）
		/// </summary>
		[DispId(1)]string SQL{[return: MarshalAs(UnmanagedType.BStr)]get;[param: In,MarshalAs(UnmanagedType.BStr)]set;}
		/// <summary>
		/// 读取XML脚本
		/// </summary>
		/// <param name="vXML">XML源</param>
		/// <returns>成功标志</returns>
		[DispId(2)]bool ReadFromXML([In,MarshalAs(UnmanagedType.Struct)]object vXML);
		/// <summary>
		/// 根据名字获取对象
		/// </summary>
		/// <param name="sName">对象名</param>
		/// <returns>对象</returns>
		[DispId(3)][return: MarshalAs(UnmanagedType.IDispatch)]object GetDataBase([In,MarshalAs(UnmanagedType.BStr)]string sName);
		/// <summary>
		/// 根据对象名设置对象
		/// </summary>
		/// <param name="sName">对象名</param>
		/// <param name="newVal">对象</param>
		[DispId(4)]void SetDataBase([In,MarshalAs(UnmanagedType.BStr)]string sName,[In,MarshalAs(UnmanagedType.IDispatch)]object newVal);
		/// <summary>
		/// 打开结果集
		/// </summary>
		/// <returns>打开标记</returns>
		[DispId(5)]bool OpenRecordset();
		/// <summary>
		/// 结果集
		/// </summary>
		[DispId(6)]
		object Recordset{[return: MarshalAs(UnmanagedType.IDispatch)]get;[param: In,MarshalAs(UnmanagedType.IDispatch)]set;}
		/// <summary>
		/// 初始化字典
		/// </summary>
		[DispId(7)]void InitAllDic();
		/// <summary>
		/// 连结数据库
		/// </summary>
		/// <returns>连结结果</returns>
		[DispId(8)]bool ConnectionDB();
		/// <summary>
		/// 获取连结串
		/// </summary>
		/// <param name="sName">字典名</param>
		/// <returns>连结串</returns>
		[DispId(9)][return: MarshalAs(UnmanagedType.BStr)]string GetConnStr([In,MarshalAs(UnmanagedType.BStr)]string sName);
		/// <summary>
		/// 设置连结串
		/// </summary>
		/// <param name="sName">字典名</param>
		/// <param name="newVal">连结串</param>
		[DispId(10)]void SetConnStr([In,MarshalAs(UnmanagedType.BStr)]string sName,[In,MarshalAs(UnmanagedType.BStr)]string newVal);
		/// <summary>
		/// 可增加显示标志
		/// </summary>
		[DispId(11)]bool EnableAddBtn{ get;}
		/// <summary>
		/// 可删除显示标志
		/// </summary>
		[DispId(12)]bool EnableDelBtn{ get;}
		/// <summary>
		/// 可修改显示标志
		/// </summary>
		[DispId(13)]bool EnableModifyBtn{ get;}
		/// <summary>
		/// 可查看显示标志
		/// </summary>
		[DispId(14)]bool EnableViewBtn{ get;}
		/// <summary>
		/// 关闭库
		/// </summary>
		[DispId(15)]void CloseDB();
		/// <summary>
		/// 设置参数方法
		/// </summary>
		/// <param name="sName">名称</param>
		/// <param name="sValue">数值</param>
		[DispId(16)]void SetParam([In,MarshalAs(UnmanagedType.BStr)]string sName,[In,MarshalAs(UnmanagedType.BStr)]string sValue);
		/// <summary>
		/// 抛出事件方法
		/// </summary>
		/// <param name="nTm">时间</param>
		[DispId(17)]void DoEvent([In]int nTm);
		/// <summary>
		/// 控件列跨度
		/// </summary>
		[DispId(18)]int Width{get;}
		/// <summary>
		/// 控件行跨度
		/// </summary>
		[DispId(19)]int Height{get;}
		/// <summary>
		/// 添加模式的标题
		/// </summary>
		[DispId(20)]string Caption4Append{[return: MarshalAs(UnmanagedType.BStr)]get;}
		/// <summary>
		/// 编辑模式的标题
		/// </summary>
		[DispId(21)]string Caption4Edit{[return: MarshalAs(UnmanagedType.BStr)]get;}
		/// <summary>
		/// 列表模式的标题
		/// </summary>
		[DispId(22)]string Caption4List{[return: MarshalAs(UnmanagedType.BStr)]get;}
		/// <summary>
		/// 获取横线坐标
		/// </summary>
		/// <param name="LineNo">位置</param>
		/// <returns>横线坐标</returns>
		[DispId(23)]int GetVLine([In] int LineNo);
		/// <summary>
		/// 获取纵线坐标
		/// </summary>
		/// <param name="LineNo">位置</param>
		/// <returns>纵线坐标</returns>
		[DispId(24)]int GetHLine([In] int LineNo);
		/// <summary>
		/// 设置相应的编辑列的参数
		/// </summary>
		/// <param name="Value">值</param>
		/// <returns>值</returns>
		[DispId(25)][return: MarshalAs(UnmanagedType.BStr)]string ReplaceByParam([In,MarshalAs(UnmanagedType.BStr)]string Value);

	}
}
