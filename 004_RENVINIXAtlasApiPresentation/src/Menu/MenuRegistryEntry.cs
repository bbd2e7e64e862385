using System;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Menu
{
    /// <summary>
    /// One menu item to register again on a refresh: its source, command, position and path.
    /// </summary>
    public sealed class MenuRegistryEntry
    {
        public MenuRegistryEntry(Guid sourceIdentifier, ICommand command, int index, params string[] menuPath)
        {
            SourceIdentifier = sourceIdentifier;
            Command = command;
            Index = index;
            MenuPath = menuPath;
        }

        public Guid SourceIdentifier { get; }

        public ICommand Command { get; }

        public int Index { get; }

        public string[] MenuPath { get; }
    }
}
