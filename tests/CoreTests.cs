/*
 * Checks caption lookup and the licence check: captions are written straight through a
 * Podosat7Entities context under a family unique to the run, then read through
 * PodosatDataProvider, while Tools.OptionAvailable is asked for options with no licence.
 */
using System;
using System.Linq;
using P7DataCenter;
using PodosatControls;
using Xunit;

namespace Tests
{
    public class CoreTests
    {
        [Fact]
        public void CaptionsAreFoundByFamilyAndCodeInTheLanguageAsked()
        {
            // "N" gives 32 hex digits with no dashes, so rows from earlier runs never share this
            // family.
            string family = "fam-" + Guid.NewGuid().ToString("N");
            using (Podosat7Entities dc = Database.Open())
            {
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "b", Capt_Order = 2, Capt_FR = "Bonjour", Capt_EN = "Hello" });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "a", Capt_Order = 1, Capt_FR = "Au revoir" });
                dc.CustomCaption.Add(new CustomCaption { Capt_ID = Guid.NewGuid().ToString(), Capt_Family = family, Capt_Code = "gone", Capt_FR = "Supprimé", Capt_Deleted = DateTime.Now });
                dc.SaveChanges();
            }

            Assert.Equal("Hello", PodosatDataProvider.GetCaptionByFamilyAndCode("EN", family, "b"));
            // The language code matches whatever its case: "fr" finds the FR text.
            Assert.Equal("Bonjour", PodosatDataProvider.GetCaptionByFamilyAndCode("fr", family, "b"));
            // This overload takes the code before the family; both give the same caption.
            Assert.Equal("Bonjour", PodosatDataProvider.GetCaptionByCodeAndFamily("FR", "b", family));
            // No text in that language, an unknown code or a deleted caption: the code stands.
            Assert.Equal("a", PodosatDataProvider.GetCaptionByFamilyAndCode("EN", family, "a"));
            Assert.Equal("nothing", PodosatDataProvider.GetCaptionByFamilyAndCode("FR", family, "nothing"));
            Assert.Equal("gone", PodosatDataProvider.GetCaptionByFamilyAndCode("FR", family, "gone"));
            // Ordered by Capt_Order ("a" is 1, "b" is 2), and the deleted "gone" is left out.
            Assert.Equal(new[] { "a", "b" }, PodosatDataProvider.GetCaptionsByFamily(family).Select(ro => ro.Capt_Code));
        }

        [Fact]
        public void OptionsAreRefusedWithoutALicence()
        {
            // Both overloads, by number and by day of the week, refuse while no licence is loaded.
            Assert.False(Tools.OptionAvailable(30));
            Assert.False(Tools.OptionAvailable(DayOfWeek.Monday));
        }
    }
}
