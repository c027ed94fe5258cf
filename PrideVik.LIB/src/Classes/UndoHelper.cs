/*
 * Keeps a separate undo history for each foot of a 3D model. Each traced change exports the
 * affected entity to an STL file in a per-machine folder, then records the file name with the
 * change's code and values. Each foot has a pair of lists that grow and shrink together, so index
 * i in the names list matches index i in the modifications list. Undo drops a foot's newest entry,
 * and DisplayModifications shows a foot's recorded changes as UndoItem rows in a panel.
 */
namespace PrideVik.LIB.Classes
{
    using PrideVik.LIB.Controls;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Entities;
    using devDept.Eyeshot.Translators;
    using PodosatControls;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal class UndoHelper
    {
        /// <summary>
        /// STL file names relative to RootPath, oldest first, kept aligned with LeftModifications
        /// by Trace and Undo.
        /// </summary>
        public List<string> LeftUndoNames { get; set; }
        public List<string> RightUndoNames { get; set; }
        public List<ModificationList> LeftModifications { get; set; }
        public List<ModificationList> RightModifications { get; set; }
        public string RootPath { get; set; }
        public SolidColorBrush ActivatedColor = new SolidColorBrush(Color.FromArgb(255, 26, 0, 214));
        public SolidColorBrush NormalColor = new SolidColorBrush(Color.FromArgb(255, 111, 93, 245));
        /// <summary>Without a root, the history goes to the 3D root's Undo folder.</summary>
        public UndoHelper(string _rootPath = null)
        {
            if (_rootPath == null) _rootPath = Tools.Root + @"Undo\";
            // With no argument the folder becomes Tools.Root + "Undo\" + machine name + "\", so
            // each computer gets its own folder.
            RootPath = _rootPath + System.Environment.MachineName + @"\";
            try
            {
                // Clearing the folder at construction drops snapshots from earlier sessions; a
                // failed delete is ignored, and Trace recreates the folder when needed.
                if (Directory.Exists(RootPath))
                    Directory.Delete(RootPath, true);
            }
            catch (Exception exc) { }
            LeftUndoNames = new List<string>();
            RightUndoNames = new List<string>();
            LeftModifications = new List<ModificationList>();
            RightModifications = new List<ModificationList>();
        }
        public bool Trace(Model model, string entityData, bool left, string code, double value, double? previousValue = null)
        {
            bool traced = false;
            try
            {
                if (!Directory.Exists(RootPath))
                {
                    Directory.CreateDirectory(RootPath);
                }
                // If no entity's EntityData text matches, tracedEntity is null and Selected throws; the
                // catch then makes Trace return false with nothing recorded.
                var tracedEntity = ((devDept.Eyeshot.Environment)model).Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData);
                // Unselect everything
                ((devDept.Eyeshot.Environment)model).Entities.ForEach(ro => ro.Selected = false);
                // Only the traced entity stays selected, because SavePiece exports with
                // SelectedOnly and would otherwise write every selected entity.
                tracedEntity.Selected = true;
                // The name is the first 12 characters of a new GUID plus ".stl", e.g.
                // "3f2a9c1b-7d4e.stl".
                var fileName = Guid.NewGuid().ToString().Substring(0, 12) + ".stl";
                SavePiece(model, RootPath + fileName);
                if (left)
                {
                    this.LeftUndoNames.Add(fileName);
                    this.LeftModifications.Add(new ModificationList
                    {
                        Code = code,
                        Value = value,
                        PreviousValue = previousValue
                    });
                }
                else
                {
                    this.RightUndoNames.Add(fileName);
                    this.RightModifications.Add(new ModificationList
                    {
                        Code = code,
                        Value = value,
                        PreviousValue = previousValue
                    });
                }
                tracedEntity.Selected = false;
                // Reached only when the lookup, the export and the appends all succeeded; an
                // exception leaves traced false.
                traced = true;
            }
            catch (Exception exc)
            {

            }
            return traced;
        }
        public bool Undo(string foot)
        {
            // The match on "left" ignores case; any other value, including misspellings, undoes
            // the right foot. The foot needs at least one traced entry, since the last index is
            // read without a check.
            if (foot.ToLower() == "left")
            {
                LeftUndoNames.Remove(LeftUndoNames[LeftUndoNames.Count - 1]);
                this.LeftModifications.Remove(LeftModifications[LeftModifications.Count - 1]);
                // True tells the caller that this foot's history is now empty.
                return LeftUndoNames.Count == 0; 
            }
            else
            {
                this.RightUndoNames.Remove(RightUndoNames[RightUndoNames.Count - 1]);
                this.RightModifications.Remove(RightModifications[RightModifications.Count - 1]);
                return RightUndoNames.Count == 0;
            }
        }


        private string SavePiece(Model model, string destinationFileName)
        {
            string fileName = destinationFileName;
            // SelectedOnly limits the STL to the entity Trace left selected; the returned path
            // equals the input, and Trace does not use it.
            WriteSTL stlExporter = new WriteSTL(new WriteParams((devDept.Eyeshot.Environment)model, false) { SelectedOnly = true }, fileName, false);
            stlExporter.DoWork();
            return fileName;
        }

        internal void DisplayModifications(StackPanel sp, bool left)
        {
            // The panel is rebuilt from scratch: it lists the foot's changes oldest first, with
            // each caption looked up under "effects" by its Code.
            sp.Children.Clear();
            if (left)
            {
                foreach(var o in LeftModifications)
                {
                    sp.Children.Add(new UndoItem(MultiLanguageHelper.GetCaption(PodosatControls.Tools.CaptionList, "effects", o.Code), o.Value));
                }
            }
            else
            {
                foreach (var o in RightModifications)
                {
                    sp.Children.Add(new UndoItem(MultiLanguageHelper.GetCaption(PodosatControls.Tools.CaptionList, "effects", o.Code), o.Value));
                }
            }
            // sp must sit in a ScrollViewer whose parent is a Grid; that Grid's first child is
            // shown only while at least one entry exists.
            if (sp.Children.Count > 0)
            {
                ((sp.Parent as ScrollViewer).Parent as Grid).Children[0].Visibility = Visibility.Visible;
            }
            else
            {
                ((sp.Parent as ScrollViewer).Parent as Grid).Children[0].Visibility = Visibility.Collapsed;
            }
        }
    }
}
