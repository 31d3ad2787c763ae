// Stands in for Revit itself: opens a model, loads the command that an .addin manifest names and runs it.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Revit
{
    class Program
    {
        // Arguments: the model file, then the .addin manifest.
        [STAThread]
        static void Main(string[] args)
        {
            Document document = new Document(args[0]);
            XElement addIn = XDocument.Load(args[1]).Root.Element("AddIn");
            string folder = Path.GetDirectoryName(Path.GetFullPath(args[1]));
            Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Element("Assembly")));
            IExternalCommand command = (IExternalCommand)assembly.CreateInstance((string)addIn.Element("FullClassName"));
            string message = "";
            Result result = command.Execute(new ExternalCommandData(document), ref message, new ElementSet());
            Console.WriteLine(result + " " + message);
        }
    }
}
