/*
 * Holds a fixed set of Guid identifiers for user input commands: deleting a parameter, showing the
 * function editor, parameter browser, parameter properties and configuration view, opening and
 * saving workbooks, and toggling full screen and title bars.
 */
using System;

namespace RENVINIX.Atlas.Platform
{
    internal static class InputCommandId
    {
        /// <summary>
        /// Guid has no const form, so each value is parsed once when the class is first used. Guid
        /// equality compares values, so editing a string here gives that command a different
        /// identity.
        /// </summary>
        public static readonly Guid DeleteParameter = Guid.Parse("21C3BBA1-F313-4DD2-84F5-1FD219AB89DB");
        public static readonly Guid ShowFunctionEditor = Guid.Parse("8ECD2364-C0EC-4D76-8742-D79F6B44EC60");
        public static readonly Guid ShowParameterBrowser = Guid.Parse("471D2294-7A7F-43A5-A090-E46539C08F13");
        public static readonly Guid ShowParameterProperties = Guid.Parse("4B5B3F73-5AF5-4B72-8F3E-6BCF69B365C4");
        public static readonly Guid ShowConfigurationView = Guid.Parse("00140E3D-7E80-4DB5-AB9F-4D6987995CFF");
        public static readonly Guid OpenWorkbook = Guid.Parse("95A0BE14-2DAB-451B-BA6C-6AD01F21D957");
        public static readonly Guid SaveWorkbook = Guid.Parse("5EE8190A-D34E-4151-8297-9F0F0190DC70");
        public static readonly Guid SaveAsWorkbook = Guid.Parse("4514A26F-ECC1-420B-9083-EDDE0B0A27DE");
        public static readonly Guid ToggleFullScreen = Guid.Parse("C62C9733-E891-494A-94DD-FA981DA38769");
        public static readonly Guid ToggleTitleBar = Guid.Parse("875913FE-3EEC-4B57-88F9-50B1D729B4AF");
        public static readonly Guid ShowAllTitleBars = Guid.Parse("BFAF1EA5-088C-42F5-B524-46C05E89751E");
        public static readonly Guid HideAllTitleBars = Guid.Parse("DD043137-0C0A-4828-BF1F-F83BD9FC99C3");
    }
}
