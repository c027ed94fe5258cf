/*
 * Declares an empty internal class in the IxviTor namespace, with no members.
 */
namespace IxviTor {
    internal class EX_PODOSCOPIQUE { 
    }
}
