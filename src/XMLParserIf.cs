using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// One attribute of an element, as GetAttributeList returns it.
/// </summary>
public class XMLAttribute
{
    public string name;
    public string value;

    public XMLAttribute(string inName, string inValue)
    {
        name = inName;
        value = inValue;
    }
}

/// <summary>
/// Reads attributes from parsed XML documents by element path ("ROOT", "EVENT/POPUP01"): the first
/// element anywhere that ends such a chain, searched in the order the documents were parsed.
/// Missing elements or attributes give 0, "" or an empty list.
/// </summary>
public class XMLParserIf
{
    List<XmlDocument> listDocument = new List<XmlDocument>();

    public void Parse(string inText)
    {
        if (string.IsNullOrEmpty(inText))
        {
            return;
        }

        try
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(inText.TrimStart('\uFEFF'));
            listDocument.Add(document);
        }
        catch (Exception e)
        {
            Debug.LogWarning("XMLParserIf.Parse - " + e.Message);
        }
    }

    public void ClearAll()
    {
        listDocument.Clear();
    }

    XmlElement FindElement(string inPath)
    {
        foreach (XmlDocument document in listDocument)
        {
            try
            {
                XmlElement element = document.SelectSingleNode("//" + inPath) as XmlElement;
                if (element != null)
                {
                    return element;
                }
            }
            catch (Exception)
            {
            }
        }
        return null;
    }

    public string GetAttributeSTRING(string inPath, string inAttribute)
    {
        XmlElement element = FindElement(inPath);
        return (element != null && element.HasAttribute(inAttribute)) ? element.GetAttribute(inAttribute) : string.Empty;
    }

    public int GetAttributeINT(string inPath, string inAttribute)
    {
        int result = 0;
        int.TryParse(GetAttributeSTRING(inPath, inAttribute).Trim(), out result);
        return result;
    }

    public List<XMLAttribute> GetAttributeList(string inPath)
    {
        List<XMLAttribute> result = new List<XMLAttribute>();
        XmlElement element = FindElement(inPath);
        if (element != null)
        {
            foreach (XmlAttribute attribute in element.Attributes)
            {
                result.Add(new XMLAttribute(attribute.Name, attribute.Value));
            }
        }
        return result;
    }
}
