using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ExpertNewsRotator2
{
    /// <summary>
    /// The ImageUploader column type: a text column whose form control uploads a picture into the
    /// library named by MyCustomProperty, with a thumbnail PAWidth wide, and keeps the thumbnail's URL.
    /// </summary>
    public class ImageUploader : SPFieldText
    {
        public ImageUploader(SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {
        }

        public ImageUploader(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
        }

        /// <summary>Set by the editor when the column is being created.</summary>
        public bool IsNew { get; set; }

        /// <summary>The title of the library that the pictures go to.</summary>
        public string MyCustomProperty
        {
            get { return Convert.ToString(GetCustomProperty("MyCustomProperty")); }
            set { SetCustomProperty("MyCustomProperty", value); }
        }

        /// <summary>The thumbnail width, as typed in the editor.</summary>
        public string PAWidth
        {
            get { return Convert.ToString(GetCustomProperty("PAWidth")); }
            set { SetCustomProperty("PAWidth", value); }
        }

        public override BaseFieldControl FieldRenderingControl
        {
            get
            {
                BaseFieldControl control = new ImageUploaderControl(this);
                control.FieldName = this.InternalName;
                return control;
            }
        }
    }
}
