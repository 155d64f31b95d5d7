/*
 * Renders a SharePoint web part that shows items from a configured announcements list as a banner:
 * one large main image with a description block, beside a strip of up to a chosen number of
 * thumbnails. CreateChildControls opens the site named by SiteURL and checks that the list named
 * by Text is an Announcements list. It then builds one HTML string from a stylesheet link, a
 * jQuery script, GetMainContent and GetSideNav, and puts it in a single table cell. Both builders
 * read items through the view named by ListViewFields, pick images from item fields or fallback
 * URLs, and shorten body text with StripTagsCharArray and FirstWords. Failures are shown in place
 * of the banner, and RenderContents writes any collected exception text after the normal output.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using System.Web.Hosting;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;

namespace ExpertNewsRotator2.ExpertNewsRotator2
{
    /// <summary>
    /// Settings with WebBrowsable and Personalizable appear in the tool pane under General
    /// Settings. Text, SiteURL, ListViewFields and the field-name properties have no such
    /// attributes.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class ExpertNewsRotator2 : Microsoft.SharePoint.WebPartPages.WebPart
    {
        /// <summary>
        /// getNumber turns each member name into its count, One through Ten giving 1 to 10. It
        /// matches on the name string, so a renamed member would give 0.
        /// </summary>
        public enum PeriodEnum { One, Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten };
        /// <summary>
        /// Defaults to Five, so five thumbnails are built unless the setting is changed.
        /// </summary>
        PeriodEnum numEvents = DefaultNumEvents;
        private const PeriodEnum DefaultNumEvents = PeriodEnum.Five;

        /// <summary>
        /// Sets how image field values are read. HyperLink keeps only the text before the first
        /// comma, while ImageUploader uses the whole value.
        /// </summary>
        public enum AddInsEnum { HyperLink, ImageUploader };
        AddInsEnum columnType = DefaultAddInsEnum;
        private const AddInsEnum DefaultAddInsEnum = AddInsEnum.HyperLink;

        /// <summary>
        /// DayMonthYear is formatted as "d/M/yyyy HH:mm" and MonthDayYear as "M/d/yyyy HH:mm". Both
        /// use a 24-hour clock, and "/" is replaced by the current culture's date separator.
        /// </summary>
        public enum TheDateFormat { DayMonthYear, MonthDayYear };
        TheDateFormat dateFormat = DefaultDateFormat;
        private const TheDateFormat DefaultDateFormat = TheDateFormat.MonthDayYear;

        /// <summary>
        /// Page name placed after the list path in every item link. With Text "News" and item ID 7
        /// the link is web URL + "/Lists/News/DispForm.aspx?ID=7".
        /// </summary>
        private const string DefaultURL = "DispForm.aspx";
        /// <summary>
        /// Marks an unconfigured part. While Text still contains this string, error details are
        /// suppressed and a setup prompt is shown instead.
        /// </summary>
        private const string defaultText = "Your text here";

        private const string listText = "";

        /// <summary>
        /// List name. It is used both to look the list up in the web's Lists collection and as the
        /// path segment of every item link.
        /// </summary>
        private string text = defaultText;
        private string urlToNews = DefaultURL;
        private string titleField = "";        
        private string listViewFields = "";
        /// <summary>
        /// Passed to new SPSite in CreateChildControls, GetMainContent and GetSideNav. Each of them
        /// opens it separately.
        /// </summary>
        private string siteURLtext = "Your Site here";
        private string bodyField = "Body";
        private string imageURLField = "Image URL";
        private string ThumbImageField = "";
        /// <summary>
        /// Fallback thumbnail and main image, used when an item's image field is null or blank.
        /// </summary>
        private string sTImageURL = imgTURL;
        private string sImageURL = imgURL;
        private const string imgTURL = "/_layouts/ExpertNewsRotator2/banner1_thumb.jpg";
        private const string imgURL = "/_layouts/ExpertNewsRotator2/banner1.jpg";
        /// <summary>
        /// Kept as a string and converted with Convert.ToInt32 for every rendered item. Text that
        /// is not a number throws a FormatException, which reaches the catch in
        /// CreateChildControls.
        /// </summary>
        private string numWords = DefaultNumWords;
        private string cssURL = DefaultCSSURL;
        private const string DefaultCSSURL = "/_layouts/ExpertNewsRotator2/style_smaller.css";
        private const string DefaultNumWords = "15";

        /// <summary>
        /// Collects exception messages. RenderContents writes them after the rendered controls.
        /// </summary>
        private string _exceptions = "";

        /// <summary>
        /// Created only once the list is confirmed as Announcements. GetSideNav and GetMainContent
        /// append trace text to it, so they must run after it exists.
        /// </summary>
        protected Label lblError;



        /// <summary>
        /// Has three outcomes: the banner; an "Error:" message when an exception occurs and the
        /// part is configured; or a prompt when nothing was added.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Stays false unless the banner or an error table was added. The fallback block at the
            // end depends on it.
            bool controlsAdded = false;
            try
            {
                base.CreateChildControls();
                // The site is first opened as the current user to find the web URL. It is then
                // reopened inside RunWithElevatedPrivileges, so the list lookup and type check run
                // under the application pool account.
                using (SPSite theSite = new SPSite(SiteURL))
                using (SPWeb theWeb = theSite.OpenWeb())
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    using (SPSite site = new SPSite(theWeb.Url))
                    {
                        using (SPWeb mysWeb = site.OpenWeb())
                        {
                            // Throws if no list has this name, which leads to the catch block.
                            SPList list = mysWeb.Lists[this.Text];
                            // Any other list type leaves controlsAdded false, and the "Please
                            // choose a list of type Announcement" message is shown instead.
                            if (list.BaseTemplate == SPListTemplateType.Announcements)
                            {
                                lblError = new Label();
                                lblError.Text += "Error:";
                                lblError.Visible = true;

                                HtmlTable htmlTable = new HtmlTable();
                                HtmlTableRow row = new HtmlTableRow();
                                HtmlTableCell cell = new HtmlTableCell();

                                /* CSS Links */

                                string css = "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + CSSField + "\" />";
                                css += "<script type=\"text/javascript\" src=\"/_layouts/ExpertNewsRotator2/jquery-1.3.2.min.js\"></script>";
                                // jQuery.noConflict stores jQuery in X. On ready the script shows
                                // the main description, fades its block in and marks the first
                                // thumbnail active. Clicking a thumbnail other than the active one
                                // takes that thumbnail's link href as the new main image src and
                                // its .block HTML as the new description, animating the old block
                                // out and the new one in. The collapse link toggles the
                                // description.
                                css += "<script type=\"text/javascript\">var X = jQuery.noConflict();X(document).ready(function() {\t X(\".main_image .desc\").show(); X(\".main_image .block\").animate({ opacity: 0.85 }, 1 ); X(\".image_thumb ul li:first\").addClass('active'); X(\".image_thumb ul li\").click(function(){   var imgAlt = X(this).find('img').attr(\"alt\");   var imgTitle = X(this).find('a').attr(\"href\");   var imgDesc = X(this).find('.block').html(); \t var imgDescHeight = X(\".main_image\").find('.block').height();\t\t  if (X(this).is(\".active\")) {        return false;   } else {       X(\".main_image .block\").animate({ opacity: 0, marginBottom: -imgDescHeight }, 250 , function() {          X(\".main_image .block\").html(imgDesc).animate({ opacity: 0.85,\tmarginBottom: \"0\" }, 250 );          X(\".main_image img\").attr({ src: imgTitle , alt: imgAlt});      });  }  X(\".image_thumb ul li\").removeClass('active');   X(this).addClass('active');    return false;}) .hover(function(){ X(this).addClass('hover'); }, function() { X(this).removeClass('hover');}); X(\"a.collapse\").click(function(){   X(\".main_image .block\").slideToggle();   X(\"a.collapse\").toggleClass(\"show\"); });}); </script>";
                                // Opens the container div. The two closing tags added later close
                                // it and the thumbnail div left open by GetSideNav.
                                css += "<div id=\"main\" class=\"container\">";

                                /* Config Side Nav */

                                string strSideNav = GetSideNav();

                                /* Config Panel Nav */

                                string strMainContent = GetMainContent();

                                // Main content goes before the side strip. GetMainContent closes
                                // its own three divs, and the trailing "</div></div>" closes
                                // image_thumb and then main.
                                cell.InnerHtml = css + strMainContent + strSideNav + "</div></div>";
                                row.Cells.Add(cell);
                                htmlTable.Rows.Add(row);
                                this.Controls.Add(htmlTable);

                                controlsAdded = true;
                            }
                        }
                    }
                });

            } catch (Exception ex)
            {
                // The message is kept for RenderContents only when the banner had already been
                // added before the failure.
                if (controlsAdded) { _exceptions += "CreateChildControls_Exception: " + ex.Message; }
                HtmlTable htmlTable = new HtmlTable();
                HtmlTableRow row = new HtmlTableRow();
                HtmlTableCell cell = new HtmlTableCell();

                // Errors are displayed only after Text has been changed from its placeholder.
                // Otherwise controlsAdded stays false and the setup prompt below is shown.
                if (!this.Text.Contains(defaultText))
                {

                    cell.InnerHtml = "Error: " + ex.Message;
                    row.Cells.Add(cell);
                    htmlTable.Rows.Add(row);
                    this.Controls.Add(htmlTable);
                    // The label is non-null only if the list check passed. Its trace then shows
                    // how far building got before the exception.
                    if (lblError != null) this.Controls.Add(lblError);
                    controlsAdded = true;
                }
            }

            // Reached when the list is not an Announcements list, or when an exception occurred
            // while Text was still the placeholder.
            if (!controlsAdded)
            {
                HtmlTable htmlTable = new HtmlTable();
                HtmlTableRow row = new HtmlTableRow();
                HtmlTableCell cell = new HtmlTableCell();

                if (!this.Text.Contains(defaultText))
                {
                    cell.InnerHtml = "Please choose a list of type Announcement: " + this.Text + " - Site:" + SiteURL;
                    row.Cells.Add(cell);
                    htmlTable.Rows.Add(row);
                    this.Controls.Add(htmlTable);
                    if (lblError != null) this.Controls.Add(lblError);
                }
                else
                {
                    cell.InnerHtml = "Please setup your NewsRotator by clicking Modify Shared WebPart";
                    row.Cells.Add(cell);
                    htmlTable.Rows.Add(row);
                    this.Controls.Add(htmlTable);
                }
            }
        }

        /// <summary>
        /// Counts spaces and returns the text before the numberWords-th space. For "a b c d" with
        /// 2, the spaces at index 1 and 3 bring n to 0, giving "a b". With fewer spaces the whole
        /// input is returned. With 0 the first non-space character gives an empty string.
        /// Consecutive spaces each count as a word.
        /// </summary>
        private string FirstWords(string input, int numberWords)
        {
            try
            {
                int n = numberWords;
                for (int i = 0; i < input.Length; i++)
                {
                    if (input[i] == ' ')
                        --n;
                    if (n == 0)
                        return input.Substring(0, i);
                }
                return input;
            }
            catch (System.Exception) { }
            return string.Empty;
        }

                /// <summary>
                /// Builds the main image block from the first item of the view only. Later items
                /// are skipped by the counter check.
                /// </summary>
                private string GetMainContent()
        {
            string rtn = "";
            lblError.Text += " -> GetMainContent()";
            
            // Reopening the site with the current user's token means the items are read with that
            // user's rights, not the elevated account used for the list check.
            SPUserToken usertoken = SPContext.Current.Site.UserToken;
            using (SPSite theSite = new SPSite(SiteURL))
            using (SPWeb theWeb = theSite.OpenWeb())
            using (SPSite site = new SPSite(theWeb.Url, usertoken))
            {
                using (SPWeb mysWeb = site.OpenWeb())
                {
                    SPView myView = mysWeb.Lists[this.Text].Views[this.ListViewFields];
                    // The row limit is set on this view object before it is passed to GetItems.
                    myView.RowLimit = 1;
                    SPListItemCollection currentItems = mysWeb.Lists[this.Text].GetItems(myView);

                    int counter = 0;
                    int max = getNumber(this.NumEvents.ToString());
                    string myout = "";

                    if (currentItems.Count > 0)
                    {
                        foreach (SPListItem currentItem in currentItems)
                        {
                            // Only the first item is rendered. The counter still advances for the
                            // rest of the items.
                            if (counter == 0)
                            {
                                string strImage = "";
                                string theDateFormat = "";
                                    if (this.DateFormat == TheDateFormat.DayMonthYear)
                                    {
                                        theDateFormat = "d/M/yyyy HH:mm";
                                    }
                                    else 
                                    {
                                        theDateFormat = "M/d/yyyy HH:mm";                                
                                    }
                                    
                                    // Image choice: a null or blank field gives ImageURL.
                                    // HyperLink columns keep the part before the first comma, so
                                    // "/img/a.jpg, Banner" gives "/img/a.jpg". Other column types
                                    // use the whole value.
                                    if (currentItem[this.ImageURLField] != null)
                                {
                                    if (this.TheColumnType != AddInsEnum.HyperLink)
                                    {
                                        if (currentItem[this.ImageURLField].ToString().Trim() != String.Empty)
                                        {
                                            strImage = currentItem[this.ImageURLField].ToString();
                                        }
                                        else
                                        {
                                            strImage = ImageURL;
                                        }
                                    }
                                    else
                                    {                                        
                                        if (currentItem[this.ImageURLField].ToString().Trim() != String.Empty)
                                        {
                                            strImage = currentItem[this.ImageURLField].ToString().Split(',')[0];                                        
                                        }
                                        else
                                        {
                                            strImage = ImageURL;
                                        }
                                    }
                                }
                                else
                                {
                                    strImage = ImageURL;
                                }
                                   
                                    myout += "<div class=\"main_image\">";
                                    // The image URL is attribute-encoded before it is placed in
                                    // src.
                                    myout += "<img src=\"" + HttpUtility.HtmlAttributeEncode(strImage) + "\" alt=\"banner\" />";
                                    myout += "<div class=\"desc\" ><a href=\"#\" class=\"collapse\">Close Me!</a>";
                                      
                                      if (currentItem[this.TitleField] != null)
                                      {
                                          // The title is HTML-encoded. The link is built from the
                                          // web URL, the list name, URLtoNews and the item ID.
                                          myout += "<div class=\"block\"><h2><a href=\"" + mysWeb.Url + "/Lists/" + this.Text + "/" + this.URLtoNews + "?ID=" + currentItem.ID + "\" >" + HttpUtility.HtmlEncode(currentItem[this.TitleField].ToString()) + "</a></h2>";
                                      }
                                      else
                                      {
                                          myout += "<div class=\"block\"><h2><a href=\"" + mysWeb.Url + "/Lists/" + this.Text + "/" + this.URLtoNews + "?ID=" + currentItem.ID + "\" >No Title Text Found</a></h2>";
                                      }
                                      
                                      // Created is read as a string and parsed back to a DateTime,
                                      // then formatted with the pattern chosen above.
                                      myout += "<small>" + Convert.ToDateTime(currentItem["Created"].ToString()).ToString(theDateFormat) + "</small>";
                                      
                                      if (currentItem[this.BodyField] != null)
                                       {
                                           // Tags are stripped, the text is cut to NumWords words
                                           // and "..." is added. For "<p>Hello big world</p>" with
                                           // NumWords 2 the result is "Hello big...". The three
                                           // closing divs end block, desc and main_image.
                                           myout += "<p>" + FirstWords(StripTagsCharArray(currentItem[this.BodyField].ToString()), Convert.ToInt32(this.NumWords)) + "... <br/><a href=\"" + mysWeb.Url + "/Lists/" + this.Text + "/" + this.URLtoNews + "?ID=" + currentItem.ID + "\" >read more</a></p></div></div></div>";
                                       }
                                       else
                                       {
                                           // The placeholder text goes through the same trimming,
                                           // so a small NumWords shortens it as well.
                                           myout += "<p>" + FirstWords(StripTagsCharArray("No Body Text Found"), Convert.ToInt32(this.NumWords)) + "... <br/><a href=\"" + mysWeb.Url + "/Lists/" + this.Text + "/" + this.URLtoNews + "?ID=" + currentItem.ID + "\" >read more</a></p></div></div></div>";
                                       }
                            }
                            counter++;
                        }
                    }
                    rtn += myout;
                }
            }

            return rtn;
        }

        /// <summary>
        /// Returns 0 for any name not listed. GetSideNav then builds no thumbnails, because counter
        /// &lt; 0 never holds.
        /// </summary>
        public int getNumber(string number)
        {
            switch (number)
            {
                case "One":
                    return 1;
                case "Two":
                    return 2;
                case "Three":
                    return 3;
                case "Four":
                    return 4;
                case "Five":
                    return 5;
                case "Six":
                    return 6;
                case "Seven":
                    return 7;
                case "Eight":
                    return 8;
                case "Nine":
                    return 9;
                case "Ten":
                    return 10;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Builds the thumbnail list for the first max items in view order. It returns the markup
        /// with the ul closed but the image_thumb div left open for the caller.
        /// </summary>
        private string GetSideNav()
        {
            lblError.Text += " -> GetSideNav()";
            string rtn = "<div class=\"image_thumb\"><ul>";            
            SPUserToken usertoken = SPContext.Current.Site.UserToken;
            using (SPSite theSite = new SPSite(SiteURL))
            using (SPWeb theWeb = theSite.OpenWeb())
            using (SPSite site = new SPSite(theWeb.Url, usertoken))
            {
                using (SPWeb mysWeb = site.OpenWeb())
                {
                    SPView myView = mysWeb.Lists[this.Text].Views[this.ListViewFields];
                    SPListItemCollection currentItems = mysWeb.Lists[this.Text].GetItems(myView);

                    int counter = 0;
                    // Read from NumEvents by name, for example Five gives 5.
                    int max = getNumber(this.NumEvents.ToString());
                    string myout = "";

                    if (currentItems.Count > 0)
                    {
                        foreach (SPListItem currentItem in currentItems)
                        {
                            // Items past max are skipped, but the loop still runs over the whole
                            // collection.
                            if (counter < max)
                            {
                                string strThumbImage = "";
                                string strImage = "";
                                string theDateFormat = "";
                                    if (this.DateFormat == TheDateFormat.DayMonthYear)
                                    {
                                        theDateFormat = "d/M/yyyy HH:mm";
                                    }
                                    else 
                                    {
                                        theDateFormat = "M/d/yyyy HH:mm";                                
                                    }

                                    // The full-size image follows the same rules as in
                                    // GetMainContent.
                                    if (currentItem[this.ImageURLField] != null)
                                    {
                                        if (this.TheColumnType != AddInsEnum.HyperLink)
                                        {
                                            if (currentItem[this.ImageURLField].ToString().Trim() != String.Empty)
                                            {
                                                strImage = currentItem[this.ImageURLField].ToString();
                                            }
                                            else
                                            {
                                                strImage = ImageURL;
                                            }
                                        }
                                        else
                                        {
                                            if (currentItem[this.ImageURLField].ToString().Trim() != String.Empty)
                                            {
                                                strImage = currentItem[this.ImageURLField].ToString().Split(',')[0];
                                            }
                                            else
                                            {
                                                strImage = ImageURL;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strImage = ImageURL;
                                    }

                                    // The thumbnail is chosen separately from ThumbImageURLField,
                                    // with ImageThumbURL as the fallback. The same null, blank and
                                    // comma rules apply.
                                    if (currentItem[this.ThumbImageURLField] != null)
                                    {
                                        if (this.TheColumnType != AddInsEnum.HyperLink)
                                        {
                                            if (currentItem[this.ThumbImageURLField].ToString().Trim() != String.Empty)
                                            {
                                                strThumbImage = currentItem[this.ThumbImageURLField].ToString();
                                            }
                                            else
                                            {
                                                strThumbImage = ImageThumbURL;
                                            }
                                        }
                                        else
                                        {
                                            if (currentItem[this.ThumbImageURLField].ToString().Trim() != String.Empty)
                                            {
                                                strThumbImage = currentItem[this.ThumbImageURLField].ToString().Split(',')[0];
                                            }
                                            else
                                            {
                                                strThumbImage = ImageThumbURL;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strThumbImage = ImageThumbURL;
                                    }
                                      
                                   // The anchor href holds the full-size image URL. The click
                                   // script copies it into the main image, so this must stay the
                                   // large image and not the item link.
                                   myout += "<li><a href=\"" + HttpUtility.HtmlAttributeEncode(strImage) + "\">";
                                   myout += "<img src=\"" + HttpUtility.HtmlAttributeEncode(strThumbImage) + "\" alt=\"\" /></a>";
                                      
                                      if (currentItem[this.TitleField] != null)
                                      {
                                          // This block's HTML is what the click script copies into
                                          // the main description.
                                          myout += "<div class=\"block\"><h2><a href=\"" + mysWeb.Url + "/Lists/" + this.Text + "/" + this.URLtoNews + "?ID=" + currentItem.ID + "\" >" + HttpUtility.HtmlEncode(currentItem[this.TitleField].ToString()) + "</a></h2>";
                                      }
                                      else
                                      {
                                          myout += "<div class=\"block\"><h2><a href=\"" + mysWeb.Url + "/Lists/" + this.Text + "/" + this.URLtoNews + "?ID=" + currentItem.ID + "\" >No List Title Found</a></h2>";
                                      }
                                      
                                      myout += "<small>" + Convert.ToDateTime(currentItem["Created"].ToString()).ToString(theDateFormat) + "</small>";
                                      
                                      if (currentItem[this.BodyField] != null)
                                       {
                                           myout += "<p>" + FirstWords(StripTagsCharArray(currentItem[this.BodyField].ToString()), Convert.ToInt32(this.NumWords)) + "... <br/><a href=\"" + mysWeb.Url + "/Lists/" + this.Text + "/" + this.URLtoNews + "?ID=" + currentItem.ID + "\" >read more</a></p></div></li>";
                                       }
                                       else
                                       {
                                           myout += "<p>" + FirstWords(StripTagsCharArray("No Body Text Found"), Convert.ToInt32(this.NumWords)) + "... <br/><a href=\"" + mysWeb.Url + "/Lists/" + this.Text + "/" + this.URLtoNews + "?ID=" + currentItem.ID + "\" >read more</a></p></div></li>";
                                       }
                            }
                            counter++;
                        }
                    }
                    rtn += myout;
                }
            }

            // Only the ul is closed here. The image_thumb div is closed by CreateChildControls.
            return rtn + "</ul>";
        }
            
        #region Properties

        /// <summary>
        /// The tool pane shows the custom property editor for WebBrowsable settings first, then the
        /// standard web part properties, then CustomToolPart.
        /// </summary>
        public override ToolPart[] GetToolParts()
        {
            ToolPart[] toolparts = new ToolPart[3];
            WebPartToolPart wptp = new WebPartToolPart();
            CustomPropertyToolPart custom = new CustomPropertyToolPart();
            toolparts[0] = custom;
            toolparts[1] = wptp;
            toolparts[2] = new CustomToolPart();

            return toolparts;
        }

        /// <summary>
        /// Child controls are rendered by the base call. Any exception is recorded, and the finally
        /// block writes all collected messages, including those from CreateChildControls, after
        /// whatever was already rendered.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            try
            {
                base.RenderContents(writer);
            }
            catch (Exception e)
            {
                _exceptions += "RenderContents_Exception: " + e.Message;
            }
            finally
            {
                if (_exceptions.Length > 0)
                {
                    writer.WriteLine(_exceptions);
                }
            }
        }

        /// <summary>
        /// Removes every character from '&lt;' through the next '&gt;'. For "&lt;b&gt;Hi&lt;/b&gt;
        /// there" the result is "Hi there". An unmatched '&lt;' drops the rest of the text, and a
        /// stray '&gt;' is also dropped. The buffer is the input's length, because output can never
        /// be longer.
        /// </summary>
        private string StripTagsCharArray(string source)
        {
            char[] array = new char[source.Length];
            int arrayIndex = 0;
            bool inside = false;

            for (int i = 0; i < source.Length; i++)
            {
                char let = source[i];
                if (let == '<')
                {
                    inside = true;
                    continue;
                }
                if (let == '>')
                {
                    inside = false;
                    continue;
                }
                if (!inside)
                {
                    array[arrayIndex] = let;
                    arrayIndex++;
                }


            }
            return new string(array, 0, arrayIndex);
        }

        /// <summary>
        /// Name of the item field used for body text. The default is "Body".
        /// </summary>
        public string BodyField
        {
            get
            {
                return bodyField;
            }
            set
            {
                bodyField = value;
            }
        }

        /// <summary>
        /// Inserted as the href of the stylesheet link at the top of the banner markup.
        /// </summary>
        [WebDescription("Specifies the path to the css file"),
            WebDisplayName("Style Sheet URL")]
        [WebBrowsable(true)]
        [Personalizable(true)]
        [SPWebCategoryName("General Settings")]
        public string CSSField
        {
            get
            {
                return cssURL;
            }
            set
            {
                cssURL = value;
            }
        }

        [WebBrowsable(true)]
        [WebDisplayName("Date Format")]
        [WebDescription("Date Format of your News Items")]
        [SPWebCategoryName("General Settings")]
        [Personalizable(true)]
        public TheDateFormat DateFormat
        {
            get
            {
                return dateFormat;
            }
            set
            {
                dateFormat = value;
            }
        }
        
        /// <summary>
        /// Used whenever a thumbnail field is null or blank, and also when ThumbImageURLField names
        /// no usable value.
        /// </summary>
        [Personalizable(true)]
        [WebBrowsable(true)]
        [WebDisplayName("No Thumb Image URL")]
        [WebDescription("Thumb Image URL to use when no image is found")]
        [SPWebCategoryName("General Settings")]
        public string ImageThumbURL
        {
            get
            {
                return sTImageURL;
            }
            set
            {
                sTImageURL = value;
            }
        }

        /// <summary>
        /// Used whenever an item's main image field is null or blank.
        /// </summary>
        [Personalizable(true)]
        [WebBrowsable(true)]
        [WebDisplayName("No Image URL")]
        [WebDescription("Image URL to use when no image is found")]
        [SPWebCategoryName("General Settings")]
        public string ImageURL
        {
            get
            {
                return sImageURL;
            }
            set
            {
                sImageURL = value;
            }
        }


        /// <summary>
        /// Name of the item field holding the main image. The default is "Image URL".
        /// </summary>
        public string ImageURLField
        {
            get
            {
                return imageURLField;
            }
            set
            {
                imageURLField = value;
            }
        }

        /// <summary>
        /// Despite its name, this holds the name of the list view used to select and order items in
        /// both builders.
        /// </summary>
        public string ListViewFields
        {
            get
            {
                return listViewFields;
            }
            set
            {
                listViewFields = value;
            }
        }


        /// <summary>
        /// Limits the thumbnail strip only. The main image always comes from the first item.
        /// </summary>
        [WebBrowsable(true)]
        [WebDisplayName("Number of news items to show")]
        [WebDescription("Number of news items to show")]
        [SPWebCategoryName("General Settings")]
        [Personalizable(true)]
        public PeriodEnum NumEvents
        {
            get
            {
                return numEvents;
            }
            set
            {
                numEvents = value;
            }
        }

        /// <summary>
        /// Converted to an integer per item, so it must hold digits only.
        /// </summary>
        [Personalizable(true)]
        [WebBrowsable(true)]
        [WebDisplayName("Number of words to show from the Body")]
        [WebDescription("Specifies the number of words to show from the body in the main webpart, under the Title")]
        [SPWebCategoryName("General Settings")]
        public string NumWords
        {
            get
            {
                return numWords;
            }
            set
            {
                numWords = value;
            }
        }

        /// <summary>
        /// Address of the site opened by new SPSite. It has no tool pane attributes.
        /// </summary>
        public string SiteURL
        {
            get
            {
                return siteURLtext;
            }
            set
            {
                siteURLtext = value;
            }
        }


        /// <summary>
        /// Name of the list to show. Its placeholder value also turns off error display.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        
        /// <summary>
        /// Selects how both image fields are parsed: comma-split for HyperLink, whole value
        /// otherwise.
        /// </summary>
        [WebBrowsable(true)]
        [WebDisplayName("Image Column Type")]
        [WebDescription("If used with the uploader column (purchased) or hyperlink")]
        [SPWebCategoryName("General Settings")]
        [Personalizable(true)]
        public AddInsEnum TheColumnType
        {
            get
            {
                return columnType;
            }
            set
            {
                columnType = value;
            }
        }

        /// <summary>
        /// Name of the item field holding the thumbnail image. The empty default means the field
        /// lookup uses an empty name.
        /// </summary>
        public string ThumbImageURLField
        {
            get
            {
                return ThumbImageField;
            }
            set
            {
                ThumbImageField = value;
            }
        }

        /// <summary>
        /// Name of the item field shown as the heading. A null value gives a fixed "not found" text
        /// instead.
        /// </summary>
        public string TitleField
        {
            get
            {
                return titleField;
            }
            set
            {
                titleField = value;
            }
        }


        /// <summary>
        /// Page name appended after "/Lists/&lt;list name&gt;/" in every item link. It must not
        /// start with a slash, because one is already added.
        /// </summary>
        [WebBrowsable(true)]
        [WebDisplayName("URL without the slash to your Display Form")]
        [WebDescription("URL")]
        [SPWebCategoryName("General Settings")]
        [Personalizable(true)]
        public string URLtoNews
        {
            get
            {
                return urlToNews;
            }
            set
            {
                urlToNews = value;
            }
        }
        #endregion
    }
}
