/*
 * Builds an "IP" tab on the AutoCAD ribbon with one panel that holds a single large button, and
 * runs that button's command in the active drawing. AddMenu replaces any existing "IP" tab, then
 * addContent and AddButton build the panel. Images turns the embedded logo bitmap into the WPF
 * image the button shows. When clicked, the button's CommandParameter string is sent to the active
 * document by RibbonCommandHandler.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows;
using System;
using System.Windows.Input;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Controls;

namespace GarsaLix
{
  /// <summary>
  /// MenuCinta
  /// </summary>
  class RibbonMenu
  {
    public RibbonMenu()
    {

    }

    /// <summary>
    /// Añade el menu a la cinta de opciones.
    /// </summary>
    public class NewMenu
    {
      /// <summary>
      /// Adicionar el menú para acceder a la funcionalidades de la aplicación
      /// </summary>
      public static void AddMenu()
      {
        //Incluir el menu en la cinta de opciones

        RibbonControl ribbon = ComponentManager.Ribbon;

        // ComponentManager.Ribbon is null until the ribbon exists, and in that case no menu is
        // added.
        if (ribbon != null)
        {
          // Removing an existing "IP" tab before adding a new one keeps repeated calls from
          // stacking duplicate tabs.
          RibbonTab rtab = ribbon.FindTab("IP");
          if (rtab != null)
          {
            ribbon.Tabs.Remove(rtab);
          }
          rtab = new RibbonTab();
          rtab.Title = "IP";
          rtab.Id = "IP";
          ribbon.Tabs.Add(rtab);
          addContent(rtab);
        }
      }

      private static void addContent(RibbonTab rtab)
      {
        rtab.Panels.Add(AddButton());
      }

      private static RibbonPanel AddButton()
      {
        RibbonPanelSource panelSource = new RibbonPanelSource
        {
          Title = "Northwind Estradas",
        };

        RibbonPanel panel = new RibbonPanel
        {
          Source = panelSource,
        };

        RibbonButton dialogLauncher = new RibbonButton
        {
          Name = "Fontes IP",
        };

        panelSource.DialogLauncher = dialogLauncher;

        // The trailing space in "showPallete " acts like pressing Enter on the AutoCAD command
        // line, so the command runs instead of waiting for more input.
        RibbonButton fontesButton = new RibbonButton
        {
          Name = "Fontes IP",
          ShowText = true,
          Text = "Fontes IP",
          Id = "Fontes IP",
          LargeImage = Images.getBitmap(Properties.Resources.logo_IP, 32, 32),
          Orientation = Orientation.Vertical,
          ShowImage = true,
          Size = RibbonItemSize.Large,
          CommandHandler = new RibbonCommandHandler(),
          CommandParameter = "showPallete "
        };

        panelSource.Items.Add(fontesButton);

        return panel;
      }
    }

    public class RibbonCommandHandler : ICommand
    {
      /// <summary>
      /// Always returning true keeps the button enabled at all times.
      /// </summary>
      public bool CanExecute(object parameter)
      {
        return true;
      }

      public event EventHandler CanExecuteChanged;

      public void Execute(object parameter)
      {
        // Only a RibbonButton parameter is handled, and its CommandParameter is the command text
        // sent; any other parameter does nothing.
        if (parameter is RibbonButton)
        {
          RibbonButton b = parameter as RibbonButton;
          Document doc = Application.DocumentManager.MdiActiveDocument;
          // Activates the document and echoes the command on the command line; with no drawing open, nothing is sent.
          doc?.SendStringToExecute(b.CommandParameter.ToString(), true, false, true);
        }
      }
    }

    //Converter imagens para o tipo necessário
    public class Images
    {
      /// <summary>
      /// The bitmap is written to a memory stream as PNG and decoded by the BitmapImage;
      /// DecodePixelHeight and DecodePixelWidth scale it, so the 32, 32 call gives a 32×32 icon.
      /// </summary>
      public static BitmapImage getBitmap(Bitmap image, int height, int width)
      {
        MemoryStream memory = new MemoryStream();
        image.Save(memory, ImageFormat.Png);
        BitmapImage myBitmapImage = new BitmapImage();
        myBitmapImage.BeginInit();
        myBitmapImage.StreamSource = memory;
        myBitmapImage.DecodePixelHeight = height;
        myBitmapImage.DecodePixelWidth = width;
        myBitmapImage.EndInit();
        return myBitmapImage;
      }
    }
  }
}
