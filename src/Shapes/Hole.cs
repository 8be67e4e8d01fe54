/*
 * A hole the ball can fall into. Initialize sizes a static circular sensor from the Hole texture
 * and places it in App.World, and every contact raises CollisionDetected. Left and Top are the
 * texture's top-left pixel. Position and Draw both depend on the texture size, so Initialize must
 * run before either.
 */
using System;
using System.Windows;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Labyrinth.@base;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics.Contacts;

namespace Labyrinth.Shapes
{
    public class Hole : Obstacle
    {

        private Texture2D _texture;
        private Fixture _fixture;

        public Hole()
        {
        }

        public Hole(int left, int top)
        {
            Left = left;
            Top = top;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public event EventHandler CollisionDetected;

        public void Initialize()
        {
            _texture = (Application.Current as App).Content.Load<Texture2D>("Hole");
            // The radius is half the texture height less 20 pixels, so an 80-pixel texture gives a
            // 20-pixel radius and the ball must reach well inside the drawn hole.
            _fixture = FixtureFactory.CreateCircle(App.World,
                                                   (_texture.Height / 2 - 20) / App.PixelsPerMeter, 100f);
            _fixture.Body.Position = new Vector2(Left + _texture.Width / 2, Top + _texture.Height / 2) / App.PixelsPerMeter;
            _fixture.Body.IsStatic = true;
            _fixture.Restitution = 0.2f;
            _fixture.Body.LinearDamping = 0.3f;
            _fixture.IsSensor = true;
            _fixture.OnCollision += OnColide;
        }

        /// <summary>
        /// Center of the hole in pixels, not meters.
        /// </summary>
        public Vector2 Position
        {
            get
            {
                return new Vector2(Left + _texture.Width / 2, Top + _texture.Height / 2);
            }
        }

        private bool OnColide(Fixture fixturea, Fixture fixtureb, Contact contact)
        {
            // Unlike Goal, handlers stay attached and are raised on each contact, so subscribers
            // must cope with repeated calls.
            if (CollisionDetected!=null)
            {
                CollisionDetected(this, null);
            }
            return true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The body position is converted back to pixels and offset by half the texture size to
            // get the top-left corner.
            spriteBatch.Draw(_texture,
                             new Rectangle((int) (_fixture.Body.Position.X*App.PixelsPerMeter) - (_texture.Width/2),
                                           (int) (_fixture.Body.Position.Y*App.PixelsPerMeter) - (_texture.Height/2),
                                           _texture.Width, _texture.Height), Color.White);
        }
    }
}
