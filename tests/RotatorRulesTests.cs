/*
 * Renders the rotator web part directly in a page in this process and checks its HTML against
 * items on a News list it sets up itself. News is built once on first use, with a generic Tasks
 * list beside it. Its three items cover a tagged body with captioned pictures, an item with no
 * body or pictures, and a plain one. Render gives each test a fresh part with the shared defaults
 * and lets the test change its settings. It then sets up the request and SharePoint context,
 * creates the child controls and renders.
 */
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Xunit;
using Rotator = ExpertNewsRotator2.ExpertNewsRotator2.ExpertNewsRotator2;

/// <summary>The rotator rendered in a page in this process, on a site made in the SharePoint stand-in.</summary>
public class RotatorRulesTests
{
    private const string Site = "http://rules.test";
    /// <summary>
    /// Lazy builds the site and its lists once, however many tests render.
    /// </summary>
    private static readonly Lazy<SPList> News = new Lazy<SPList>(() =>
    {
        SPWeb web = SPSite.Create(Site).OpenWeb();
        // Tasks uses the wrong template and serves the announcements-list check.
        web.Lists.Add("Tasks", "", SPListTemplateType.GenericList);
        SPList list = web.Lists.Add("News", "", SPListTemplateType.Announcements);
        foreach (string name in new[] { "Title", "Body", "Image URL", "Thumb" })
        {
            // Image URL and Thumb are plain text columns, so their values keep any comma and
            // caption as typed.
            list.Fields.Add(new SPFieldText(list.Fields, name));
        }
        AddItem(list, "First", "<p>One <b>two</b> three four</p>", "/img/first.jpg, First picture", "/img/first_t.jpg, Thumb");
        // Second has a null body and empty pictures, for the fallback cases.
        AddItem(list, "Second", null, "", "");
        AddItem(list, "Third", "Short body", "/img/third.jpg", "/img/third_t.jpg");
        return list;
    });

    private static void AddItem(SPList list, string title, string body, string image, string thumb)
    {
        SPListItem item = list.AddItem();
        item["Title"] = title;
        item["Body"] = body;
        item["Image URL"] = image;
        item["Thumb"] = thumb;
        item.Update();
    }

    private static string Render(Action<Rotator> settings)
    {
        // Defaults every test shares: this site, the News list, its All Items view, and Title and
        // Thumb as the title and thumbnail columns.
        Rotator part = new Rotator { SiteURL = Site, Text = "News", ListViewFields = "All Items", TitleField = "Title", ThumbImageURLField = "Thumb" };
        settings(part);
        // Reading the value builds the site before the part runs against it.
        Assert.NotNull(News.Value);
        // The page is made outside a request, and the rotator then runs in one on the site.
        HttpContext.Current = null;
        new Page().Controls.Add(part);
        HttpContext.Current = new HttpContext(new HttpRequest("", Site + "/", ""), new HttpResponse(TextWriter.Null));
        SPContext.Current = new SPContext { Site = new SPSite(Site) };
        part.FindControl("none"); // creates the child controls, as a page's lifecycle does
        StringWriter html = new StringWriter();
        part.RenderControl(new HtmlTextWriter(html));
        return html.ToString();
    }

    [Theory]
    [InlineData(Rotator.AddInsEnum.HyperLink, "/img/first.jpg", "/img/first_t.jpg")]
    [InlineData(Rotator.AddInsEnum.ImageUploader, "/img/first.jpg, First picture", "/img/first_t.jpg, Thumb")]
    public void PicturesComeFromTheColumnsAsTheColumnTypeKeepsThem(Rotator.AddInsEnum type, string image, string thumb)
    {
        // HyperLink keeps only the address before the comma, while ImageUploader uses the stored
        // text whole, caption included.
        string html = Render(part => part.TheColumnType = type);
        Assert.Contains("<div class=\"main_image\"><img src=\"" + image + "\" alt=\"banner\" />", html);
        Assert.Contains("<li><a href=\"" + image + "\"><img src=\"" + thumb + "\" alt=\"\" /></a><div class=\"block\"><h2><a href=\"" + Site + "/Lists/News/DispForm.aspx?ID=1\" >First</a>", html);
    }

    [Fact]
    public void EmptyPicturesFallBackToTheNoImageUrls()
    {
        // Second has empty pictures, so its link and thumbnail take ImageURL and ImageThumbURL.
        string html = Render(part => { part.ImageURL = "/none.jpg"; part.ImageThumbURL = "/none_t.jpg"; });
        Assert.Contains("<li><a href=\"/none.jpg\"><img src=\"/none_t.jpg\" alt=\"\" /></a><div class=\"block\"><h2><a href=\"" + Site + "/Lists/News/DispForm.aspx?ID=2\" >Second</a>", html);
    }

    [Theory]
    [InlineData(Rotator.TheDateFormat.DayMonthYear, "d/M/yyyy HH:mm")]
    [InlineData(Rotator.TheDateFormat.MonthDayYear, "M/d/yyyy HH:mm")]
    public void DatesFollowTheDateFormat(Rotator.TheDateFormat format, string pattern)
    {
        string html = Render(part => part.DateFormat = format);
        // The expected date comes from the first item's Created value in the default view,
        // formatted by the pattern.
        DateTime created = Convert.ToDateTime(News.Value.GetItems(News.Value.DefaultView).Cast<SPListItem>().First()["Created"].ToString());
        Assert.Contains(">First</a></h2><small>" + created.ToString(pattern) + "</small>", html);
    }

    [Fact]
    public void ShowsTheFirstItemAndAtMostTheNumberOfNewsItems()
    {
        string html = Render(part => part.NumEvents = Rotator.PeriodEnum.Two);
        // Only two entries are listed, so Third, the third item, is left out.
        Assert.Equal(2, Regex.Matches(html, "<li>").Count);
        // The first item is also shown in the open description block.
        Assert.Contains("<div class=\"desc\" ><a href=\"#\" class=\"collapse\">Close Me!</a><div class=\"block\"><h2><a href=\"" + Site + "/Lists/News/DispForm.aspx?ID=1\" >First</a>", html);
        Assert.DoesNotContain(">Third</a>", html);
    }

    [Fact]
    public void BodiesAreCutToTheNumberOfWordsWithTagsStripped()
    {
        string html = Render(part => part.NumWords = "3");
        // Three words are kept once tags are stripped, One two three, followed by ....
        Assert.Contains("<p>One two three... <br/>", html);
        // Second's null body is shown as No Body Text.
        Assert.Contains("<p>No Body Text... <br/>", html);
        // A body under the limit is kept whole and is still followed by ....
        Assert.Contains("<p>Short body... <br/>", html);
    }

    [Theory]
    [InlineData("Your Site here", "Your text here", "Please setup your NewsRotator by clicking Modify Shared WebPart")]
    [InlineData(Site, "Tasks", "Please choose a list of type Announcement: Tasks - Site:" + Site)]
    [InlineData(Site, "Gone", "Error: List 'Gone' does not exist at site with URL '" + Site + "'.")]
    public void SaysWhatStopsItFromShowingNews(string site, string list, string message)
    {
        // The placeholder site and text, a list that is not an announcements list and a missing
        // list each give their own message and no main image.
        string html = Render(part => { part.SiteURL = site; part.Text = list; });
        Assert.Contains(message, html);
        Assert.DoesNotContain("main_image", html);
    }
}
