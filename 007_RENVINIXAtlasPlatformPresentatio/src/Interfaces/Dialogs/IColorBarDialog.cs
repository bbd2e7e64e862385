/*
 * Empty window interface giving the colour bar dialog its type.
 */
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IColorBarDialog : IWindow
    {
    }
}
