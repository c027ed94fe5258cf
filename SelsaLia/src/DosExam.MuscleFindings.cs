/*
 * Each pair of handlers records, for one muscle finding on the current exam, which sides are
 * marked. The choice is stored as the string "", "G", "D" or "GD" on a CurrentExam property, and a
 * matching side image is shown or collapsed. A left handler only adds or removes the G letter and
 * touches only its _G1 image. A right handler does the same for D and its _D1 image, so both
 * handlers of a pair share one property and must agree on its spellings. Every handler ends by
 * calling UpdateAndSaveScreen after the property and the image are both set.
 */
using PodosatLogManager;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace SelsaLia
{
    public partial class DosExam : UserControl
    {
        /// <summary>
        /// Toggles the G side of the Angulaire finding. "G" and "GD" are tested first because in
        /// those states G is present and must be removed. "D" gains G, and anything else, including
        /// "" and null, becomes plain "G". Two clicks from any recognized state return to it, for
        /// example "D" -&gt; "GD" -&gt; "D".
        /// </summary>
        private void ucLeftRight_LAngulaire(object sender)
        {
            // String == in C# compares whole strings ordinally and accepts null, so a null
            // property fails every test and lands in the final branch.
            if (CurrentExam.Exbo_Angulaire == "G")
            {
                img_Angulaire_G1.Visibility = Visibility.Collapsed;
                // Removing the only marked side leaves the empty string rather than null; the
                // final branch treats both the same way.
                CurrentExam.Exbo_Angulaire = "";
            }
            else if (CurrentExam.Exbo_Angulaire == "GD")
            {
                img_Angulaire_G1.Visibility = Visibility.Collapsed;
                // Dropping G from "GD" keeps the right marker, and the _D1 image is left as it is
                // because this handler never touches it.
                CurrentExam.Exbo_Angulaire = "D";
            }
            else if (CurrentExam.Exbo_Angulaire == "D")
            {
                img_Angulaire_G1.Visibility = Visibility.Visible;
                // G is placed before D, so the both-sides state written by these handlers is
                // spelled "GD". That is the only two-letter form any test here matches; "DG" would
                // fall to the final branch.
                CurrentExam.Exbo_Angulaire = "GD";
            }
            else
            {
                // Reached for "", null or any value not matched above, and the result is "G" alone
                // whatever the earlier content was.
                img_Angulaire_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Angulaire = "G";
            }

            // Called only after the property and the image are both updated, so
            // UpdateAndSaveScreen sees the new value with the image already matching it.
            UpdateAndSaveScreen();
        }
        
        /// <summary>
        /// Mirror of the left Angulaire handler for the D letter. It tests "D" and "GD" to remove
        /// the right marker and "G" to add it, and otherwise writes "D". Trace from "": right gives
        /// "D", left gives "GD", right gives "G", left gives "".
        /// </summary>
        private void ucLeftRight_RAngulaire(object sender)
        {
            if (CurrentExam.Exbo_Angulaire == "D")
            {
                img_Angulaire_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Angulaire = "";
            }
            else if (CurrentExam.Exbo_Angulaire == "GD")
            {
                img_Angulaire_D1.Visibility = Visibility.Collapsed;
                // Removing D from "GD" leaves "G", so the left image set by the other handler
                // stays visible and still matches the property.
                CurrentExam.Exbo_Angulaire = "G";
            }
            else if (CurrentExam.Exbo_Angulaire == "G")
            {
                img_Angulaire_D1.Visibility = Visibility.Visible;
                // Appending D to the existing "G" gives "GD", the same letter order the left
                // handler produces, so the both-sides state keeps one spelling.
                CurrentExam.Exbo_Angulaire = "GD";
            }
            else
            {
                // Any other value, null included, becomes "D" and shows only this side's image.
                img_Angulaire_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Angulaire = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Same four-state toggle as the Angulaire handlers, applied to Exbo_Rhomboide and
        /// img_Rhomboide_G1. Trace from "GD": this click collapses the left image and leaves "D",
        /// and a second click shows it again and restores "GD".
        /// </summary>
        private void ucLeftRight_LRhomboide(object sender)
        {
            if (CurrentExam.Exbo_Rhomboide == "G")
            {
                // Collapsed, unlike Hidden, removes the image from layout as well as from view.
                img_Rhomboide_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Rhomboide = "";
            }
            else if (CurrentExam.Exbo_Rhomboide == "GD")
            {
                img_Rhomboide_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Rhomboide = "D";
            }
            else if (CurrentExam.Exbo_Rhomboide == "D")
            {
                img_Rhomboide_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Rhomboide = "GD";
            }
            else
            {
                img_Rhomboide_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Rhomboide = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right-side counterpart for Exbo_Rhomboide. It reads the same property the left handler
        /// writes, so the order of clicks between the two decides the combined value. Example from
        /// "": left then right gives "G" then "GD".
        /// </summary>
        private void ucLeftRight_RRhomboide(object sender)
        {
            if (CurrentExam.Exbo_Rhomboide == "D")
            {
                img_Rhomboide_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Rhomboide = "";
            }
            else if (CurrentExam.Exbo_Rhomboide == "GD")
            {
                img_Rhomboide_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Rhomboide = "G";
            }
            else if (CurrentExam.Exbo_Rhomboide == "G")
            {
                // Shown here because the property held only the left marker and this click adds
                // the right one.
                img_Rhomboide_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Rhomboide = "GD";
            }
            else
            {
                img_Rhomboide_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Rhomboide = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Toggles the left marker of Exbo_Dentele and img_Dentele_G1. The tests are
        /// case-sensitive, so a stored "g" or "gd" matches nothing; it becomes "G" and the left
        /// image is shown.
        /// </summary>
        private void ucLeftRight_LDentele(object sender)
        {
            if (CurrentExam.Exbo_Dentele == "G")
            {
                img_Dentele_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Dentele = "";
            }
            else if (CurrentExam.Exbo_Dentele == "GD")
            {
                img_Dentele_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Dentele = "D";
            }
            else if (CurrentExam.Exbo_Dentele == "D")
            {
                img_Dentele_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Dentele = "GD";
            }
            else
            {
                img_Dentele_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Dentele = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right marker of Exbo_Dentele. From "G" a click yields "GD" and shows img_Dentele_D1, and
        /// a further click yields "G" again and collapses it. The left marker and its image are
        /// untouched throughout.
        /// </summary>
        private void ucLeftRight_RDentele(object sender)
        {
            if (CurrentExam.Exbo_Dentele == "D")
            {
                img_Dentele_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Dentele = "";
            }
            else if (CurrentExam.Exbo_Dentele == "GD")
            {
                img_Dentele_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Dentele = "G";
            }
            else if (CurrentExam.Exbo_Dentele == "G")
            {
                img_Dentele_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Dentele = "GD";
            }
            else
            {
                img_Dentele_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Dentele = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Dorsal and img_Dorsal_G1. Each recognized value matches exactly one
        /// test, so the outcome depends only on the current value, not on how it was reached or on
        /// the order of the tests.
        /// </summary>
        private void ucLeftRight_LDorsal(object sender)
        {
            if (CurrentExam.Exbo_Dorsal == "G")
            {
                img_Dorsal_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Dorsal = "";
            }
            else if (CurrentExam.Exbo_Dorsal == "GD")
            {
                img_Dorsal_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Dorsal = "D";
            }
            else if (CurrentExam.Exbo_Dorsal == "D")
            {
                img_Dorsal_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Dorsal = "GD";
            }
            else
            {
                img_Dorsal_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Dorsal = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Dorsal and img_Dorsal_D1. Sequence from null: "D", then "" on the
        /// next click, after which the value is the empty string rather than null.
        /// </summary>
        private void ucLeftRight_RDorsal(object sender)
        {
            if (CurrentExam.Exbo_Dorsal == "D")
            {
                img_Dorsal_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Dorsal = "";
            }
            else if (CurrentExam.Exbo_Dorsal == "GD")
            {
                img_Dorsal_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Dorsal = "G";
            }
            else if (CurrentExam.Exbo_Dorsal == "G")
            {
                img_Dorsal_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Dorsal = "GD";
            }
            else
            {
                img_Dorsal_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Dorsal = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Gouttier. The property and img_Gouttier_G1 are written in the same
        /// branch, so after each click the image is visible exactly when the value contains G,
        /// provided the two agreed before the click.
        /// </summary>
        private void ucLeftRight_LGouttier(object sender)
        {
            if (CurrentExam.Exbo_Gouttier == "G")
            {
                img_Gouttier_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gouttier = "";
            }
            else if (CurrentExam.Exbo_Gouttier == "GD")
            {
                img_Gouttier_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gouttier = "D";
            }
            else if (CurrentExam.Exbo_Gouttier == "D")
            {
                img_Gouttier_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gouttier = "GD";
            }
            else
            {
                img_Gouttier_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gouttier = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Gouttier. It keeps img_Gouttier_D1 visible exactly when the value
        /// holds D, under the same condition that image and value agreed beforehand. Example: "GD"
        /// becomes "G" and the right image collapses.
        /// </summary>
        private void ucLeftRight_RGouttier(object sender)
        {
            if (CurrentExam.Exbo_Gouttier == "D")
            {
                img_Gouttier_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gouttier = "";
            }
            else if (CurrentExam.Exbo_Gouttier == "GD")
            {
                img_Gouttier_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gouttier = "G";
            }
            else if (CurrentExam.Exbo_Gouttier == "G")
            {
                img_Gouttier_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gouttier = "GD";
            }
            else
            {
                img_Gouttier_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gouttier = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Lombe and img_Lombe_G1. Four clicks alternating left and right from
        /// "" pass through "G", "GD", "D" and "", returning to the start.
        /// </summary>
        private void ucLeftRight_LLombe(object sender)
        {
            if (CurrentExam.Exbo_Lombe == "G")
            {
                img_Lombe_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Lombe = "";
            }
            else if (CurrentExam.Exbo_Lombe == "GD")
            {
                img_Lombe_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Lombe = "D";
            }
            else if (CurrentExam.Exbo_Lombe == "D")
            {
                img_Lombe_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Lombe = "GD";
            }
            else
            {
                img_Lombe_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Lombe = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Lombe with img_Lombe_D1. Whole-string equality means "GD" never
        /// satisfies the "G" test, so the two branches cannot both apply whatever their order.
        /// </summary>
        private void ucLeftRight_RLombe(object sender)
        {
            if (CurrentExam.Exbo_Lombe == "D")
            {
                img_Lombe_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Lombe = "";
            }
            else if (CurrentExam.Exbo_Lombe == "GD")
            {
                img_Lombe_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Lombe = "G";
            }
            else if (CurrentExam.Exbo_Lombe == "G")
            {
                img_Lombe_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Lombe = "GD";
            }
            else
            {
                img_Lombe_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Lombe = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Piriforme and img_Piriforme_G1. From "D" it adds the left marker,
        /// giving "GD" and showing the left image beside the right one when the right image was in
        /// step with the value.
        /// </summary>
        private void ucLeftRight_LPiriforme(object sender)
        {
            if (CurrentExam.Exbo_Piriforme == "G")
            {
                img_Piriforme_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Piriforme = "";
            }
            else if (CurrentExam.Exbo_Piriforme == "GD")
            {
                img_Piriforme_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Piriforme = "D";
            }
            else if (CurrentExam.Exbo_Piriforme == "D")
            {
                img_Piriforme_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Piriforme = "GD";
            }
            else
            {
                img_Piriforme_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Piriforme = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Piriforme. A value of "" or null takes the final branch, producing
        /// "D" and showing img_Piriforme_D1.
        /// </summary>
        private void ucLeftRight_RPiriforme(object sender)
        {
            if (CurrentExam.Exbo_Piriforme == "D")
            {
                img_Piriforme_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Piriforme = "";
            }
            else if (CurrentExam.Exbo_Piriforme == "GD")
            {
                img_Piriforme_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Piriforme = "G";
            }
            else if (CurrentExam.Exbo_Piriforme == "G")
            {
                img_Piriforme_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Piriforme = "GD";
            }
            else
            {
                img_Piriforme_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Piriforme = "D";
            }

            // Runs on every call whichever branch was taken, so each toggle triggers exactly one
            // UpdateAndSaveScreen.
            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Gluteal and img_Gluteal_G1. Removing G from "GD" hands the property
        /// back as "D", so the right marker survives a left click.
        /// </summary>
        private void ucLeftRight_LGluteal(object sender)
        {
            if (CurrentExam.Exbo_Gluteal == "G")
            {
                img_Gluteal_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gluteal = "";
            }
            else if (CurrentExam.Exbo_Gluteal == "GD")
            {
                img_Gluteal_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gluteal = "D";
            }
            else if (CurrentExam.Exbo_Gluteal == "D")
            {
                img_Gluteal_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gluteal = "GD";
            }
            else
            {
                img_Gluteal_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gluteal = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Gluteal. Trace from "G": one click gives "GD" with img_Gluteal_D1
        /// shown, and a second gives "G" with it collapsed.
        /// </summary>
        private void ucLeftRight_RGluteal(object sender)
        {
            if (CurrentExam.Exbo_Gluteal == "D")
            {
                img_Gluteal_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gluteal = "";
            }
            else if (CurrentExam.Exbo_Gluteal == "GD")
            {
                img_Gluteal_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gluteal = "G";
            }
            else if (CurrentExam.Exbo_Gluteal == "G")
            {
                img_Gluteal_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gluteal = "GD";
            }
            else
            {
                img_Gluteal_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gluteal = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle pairing property Exbo_Semitendieux with image img_SemiTendieux_G1. The two
        /// names differ in capitalisation, so a case-sensitive search for one does not find the
        /// other when renaming.
        /// </summary>
        private void ucLeftRight_LSemiTendieux(object sender)
        {
            if (CurrentExam.Exbo_Semitendieux == "G")
            {
                img_SemiTendieux_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Semitendieux = "";
            }
            else if (CurrentExam.Exbo_Semitendieux == "GD")
            {
                img_SemiTendieux_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Semitendieux = "D";
            }
            else if (CurrentExam.Exbo_Semitendieux == "D")
            {
                img_SemiTendieux_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Semitendieux = "GD";
            }
            else
            {
                img_SemiTendieux_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Semitendieux = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Semitendieux and img_SemiTendieux_D1. From "GD" the click leaves
        /// "G" and collapses only the right image.
        /// </summary>
        private void ucLeftRight_RSemiTendieux(object sender)
        {
            if (CurrentExam.Exbo_Semitendieux == "D")
            {
                img_SemiTendieux_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Semitendieux = "";
            }
            else if (CurrentExam.Exbo_Semitendieux == "GD")
            {
                img_SemiTendieux_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Semitendieux = "G";
            }
            else if (CurrentExam.Exbo_Semitendieux == "G")
            {
                img_SemiTendieux_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Semitendieux = "GD";
            }
            else
            {
                img_SemiTendieux_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Semitendieux = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Bicepsfemoral and img_BicepsFemoral_G1. Any value outside the four
        /// recognized spellings is replaced by "G", so one click brings unexpected data to a known
        /// state.
        /// </summary>
        private void ucLeftRight_LBicepsFemoral(object sender)
        {
            if (CurrentExam.Exbo_Bicepsfemoral == "G")
            {
                img_BicepsFemoral_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Bicepsfemoral = "";
            }
            else if (CurrentExam.Exbo_Bicepsfemoral == "GD")
            {
                img_BicepsFemoral_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Bicepsfemoral = "D";
            }
            else if (CurrentExam.Exbo_Bicepsfemoral == "D")
            {
                img_BicepsFemoral_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Bicepsfemoral = "GD";
            }
            else
            {
                img_BicepsFemoral_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Bicepsfemoral = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Bicepsfemoral. Like every right handler here, it writes only "",
        /// "G", "GD" or "D", so a value written by these handlers matches one of the tests on the
        /// next click.
        /// </summary>
        private void ucLeftRight_RBicepsFemoral(object sender)
        {
            if (CurrentExam.Exbo_Bicepsfemoral == "D")
            {
                img_BicepsFemoral_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Bicepsfemoral = "";
            }
            else if (CurrentExam.Exbo_Bicepsfemoral == "GD")
            {
                img_BicepsFemoral_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Bicepsfemoral = "G";
            }
            else if (CurrentExam.Exbo_Bicepsfemoral == "G")
            {
                img_BicepsFemoral_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Bicepsfemoral = "GD";
            }
            else
            {
                img_BicepsFemoral_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Bicepsfemoral = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Tenseurfl and img_TenseurFL_G1. Example from "D": the left image
        /// becomes visible and the value becomes "GD", and clicking again collapses it and restores
        /// "D".
        /// </summary>
        private void ucLeftRight_LTenseurFL(object sender)
        {
            if (CurrentExam.Exbo_Tenseurfl == "G")
            {
                img_TenseurFL_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tenseurfl = "";
            }
            else if (CurrentExam.Exbo_Tenseurfl == "GD")
            {
                img_TenseurFL_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tenseurfl = "D";
            }
            else if (CurrentExam.Exbo_Tenseurfl == "D")
            {
                img_TenseurFL_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tenseurfl = "GD";
            }
            else
            {
                img_TenseurFL_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tenseurfl = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Tenseurfl. From "G" it shows img_TenseurFL_D1 and sets "GD"; from
        /// "GD" it collapses the image and sets "G".
        /// </summary>
        private void ucLeftRight_RTenseurFL(object sender)
        {
            if (CurrentExam.Exbo_Tenseurfl == "D")
            {
                img_TenseurFL_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tenseurfl = "";
            }
            else if (CurrentExam.Exbo_Tenseurfl == "GD")
            {
                img_TenseurFL_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tenseurfl = "G";
            }
            else if (CurrentExam.Exbo_Tenseurfl == "G")
            {
                img_TenseurFL_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tenseurfl = "GD";
            }
            else
            {
                img_TenseurFL_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tenseurfl = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Poplite and img_Poplite_G1. The spellings tested here must stay
        /// identical to those in the right handler below, since each reads what the other writes.
        /// </summary>
        private void ucLeftRight_LPoplite(object sender)
        {
            if (CurrentExam.Exbo_Poplite == "G")
            {
                img_Poplite_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Poplite = "";
            }
            else if (CurrentExam.Exbo_Poplite == "GD")
            {
                img_Poplite_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Poplite = "D";
            }
            else if (CurrentExam.Exbo_Poplite == "D")
            {
                img_Poplite_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Poplite = "GD";
            }
            else
            {
                img_Poplite_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Poplite = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Poplite. Two right clicks from "" yield "D" and then "" again,
        /// with img_Poplite_D1 shown and then collapsed.
        /// </summary>
        private void ucLeftRight_RPoplite(object sender)
        {
            if (CurrentExam.Exbo_Poplite == "D")
            {
                img_Poplite_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Poplite = "";
            }
            else if (CurrentExam.Exbo_Poplite == "GD")
            {
                img_Poplite_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Poplite = "G";
            }
            else if (CurrentExam.Exbo_Poplite == "G")
            {
                img_Poplite_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Poplite = "GD";
            }
            else
            {
                img_Poplite_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Poplite = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Gastroclateral with img_GastrocLateral_G1. From "GD" it collapses
        /// the image and writes "D", and from "" it shows the image and writes "G".
        /// </summary>
        private void ucLeftRight_LGastrocLateral(object sender)
        {
            if (CurrentExam.Exbo_Gastroclateral == "G")
            {
                img_GastrocLateral_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gastroclateral = "";
            }
            else if (CurrentExam.Exbo_Gastroclateral == "GD")
            {
                img_GastrocLateral_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gastroclateral = "D";
            }
            else if (CurrentExam.Exbo_Gastroclateral == "D")
            {
                img_GastrocLateral_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gastroclateral = "GD";
            }
            else
            {
                img_GastrocLateral_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gastroclateral = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Gastroclateral. No branch touches img_GastrocLateral_G1, so the
        /// left image is changed only by the left handler.
        /// </summary>
        private void ucLeftRight_RGastrocLateral(object sender)
        {
            if (CurrentExam.Exbo_Gastroclateral == "D")
            {
                img_GastrocLateral_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gastroclateral = "";
            }
            else if (CurrentExam.Exbo_Gastroclateral == "GD")
            {
                img_GastrocLateral_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gastroclateral = "G";
            }
            else if (CurrentExam.Exbo_Gastroclateral == "G")
            {
                img_GastrocLateral_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gastroclateral = "GD";
            }
            else
            {
                img_GastrocLateral_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gastroclateral = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Gastrocmedial and img_GastrocMedial_G1. Each finding has its own
        /// property and images, so toggling this one never changes the lateral pair above or any
        /// other finding.
        /// </summary>
        private void ucLeftRight_LGastrocMedial(object sender)
        {
            if (CurrentExam.Exbo_Gastrocmedial == "G")
            {
                img_GastrocMedial_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gastrocmedial = "";
            }
            else if (CurrentExam.Exbo_Gastrocmedial == "GD")
            {
                img_GastrocMedial_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gastrocmedial = "D";
            }
            else if (CurrentExam.Exbo_Gastrocmedial == "D")
            {
                img_GastrocMedial_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gastrocmedial = "GD";
            }
            else
            {
                img_GastrocMedial_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gastrocmedial = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Gastrocmedial. From null the final branch writes "D" and shows
        /// img_GastrocMedial_D1.
        /// </summary>
        private void ucLeftRight_RGastrocMedial(object sender)
        {
            if (CurrentExam.Exbo_Gastrocmedial == "D")
            {
                img_GastrocMedial_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gastrocmedial = "";
            }
            else if (CurrentExam.Exbo_Gastrocmedial == "GD")
            {
                img_GastrocMedial_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Gastrocmedial = "G";
            }
            else if (CurrentExam.Exbo_Gastrocmedial == "G")
            {
                img_GastrocMedial_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gastrocmedial = "GD";
            }
            else
            {
                img_GastrocMedial_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Gastrocmedial = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Tendoncalceneen and img_TendonCalceneen_G1. Example: "" gives "G",
        /// a right click in the pair then gives "GD", and this handler then gives "D".
        /// </summary>
        private void ucLeftRight_LTendonCalceneen(object sender)
        {
            if (CurrentExam.Exbo_Tendoncalceneen == "G")
            {
                img_TendonCalceneen_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tendoncalceneen = "";
            }
            else if (CurrentExam.Exbo_Tendoncalceneen == "GD")
            {
                img_TendonCalceneen_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tendoncalceneen = "D";
            }
            else if (CurrentExam.Exbo_Tendoncalceneen == "D")
            {
                img_TendonCalceneen_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tendoncalceneen = "GD";
            }
            else
            {
                img_TendonCalceneen_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tendoncalceneen = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Tendoncalceneen. From "D" this click clears the value to "" and
        /// collapses img_TendonCalceneen_D1.
        /// </summary>
        private void ucLeftRight_RTendonCalceneen(object sender)
        {
            if (CurrentExam.Exbo_Tendoncalceneen == "D")
            {
                img_TendonCalceneen_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tendoncalceneen = "";
            }
            else if (CurrentExam.Exbo_Tendoncalceneen == "GD")
            {
                img_TendonCalceneen_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tendoncalceneen = "G";
            }
            else if (CurrentExam.Exbo_Tendoncalceneen == "G")
            {
                img_TendonCalceneen_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tendoncalceneen = "GD";
            }
            else
            {
                img_TendonCalceneen_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tendoncalceneen = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Tibialposterieur and img_TibialPosterieur_G1. The image and the
        /// value change together before UpdateAndSaveScreen, so that call never sees one updated
        /// without the other.
        /// </summary>
        private void ucLeftRight_LTibialPosterieur(object sender)
        {
            if (CurrentExam.Exbo_Tibialposterieur == "G")
            {
                img_TibialPosterieur_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tibialposterieur = "";
            }
            else if (CurrentExam.Exbo_Tibialposterieur == "GD")
            {
                img_TibialPosterieur_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tibialposterieur = "D";
            }
            else if (CurrentExam.Exbo_Tibialposterieur == "D")
            {
                img_TibialPosterieur_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tibialposterieur = "GD";
            }
            else
            {
                img_TibialPosterieur_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tibialposterieur = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Tibialposterieur and img_TibialPosterieur_D1. "GD" becomes "G",
        /// "G" becomes "GD", "D" becomes "", and anything else becomes "D".
        /// </summary>
        private void ucLeftRight_RTibialPosterieur(object sender)
        {
            if (CurrentExam.Exbo_Tibialposterieur == "D")
            {
                img_TibialPosterieur_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tibialposterieur = "";
            }
            else if (CurrentExam.Exbo_Tibialposterieur == "GD")
            {
                img_TibialPosterieur_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Tibialposterieur = "G";
            }
            else if (CurrentExam.Exbo_Tibialposterieur == "G")
            {
                img_TibialPosterieur_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tibialposterieur = "GD";
            }
            else
            {
                img_TibialPosterieur_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Tibialposterieur = "D";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Left toggle for Exbo_Longflechisseur and img_LongFlechisseur_G1. It follows the same
        /// table as every other left handler here: "G" to "", "GD" to "D", "D" to "GD", otherwise
        /// "G".
        /// </summary>
        private void ucLeftRight_LLongFlechisseur(object sender)
        {
            if (CurrentExam.Exbo_Longflechisseur == "G")
            {
                img_LongFlechisseur_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Longflechisseur = "";
            }
            else if (CurrentExam.Exbo_Longflechisseur == "GD")
            {
                img_LongFlechisseur_G1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Longflechisseur = "D";
            }
            else if (CurrentExam.Exbo_Longflechisseur == "D")
            {
                img_LongFlechisseur_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Longflechisseur = "GD";
            }
            else
            {
                img_LongFlechisseur_G1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Longflechisseur = "G";
            }

            UpdateAndSaveScreen();
        }

        /// <summary>
        /// Right toggle for Exbo_Longflechisseur. Trace from "G": this handler gives "GD", a left
        /// click then gives "D", and this handler then gives "" and collapses
        /// img_LongFlechisseur_D1.
        /// </summary>
        private void ucLeftRight_RLongFlechisseur(object sender)
        {
            if (CurrentExam.Exbo_Longflechisseur == "D")
            {
                img_LongFlechisseur_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Longflechisseur = "";
            }
            else if (CurrentExam.Exbo_Longflechisseur == "GD")
            {
                img_LongFlechisseur_D1.Visibility = Visibility.Collapsed;
                CurrentExam.Exbo_Longflechisseur = "G";
            }
            else if (CurrentExam.Exbo_Longflechisseur == "G")
            {
                img_LongFlechisseur_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Longflechisseur = "GD";
            }
            else
            {
                img_LongFlechisseur_D1.Visibility = Visibility.Visible;
                CurrentExam.Exbo_Longflechisseur = "D";
            }

            // As in every handler here, this call comes last, after the property and the right
            // image are set.
            UpdateAndSaveScreen();
        }
    }
}
