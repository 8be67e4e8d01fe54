/*
 * Drives the player's ball: a dynamic circular physics body drawn with a fade-in, run and fade-out
 * cycle. Initialize picks the texture from the configured restitution, creates the body at the
 * start position and begins fading in from alpha 0. Draw runs each frame and both renders and
 * advances the cycle, moving alpha by 10 per call. ApplyForce acts only while running. FadeOut
 * freezes the ball at a target point, after which Draw returns it to the start and fades it in
 * again. Initialize must run first, since every other member uses its fixture and texture.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Labyrinth.Model;
using System.Windows;

namespace Labyrinth.Shapes
{
    /// <summary>
    /// One unit in the physics world is App.PixelsPerMeter (25) pixels. Positions are divided or
    /// multiplied by it when moving between pixels and physics units.
    /// </summary>
    public class Ball
    {
        private Vector2 _startPosition;
        private Fixture _fixture;
        private Texture2D _texture;
        private BallState _state;

        public void Initialize(Vector2 startPosition)
        {
            if (Settings.BallRestitution == Restitutions.METAL)
            {
                _texture = (Application.Current as App).Content.Load<Texture2D>("Ball");
            }
            else if (Settings.BallRestitution == Restitutions.RUBBER)
            {
                _texture = (Application.Current as App).Content.Load<Texture2D>("rubber_ball");
            }
            else
            {
                _texture = (Application.Current as App).Content.Load<Texture2D>("wood_ball");
            }

            // Radius is half the texture height (integer division) in physics units: a
            // 50-pixel-high texture gives 25 / 25 = 1 unit; density is 1.
            _fixture = FixtureFactory.CreateCircle(App.World, _texture.Height/2/App.PixelsPerMeter, 1.0f);
            _fixture.Body.Position = startPosition/App.PixelsPerMeter;
            _fixture.Body.IsStatic = false;
            
            _fixture.Restitution = Settings.BallRestitution;

            // Infinite inertia keeps contacts and forces from giving the body angular
            // acceleration.
            _fixture.Body.Inertia = float.PositiveInfinity;

            _startPosition = startPosition;

            // Starting invisible in FadeIn means ApplyForce ignores input until the ball has fully
            // appeared.
            _state = BallState.FadeIn;
            _alpha = 0;
        }


        private enum BallState
        {
            Run,
            FadeIn,
            FadeOut
        }

        /// <summary>
        /// This initial value is overwritten with 0 by Initialize.
        /// </summary>
        int _alpha = 255;

        public void Draw(SpriteBatch spriteBatch)
        {
            // Each frame the body is pulled back inside the pixel box (40,40) to (480,800),
            // converted to physics units, before anything is drawn.
            _fixture.Body.Position = Vector2.Clamp(_fixture.Body.Position, new Vector2(40,40)/App.PixelsPerMeter, new Vector2(480,800)/App.PixelsPerMeter);

            switch (_state)
            {
                case BallState.Run:
                    // The origin is the texture centre, so the body position marks the middle of
                    // the sprite.
                    spriteBatch.Draw(_texture, _fixture.Body.Position * App.PixelsPerMeter, null, Color.White, _fixture.Body.Rotation * 25, new Vector2(_texture.Width / 2, _texture.Height / 2), 1.0f, SpriteEffects.None, 1);                
                    break;

                case BallState.FadeOut:
                    // From 255, alpha falls 245, 235 and so on to -5 after 26 draws, with the
                    // colour clamped to 0. The next call draws nothing, switches to FadeIn and
                    // moves the body back to the start.
                    if (_alpha > 0)
                    {
                        _alpha -= 10;
                        spriteBatch.Draw(_texture, _fixture.Body.Position * App.PixelsPerMeter, null, new Color(255, 255, 255, (byte)MathHelper.Clamp(_alpha, 0, 255)), _fixture.Body.Rotation * 25, new Vector2(_texture.Width / 2, _texture.Height / 2), 1.0f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        _state = BallState.FadeIn;
                        _fixture.Body.Position = _startPosition/App.PixelsPerMeter;
                    }

                    break;

                case BallState.FadeIn:
                    // Rising from -5, alpha reaches 255 after 26 draws. The next call draws
                    // nothing and switches to Run, which re-enables ApplyForce.
                    if (_alpha < 255)
                    {
                        _alpha += 10;
                        spriteBatch.Draw(_texture, _fixture.Body.Position * App.PixelsPerMeter, null, new Color(255, 255, 255, (byte)MathHelper.Clamp(_alpha, 0, 255)), _fixture.Body.Rotation * 25, new Vector2(_texture.Width / 2, _texture.Height / 2), 1.0f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        _state = BallState.Run;
                    }

                    break;
            }
            
        }


        public void ApplyForce(Vector2 force)
        {
            // Forces are dropped during fades, so the ball stays pinned at its fade-out point and
            // cannot be pushed while it reappears.
            if (_state != BallState.Run)
                return;

            _fixture.Body.ApplyForce(force);
        }

        public void FadeOut(Vector2 targetPoint)
        {
            // Alpha is not reset here, so the fade continues from its current value, 255 if the
            // ball was running.
            _state = BallState.FadeOut;

            // Clearing the velocity stops any residual motion before the body is snapped to the
            // target, given in pixels.
            _fixture.Body.LinearVelocity = Vector2.Zero;
            _fixture.Body.Position = targetPoint / App.PixelsPerMeter;
        }
    }
}
