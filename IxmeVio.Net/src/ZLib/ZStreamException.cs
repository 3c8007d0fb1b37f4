/*
 * Defines an IOException subtype for the ZLib code, with a plain constructor and one that takes a
 * message.
 */
using System;

namespace IxmeVio.Net.ZLib
{
    [System.Runtime.InteropServices.ComVisible(false)]
	/// <summary>
	/// Summary description for ZStreamException.
	/// </summary>
	public class ZStreamException : System.IO.IOException
	{
		public ZStreamException() : base()
		{
		}

		public ZStreamException(System.String s) : base(s)
		{
		}
	}
}
