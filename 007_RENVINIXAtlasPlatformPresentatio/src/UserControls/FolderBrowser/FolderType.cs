/*
 * Kinds of folder tree node: directory, server, drive, network or local machine, as carried by
 * folder tree node view models.
 */
using System.IO;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser;

public enum FolderType
{
    Directory,
    Server,
    Drive,
    Network,
    LocalMachine
}
