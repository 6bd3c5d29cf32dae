/*
 * Stores game state in Unity's PlayerPrefs as XML strings, one per key. SerializableDictionary
 * adds XML support to a Dictionary by writing each entry as item, key and value elements, with one
 * XmlSerializer for the key type and one for the value type. StateStorage serializes any object
 * with XmlSerializer into a string under a key and reads it back the same way.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using System.Xml.Schema;
using System.Runtime.Serialization;
[XmlRoot("dictionary")]
public class SerializableDictionary<TKey, TValue>
  : Dictionary<TKey, TValue>, IXmlSerializable
{
    #region Constructors

    public SerializableDictionary()
    {
    }

    public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
      : base(dictionary)
    {
    }

    public SerializableDictionary(IEqualityComparer<TKey> comparer)
      : base(comparer)
    {
    }

    public SerializableDictionary(int capacity)
      : base(capacity)
    {
    }

    public SerializableDictionary(int capacity, IEqualityComparer<TKey> comparer)
      : base(capacity, comparer)
    {
    }

    #endregion
    #region Protected Constructors
    /// <summary>
    /// This constructor lets the base Dictionary restore itself during binary serialization.
    /// </summary>
    protected SerializableDictionary(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
    #endregion

    #region ISerializable Members
    public XmlSchema GetSchema()
    {
        // Returning null is the usual answer for IXmlSerializable types that do not publish a
        // schema.
        return null;
    }

    /// <summary>
    /// 重写XmlSerializer方法
    /// </summary>
    /// <param name="reader"></param>
    public void ReadXml(XmlReader reader)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
        bool wasEmpty = reader.IsEmptyElement;
        // An empty element such as <dictionary/> is read past and leaves the dictionary unchanged.
        if (!reader.Read() || wasEmpty)
            return;
        while (reader.NodeType != XmlNodeType.EndElement)
        {
            // Each entry must appear as item, key and value in exactly that order, or
            // ReadStartElement throws.
            reader.ReadStartElement("item");
            reader.ReadStartElement("key");
            TKey key = (TKey)keySerializer.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadStartElement("value");
            TValue value = (TValue)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadEndElement();
            // Add throws when the XML holds the same key twice.
            this.Add(key, value);
            // Skips whitespace so the loop's check sees the next item or the closing tag.
            reader.MoveToContent();
        }
        // Consumes the dictionary's own closing tag.
        reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
        // Only the items are written, since the caller has already opened the root element; an
        // entry with string key "hp" and int value 10 becomes
        // <item><key><string>hp</string></key><value><int>10</int></value></item>.
        foreach (TKey key in this.Keys)
        {
            writer.WriteStartElement("item");
            writer.WriteStartElement("key");
            keySerializer.Serialize(writer, key);
            writer.WriteEndElement();
            writer.WriteStartElement("value");
            TValue value = this[key];
            valueSerializer.Serialize(writer, value);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
    #endregion
}

public class StateStorage
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static T LoadData<T>(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringReader reader = new StringReader(PlayerPrefs.GetString(key));
            return (T)serializer.Deserialize(reader);
        }
        // A missing key gives default(T): null for reference types and 0 for numbers.
        return default(T);
    }
    //保存用户建筑物
    public static void SaveData<T>(string key, T source)
    {
        XmlSerializer xsSrc = new XmlSerializer(typeof(T));
        StringWriter sWriter = new StringWriter();
        xsSrc.Serialize(sWriter, source);

        // The whole object is stored as one XML string, replacing any earlier value under the same
        // key.
        PlayerPrefs.SetString(key, sWriter.ToString());
    }

    public static void ClearData(string key)
    {
        PlayerPrefs.DeleteKey(key);

    }
}
