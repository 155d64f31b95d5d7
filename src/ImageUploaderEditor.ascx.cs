/*
 * Edits the settings of an ImageUploader field: which picture or document library on the current
 * web it uses, and a width. InitializeWithField fills the library box and sets the stored or
 * default values only on the first request, so posted values survive postbacks. OnSaveChange then
 * copies the chosen library title and the width text onto the field.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.WebControls;

namespace ExpertNewsRotator2
{
    public class ImageUploaderEditor : System.Web.UI.UserControl, IFieldEditor
    {
        protected DropDownList DdlLookupFieldTargetList;
        private ImageUploader fldPAImageUploader;  
        protected Label LabelLookupFieldTargetListTitle;
        protected Label lblWidth;
        protected TextBox txtWidth;

        public bool DisplayAsNewSection
        {
            get { return false; }
        }

        public void InitializeWithField(Microsoft.SharePoint.SPField field)
        {
            // The "as" cast yields null when the field is not an ImageUploader.
            fldPAImageUploader = field as ImageUploader;
            
            if (!Page.IsPostBack)
            {
                PopulateLibraries();
                
                // A null field means a new column is being created: it defaults to the second
                // library in list order and a width of 270.
                if (field != null)
                {
                    DdlLookupFieldTargetList.SelectedValue = fldPAImageUploader.MyCustomProperty;
                    DdlLookupFieldTargetList.Visible = true;
                    txtWidth.Text = fldPAImageUploader.PAWidth;
                    txtWidth.Visible = true;
                }
                else
                {
                    // Set a default property 
                    DdlLookupFieldTargetList.SelectedIndex = 1;
                    DdlLookupFieldTargetList.Visible = true;
                    txtWidth.Text = "270";
                    txtWidth.Visible = true;
                }
            }
        }

        public void OnSaveChange(Microsoft.SharePoint.SPField field, bool bNewField)
        {
            // A direct cast, so a field of any other type throws InvalidCastException.
            ImageUploader fld = (ImageUploader)field;

            fld.IsNew = bNewField;
            fld.MyCustomProperty = DdlLookupFieldTargetList.SelectedValue;
            fld.PAWidth = txtWidth.Text;
        }
        
        public void PopulateLibraries()
        {
            DdlLookupFieldTargetList.Items.Clear();

            // Using the system account's token lists the libraries regardless of the current
            // user's own access to them.
            SPUserToken usertoken = SPContext.Current.Site.SystemAccount.UserToken;
            using (SPSite elevatedSite = new SPSite(SPContext.Current.Web.Url, usertoken))
            {
                using (SPWeb oWebsite = elevatedSite.OpenWeb())
                {
                    foreach (SPList list in oWebsite.Lists)
                    {
                        // Both picture libraries and document libraries are offered, in the web's
                        // list order.
                        if (list.BaseTemplate == SPListTemplateType.PictureLibrary || list.BaseTemplate == SPListTemplateType.DocumentLibrary)
                        {
                            DdlLookupFieldTargetList.Items.Add(list.Title);
                        }
                    }
                }
            }

        }

    }

}
