/*
 * Checks that cleaning a workbook rewrites older parameter identifiers and puts its colour bars in
 * order with the default bar first. A fake serialised layout provider fills the service's other
 * dependency and answers default values.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Services;
using RENVINIX.Atlas.Tests.Api;

namespace RENVINIX.Atlas.Tests.Platform
{
    public class WorkbookCleanupServiceTests
    {
        [Fact]
        public void OldParameterIdentifiersAreRemappedAndTheDefaultColourBarComesFirst()
        {
            using (var platform = new PlatformContainer(b =>
            {
                b.RegisterSingleInstance<WorkbookCleanupService, IWorkbookCleanupService>();
                b.RegisterInstance(Fake<ISerialisedLayoutProvider>.Create().Object);
            }))
            {
                // Two old-style parameters: the FunctionParameters one becomes "Speed:Functions",
                // and the VIRT one loses its suffix and gets the application name "Virtual
                // Parameters".
                var workbook = new Workbook
                {
                    Parameters = new List<ParameterModel>
                    {
                        new ParameterModel("Speed:FunctionParameters", "Speed", "FunctionParameters"),
                        new ParameterModel("Gear:VIRT", "Gear", "VIRT"),
                    },
                };
                // The bars are added out of order so the sort into Alpha, Zeta shows. No default
                // bar is added, so the cleanup has to insert it.
                workbook.ColorBars.Add(new ColorBarModel("Zeta"));
                workbook.ColorBars.Add(new ColorBarModel("Alpha"));

                platform.Resolve<IWorkbookCleanupService>().CleanupWorkbook(workbook);

                Assert.Equal(new[] { "Speed:Functions", "Gear" }, workbook.Parameters.Select(x => x.Identifier));
                Assert.Equal("Virtual Parameters", workbook.Parameters[1].ApplicationName);
                // A ColorBarModel built without a title supplies the default bar's title to
                // compare against. That bar leads, and the others follow alphabetically.
                Assert.Equal(new[] { new ColorBarModel().Title, "Alpha", "Zeta" }, workbook.ColorBars.Select(x => x.Title));
            }
        }
    }
}
