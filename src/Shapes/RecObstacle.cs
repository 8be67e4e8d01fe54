/*
 * A rectangular wall. Initialize creates a static, solid rectangle body in App.World that matches
 * the given pixel rectangle, and Draw paints the wall2 texture over it. Initialize must run before
 * Draw.
 */
using System.Windows;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Labyrinth.@base;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Labyrinth.Shapes
{
    public class RecObstacle : Obstacle
    {

        private Texture2D _texture;
        private Fixture _fixture;

        public RecObstacle()
        {
        }

        public RecObstacle(int width, int height, int posX, int posY)
        {
            Width = width;
            Height = height;
            Left = posX;
            Top = posY;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public void Initialize()
        {
            _texture = (Application.Current as App).Content.Load<Texture2D>("wall2");
            // The body is full size, unlike Goal's inset sensor, and it is not a sensor, so the
            // ball bounces off it with restitution 0.2.
            _fixture = FixtureFactory.CreateRectangle(App.World,
                                               Width / App.PixelsPerMeter, Height / App.PixelsPerMeter, 100f);
            _fixture.Body.Position = new Vector2(Left + Width / 2, Top + Height / 2) / App.PixelsPerMeter;
            _fixture.Body.IsStatic = true;
            _fixture.Restitution = 0.2f;
            _fixture.Body.LinearDamping = 0.3f;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The source rectangle equals the destination rectangle, so each wall shows the part
            // of the texture at its own screen position instead of the whole texture scaled to
            // fit.
            spriteBatch.Draw(_texture, new Rectangle((int)(_fixture.Body.Position.X * App.PixelsPerMeter) - (Width / 2), (int)(_fixture.Body.Position.Y * App.PixelsPerMeter) - (Height / 2), Width, Height),
                            new Rectangle((int)(_fixture.Body.Position.X * App.PixelsPerMeter) - (Width / 2), (int)(_fixture.Body.Position.Y * App.PixelsPerMeter) - (Height / 2), Width, Height), Color.White);
        }
    }
}
