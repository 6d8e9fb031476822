/*
 * Reads and writes XML files under Application.persistentDataPath through one shared XmlSerializer
 * built for UserPurchases, which uses this class to load and save its static Values instance.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;


public class Serializer<T>
{
    private static XmlSerializer serializer = new XmlSerializer(typeof(UserPurchases));
    private static XmlWriter xmlWriter;
    private static StreamReader streamReader;

    public static T Deserialize(String filePath)
    {
        streamReader = new StreamReader(Application.persistentDataPath + "/" + filePath);
        T instance;
        try
        {
            instance = (T)serializer.Deserialize(streamReader);
        }
        finally
        {
            // Closing in finally releases the file even when the XML is unreadable; the exception
            // still reaches the caller, where UserPurchases.Load falls back to starting values.
            streamReader.Close();
        }
        return instance;
    }

    public static void Serialize(String filePath, T instance)
    {
        xmlWriter = XmlWriter.Create(Application.persistentDataPath + "/" + filePath);
        serializer.Serialize(xmlWriter, instance);
        xmlWriter.Close();
    }
}
