/*
 * Declares the service that manages the current workbook. It handles loading (async with callback
 * or synchronous), saving, backup location, dirty and closing state, and composite session
 * containers. It also covers imports of displays and pages, display and parameter property values,
 * set colours by number, and parameter lists and clipboard copy.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Presentation.Workbooks
{
  public interface IWorkbookService
  {
    Workbook CurrentWorkbook { get; }
    bool IsCurrentWorkbookClosing { get; }
    bool IsCurrentWorkbookDirty { get; }
    IEnumerable<IRecorder> Recorders { get; }
    void AddCompositeSessionContainer(CompositeSessionContainerModel compositeSessionContainer);
    void AddCompositeSessionContainers(IReadOnlyList<CompositeSessionContainerModel> compositeSessionContainers);
    bool CanChangeWorkbook();
    void ClearDisplayPropertyValue(string displayType, string propertyName);
    void ClearParameterPropertyValue(string identifier, string propertyName);
    void CopyParametersToClipboard(Guid displayGuid);
    Workbook CreateDefaultWorkbook();
    IList<string> GetAllParametersOnVisiblePages();
    AtlasColor GetSetColorByNumber(int setNumber);
    string GetWorkbookFolderPath();
    Display ImportA9Display(string a9DisplayFileName);
    Page ImportA9Page(string a9PageFileName);
    Display ImportDisplay(string displayFileName);
    Page ImportPage(string pageFileName);
    bool IsCompositeSessionContainerAssociated(int setNumber);
    bool IsWorkbookLoadLocationValid(string workbookFilePath);
    /// <summary>
    /// The callback defaults to null, so callers may pass only the file path.
    /// </summary>
    void LoadAsync(string filePath, Action<Workbook> callback = null);
    bool LoadSynchronously(string filePath);
    /// <summary>
    /// allowCancel defaults to true and skipPromptToSave to false, so a call with only the out
    /// argument keeps both. Any implementation must assign the out flag before it returns.
    /// </summary>
    bool PromptAndSaveCurrentWorkbook(out bool yesToSavePrompt, bool allowCancel = true, bool skipPromptToSave = false);
    /// <summary>
    /// Takes the controller and a candidate value and returns a bool.
    /// </summary>
    bool RefreshCompositeSessionContainerIsOnTimeline(ICompositeSessionContainerController compositeSessionContainerController, bool potentialNewValue);
    void RemoveCompositeContainer(CompositeSessionContainerModel compositeSessionContainer);
    bool SaveWorkbookAs(Workbook workbook, string filePath);
    void SetCurrentWorkbook(Workbook workbook);
    void SetDisplayPropertyValue(string displayIdentity, string displayType, string propertyName, object value);
    void SetParameterPropertyValue(IParameter parameter, string propertyName, object value);
    void SetWorkbookDirty();
    void SetWorkbookLoaded();
    /// <summary>
    /// Returns a bool and hands the location back through the out string.
    /// </summary>
    bool TryGetCurrentWorkbookBackupLocation(out string backupLocation);

    void ReSaveWorkBook();

  }
}
