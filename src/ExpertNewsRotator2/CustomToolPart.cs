/*
 * Lets an editor point an ExpertNewsRotator2 web part at an announcements list and pick the
 * columns it reads. The user picks a site URL, then a list on that site, then one of that list's
 * views, then four columns from that view's fields. The drop-downs fill in a chain: PopulateLists
 * fills the lists from the web at the site box's URL and calls populateViews, which fills the
 * selected list's views and calls populateColumns, which fills all four column boxes from the
 * selected view. OnLoad runs this chain and builds the table layout, and the search button and the
 * list and view boxes rerun parts of it on postback. CreateChildControls reselects the web part's
 * saved choices, and ApplyChanges writes the current selections back onto the web part.
 */
namespace ExpertNewsRotator2.ExpertNewsRotator2
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebPartPages;
    using System;
    using System.Collections.Generic;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Xml;

    public class CustomToolPart : ToolPart
    {
        /// <summary>
        /// The controls are created with the instance, but OnLoad is where they get their text and
        /// event handlers and are placed in the layout table.
        /// </summary>
        private Button btnSearchSite = new Button();
        private DropDownList ddlBodyColumn = new DropDownList();
        private DropDownList ddlImageURLColumn = new DropDownList();
        private DropDownList ddlThumbImageURLColumn = new DropDownList();
        private DropDownList ddlTitleColumn = new DropDownList();
        private DropDownList ddlTypes = new DropDownList();
        private DropDownList ddlViews = new DropDownList();
        private Label lblImageURL = new Label();
        private Label lblList = new Label();
        private Label lblTitle = new Label();
        private Label lblSite = new Label();
        private Label lblBody = new Label();
        private Label lblThumb = new Label();
        private Label lblViewFields = new Label();
        private TextBox oSiteURL = new TextBox();

        /// <summary>
        /// SPContext.Current must exist, so this tool part only works inside a SharePoint request;
        /// the site box starts at the current web's URL.
        /// </summary>
        public CustomToolPart()
        {
            this.Title = "Please Select a Announcements List";
            oSiteURL.Text = SPContext.Current.Web.Url;
        }

        public override void ApplyChanges()
        {
            // The cast throws InvalidCastException unless the tool pane is editing an
            // ExpertNewsRotator2 web part.
            ExpertNewsRotator2 selectedWebPart = (ExpertNewsRotator2)base.ParentToolPane.SelectedWebPart;
            // A site with no announcements lists leaves nothing to choose, so the web part keeps
            // its settings.
            if (this.ddlTypes.SelectedItem == null)
            {
                return;
            }
            // The web part's Text property holds the chosen list's title. A DropDownList with
            // items but no explicit pick reports its first item as SelectedItem, so untouched
            // boxes save their first entry.
            selectedWebPart.Text = this.ddlTypes.SelectedItem.Text;
            selectedWebPart.ListViewFields = this.ddlViews.SelectedItem.Text;
            // An emptied site box falls back to the site collection's root URL, not to the current
            // web's URL that the box starts with.
            if (this.oSiteURL.Text == string.Empty)
            {
                selectedWebPart.SiteURL = SPContext.Current.Site.Url;
            }
            else
            {
                selectedWebPart.SiteURL = this.oSiteURL.Text;
            }
            // The saved column names are the XmlConvert-decoded names shown in the boxes, so
            // "News_x0020_Body" is stored as "News Body".
            selectedWebPart.TitleField = this.ddlTitleColumn.SelectedItem.Text;
            selectedWebPart.BodyField = this.ddlBodyColumn.SelectedItem.Text;
            selectedWebPart.ImageURLField = this.ddlImageURLColumn.SelectedItem.Text;
            selectedWebPart.ThumbImageURLField = this.ddlThumbImageURLColumn.SelectedItem.Text;
        }

        /// <summary>
        /// Rereads the announcements lists from whatever URL is in the site box, so the user can
        /// switch sites before choosing a list.
        /// </summary>
        protected void btnSearchSite_Click(object sender, EventArgs e)
        {
            this.PopulateLists();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The same cast as in ApplyChanges, which throws for any other web part type.
            ExpertNewsRotator2 selectedWebPart = (ExpertNewsRotator2)base.ParentToolPane.SelectedWebPart;
            // Reselects the saved list, view and columns by value; since the items are added as
            // plain strings, value and text are the same name. The views and columns are refilled
            // for the saved list and view before theirs are reselected.
            ListItem item = this.ddlTypes.Items.FindByValue(selectedWebPart.Text);
            if (item != null)
            {
                this.ddlTypes.ClearSelection();
                item.Selected = true;
                this.populateViews();
            }
            item = this.ddlViews.Items.FindByValue(selectedWebPart.ListViewFields);
            if (item != null)
            {
                this.ddlViews.ClearSelection();
                item.Selected = true;
                this.populateColumns();
            }
            // A saved column that is missing from the refilled box is skipped, and that box keeps
            // its default of the first entry.
            item = this.ddlTitleColumn.Items.FindByValue(selectedWebPart.TitleField);
            if (item != null)
            {
                item.Selected = true;
            }
            item = this.ddlBodyColumn.Items.FindByValue(selectedWebPart.BodyField);
            if (item != null)
            {
                item.Selected = true;
            }
            item = this.ddlImageURLColumn.Items.FindByValue(selectedWebPart.ImageURLField);
            if (item != null)
            {
                item.Selected = true;
            }
            item = this.ddlThumbImageURLColumn.Items.FindByValue(selectedWebPart.ThumbImageURLField);
            if (item != null)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// Runs on the auto-postback from the list box, refilling the views and then the columns
        /// for the newly chosen list.
        /// </summary>
        protected void ddlTypes_SelectionChanged(object sender, EventArgs e)
        {
            this.populateViews();
        }

        /// <summary>
        /// Runs on the auto-postback from the view box, refilling only the four column boxes.
        /// </summary>
        protected void ddlViews_SelectionChanged(object sender, EventArgs e)
        {
            this.populateColumns();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // PopulateSiteURL resets the site box to the current web on every load; on a postback
            // the posted URL and the drop-downs' saved items load after this, so a searched site
            // stays.
            this.PopulateSiteURL();
            // The list box is cleared and refilled from the site on every load, and that refill
            // runs the views and columns through the same chain.
            this.PopulateLists();
            this.ddlTypes.CausesValidation = true;
            // AutoPostBack makes each list change post back at once, so the views and columns stay
            // in step with the chosen list.
            this.ddlTypes.AutoPostBack = true;
            this.ddlTypes.SelectedIndexChanged += new EventHandler(this.ddlTypes_SelectionChanged);
            this.btnSearchSite.Text = "Search Site";
            this.btnSearchSite.Click += new EventHandler(this.btnSearchSite_Click);
            this.ddlViews.CausesValidation = true;
            this.ddlViews.AutoPostBack = true;
            this.ddlViews.SelectedIndexChanged += new EventHandler(this.ddlViews_SelectionChanged);
            this.lblSite.Text = "Site name:";
            this.lblList.Text = "List name:";
            this.lblViewFields.Text = "List View:";
            this.lblTitle.Text = "News Title Column:";
            this.lblBody.Text = "News Body Column:";
            this.lblImageURL.Text = "News Image URL Column:";
            this.lblThumb.Text = "News Thumb Image URL Column:";
            // The layout table has a first row with the site label, URL box and search button,
            // then one label-and-box row for each selector, then a credit row.
            HtmlTable table = new HtmlTable();
            HtmlTableRow row = new HtmlTableRow();
            HtmlTableCell cell = new HtmlTableCell();
            cell.Controls.Add(this.lblSite);
            HtmlTableCell cell2 = new HtmlTableCell();
            cell2.Controls.Add(this.btnSearchSite);
            HtmlTableCell cell3 = new HtmlTableCell();
            cell3.Controls.Add(this.oSiteURL);
            row.Cells.Add(cell);
            // The cells are added in the order label, URL box, button, so the button shows last
            // even though its cell is built before the box's.
            row.Cells.Add(cell3);
            row.Cells.Add(cell2);
            HtmlTableRow row2 = new HtmlTableRow();
            HtmlTableCell cell4 = new HtmlTableCell();
            cell4.Controls.Add(this.lblList);
            HtmlTableCell cell5 = new HtmlTableCell();
            // Spanning two columns lines the list box up under both the URL box and the search
            // button in the row above.
            cell5.Attributes.Add("colspan", "2");
            cell5.Controls.Add(this.ddlTypes);
            row2.Cells.Add(cell4);
            row2.Cells.Add(cell5);
            HtmlTableRow row3 = new HtmlTableRow();
            HtmlTableCell cell6 = new HtmlTableCell();
            cell6.Controls.Add(this.lblViewFields);
            HtmlTableCell cell7 = new HtmlTableCell();
            cell7.Controls.Add(this.ddlViews);
            row3.Cells.Add(cell6);
            row3.Cells.Add(cell7);
            HtmlTableRow row4 = new HtmlTableRow();
            HtmlTableCell cell8 = new HtmlTableCell();
            cell8.Controls.Add(this.lblTitle);
            HtmlTableCell cell9 = new HtmlTableCell();
            cell9.Controls.Add(this.ddlTitleColumn);
            row4.Cells.Add(cell8);
            row4.Cells.Add(cell9);
            HtmlTableRow row5 = new HtmlTableRow();
            // cell8 and cell9 are pointed at new cells here; the earlier cells stay in the rows
            // they were added to.
            cell8 = new HtmlTableCell();
            cell8.Controls.Add(this.lblBody);
            cell9 = new HtmlTableCell();
            cell9.Controls.Add(this.ddlBodyColumn);
            row5.Cells.Add(cell8);
            row5.Cells.Add(cell9);
            HtmlTableRow row6 = new HtmlTableRow();
            cell8 = new HtmlTableCell();
            cell8.Controls.Add(this.lblImageURL);
            cell9 = new HtmlTableCell();
            cell9.Controls.Add(this.ddlImageURLColumn);
            row6.Cells.Add(cell8);
            row6.Cells.Add(cell9);
            HtmlTableRow row7 = new HtmlTableRow();
            cell8 = new HtmlTableCell();
            cell8.Controls.Add(this.lblThumb);
            cell9 = new HtmlTableCell();
            cell9.Controls.Add(this.ddlThumbImageURLColumn);
            row7.Cells.Add(cell8);
            row7.Cells.Add(cell9);
            HtmlTableRow row8 = new HtmlTableRow();
            // The last row holds fixed credit markup and no input controls.
            cell8 = new HtmlTableCell {
                InnerHtml = "<table><tr><td>Webpart by Sam Sample - <a href=\"http://www.webparts.example\">www.webparts.example</a></td></tr></table>"
            };
            row8.Cells.Add(cell8);
            table.Rows.Add(row);
            table.Rows.Add(row2);
            table.Rows.Add(row3);
            table.Rows.Add(row4);
            table.Rows.Add(row5);
            table.Rows.Add(row6);
            table.Rows.Add(row7);
            table.Rows.Add(row8);
            this.Controls.Add(table);
        }

        /// <summary>
        /// Each view field's internal name is decoded and added to all four boxes, so they always
        /// hold the same options. For example, a view with fields Title, Body and ImageUrl gives
        /// each box those three entries.
        /// </summary>
        public void populateColumns()
        {
            // With no announcements list there is nothing to look up, so the column boxes keep
            // their previous items.
            if (this.ddlTypes.Items.Count > 0)
            {
                this.ddlTitleColumn.Items.Clear();
                this.ddlImageURLColumn.Items.Clear();
                this.ddlThumbImageURLColumn.Items.Clear();
                this.ddlBodyColumn.Items.Clear();
                // A new SPSite is opened from the typed URL on every call, and both it and the web
                // are disposed by the using blocks. The list and view are looked up by their
                // titles.
                using (SPSite site2 = new SPSite(this.oSiteURL.Text))
                {
                    using (SPWeb web = site2.OpenWeb())
                    {
                        foreach (string str in web.Lists[this.ddlTypes.SelectedItem.Text].Views[this.ddlViews.SelectedItem.Text].ViewFields)
                        {
                            this.ddlTitleColumn.Items.Add(XmlConvert.DecodeName(str));
                            this.ddlBodyColumn.Items.Add(XmlConvert.DecodeName(str));
                            this.ddlImageURLColumn.Items.Add(XmlConvert.DecodeName(str));
                            this.ddlThumbImageURLColumn.Items.Add(XmlConvert.DecodeName(str));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only lists built on the Announcements template are offered. Clearing first stops titles
        /// from building up across the loads that call this method.
        /// </summary>
        public void PopulateLists()
        {
            this.ddlTypes.Items.Clear();
            using (SPSite site2 = new SPSite(this.oSiteURL.Text))
            {
                using (SPWeb web = site2.OpenWeb())
                {
                    foreach (SPList list in web.Lists)
                    {
                        if (list.BaseTemplate == SPListTemplateType.Announcements)
                        {
                            this.ddlTypes.Items.Add(list.Title);
                        }
                    }
                }
            }
            // The chain continues even when no list matched, because populateViews checks for an
            // empty list box itself.
            this.populateViews();
        }

        public void PopulateSiteURL()
        {
            this.oSiteURL.Text = SPContext.Current.Web.Url;
        }

        /// <summary>
        /// Fills the view box with every view of the list selected in the list box, looked up by
        /// title on the web at the site box's URL.
        /// </summary>
        public void populateViews()
        {
            // When the list box is empty, the view box is not cleared and keeps what it had.
            if (this.ddlTypes.Items.Count > 0)
            {
                this.ddlViews.Items.Clear();
                using (SPSite site2 = new SPSite(this.oSiteURL.Text))
                {
                    using (SPWeb web = site2.OpenWeb())
                    {
                        foreach (SPView view in web.Lists[this.ddlTypes.SelectedItem.Text].Views)
                        {
                            this.ddlViews.Items.Add(view.Title);
                        }
                    }
                }
                // The view box was just refilled with nothing selected, so the columns come from
                // its first view until the user picks another.
                this.populateColumns();
            }
        }
    }
}
