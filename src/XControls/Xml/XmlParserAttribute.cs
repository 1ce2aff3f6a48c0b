namespace XControls.Xml
{
    /// <summary>
    /// Attribute of a node
    /// </summary>
    public class XmlParserAttribute
    {
        /// <summary>
        /// Owning node, set by XmlParserAttributeCollection.Add
        /// </summary>
        internal XmlParserNode parent;

        /// <summary>
        /// New attribute
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public XmlParserAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Attribute name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Attribute value, entities decoded
        /// </summary>
        public string Value { get; private set; }
    }
}
