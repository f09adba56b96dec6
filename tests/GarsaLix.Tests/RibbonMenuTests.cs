/*
 * Checks that the ribbon command handler queues a ribbon button's command parameter on the command
 * line, ignoring non-button arguments and sending nothing when no drawing is active.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows;
using Xunit;

namespace GarsaLix.Tests
{
    public class RibbonMenuTests
    {
        [Fact]
        public void RibbonCommandHandler_SendsTheButtonsCommandToTheCommandLine()
        {
            RibbonMenu.RibbonCommandHandler handler = new RibbonMenu.RibbonCommandHandler();

            // A bare string is not a button, so nothing is queued.
            handler.Execute("showPallete ");
            Assert.Empty(CommandLine.Pending);

            handler.Execute(new RibbonButton { CommandParameter = "showPallete " });
            // The parameter's trailing space is absent from the line read back.
            Assert.Equal("showPallete", CommandLine.ReadLine());

            // With no drawing open, the click sends nothing.
            Document document = Application.DocumentManager.MdiActiveDocument;
            Application.DocumentManager.MdiActiveDocument = null;
            try
            {
                handler.Execute(new RibbonButton { CommandParameter = "showPallete " });
            }
            finally
            {
                // Restored in finally so later tests keep the original drawing even if Execute
                // throws.
                Application.DocumentManager.MdiActiveDocument = document;
            }
            Assert.Empty(CommandLine.Pending);
        }
    }
}
