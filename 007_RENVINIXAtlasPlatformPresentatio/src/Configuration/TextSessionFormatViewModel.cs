/*
 * Backs the text-session format options page. On start-up it registers defaults and reads
 * DataProviders.xml from the local application data folder, turning each DataProvider entry into
 * one row of an observable collection. Users add, edit and delete rows. The Apply and Delete
 * commands then rebuild the whole file from the collection, but only when no extension appears
 * twice. Tab strip side and tab overflow are read from the text session format configuration
 * service and written back to it on every assignment. Two input commands limit typed text to
 * digits and extension keys to letters, digits and Backspace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    internal sealed class TextSessionFormatViewModel : ConfigurationViewModelBase, ITextSessionFormatViewModel
    {
        internal static readonly string AtlasRootFolderName = @"DorroTor Applied Technologies\ATLAS 10";
        internal static readonly string DataProvidersFileName = "DataProviders.xml";
        /// <summary>
        /// UpdateDataProvidersFile builds its write path from this. SQLRaceAppDataPath builds the
        /// same folder for reading, so reads and writes use one file.
        /// </summary>
        internal static readonly string LocalApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// The path ends in a separator, so Path.Combine here and plain concatenation in
        /// UpdateDataProvidersFile both yield the same file path.
        /// </summary>
        internal static readonly string SQLRaceAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) , AtlasRootFolderName + @"\SQL Race\");
        internal static readonly string[] DefaultTimeFormatsList = { "DateTime", "Milliseconds", "Seconds", "Time" };

        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ITextSessionFormatConfigurationService textSessionFormatConfigurationService;

        private TextSessionAcceptedFileExtensions selectedTextSessionFileExtensionRow;
        private TabOverflowBehavior tabOverflowBehavior;
        private Side tabStripSide;

        /// <summary>
        /// Starts empty. InitialiseDefaults appends rows read from the file, and
        /// AddTextSessionFileExtensionRowCommand appends default rows.
        /// </summary>
        private ObservableCollection<TextSessionAcceptedFileExtensions> textSessionFileExtensionsCollection =
            new ObservableCollection<TextSessionAcceptedFileExtensions>();

        /// <summary>
        /// A copy of DefaultTimeFormatsList, so edits to this list leave the shared static array
        /// unchanged.
        /// </summary>
        private List<string> timeFormatsList = new List<string>(DefaultTimeFormatsList);
        /// <summary>
        /// Each command is created on first access and cached in these fields, so every later
        /// access returns the same instance.
        /// </summary>
        private DelegateCommand<object> deleteTextSessionFileExtensionRowCommand;
        private DelegateCommand<object> addTextSessionFileExtensionRowCommand;
        private DelegateCommand<object> applyChangesToDataProvidersFileCommand;
        private DelegateCommand<TextCompositionEventArgs> previewTextInputCommand;
        private DelegateCommand<KeyEventArgs> extensionKeyDownCommand;

        public TextSessionFormatViewModel(IConfigurationService configurationService,
                                          ITextSessionFormatConfigurationService textSessionFormatConfigurationService,
                                          IDialogProvider dialogProvider, IFileSystemProvider fileSystemProvider)
            : base(configurationService)
        {
            this.textSessionFormatConfigurationService = textSessionFormatConfigurationService;
            this.dialogProvider = dialogProvider;
            this.fileSystemProvider = fileSystemProvider;
            // The services are assigned before Initialise from the base class is called, so any
            // override it reaches can already use them.
            Initialise();
        }

        public TextSessionAcceptedFileExtensions SelectedTextSessionFileExtensionRow
        {
            get { return selectedTextSessionFileExtensionRow; }
            set
            {
                // The delete flag depends on the selection, so it is re-raised whenever the
                // selection actually changes.
                if (SetProperty(ref selectedTextSessionFileExtensionRow, value))
                {
                    NotifyPropertyChanged(nameof(CanDeleteTextSessionFileExtensionRowExecute));
                }
            }
        }

        public ObservableCollection<TextSessionAcceptedFileExtensions> TextSessionFileExtensionsCollection
        {
            get { return textSessionFileExtensionsCollection; }
            set
            {
                // Replacing the collection re-raises the delete flag. Adding or removing items in
                // the same collection does not raise it here.
                if (SetProperty(ref textSessionFileExtensionsCollection, value))
                {
                    NotifyPropertyChanged(nameof(CanDeleteTextSessionFileExtensionRowExecute));
                }
            }
        }

        public TabOverflowBehavior TabOverflowBehavior
        {
            get { return tabOverflowBehavior; }
            // Unlike the selection properties, this setter does not compare values. Each
            // assignment, including the one in LoadConfiguration, writes to the service and raises
            // PropertyChanged.
            set
            {
                tabOverflowBehavior = value;
                textSessionFormatConfigurationService.WriteTabOverflowSetting(value);
                NotifyPropertyChanged(nameof(TabOverflowBehavior));
            }
        }

        public Side TabStripSide
        {
            get { return tabStripSide; }
            // Writes through to the service on each assignment, in the same way as
            // TabOverflowBehavior.
            set
            {
                tabStripSide = value;
                textSessionFormatConfigurationService.WriteTabStripSetting(value);
                NotifyPropertyChanged(nameof(TabStripSide));
            }
        }

        public List<string> TimeFormatsList
        {
            get { return timeFormatsList; }
            set { SetProperty(ref timeFormatsList, value); }
        }

        protected override void InitialiseDefaults()
        {
            base.InitialiseDefaults();
            textSessionFormatConfigurationService.RegisterDefaults();
            string dataProvidersFilePath = Path.Combine(SQLRaceAppDataPath, DataProvidersFileName);
            // When the file is absent, nothing is read and the collection stays empty.
            if (!fileSystemProvider.FileExists(dataProvidersFilePath))
            {
                return;
            }
            // The outer reader ignores any DTD in the file, and the XmlReader created over it
            // walks the same stream.
            using (var fileReader = new XmlTextReader(fileSystemProvider.OpenRead(dataProvidersFilePath).Stream) { DtdProcessing = DtdProcessing.Ignore })
            using (var reader = XmlReader.Create(fileReader, new XmlReaderSettings()))
            {
                // Values from successive elements accumulate on this object. It is stored and
                // replaced only when its ColumnDelimeter element is read, so every entry must end
                // with that element. Fields an entry omits keep the class defaults.
                var acceptedFileExtension = new TextSessionAcceptedFileExtensions();
                while (reader.Read())
                {
                    // End elements, text and whitespace are skipped, so only start elements are
                    // dispatched by name.
                    if (!reader.IsStartElement())
                    {
                        continue;
                    }

                    string nodeValue;
                    switch (reader.Name)
                    {
                        case "DataProvider":
                            nodeValue = reader["MappedExtension"];
                            // Every dot is removed and the text is lowercased: ".CSV" becomes
                            // "csv", and ".tar.gz" becomes "targz". A missing attribute gives an
                            // empty extension.
                            acceptedFileExtension.Extension = nodeValue?.Replace(".", "").ToLower() ?? string.Empty;
                            break;
                        case "HeaderLines":
                            // Each value case reads once more to step onto the element's text node
                            // before taking its content.
                            if (reader.Read())
                            {
                                // Parsed from trimmed text as a 16-bit integer: " 3 " gives 3.
                                // Non-numeric text or a value above 32767 throws, and nothing in
                                // this method catches it.
                                acceptedFileExtension.HeaderLines = Convert.ToInt16(reader.Value.Trim());
                            }
                            break;
                        case "ParameterNamesLine":
                            if (reader.Read())
                            {
                                // ReadContentAsInt converts the text node's content, and content
                                // that is not an integer throws.
                                acceptedFileExtension.ParameterNamesLine = reader.ReadContentAsInt();
                            }
                            break;
                        case "GroupNamesLine":
                            if (reader.Read())
                            {
                                acceptedFileExtension.GroupNamesLine = reader.ReadContentAsInt();
                            }
                            break;
                        case "UnitLine":
                            if (reader.Read())
                            {
                                acceptedFileExtension.UnitLine = reader.ReadContentAsInt();
                            }
                            break;
                        case "LapMarker":
                            if (reader.Read())
                            {
                                acceptedFileExtension.LapMarker = reader.ReadContentAsString();
                            }
                            break;
                        case "DateExists":
                            if (reader.Read())
                            {
                                var nodeContent = reader.ReadContentAsString();
                                // Only the exact text "True" gives true, which is the form
                                // bool.ToString writes. "true" or "1" give false.
                                acceptedFileExtension.DateExists = (nodeContent == "True");
                            }
                            break;
                        case "DateTimeFormat":
                            if (reader.Read())
                            {
                                acceptedFileExtension.DateTimeFormat = reader.ReadContentAsString();
                            }
                            break;
                        case "ColumnDelimeter":
                            if (reader.Read())
                            {
                                var nodeContent = reader.ReadContentAsString();
                                // Any text that does not parse as a ColumnSeparatorType member
                                // falls back to Comma.
                                acceptedFileExtension.ColumnDelimiter = Enum.TryParse(nodeContent, out ColumnSeparatorType attribute)
                                    ? attribute
                                    : ColumnSeparatorType.Comma;
                                // This element closes an entry. The filled row is stored, and a
                                // fresh one collects the next DataProvider.
                                TextSessionFileExtensionsCollection.Add(acceptedFileExtension);
                                acceptedFileExtension = new TextSessionAcceptedFileExtensions();
                            }
                            break;
                    }
                }
            }
        }

        protected override void LoadConfiguration()
        {
            // Assigning through the properties writes each value straight back to the service it
            // was just read from, and notifies the view.
            TabStripSide = textSessionFormatConfigurationService.GetTabStripSideSetting();
            TabOverflowBehavior = textSessionFormatConfigurationService.GetTabOverflowSetting();
        }

        /// <summary>
        /// False when nothing is selected or the collection is null or empty; a null collection
        /// makes the lifted comparison false.
        /// </summary>
        public bool CanDeleteTextSessionFileExtensionRowExecute =>
            SelectedTextSessionFileExtensionRow != null && TextSessionFileExtensionsCollection?.Count > 0;

        public DelegateCommand<object> DeleteTextSessionFileExtensionRowCommand =>
            deleteTextSessionFileExtensionRowCommand ?? (deleteTextSessionFileExtensionRowCommand = new DelegateCommand<object>(p =>
            {
                // Deletion is written to the file at once, unless duplicate extensions remain, using
                // the same check that Apply performs.
                var result = dialogProvider.ShowYesNoMessageBox(
                    $@"Are you sure you want to delete this File Extension: ""{SelectedTextSessionFileExtensionRow.Extension}""?");
                // The row is removed only after a Yes answer.
                if (result == DialogResult.Yes)
                {
                    TextSessionFileExtensionsCollection.Remove(SelectedTextSessionFileExtensionRow);
                    // Removal comes before the check, so deleting one of two "csv" rows clears the
                    // duplicate and the file is rewritten at once.
                    if (!TextSessionFileExtensionsCollection.Any(s => TextSessionFileExtensionsCollection.Count(x => x.Extension.ToLower() == s.Extension.ToLower()) > 1))
                    {
                        UpdateDataProvidersFile();
                    }
                }
            }, p => CanDeleteTextSessionFileExtensionRowExecute));

        public DelegateCommand<object> AddTextSessionFileExtensionRowCommand =>
            addTextSessionFileExtensionRowCommand ?? (addTextSessionFileExtensionRowCommand = new DelegateCommand<object>(p =>
            {
                // The field starts non-null but can be set to null through the property. In that
                // case a new collection is created before the row is added.
                if (TextSessionFileExtensionsCollection == null)
                {
                    TextSessionFileExtensionsCollection = new ObservableCollection<TextSessionAcceptedFileExtensions>();
                }
                // The new row carries the class defaults, with extension "New EXT", until the user
                // edits it.
                TextSessionFileExtensionsCollection.Add(new TextSessionAcceptedFileExtensions());
                // The apply flag depends on the row count, so it is re-raised after the add.
                NotifyPropertyChanged(nameof(CanApplyChangesToDataProvidersFileExecute));
            }, p => true));

        /// <summary>
        /// True only for a non-null collection with at least one row; the == true comparison turns
        /// null into false.
        /// </summary>
        public bool CanApplyChangesToDataProvidersFileExecute => TextSessionFileExtensionsCollection?.Any() == true;

        public DelegateCommand<object> ApplyChangesToDataProvidersFileCommand =>
            applyChangesToDataProvidersFileCommand ?? (applyChangesToDataProvidersFileCommand = new DelegateCommand<object>(p =>
            {
                // Each row counts the rows that share its lowercased extension, and any count
                // above 1 is a duplicate. For example, rows csv, CSV and txt give counts 2, 2 and
                // 1, so this is true.
                var validateControlList = TextSessionFileExtensionsCollection.Any(s => TextSessionFileExtensionsCollection.Count(x => x.Extension.ToLower() == s.Extension.ToLower()) > 1);

                //When duplicate entries for an extension are present, it causes ATLAS to stop playback.
                if (!validateControlList)
                {
                    // The file is rewritten only after the user confirms with Yes.
                    var result = dialogProvider.ShowYesNoMessageBox(
                    $@"Atlas is about to update DataProviders.xml" + "\n\r" + $@"Are you sure you want to proceed with this action?");

                    if (result == DialogResult.Yes)
                    {
                        UpdateDataProvidersFile();
                    }
                }
                else
                {
                    dialogProvider.ShowOkMessageBox($@"Atlas cannot save your changes." + "\n\r" + $@"It appears there are duplicate extensions in the list." +
                                                $"\n\r" + $@"There cannot be more than one entry for a File Extension.");
                }
            }, p => CanApplyChangesToDataProvidersFileExecute));

        /// <summary>
        /// Builds the whole document in memory from the collection and then replaces the file, so
        /// rows missing from the collection vanish from it. Apply and Delete call this only after
        /// their duplicate check passes.
        /// </summary>
        internal void UpdateDataProvidersFile()
        {
            var localAppData = Path.Combine(LocalApplicationDataPath, AtlasRootFolderName + @"\SQL Race\");

            var xmlDoc = new XmlDocument();
            var xmlRoot = xmlDoc.CreateElement("DataProviders");
            xmlDoc.AppendChild(xmlRoot);

            foreach (var acceptedFileExtension in TextSessionFileExtensionsCollection)
            {
                XmlNode sessionRoot = xmlDoc.CreateElement("DataProvider");
                XmlAttribute mappedExtension = xmlDoc.CreateAttribute("MappedExtension");
                // The dot is added back and the text lowercased, so "CSV" is stored as ".csv" and
                // reads back as "csv".
                mappedExtension.Value = "." + acceptedFileExtension.Extension.ToLower();
                sessionRoot.Attributes?.Append(mappedExtension);

                // Every entry gets the same fixed Assembly and Type attributes; only the child
                // elements vary per row.
                XmlAttribute mappedAssembly = xmlDoc.CreateAttribute("Assembly");
                mappedAssembly.Value = "RENVINIX.SqlRace.FileLoaders";
                sessionRoot.Attributes?.Append(mappedAssembly);

                XmlAttribute mappedType = xmlDoc.CreateAttribute("Type");
                mappedType.Value = "RENVINIX.SqlRace.FileLoaders.TextFileDriver";
                sessionRoot.Attributes?.Append(mappedType);
                xmlRoot.AppendChild(sessionRoot);

                XmlNode textSessionHeaderLines = xmlDoc.CreateElement("HeaderLines");
                textSessionHeaderLines.InnerText = acceptedFileExtension.HeaderLines.ToString();
                sessionRoot.AppendChild(textSessionHeaderLines);

                XmlNode textSessionParameterNamesLine = xmlDoc.CreateElement("ParameterNamesLine");
                textSessionParameterNamesLine.InnerText = acceptedFileExtension.ParameterNamesLine.ToString();
                sessionRoot.AppendChild(textSessionParameterNamesLine);

                XmlNode textSessionGroupNamesLine = xmlDoc.CreateElement("GroupNamesLine");
                textSessionGroupNamesLine.InnerText = acceptedFileExtension.GroupNamesLine.ToString();
                sessionRoot.AppendChild(textSessionGroupNamesLine);

                XmlNode textSessionUnitsLine = xmlDoc.CreateElement("UnitLine");
                textSessionUnitsLine.InnerText = acceptedFileExtension.UnitLine.ToString();
                sessionRoot.AppendChild(textSessionUnitsLine);

                XmlNode textSessionLapMarker = xmlDoc.CreateElement("LapMarker");
                textSessionLapMarker.InnerText = acceptedFileExtension.LapMarker;
                sessionRoot.AppendChild(textSessionLapMarker);

                XmlNode textSessionDateExists = xmlDoc.CreateElement("DateExists");
                // bool.ToString writes "True" or "False", matching the exact "True" test the
                // reader applies.
                textSessionDateExists.InnerText = acceptedFileExtension.DateExists.ToString();
                sessionRoot.AppendChild(textSessionDateExists);

                XmlNode textSessionDateTimeFormat = xmlDoc.CreateElement("DateTimeFormat");
                textSessionDateTimeFormat.InnerText = acceptedFileExtension.DateTimeFormat;
                sessionRoot.AppendChild(textSessionDateTimeFormat);

                // This name must match the reader's case label, and the element must stay last in
                // the entry, because the reader stores the row when it reaches it.
                XmlNode textSessionDelimiter = xmlDoc.CreateElement("ColumnDelimeter");
                textSessionDelimiter.InnerText = acceptedFileExtension.ColumnDelimiter.ToString();
                sessionRoot.AppendChild(textSessionDelimiter);
            }

            // FileMode.Create creates the file or truncates an existing one. FileShare.None stops
            // other opens while the document is saved.
            var xmlOut = fileSystemProvider.OpenFile(localAppData + DataProvidersFileName,
                FileMode.Create, FileAccess.Write, FileShare.None);
            using (var outStream = xmlOut.Stream)
            {
                xmlDoc.Save(outStream);
            }
        }

        public DelegateCommand<TextCompositionEventArgs> PreviewTextInputCommand => previewTextInputCommand ??
            (previewTextInputCommand = new DelegateCommand<TextCompositionEventArgs>(p =>
            {
                // Any character outside 0-9 in the typed text marks the event handled, which
                // blocks it. "7" passes, but "7a" or "-" is blocked.
                var regex = new Regex(@"[^0-9]+");
                p.Handled = regex.IsMatch(p.Text);
            }, p => true));

        public DelegateCommand<KeyEventArgs> ExtensionKeyDownCommand => extensionKeyDownCommand ??
            (extensionKeyDownCommand = new DelegateCommand<KeyEventArgs>(p =>
            {
                // While either Ctrl key is down, every key is marked handled, so Ctrl combinations
                // are swallowed as well.
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Without Ctrl, only top-row digits, keypad digits, letters A to Z and
                    // Backspace pass. A dot, space, Delete or arrow key is marked handled.
                    if ((p.Key >= Key.D0 && p.Key <= Key.D9) || (p.Key >= Key.NumPad0 && p.Key <= Key.NumPad9) || (p.Key >= Key.A && p.Key <= Key.Z) || 
                        p.Key == Key.Back)
                    {
                        p.Handled = false;
                    }
                    else
                    {
                        p.Handled = true;
                    }
                }
                else
                {
                    p.Handled = true;
                }
            }, p => true));

        /// <summary>
        /// One grid row and one DataProvider entry in the file. These defaults are what a new row
        /// starts with and what a read entry keeps for any element the file omits.
        /// </summary>
        internal class TextSessionAcceptedFileExtensions
        {
            public int GroupNamesLine { get; set; }
            public int UnitLine { get; set; }
            public ColumnSeparatorType ColumnDelimiter { get; set; } = ColumnSeparatorType.Comma;
            public bool DateExists { get; set; } = true;
            public string DateTimeFormat { get; set; } = "Milliseconds";
            public string Extension { get; set; } = "New EXT";
            public int HeaderLines { get; set; } = 2;
            public string LapMarker { get; set; } = "%";
            public int ParameterNamesLine { get; set; } = 1;
        }
    }
}
