using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Examinations
{
    /// <summary>
    /// The row of the examinations (walking, shoes, podoscopy, back, front, plumb line): a click on one marks it
    /// active and raises MenuClick with its MenuItem as sender; an examination already made is shown semi-active.
    /// </summary>
    public class MainMenu : UserControl
    {
        public delegate void MenuClickEventHandler(object sender);

        public event MenuClickEventHandler MenuClick;

        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };

        private static readonly Dictionary<PodosatDataProvider.ExamType, string> names = new Dictionary<PodosatDataProvider.ExamType, string>
        {
            { PodosatDataProvider.ExamType.WALKING, "btnWalking" },
            { PodosatDataProvider.ExamType.SHOES, "btnShoes" },
            { PodosatDataProvider.ExamType.PODOSCOPIC, "btnPodoscopy" },
            { PodosatDataProvider.ExamType.BACK, "btnBack" },
            { PodosatDataProvider.ExamType.FRONT, "btnFront" },
            { PodosatDataProvider.ExamType.PLUMB, "btnPlumbLine" }
        };

        private static readonly Dictionary<string, string> captions = new Dictionary<string, string>
        {
            { "btnWalking", "lblExamDeLaMarche" },
            { "btnShoes", "lblChaussureCaption" },
            { "btnPodoscopy", "lblExamPodoscopique" },
            { "btnBack", "lblExamDosCaption" },
            { "btnFront", "lblExamofFace" },
            { "btnPlumbLine", "lblExamFilaPlomb" }
        };

        private IEnumerable<MenuItem> Items => panel.Children.OfType<MenuItem>();

        public MainMenu()
        {
            foreach (KeyValuePair<string, string> entry in captions)
            {
                MenuItem item = new MenuItem { Name = entry.Key, Content = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "labels", entry.Value) ?? entry.Value };
                item.Click += Item_Click;
                panel.Children.Add(item);
            }
            Content = panel;
        }

        /// <summary>Does what a click on the examination of that name does.</summary>
        public void ClickButton(string name)
        {
            MenuItem item = Items.FirstOrDefault(ro => ro.Name == name);
            if (item != null) Item_Click(item);
        }

        /// <summary>Opens the examination after the active one (after the last: none).</summary>
        public void Next()
        {
            List<MenuItem> items = Items.ToList();
            int active = items.FindIndex(ro => ro.On);
            if (active + 1 < items.Count) Item_Click(items[active + 1]);
        }

        /// <summary>Marks the examination as made (its caption in italics).</summary>
        public void SemiActivate(PodosatDataProvider.ExamType examType)
        {
            if (!names.TryGetValue(examType, out string name)) return;
            MenuItem item = Items.FirstOrDefault(ro => ro.Name == name);
            if (item != null) item.FontStyle = FontStyles.Italic;
        }

        private void Item_Click(object sender)
        {
            foreach (MenuItem item in Items) item.On = item == sender;
            MenuClick?.Invoke(sender);
        }
    }
}
