/*
 * Holds parser nodes in a list that can be searched by name and that sets a node's parent when the
 * node is added. The string indexer uses the two-argument indexer with case ignored. Both indexers
 * return null for an empty list or when no name matches. Calling the single-argument Add is a
 * compile error, which steers callers to Add(parent, node).
 */
namespace XControls.Xml
{
	using System;
	using System.Collections.Generic;

	public class XmlParserNodeCollection : List<XmlParserNode>
	{
		public XmlParserNodeCollection(IEnumerable<XmlParserNode> collection)
			: base(collection)
		{
		}

		public XmlParserNodeCollection()
		{
		}

		public XmlParserNodeCollection(int capacity)
			: base(capacity)
		{
		}

		public XmlParserNode this[string name]
		{
			get
			{
				if (this.Count == 0)
				{
					return null;
				}

				return this[name, false];
			}
		}

		/// <summary>
		/// When caseSensitive is true the name must match exactly, else case is ignored; the first
		/// match wins and null means none.
		/// </summary>
		public XmlParserNode this[string name, bool caseSensitive]
		{
			get
			{
				if (this.Count == 0)
				{
					return null;
				}

				if (caseSensitive)
				{
					for (int i = 0; i < base.Count; i++)
					{
						if (base[i].Name == name)
						{
							return base[i];
						}
					}
				}
				else
				{
					for (int i = 0; i < base.Count; i++)
					{
						// Ordinal comparison ignoring case, so culture rules do not affect
						// matches.
						if (base[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase))
						{
							return base[i];
						}
					}
				}

				return null;
			}
		}

		[Obsolete("Use 'Add(XmlParserNode parent, XmlParserNode node)'", true)]
		public new void Add(XmlParserNode node)
		{
			// Do nothing.
		}

		public void Add(XmlParserNode parent, XmlParserNode node)
		{
			node.parent = parent;
			base.Add(node);
		}
	}
}
