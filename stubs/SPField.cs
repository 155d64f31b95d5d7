// Stand-in for SharePoint, the host program, which can't be had here: list columns and their
// custom properties, kept in memory. Not SharePoint.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public class SPField
    {
        private readonly Hashtable customProperties = new Hashtable();

        public SPField(SPFieldCollection fields, string fieldName)
        {
            Title = fieldName;
        }

        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            Title = displayName;
        }

        public string Title { get; private set; }

        /// <summary>The display name with what XML names can't hold escaped, as "Image_x0020_URL".</summary>
        public string InternalName
        {
            get { return XmlConvert.EncodeName(Title); }
        }

        /// <summary>The control that edits this column's value in a form; none for a plain column here.</summary>
        public virtual BaseFieldControl FieldRenderingControl
        {
            get { return null; }
        }

        public object GetCustomProperty(string propertyName)
        {
            return customProperties[propertyName];
        }

        public void SetCustomProperty(string propertyName, object propertyValue)
        {
            customProperties[propertyName] = propertyValue;
        }

        // The column is kept as this object, so what is set on it is already saved.
        public virtual void Update()
        {
        }
    }

    public class SPFieldText : SPField
    {
        public SPFieldText(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
        {
        }

        public SPFieldText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
        }
    }

    public class SPFieldCollection : IEnumerable
    {
        private readonly List<SPField> fields = new List<SPField>();

        public string Add(SPField field)
        {
            fields.Add(field);
            return field.InternalName;
        }

        /// <summary>A column by its display name or its internal name.</summary>
        public SPField GetField(string strName)
        {
            SPField field = Find(strName);
            if (field == null)
            {
                throw new ArgumentException("Value does not fall within the expected range.");
            }
            return field;
        }

        public IEnumerator GetEnumerator()
        {
            return fields.GetEnumerator();
        }

        internal SPField Find(string name)
        {
            return fields.Find(f => string.Equals(f.Title, name, StringComparison.OrdinalIgnoreCase) || f.InternalName == name);
        }
    }
}
