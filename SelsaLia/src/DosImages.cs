/*
 * Holds one string, Pieds, publicly readable but assignable only within this assembly.
 */
namespace SelsaLia {
    internal class DosImages {
        public string Pieds {
            get; internal set;
        }
    }
}
