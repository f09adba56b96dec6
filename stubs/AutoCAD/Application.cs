// Stand-in for AutoCAD's .NET API (application, documents and editor): one document on a new
// drawing. Its command line is standard input, ahead of which come the strings that
// SendStringToExecute sends; the editor writes to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Windows.StatusBar StatusBar { get; } = new Windows.StatusBar();
        public static object Preferences { get; } = new Preferences();
    }

    public class Preferences
    {
        public PreferencesFiles Files { get; } = new PreferencesFiles();
    }

    public class PreferencesFiles
    {
        public string TempFilePath => Path.GetTempPath();
    }

    /// <summary>
    /// The command line: the strings sent to it, one command or answer each, then standard input.
    /// </summary>
    public static class CommandLine
    {
        public static readonly Queue<string> Pending = new Queue<string>();

        public static string ReadLine() => Pending.Count > 0 ? Pending.Dequeue() : Console.ReadLine();
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public Document Document { get; set; }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; } = new Document();
        public int Count => 1;
        public event EventHandler<DocumentCollectionEventArgs> DocumentBecameCurrent;
        public event EventHandler<DocumentCollectionEventArgs> DocumentCreated;
        public event EventHandler<DocumentCollectionEventArgs> DocumentToBeDeactivated;
        public event EventHandler<DocumentCollectionEventArgs> DocumentToBeDestroyed;
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class Document
    {
        public Database Database { get; } = new Database(true, false);
        public Editor Editor { get; } = new Editor();
        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;
        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>
        /// Sends the string to the command line, where a space or a new line ends each command.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            foreach (string item in command.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                CommandLine.Pending.Enqueue(item);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => ApplicationServices.Application.DocumentManager;
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK, Cancel }

    public class PromptPointResult
    {
        public PromptStatus Status { get; set; }
        public Point3d Value { get; set; }
    }

    public class Editor
    {
        public void WriteMessage(string message) => Console.Write(message);

        /// <summary>
        /// Reads the point from the command line as "x,y" or "x,y,z"; anything else cancels.
        /// </summary>
        public PromptPointResult GetPoint(string message)
        {
            WriteMessage(message + ": ");
            string[] parts = (ApplicationServices.CommandLine.ReadLine() ?? "").Split(',');
            double[] xyz = new double[3];
            bool ok = parts.Length == 2 || parts.Length == 3;
            for (int i = 0; ok && i < parts.Length; i++)
                ok = double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i]);
            return new PromptPointResult
            {
                Status = ok ? PromptStatus.OK : PromptStatus.Cancel,
                Value = new Point3d(xyz[0], xyz[1], xyz[2])
            };
        }
    }
}
