// Stand-in for SharePoint, the host program, which can't be had here: the form controls of list
// columns and the editor of a column's settings. Not SharePoint.
using System;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode
    {
        Invalid,
        Display,
        Edit,
        New
    }

    public interface IFieldEditor
    {
        bool DisplayAsNewSection { get; }

        void InitializeWithField(SPField field);

        void OnSaveChange(SPField field, bool isNewField);
    }

    /// <summary>Shows and edits the value of one column (FieldName) of the current item.</summary>
    public class BaseFieldControl : Control, INamingContainer
    {
        public string FieldName { get; set; }

        public SPControlMode ControlMode { get; set; }

        public SPList List
        {
            get { return SPContext.Current.List; }
        }

        public virtual object ItemFieldValue
        {
            get { return SPContext.Current.ListItem[FieldName]; }
            set { SPContext.Current.ListItem[FieldName] = value; }
        }

        public virtual object Value { get; set; }

        public virtual void UpdateFieldValueInItem()
        {
            ItemFieldValue = Value;
        }

        // The child controls exist before the postback's events, so their posted values and
        // validators take part in them.
        protected override void OnLoad(EventArgs e)
        {
            EnsureChildControls();
            base.OnLoad(e);
        }
    }

    public class TextField : BaseFieldControl
    {
    }
}
