/*
 * Base type for drawable obstacles; its Draw does nothing unless a subclass overrides it.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Labyrinth.@base
{
    public class Obstacle
    {
        public virtual void Draw(SpriteBatch spriteBatch) { }
    }
}
