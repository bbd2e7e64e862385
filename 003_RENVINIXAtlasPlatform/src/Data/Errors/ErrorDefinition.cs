using System;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;

namespace RENVINIX.Atlas.Platform.Data.Errors
{
    /// <summary>
    /// Built from a stored definition, or from plain strings where ErrorId, the filter identifiers
    /// and Bit stay unset.
    /// </summary>
    [Serializable]
    internal sealed class ErrorDefinition : IErrorDefinition
    {
        private const char Space = ' ';
        private const char Colon = ':';

        public ErrorDefinition(MESL.SqlRace.Domain.ErrorDefinition errorDefinition)
        {
            Name = errorDefinition.ErrorDefinitionName;
            Group = errorDefinition.Group;
            Description = errorDefinition.Text;
            CurrentIdentifier = errorDefinition.CurrentErrorIdentifier;
            LoggedIdentifier = errorDefinition.LoggedErrorIdentifier;
            Bit = errorDefinition.Bit;
            // Yes, these are just strings
            // Although there is a type "Mask" and it can return a UInt/HexString
            // All the underlying Mask classes parse the Error Definition name as a string so "FXXX"
            // is the error identifier regardless of hex or decimal
            ErrorId = errorDefinition.ErrorDefinitionName.Split(Space).FirstOrDefault()?.Trim();
            // Keeps the text before the first colon, e.g. "AB:1" gives "AB"; a null identifier
            // throws here.
            CurrentFilterIdentifier = CurrentIdentifier.Split(Colon).FirstOrDefault()?.Trim();
            LoggedFilterIdentifier = LoggedIdentifier.Split(Colon).FirstOrDefault()?.Trim();
        }

        public string LoggedFilterIdentifier { get; }

        public string CurrentFilterIdentifier { get; }

        public string ErrorId { get; }

        public int Bit { get; }

        public string UniqueErrorDefinitionFilterKey
        {
            // With the string constructor the identifiers are null and Bit zero, so the key is
            // "__0".
            get { return $"{CurrentFilterIdentifier}_{LoggedFilterIdentifier}_{Bit}"; }
        }

        public ErrorDefinition(string name, string group, string description, string currentIdentifier, string loggedIdentifier)
        {
            Name = name;
            Group = group;
            Description = description;
            CurrentIdentifier = currentIdentifier;
            LoggedIdentifier = loggedIdentifier;
        }

        public string CurrentIdentifier { get; }

        public string Description { get; }

        public string Group { get; }

        public string LoggedIdentifier { get; }

        public string Name { get; }
    }
}
