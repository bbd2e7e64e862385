/*
 * Prints the associated element through the Print command. On attach it adds one CommandBinding
 * for ApplicationCommands.Print. Running the command asks ISystemPrintSettings for settings, and
 * if they are confirmed it computes margins and hides the containing window. It then moves the
 * element into a Viewbox on a single fixed page and sends that page to the printer under JobName.
 * Errors are logged and shown in a dialog. In every path the DataContext, which must be an
 * IPrintableDisplayViewModel, is told that printing finished.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Autofac.Core;
using Microsoft.Xaml.Behaviors;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public class PrintBehaviour : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty JobNameProperty =
            DependencyProperty.Register("JobName", typeof(string), typeof(PrintBehaviour),
                new PropertyMetadata("Atlas 10 Print Job"));

        private static readonly RoutedUICommand PrintUICommand = ApplicationCommands.Print;
        private const double MinimumMargin = 40.0;

        /// <summary>
        /// A hard cast, so NotifyOnPrintExecuted fails if the DataContext is of any other type.
        /// </summary>
        private IPrintableDisplayViewModel AssociatedPrintableViewModel =>
            (IPrintableDisplayViewModel)AssociatedObject.DataContext;

        public string JobName
        {
            get { return (string)base.GetValue(JobNameProperty); }
            set { base.SetValue(JobNameProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            RegisterCommandBindings(AssociatedObject);
        }

        internal void OnPrintExecuted(FrameworkElement elementToPrint)
        {
            var containingWindow = AssociatedObject.FindParent<Window>();
            try
            {
                var systemPrintSettings = ServiceLocator.Resolve<ISystemPrintSettings>();
                // A missing service gives null, and null, false and true all have to be compared
                // against true, so only a confirmed request goes on to print.
                var printSettingsRequested = systemPrintSettings?.RequestPrintSettings();

                if (printSettingsRequested != true)
                {
                    // This early return leaves the containing window open and unhidden.
                    NotifyOnPrintExecuted();
                    return;
                }

                var height = systemPrintSettings.PrintableAreaHeight;
                var width = systemPrintSettings.PrintableAreaWidth;
                var margins = CalculateMargins(width, height, systemPrintSettings);

                // The window is only hidden here; it is closed after printing or after a caught
                // error.
                containingWindow?.Hide();
                var fixedDocument =
                    BuildDocumentForPrint(elementToPrint, width, height, margins);

                systemPrintSettings.PrintDocument(fixedDocument.DocumentPaginator,
                    JobName);
            }
            catch (Exception e)
            {
                var dialogService = ServiceLocator.Resolve<IDialogProvider>();
                var logger = ServiceLocator.Resolve<ILogger>(new Parameter<string>(GetType().Name));
                logger?.Error($"Error happened during printing: {e.Message}");

                // Wrapped non-Exception throws get a generic dialog text, and their details go
                // only to the log.
                if (e is System.Runtime.CompilerServices.RuntimeWrappedException ex)
                {
                    logger?.Error($"Wrapped exception is: {ex.WrappedException}");
                    dialogService?.ShowErrorMessageBox(
                        "Error happened during printing. Please see the logs for the details.");
                }
                else
                {
                    dialogService?.ShowErrorMessageBox($"Error happened during printing: {e.Message}");
                }
            }

            // Runs after both success and handled failure, so the window is gone even when
            // printing failed.
            containingWindow?.Close();
            NotifyOnPrintExecuted();
        }

        private static bool AlreadyRegisteredFor(UIElement uiElement)
        {
            // Stops a second attach to the same element from adding a duplicate Print binding.
            return uiElement.CommandBindings.Cast<CommandBinding>().Any(s => s.Command == PrintUICommand);
        }

        private static FixedDocument BuildDocumentForPrint(FrameworkElement elementToPrint, double width,
            double height, Margins margins)
        {
            // A WPF element can have only one parent, so it must leave its current one before it
            // can become the Viewbox child.
            elementToPrint.RemoveFromParent();

            // X applies left and right and Y applies top and bottom; the uniform Viewbox then
            // scales the element together with this margin to fit the page.
            elementToPrint.Margin = new Thickness(margins.X, margins.Y, margins.X, margins.Y);

            var page = new FixedPage { Width = width, Height = height };
            page.Children.Add(
                new Viewbox { Width = width, Height = height, Child = elementToPrint, Stretch = Stretch.Uniform });

            var pageContent = new PageContent { Child = page };

            var fixedDocument = new FixedDocument();
            fixedDocument.Pages.Add(pageContent);

            return fixedDocument;
        }

        private static Margins CalculateMargins(double width, double height, ISystemPrintSettings printDialog)
        {
            // Example: portrait width 800 and height 1000 with an imageable Width of 50 and Height
            // of 60 give X=50 and Y=60. In landscape the two values are swapped, giving X=60 and
            // Y=50. Values under 40 are raised to 40.
            var printableAreaStartCoordinates = printDialog.GetPageImageableArea();
            var margins = new Margins();
            if (width > height)
            {
                margins.X = printableAreaStartCoordinates.Height;
                margins.Y = printableAreaStartCoordinates.Width;
            }
            else
            {
                margins.X = printableAreaStartCoordinates.Width;
                margins.Y = printableAreaStartCoordinates.Height;
            }

            margins.X = Math.Max(margins.X, MinimumMargin);
            margins.Y = Math.Max(margins.Y, MinimumMargin);
            return margins;
        }

        private void NotifyOnPrintExecuted()
        {
            AssociatedPrintableViewModel.OnPrintExecuted();
        }

        private void PrintCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The sender is the element holding the CommandBinding, which is normally the
            // associated element.
            var printableElement = sender as FrameworkElement;
            if (printableElement == null)
                throw new ArgumentException("Print element must be derived from FrameworkElement", nameof(sender));

            OnPrintExecuted(printableElement);
        }

        private struct Margins
        {
            internal double X;
            internal double Y;
        }

        private void RegisterCommandBindings(UIElement ui)
        {
            if (AlreadyRegisteredFor(ui)) return;

            ui.CommandBindings.Add(new CommandBinding(
                PrintUICommand,
                PrintCommandExecuted));
        }
    }
}
