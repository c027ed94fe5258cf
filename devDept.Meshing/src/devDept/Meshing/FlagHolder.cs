/*
 * Holds one boolean, initially false, read by Flag() and set by Flag(value).
 */
namespace devDept.Meshing {
internal sealed class FlagHolder {
    private bool flag;
    public FlagHolder() {

    }
    public bool Flag() {
        return flag;
    }
    public void Flag(bool value) {
        flag = value;
    }
}
}
