using System;
using System.IO;
using System.Xml;

public class NewsXmlParser
{
	private NewsManager _manager;

	public NewsXmlParser(NewsManager sender)
	{
		_manager = sender;
	}
	
	public void Parse(string xml)
	{
		TextReader reader = new StringReader (xml);
		
		using (XmlReader xmlReader = XmlReader.Create(reader))
		{
			try
			{
				while (xmlReader.Read ())
				{
					switch (xmlReader.NodeType)
					{
					case XmlNodeType.Element:
						StartElement (xmlReader);
						break;
					case XmlNodeType.Text:
						break;
					case XmlNodeType.XmlDeclaration:
        				break;
					case XmlNodeType.ProcessingInstruction:
						break;
					case XmlNodeType.Comment:
						break;
					case XmlNodeType.EndElement:
						break;
					case XmlNodeType.EndEntity:
						break;
					}
				}
			}
			catch(Exception)
			{
			}
		}
	}
	
	private void StartElement(XmlReader reader)
	{
		if (reader.Name.Equals("n"))
		{
			News news = new News();

			Languages[] languages = (Languages[])Enum.GetValues(typeof(Languages));
			for(int l = 0; l < languages.Length; ++l)
			{
				string title = reader.GetAttribute("title_" + languages[l].ToString());
				string content = reader.GetAttribute ("content_" + languages[l].ToString());
				if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(content))
				{
					news.AddTitle(languages[l], title);
					news.AddContent(languages[l], content);
				}
			}

			news.Url = reader.GetAttribute("url");
			news.Image = reader.GetAttribute ("image");
			news.Date = Convert.ToDateTime(reader.GetAttribute("datetime"));

			_manager.AddNews (news);
		}
	}
}
