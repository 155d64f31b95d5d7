// Stand-in for SharePoint, the host program, which can't be had here: web parts and their tool
// pane. Not SharePoint.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        // Mono's WebPart leaves Direction unimplemented, and rendering reads it.
        public override ContentDirection Direction
        {
            get { return ContentDirection.NotSet; }
            set { }
        }

        public virtual ToolPart[] GetToolParts()
        {
            return new ToolPart[] { new WebPartToolPart(), new CustomPropertyToolPart() };
        }
    }

    /// <summary>One part of the tool pane that edits the selected web part.</summary>
    public class ToolPart : Panel, INamingContainer
    {
        public string Title { get; set; }

        public ToolPane ParentToolPane
        {
            get
            {
                Control control = Parent;
                while (control != null && !(control is ToolPane))
                {
                    control = control.Parent;
                }
                return (ToolPane)control;
            }
        }

        public virtual void ApplyChanges()
        {
        }
    }

    /// <summary>Holds the tool parts of the web part being edited, each under its title.</summary>
    public class ToolPane : Panel
    {
        public WebPart SelectedWebPart { get; set; }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            foreach (Control control in Controls)
            {
                ToolPart part = control as ToolPart;
                if (part != null && !string.IsNullOrEmpty(part.Title))
                {
                    writer.Write("<h3>" + System.Web.HttpUtility.HtmlEncode(part.Title) + "</h3>");
                }
                control.RenderControl(writer);
            }
        }
    }

    // SharePoint's own panes for a web part's common and browsable properties; plain here.
    public class WebPartToolPart : ToolPart
    {
    }

    public class CustomPropertyToolPart : ToolPart
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SPWebCategoryNameAttribute : Attribute
    {
        public SPWebCategoryNameAttribute(string category)
        {
        }
    }
}
