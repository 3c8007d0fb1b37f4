/*
 * Declares the COM-facing contract of the report engine: enumerations for report part positions,
 * field kinds, text alignment, HTML output types and paper parameters, plus the IQPie dispatch
 * interface for a pie chart object. Each Guid attribute pins a type's identity so COM clients keep
 * binding to it, and nothing here holds state or logic.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IxmeVio.Net.Report
{
	#region "COM interface"
	[Guid("C1C9CA0B-00D2-432B-91DF-90CED5FD4525")]
	public enum enumQPartPosition
	{
		/// <summary>
		/// None is -1 so it sits outside the five real positions, which are numbered 0 to 4.
		/// </summary>
		enumQPosNone = -1,
		enumQPosTitle = 0,
		enumQPosTop = 1,
		enumQPosGroup = 2,
		enumQPosBody = 3,
		enumQPosBottom = 4
	};

	[Guid("80CB06C8-B962-40D2-A9D1-7C32A6DAA7CB")]
	public enum enumQFieldType
	{
		enumQFieldText = 0,
		enumQFieldField = 1,
		enumQFieldSQL = 2,
		enumQFieldSumChild = 3,
		enumQFieldAverageChild = 4, 
		enumQFieldMaxChild = 5, 
		enumQFieldMinChild = 6, 
		enumQFieldFieldID = 7, 
		enumQFieldNumber = 8, 
		enumQFieldExternKeyName = 9, //外键名
		enumQFieldExternKeyNameFieldValue = 10, //外键名当前记录对应的值
		enumQFieldExternKeyValue = 11, //外键的实际值
		enumQFieldExternKeyValueFieldValue = 12  //外键的实际值当前记录对应的值	
	};

	[Guid("380D0455-8289-4F0E-8D0A-80A293CDEA99")]
	public enum enumQFieldAglin
	{
		/// <summary>
		/// Horizontal bits sit in the low nibble and vertical bits in the next one, with centre as
		/// zero in both, so Right|Bottom is 0x22 and a value of zero means centred both ways.
		/// </summary>
		enumQAglinLeft = 0x0001,
		enumQAglinCenter = 0x0000,
		enumQAglinRight = 0x0002,

		enumQAglinTop = 0x0010,
		enumQAglinVCenter = 0x0000,
		enumQAglinBottom = 0x0020
	};

	[Guid("29DE3D48-0DB0-42C6-8BDD-B89C5DBA23D6")]
	public enum enumQOutType4Html
	{
		enumQHtmlNone = 0,
		enumQHtmlText = 1,
		enumQHtmlJpeg = 2,
		enumQHtmlBmp = 3,
		enumQHtmlGif = 4,
		enumQHtmlCompress = 5,
		enumQHtmlEnd = 6//GetHtmlBuffer 超出最后一项
	};

	[Guid("D9AB3EDC-275D-4B26-8F6C-A8082F68BE1A")]
	public enum enumQParam4Paper
	{
		enumQPortWidth = 0,
		enumQPaperWidth	= 1,
		enumQHeiht = 2,
		enumQLeft = 3,
		enumQRight = 4,
		enumQTop = 5,
		enumQBottom = 6,
		enumQAlign = 7,
		enumQAsVertical	= 8,//竖向打印、竖向打印
		enumQLogPixelSX = 9,
		enumQLogPixelSY = 10,
		enumQVertres4Device = 11,
		enumQHorzres4Device = 12,
		enumQPaperSize = 13,//过小的纸张数值，暂时不能确定
		enumQPaperName = 14,
		enumQDevModeWidth = 15,
		enumQDevModeHeight = 16,
		enumQColNum = 17,
		enumQSpace = 18,//两个列之间的距离
		enumQPaperCoreHeight = 19,//正文高度，excel/cvs可以使用
	};

	/// <summary>
	/// Because of ComImport, the declaration order of these members fixes their vtable slots and
	/// the DispIds serve late-bound calls, so reordering or renumbering them breaks existing
	/// callers.
	/// </summary>
	[ComImport]
	[Guid("244D8B04-D611-4E5F-A979-413ED26FAB72")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	public interface IQPie
	{ 
		[DispId(1)]
		int Width{get;}

		[DispId(2)]
		int Height{get;}

		[DispId(3)]
		void AddItem
		(
			[In,MarshalAs(UnmanagedType.BStr)]String s, 
			[In,MarshalAs(UnmanagedType.BStr)]String sParam,
			[In]Double value
		);

		[DispId(4)]
		void AddItemWithPersent
		(
			[In,MarshalAs(UnmanagedType.BStr)]String s, 
			[In,MarshalAs(UnmanagedType.BStr)]String sParam,
			[In]Double value,
			[In]Double persent
		);

		/// <summary>
		/// Each AddItem variant extends the previous one by one trailing argument, and the colour
		/// is passed as a plain int.
		/// </summary>
		[DispId(5)]
		void AddItemWithColor
		(
			[In,MarshalAs(UnmanagedType.BStr)]String s, 
			[In,MarshalAs(UnmanagedType.BStr)]String sParam,
			[In]Double value,
			[In]Double persent,
			[In]int color
		);

		[DispId(6)]
		void RemoveAllItem();
	};

	#endregion
}
