// Stand-in for devDept.Eyeshot.Entities.regenType: how much of an entity the next regeneration redoes.
namespace devDept.Eyeshot.Entities
{
    public enum regenType { None, CompileOnly, RegenAndCompile }
}
