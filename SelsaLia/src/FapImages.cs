/*
 * Groups thirteen string properties that any code can read but only code inside this assembly can
 * assign; nothing is computed, and each stays null until assigned.
 */
namespace SelsaLia {
    internal class FapImages {
        public string BaseDesign {
            get; internal set;
        }
        /// <summary>
        /// The three Bassin properties are independent values, so setting one leaves the others
        /// unchanged.
        /// </summary>
        public string BassinAneverse {
            get; internal set;
        }
        public string BassinNormal {
            get; internal set;
        }
        public string BassinRetro {
            get; internal set;
        }
        public string BustNormal {
            get; internal set;
        }
        public string ScapulumAntr {
            get; internal set;
        }
        public string ScapulumPost {
            get; internal set;
        }
        /// <summary>
        /// Droit and Gauche each have three variants: Flexum, a normal one, and Recu.
        /// </summary>
        public string DroitFlexum {
            get; internal set;
        }
        public string DroitNormal {
            get; internal set;
        }
        public string DroitRecu {
            get; internal set;
        }
        public string GaucheFlexum {
            get; internal set;
        }
        public string GaucheNormale {
            get; internal set;
        }
        public string GaucheRecu {
            get; internal set;
        }
    }
}
