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

            handler.Execute("showPallete ");
            Assert.Empty(CommandLine.Pending);

            handler.Execute(new RibbonButton { CommandParameter = "showPallete " });
            Assert.Equal("showPallete", CommandLine.ReadLine());
        }
    }
}
