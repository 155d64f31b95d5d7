// The example host: does SharePoint's part for this project's code, on the SharePoint stand-in
// in stubs/. It makes a site, sets each request's SPContext, serves library files, and holds the
// pages that SharePoint would give the web part, the item form and the column settings.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExpertNewsRotator2;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Rotator = ExpertNewsRotator2.ExpertNewsRotator2.ExpertNewsRotator2;

namespace Example
{
    /// <summary>
    /// Application_Start builds the whole site in memory once. Application_BeginRequest then runs
    /// on every request: it gives the request an SPContext and answers the request itself when the
    /// path names a file in a library.
    /// </summary>
    public class Global : HttpApplication
    {
        /// <summary>The address that the site answers at; example/run sets it.</summary>
        private static string SiteUrl
        {
            // Both Application_Start and every request use this value. new SPSite only finds webs
            // made earlier by SPSite.Create or Webs.Add.
            get { return Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080"; }
        }

        protected void Application_Start(object sender, EventArgs e)
        {
            // SPSite.Create registers the top web, so it must run before any new SPSite(SiteUrl),
            // which otherwise throws FileNotFoundException.
            SPWeb web = SPSite.Create(SiteUrl).OpenWeb();
            AddNewsList(web, "News");
            AddNewsList(web, "Company Events");
            web.Lists.Add("Tasks", "", SPListTemplateType.GenericList);
            // The two libraries get root folders named after their titles directly under the web,
            // such as /Shared Documents. Other lists sit under /Lists/.
            web.Lists.Add("Shared Documents", "", SPListTemplateType.DocumentLibrary);
            web.Lists.Add("Site Pictures", "", SPListTemplateType.PictureLibrary);
            // The team web answers at SiteUrl/team and holds one news list; archive gets no lists.
            AddNewsList(web.Webs.Add("team"), "Team News");
            web.Webs.Add("archive");
        }

        private static void AddNewsList(SPWeb web, string title)
        {
            SPList list = web.Lists.Add(title, "", SPListTemplateType.Announcements);
            // DefaultView hands back a copy of the All Items view. This one copy must gather all
            // three columns and then call Update; adding to list.DefaultView each time would lose
            // every change.
            SPView view = list.DefaultView;
            foreach (string name in new[] { "Title", "Body", "Image URL" })
            {
                SPField field = new SPFieldText(list.Fields, name);
                list.Fields.Add(field);
                view.ViewFields.Add(field);
            }
            view.Update();
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            // SPContext lives in HttpContext.Items, so it is set anew for each request, and it
            // always opens the top web, whatever the path.
            SPSite site = new SPSite(SiteUrl);
            SPContext.Current = new SPContext { Site = site, Web = site.OpenWeb() };
            // Opening a site with the full request address picks the deepest web whose address
            // starts it, so a path under /team searches the team web's libraries. GetFile returns
            // a file whose Exists is false when no library holds the path.
            SPFile file = new SPSite(SiteUrl + Request.Path).OpenWeb().GetFile(Request.Path);
            if (file.Exists)
            {
                Response.ContentType = MimeMapping.GetMimeMapping(Request.Path);
                Response.BinaryWrite(file.OpenBinary());
                // CompleteRequest skips the rest of the pipeline, so no page runs for a served
                // file. When no file matches, the request goes on to its page.
                CompleteRequest();
            }
        }
    }

    /// <summary>The web part page: the rotator, and beside it its tool pane.</summary>
    public class HomePage : Page
    {
        protected Rotator Rotator;
        protected ToolPane ToolPane;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The rotator keeps what was applied to it, as SharePoint keeps a web part's properties.
            Dictionary<string, object> saved = (Dictionary<string, object>)Application[Rotator.ID];
            if (saved != null)
            {
                foreach (KeyValuePair<string, object> property in saved)
                {
                    // Each key is a property name that Apply_Click saved from this same type, so
                    // GetProperty finds it. Application state is shared by all requests and is
                    // lost when the application stops.
                    typeof(Rotator).GetProperty(property.Key).SetValue(Rotator, property.Value, null);
                }
            }
            // The tool parts are added in OnInit so that they exist before postback data loads,
            // and Apply_Click can then find them in ToolPane.Controls.
            ToolPane.SelectedWebPart = Rotator;
            foreach (ToolPart part in Rotator.GetToolParts())
            {
                ToolPane.Controls.Add(part);
            }
        }

        protected void Apply_Click(object sender, EventArgs e)
        {
            // The cast holds because OnInit adds only tool parts to ToolPane. Every ApplyChanges
            // runs before the snapshot below, so the snapshot holds what was applied.
            foreach (ToolPart part in ToolPane.Controls)
            {
                part.ApplyChanges();
            }
            Dictionary<string, object> saved = new Dictionary<string, object>();
            // DeclaredOnly limits the snapshot to properties that the rotator class itself
            // declares, not those it inherits. Read-only properties are skipped because OnInit
            // could not set them back.
            foreach (PropertyInfo property in typeof(Rotator).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (property.CanWrite)
                {
                    saved[property.Name] = property.GetValue(Rotator, null);
                }
            }
            Application[Rotator.ID] = saved;
            // Redirecting to the same address makes the browser fetch the page again with GET.
            // OnInit then rebuilds it from the saved values, and a refresh does not post again.
            Response.Redirect(Request.RawUrl);
        }
    }

    /// <summary>The New form of the list named in the query string.</summary>
    public class NewForm : Page
    {
        protected TextBox TitleBox;
        protected TextBox BodyBox;
        protected TextBox ImageUrlBox;
        protected PlaceHolder FieldControls;
        /// <summary>
        /// The controls are kept here because ImageUploader's FieldRenderingControl makes a new
        /// control on each read.
        /// </summary>
        private readonly List<BaseFieldControl> controls = new List<BaseFieldControl>();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The List query value names the list by title, ignoring case; an unknown or absent
            // name throws ArgumentException. The new item is not kept in the list until its Update
            // is called.
            SPList list = SPContext.Current.Web.Lists[Request.QueryString["List"]];
            SPContext.Current.List = list;
            SPContext.Current.ListItem = list.AddItem();
            foreach (SPField field in list.Fields)
            {
                // Only ImageUploader columns get a rendering control here. Title, Body and Image
                // URL come from the page's own text boxes.
                if (field is ImageUploader)
                {
                    BaseFieldControl control = field.FieldRenderingControl;
                    control.ControlMode = SPControlMode.New;
                    FieldControls.Controls.Add(new LiteralControl("<h3>" + HttpUtility.HtmlEncode(field.Title) + "</h3>"));
                    FieldControls.Controls.Add(control);
                    controls.Add(control);
                }
            }
        }

        protected void Save_Click(object sender, EventArgs e)
        {
            // IsValid also covers validators inside the field controls, because those controls are
            // created in OnInit and build their children in OnLoad.
            if (!IsValid)
            {
                return;
            }
            SPListItem item = SPContext.Current.ListItem;
            item["Title"] = TitleBox.Text;
            item["Body"] = BodyBox.Text;
            item["Image URL"] = ImageUrlBox.Text;
            // Each control writes its Value into SPContext.Current.ListItem, the same item as
            // above, under its column's internal name. This must come before item.Update keeps the
            // item.
            foreach (BaseFieldControl control in controls)
            {
                control.UpdateFieldValueInItem();
            }
            item.Update();
            Response.Redirect("~/");
        }
    }

    /// <summary>The settings of the list's column named in the query string, or of a new one.</summary>
    public class FieldEdit : Page
    {
        protected PlaceHolder NewColumn;
        protected TextBox NameBox;
        protected PlaceHolder EditorHolder;
        private IFieldEditor editor;
        private SPList list;
        private SPField field;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            list = SPContext.Current.Web.Lists[Request.QueryString["List"]];
            SPContext.Current.List = list;
            string name = Request.QueryString["Field"];
            // Field names an existing column by display or internal name, and GetField throws
            // ArgumentException when none matches. An empty or absent Field means a new column,
            // and only then is NewColumn, which holds the name box, shown.
            field = string.IsNullOrEmpty(name) ? null : list.Fields.GetField(name);
            NewColumn.Visible = field == null;
            // The editor is loaded on every request, so on postback its controls exist to receive
            // posted values and run validators before OK_Click.
            editor = (IFieldEditor)LoadControl("~/_controltemplates/ImageUploaderEditor.ascx");
            EditorHolder.Controls.Add((Control)editor);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Load comes before postback events, so the editor is initialized, with null for a new
            // column, before OK_Click asks it to save.
            editor.InitializeWithField(field);
        }

        protected void OK_Click(object sender, EventArgs e)
        {
            if (!IsValid)
            {
                return;
            }
            bool isNew = field == null;
            if (isNew)
            {
                // Typing Photo in NameBox gives an ImageUploader column titled Photo, with Photo
                // as its internal name too.
                field = new ImageUploader(list.Fields, "ImageUploader", NameBox.Text);
            }
            // The editor gets the field before it is added or updated, so the editor's settings
            // are already on the column when it joins the list.
            editor.OnSaveChange(field, isNew);
            if (isNew)
            {
                // SharePoint's "add to default view".
                list.Fields.Add(field);
                // As in AddNewsList, the view is a copy and keeps the new column only through
                // Update.
                SPView view = list.DefaultView;
                view.ViewFields.Add(field);
                view.Update();
            }
            else
            {
                field.Update();
            }
            // The redirect reopens this page on the column just saved, so a second OK edits that
            // column rather than adding another; e.g. List=Company+Events&Field=Photo.
            Response.Redirect("FieldEdit.aspx?List=" + HttpUtility.UrlEncode(list.Title) + "&Field=" + HttpUtility.UrlEncode(field.Title));
        }
    }
}
