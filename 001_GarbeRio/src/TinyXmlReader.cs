/// <summary>
/// Steps through the tags of an XML string one at a time. Attributes are not read, entities are
/// not decoded, and declarations, comments and self-closing tags are passed over as closing tags.
/// </summary>
public class TinyXmlReader
{
	private string xmlString;
	private int index = 0;

	public string tagName = string.Empty;
	public bool isOpeningTag = false;
	public string content = string.Empty;

	public TinyXmlReader(string newXmlString)
	{
		xmlString = newXmlString;
	}

	/// <summary>
	/// Moves to the next tag. For an opening tag, content is the raw text up to the next '<'.
	/// Returns false at the end of the string.
	/// </summary>
	public bool Read()
	{
		int start = xmlString.IndexOf('<', index);
		if (start == -1)
		{
			return false;
		}

		int end = xmlString.IndexOf('>', start);
		if (end == -1)
		{
			return false;
		}
		index = end + 1;

		string tag = xmlString.Substring(start + 1, end - start - 1);
		// <?xml ...?>, <!-- ... --> and <tag/> hold no content, so they count as closing tags.
		isOpeningTag = !(tag.StartsWith("/") || tag.StartsWith("?") || tag.StartsWith("!") || tag.EndsWith("/"));
		tagName = tag.Trim('/', '?', '!').Split(' ', '\t', '\r', '\n')[0];

		content = string.Empty;
		if (isOpeningTag)
		{
			int next = xmlString.IndexOf('<', index);
			content = xmlString.Substring(index, (next == -1 ? xmlString.Length : next) - index);
		}

		return true;
	}

	/// <summary>
	/// Moves to the next tag, returning false at &lt;/endingTag&gt; or at the end of the string.
	/// </summary>
	public bool Read(string endingTag)
	{
		if (!Read())
		{
			return false;
		}

		return isOpeningTag || tagName != endingTag;
	}
}
