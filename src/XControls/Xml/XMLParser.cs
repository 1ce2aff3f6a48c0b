namespace XControls.Xml
{
	/// <summary>
	/// Parses an XML text; MainNode is its root element.
	/// </summary>
	public class XMLParser
	{
		public XMLParser()
		{
			MainNode = new XmlParserNode(string.Empty);
		}

		public XMLParser(string xml)
		{
			Load(xml);
		}

		/// <summary>
		/// Root element; an empty node (Name "") when the text is empty or not XML.
		/// </summary>
		public XmlParserNode MainNode { get; private set; }

		/// <summary>
		/// First child of the root with this name, ignoring case; null if none.
		/// </summary>
		public XmlParserNode this[string name]
		{
			get
			{
				return MainNode[name];
			}
		}

		public void Load(string xml)
		{
			MainNode = new XmlParserNode(xml);
		}
	}
}
