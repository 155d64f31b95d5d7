/*
 * Tests the example home page end to end. Items are posted on a list's item form, and the
 * rotator's tool pane on the home page is then filled in and applied. After that, the rendered
 * rotator HTML and its layouts files are checked. A change of the list select is sent as a
 * postback with __EVENTTARGET and no button, which makes the page refill the dependent view and
 * column selects before Apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The example's home page: the rotator and its tool pane, with items added on the item form.</summary>
public class RotatorPageTests : IClassFixture<ExampleHost>
{
    private readonly ExampleHost host;

    public RotatorPageTests(ExampleHost host)
    {
        this.host = host;
    }

    private void AddItem(string list, string title, string body, string image)
    {
        // The list name is escaped because names such as Company Events contain a space.
        Form form = host.Get("/NewForm.aspx?List=" + Uri.EscapeDataString(list));
        // ImageUrlBox takes an address, optionally followed by a comma and alt text; the rotator
        // shows only the part before the comma.
        host.Post(form, new Dictionary<string, string> { { "TitleBox", title }, { "BodyBox", body }, { "ImageUrlBox", image } }, "Save");
    }

    /// <summary>Chooses the title, body, image and thumbnail columns in the tool pane, and applies them.</summary>
    private Form Apply(Form home, IDictionary<string, string> changes)
    {
        // Selects 2 to 5 are the title, body, image and thumbnail columns in that order; the image
        // column serves for both pictures.
        string[] columns = { "Title", "Body", "Image URL", "Image URL" };
        for (int i = 0; i < columns.Length; i++)
        {
            // Writes into the caller's dictionary, so other changes such as the site box are
            // posted in the same Apply.
            changes[home.Selects[2 + i]] = columns[i];
        }
        return host.Post(home, changes, "Apply");
    }

    [Fact]
    public void RotatorShowsTheItemsOfItsListWithTheirPictures()
    {
        AddItem("News", "Harbour opens", "<p>Ships <b>arrive</b> today</p>", "/pictures/harbour.jpg, The harbour");
        AddItem("News", "Quiet day", "", "");
        Form home = Apply(host.Get("/"), new Dictionary<string, string>());
        Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"/_layouts/ExpertNewsRotator2/style_smaller.css\" />", home.Html);
        Assert.Contains("X(\".main_image img\").attr({ src: imgTitle , alt: imgAlt});", home.Html);
        // Only the address before the comma becomes the main image, and its alt is banner.
        Assert.Contains("<div class=\"main_image\"><img src=\"/pictures/harbour.jpg\" alt=\"banner\" />", home.Html);
        // The date is today's, because the item was just added, in month/day/year form.
        Assert.Contains(">Harbour opens</a></h2><small>" + DateTime.Now.ToString("M/d/yyyy"), home.Html);
        // Tags are stripped from the body and ... is appended.
        Assert.Contains("<p>Ships arrive today... <br/>", home.Html);
        // Quiet day has no picture, so its link and thumbnail fall back to the banner files under
        // _layouts; it is the second News item, hence ID=2.
        Assert.Contains("<li><a href=\"/_layouts/ExpertNewsRotator2/banner1.jpg\"><img src=\"/_layouts/ExpertNewsRotator2/banner1_thumb.jpg\" alt=\"\" /></a><div class=\"block\"><h2><a href=\"" + host.Url + "/Lists/News/DispForm.aspx?ID=2\" >Quiet day</a>", home.Html);
        foreach (string file in new[] { "style_smaller.css", "jquery-1.3.2.min.js", "banner1.jpg", "banner1_thumb.jpg" })
        {
            Assert.Equal(HttpStatusCode.OK, host.GetResponse("/_layouts/ExpertNewsRotator2/" + file).StatusCode);
        }
    }

    [Fact]
    public void ToolPaneSetsTheRotatorToTheChosenAnnouncementsList()
    {
        AddItem("Company Events", "Summer picnic", "Bring food", "");
        Form home = host.Get("/");
        Assert.Equal(new[] { "News", "Company Events" }, home.OptionsOf(home.Selects[0]));
        // Posting with __EVENTTARGET set to the list select and no button acts as its
        // auto-postback, which reloads the views and columns for Company Events.
        home = host.Post(home, new Dictionary<string, string> { { home.Selects[0], "Company Events" }, { "__EVENTTARGET", home.Selects[0] } }, null);
        Assert.Equal(new[] { "All Items" }, home.OptionsOf(home.Selects[1]));
        Assert.Equal(new[] { "Title", "Body", "Image URL" }, home.OptionsOf(home.Selects[2]));
        home = Apply(home, new Dictionary<string, string>());
        Assert.Contains("/Lists/Company Events/DispForm.aspx?ID=1\" >Summer picnic</a></h2>", home.Html);
        Assert.Equal("Company Events", home.Values[home.Selects[0]]);
        Assert.Equal("Image URL", home.Values[home.Selects[4]]);
        home = host.Post(home, new Dictionary<string, string> { { home.Selects[0], "News" }, { "__EVENTTARGET", home.Selects[0] } }, null);
        Assert.Equal("News", home.Values[home.Selects[0]]);
    }

    [Fact]
    public void SearchSiteListsTheSubWebsListsAndAnEmptySiteBoxStoresTheSiteCollection()
    {
        Form home = host.Get("/");
        // The site box is found as the field whose value is the site url.
        string siteBox = home.Values.First(v => v.Value == host.Url).Key;
        // The posted name of the Search Site button is read from the html.
        string search = Regex.Match(home.Html, "name=\"([^\"]*)\" value=\"Search Site\"").Groups[1].Value;
        home = host.Post(home, new Dictionary<string, string> { { siteBox, host.Url + "/team" } }, search);
        Assert.Equal(new[] { "Team News" }, home.OptionsOf(home.Selects[0]));
        // Applying with the site box emptied stores the site collection url, where Team News does
        // not exist, so the rotator shows the error.
        home = Apply(home, new Dictionary<string, string> { { siteBox, "" } });
        Assert.Contains("Error: List 'Team News' does not exist at site with URL '" + host.Url + "'.", home.Html);
        home = host.Post(home, new Dictionary<string, string> { { siteBox, host.Url + "/archive" } }, search);
        // The archive site has no lists, so the list select is empty.
        Assert.Empty(home.OptionsOf(home.Selects[0]));
        // The same error shows again, naming Team News and the site collection url as the stored
        // list and site.
        home = host.Post(home, new Dictionary<string, string>(), "Apply");
        Assert.Contains("Error: List 'Team News' does not exist at site with URL '" + host.Url + "'.", home.Html);
    }
}
