/*
 * Callback signature that fills a given container control with child controls, such as the buttons
 * placed in grid template cells.
 */
using System.Web;
using System.Web.UI;

namespace IxmeVio.Net.WebInput
{
	internal delegate void CreateChildDelegate(Control container);
}//namespace
