/*
 * Checks strings against fixed formats using anchored regular expressions, building a new Regex on
 * every call and reporting only whether it matched. A null argument throws.
 */
using System;
using System.Text.RegularExpressions;

public static class Validation
{
	public static bool _RegexValidation(string pattern, string stringToTest, RegexOptions options)
	{
		Regex regex = new Regex(pattern, options);	
		Match match = regex.Match(stringToTest);
		return (match.Success);
	}
	
	public static bool _RegexIgnoreCase(string pattern, string stringToTest)
	{
		return _RegexValidation(pattern, stringToTest, RegexOptions.IgnoreCase);
	}
		
	public static bool _EmailFormat(string stringToTest)
	{
		// The local part is a quoted string or a run of allowed characters in which dots may not
		// lead, trail or repeat. The domain must start and end with a letter or digit and end in a
		// dot followed by letters.
		string pattern	=	@"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|" +
							@"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)" +
							@"@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
        
		return _RegexIgnoreCase(pattern, stringToTest);
	}
	
	public static bool _UserNameFormat(string stringToTest)
	{
		if (stringToTest.Length > 16)
		{
			return false;	
		}
		
		return _UserNameFormatValidCharacters(stringToTest);
	}
	
	//Letters, numbers, commas, periods, and backslash are valid.
	public static bool _UserNameFormatValidCharacters(string stringToTest)
	{
		string pattern		=	@"^[A-Za-z0-9\\.,]+$";
		return _RegexIgnoreCase(pattern, stringToTest);
	}
	
	public static bool _ReferralCodeFormat(string stringToTest)
	{
		if (stringToTest.Length != 7)
		{
			return false;	
		}
		
		//alphanumeric
		string pattern		=	@"^[A-HJ-NP-Z2-9]+$";
		return _RegexValidation(pattern, stringToTest, RegexOptions.None);
	}
	
	public static string ValidateUrl(string url)
	{
		Uri uri;
	 	
		if (url.Contains("http://") && Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri)) 
	 		return url; 
	 	return null;
	}
}
