/*
 * Read-only pairing of a header string with any content object, both fixed by the constructor.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  internal class PrintOptionViewModel
  {
    public PrintOptionViewModel(string header, object content)
    {
      Header = header;
      Content = content;
    }

    public object Content { get; }
    public string Header { get; }
  }
}
