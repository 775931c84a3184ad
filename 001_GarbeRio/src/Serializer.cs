/*
 * Converts between UTF-8 byte arrays and strings with UTF8Encoding, decoding the whole array or
 * encoding the whole string; both helpers are private.
 */
using UnityEngine;
using System.Text; 
using System.Xml.Serialization;

public static class Serializer {

	private static string UTF8ByteArrayToString(byte[] characters) {
		
		
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters, 0, characters.Length);
		
		return (constructedString);
	}
	
	private static byte[] StringToUTF8ByteArray(string pXmlString) {
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(pXmlString);
		return byteArray;
	}
	
}
