using System.Collections.Generic;

namespace XControls.Xml
{
    /// <summary>
    /// Attribute collection
    /// </summary>
    public class XmlParserAttributeCollection : List<XmlParserAttribute>
    {
        /// <summary>
        /// New empty
        /// </summary>
        public XmlParserAttributeCollection()
        {
        }

        /// <summary>
        /// New with collection
        /// </summary>
        /// <param name="collection"></param>
        public XmlParserAttributeCollection(IEnumerable<XmlParserAttribute> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// New with number
        /// </summary>
        /// <param name="capacity"></param>
        public XmlParserAttributeCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Attribute by name indexer
        /// </summary>
        public XmlParserAttribute this[string name]
        {
            get
            {
                // Lookup by name alone ignores case.
                return this[name, false];
            }
        }

        /// <summary>
        /// Attribute by name indexer
        /// </summary>
        public XmlParserAttribute this[string name, bool caseSensitive]
        {
            get
            {
                // This is a linear scan that returns the first match in list order, so a later
                // attribute with the same name is never returned; it returns null when nothing
                // matches.
                for (int i = 0; i < Count; i++)
                {
                    if (caseSensitive)
                    {
                        if (this[i].Name == name)
                            return this[i];
                    }
                    else
                    {
                        // Both sides are lowercased with the current culture before comparing.
                        if (this[i].Name.ToLower() == name.ToLower())
                            return this[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Disabled
        /// </summary>
        /// <param name="node"></param>
        [System.Obsolete("Use Add(parent, node)", true)]
        public new void Add(XmlParserAttribute node)
        {
        }

        /// <summary>
        /// Add new node
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="attr"></param>
        public void Add(XmlParserNode parent, XmlParserAttribute attr)
        {
            // The parent is set before the attribute is stored, so every attribute in the list
            // refers to its owning node.
            attr.parent = parent;
            base.Add(attr);
        }
    }
}
