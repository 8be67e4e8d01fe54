// Stand-in for XNA on Windows Phone 7.1: the math types for real (System.Numerics does the matrix work),
// the game timer on the emulator's clock, content that reads each PNG's size, and a SpriteBatch that
// rasterises nothing but keeps what the last frame drew for the emulator's screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Xna.Framework.Graphics;
using WindowsPhone;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Vector2(float value)
            : this(value, value)
        {
        }

        public static Vector2 Zero
        {
            get { return new Vector2(); }
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static Vector2 Clamp(Vector2 value, Vector2 min, Vector2 max)
        {
            return new Vector2(MathHelper.Clamp(value.X, min.X, max.X), MathHelper.Clamp(value.Y, min.Y, max.Y));
        }

        public static Vector2 Multiply(Vector2 value, float factor)
        {
            return value * factor;
        }

        public static Vector2 Transform(Vector2 position, Matrix matrix)
        {
            var result = System.Numerics.Vector2.Transform(new System.Numerics.Vector2(position.X, position.Y), matrix.Value);
            return new Vector2(result.X, result.Y);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator *(Vector2 value, float factor)
        {
            return new Vector2(value.X * factor, value.Y * factor);
        }

        public static Vector2 operator *(float factor, Vector2 value)
        {
            return value * factor;
        }

        public static Vector2 operator /(Vector2 value, float divisor)
        {
            return new Vector2(value.X / divisor, value.Y / divisor);
        }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public struct Matrix
    {
        internal System.Numerics.Matrix4x4 Value;

        public static Matrix CreateTranslation(Vector3 position)
        {
            return new Matrix { Value = System.Numerics.Matrix4x4.CreateTranslation(position.X, position.Y, position.Z) };
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return new Matrix { Value = System.Numerics.Matrix4x4.CreateRotationZ(radians) };
        }

        public static Matrix CreateScale(Vector3 scales)
        {
            return new Matrix { Value = System.Numerics.Matrix4x4.CreateScale(scales.X, scales.Y, scales.Z) };
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix { Value = a.Value * b.Value };
        }
    }

    public struct Point
    {
        public int X;
        public int Y;
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(int r, int g, int b, int a)
        {
            // The byte cast wraps values out of range, so 256 becomes 0 and -1 becomes 255. XNA's
            // Color clamps each argument to 0 through 255.
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public static Color White
        {
            get { return new Color(255, 255, 255, 255); }
        }

        public static Color Black
        {
            get { return new Color(0, 0, 0, 255); }
        }
    }

    public static class MathHelper
    {
        public static float Clamp(float value, float min, float max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }

    public class GameTimerEventArgs : EventArgs
    {
        public TimeSpan ElapsedTime { get; internal set; }
    }

    /// <summary>
    /// Runs a frame for each of the emulator's "tick"s while started.
    /// </summary>
    public class GameTimer
    {
        public GameTimer()
        {
            UpdateInterval = Engine.FrameTime;
        }

        public TimeSpan UpdateInterval { get; set; }

        public event EventHandler<EventArgs> FrameAction;

        public event EventHandler<GameTimerEventArgs> Update;

        public event EventHandler<GameTimerEventArgs> Draw;

        public void Start()
        {
            if (!Engine.GameTimers.Contains(this))
            {
                Engine.GameTimers.Add(this);
            }
        }

        public void Stop()
        {
            Engine.GameTimers.Remove(this);
        }

        internal void Frame()
        {
            // ElapsedTime is always UpdateInterval, one interval per tick of the emulator's clock.
            // XNA's GameTimer reports the time measured since the last event.
            var e = new GameTimerEventArgs { ElapsedTime = UpdateInterval };
            if (FrameAction != null)
            {
                FrameAction(this, e);
            }
            if (Update != null)
            {
                Update(this, e);
            }
            if (Draw != null)
            {
                Draw(this, e);
            }
        }
    }

    public static class FrameworkDispatcher
    {
        /// <summary>
        /// Pumps XNA's framework services; no sound or input service runs here, so there is nothing to pump.
        /// </summary>
        public static void Update()
        {
        }
    }

    public class SharedGraphicsDeviceManager : IGraphicsDeviceService
    {
        private readonly GraphicsDevice _device = new GraphicsDevice();

        public SharedGraphicsDeviceManager()
        {
            Current = this;
            PreferredBackBufferWidth = 480;
            PreferredBackBufferHeight = 800;
        }

        public static SharedGraphicsDeviceManager Current { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return _device; }
        }

        public int PreferredBackBufferWidth { get; set; }

        public int PreferredBackBufferHeight { get; set; }
    }
}

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        /// <summary>
        /// Opens RootDirectory/assetName.png in the app's folder and reads its width and height.
        /// </summary>
        public T Load<T>(string assetName)
        {
            // The asset is read from assetName.png, where XNA loads compiled .xnb content, and a
            // new texture is built on each call instead of being cached. The width and height are
            // the big-endian words at bytes 16 and 20 of a PNG, inside its IHDR chunk. A T that
            // Texture2D can't be cast to throws.
            var header = new byte[24];
            using (var file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName + ".png")))
            {
                file.ReadExactly(header, 0, header.Length);
            }
            return (T)(object)new Texture2D(assetName, System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)));
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public struct Viewport
    {
        public int Width;
        public int Height;
    }

    public enum TextureAddressMode
    {
        Wrap,
        Clamp
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
        FrontToBack
    }

    public enum SpriteEffects
    {
        None
    }

    public class Effect
    {
    }

    public class BlendState
    {
        public static readonly BlendState AlphaBlend = new BlendState();
        public static readonly BlendState Opaque = new BlendState();
    }

    public class DepthStencilState
    {
        public static readonly DepthStencilState Default = new DepthStencilState();
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullNone = new RasterizerState();
    }

    public class SamplerState
    {
        public static readonly SamplerState LinearWrap = new SamplerState { AddressU = TextureAddressMode.Wrap, AddressV = TextureAddressMode.Wrap };

        public TextureAddressMode AddressU { get; set; }

        public TextureAddressMode AddressV { get; set; }
    }

    public class Texture2D
    {
        public Texture2D(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
        }

        public string Name { get; set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }

    public class GraphicsDevice
    {
        private readonly SamplerState[] _samplerStates = new SamplerState[16];

        /// <summary>
        /// What was drawn since the last Clear, one line a sprite: texture, place, size or alpha.
        /// </summary>
        internal readonly List<string> Drawn = new List<string>();

        internal bool IsShared { get; private set; }

        public SamplerState[] SamplerStates
        {
            get { return _samplerStates; }
        }

        public Viewport Viewport
        {
            get { return new Viewport { Width = SharedGraphicsDeviceManager.Current.PreferredBackBufferWidth, Height = SharedGraphicsDeviceManager.Current.PreferredBackBufferHeight }; }
        }

        public void SetSharingMode(bool enabled)
        {
            IsShared = enabled;
        }

        public void Clear(Color color)
        {
            // The color is dropped and nothing is filled; only the record of drawn sprites is
            // emptied.
            Drawn.Clear();
        }
    }

    /// <summary>
    /// Renders the page into a texture on the phone; nothing is rendered here.
    /// </summary>
    public class UIElementRenderer
    {
        public UIElementRenderer(UIElement rootElement, int textureWidth, int textureHeight)
        {
            Texture = new Texture2D("page", textureWidth, textureHeight);
        }

        public Texture2D Texture { get; private set; }

        public void Render()
        {
        }
    }

    public class SpriteBatch
    {
        private readonly GraphicsDevice _device;
        private Matrix _transform = new Matrix { Value = System.Numerics.Matrix4x4.Identity };

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            _device = graphicsDevice;
        }

        public void Begin()
        {
            _transform = new Matrix { Value = System.Numerics.Matrix4x4.Identity };
        }

        /// <summary>
        /// Only transformMatrix is kept; the other states are ignored. A second Begin without End
        /// raises nothing here, where XNA throws InvalidOperationException.
        /// </summary>
        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState, Effect effect, Matrix transformMatrix)
        {
            _transform = transformMatrix;
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            Draw(texture, position, null, color, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            // Rotation, sourceRectangle, effects and layerDepth are dropped, and only where the
            // origin puts the sprite is kept. For example, position 100,50 with origin 10,10 at
            // scale 2 is recorded at 80,30 under the identity transform.
            var place = Vector2.Transform(position - origin * scale, _transform);
            _device.Drawn.Add(String.Format("{0} at {1:0},{2:0} alpha {3}", texture.Name, place.X, place.Y, color.A));
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Draw(texture, destinationRectangle, null, color);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            // Only the top-left corner goes through the transform. The width and height are
            // recorded as given, so a scale in the transform does not show in the size.
            var place = Vector2.Transform(new Vector2(destinationRectangle.X, destinationRectangle.Y), _transform);
            _device.Drawn.Add(String.Format("{0} at {1:0},{2:0} size {3}x{4}", texture.Name, place.X, place.Y, destinationRectangle.Width, destinationRectangle.Height));
        }

        public void End()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}

namespace Microsoft.Xna.Framework.Input.Touch
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}
