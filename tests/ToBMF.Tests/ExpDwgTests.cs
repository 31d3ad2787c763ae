/*
 * Runs the ExpDwg command on a model written as text, with a timer that fills the newest open
 * form's file-name box and presses its accept or cancel button. Then checks the exported rows and
 * that none of the command's curves or plans are left, or that a cancel creates no file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace ToBMF.Tests
{
    public class ExpDwgTests
    {
        static Document Open(string model)
        {
            // GetTempFileName creates an empty file, which the model text then overwrites.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, model);
            return new Document(path);
        }

        // Runs the command as Revit does; the path is typed in the save dialog, which is then saved or cancelled.
        static Result Run(Document document, string path, bool save)
        {
            // A Windows Forms timer ticks on this thread's message loop, so it can fire only once
            // the command's dialog is pumping messages.
            Timer timer = new Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                // Stopped first so the dialog is filled and closed only once.
                timer.Stop();
                // The most recently opened form is taken to be the command's save dialog.
                Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                FileNameBox(dialog).Text = path;
                (save ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
            };
            timer.Start();
            string message = "";
            return new ExpDwg().Execute(new ExternalCommandData(document), ref message, new ElementSet());
        }

        /// <summary>
        /// Depth-first search for the first editable combo box (DropDown style); gives null if
        /// there is none, and then setting Text in the tick throws.
        /// </summary>
        static ComboBox FileNameBox(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                ComboBox box = control as ComboBox;
                if (box != null && box.DropDownStyle == ComboBoxStyle.DropDown) { return box; }
                box = FileNameBox(control);
                if (box != null) { return box; }
            }
            return null;
        }

        static string NewPath()
        {
            // A new GUID name, so the file cannot exist before the run and CancelWritesNothing can
            // test for it.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
        }

        [Fact]
        public void ExportDrawsEachWallOncePerStraddledLevelAndRollsBack()
        {
            // Levels out of elevation order, one of them twice; the second wall spans both levels, the
            // third one's top touches the upper level's plane (3001). The active view hides the walls.
            Document document = Open("level 3000\nwall 0 0 100 0 500\n\nlevel 0\nwall 0 0 0 100 6000\nwall 5 5 6 6 3001\nlevel 0\n");
            document.ActiveView.SetVisibility(document.Settings.Categories[0], false);
            string path = NewPath();

            Assert.Equal(Result.Succeeded, Run(document, path, true));

            Assert.Equal(new[] { "R2010", "Lines 0 300 100 300", "Lines 0 0 0 100", "Lines 0 300 0 400", "Lines 5 5 6 6" },
                File.ReadAllLines(path));
            // Neither model curves nor plan views remain afterwards, so everything the command
            // added was rolled back.
            Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(ModelCurve)).ToElements());
            Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(ViewPlan)).ToElements());
        }

        [Fact]
        public void CancelWritesNothing()
        {
            string path = NewPath();

            Assert.Equal(Result.Cancelled, Run(Open("level 0\nwall 0 0 100 0 3000\n"), path, false));

            Assert.False(File.Exists(path));
        }
    }
}
