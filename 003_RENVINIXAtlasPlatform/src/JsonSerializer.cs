/*
 * Wraps one Newtonsoft serializer with default settings to convert objects to and from JSON
 * strings. The Try variants turn any exception into a false result with a null output instead of
 * throwing.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace RENVINIX.Atlas.Platform;

public class JsonSerializer
{
    private readonly Newtonsoft.Json.JsonSerializer serializer;

    public JsonSerializer()
    {
        serializer = new Newtonsoft.Json.JsonSerializer();
    }

    public T Deserialize<T>(string s)
    {
        var reader = new StringReader(s);
        return (T) serializer.Deserialize(reader, typeof(T));
    }

    public string Serialize<T>(T obj)
    {
        var writer = new StringWriter();
        serializer.Serialize(writer, obj);
        return writer.ToString();
    }

    /// <summary>
    /// The class constraint is what allows a failed attempt to set the output to null.
    /// </summary>
    public bool TryDeserialize<T>(string s, out T outObj) where T : class
    {
        try
        {
            outObj = Deserialize<T>(s);
            return true;
        }
        catch (Exception)
        {
            outObj = null;
            return false;
        }
    }

    /// <summary>
    /// Any exception thrown while writing the object comes back as false with a null string.
    /// </summary>
    public bool TrySerialize<T>(T obj, out string outStr)
    {
        try
        {
            outStr = Serialize(obj);
            return true;
        }
        catch (Exception)
        {
            outStr = null;
            return false;
        }
    }
}
