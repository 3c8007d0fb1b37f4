public partial class QInput
{
    protected global::System.Web.UI.WebControls.PlaceHolder placeHolderInput;
}
