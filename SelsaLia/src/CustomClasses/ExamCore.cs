/*
 * Builds read-only summary views and saves screenshots of an examination form made of ucLeftRight
 * and CustomRadioButton controls. CreateSummary and CreateSummaryShoeTypes read a source
 * WrapPanel, keep only the selected entries and append a title plus disabled copies to a summary
 * panel. DisableControls and EnableControls toggle the read-only state of the source ucLeftRight
 * controls. HideShowEmptyLabels walks every tab's layout to collapse or restore unselected
 * entries. SaveScreen renders an element to a JPEG file inside the exam folder, and
 * GetImageSourceFromFile turns an image file into a brush.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Podosat3DCore.Core;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PodosatControls.SecondaryControls.Examinations;
using PodosatControls.SecondaryControls.Personnalisation;

namespace SelsaLia.CustomClasses
{
    public static class ExamCore
    {
        /// <summary>
        /// Returns the image as a brush rather than an ImageSource; UniformToFill keeps the aspect
        /// ratio and crops whatever overflows the target area.
        /// </summary>
        public static System.Windows.Media.Brush GetImageSourceFromFile(string file)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // new Uri needs an absolute path or URI; a relative path throws UriFormatException.
            bitmap.UriSource = new Uri(file);
            // OnLoad decodes the whole file during EndInit, so the file is not held open after
            // this method returns.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();

            return new ImageBrush(bitmap) { Stretch = Stretch.UniformToFill }; ;
        }

        /// <summary>
        /// Appends nothing to mainPanel when no entry in subPanel has either side active, so empty
        /// sections leave no orphan title. Every child of subPanel must be a ucLeftRight, or the
        /// foreach cast throws InvalidCastException.
        /// </summary>
        internal static void CreateSummary(System.Windows.Controls.WrapPanel mainPanel, TextBlock tb, WrapPanel subPanel)
        {

            List<ucLeftRight> childs = new List<ucLeftRight>();
            var wrap = new System.Windows.Controls.WrapPanel();

            foreach (ucLeftRight child in subPanel.Children)
            {
                if (child.LeftActive || child.RightActive)
                {
                    childs.Add(child);
                }
            }

            if (childs.Count > 0)
            {
                // The title copies the look and text of the section's own heading so the summary
                // matches the form.
                TextBlock title = new TextBlock();
                title.Width = tb.Width;
                title.FontFamily = tb.FontFamily;
                title.Margin = new Thickness(10, 10, 0, 0);
                title.FontSize = tb.FontSize;
                title.Foreground = tb.Foreground;
                title.Text = tb.Text;
                title.FontWeight = tb.FontWeight;
                mainPanel.Children.Add(title);

                foreach (ucLeftRight child in childs)
                {
                    // Each summary entry is a new control, so the original form controls stay in
                    // their own panel and keep their state.
                    ucLeftRight lr = new ucLeftRight();

                    lr.Readonly = true;
                    lr.Margin = child.Margin;
                    // Fixed width of 370 lays the copies out in columns within the wrap panel
                    // regardless of the source width.
                    lr.Width = 370;
                    lr.Disabled = true;

                    lr.Text = child.Text;
                    lr.LeftActive = child.LeftActive;
                    lr.RightActive = child.RightActive;
                    lr.DisplayCode = child.DisplayCode;

                    if (child.LeftActive || child.RightActive)
                    {
                        // The side label is only shown for entries that carry text.
                        if (!string.IsNullOrEmpty(child.Text))
                        {
                            lr.ShowLabel(child.Text);

                        }
                    }
                   

                    wrap.Children.Add(lr);
                }

                mainPanel.Children.Add(wrap);
            }

        }
        /// <summary>
        /// Same pattern as CreateSummary, but for CustomRadioButton children: only those with
        /// Active set are copied, and every child of subPanel must be a CustomRadioButton.
        /// </summary>
        internal static void CreateSummaryShoeTypes(System.Windows.Controls.WrapPanel mainPanel, TextBlock tb, WrapPanel subPanel)
        {

            List<CustomRadioButton> childs = new List<CustomRadioButton>();
            var wrap = new System.Windows.Controls.WrapPanel();

            foreach (CustomRadioButton child in subPanel.Children)
            {
                if (child.Active || child.Active)
                {
                    childs.Add(child);
                }
            }

            if (childs.Count > 0)
            {
                TextBlock title = new TextBlock();
                title.Width = tb.Width;
                title.FontFamily = tb.FontFamily;
                title.Margin = new Thickness(10, 10, 0, 0);
                title.FontSize = tb.FontSize;
                title.Foreground = tb.Foreground;
                title.Text = tb.Text;
                title.FontWeight = tb.FontWeight;
                mainPanel.Children.Add(title);

                foreach (CustomRadioButton child in childs)
                {

                    // The copy is rebuilt from ID and DisplayText only and disabled; other state
                    // of the source button is not copied.
                    CustomRadioButton rb = new CustomRadioButton(child.ID, child.DisplayText);
                    rb.IsEnabled = false;
                    rb.Margin = child.Margin;
                    rb.Width = 370;


                    wrap.Children.Add(rb);
                }

                mainPanel.Children.Add(wrap);
            }

        }
        /// <summary>
        /// Only the ucLeftRight children of subPanel are changed; mainPanel is not read.
        /// </summary>
        internal static void DisableControls(System.Windows.Controls.WrapPanel mainPanel, WrapPanel subPanel)
        {
            foreach (ucLeftRight child in subPanel.Children)
            {
                child.Readonly = true;
            }
        }
        internal static void EnableControls(System.Windows.Controls.WrapPanel mainPanel, WrapPanel subPanel)
        {
            foreach (ucLeftRight child in subPanel.Children)
            {
                child.Readonly = false;
            }
        }

        /// <summary>
        /// The file name is appended directly to examPath, so examPath must already end with a
        /// directory separator. With no imageName the file is thumbnail.jpg.
        /// </summary>
        public static void SaveScreen(UIElement element, string examPath, double width, double height, 
                                        string imageName="")
        {
            try
            {
                // Renders the element to JPEG bytes at the requested width and height before any
                // layout refresh below.
                byte[] bytes = TwoDHelper.GetJpgImage(element, 75,width,height);

                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    element.InvalidateVisual();
                    element.UpdateLayout();
                    // GDI+ needs the source stream alive while the Bitmap is used, which is why
                    // the resize and save happen inside the using block.
                    Bitmap capture = new Bitmap(stream);
                    // Rescales to a fixed width of 1200 pixels and keeps the aspect ratio: an
                    // 800x600 capture gives 600/800*1200 = 900, so 1200x900.
                    Bitmap bmap = new Bitmap(capture, new System.Drawing.Size(1200,
                                                                             Convert.ToInt32(
                                                                             Convert.ToDouble(capture.Height) /
                                                                             Convert.ToDouble(capture.Width) * 1200)));
                    if (string.IsNullOrEmpty(imageName))
                    {
                        bmap.Save(examPath + "thumbnail.jpg");
                    }
                    else
                    {
                        bmap.Save(examPath + imageName + ".jpg");
                    }


                }
            }
            catch (Exception exp)
            {
                // Any failure while rendering, decoding or writing is logged and swallowed, so
                // callers get no exception and no result.
                PodosatLogManager.LogManager.ParseError(exp, "SaveExamScreen", false);
            }
        }

        /// <summary>
        /// Only reaches controls laid out as TabItem, then ScrollViewer, then StackPanel, then
        /// WrapPanel; entries nested any other way are left untouched.
        /// </summary>
        internal static void HideShowEmptyLabels(bool hide, System.Windows.Controls.TabControl tbTabs)
        {
            foreach (System.Windows.Controls.TabItem tab in tbTabs.Items)
            {
                 if (tab.Content is ScrollViewer)
                 {
                     if ((tab.Content as ScrollViewer).Content is StackPanel)
                     {
                         foreach (System.Windows.UIElement element in ((tab.Content as ScrollViewer).Content as StackPanel).Children)
                         {
                             if (element is System.Windows.Controls.WrapPanel)
                             {
                                 foreach (System.Windows.UIElement eleWrap in (element as System.Windows.Controls.WrapPanel).Children)
                                 {
                                     // Among ucLeftRight entries, only those with a Tag set are
                                     // hidden or shown.
                                     if (eleWrap is ucLeftRight && (eleWrap as ucLeftRight).Tag != null)
                                     {

                                         if (hide)
                                         {
                                             // Hiding collapses only entries with neither side
                                             // active; the enclosing WrapPanel itself stays
                                             // visible.
                                             if (!(eleWrap as ucLeftRight).LeftActive && !(eleWrap as ucLeftRight).RightActive)
                                             {
                                                 (eleWrap as ucLeftRight).Visibility = Visibility.Collapsed;
                                             }
                                         }
                                         else
                                         {
                                             (eleWrap as ucLeftRight).Visibility = Visibility.Visible;
                                             (((eleWrap as ucLeftRight).Parent) as System.Windows.Controls.WrapPanel).Visibility = Visibility.Visible;
                                         }

                                     }
                                     else if (eleWrap is CustomRadioButton)
                                     {
                                         // CustomRadioButton entries are handled whether or not
                                         // they have a Tag.
                                         if (hide)
                                         {
                                             // While hiding, a selected button is made visible
                                             // again, so one pass can also restore buttons that
                                             // were collapsed earlier.
                                             if ((eleWrap as CustomRadioButton).Active)
                                             {
                                                 (eleWrap as CustomRadioButton).Visibility = Visibility.Visible;
                                             }
                                             else
                                             {
                                                 (eleWrap as CustomRadioButton).Visibility = Visibility.Collapsed;
                                             }
                                         }
                                         else
                                         {
                                             (eleWrap as CustomRadioButton).Visibility = Visibility.Visible;
                                         }
                                     }
                                 }
                             }
                         }
                     }
                }
            }
        }
    }
}
