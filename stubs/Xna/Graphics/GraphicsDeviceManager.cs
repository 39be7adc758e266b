// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): the device manager a game creates.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGraphicsDeviceManager
    {
        void CreateDevice();
        bool BeginDraw();
        void EndDraw();
    }

    public class GraphicsDeviceManager : IGraphicsDeviceService, IGraphicsDeviceManager
    {
        private GraphicsDevice device;

        public GraphicsDeviceManager(Game game)
        {
            if (game == null)
                throw new ArgumentNullException("game");
            game.Services.AddService(typeof(IGraphicsDeviceManager), this);
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice { get { return device; } }

        void IGraphicsDeviceManager.CreateDevice()
        {
            if (device != null)
                return;
            device = new GraphicsDevice();
        }

        bool IGraphicsDeviceManager.BeginDraw()
        {
            return device != null;
        }

        /// <summary>
        /// Presents nothing: it only flushes the pending model item to the screen trace, where the
        /// real manager presents the back buffer.
        /// </summary>
        void IGraphicsDeviceManager.EndDraw()
        {
            GraphicsTrace.Flush();
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }
}
