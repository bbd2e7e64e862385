using RENVINIX.Atlas.Platform.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Aliasing
{
    /// <summary>
    /// Represents aliased parameter.
    /// </summary>
    /// <seealso cref="RENVINIX.Atlas.Platform.Data.Parameters.Parameter" />
    internal class AliasedParameter : Parameter
    {
        public readonly Parameter SourceParameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="AliasedParameter"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public AliasedParameter(Parameter source) : base(source.ParameterAdapter)
        {
            SourceParameter = source;
            Conversion = source.Conversion;
            Units = source.Units;
            FormatString = source.FormatString;
        }

        /// <summary>
        /// Sets the aliasing values.
        /// </summary>
        /// <param name="aliasedName">Alias Name.</param>
        /// <param name="aliasedIdentifier">Alias Id.</param>
        internal void SetAliasingValues(string aliasedName, string aliasedIdentifier)
        {
            Name = aliasedName;
            Identifier = aliasedIdentifier;
        }

        /// <summary>
        /// Gets the underlying real identifier.
        /// </summary>
        public string UnderlyingIdentifier
        {
            get
            {
                if (SourceParameter is AliasedParameter aliasedParameter)
                {
                    return aliasedParameter.UnderlyingIdentifier;
                }

                return SourceParameter.Identifier;
            }
        }

        /// <summary>
        /// Gets the underlying real name.
        /// </summary>
        public string UnderlyingName
        {
            get
            {
                if (SourceParameter is AliasedParameter aliasedParameter)
                {
                    return aliasedParameter.UnderlyingName;
                }

                return SourceParameter.Name;
            }
        }

        /// <summary>
        /// Gets the underlying application name.
        /// </summary>
        public string UnderlyingApplicationName
        {
            get
            {
                if (SourceParameter is AliasedParameter aliasedParameter)
                {
                    return aliasedParameter.UnderlyingApplicationName;
                }

                return SourceParameter.ApplicationName;
            }
        }
    }
}
