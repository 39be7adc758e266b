// Stand-in for XNA Game Studio 3.1, not the framework: the Game class and its fixed-step loop.
// Run paces 1/60 s steps to real time until Exit() or the end of the input script; Tick runs one
// step at once (tests). Each step's drawing ends in one line of the screen trace (StandIn.EndFrame).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        private static readonly TimeSpan step = TimeSpan.FromTicks(166667); // XNA's default 1/60 s
        private readonly List<IGameComponent> notYetInitialized = new List<IGameComponent>();
        private readonly Stopwatch realTime = new Stopwatch();
        private TimeSpan totalGameTime, lastRealTime;
        private bool initialized, inRun, exiting;
        private long frameNumber;

        public Game()
        {
            StandIn.Reset();
            InputScript.Load();
            Services = new GameServiceContainer();
            Components = new GameComponentCollection();
            Components.Added = ComponentAdded;
            Content = new ContentManager(Services);
            Window = new GameWindow();
        }

        public GameServiceContainer Services { get; private set; }
        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; set; }
        public GameWindow Window { get; private set; }

        /// <summary>The window always has the focus here.</summary>
        public bool IsActive
        {
            get { return true; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)Services.GetService(typeof(IGraphicsDeviceService));
                if (service == null)
                    throw new InvalidOperationException("No graphics device service.");
                return service.GraphicsDevice;
            }
        }

        /// <summary>Steps the game, paced to real time, until Exit() or the end of the input script.</summary>
        public void Run()
        {
            EnsureInitialized();
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan due = TimeSpan.Zero;
            while (!exiting && !InputScript.Ended)
            {
                Tick();
                due += step;
                TimeSpan now = clock.Elapsed;
                if (now > due + TimeSpan.FromTicks(step.Ticks * 5))
                    due = now;
                else if (due > now)
                    Thread.Sleep(due - now);
            }
        }

        /// <summary>Runs one step: the script's next input, Update, Draw, then the frame's line of the trace.</summary>
        public void Tick()
        {
            EnsureInitialized();
            InputScript.Advance();
            TimeSpan now = realTime.Elapsed;
            totalGameTime += step;
            GameTime gameTime = new GameTime(now, now - lastRealTime, totalGameTime, step);
            lastRealTime = now;
            Update(gameTime);
            IGraphicsDeviceManager manager = GraphicsManager;
            if (manager == null || manager.BeginDraw())
            {
                Draw(gameTime);
                if (manager != null)
                    manager.EndDraw();
            }
            StandIn.EndFrame(++frameNumber);
        }

        /// <summary>Closes the window: prints "exit" once and ends Run's loop.</summary>
        public void Exit()
        {
            if (!exiting)
                StandIn.Print("exit");
            exiting = true;
        }

        protected virtual void Initialize()
        {
            while (notYetInitialized.Count > 0)
            {
                IGameComponent component = notYetInitialized[0];
                notYetInitialized.RemoveAt(0);
                component.Initialize();
            }
            LoadContent();
        }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IUpdateable component in Components.OfType<IUpdateable>().ToList())
                component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IDrawable component in Components.OfType<IDrawable>().ToList())
                component.Draw(gameTime);
        }

        public void Dispose()
        {
            if (inRun)
                UnloadContent();
            inRun = false;
            IDisposable manager = GraphicsManager as IDisposable;
            if (manager != null)
                manager.Dispose();
        }

        private IGraphicsDeviceManager GraphicsManager
        {
            get { return (IGraphicsDeviceManager)Services.GetService(typeof(IGraphicsDeviceManager)); }
        }

        /// <summary>The first step: the device, then Initialize (components in the order added, LoadContent).</summary>
        private void EnsureInitialized()
        {
            if (initialized)
                return;
            initialized = true;
            realTime.Start();
            IGraphicsDeviceManager manager = GraphicsManager;
            if (manager != null)
                manager.CreateDevice();
            Initialize();
            inRun = true;
        }

        private void ComponentAdded(IGameComponent component)
        {
            if (inRun)
                component.Initialize();
            else
                notYetInitialized.Add(component);
        }
    }
}
