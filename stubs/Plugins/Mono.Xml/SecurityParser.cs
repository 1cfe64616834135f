// Stands in for Mono's Mono.Xml.SecurityParser (from Unity's mscorlib): reads an XML text into a System.Security.SecurityElement tree; comments become "#comment" children.
using System.IO;
using System.Security;
using System.Xml;

namespace Mono.Xml
{
	public class SecurityParser
	{
		private SecurityElement mRoot;

		public void LoadXml(string xml)
		{
			mRoot = null;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreWhitespace = true;
			settings.DtdProcessing = DtdProcessing.Ignore;
			System.Collections.Generic.Stack<SecurityElement> open = new System.Collections.Generic.Stack<SecurityElement>();
			using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							SecurityElement element = new SecurityElement(reader.Name);
							bool isEmpty = reader.IsEmptyElement;
							while (reader.MoveToNextAttribute())
								element.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
							Add(open, element);
							if (!isEmpty)
								open.Push(element);
							break;
						case XmlNodeType.EndElement:
							open.Pop();
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
							if (open.Count > 0)
								open.Peek().Text = open.Peek().Text + SecurityElement.Escape(reader.Value);
							break;
						case XmlNodeType.Comment:
							if (open.Count > 0)
								open.Peek().AddChild(new SecurityElement("#comment", SecurityElement.Escape(reader.Value)));
							break;
					}
				}
			}
		}

		public SecurityElement ToXml()
		{
			return mRoot;
		}

		private void Add(System.Collections.Generic.Stack<SecurityElement> open, SecurityElement element)
		{
			if (open.Count > 0)
				open.Peek().AddChild(element);
			else if (mRoot == null)
				mRoot = element;
		}
	}
}
