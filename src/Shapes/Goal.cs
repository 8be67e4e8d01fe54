/*
 * A level's finish area. Initialize loads its texture and places a static sensor rectangle in
 * App.World, converting pixel coordinates to meters with App.PixelsPerMeter. Draw paints the
 * texture at the body's position converted back to pixels, so Initialize must run before Draw. The
 * first contact raises GoalReached once.
 */
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Labyrinth.@base;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Windows;

namespace Labyrinth.Shapes
{
    public class Goal : Obstacle
    {

        private Texture2D _texture;
        private Fixture _fixture;

        public Goal()
        {
        }

        public Goal(int width, int height, int posX, int posY)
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

        public event EventHandler GoalReached;

        public void Initialize()
        {
            _texture = (Application.Current as App).Content.Load<Texture2D>("finish");
            // The sensor is 15 pixels narrower and shorter than the drawn area and centered on it,
            // so the ball must get inside before it counts. For example, a 100 by 80 goal at
            // (20,40) gets an 85 by 65 sensor centered at (70,80).
            _fixture = FixtureFactory.CreateRectangle(App.World,
                                               (Width - 15) / App.PixelsPerMeter, (Height - 15) / App.PixelsPerMeter, 100f);
            _fixture.Body.Position = new Vector2(Left + Width / 2, Top + Height / 2) / App.PixelsPerMeter;
            _fixture.Body.IsStatic = true;
            // As a sensor it reports contacts without blocking the ball.
            _fixture.IsSensor = true;
            _fixture.OnCollision += Collided;
        }

        private bool Collided(Fixture fixturea, Fixture fixtureb, Contact contact)
        {
            if (GoalReached != null)
            {
                GoalReached(this, null);
                // All handlers are cleared after the first call, so later contacts raise nothing.
                GoalReached = null;
            }
            // Returning true keeps the contact active.
            return true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_texture, new Rectangle((int) (_fixture.Body.Position.X*App.PixelsPerMeter) - (Width/2),
                                                     (int) (_fixture.Body.Position.Y*App.PixelsPerMeter) - (Height/2),
                                                     Width, Height), Color.White);
        }
    }
}
