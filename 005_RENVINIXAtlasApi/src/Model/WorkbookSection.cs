/*
 * A serializable named section holding a list of WorkbookSettings. The constructor creates the
 * list empty, so Settings is non-null on new instances.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENVINIX.Atlas.Api.Model
{
    [Serializable]
    [XmlInclude(typeof (WorkbookSettings))]
    public class WorkbookSection
    {
        public string Name { get; set; }

        [XmlArray("Settings")]
        [XmlArrayItem(typeof (WorkbookSettings))]
        public List<WorkbookSettings> Settings { get; set; }

        public WorkbookSection()
        {
            Settings = new List<WorkbookSettings>();
        }
    }
}
