/*
 * Declares, as one slice of the partial conceptor control class, a nested delegate type whose
 * handlers take only a sender object and return nothing.
 */
using Podosat3DCore.Core;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls;
using PodosatControls.SecondaryControls.Validation;
using System.Windows.Media.Animation;
using PrideVik.LIB.Classes;
using PrideVik.LIB;
using devDept.Eyeshot.Entities;
using PodosatControls.SecondaryControls.Atelier;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using PodosatControls.SecondaryControls;
using Telerik.Windows.Controls;
using PodosatControls.Podosat7WebService;
using System.Windows.Controls.Primitives;

namespace PodosatAtelier
{
    /// <summary>
    /// Interaction logic for ClassicSoleConceptor.xaml
    /// </summary>
    public partial class ClassicSoleConceptor : UserControl, INotifyPropertyChanged
    {
        #region ----------------------- Events -----------------------

        /// <summary>
        /// Unlike the standard EventHandler pattern, this signature has no event-arguments
        /// parameter, so a matching handler receives only the sender and must get any other details
        /// from that object.
        /// </summary>
        public delegate void ClosedEventHandler(object sender);

        #endregion


    }
}
