/*
 * Starts the example host by running example/run under bash on a free loopback port, waits until
 * it answers, and stops it on Dispose. Pages come back as Form objects, which scrape the hidden
 * and text inputs, textareas and drop-downs out of the HTML with regular expressions. Post sends
 * those values, with overrides and a pressed button, as multipart data to the page's final
 * address. Test parallelization is off for the assembly, so test collections run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The README's start command, example/run, on a free port, and a browser's forms for its pages.</summary>
public sealed class ExampleHost : IDisposable
{
    private readonly Process run;
    private readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

    public ExampleHost()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "example", "run")))
        {
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(root, "example", "run")) { UseShellExecute = false };
        start.EnvironmentVariables["PORT"] = Url.Substring(Url.LastIndexOf(':') + 1);
        run = Process.Start(start);
        // Polls every half second for up to three minutes, or until run exits. A refused
        // connection surfaces as AggregateException from Result and is ignored, and any status but
        // 502 counts as ready. When time runs out the constructor still returns.
        for (DateTime end = DateTime.Now.AddMinutes(3); DateTime.Now < end && !run.HasExited; Thread.Sleep(500))
        {
            try
            {
                if (client.GetAsync(Url + "/").Result.StatusCode != HttpStatusCode.BadGateway)
                {
                    return;
                }
            }
            catch (AggregateException)
            {
            }
        }
    }

    public string Url { get; private set; }

    public Form Get(string path)
    {
        return Read(client.GetAsync(Url + path).Result);
    }

    /// <summary>
    /// Unlike Get, this returns the response without asserting success, so callers can check its
    /// status or headers.
    /// </summary>
    public HttpResponseMessage GetResponse(string path)
    {
        return client.GetAsync(Url + path).Result;
    }

    /// <summary>Posts the form as a browser does: its values (none for an empty drop-down), those changed, the button pressed, and a file.</summary>
    public Form Post(Form form, IDictionary<string, string> changes, string button, string fileField = null, string fileName = null, byte[] file = null)
    {
        return Read(Send(form, changes, button, fileField, fileName, file));
    }

    public HttpResponseMessage Send(Form form, IDictionary<string, string> changes, string button, string fileField, string fileName, byte[] file)
    {
        MultipartFormDataContent content = new MultipartFormDataContent();
        // Later entries win, so changes override the form's values, and a null value drops the
        // field; a drop-down without options, or a change set to null, is not posted at all.
        foreach (KeyValuePair<string, string> field in form.Values.Concat(changes).GroupBy(f => f.Key).Select(g => g.Last()).Where(f => f.Value != null))
        {
            content.Add(new StringContent(field.Value), field.Key);
        }
        if (button != null)
        {
            // The pressed button is posted by its name, as a browser posts the submit button that
            // was clicked.
            content.Add(new StringContent("x"), button);
        }
        if (fileField != null)
        {
            content.Add(new ByteArrayContent(file), fileField, fileName);
        }
        // form.Url is the address after any redirects, so a page reached through a redirect posts
        // back to itself.
        return client.PostAsync(form.Url, content).Result;
    }

    public static Form Read(HttpResponseMessage response)
    {
        string html = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.IsSuccessStatusCode, html);
        // RequestMessage.RequestUri is the last address HttpClient followed, so after a redirect
        // it is the page actually shown.
        return new Form(response.RequestMessage.RequestUri.ToString(), html);
    }

    public void Dispose()
    {
        // kill sends SIGTERM to the bash process, and the wait for it to end is capped at 20
        // seconds.
        Process.Start("kill", run.Id.ToString()).WaitForExit();
        run.WaitForExit(20000);
    }
}

/// <summary>A page as served, with what its form would post.</summary>
public sealed class Form
{
    public Form(string url, string html)
    {
        Url = url;
        Html = html;
        Values = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(html, "<input ([^>]*)>"))
        {
            string type = Attribute(input.Value, "type");
            if (type == "hidden" || type == "text")
            {
                // Only hidden and text inputs are kept, so checkboxes and buttons are posted only
                // through changes or button. Attributes need double quotes and a leading space,
                // and a missing value becomes an empty string.
                Values[Attribute(input.Value, "name")] = Attribute(input.Value, "value") ?? "";
            }
        }
        foreach (Match area in Regex.Matches(html, "<textarea[^>]* name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
        {
            // Leading line breaks are trimmed, matching the newline that a browser drops right
            // after the textarea tag.
            Values[area.Groups[1].Value] = HttpUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
        }
        Selects = new List<string>();
        foreach (Match select in Regex.Matches(html, "<select[^>]* name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            string[] options = Options(select.Groups[2].Value);
            Selects.Add(select.Groups[1].Value);
            // The selected option must be written exactly as selected="selected" followed by
            // value. Otherwise the first option stands, as a browser picks it, and a select
            // without options gets null.
            Match selected = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            Values[select.Groups[1].Value] = selected.Success ? HttpUtility.HtmlDecode(selected.Groups[1].Value) : options.FirstOrDefault();
        }
    }

    public string Url { get; private set; }

    public string Html { get; private set; }

    public Dictionary<string, string> Values { get; private set; }

    /// <summary>The names of the page's drop-downs, in the page's order.</summary>
    public List<string> Selects { get; private set; }

    public string[] OptionsOf(string select)
    {
        // A name that matches no select gives an empty array.
        return Options(Regex.Match(Html, "<select[^>]* name=\"" + Regex.Escape(select) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value);
    }

    /// <summary>The name of the input whose name ends with the given ID.</summary>
    public string Name(string id)
    {
        // Naming containers prefix the rendered names, so an ID such as TitleBox may be found
        // inside a longer name. The first match wins, and no match gives an empty string.
        return Regex.Match(Html, "name=\"([^\"]*" + Regex.Escape(id) + ")\"").Groups[1].Value;
    }

    private static string[] Options(string html)
    {
        return Regex.Matches(html, "<option[^>]* value=\"([^\"]*)\"").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
    }

    private static string Attribute(string tag, string name)
    {
        Match match = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
        return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
    }
}
