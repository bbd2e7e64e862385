/*
 * Autofac module that registers each formatting implementation against its own interface through
 * the RegisterSingleInstance extension. It covers format-string conversion, C-style format
 * conversion, the data-value formatting service, and binary, hex, IP-address, octal, life-code and
 * custom format providers. Every interface appears once, so no registration overrides another.
 */
using Autofac;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Platform.Data;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.Modules
{
    internal sealed class FormattingModule : Module
    {
        /// <summary>
        /// Autofac calls Load when the module is added to a ContainerBuilder; registration order
        /// matters here only if an interface is registered twice, where the last registration wins.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterSingleInstance<FormatStringConverter, IFormatStringConverter>();
            builder.RegisterSingleInstance<CStyleStringFormatConverter, ICStyleStringFormatConverter>();
            builder.RegisterSingleInstance<BinaryFormatProvider, IBinaryFormatProvider>();
            builder.RegisterSingleInstance<DataValueFormattingService, IDataValueFormattingService>();
            builder.RegisterSingleInstance<HexFormatProvider, IHexFormatProvider>();
            builder.RegisterSingleInstance<IpAddressFormatProvider, IIpAddressFormatProvider>();
            builder.RegisterSingleInstance<OctalFormatProvider, IOctalFormatProvider>();
            builder.RegisterSingleInstance<LifeCodeFormatProvider, ILifeCodeFormatProvider>();
            builder.RegisterSingleInstance<AtlasCustomFormatProvider, IAtlasCustomFormatProvider>();
        }
    }
}
