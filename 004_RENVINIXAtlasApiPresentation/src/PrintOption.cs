/*
 * Pairs a header string with a view registration; both are set once in the constructor and cannot
 * be set from outside the class.
 */
namespace RENVINIX.Atlas.Api.Presentation;

using RENVINIX.Atlas.Api.Presentation.Views;

public class PrintOption
{
    public PrintOption(string header, IViewRegistration viewRegistration)
    {
        Header = header;
        ViewRegistration = viewRegistration;
    }

    public string Header { get; private set; }

    public IViewRegistration ViewRegistration { get; private set; }
}
