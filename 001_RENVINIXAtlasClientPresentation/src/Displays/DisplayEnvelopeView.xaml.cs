/*
 * Code-behind for the envelope view that hosts a plugin's display. Whenever its DataContext
 * becomes a DisplayEnvelopeViewModel, it asks the letter display factory to build the plugin's own
 * view and uses that as its Content.
 */
using System.Windows;
using System.Windows.Controls;
using RENVINIX.Atlas.Client.Presentation.Displays;
using RENVINIX.Atlas.Client.Presentation.Factories;

namespace RENVINIX.Atlas.Client.Presentation.Displays
{
    internal partial class DisplayEnvelopeView
    {
        private readonly ILetterDisplayFactory letterDisplayFactory;

        public DisplayEnvelopeView(ILetterDisplayFactory letterDisplayFactory)
        {
            this.letterDisplayFactory = letterDisplayFactory;
            this.InitializeComponent();

            DataContextChanged += HandleEnvelopeViewDataContextChanged;
        }

        private void HandleEnvelopeViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context, null included, leaves the current Content as it was.
            if (e.NewValue is not DisplayEnvelopeViewModel displayEnvelopeViewModel)
            {
                return;
            }

            // CreateContent returns null when the registered view does not resolve to a
            // UserControl, which leaves the envelope empty.
            this.Content = this.letterDisplayFactory.CreateContent(displayEnvelopeViewModel);
        }
    }
}
