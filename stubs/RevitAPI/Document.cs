// Stands in for the Revit API: a model opened from a text file, its transactions, collector and export.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Holds a model parsed from text as one list of elements, whose ids are list position plus
    /// one, and Creation.Document and TransactionGroup work on that same list. TransactionGroup
    /// undoes changes by trimming the list back to the length it had at Start.
    /// </summary>
    public class Document
    {
        internal List<Element> Elements = new List<Element>();
        internal Category Lines = new Category(BuiltInCategory.OST_Lines, "Lines");

        // One element a line: "level E" adds a level at elevation E; "wall X1 Y1 X2 Y2 H" adds a wall
        // of height H on the last level above it.
        public Document(string path)
        {
            Category walls = new Category(BuiltInCategory.OST_Walls, "Walls");
            Settings.Categories.Add(walls);
            Settings.Categories.Add(Lines);
            Add(new ViewFamilyType { ViewFamily = ViewFamily.FloorPlan });
            Level level = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) { continue; }
                double[] v = words.Skip(1).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                if (words[0] == "level")
                {
                    level = Add(new Level { Elevation = v[0] });
                }
                else if (words[0] == "wall")
                {
                    double e = level.Elevation;
                    Add(new Wall
                    {
                        Category = walls,
                        Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(v[0], v[1], e), new XYZ(v[2], v[3], e)) },
                        Box = new BoundingBoxXYZ
                        {
                            Min = new XYZ(Math.Min(v[0], v[2]), Math.Min(v[1], v[3]), e),
                            Max = new XYZ(Math.Max(v[0], v[2]), Math.Max(v[1], v[3]), e + v[4])
                        }
                    });
                }
            }
        }

        public View ActiveView { get; } = new View();
        public Settings Settings { get; } = new Settings();
        public Creation.Document Create => new Creation.Document(this);
        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();

        public Element GetElement(ElementId id)
        {
            return Elements.FirstOrDefault(e => e.Id.IntegerValue == id.IntegerValue);
        }

        internal T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(Elements.Count + 1);
            Elements.Add(element);
            return element;
        }

        // Writes text, not DWG: the file version, then for each view one row per model curve or wall
        // whose category the view shows.
        public void Export(string folder, string name, ICollection<ElementId> viewIds, DWGExportOptions options)
        {
            List<string> rows = new List<string> { options.FileVersion.ToString() };
            foreach (ElementId id in viewIds)
            {
                View view = (View)GetElement(id);
                foreach (Element e in Elements)
                {
                    Curve curve = (e as ModelCurve)?.Curve ?? ((e as Wall)?.Location as LocationCurve)?.Curve;
                    if (curve != null && !view.Hidden.Contains(e.Category))
                    {
                        XYZ p = curve.GetEndPoint(0), q = curve.GetEndPoint(1);
                        rows.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}", e.Category.Name, p.X, p.Y, q.X, q.Y));
                    }
                }
            }
            File.WriteAllLines(Path.Combine(folder, name), rows);
        }
    }

    public class Transaction : IDisposable
    {
        /// <summary>
        /// Transactions here do nothing: Start and Commit are empty and Dispose rolls nothing back,
        /// unlike Revit, where changes need an open transaction and an uncommitted one is undone on
        /// Dispose.
        /// </summary>
        public Transaction(Document document, string name) { }
        public void Start() { }
        public void Commit() { }
        public void Dispose() { }
    }

    public class TransactionGroup : IDisposable
    {
        readonly Document document;
        int count;

        public TransactionGroup(Document document)
        {
            this.document = document;
        }

        public void Start()
        {
            count = document.Elements.Count;
        }

        // Removes every element added since Start.
        public void RollBack()
        {
            document.Elements.RemoveRange(count, document.Elements.Count - count);
        }

        public void Dispose()
        {
            RollBack();
        }
    }

    public class FilteredElementCollector
    {
        readonly Document document;
        Type type = typeof(Element);

        public FilteredElementCollector(Document document)
        {
            this.document = document;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            this.type = type;
            return this;
        }

        public IList<Element> ToElements()
        {
            return document.Elements.Where(type.IsInstanceOfType).ToList();
        }
    }

    public enum ACADVersion { R2010 }

    public class DWGExportOptions
    {
        public ACADVersion FileVersion { get; set; }
        /// <summary>
        /// Ignored here, so every view goes into the one named file, whereas Revit writes one file
        /// per view unless this is true.
        /// </summary>
        public bool MergedViews { get; set; }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        readonly DB.Document document;

        internal Document(DB.Document document)
        {
            this.document = document;
        }

        public DB.ModelCurve NewModelCurve(DB.Curve curve, DB.SketchPlane sketchPlane)
        {
            return document.Add(new DB.ModelCurve { Category = document.Lines, Curve = curve });
        }
    }

    public class Application
    {
        public DB.Plane NewPlane(DB.XYZ normal, DB.XYZ origin)
        {
            return new DB.Plane();
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Creation.Application Create { get; } = new Creation.Application();
    }
}
