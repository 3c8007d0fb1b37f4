public partial class QReport
{
    protected global::System.Web.UI.WebControls.PlaceHolder placeHolderExportButtons;

    protected global::System.Web.UI.WebControls.PlaceHolder placeHolderReportBody;
}
