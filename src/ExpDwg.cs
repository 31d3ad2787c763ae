/*
 * Draws each wall that crosses the plane one unit above a level as a model line, exports a floor
 * plan showing only those lines to a DWG file, then undoes every model change. Execute asks for
 * the target path, then runs CreateWallMidLine, which calls CreateOneWallMidLine for each wall.
 * CopyView then makes the view, and dwgExport writes it. All three work on m_doc, which Execute
 * sets first, so the other methods must not run before it. A transaction group wraps the edits and
 * is rolled back at the end, so only the exported file remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;

namespace ToBMF
{
    // 导入/导出接口
    //
    // *****************导出************************
    //
    // 选择导出模型中墙体正面处于Z=1平面上，并生成导出该二维平面为Dwg文件。
    //
    // 1. 获得所有真实Level.
    // 2. 检查每一面墙体Bounding，当墙体Bounding处于Level+1平面上时，绘制墙体位置线，并按层向上平移

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
   public class ExpDwg : IExternalCommand
    {
        /// <summary>
        /// Active document, set by Execute; every other method reads it and assumes it is already
        /// set.
        /// </summary>
        Document m_doc;

        /// <summary>
        /// 创建一条线
        /// </summary>
        /// <param name="wall">A wall</param>
        /// <param name="sortedLevels">A sorted level list</param>
        /// <param name="skplane">Z=1. Plane</param>
        public void CreateOneWallMidLine(Wall wall, SortedList sortedLevels, SketchPlane skplane)
        {
            // Z=1时。 该线就得Z的值为0
            //未考虑有斜墙情况

            if (null == wall) { return; }

            LocationCurve loca = wall.Location as LocationCurve;  //位置线为则正确，否则返回NULL

            if (null == loca) { return; }

            Line line = loca.Curve as Line;        //获得墙体的线

            // Walls whose location is not a straight line, such as arcs, are skipped.
            if (line == null) { return; }  

            // The model box, so the wall counts whatever view is open when the command runs.
            BoundingBoxXYZ bounding = wall.get_BoundingBox(null);

            // Y offset per level index, in Revit internal units, so each level's lines get their
            // own band in the drawing.
            double step = 300;                  //分层高度

            // The index i comes from the elevation order, so the lowest level (i = 0) is not
            // shifted. For example, i = 2 moves a line up 600 in Y.
            for (int i = 0; i < sortedLevels.Count; i++)
            {
                //从底层开始
                
                Level lvl = sortedLevels.GetByIndex(i) as Level;

                // The test plane sits one unit above the level, matching the header's Level+1
                // rule.
                double lvlValue = lvl.Elevation + 1;
                
                    // Both bounds are strict. With a level at 10, the plane is at 11. A wall box
                    // from Z 10 to 20 is drawn, but a wall whose top is exactly 11 is not. A wall
                    // crossing several level planes gets one line per level.
                    if (lvlValue > bounding.Min.Z && lvlValue < bounding.Max.Z)
                    {
                        //得上一层墙体位置
                        {
                            XYZ pt = line.GetEndPoint(0);

                            // Z is forced to 0 so both endpoints lie on the sketch plane through
                            // the origin; the model curve needs the line to lie in that plane.
                            XYZ ptCur = new XYZ(pt.X, pt.Y + i * step , 0);

                            XYZ pt2 = line.GetEndPoint(1);

                            XYZ ptCur2 = new XYZ(pt2.X, pt2.Y + i * step, 0);

                            Line newLine = Line.CreateBound(ptCur, ptCur2);

                            this.m_doc.Create.NewModelCurve(newLine, skplane);
                        }
                    }
                
            }

        }

        /// <summary>
        /// 墙体上移适当距离
        /// </summary>

        public Result CreateWallMidLine(ref string message)
        {
            FilteredElementCollector fcLvl = new FilteredElementCollector(m_doc);

            fcLvl.OfClass(typeof(Level));

            IList<Element> lst = fcLvl.ToElements();

            SortedList sortedLevels = new SortedList();

            foreach(Level lvl in lst)
            {
                if(null != lvl)
                {
                    // SortedList orders the levels by elevation, lowest first, so the index used
                    // for the Y shift follows height. Levels with the same elevation share one entry.
                    sortedLevels[lvl.Elevation] = lvl;
                }
            }
            

            // Level gathering above needs no transaction; only the plane and the lines below
            // change the model.
            using (Transaction transaction = new Transaction(m_doc, "MakeWallMidLine"))
            {
                transaction.Start();

                /// 设置工作平面
                XYZ basispoint = new XYZ(0.0, 0.0, 0.0);
                XYZ normal = new XYZ(0.0, 0.0, 1.0);
                // Horizontal plane through the origin with normal +Z, the plane on which every
                // wall line is drawn.
                Plane geompl = m_doc.Application.Create.NewPlane(normal, basispoint);

                SketchPlane sketchPlane = SketchPlane.Create(m_doc, geompl);


                FilteredElementCollector fcWalls = new FilteredElementCollector(m_doc);
                IList<Element> lstWalls = fcWalls.OfClass(typeof(Wall)).ToElements();
                foreach(Element Ele in lstWalls)
                {
                    Wall w = Ele as Wall;

                    CreateOneWallMidLine(w, sortedLevels, sketchPlane);
                }
                
                    
                // This commit sits inside Execute's transaction group, which later rolls it back.
                transaction.Commit();
            }

            return Result.Succeeded;
        }



        public ViewPlan CopyView(ref string message)
        {
            try
            {
                FilteredElementCollector vFamilyTypecol = new FilteredElementCollector(m_doc);

                vFamilyTypecol.OfClass(typeof(ViewFamilyType));

                IList<Element> lst = vFamilyTypecol.ToElements();

                // Stays -1 if no floor-plan view family type exists; ViewPlan.Create then gets
                // that id.
                ElementId id = new ElementId(-1);

                foreach (Element ele in lst)
                {
                    ViewFamilyType type = ele as ViewFamilyType;

                    // The first floor-plan type found is used and the search stops.
                    if (type != null && type.ViewFamily == ViewFamily.FloorPlan)
                    {
                        id = ele.Id;
                        break;
                    }
                }


                // Disposing rolls the transaction back when a step below throws.
                using Transaction transaction = new Transaction(m_doc, "CopyView");
                transaction.Start();

                FilteredElementCollector fcLvl = new FilteredElementCollector(this.m_doc).OfClass(typeof(Level));

                IList<Element> lvllist = fcLvl.ToElements();

                Categories categories = this.m_doc.Settings.Categories;
                ViewPlan viewPlan = null;
                foreach (Level l in lvllist)
                {
                    if (l != null)
                    {
                        // The plan is made for the first non-null level in collector order only;
                        // the break below ends the loop.
                        viewPlan = ViewPlan.Create(this.m_doc, id, l.Id);

                        foreach (Category c in categories)
                        {
                            if (c.get_AllowsVisibilityControl(viewPlan))
                            {
                                // Only the Lines category stays visible, which holds the model
                                // curves drawn earlier, so walls and other elements stay out of
                                // the export.
                                if (c.Id.IntegerValue == ((int)BuiltInCategory.OST_Lines))
                                {
                                    viewPlan.SetVisibility(c, true);
                                }
                                else
                                {
                                    viewPlan.SetVisibility(c, false);
                                }

                            }
                        }

                        break;
                    }
                }

                transaction.Commit();


                // Null if no non-null level was found, which Execute treats as failure.
                return viewPlan;
            }
            catch (Exception err)
            {
                // Errors go back through message; a null return tells Execute to skip the export.
                message = err.Message;

                return null;
            }
        }



        /// <summary>
        /// Dwg Export
        /// </summary>
        /// <param name="viewPlan">要导出的视图</param>
        /// <param name="message">出错信息</param>
        /// <param name="folder">导出目录</param>
        /// <param name="name">导出文件名</param>
        /// <returns>导出结果</returns>

        public Result dwgExport(ViewPlan viewPlan, ref string message, string folder, string name)
        {
            try
            {
                IList<ElementId> idlst = new List<ElementId>();

                // Only the one plan view is exported.
                idlst.Add(viewPlan.Id);

                DWGExportOptions expOp = new DWGExportOptions();

                // Output is written in the AutoCAD 2010 DWG format.
                expOp.FileVersion = ACADVersion.R2010;
                expOp.MergedViews = true;

                // Folder and file name are passed separately; Execute splits the dialog path to
                // match.
                m_doc.Export(folder, name, idlst, expOp);

                return Result.Succeeded;
            }
            catch (Exception err)
            {
                message = err.Message;

                return Result.Failed;
            }
        }


        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The path is asked for before any model work, so cancelling leaves the document
            // untouched.
            SaveFileDialog sfd = new SaveFileDialog();

            sfd.Filter = @"DWG文件|*.dwg";
            sfd.RestoreDirectory = true;
            sfd.FilterIndex = 1;

            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return Result.Cancelled;
            }

            m_doc = commandData.Application.ActiveUIDocument.Document;

            // The group collects both inner transactions so they can be undone together; disposing
            // it rolls back what an early return or an exception leaves open.
            using TransactionGroup tg = new TransactionGroup(this.m_doc);
            tg.Start();


            Result res = CreateWallMidLine(ref message);

            // A non-success result returns early; disposing the group then rolls back whatever was
            // done.
            if (res != Result.Succeeded)
            {
                return res;
            }

            ViewPlan viewPlan = CopyView(ref message);


            // Export takes a directory and a name, so the chosen full path is split here.
            string folder = Path.GetDirectoryName(sfd.FileName);

            string fileName = Path.GetFileName(sfd.FileName);
            // When CopyView fails, the result is Failed and message already holds its error text.
            res = viewPlan == null ? Result.Failed : dwgExport(viewPlan, ref message, folder, fileName);

            // Discards the drawn lines and the new view after the DWG is written; the file on disk
            // is kept either way.
            tg.RollBack();

            if (res == Result.Succeeded)
            {
                TaskDialog.Show("成功", "转换成功.");
            }

            return res;
        }
    }
}
