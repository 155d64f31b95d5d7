/*
 * Drives the example host through its forms to test the ImageUploader column. SaveColumn creates
 * or edits a column on the News settings page, and Send or Upload posts a new News item with a
 * picture in that column's file box. ValueOf points the home page rotator at the column and reads
 * back the item's thumbnail address, and SizeAt downloads a stored picture to measure it. One host
 * is shared by every test in the class, so columns and items persist between tests, and each test
 * uses its own column name and item title for that reason.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The ImageUploader column: its settings page, and its form control on the item form.</summary>
public class ImageColumnTests : IClassFixture<ExampleHost>
{
    private readonly ExampleHost host;

    public ImageColumnTests(ExampleHost host)
    {
        this.host = host;
    }

    /// <summary>
    /// Encodes a blank bitmap of the given size in the given format; the tests check only its
    /// dimensions and file type.
    /// </summary>
    private static byte[] Picture(int width, int height, ImageFormat format)
    {
        using (Bitmap bitmap = new Bitmap(width, height))
        using (MemoryStream stream = new MemoryStream())
        {
            bitmap.Save(stream, format);
            return stream.ToArray();
        }
    }

    /// <summary>Saves the column settings page of News, for a new column or the one named.</summary>
    private Form SaveColumn(string name, bool isNew, IDictionary<string, string> settings)
    {
        // An existing column is opened by adding its name as Field, while a new column is opened
        // with the list alone.
        Form form = host.Get("/FieldEdit.aspx?List=News" + (isNew ? "" : "&Field=" + name));
        Dictionary<string, string> changes = new Dictionary<string, string>();
        if (isNew)
        {
            // Only a new column's name is typed in; an edit sends no NameBox.
            changes["NameBox"] = name;
        }
        foreach (KeyValuePair<string, string> setting in settings)
        {
            // Settings are given by short control names such as txtWidth, which form.Name turns
            // into the full posted field name.
            changes[form.Name(setting.Key)] = setting.Value;
        }
        return host.Post(form, changes, "OK");
    }

    /// <summary>Adds a News item with a picture in the column; gives the item form's answer.</summary>
    private HttpResponseMessage Send(string column, string title, string fileName, byte[] picture)
    {
        Form form = host.Get("/NewForm.aspx?List=News");
        // Singleline lets .*? cross lines, and the lazy match takes the first box named
        // ...fileUpload after this column's heading, so the picture goes to the right column when
        // the form has several.
        string fileBox = Regex.Match(form.Html, "<h3>" + column + "</h3>.*?name=\"([^\"]*fileUpload)\"", RegexOptions.Singleline).Groups[1].Value;
        // The raw response is returned so that a failing upload's message can be read straight
        // from its content.
        return host.Send(form, new Dictionary<string, string> { { "TitleBox", title } }, "Save", fileBox, fileName, picture);
    }

    private Form Upload(string column, string title, string fileName, byte[] picture)
    {
        return ExampleHost.Read(Send(column, title, fileName, picture));
    }

    /// <summary>The item's value, as the rotator shows it once the column is chosen in the tool pane.</summary>
    private string ValueOf(string column, string title)
    {
        Form home = host.Get("/");
        // Selects 2, 4 and 5 are the tool pane's title, image and thumbnail column lists, as in
        // RotatorPageTests.Apply, and both pictures are taken from the column under test.
        home = host.Post(home, new Dictionary<string, string> { { home.Selects[2], "Title" }, { home.Selects[4], column }, { home.Selects[5], column } }, "Apply");
        // The capture is the src of the thumbnail img in the list entry whose heading links to the
        // title; with no such item the match fails and the result is an empty string.
        return Regex.Match(home.Html, "<img src=\"([^\"]*)\" alt=\"\" /></a><div class=\"block\"><h2><a [^>]*>" + title + "</a>").Groups[1].Value;
    }

    private Size SizeAt(string url)
    {
        // Blocks on the response stream, and Image.FromStream fails if the address does not hold a
        // picture.
        using (Image image = Image.FromStream(host.GetResponse(url).Content.ReadAsStreamAsync().Result))
        {
            return image.Size;
        }
    }

    [Fact]
    public void UploadsThePictureAndKeepsItsThumbnailsAddress()
    {
        SaveColumn("Photo", true, new Dictionary<string, string>());
        // An 800x600 picture scaled to the default width of 270 keeps its ratio: 600 * 270 / 800 =
        // 202.5, stored as 202 high, while the _main copy stays 800x600.
        Upload("Photo", "Sunset", "sunset.jpg", Picture(800, 600, ImageFormat.Jpeg));
        Assert.Equal("/Site%20Pictures/sunset_thumb_270.jpg", ValueOf("Photo", "Sunset"));
        Assert.Equal(new Size(270, 202), SizeAt("/Site%20Pictures/sunset_thumb_270.jpg"));
        Assert.Equal(new Size(800, 600), SizeAt("/Site%20Pictures/sunset_main.jpg"));
    }

    [Fact]
    public void RefusesAnotherFileTypeAndSavesNoItemWhoseUploadFails()
    {
        SaveColumn("Scan", true, new Dictionary<string, string>());
        // A PNG is refused with a message, and no _main copy of it is stored.
        Form answer = Upload("Scan", "Diagram", "diagram.png", Picture(300, 200, ImageFormat.Png));
        Assert.Contains("Only picture files are allowed!", answer.Html);
        Assert.Equal(HttpStatusCode.NotFound, host.GetResponse("/Site%20Pictures/diagram_main.png").StatusCode);
        // Three bytes are not a picture, so the upload fails with its message, and ValueOf then
        // finds no item called Broken.
        Assert.Contains("The picture could not be uploaded", Send("Scan", "Broken", "broken.jpg", new byte[] { 1, 2, 3 }).Content.ReadAsStringAsync().Result);
        Assert.Equal("", ValueOf("Scan", "Broken"));
    }

    [Fact]
    public void GivesAPortraitThumbnailTheWidthAsItsHeight()
    {
        SaveColumn("Portrait", true, new Dictionary<string, string>());
        Upload("Portrait", "Tower", "tower.gif", Picture(300, 600, ImageFormat.Gif));
        // A 300x600 picture is taller than wide, so 270 becomes its height and the width is 300 *
        // 270 / 600 = 135.
        Assert.Equal(new Size(135, 270), SizeAt(ValueOf("Portrait", "Tower")));
    }

    [Fact]
    public void NewColumnStartsOnTheSecondLibraryAndItsControlShowsOnTheItemForm()
    {
        Form form = host.Get("/FieldEdit.aspx?List=News");
        // A new column offers both libraries but starts on the second one, with the width box at
        // 270.
        Assert.Equal(new[] { "Shared Documents", "Site Pictures" }, form.OptionsOf(form.Selects[0]));
        Assert.Equal("Site Pictures", form.Values[form.Selects[0]]);
        Assert.Equal("270", form.Values[form.Name("txtWidth")]);
        host.Post(form, new Dictionary<string, string> { { "NameBox", "Cover" } }, "OK");
        // Newlines are removed because Assert.Matches is given no Singleline option, so . would
        // not cross them.
        Assert.Matches("<h3>Cover</h3><table>.*Please pick your image:.*type=\"file\"", host.Get("/NewForm.aspx?List=News").Html.Replace("\n", ""));
    }

    [Fact]
    public void ExistingColumnShowsItsSettingsAndUsesWhatIsSaved()
    {
        SaveColumn("Banner", true, new Dictionary<string, string> { { "txtWidth", "150" } });
        // The second save edits the same column: it switches the library and narrows the width
        // from 150 to 100, and the answering page shows the saved values.
        Form saved = SaveColumn("Banner", false, new Dictionary<string, string> { { "DdlLookupFieldTargetList", "Shared Documents" }, { "txtWidth", "100" } });
        Assert.Equal("Shared Documents", saved.Values[saved.Selects[0]]);
        Assert.Equal("100", saved.Values[saved.Name("txtWidth")]);
        Upload("Banner", "Parade", "parade.jpg", Picture(400, 300, ImageFormat.Jpeg));
        // The thumbnail now goes to Shared Documents with the width in its name; 400x300 scaled to
        // 100 wide is 100x75.
        Assert.Equal("/Shared%20Documents/parade_thumb_100.jpg", ValueOf("Banner", "Parade"));
        Assert.Equal(new Size(100, 75), SizeAt("/Shared%20Documents/parade_thumb_100.jpg"));
    }

    [Theory]
    [InlineData("", "Please enter a width.")]
    [InlineData("12a", "The width must be digits only.")]
    public void RefusesAWidthThatIsEmptyOrNotDigits(string width, string message)
    {
        // The width is added to the column name so that the two cases make distinct columns, Odd
        // and Odd12a.
        Form answer = SaveColumn("Odd" + width, true, new Dictionary<string, string> { { "txtWidth", width } });
        Assert.Contains(message, answer.Html);
        // A refused width saves no column, so the item form has no heading for it.
        Assert.DoesNotContain("<h3>Odd" + width + "</h3>", host.Get("/NewForm.aspx?List=News").Html);
    }
}
