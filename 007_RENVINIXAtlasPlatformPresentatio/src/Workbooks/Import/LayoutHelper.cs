/*
 * Picks a named screen layout for a display count and keeps layout texts in a dictionary keyed by
 * that name, adding entries on demand for counts past the fixed table. Callers get the key from
 * DisplayCountToLayout and the text from GetDisplayDocLayoutForLayout. The private builders turn a
 * map of floating displays into XML fragments from its Guid values, ignoring its integer keys. The
 * fragments use the xsi prefix undeclared, so they only parse inside a document that declares it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
    internal partial class LayoutHelper
    {
        /// <summary>
        /// Layout key to layout text; DisplayCountToLayout grows it for counts above the fixed
        /// table.
        /// </summary>
        private readonly Dictionary<string, string> layouts;

        /// <summary>
        /// Creates the dictionary before InitializeLayouts runs, so the field is never null
        /// afterwards.
        /// </summary>
        internal LayoutHelper()
        {
            layouts = new Dictionary<string, string>();
            InitializeLayouts();
        }

        /// <summary>
        /// randIndex is shifted by one before the modulo and only picks among variants for 2, 3 and
        /// 5 displays. Example: count 3 with randIndex 2 gives 3 % 4 = 3, "2l1r"; count 2 with
        /// randIndex 0 gives 1, odd, "2h". A negative randIndex can leave a negative remainder,
        /// which for 3 and 5 displays falls through to "error".
        /// </summary>
        internal string DisplayCountToLayout(int count, int randIndex)
        {
            randIndex = (randIndex + 1);
            switch (count)
            {

                case 0:
                    return "0";

                case 1:
                    return "single";

                case 2:
                    {
                        if (randIndex % 2 == 0)
                            return "2v";
                        else
                            return "2h";
                    }

                case 3:
                    {
                        switch (randIndex % 4)
                        {
                            case 0:
                                return "1t2b";
                            case 1:
                                return "2t1b";
                            case 2:
                                return "1l2r";
                            case 3:
                                return "2l1r";
                            default:
                                return "error";
                        }
                    }
                case 4:
                    return "2x2";

                case 5:
                    {
                        switch (randIndex % 4)
                        {
                            case 0:
                                return "3l2r";
                            case 1:
                                return "2l3r";
                            case 2:
                                return "2t3b";
                            case 3:
                                return "3t2b";
                            default:
                                return "error";
                        }
                    }
                case 6:
                    return "3x2";

                case 7:
                    return "4t3b";

                case 8:
                    return "4x2";

                case 9:
                    return "3x3";

                case 10:
                    return "5x2";

                case 11:
                case 12:
                    return "4x3";

                case 13:
                case 14:
                case 15:
                    return "5x3";

                case 16:
                    return "4x4";

                case 17:
                case 18:
                case 19:
                case 20:
                    return "5x4";

                case 21:
                case 22:
                case 23:
                case 24:
                    return "6x4";

                case 25:
                    return "5x5";
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                    return "6x5";

                // Any unlisted count, above 30 or negative, keys on its overflow past 30: count 33
                // gives remainder 3 and key "6x5+3". A non-empty stored entry is reused; otherwise
                // the CreateDynamicLayout(3) text is stored first, so the next call with 33 finds
                // it.
                default:
                    {
                        int remainderCount = count - 30;
                        string key = "6x5" + "+" + remainderCount.ToString();
                        if (GetDisplayDocLayoutForLayout(key) != string.Empty)
                            return key;
                        else
                        {
                            layouts.Add(key, CreateDynamicLayout(remainderCount));
                            return key;
                        }
                    }
            }
        }

        /// <summary>
        /// An absent key yields an empty string, which DisplayCountToLayout reads as not found.
        /// </summary>
        internal string GetDisplayDocLayoutForLayout(string key)
        {
            string layoutText = string.Empty;
            if (layouts.ContainsKey(key))
                layoutText = layouts[key];

            return layoutText;
        }

        /// <summary>
        /// Wraps one RaftingHost per floating display in RaftingHosts; an empty map still yields
        /// the empty wrapper.
        /// </summary>
        private string AddRaftingHosts(Dictionary<int, Guid> floatingDisplays)
        {
            string out_val = string.Empty;

            out_val += @"<RaftingHosts>";

            foreach (KeyValuePair<int, Guid> floatingTrack in floatingDisplays)
            {

                // The host gets a fresh random UniqueId on every call and a fixed position and
                // size, while the container and its ToolWindowRef share the display's Guid.
                out_val += @"<RaftingHost UniqueId=""" + (Guid.NewGuid().ToString()) + @""" IsMaximized=""false"" Location=""2557.6,306.4"" Size=""1029.6,540"">";
                out_val += @"<AutoHideHost />";
                out_val += @"<Content xsi:type='ToolWindowContainer' DockedSize='852,473' SelectedWindowUniqueId='" + floatingTrack.Value.ToString() + @"'>";
                out_val += @"<UIElement xsi:type='ToolWindowRef' UniqueId ='" + floatingTrack.Value.ToString() + @"' />";
                out_val += @"</Content>";
                out_val += @"</RaftingHost>";
            }

            out_val += @"</RaftingHosts>";

            return out_val;
        }

        /// <summary>
        /// One docked ToolWindow per display with no wrapper, so an empty map gives an empty
        /// string; SerializationId is written as the literal placeholder token.
        /// </summary>
        private string AddToolWindows(Dictionary<int, Guid> floatingDisplays)
        {
            string out_val = string.Empty;

            foreach (KeyValuePair<int, Guid> floatingTrack in floatingDisplays)
            {
                out_val += "<ToolWindow UniqueId='" + floatingTrack.Value.ToString() + "' SerializationId='[DisplaySerializationIdPlaceHolder]' IsOpen='true' State=\"Docked\" />";
            }

            return out_val;
        }

        /// <summary>
        /// A horizontal SplitContainer holds one ToolWindowContainer per display, each with a Track
        /// whose UniqueId is the display's Guid and whose sizes are fixed.
        /// </summary>
        private string AddUIElements(Dictionary<int, Guid> floatingDisplays)
        {
            string out_val = string.Empty;

            out_val += @"<UIElement xsi:type=""SplitContainer"" Orientation=""Horizontal"" DockedSize=""1650,177"">";

            foreach (KeyValuePair<int, Guid> floatingTrack in floatingDisplays)
            {
                out_val += "<UIElement xsi:type=\"ToolWindowContainer\" DockedSize=\"0,0\">\r\n                    <UIElement xsi:type='Track' ContainerDockedSize=\"264,177\" UniqueId='" + floatingTrack.Value.ToString() + "' />\r\n                </UIElement>";
            }

            out_val += @"</UIElement>";

            return out_val;

        }

    }
}
