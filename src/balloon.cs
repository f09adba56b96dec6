/*
 * Shows an information bubble on the AutoCAD status bar through a tray item owned by each Balloon
 * instance, and takes that tray item off the status bar when the bubble closes.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;

namespace GarsaLix
{
    class Balloon
    {
        TrayItem ti = new TrayItem();
        TrayItemBubbleWindow bw = new TrayItemBubbleWindow();

        public void StatusBarBalloon(string notify)
        {

            Application.StatusBar.TrayItems.Add(ti);
            bw.Title = notify;
            bw.Text = " ";
            bw.Text2 = " ";
            bw.IconType = IconType.Info;
            ti.ShowBubbleWindow(bw);
            Application.StatusBar.Update();
            // Each call adds another Closed handler to the same bubble window. The handler removes
            // the tray item and ignores any exception from the removal.
            bw.Closed += delegate (object o, TrayItemBubbleWindowClosedEventArgs args)
            {
                try
                {
                    Application.StatusBar.TrayItems.Remove(ti);
                    Application.StatusBar.Update();
                }
                catch { }
            };
        }


        public void StatusBarBalloon2lines(string notify, string text)
        {
            Application.StatusBar.TrayItems.Add(ti);
            bw.Title = notify;
            bw.Text = text;
            bw.Text2 = " ";
            bw.IconType = IconType.Info;
            ti.ShowBubbleWindow(bw);
            Application.StatusBar.Update();
            bw.Closed += delegate (object o, TrayItemBubbleWindowClosedEventArgs args)
            {
                try
                {
                    Application.StatusBar.TrayItems.Remove(ti);
                    Application.StatusBar.Update();
                }
                catch { }
            };
        }

        /// <summary>
        /// Closes the bubbles of this instance's tray item; insertText calls it once the point
        /// prompt returns, whatever its result.
        /// </summary>
        public void CloseBarBalloon()
        {
            ti.CloseBubbleWindows();
        }

    }
}
