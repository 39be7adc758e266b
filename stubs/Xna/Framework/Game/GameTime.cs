// Stand-in for XNA Game Studio 3.1, not the framework: GameTime, PlayerIndex, GameServiceContainer, GameWindow,
// TitleContainer.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    /// <summary>Times of one step of the loop: game time advances a fixed step, real time is measured.</summary>
    public class GameTime
    {
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalRealTime = totalRealTime;
            ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
        public TimeSpan TotalRealTime { get; private set; }
    }

    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            if (services.ContainsKey(type))
                throw new ArgumentException("A service of type " + type.Name + " is already present.");
            services[type] = provider;
        }

        public object GetService(Type type)
        {
            object provider;
            return services.TryGetValue(type, out provider) ? provider : null;
        }
    }

    /// <summary>The game's window: an 800x600 client area that nothing is shown in.</summary>
    public class GameWindow
    {
        internal GameWindow() { }

        public Rectangle ClientBounds
        {
            get { return new Rectangle(0, 0, 800, 600); }
        }
    }

    /// <summary>Files of the program's folder, by their Windows names.</summary>
    public static class TitleContainer
    {
        public static Stream OpenStream(string name)
        {
            return File.OpenRead(StandIn.ResolvePath(name));
        }
    }
}
