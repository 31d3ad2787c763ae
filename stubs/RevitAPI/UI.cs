// Stands in for the Revit API: the attributes and UI types that an external command uses.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    /// <summary>
    /// TaskDialog.Show prints to the console instead of showing a dialog, and both attributes
    /// ignore their arguments.
    /// </summary>
    public enum TransactionMode { Manual }

    public enum RegenerationOption { Manual }

    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }

    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(Document document)
        {
            Application = new UIApplication { ActiveUIDocument = new UIDocument { Document = document } };
        }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; internal set; }
    }

    public class UIDocument
    {
        public Document Document { get; internal set; }
    }

    public static class TaskDialog
    {
        public static void Show(string title, string text)
        {
            Console.WriteLine(title + ": " + text);
        }
    }
}
