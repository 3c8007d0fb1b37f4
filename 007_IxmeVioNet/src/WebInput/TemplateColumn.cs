using System.Web;
using System.Web.UI;

namespace IxmeVio.Net.WebInput
{
	internal delegate void CreateChildDelegate(Control container);

	/// <summary>
	/// Lets a delegate build each grid cell's content; CreateChild must be set before the grid
	/// instantiates the template.
	/// </summary>
	internal class TemplateItem : ITemplate 
	{
		internal CreateChildDelegate CreateChild;

		public void InstantiateIn(Control container) 
		{
			CreateChild(container);
		}
	}//class TemplateItem : ITemplate 
}//namespace
