namespace XControls.Xml
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Security;
	using System.Text;
	using System.Xml;

	/// <summary>
	/// An element: its name, attributes, child elements and text. Comments and the prolog are
	/// skipped.
	/// </summary>
	public class XmlParserNode : IEnumerable<XmlParserNode>
	{
		/// <summary>
		/// Set by XmlParserNodeCollection.Add.
		/// </summary>
		internal XmlParserNode parent;

		private XmlParserNode()
		{
			Name = string.Empty;
			InnerText = string.Empty;
			Attributes = new XmlParserAttributeCollection();
			ChildNodes = new XmlParserNodeCollection();
		}

		/// <summary>
		/// Parses the text; this node becomes its root element, or stays empty (Name "") when the
		/// text is empty or not XML.
		/// </summary>
		public XmlParserNode(string xml)
			: this()
		{
			if (string.IsNullOrEmpty(xml))
			{
				return;
			}

			XmlDocument document = new XmlDocument();
			try
			{
				document.LoadXml(xml);
			}
			catch (XmlException)
			{
				return;
			}

			Fill(document.DocumentElement);
		}

		public string Name { get; private set; }

		/// <summary>
		/// Text of the element and its descendants, entities decoded; never null.
		/// </summary>
		public string InnerText { get; private set; }

		public XmlParserAttributeCollection Attributes { get; private set; }

		/// <summary>
		/// Child elements only.
		/// </summary>
		public XmlParserNodeCollection ChildNodes { get; private set; }

		public XmlParserNode Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// First child with this name, ignoring case; null if none.
		/// </summary>
		public XmlParserNode this[string name]
		{
			get
			{
				return ChildNodes[name];
			}
		}

		public XmlParserNode this[int index]
		{
			get
			{
				return ChildNodes[index];
			}
		}

		/// <summary>
		/// Value of this node's attribute; null if absent.
		/// </summary>
		public string GetValue(string attribute)
		{
			XmlParserAttribute attr = Attributes[attribute];
			return attr == null ? null : attr.Value;
		}

		/// <summary>
		/// This node's attribute parsed as T; default(T) if absent or not parsable.
		/// </summary>
		public T GetValue<T>(string attribute)
		{
			return Parse<T>(GetValue(attribute));
		}

		/// <summary>
		/// Attribute of the named child parsed as T; default(T) if either is absent.
		/// </summary>
		public T GetValue<T>(string child, string attribute)
		{
			XmlParserNode node = this[child];
			return node == null ? default(T) : node.GetValue<T>(attribute);
		}

		/// <summary>
		/// Text of the named child; null if absent.
		/// </summary>
		public string GetInnerTextValue(string child)
		{
			XmlParserNode node = this[child];
			return node == null ? null : node.InnerText;
		}

		/// <summary>
		/// Text of the named child parsed as T; default(T) if absent or not parsable.
		/// </summary>
		public T GetInnerTextValue<T>(string child)
		{
			return Parse<T>(GetInnerTextValue(child));
		}

		/// <summary>
		/// This node's own text parsed as T.
		/// </summary>
		public T GetInnerTextValue<T>()
		{
			return Parse<T>(InnerText);
		}

		/// <summary>
		/// Follows a path of child names relative to this node, such as
		/// "Languages/Language[@Code='EN']"; a step may filter on one attribute. Returns the
		/// node itself, or null.
		/// </summary>
		public XmlParserNode SelectNode(string path)
		{
			XmlParserNode node = this;
			foreach (string step in path.Split('/'))
			{
				string name = step;
				string attribute = null;
				string value = null;
				int filter = step.IndexOf("[@", StringComparison.Ordinal);
				if (filter >= 0)
				{
					name = step.Substring(0, filter);
					string[] pair = step.Substring(filter + 2).TrimEnd(']').Split(new char[] { '=' }, 2);
					attribute = pair[0];
					value = pair[1].Trim('\'', '"');
				}

				XmlParserNode next = null;
				foreach (XmlParserNode child in node.ChildNodes)
				{
					if (child.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && (attribute == null || child.GetValue(attribute) == value))
					{
						next = child;
						break;
					}
				}

				if (next == null)
				{
					return null;
				}

				node = next;
			}

			return node;
		}

		public bool TrySelectNode(string path, out XmlParserNode node)
		{
			node = SelectNode(path);
			return node != null;
		}

		public override string ToString()
		{
			return ToString(true);
		}

		/// <summary>
		/// The node as XML: on one line when small, else indented.
		/// </summary>
		public string ToString(bool small)
		{
			StringBuilder builder = new StringBuilder();
			if (Name.Length > 0)
			{
				Write(builder, small, 0);
			}

			return builder.ToString();
		}

		public IEnumerator<XmlParserNode> GetEnumerator()
		{
			return ChildNodes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void Fill(XmlElement element)
		{
			Name = element.Name;
			InnerText = element.InnerText;
			foreach (XmlAttribute attribute in element.Attributes)
			{
				Attributes.Add(this, new XmlParserAttribute(attribute.Name, attribute.Value));
			}

			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
				{
					XmlParserNode node = new XmlParserNode();
					node.Fill((XmlElement)child);
					ChildNodes.Add(this, node);
				}
			}
		}

		private void Write(StringBuilder builder, bool small, int depth)
		{
			builder.Append('<').Append(Name);
			foreach (XmlParserAttribute attribute in Attributes)
			{
				builder.Append(' ').Append(attribute.Name).Append("=\"").Append(SecurityElement.Escape(attribute.Value)).Append('"');
			}

			builder.Append('>');
			if (ChildNodes.Count == 0)
			{
				builder.Append(SecurityElement.Escape(InnerText));
			}
			else
			{
				foreach (XmlParserNode child in ChildNodes)
				{
					if (!small)
					{
						builder.AppendLine().Append('\t', depth + 1);
					}

					child.Write(builder, small, depth + 1);
				}

				if (!small)
				{
					builder.AppendLine().Append('\t', depth);
				}
			}

			builder.Append("</").Append(Name).Append('>');
		}

		/// <summary>
		/// Parses int, float (invariant culture), bool (also 1/0), enums (name or number, any
		/// case) and strings; default(T) for null or a text that does not parse.
		/// </summary>
		private static T Parse<T>(string text)
		{
			if (text == null)
			{
				return default(T);
			}

			Type type = typeof(T);
			if (type == typeof(string))
			{
				return (T)(object)text;
			}

			text = text.Trim();
			try
			{
				if (type.IsEnum)
				{
					return (T)Enum.Parse(type, text, true);
				}

				if (type == typeof(bool) && (text == "1" || text == "0"))
				{
					return (T)(object)(text == "1");
				}

				return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return default(T);
			}
		}
	}
}
