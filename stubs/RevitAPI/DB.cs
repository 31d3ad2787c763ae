// Stands in for the Revit API: the elements, geometry and categories of a model.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Data holders that the Document stub fills from its text model; a view keeps the categories
    /// it hides in a set that SetVisibility edits and that get_BoundingBox and Export read.
    /// </summary>
    public class ElementSet
    {
    }

    public class ElementId
    {
        public ElementId(int value)
        {
            IntegerValue = value;
        }

        public int IntegerValue { get; }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class Plane
    {
    }

    public class Curve
    {
        internal XYZ[] Ends;

        public XYZ GetEndPoint(int index)
        {
            return Ends[index];
        }
    }

    public class Line : Curve
    {
        public static Line CreateBound(XYZ start, XYZ end)
        {
            return new Line { Ends = new[] { start, end } };
        }
    }

    public class Location
    {
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; internal set; }
    }

    public enum BuiltInCategory { OST_Walls = -2, OST_Lines = -3 }

    public class Category
    {
        internal Category(BuiltInCategory id, string name)
        {
            Id = new ElementId((int)id);
            Name = name;
        }

        public ElementId Id { get; }
        internal string Name;

        /// <summary>
        /// Always true here, whatever the category, whereas Revit answers per category.
        /// </summary>
        public bool get_AllowsVisibilityControl(View view)
        {
            return true;
        }
    }

    public class Categories : List<Category>
    {
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Element
    {
        public ElementId Id { get; internal set; }
        internal Category Category;
        internal BoundingBoxXYZ Box;

        // There is no box in a view that hides the element's category.
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            return view != null && view.Hidden.Contains(Category) ? null : Box;
        }
    }

    public class Level : Element
    {
        public double Elevation { get; internal set; }
    }

    public class Wall : Element
    {
        public Location Location { get; internal set; }
    }

    public class SketchPlane : Element
    {
        /// <summary>
        /// The plane is ignored here, while Revit builds the sketch plane on it.
        /// </summary>
        public static SketchPlane Create(Document document, Plane plane)
        {
            return document.Add(new SketchPlane());
        }
    }

    public class ModelCurve : Element
    {
        internal Curve Curve;
    }

    public enum ViewFamily { FloorPlan }

    public class ViewFamilyType : Element
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    public class View : Element
    {
        internal HashSet<Category> Hidden = new HashSet<Category>();

        public void SetVisibility(Category category, bool visible)
        {
            if (visible)
            {
                Hidden.Remove(category);
            }
            else
            {
                Hidden.Add(category);
            }
        }
    }

    public class ViewPlan : View
    {
        /// <summary>
        /// The level id is ignored here, while Revit makes the plan of that level.
        /// </summary>
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            ViewFamilyType type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            if (type == null || type.ViewFamily != ViewFamily.FloorPlan)
            {
                throw new ArgumentException("The id is not a floor plan view family type.");
            }
            return document.Add(new ViewPlan());
        }
    }
}
