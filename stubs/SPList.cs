// Stand-in for SharePoint, the host program, which can't be had here: lists, views, items and
// library files, kept in memory. Not SharePoint.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public enum SPListTemplateType
    {
        GenericList = 100,
        DocumentLibrary = 101,
        Announcements = 104,
        PictureLibrary = 109
    }

    public class SPListCollection : IEnumerable
    {
        private readonly SPWeb web;
        private readonly List<SPList> lists = new List<SPList>();

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPList this[string strListName]
        {
            get
            {
                foreach (SPList list in lists)
                {
                    if (string.Equals(list.Title, strListName, StringComparison.OrdinalIgnoreCase))
                    {
                        return list;
                    }
                }
                throw new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + web.Url + "'.");
            }
        }

        public SPList Add(string title, string description, SPListTemplateType templateType)
        {
            SPList list = templateType == SPListTemplateType.DocumentLibrary || templateType == SPListTemplateType.PictureLibrary
                ? new SPDocumentLibrary(web, title, templateType)
                : new SPList(web, title, templateType);
            lists.Add(list);
            return list;
        }

        public IEnumerator GetEnumerator()
        {
            return lists.GetEnumerator();
        }
    }

    public class SPList
    {
        private readonly List<SPListItem> items = new List<SPListItem>();

        internal SPList(SPWeb web, string title, SPListTemplateType templateType)
        {
            Title = title;
            BaseTemplate = templateType;
            EnableAttachments = true;
            Fields = new SPFieldCollection();
            Views = new SPViewCollection();
            string webUrl = web.ServerRelativeUrl.TrimEnd('/');
            RootFolder = new SPFolder(this is SPDocumentLibrary ? webUrl + "/" + title : webUrl + "/Lists/" + title);
        }

        public string Title { get; private set; }

        public SPListTemplateType BaseTemplate { get; private set; }

        public bool EnableAttachments { get; set; }

        public SPFieldCollection Fields { get; private set; }

        public SPViewCollection Views { get; private set; }

        public SPFolder RootFolder { get; private set; }

        public SPView DefaultView
        {
            // The stub takes the view titled All Items, where SharePoint gives whichever view is
            // marked as the default.
            get { return Views["All Items"]; }
        }

        public string DefaultViewUrl
        {
            get { return RootFolder.ServerRelativeUrl + (this is SPDocumentLibrary ? "/Forms/AllItems.aspx" : "/AllItems.aspx"); }
        }

        /// <summary>A new item, kept in the list when its Update is called.</summary>
        public SPListItem AddItem()
        {
            return new SPListItem(this);
        }

        /// <summary>The list's items by ID, at most the view's RowLimit where one is set.</summary>
        public SPListItemCollection GetItems(SPView view)
        {
            // The view's query and fields are ignored here: the first RowLimit items come back in
            // the order they were kept, starting with ID 1, where SharePoint filters and sorts by
            // the view's query.
            lock (items)
            {
                int count = view.RowLimit > 0 ? Math.Min(items.Count, (int)view.RowLimit) : items.Count;
                return new SPListItemCollection(items.GetRange(0, count));
            }
        }

        internal void Keep(SPListItem item)
        {
            lock (items)
            {
                item.ID = items.Count + 1;
                items.Add(item);
            }
        }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, string title, SPListTemplateType templateType) : base(web, title, templateType)
        {
        }
    }

    /// <summary>A list's views; each lookup gives a new SPView, which keeps changes once updated.</summary>
    public class SPViewCollection : IEnumerable
    {
        private readonly List<SPView> views = new List<SPView> { new SPView("All Items", null) };

        public SPView this[string strTitle]
        {
            get
            {
                foreach (SPView view in views)
                {
                    if (string.Equals(view.Title, strTitle, StringComparison.OrdinalIgnoreCase))
                    {
                        return new SPView(view.Title, view);
                    }
                }
                throw new ArgumentException("Value does not fall within the expected range.");
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (SPView view in views)
            {
                yield return new SPView(view.Title, view);
            }
        }
    }

    public class SPView
    {
        private readonly SPView saved;

        internal SPView(string title, SPView saved)
        {
            Title = title;
            this.saved = saved;
            ViewFields = new SPViewFieldCollection();
            if (saved != null)
            {
                ViewFields.Names.AddRange(saved.ViewFields.Names);
                RowLimit = saved.RowLimit;
            }
        }

        public string Title { get; private set; }

        public SPViewFieldCollection ViewFields { get; private set; }

        public uint RowLimit { get; set; }

        public void Update()
        {
            saved.ViewFields.Names.Clear();
            saved.ViewFields.Names.AddRange(ViewFields.Names);
            saved.RowLimit = RowLimit;
        }
    }

    /// <summary>The internal names of a view's fields.</summary>
    public class SPViewFieldCollection : IEnumerable
    {
        internal readonly List<string> Names = new List<string>();

        public void Add(SPField field)
        {
            Names.Add(field.InternalName);
        }

        public IEnumerator GetEnumerator()
        {
            return Names.GetEnumerator();
        }
    }

    public class SPListItemCollection : IEnumerable
    {
        private readonly List<SPListItem> items;

        internal SPListItemCollection(List<SPListItem> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class SPListItem
    {
        private readonly SPList list;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal SPListItem(SPList list)
        {
            this.list = list;
        }

        public int ID { get; internal set; }

        /// <summary>A field's value by its display name, or by its internal name.</summary>
        public object this[string fieldName]
        {
            // A name that matches no column is read or stored here as given, where SharePoint
            // throws ArgumentException for a field the list does not have.
            get
            {
                object value;
                values.TryGetValue(DisplayName(fieldName), out value);
                return value;
            }
            set
            {
                values[DisplayName(fieldName)] = value;
            }
        }

        /// <summary>Saves the item; the first save gives it its ID and its Created date.</summary>
        public void Update()
        {
            // Only the first Update does anything here, because the item's values live in this
            // object. Only Created is filled, where SharePoint also sets Modified and the author
            // columns.
            if (ID == 0)
            {
                values["Created"] = DateTime.Now;
                list.Keep(this);
            }
        }

        private string DisplayName(string fieldName)
        {
            SPField field = list.Fields.Find(fieldName);
            return field == null ? fieldName : field.Title;
        }
    }

    public class SPFolder
    {
        internal SPFolder(string serverRelativeUrl)
        {
            ServerRelativeUrl = serverRelativeUrl;
            Files = new SPFileCollection(this);
        }

        public string ServerRelativeUrl { get; private set; }

        public SPFileCollection Files { get; private set; }
    }

    public class SPFileCollection : IEnumerable
    {
        private readonly SPFolder folder;
        private readonly List<SPFile> files = new List<SPFile>();

        internal SPFileCollection(SPFolder folder)
        {
            this.folder = folder;
        }

        public SPFile Add(string urlOfFile, byte[] file, bool overwrite)
        {
            SPFile added = new SPFile(folder.ServerRelativeUrl + "/" + urlOfFile, file);
            lock (files)
            {
                int index = files.FindIndex(f => f.ServerRelativeUrl == added.ServerRelativeUrl);
                if (index < 0)
                {
                    files.Add(added);
                }
                else if (overwrite)
                {
                    files[index] = added;
                }
                else
                {
                    throw new InvalidOperationException("A file with the name " + added.ServerRelativeUrl + " already exists.");
                }
            }
            return added;
        }

        public IEnumerator GetEnumerator()
        {
            lock (files)
            {
                return files.ToArray().GetEnumerator();
            }
        }
    }

    public class SPFile
    {
        private readonly byte[] content;

        internal SPFile(string serverRelativeUrl, byte[] content)
        {
            ServerRelativeUrl = serverRelativeUrl;
            this.content = content;
        }

        public string ServerRelativeUrl { get; private set; }

        public bool Exists
        {
            get { return content != null; }
        }

        public byte[] OpenBinary()
        {
            return content;
        }
    }
}
