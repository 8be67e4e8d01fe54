/*
 * Keeps a 2D camera position, zoom and rotation and turns them into a SpriteBatch transform that
 * puts the camera position at the viewport center. It starts at (240,400), the center of a 480 by
 * 800 screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Labyrinth.Base
{
    public class Camera
    {
        // Camera fields
        protected float _zoom;
        public Matrix _transform;
        public Vector2 _pos;
        protected float _rotation;

        // Constructor
        public Camera()
        {
            _zoom = 1.0f;
            _rotation = 0.0f;
            _pos = new Vector2(240,400);
        }

        // Get set zoom
        public float Zoom
        {
            get { return _zoom; }
            // Values below 0.1 are raised to 0.1.
            set { _zoom = value; if (_zoom < 0.1f) _zoom = 0.1f; } // Negative zoom will flip image
        }

        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        // Auxiliary function to move the camera
        public void Move(Vector2 amount)
        {
            _pos += amount;
        }

        // Get set position
        public Vector2 Pos
        {
            get { return _pos; }
            set { _pos = value; }
        }

        public Matrix get_transformation(GraphicsDevice graphicsDevice)
        {
            // The steps run in order: shift so _pos becomes the origin, rotate about it, scale Y
            // only by Zoom (X stays 1), then move the origin to the viewport center. Example: with
            // the default position and a 480 by 800 viewport, the point (240,400) maps back to
            // (240,400), so at zoom 1 the scene draws unshifted.
            _transform =
              Matrix.CreateTranslation(new Vector3(-_pos.X, -_pos.Y, 0)) *
                                         Matrix.CreateRotationZ(Rotation) *
                                         Matrix.CreateScale(new Vector3(1, Zoom, 1)) *
                                         Matrix.CreateTranslation(new Vector3(graphicsDevice.Viewport.Width * 0.5f, graphicsDevice.Viewport.Height * 0.5f, 0));
            return _transform;
        }
    }
}
