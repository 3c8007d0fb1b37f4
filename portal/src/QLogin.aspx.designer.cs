public partial class QLogin
{
    protected global::System.Web.UI.WebControls.Login Login1;
}
