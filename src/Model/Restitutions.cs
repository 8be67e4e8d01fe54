/*
 * Named bounce coefficients for the ball; Settings uses METAL as the default restitution.
 */
namespace Labyrinth.Model
{

    public static class Restitutions
    {
        public static float WOOD = 0.4f;
        public static float METAL = 0.2f;
        public static float RUBBER = 0.6f;
    }
}
