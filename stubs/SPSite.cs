// Stand-in for SharePoint, the host program, which can't be had here: the part of its server
// object model that this project and its example host call, kept in memory. Not SharePoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace Microsoft.SharePoint
{
    /// <summary>A site collection: the top web and the webs below it, opened by any address in them.</summary>
    public class SPSite : IDisposable
    {
        private readonly SPWeb web;

        public SPSite(string requestUrl)
        {
            web = SPWeb.Find(requestUrl);
            if (web == null)
            {
                throw new FileNotFoundException("The site " + requestUrl + " could not be found in the Web application.");
            }
        }

        // There is one user here, so a token changes nothing.
        public SPSite(string requestUrl, SPUserToken userToken) : this(requestUrl)
        {
        }

        /// <summary>Makes a site collection whose top web answers at the given address.</summary>
        public static SPSite Create(string url)
        {
            new SPWeb(url, null);
            return new SPSite(url);
        }

        public SPUser SystemAccount
        {
            get { return new SPUser(); }
        }

        public string Url
        {
            get { return web.RootWeb.Url; }
        }

        public SPUserToken UserToken
        {
            get { return new SPUserToken(); }
        }

        /// <summary>Opens the web that answers at the address the site was opened with.</summary>
        public SPWeb OpenWeb()
        {
            return web;
        }

        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        private static readonly List<SPWeb> all = new List<SPWeb>();
        private readonly SPWeb parentWeb;

        internal SPWeb(string url, SPWeb parentWeb)
        {
            Url = url.TrimEnd('/');
            this.parentWeb = parentWeb;
            Lists = new SPListCollection(this);
            Webs = new SPWebCollection(this);
            lock (all)
            {
                all.Add(this);
            }
        }

        public string Url { get; private set; }

        public SPListCollection Lists { get; private set; }

        public SPWebCollection Webs { get; private set; }

        public bool AllowUnsafeUpdates { get; set; }

        public string ServerRelativeUrl
        {
            get { return new Uri(Url).AbsolutePath; }
        }

        internal SPWeb RootWeb
        {
            get { return parentWeb == null ? this : parentWeb.RootWeb; }
        }

        /// <summary>The file kept at a server-relative address in one of this web's libraries.</summary>
        public SPFile GetFile(string strUrl)
        {
            foreach (SPList list in Lists)
            {
                foreach (SPFile file in list.RootFolder.Files)
                {
                    if (string.Equals(file.ServerRelativeUrl, strUrl, StringComparison.OrdinalIgnoreCase))
                    {
                        return file;
                    }
                }
            }
            return new SPFile(strUrl, null);
        }

        public void Dispose()
        {
        }

        /// <summary>The deepest web whose address starts the given one, or null.</summary>
        internal static SPWeb Find(string url)
        {
            string wanted = url.TrimEnd('/') + "/";
            SPWeb found = null;
            lock (all)
            {
                foreach (SPWeb web in all)
                {
                    if (wanted.StartsWith(web.Url + "/", StringComparison.OrdinalIgnoreCase) && (found == null || web.Url.Length > found.Url.Length))
                    {
                        found = web;
                    }
                }
            }
            return found;
        }
    }

    public class SPWebCollection
    {
        private readonly SPWeb parentWeb;

        internal SPWebCollection(SPWeb parentWeb)
        {
            this.parentWeb = parentWeb;
        }

        public SPWeb Add(string strWebUrl)
        {
            return new SPWeb(parentWeb.Url + "/" + strWebUrl, parentWeb);
        }
    }

    public class SPUser
    {
        public SPUserToken UserToken
        {
            get { return new SPUserToken(); }
        }
    }

    public class SPUserToken
    {
    }

    public class SPException : Exception
    {
        public SPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        // There is one user here, so elevation changes nothing.
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    /// <summary>What the current request works on; the host sets one for each request.</summary>
    public class SPContext
    {
        public static SPContext Current
        {
            get { return HttpContext.Current == null ? null : (SPContext)HttpContext.Current.Items[typeof(SPContext)]; }
            set { HttpContext.Current.Items[typeof(SPContext)] = value; }
        }

        public SPSite Site { get; set; }

        public SPWeb Web { get; set; }

        public SPList List { get; set; }

        public SPListItem ListItem { get; set; }
    }
}
