public partial class QMasterPage
{
    protected global::System.Web.UI.WebControls.TreeView TreeView1;

    protected global::System.Web.UI.WebControls.PlaceHolder placeHolderUserName;
}
