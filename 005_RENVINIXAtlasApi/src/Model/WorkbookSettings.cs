/*
 * A serializable settings entry made of an Id and a string-to-string SerializableDictionary, which
 * the constructor creates empty.
 */
using System;
using RENVINIX.Atlas.Api.Data.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    [Serializable]
    public class WorkbookSettings
    {
        public WorkbookSettings()
        {
            Values = new SerializableDictionary<string, string>();
        }

        public string Id { get; set; }

        public SerializableDictionary<string,string>  Values { get; set; }
    }
}
