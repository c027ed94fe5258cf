/*
 * Holds the state of a WPF user control that raises property-change notifications and can be
 * disposed: mouse-drag tracking, shape-resizing, cursor-height and undo helpers, a web service
 * client, animation storyboards, and the current 3D editing tool, mode and entities.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PrideVik.LIB.Classes;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Point = System.Windows.Point;
using Point3D = devDept.Geometry.Point3D;

namespace PrideVik.LIB {
    public partial class ucIntegration : UserControl, INotifyPropertyChanged, IDisposable {
        /// <summary>
        /// Drag tracking: a pressed flag, a dragging flag and the point where the press began.
        /// </summary>
        bool _isDown;
        bool _isDragging;
        Point _startPoint;
        UIElement _realDragSource;
        ShapeResizer resizer = new ShapeResizer();
        CursorHeightHelper heightHelper = new CursorHeightHelper();

        /// <summary>
        /// The service client is created with each control instance, before any constructor body
        /// runs.
        /// </summary>
        PodosatControls.Podosat7WebService.ServiceClient sc = new PodosatControls.Podosat7WebService.ServiceClient();


        private System.Drawing.Printing.PrintDocument printDocument1;

        /// <summary>
        /// These storyboard fields start null and must be assigned before any of them is started.
        /// </summary>
        Storyboard sbMessage;
        Storyboard sbProcess;
        Storyboard sbInsoleGeneration;
        Storyboard sbLeftBigger;
        Storyboard sbRightBigger;
        Storyboard sbBurgerExpand;
        Storyboard sbBurgerCollapse;
        Storyboard sbShowMessage;
        Storyboard sbThermoSaved;

        UndoHelper undoHelper = new UndoHelper();

        Storyboard sbScanGridCollapse;
        Storyboard sbScanGridExpand;

        private bool _advancedObjectManipulation = false;
        private Correction _selectedCorrection;
        private Correction _selectedFootScan;

        private Entity orientationIconL;
        private Entity orientationIconR;
        private double lastRotationValue;
        private Entity selectedLabel;
        /// <summary>
        /// A new control starts with the MyHeight tool in Measure mode.
        /// </summary>
        private SelectedTool selectedTool = SelectedTool.MyHeight;
        private Entity activeEntity;
        private Mode mode = Mode.Measure;
        private Point3D moveFrom;
        /// <summary>
        /// Both arrow mesh arrays stay null until they are filled.
        /// </summary>
        private Mesh[] tempArrows;
        private Mesh[] tempRotateArrows;
        private Visibility _priceVisibility;

        private string projectPath;
    }
}
