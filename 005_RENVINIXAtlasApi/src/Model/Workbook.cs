/*
 * A serializable workbook model holding pages, page groups, tool windows, colour bars, sections,
 * x-axis mappings and composite session container models. The constructor and OnDeserialization
 * both ensure these lists are not null. Deserialization also clears listed transient state flags
 * and FilePath, so Validate fails until a path is assigned again. Only the
 * CompositeSessionContainerModels reference is read and written under a lock.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Serialization;
using RENVINIX.Atlas.Api.Properties;

namespace RENVINIX.Atlas.Api.Model
{
    [Serializable]
    [XmlInclude(typeof (Core.AtlasColor))]
    public class Workbook : DisplayContainer, IWorkbook
    {
        [XmlArray("ColorBars")]
        [XmlArrayItem(typeof (ColorBarModel))]
        public List<ColorBarModel> ColorBars { get; set; }

        /// <summary>
        /// Not readonly because OnDeserialization replaces it. The lock guards only getting and
        /// setting the list reference, not changes to the list's contents.
        /// </summary>
        private object compositeSessionContainerModelsLock = new object();
        private List<CompositeSessionContainerModel> compositeSessionContainerModels;
        [XmlArray("CompositeSessionContainerModels")]
        [XmlArrayItem(typeof(CompositeSessionContainerModel))]
        public List<CompositeSessionContainerModel> CompositeSessionContainerModels
        {
            get
            {
                lock(compositeSessionContainerModelsLock)
                {
                    return compositeSessionContainerModels;
                }
            }
            set
            {
                lock(compositeSessionContainerModelsLock)
                {
                    compositeSessionContainerModels = value;
                }
            }
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; set; }

        public string Filename { get; set; }

        /// <summary>
        /// Not written to XML, unlike Filename.
        /// </summary>
        [XmlIgnore]
        public string FilePath { get; set; }

        public string GlobalXAxisMappingName { get; set; }

        [XmlArray("PageGroups")]
        [XmlArrayItem(typeof (PageGroup))]
        public List<PageGroup> PageGroups { get; set; }

        public SerializableDictionary<string, WorkbookSection> Sections { get; set; }
        
        [XmlArray("Pages")]
        [XmlArrayItem(typeof (Page))]
        public List<Page> Pages { get; set; }

        /// <summary>
        /// Not written to XML, and flags are partly cleared on deserialization.
        /// </summary>
        [XmlIgnore]
        public WorkbookState State { get; set; }

        [XmlArray("ToolWindows")]
        [XmlArrayItem(typeof (ToolWindow))]
        public List<ToolWindow> ToolWindows { get; set; }

        [XmlArray("XAxisMappings")]
        [XmlArrayItem(typeof (XAxisMapping))]
        public List<XAxisMapping> XAxisMappings { get; set; }

        public Workbook()
        {
            Pages = new List<Page>();
            PageGroups = new List<PageGroup>();
            ToolWindows = new List<ToolWindow>();
            Sections = new SerializableDictionary<string, WorkbookSection>();
            ColorBars = new List<ColorBarModel>();
            // Sets the backing field directly, without taking the lock.
            compositeSessionContainerModels = new List<CompositeSessionContainerModel>();
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // Ensures a non-null lock object even when the instance was created without running
            // field initializers.
            compositeSessionContainerModelsLock = new object();

            if (Pages == null)
            {
                Pages = new List<Page>();
            }
            if (PageGroups == null)
            {
                PageGroups = new List<PageGroup>();
            }
            if (ToolWindows == null)
            {
                ToolWindows = new List<ToolWindow>();
            }
            if (ColorBars == null)
            {
                // Unlike the other lists, a missing ColorBars list is restored with one
                // default-named bar, while a new Workbook starts with none.
                ColorBars = new List<ColorBarModel>() { new ColorBarModel(Resources.DefaultColorBarName) };
            }
            if (compositeSessionContainerModels == null)
            {
                compositeSessionContainerModels = new List<CompositeSessionContainerModel>();
            }

            // Clean the state.
            State &= ~WorkbookState.Dirty;
            // Each line clears one flag, and any WorkbookState bits not listed here keep their
            // loaded value.
            State &= ~WorkbookState.EditMode;
            State &= ~WorkbookState.Editing;
            State &= ~WorkbookState.PeakPrt;
            State &= ~WorkbookState.PeakStl;
            State &= ~WorkbookState.Printing;
            State &= ~WorkbookState.Standalone;
            State &= ~WorkbookState.Streaming;
            State &= ~WorkbookState.Unsaved;

            // With FilePath empty, Validate returns false until a path is set.
            FilePath = string.Empty;
        }

        protected override bool Validate()
        {
            // Both the path and the file name must be non-empty.
            return (!string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(Filename));
        }
    }
}
