/*
 * Names three materials: wood, metal and rubber.
 */
namespace Labyrinth.Model
{
    public enum Material
    {
        Wood,
        Metal,
        Rubber
    }
}
