/*
 * Moves ten overlay images per leg of the FaceExam control sideways, picking a fixed set of
 * left-margin values according to which leg-shape image is currently shown on that side. A single
 * method runs two independent if/else-if chains. One chain covers the images ending in D1 and the
 * other covers those ending in G1, and each is keyed on the Visibility of five shape images for
 * its side. Only the Left part of each Margin is rewritten: Top, Right and Bottom are read back
 * from the current margin, so vertical placement set elsewhere is kept. The method reads the shape
 * images' current Visibility, so calling it before they are shown or hidden positions the overlays
 * for the previously shown shape.
 */
using LanbeTo;
using P7DataCenter;
using Telerik.Windows.Controls;
using System.Windows.Media.Effects;
using System;
using System.Windows;
using System.Windows.Controls;
using PodosatLogManager;

namespace SelsaLia
{
    /// <summary>
    /// Interaction logic for FaceExam.xaml
    /// </summary>
    public partial class FaceExam : UserControl
    {
        /// <summary>
        /// Takes no parameters and returns nothing; its whole effect is on the Margin of the twenty
        /// overlay images. Calling it twice with unchanged visibility gives the same layout,
        /// because every value is an absolute literal rather than an offset from the current left
        /// margin. When no shape image on a side is visible, that side's overlays keep their
        /// previous left margins, whether those came from XAML or from an earlier call.
        /// </summary>
        private void SetPositionOfLegImages()
        {
            // Branch order matters. The chain tests normal, then the two varum shapes, then the
            // two valgum shapes, and only the first Visible image counts. If two right-side shape
            // images are visible at once, the earlier one decides the positions. Only
            // Visibility.Visible matches, so Hidden and Collapsed are treated alike.
            if (imgLegNormalRight.Visibility == Visibility.Visible)
            {
                // Convert.ToInt32 on an int literal returns the same value, which is then widened
                // to double for the Thickness constructor, so 483 becomes a left margin of 483.0
                // device-independent units. The constructor order is left, top, right, bottom,
                // which is why only the first argument is a new number.
                img_Extensor_D1.Margin = new Thickness(Convert.ToInt32(483), img_Extensor_D1.Margin.Top, img_Extensor_D1.Margin.Right, img_Extensor_D1.Margin.Bottom);
                img_GMCAdductors_D1.Margin = new Thickness(Convert.ToInt32(493), img_GMCAdductors_D1.Margin.Top, img_GMCAdductors_D1.Margin.Right, img_GMCAdductors_D1.Margin.Bottom);
                img_Gracile_D1.Margin = new Thickness(Convert.ToInt32(488), img_Gracile_D1.Margin.Top, img_Gracile_D1.Margin.Right, img_Gracile_D1.Margin.Bottom);
                img_Ligament_D1.Margin = new Thickness(Convert.ToInt32(460), img_Ligament_D1.Margin.Top, img_Ligament_D1.Margin.Right, img_Ligament_D1.Margin.Bottom);
                img_Patte_D1.Margin = new Thickness(Convert.ToInt32(484), img_Patte_D1.Margin.Top, img_Patte_D1.Margin.Right, img_Patte_D1.Margin.Bottom);
                img_Quadriceps_D1.Margin = new Thickness(Convert.ToInt32(468), img_Quadriceps_D1.Margin.Top, img_Quadriceps_D1.Margin.Right, img_Quadriceps_D1.Margin.Bottom);
                img_Sartorius_D1.Margin = new Thickness(Convert.ToInt32(479), img_Sartorius_D1.Margin.Top, img_Sartorius_D1.Margin.Right, img_Sartorius_D1.Margin.Bottom);
                img_Tendon_D1.Margin = new Thickness(Convert.ToInt32(469), img_Tendon_D1.Margin.Top, img_Tendon_D1.Margin.Right, img_Tendon_D1.Margin.Bottom);
                // Tenser_D1 gets the smallest left value in every right-side branch: 443 here,
                // then 433, 430, 448 and 451 in the others.
                img_Tenser_D1.Margin = new Thickness(Convert.ToInt32(443), img_Tenser_D1.Margin.Top, img_Tenser_D1.Margin.Right, img_Tenser_D1.Margin.Bottom);
                img_Tibial_D1.Margin = new Thickness(Convert.ToInt32(480), img_Tibial_D1.Margin.Top, img_Tibial_D1.Margin.Right, img_Tibial_D1.Margin.Bottom);
            }
            else if (imgGenuvarrumRight.Visibility == Visibility.Visible) //Genu Varum
            {
                // Compared with the normal set, most right-side values shrink here: Ligament_D1
                // goes from 460 to 445 and Tenser_D1 from 443 to 433, while Extensor_D1 rises from
                // 483 to 486.
                img_Extensor_D1.Margin = new Thickness(Convert.ToInt32(486), img_Extensor_D1.Margin.Top, img_Extensor_D1.Margin.Right, img_Extensor_D1.Margin.Bottom);
                img_GMCAdductors_D1.Margin = new Thickness(Convert.ToInt32(488), img_GMCAdductors_D1.Margin.Top, img_GMCAdductors_D1.Margin.Right, img_GMCAdductors_D1.Margin.Bottom);
                img_Gracile_D1.Margin = new Thickness(Convert.ToInt32(478), img_Gracile_D1.Margin.Top, img_Gracile_D1.Margin.Right, img_Gracile_D1.Margin.Bottom);
                img_Ligament_D1.Margin = new Thickness(Convert.ToInt32(445), img_Ligament_D1.Margin.Top, img_Ligament_D1.Margin.Right, img_Ligament_D1.Margin.Bottom);
                img_Patte_D1.Margin = new Thickness(Convert.ToInt32(474), img_Patte_D1.Margin.Top, img_Patte_D1.Margin.Right, img_Patte_D1.Margin.Bottom);
                img_Quadriceps_D1.Margin = new Thickness(Convert.ToInt32(448), img_Quadriceps_D1.Margin.Top, img_Quadriceps_D1.Margin.Right, img_Quadriceps_D1.Margin.Bottom);
                img_Sartorius_D1.Margin = new Thickness(Convert.ToInt32(474), img_Sartorius_D1.Margin.Top, img_Sartorius_D1.Margin.Right, img_Sartorius_D1.Margin.Bottom);
                img_Tendon_D1.Margin = new Thickness(Convert.ToInt32(454), img_Tendon_D1.Margin.Top, img_Tendon_D1.Margin.Right, img_Tendon_D1.Margin.Bottom);
                img_Tenser_D1.Margin = new Thickness(Convert.ToInt32(433), img_Tenser_D1.Margin.Top, img_Tenser_D1.Margin.Right, img_Tenser_D1.Margin.Bottom);
                img_Tibial_D1.Margin = new Thickness(Convert.ToInt32(477), img_Tibial_D1.Margin.Top, img_Tibial_D1.Margin.Right, img_Tibial_D1.Margin.Bottom);
            }
            else if (imgGenuvarrumPlusRight.Visibility == Visibility.Visible) //Genu Varum 20
            {
                // Each value here is exactly 3 away from the plain varum branch above. Extensor_D1
                // moves up from 486 to 489, and the other nine move down by 3, for example
                // Gracile_D1 from 478 to 475 and Tenser_D1 from 433 to 430.
                img_Extensor_D1.Margin = new Thickness(Convert.ToInt32(489), img_Extensor_D1.Margin.Top, img_Extensor_D1.Margin.Right, img_Extensor_D1.Margin.Bottom);
                img_GMCAdductors_D1.Margin = new Thickness(Convert.ToInt32(485), img_GMCAdductors_D1.Margin.Top, img_GMCAdductors_D1.Margin.Right, img_GMCAdductors_D1.Margin.Bottom);
                img_Gracile_D1.Margin = new Thickness(Convert.ToInt32(475), img_Gracile_D1.Margin.Top, img_Gracile_D1.Margin.Right, img_Gracile_D1.Margin.Bottom);
                img_Ligament_D1.Margin = new Thickness(Convert.ToInt32(442), img_Ligament_D1.Margin.Top, img_Ligament_D1.Margin.Right, img_Ligament_D1.Margin.Bottom);
                img_Patte_D1.Margin = new Thickness(Convert.ToInt32(471), img_Patte_D1.Margin.Top, img_Patte_D1.Margin.Right, img_Patte_D1.Margin.Bottom);
                img_Quadriceps_D1.Margin = new Thickness(Convert.ToInt32(445), img_Quadriceps_D1.Margin.Top, img_Quadriceps_D1.Margin.Right, img_Quadriceps_D1.Margin.Bottom);
                img_Sartorius_D1.Margin = new Thickness(Convert.ToInt32(471), img_Sartorius_D1.Margin.Top, img_Sartorius_D1.Margin.Right, img_Sartorius_D1.Margin.Bottom);
                img_Tendon_D1.Margin = new Thickness(Convert.ToInt32(451), img_Tendon_D1.Margin.Top, img_Tendon_D1.Margin.Right, img_Tendon_D1.Margin.Bottom);
                img_Tenser_D1.Margin = new Thickness(Convert.ToInt32(430), img_Tenser_D1.Margin.Top, img_Tenser_D1.Margin.Right, img_Tenser_D1.Margin.Bottom);
                img_Tibial_D1.Margin = new Thickness(Convert.ToInt32(474), img_Tibial_D1.Margin.Top, img_Tibial_D1.Margin.Right, img_Tibial_D1.Margin.Bottom);
            }
            else if (imgGenuvalgumRight.Visibility == Visibility.Visible) //Genu Valgum
            {
                // For valgum the right-side values mostly grow instead: Ligament_D1 goes from 460
                // in the normal set to 470 and Tendon_D1 from 469 to 479, while Extensor_D1 drops
                // from 483 to 471.
                img_Extensor_D1.Margin = new Thickness(Convert.ToInt32(471), img_Extensor_D1.Margin.Top, img_Extensor_D1.Margin.Right, img_Extensor_D1.Margin.Bottom);
                img_GMCAdductors_D1.Margin = new Thickness(Convert.ToInt32(493), img_GMCAdductors_D1.Margin.Top, img_GMCAdductors_D1.Margin.Right, img_GMCAdductors_D1.Margin.Bottom);
                img_Gracile_D1.Margin = new Thickness(Convert.ToInt32(493), img_Gracile_D1.Margin.Top, img_Gracile_D1.Margin.Right, img_Gracile_D1.Margin.Bottom);
                img_Ligament_D1.Margin = new Thickness(Convert.ToInt32(470), img_Ligament_D1.Margin.Top, img_Ligament_D1.Margin.Right, img_Ligament_D1.Margin.Bottom);
                img_Patte_D1.Margin = new Thickness(Convert.ToInt32(489), img_Patte_D1.Margin.Top, img_Patte_D1.Margin.Right, img_Patte_D1.Margin.Bottom);
                img_Quadriceps_D1.Margin = new Thickness(Convert.ToInt32(473), img_Quadriceps_D1.Margin.Top, img_Quadriceps_D1.Margin.Right, img_Quadriceps_D1.Margin.Bottom);
                img_Sartorius_D1.Margin = new Thickness(Convert.ToInt32(481), img_Sartorius_D1.Margin.Top, img_Sartorius_D1.Margin.Right, img_Sartorius_D1.Margin.Bottom);
                img_Tendon_D1.Margin = new Thickness(Convert.ToInt32(479), img_Tendon_D1.Margin.Top, img_Tendon_D1.Margin.Right, img_Tendon_D1.Margin.Bottom);
                img_Tenser_D1.Margin = new Thickness(Convert.ToInt32(448), img_Tenser_D1.Margin.Top, img_Tenser_D1.Margin.Right, img_Tenser_D1.Margin.Bottom);
                img_Tibial_D1.Margin = new Thickness(Convert.ToInt32(470), img_Tibial_D1.Margin.Top, img_Tibial_D1.Margin.Right, img_Tibial_D1.Margin.Bottom);
            }
            else if (imgGenuvalgumPlusRight.Visibility == Visibility.Visible) //Genu Valgum 20
            {
                // Against the plain valgum branch, seven values rise by 3 (Gracile_D1 from 493 to
                // 496), Extensor_D1 and Tibial_D1 fall by 3 (471 to 468 and 470 to 467), and
                // GMCAdductors_D1 stays at 493.
                img_Extensor_D1.Margin = new Thickness(Convert.ToInt32(468), img_Extensor_D1.Margin.Top, img_Extensor_D1.Margin.Right, img_Extensor_D1.Margin.Bottom);
                img_GMCAdductors_D1.Margin = new Thickness(Convert.ToInt32(493), img_GMCAdductors_D1.Margin.Top, img_GMCAdductors_D1.Margin.Right, img_GMCAdductors_D1.Margin.Bottom);
                img_Gracile_D1.Margin = new Thickness(Convert.ToInt32(496), img_Gracile_D1.Margin.Top, img_Gracile_D1.Margin.Right, img_Gracile_D1.Margin.Bottom);
                img_Ligament_D1.Margin = new Thickness(Convert.ToInt32(473), img_Ligament_D1.Margin.Top, img_Ligament_D1.Margin.Right, img_Ligament_D1.Margin.Bottom);
                img_Patte_D1.Margin = new Thickness(Convert.ToInt32(492), img_Patte_D1.Margin.Top, img_Patte_D1.Margin.Right, img_Patte_D1.Margin.Bottom);
                img_Quadriceps_D1.Margin = new Thickness(Convert.ToInt32(476), img_Quadriceps_D1.Margin.Top, img_Quadriceps_D1.Margin.Right, img_Quadriceps_D1.Margin.Bottom);
                img_Sartorius_D1.Margin = new Thickness(Convert.ToInt32(484), img_Sartorius_D1.Margin.Top, img_Sartorius_D1.Margin.Right, img_Sartorius_D1.Margin.Bottom);
                img_Tendon_D1.Margin = new Thickness(Convert.ToInt32(482), img_Tendon_D1.Margin.Top, img_Tendon_D1.Margin.Right, img_Tendon_D1.Margin.Bottom);
                img_Tenser_D1.Margin = new Thickness(Convert.ToInt32(451), img_Tenser_D1.Margin.Top, img_Tenser_D1.Margin.Right, img_Tenser_D1.Margin.Bottom);
                img_Tibial_D1.Margin = new Thickness(Convert.ToInt32(467), img_Tibial_D1.Margin.Top, img_Tibial_D1.Margin.Right, img_Tibial_D1.Margin.Bottom);
            }
            ///////////////LEFT////////////
            if (imgLegNormalLeft.Visibility == Visibility.Visible)
            {
                // The left-side chain starts with a separate if, not an else of the chain above.
                // It therefore always runs after the right side has been handled and picks its own
                // branch from the five left-side shape images. Its values lie between 500 and 572,
                // all above the right-side range of 430 to 496.
                img_Extensor_G1.Margin = new Thickness(Convert.ToInt32(532), img_Extensor_G1.Margin.Top, img_Extensor_G1.Margin.Right, img_Extensor_G1.Margin.Bottom);
                img_GMCAdductors_G1.Margin = new Thickness(Convert.ToInt32(506), img_GMCAdductors_G1.Margin.Top, img_GMCAdductors_G1.Margin.Right, img_GMCAdductors_G1.Margin.Bottom);
                img_Gracile_G1.Margin = new Thickness(Convert.ToInt32(513), img_Gracile_G1.Margin.Top, img_Gracile_G1.Margin.Right, img_Gracile_G1.Margin.Bottom);
                img_Ligament_G1.Margin = new Thickness(Convert.ToInt32(546), img_Ligament_G1.Margin.Top, img_Ligament_G1.Margin.Right, img_Ligament_G1.Margin.Bottom);
                img_Patte_G1.Margin = new Thickness(Convert.ToInt32(522), img_Patte_G1.Margin.Top, img_Patte_G1.Margin.Right, img_Patte_G1.Margin.Bottom);
                img_Quadriceps_G1.Margin = new Thickness(Convert.ToInt32(534), img_Quadriceps_G1.Margin.Top, img_Quadriceps_G1.Margin.Right, img_Quadriceps_G1.Margin.Bottom);
                img_Sartorius_G1.Margin = new Thickness(Convert.ToInt32(522), img_Sartorius_G1.Margin.Top, img_Sartorius_G1.Margin.Right, img_Sartorius_G1.Margin.Bottom);
                img_Tendon_G1.Margin = new Thickness(Convert.ToInt32(535), img_Tendon_G1.Margin.Top, img_Tendon_G1.Margin.Right, img_Tendon_G1.Margin.Bottom);
                // Tenser_G1 gets the largest left value in every left-side branch, mirroring
                // Tenser_D1 having the smallest on the right.
                img_Tenser_G1.Margin = new Thickness(Convert.ToInt32(559), img_Tenser_G1.Margin.Top, img_Tenser_G1.Margin.Right, img_Tenser_G1.Margin.Bottom);
                img_Tibial_G1.Margin = new Thickness(Convert.ToInt32(535), img_Tibial_G1.Margin.Top, img_Tibial_G1.Margin.Right, img_Tibial_G1.Margin.Bottom);
            }
            else if (imgGenuvarrumLeft.Visibility == Visibility.Visible) //Genu Varum
            {
                // Relative to the normal left set every value grows, by 3 to 15: Tibial_G1 goes
                // from 535 to 538, GMCAdductors_G1 from 506 to 511, and Ligament_G1 and Tendon_G1
                // from 546 to 561 and from 535 to 550.
                img_Extensor_G1.Margin = new Thickness(Convert.ToInt32(538), img_Extensor_G1.Margin.Top, img_Extensor_G1.Margin.Right, img_Extensor_G1.Margin.Bottom);
                img_GMCAdductors_G1.Margin = new Thickness(Convert.ToInt32(511), img_GMCAdductors_G1.Margin.Top, img_GMCAdductors_G1.Margin.Right, img_GMCAdductors_G1.Margin.Bottom);
                img_Gracile_G1.Margin = new Thickness(Convert.ToInt32(523), img_Gracile_G1.Margin.Top, img_Gracile_G1.Margin.Right, img_Gracile_G1.Margin.Bottom);
                img_Ligament_G1.Margin = new Thickness(Convert.ToInt32(561), img_Ligament_G1.Margin.Top, img_Ligament_G1.Margin.Right, img_Ligament_G1.Margin.Bottom);
                img_Patte_G1.Margin = new Thickness(Convert.ToInt32(532), img_Patte_G1.Margin.Top, img_Patte_G1.Margin.Right, img_Patte_G1.Margin.Bottom);
                img_Quadriceps_G1.Margin = new Thickness(Convert.ToInt32(544), img_Quadriceps_G1.Margin.Top, img_Quadriceps_G1.Margin.Right, img_Quadriceps_G1.Margin.Bottom);
                img_Sartorius_G1.Margin = new Thickness(Convert.ToInt32(527), img_Sartorius_G1.Margin.Top, img_Sartorius_G1.Margin.Right, img_Sartorius_G1.Margin.Bottom);
                img_Tendon_G1.Margin = new Thickness(Convert.ToInt32(550), img_Tendon_G1.Margin.Top, img_Tendon_G1.Margin.Right, img_Tendon_G1.Margin.Bottom);
                img_Tenser_G1.Margin = new Thickness(Convert.ToInt32(569), img_Tenser_G1.Margin.Top, img_Tenser_G1.Margin.Right, img_Tenser_G1.Margin.Bottom);
                // Extensor_G1 and Tibial_G1 get the same value here (538) and in each of the other
                // three non-normal left branches (541, 538 and 541). In the normal set they
                // differ, 532 against 535.
                img_Tibial_G1.Margin = new Thickness(Convert.ToInt32(538), img_Tibial_G1.Margin.Top, img_Tibial_G1.Margin.Right, img_Tibial_G1.Margin.Bottom);
            }
            else if (imgGenuvarrumPlusLeft.Visibility == Visibility.Visible) //Genu Varum 20
            {
                // Every left value here is exactly 3 more than in the plain varum branch, for
                // example Extensor_G1 from 538 to 541 and Tenser_G1 from 569 to 572. On the right
                // side, by contrast, Extensor_D1 alone moves the opposite way to the rest.
                img_Extensor_G1.Margin = new Thickness(Convert.ToInt32(541), img_Extensor_G1.Margin.Top, img_Extensor_G1.Margin.Right, img_Extensor_G1.Margin.Bottom);
                img_GMCAdductors_G1.Margin = new Thickness(Convert.ToInt32(514), img_GMCAdductors_G1.Margin.Top, img_GMCAdductors_G1.Margin.Right, img_GMCAdductors_G1.Margin.Bottom);
                img_Gracile_G1.Margin = new Thickness(Convert.ToInt32(526), img_Gracile_G1.Margin.Top, img_Gracile_G1.Margin.Right, img_Gracile_G1.Margin.Bottom);
                img_Ligament_G1.Margin = new Thickness(Convert.ToInt32(564), img_Ligament_G1.Margin.Top, img_Ligament_G1.Margin.Right, img_Ligament_G1.Margin.Bottom);
                img_Patte_G1.Margin = new Thickness(Convert.ToInt32(535), img_Patte_G1.Margin.Top, img_Patte_G1.Margin.Right, img_Patte_G1.Margin.Bottom);
                img_Quadriceps_G1.Margin = new Thickness(Convert.ToInt32(547), img_Quadriceps_G1.Margin.Top, img_Quadriceps_G1.Margin.Right, img_Quadriceps_G1.Margin.Bottom);
                img_Sartorius_G1.Margin = new Thickness(Convert.ToInt32(530), img_Sartorius_G1.Margin.Top, img_Sartorius_G1.Margin.Right, img_Sartorius_G1.Margin.Bottom);
                img_Tendon_G1.Margin = new Thickness(Convert.ToInt32(553), img_Tendon_G1.Margin.Top, img_Tendon_G1.Margin.Right, img_Tendon_G1.Margin.Bottom);
                img_Tenser_G1.Margin = new Thickness(Convert.ToInt32(572), img_Tenser_G1.Margin.Top, img_Tenser_G1.Margin.Right, img_Tenser_G1.Margin.Bottom);
                img_Tibial_G1.Margin = new Thickness(Convert.ToInt32(541), img_Tibial_G1.Margin.Top, img_Tibial_G1.Margin.Right, img_Tibial_G1.Margin.Bottom);
            }
            else if (imgGenuvalgumLeft.Visibility == Visibility.Visible) //Genu Valgum
            {
                // Relative to the normal left set most values shrink, such as Ligament_G1 from 546
                // to 536 and Tendon_G1 from 535 to 525, while Extensor_G1 and Tibial_G1 both rise
                // to 538.
                img_Extensor_G1.Margin = new Thickness(Convert.ToInt32(538), img_Extensor_G1.Margin.Top, img_Extensor_G1.Margin.Right, img_Extensor_G1.Margin.Bottom);
                img_GMCAdductors_G1.Margin = new Thickness(Convert.ToInt32(503), img_GMCAdductors_G1.Margin.Top, img_GMCAdductors_G1.Margin.Right, img_GMCAdductors_G1.Margin.Bottom);
                img_Gracile_G1.Margin = new Thickness(Convert.ToInt32(507), img_Gracile_G1.Margin.Top, img_Gracile_G1.Margin.Right, img_Gracile_G1.Margin.Bottom);
                img_Ligament_G1.Margin = new Thickness(Convert.ToInt32(536), img_Ligament_G1.Margin.Top, img_Ligament_G1.Margin.Right, img_Ligament_G1.Margin.Bottom);
                img_Patte_G1.Margin = new Thickness(Convert.ToInt32(514), img_Patte_G1.Margin.Top, img_Patte_G1.Margin.Right, img_Patte_G1.Margin.Bottom);
                img_Quadriceps_G1.Margin = new Thickness(Convert.ToInt32(526), img_Quadriceps_G1.Margin.Top, img_Quadriceps_G1.Margin.Right, img_Quadriceps_G1.Margin.Bottom);
                img_Sartorius_G1.Margin = new Thickness(Convert.ToInt32(519), img_Sartorius_G1.Margin.Top, img_Sartorius_G1.Margin.Right, img_Sartorius_G1.Margin.Bottom);
                img_Tendon_G1.Margin = new Thickness(Convert.ToInt32(525), img_Tendon_G1.Margin.Top, img_Tendon_G1.Margin.Right, img_Tendon_G1.Margin.Bottom);
                img_Tenser_G1.Margin = new Thickness(Convert.ToInt32(551), img_Tenser_G1.Margin.Top, img_Tenser_G1.Margin.Right, img_Tenser_G1.Margin.Bottom);
                img_Tibial_G1.Margin = new Thickness(Convert.ToInt32(538), img_Tibial_G1.Margin.Top, img_Tibial_G1.Margin.Right, img_Tibial_G1.Margin.Bottom);
            }
            else if (imgGenuvalgumPlusLeft.Visibility == Visibility.Visible) //Genu Valgum 20
            {
                // Against the plain valgum branch, Extensor_G1 and Tibial_G1 rise by 3 to 541 and
                // the other eight fall by 3. For example, GMCAdductors_G1 goes from 503 to 500,
                // the smallest left-side value in any branch.
                img_Extensor_G1.Margin = new Thickness(Convert.ToInt32(541), img_Extensor_G1.Margin.Top, img_Extensor_G1.Margin.Right, img_Extensor_G1.Margin.Bottom);
                img_GMCAdductors_G1.Margin = new Thickness(Convert.ToInt32(500), img_GMCAdductors_G1.Margin.Top, img_GMCAdductors_G1.Margin.Right, img_GMCAdductors_G1.Margin.Bottom);
                img_Gracile_G1.Margin = new Thickness(Convert.ToInt32(504), img_Gracile_G1.Margin.Top, img_Gracile_G1.Margin.Right, img_Gracile_G1.Margin.Bottom);
                img_Ligament_G1.Margin = new Thickness(Convert.ToInt32(533), img_Ligament_G1.Margin.Top, img_Ligament_G1.Margin.Right, img_Ligament_G1.Margin.Bottom);
                img_Patte_G1.Margin = new Thickness(Convert.ToInt32(511), img_Patte_G1.Margin.Top, img_Patte_G1.Margin.Right, img_Patte_G1.Margin.Bottom);
                img_Quadriceps_G1.Margin = new Thickness(Convert.ToInt32(523), img_Quadriceps_G1.Margin.Top, img_Quadriceps_G1.Margin.Right, img_Quadriceps_G1.Margin.Bottom);
                img_Sartorius_G1.Margin = new Thickness(Convert.ToInt32(516), img_Sartorius_G1.Margin.Top, img_Sartorius_G1.Margin.Right, img_Sartorius_G1.Margin.Bottom);
                img_Tendon_G1.Margin = new Thickness(Convert.ToInt32(522), img_Tendon_G1.Margin.Top, img_Tendon_G1.Margin.Right, img_Tendon_G1.Margin.Bottom);
                img_Tenser_G1.Margin = new Thickness(Convert.ToInt32(548), img_Tenser_G1.Margin.Top, img_Tenser_G1.Margin.Right, img_Tenser_G1.Margin.Bottom);
                img_Tibial_G1.Margin = new Thickness(Convert.ToInt32(541), img_Tibial_G1.Margin.Top, img_Tibial_G1.Margin.Right, img_Tibial_G1.Margin.Bottom);
            }
        }
    }
}
