namespace ExpertNewsRotator2.CONTROLTEMPLATES
{
    public class ImageUploaderEditor
    {
        protected System.Web.UI.WebControls.DropDownList DdlLookupFieldTargetList;
        protected System.Web.UI.UserControl InputFormControl1;
        protected System.Web.UI.UserControl InputFormControl2;
        protected System.Web.UI.WebControls.Label LabelLookupFieldTargetListTitle;
        protected System.Web.UI.WebControls.Label lblWidth;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.TextBox txtWidth;
    }
}
