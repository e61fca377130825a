/*
 * A whole save: a format version and the Root object. It is written as JSON text
 * ({"Version": n, "Root": {...}}): whole numbers are ints, numbers with a point are floats, so
 * each value reads back with the type it was saved with. Load gives null when the file is
 * missing or unreadable.
 */
using System;
using System.IO;
using System.Globalization;
using LitJson;
using UnityEngine;

public class SaveDocument
{
    /// <summary>
    /// Starts as an empty SaveObject, so a new document saves as {"Version": 0, "Root": {}}; Parse
    /// swaps in the parsed tree.
    /// </summary>
    private SaveObject _root = new SaveObject();
    /// <summary>
    /// Stays 0 when the parsed text has no whole-number Version.
    /// </summary>
    private int _version;

    public SaveObject Root
    {
        get { return _root; }
    }

    public int Version
    {
        get { return _version; }
        set { _version = value; }
    }

    /// <summary>
    /// Writes the text to path + ".tmp" first and only then copies it over the target, so if
    /// writing the text throws, the existing save at path is untouched; any exception is logged and
    /// gives false.
    /// </summary>
    public bool Save(string path)
    {
        try
        {
            // GetDirectoryName gives an empty string for a bare file name, in which case there is
            // no folder to create.
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, ToText());
            // Overwrite is true, so an existing save is replaced.
            File.Copy(tmp, path, true);
            File.Delete(tmp);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Save failed: " + path + " " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// A missing file gives null without a log entry; a read or parse exception is logged and gives
    /// null, and Parse itself gives null for well-formed text without a Root object.
    /// </summary>
    public static SaveDocument Load(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        try
        {
            // Throws into the catch when the text is not valid JSON.
            return Parse(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            Debug.LogError("Load failed: " + path + " " + e.Message);
            return null;
        }
    }

    public string ToText()
    {
        JsonWriter writer = new JsonWriter();
        writer.PrettyPrint = true;
        writer.WriteObjectStart();
        writer.WritePropertyName("Version");
        writer.Write(_version);
        writer.WritePropertyName("Root");
        WriteValue(writer, _root);
        writer.WriteObjectEnd();
        return writer.ToString();
    }

    /// <summary>
    /// The first Read moves onto the opening token, and ReadValue builds the whole tree from there.
    /// For "{\"Version\":3,\"Root\":{}}" this gives version 3 and an empty Root; for "[1]" the top
    /// value is a SaveArray, the cast gives null and so does Parse.
    /// </summary>
    public static SaveDocument Parse(string text)
    {
        JsonReader reader = new JsonReader(text);
        reader.Read();
        SaveObject top = ReadValue(reader) as SaveObject;
        if (top == null || !(top["Root"] is SaveObject))
        {
            return null;
        }
        SaveDocument document = new SaveDocument();
        document._root = (SaveObject)top["Root"];
        // A Version of 3.0 reads back as a float and a very large one as a long, so both are
        // skipped and the version stays 0.
        if (top["Version"] is int)
        {
            document._version = (int)top["Version"];
        }
        return document;
    }

    /// <summary>
    /// Picks the writer call by runtime type. Floats are widened to double because the writer has
    /// no float overload. Types not listed fall through to their invariant-culture text.
    /// </summary>
    private static void WriteValue(JsonWriter writer, object value)
    {
        if (value == null) writer.Write((string)null);
        else if (value is string) writer.Write((string)value);
        else if (value is bool) writer.Write((bool)value);
        else if (value is int) writer.Write((int)value);
        else if (value is long) writer.Write((long)value);
        else if (value is float) writer.Write((double)(float)value);
        else if (value is double) writer.Write((double)value);
        else if (value is SaveObject)
        {
            writer.WriteObjectStart();
            // Properties come out in the order the SaveObject's dictionary enumerates them.
            foreach (var pair in ((SaveObject)value).Values)
            {
                writer.WritePropertyName(pair.Key);
                WriteValue(writer, pair.Value);
            }
            writer.WriteObjectEnd();
        }
        else if (value is SaveArray)
        {
            writer.WriteArrayStart();
            foreach (object item in (SaveArray)value)
            {
                WriteValue(writer, item);
            }
            writer.WriteArrayEnd();
        }
        else writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Reads the value at the reader's current token, leaving the reader on its last token.
    /// </summary>
    private static object ReadValue(JsonReader reader)
    {
        // Each case returns with the reader on the value's last token, so the caller's next Read
        // lands on the following property name, element or closing token.
        switch (reader.Token)
        {
            case JsonToken.ObjectStart:
                SaveObject obj = new SaveObject();
                while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
                {
                    // On a PropertyName token the reader's Value is the name; the next Read moves
                    // to the value's first token.
                    string name = (string)reader.Value;
                    reader.Read();
                    obj[name] = ReadValue(reader);
                }
                return obj;
            case JsonToken.ArrayStart:
                SaveArray array = new SaveArray();
                while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
                {
                    array.Add(ReadValue(reader));
                }
                return array;
            case JsonToken.Double:
                // Numbers with a point are narrowed to float, matching what WriteValue wrote for
                // floats; a saved double comes back as a float.
                return (float)(double)reader.Value;
            case JsonToken.Null:
                return null;
            default:
                // Int, Long, String and Boolean tokens keep the reader's value as int, long,
                // string or bool.
                return reader.Value;
        }
    }
}
