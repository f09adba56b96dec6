/*
 * Loads as an AutoCAD extension. On load, and also when the FONTES_IP command runs, it checks a
 * published version text and offers to download and launch an installer, then passes the assembly
 * folder to a Locator and adds the ribbon menu. The showPallete command builds one palette the
 * first time it runs, hosts the FontesForm control in it, and uses static state to keep its
 * visibility in step with document switches.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using IP;

namespace GarsaLix
{
    public class Initialization : IExtensionApplication
    {
        static Locator loc = new Locator();

        /// <summary>
        /// Also registered as a command, so it can be run again by hand. A failed or empty download
        /// leaves webData empty, and the update offer is skipped.
        /// </summary>
        [CommandMethod("FONTES_IP")]
        public void Initialize()
        {
            //check new version
            System.Net.WebClient wc = new System.Net.WebClient();

            string webData = string.Empty;
            try
            {
                webData = wc.DownloadString("https://updates.example/fonts/version.txt");
            }
            catch { }
            // Any response that does not contain the version tag written here counts as a newer
            // release.
            if (webData != string.Empty && !webData.Contains("V.23.07.01"))
            {
                if (MessageBox.Show("Existe uma nova versão disponível, deseja fazer o download? ",
                        "Nova Versão Disponível", MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        FolderBrowserDialog folderDialog = new FolderBrowserDialog();

                        DialogResult result = folderDialog.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            // An installer already at the chosen path is deleted before the
                            // download, and the saved file is started through the shell. Errors
                            // are shown in a message box, and loading continues.
                            string Store_file = folderDialog.SelectedPath + "\\FontesTipoSinalizacaoUpdate.msi";
                            if (System.IO.File.Exists(Store_file))
                            {
                                System.IO.File.Delete(Store_file);
                            }

                            System.Net.WebClient wc2 = new System.Net.WebClient();
                            wc2.DownloadFile(
                                new Uri("https://updates.example/fonts/FontesTipoSinalizacaoUpdate.msi"),
                                Store_file);
                            System.Diagnostics.Process p = new System.Diagnostics.Process();
                            p.StartInfo.FileName = Store_file;
                            p.Start();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Nova Versão Disponível", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            //get location of dll
            string executingDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Runs whether or not the update check succeeded.
            loc.InstallLocator(executingDir);
            //install menu
            RibbonMenu.NewMenu.AddMenu();
        }

        /// <summary>
        /// Only writes to the console; nothing is released here.
        /// </summary>
        public void Terminate()
        {
            Console.WriteLine("Cleaning up...");
        }

        /// <summary>
        /// Created once and shared by every command call. wasVisible remembers whether the palette
        /// was shown when the active document changed.
        /// </summary>
        static PaletteSet palette;
        static Boolean wasVisible;


        [CommandMethod("showPallete")]
        public void showPallete()
        {
            if (palette == null)
            {
                palette = new PaletteSet("REE", new Guid("{9C5BC1ED-AD27-48E7-BCA1-486F17E7FE57}"));
                palette.Style = PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.ShowPropertiesMenu;

                //convert image to icon for palette
                palette.Icon = Icon.FromHandle(global::GarsaLix.Properties.Resources.logo_IP.GetHicon());

                // The next lines of code have been added to fix a bug in AutoCAD when Autodesk Architecture 2012 Desktop Software is running.
                // When attempting to open the PaletteSet window while no documents are loaded, it will complain and present a null reference exception.
                // This fix checks for the presence of loaded documents, if so enable the palette, if not, disable the palette.
                DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;
                // When a document becomes current, the palette reappears only if a document is
                // present and the palette was visible before. When the last document is about to
                // close, the palette is hidden.
                docs.DocumentBecameCurrent += (s, e) => palette.Visible = e.Document != null && wasVisible;
                docs.DocumentCreated += (s, e) => palette.Visible = wasVisible;
                docs.DocumentToBeDeactivated += (s, e) => wasVisible = palette.Visible;
                docs.DocumentToBeDestroyed += (s, e) =>
                {
                    wasVisible = palette.Visible;
                    if (docs.Count == 1) palette.Visible = false;
                };


                palette.Name = "Sinalização Rodoviária";
                palette.MinimumSize = new Size(545, 530);
                palette.Size = new Size(545, 530);
                palette.DockEnabled = DockSides.Left | DockSides.Right | DockSides.Top | DockSides.Bottom;
                // The FontesForm control is placed in an ElementHost that fills the palette.
                ElementHost host = new ElementHost();
                host.AutoSize = true;
                host.Dock = DockStyle.Fill;
                host.Child = new FontesForm();
                palette.Add("Sinalização Rodoviária", host);
            }
            // Later calls only show the existing palette.
            palette.Visible = true;
        }
    }
}
