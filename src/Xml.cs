/*
 * Converts objects to and from XML strings with XmlSerializer, going through UTF-8 byte arrays.
 * Deserializing first cuts off any text after the closing root tag, then reads with DTDs
 * prohibited. Every failure is logged as a Unity warning and gives null or an empty string instead
 * of throwing.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

public class Xml
{

	/// <summary>
	/// A failed decode, such as a null array, is logged and gives an empty string.
	/// </summary>
	public static string UTF8ByteArrayToString(byte[] characters)
	{

		try {
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return (constructedString);
		} catch (System.Exception e) {
			Debug.LogWarning(e);
		}
		return (string.Empty);
	}
	
	public static byte[] StringToUTF8ByteArray(string pXmlString)
	{
		try {
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] byteArray = encoding.GetBytes(pXmlString);
			return byteArray;
		} catch (System.Exception e) {
			Debug.LogWarning(e);
		}
		return (null);
	}
	
	public static string SerializeObject(object pObject, Type t)
	{
		string XmlizedString = null;
		try {
			MemoryStream memoryStream = new MemoryStream();
			XmlSerializer xs = new XmlSerializer(t);
			XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
			xs.Serialize(xmlTextWriter, pObject);
			memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
			XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
		} catch (Exception ex) {
			Debug.LogWarning("Error XML Serialize : " + ex);
		}
		return (XmlizedString);
	}

	/// <summary>
	/// The type parameter is named Type, so typeof(Type) is the type argument, not System.Type.
	/// </summary>
	public static string SerializeObject<Type>(object pObject)
	{
		return SerializeObject(pObject, typeof(Type));
	}

	public static object DeserializeObject(string pXmlizedString, Type t)
	{
		object obj = null;

		try {
			// remove additonal string after target xml tag
			string rootTagName = "</" + t.ToString() + ">";
			int rootTagNameLen = rootTagName.Length;
			int tagNamePos = pXmlizedString.IndexOf(rootTagName);
			
			// For "<Save>..</Save>junk", the text is cut just after "</Save>". Nothing changes
			// when the tag is absent or already ends the string.
			if ((tagNamePos >= 0) && (pXmlizedString.Length>tagNamePos+rootTagNameLen))
			{
				pXmlizedString = pXmlizedString.Remove(tagNamePos+rootTagNameLen);
			}

			XmlSerializer xs = new XmlSerializer(t);
			MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
			XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// With DTDs prohibited and no resolver, no external entities or documents are fetched.
			readerSettings.DtdProcessing = DtdProcessing.Prohibit;
			readerSettings.XmlResolver = null;
			obj = xs.Deserialize(XmlReader.Create(memoryStream, readerSettings));
			
		} catch (Exception ex) {
			Debug.LogWarning("Error XML Deserialize : " + ex);
			Debug.LogWarning(pXmlizedString);
		}

		return obj;
	}

	public static object DeserializeObject<Type>(string pXmlizedString)
	{
		return DeserializeObject(pXmlizedString, typeof(Type));
	}

}
