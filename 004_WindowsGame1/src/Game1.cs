/*
 * Runs a timed physics game on the XNA game loop with a Farseer simulator. Update and Draw both
 * branch on gamestate, which moves from 0 (title and instructions) to 1 (play), then 2 (a short
 * end phase), then 3 (win or fail screen). LoadContent builds a static floor, two walls, a chain
 * hanging from a fixed point and four template objects. On the first play frame twenty humans are
 * placed and a random copy of a template is sprung to the chain's last link; A and D swing that
 * link, releasing W drops the object, and holding Space launches fireballs. Collision callbacks
 * remove humans that are hit and freeze objects landing on resting ones, while inGameTimer's
 * whole-second ticks drive the countdown sounds, the next object and the state changes.
 */
namespace WindowsGame1
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using FarseerGames.FarseerPhysics;
    using FarseerGames.FarseerPhysics.Collisions;
    using FarseerGames.FarseerPhysics.Dynamics;
    using FarseerGames.FarseerPhysics.Factories;
    using FarseerGames.FarseerPhysics.Dynamics.Springs;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game
    {
        // graphics objects
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        // keyboard state
        private KeyboardState currentKbs;
       // keyboard previous state
        private KeyboardState previousKbs;
       // mouse state
        private MouseState currentMouse, previousMouse;
        /// <summary>
        /// Title sub-screen while gamestate is 0: 0 shows the title and 1 the instructions; the
        /// first click raises it and the second click starts play.
        /// </summary>
        int titleSwitch;

        //textures
        private Texture2D monster1, chicken, goat, bus, cow, human, tree, timerTexture, fireballTexture, background, fail, win, credits, titleScreen, instructionScreen;
       
        //Sounds
        SFXManager sfx;
        MusicManager music;

        // font
        SpriteFont font;

        // draw rectangle
        Rectangle backgroundRect;

        //int game state
        int gamestate = 0;
        /// <summary>
        /// Index into listOfBOs of the last randomly picked template, from 0 to listOfBOs.Count -
        /// 1.
        /// </summary>
        int pick = 0;
        //random object
        Random random;


        /// <summary>
        /// Set on the first frame of play so the humans are placed and the first object attached
        /// only once.
        /// </summary>
        bool started=false;
        /// <summary>
        /// Limits screams to one per second: set when a scream plays and cleared by inGameTimer on
        /// each whole-second tick.
        /// </summary>
        bool screamStarted = false;
        /// <summary>
        /// Milliseconds gathered since the last tick; it is reset to 0 on each tick, so any
        /// overshoot past the threshold is dropped.
        /// </summary>
        float timer = 0;
        /// <summary>
        /// Tick length in milliseconds; a tick fires only once timer exceeds it.
        /// </summary>
        float second = 1000f;
        /// <summary>
        /// Starts at 61 so the first second of play announces 60. Play ends when it reaches 0,
        /// after which it is reused as a 6-second count for the end phase.
        /// </summary>
        int timeLeft = 61;

        /// <summary>
        /// Set once the end phase has removed the newest object, or when all humans are gone; it
        /// keeps the removal in state 2 to a single run.
        /// </summary>
        bool gameOver = false;
        /// <summary>
        /// timeLeft at the moment of the last drop, or 0 when no new object is pending; a new
        /// object is attached once timeLeft falls below it.
        /// </summary>
        int prevTimeLeft = 0;
        /// <summary>
        /// Keeps the result music from restarting on every frame of state 3.
        /// </summary>
        bool endMusicStarted = false;

        // music and sfx instances (for things lasting longer than a frame)
        SoundEffectInstance inGameMusicInstance;
        SoundEffectInstance timeFX;
        /// <summary>
        /// Set when a countdown clip starts and cleared on the following second, so each clip plays
        /// once even though playTimeSFX runs every frame.
        /// </summary>
        bool timeFXPlaying = false;

        //monsters
        Vector2 monster1Pos;
        /// <summary>
        /// The monsters start at the screen edges (x 0 and 800) and creep toward x 150 and 650
        /// during play.
        /// </summary>
        Vector2 monster2Pos;

        // physics sim
        PhysicsSimulator _physicsSimulator;

        // foor variables
        private Body _floorBody;
        private Geom _floorGeom;
        /// <summary>
        /// Centre of the floor texture, used as the draw origin so the sprite is centred on the
        /// body position.
        /// </summary>
        private Vector2 _floorOrigin;
        private Texture2D _floorTexture;

        // wall variables
        private Body[] _wallBody;
        /// <summary>
        /// Index 0 is the left wall and 1 the right; both collision handlers compare against each.
        /// </summary>
        private Geom[] _wallGeom;
        private Vector2 _wallOrigin;
        private Texture2D _wallTexture;

        // lists of game objects (humans, BOs, projectiles)
        private List<GameObject> currentListOfHumans;
        /// <summary>
        /// Templates for attachObjectToChain; only their texture and IsAlive are read when a copy
        /// is made.
        /// </summary>
        private List<GameObject> listOfBOs;
        /// <summary>
        /// Objects in the simulator made from the templates. While objectIsOnChain is true, the
        /// last element is the hanging one, which the W drop and the end-phase removal rely on.
        /// </summary>
        private List<GameObject> currentListOfBOs;
        private List<GameObject> listOfProjectiles;
        /// <summary>
        /// Live fireballs; an entry is removed when its fireball hits the floor.
        /// </summary>
        private List<GameObject> currentListOfProjectiles;

        // simulation time
        public float SimTime;

        // chain physics
        Path chain;
        Texture2D chainTexture;
        Vector2 chainOrigin;
        /// <summary>
        /// Spring from the current object to the last chain link. Only the latest spring is kept,
        /// and removing it from the simulator is what releases the object.
        /// </summary>
        LinearSpring linearSpring;

        /// <summary>
        /// False from a drop until the next object is attached.
        /// </summary>
        bool objectIsOnChain = true;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }



        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            //init physics simulator
            _physicsSimulator = new PhysicsSimulator(new Vector2(0, 0));

            // set rectangle properties
            backgroundRect = new Rectangle(0, 0, 800, 600);

            // init all lists
            currentListOfHumans = new List<GameObject>();
            listOfProjectiles = new List<GameObject>();
            currentListOfProjectiles = new List<GameObject>();
            listOfBOs = new List<GameObject>();
            currentListOfBOs = new List<GameObject>();

            // Seeds the previous keyboard state so the first keyboardControl call sees no false
            // key release.
            previousKbs = Keyboard.GetState();

            //For Monsters
            monster1Pos = new Vector2(0, 450);
            monster2Pos = new Vector2(800, 450);
            random = new Random();

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("SpriteFont1");

            //sounds inits
            sfx = new SFXManager();
            // The managers must load before the play call below, which reads music.inGame.
            music = new MusicManager();
            sfx.LoadSFX(Content);
            music.LoadMusic(Content);

            // Starts the looping in-game music at 0.75 volume as soon as content loads, so it is
            // already playing on the title screen; Update stops it in states 2 and 3.
            inGameMusicInstance = music.inGame.Play(0.75f, 0, 0, true);

            //load texture 
            LoadTextures(Content);

            // load floor plane        
            LoadFloor();

            // load vertical walls
            LoadWalls();

            // prepare chain
            PrepareChain();

            // prepare target BOs
            PrepareBOs();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Loads every sprite by asset name; it must run before PrepareChain and PrepareBOs, which
        /// read chainTexture and the object textures.
        /// </summary>
        private void LoadTextures(ContentManager Content)
        {
            //load monster1
            monster1 = Content.Load<Texture2D>(@"Textures\coloredmonster");
           
            //load the BOs
            chicken = Content.Load<Texture2D>(@"Textures\chicken");
            goat = Content.Load<Texture2D>(@"Textures\goat");
            chainTexture = Content.Load<Texture2D>(@"Textures\chain");
            bus = Content.Load<Texture2D>(@"Textures\bus");
            cow = Content.Load<Texture2D>(@"Textures\cow");

            human = Content.Load<Texture2D>(@"Textures\human");
            tree = Content.Load<Texture2D>(@"Textures\tree");
            timerTexture = Content.Load<Texture2D>(@"Textures\timer");
            fireballTexture = Content.Load<Texture2D>(@"Textures\fireball");
            background = Content.Load<Texture2D>(@"Textures\inGameBackground");
            fail = Content.Load<Texture2D>(@"Textures\fail");
            win = Content.Load<Texture2D>(@"Textures\win");
            credits = Content.Load<Texture2D>(@"Textures\team");
            titleScreen = Content.Load<Texture2D>(@"Textures\Title Screen");
            instructionScreen = Content.Load<Texture2D>(@"Textures\instructions");

        }

        public void LoadFloor()
        {
            // load floor texture
            //create floor, set origin/scale of the board          
            _floorTexture = DrawingHelper.CreateRectangleTexture(GraphicsDevice, Window.ClientBounds.Width, 100, Color.White, Color.Black);
            _floorOrigin = new Vector2((float)_floorTexture.Width / 2f, (float)_floorTexture.Height / 2f);
            //create physics representation of floor
            _floorBody = BodyFactory.Instance.CreateRectangleBody(_physicsSimulator, Window.ClientBounds.Width, 100f, 1f);
            _floorBody.IsStatic = true;
            _floorGeom = GeomFactory.Instance.CreateRectangleGeom(_physicsSimulator, _floorBody, Window.ClientBounds.Width, 100f);
            _floorGeom.RestitutionCoefficient = 0.2f;
            _floorGeom.FrictionCoefficient = 0.5f;
            // Centred at y 650 with a height of 100, the floor's top edge lies at 600, the bottom
            // of the 800 by 600 background.
            _floorBody.Position = new Vector2(400, 650);
        }

        public void LoadWalls()
        {
            _wallBody = new Body[2];
            _wallGeom = new Geom[2];
            _wallTexture = DrawingHelper.CreateRectangleTexture(GraphicsDevice, 50, Window.ClientBounds.Height, Color.White, Color.Black);
            _wallOrigin = new Vector2((float)_wallTexture.Width / 2f, (float)_wallTexture.Height / 2f);

            for (int i = 0; i < 2; i++)
            {
                _wallBody[i] = BodyFactory.Instance.CreateRectangleBody(_physicsSimulator, 50, Window.ClientBounds.Height, 1f);
                _wallBody[i].IsStatic = true;
                _wallGeom[i] = GeomFactory.Instance.CreateRectangleGeom(_physicsSimulator, _wallBody[i], 50, Window.ClientBounds.Height);
                _wallGeom[i].RestitutionCoefficient = 0.2f;
                _wallGeom[i].FrictionCoefficient = 0.2f;
            }

            // Centres at x 75 and 725 put the walls over x 50 to 100 and 700 to 750. Fireballs
            // start at x 50 and 750, on the walls' edges, and OnFire ignores wall contacts so they
            // can fly out.
            _wallBody[0].Position = new Vector2(75, 300);
            _wallBody[1].Position = new Vector2(725, 300);
        }

        /// <summary>
        /// chains: virtual rope is built from small segments of series of paths
        /// makes a fence to stop humans
        /// </summary>
        private void PrepareChain()
        {
            // Centre of one link texture, used as the draw origin for every link.
            chainOrigin = new Vector2(chainTexture.Width / 2f, chainTexture.Height / 2f);
            // Builds a chain of revolute-jointed links between (350, 0) and (500, 25).
            chain = ComplexFactory.Instance.CreateChain(_physicsSimulator,
                new Vector2(350, 0), new Vector2(500, 25), 15, 10, 1, 2, LinkType.RevoluteJoint);
            // Gives each link a geometry, which the collision settings below and the link checks
            // in OnCollision need.
            chain.CreateGeoms();

            // attach first chain object to floor
            JointFactory.Instance.CreateFixedRevoluteJoint(_physicsSimulator, chain.Bodies[0], chain.Bodies[0].Position);

            // turn off collisions for all chain elements
            foreach (Geom g in chain.Geoms)
            {
                // Links share the non-zero group 1, so they skip contacts with each other and with
                // any other geom in group 1. CollidesWith is a single high category bit, so links
                // respond only to geoms in that category.
                g.CollisionGroup = 1;
                g.CollisionCategories = CollisionCategory.Cat1;
                g.CollidesWith = (CollisionCategory)(1 << 31);
            }
        }

        private void PrepareBOs()
        {
            // Four templates, so the random pick in attachObjectToChain falls in 0 to 3.
            listOfBOs.Add(new GameObject(chicken, 1, true));
            listOfBOs.Add(new GameObject(goat, 1, true));
            listOfBOs.Add(new GameObject(cow, 1, true));
            listOfBOs.Add(new GameObject(tree, 1, true));
        } 

        
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The simulator still steps after this switch in every state, so the chain moves on
            // the title screen and bodies keep falling in states 2 and 3.
            switch (gamestate)
            {
                //if title screen
                case 0:  
                    keyboardControl();
                    break;
                // if game running
                case 1:
                    playTimeSFX();
                    //humans
                    if (!started)
                    {
                        // Runs only on the first play frame; placeHumans indexes the list from 0,
                        // so it relies on the list starting empty.
                        placeHumans();
                        attachObjectToChain();
                        started = true;
                    }
                    //timer
                    inGameTimer(gameTime);
                    
                    //for physics
                    UpdateChain();
                    // The chain forces, the object gravity or floor lock, the all-humans-gone
                    // check and the fireball gravity are all applied before the simulator step at
                    // the end of Update.
                    UpdateCurrentBOs();
                    UpdateHumans();
                    UpdateFireballs();

                    // Worked case: a drop with timeLeft at 40 stores 40, and on the next tick
                    // timeLeft is 39, so the next object appears between 0 and about 1 second
                    // after the drop.
                    if (objectIsOnChain == false && prevTimeLeft > timeLeft)
                    {
                        attachObjectToChain();
                        // reset object on chain variable
                        objectIsOnChain = true;
                        // Back to 0 so the test stays false until the next drop stores a new
                        // value.
                        prevTimeLeft = 0;
                    }
                    // A W drop here removes the spring before this frame's physics step.
                    keyboardControl();


                    break;
                // when end of game has reached
                case 2:
                    //Falling
                    UpdateCurrentBOs();
                    // The timer still runs here: timeLeft counts down from 6, each tick launches
                    // eight fireballs, and reaching 0 moves to state 3.
                    inGameTimer(gameTime);
                    // Stop is called on every frame of this state.
                    inGameMusicInstance.Stop();
                    // Runs once. It removes the spring and the newest object, which is the hanging
                    // one when an object is on the chain, from both the simulator and the list.
                    if (currentListOfBOs.Count > 0 && gameOver != true)
                    {
                        _physicsSimulator.Remove(linearSpring);
                        _physicsSimulator.Remove(currentListOfBOs[currentListOfBOs.Count - 1]._geom);
                        _physicsSimulator.Remove(currentListOfBOs[currentListOfBOs.Count - 1].Body);
                        currentListOfBOs.RemoveAt(currentListOfBOs.Count - 1);
                        gameOver = true;
                    }
                    break;
                case 3:
                    // After the first frame this state does nothing. The track follows the same
                    // test as the result image in Draw: no humans left plays the winning music,
                    // otherwise the lost music, once and without looping.
                    if (endMusicStarted)
                        break;
                    endMusicStarted = true;
                    inGameMusicInstance.Stop();
                    inGameMusicInstance = (currentListOfHumans.Count == 0 ? music.winning : music.lost).Play(1, 0, 0, false);
                    break;
               
            }
         
            // ElapsedGameTime.Milliseconds is the whole-millisecond part of the step, so a 16.7 ms
            // frame becomes a 0.016-second step.
            _physicsSimulator.Update((float)gameTime.ElapsedGameTime.Milliseconds * 0.001f);
            base.Update(gameTime);

           
        }

        /// <summary>
        /// Each clip plays in the second before its number: at 61 the 60 clip plays, at 46 the 45
        /// clip, and so on down to the 1 clip at 1. The value one lower clears timeFXPlaying so the
        /// next clip can start, and other seconds do nothing.
        /// </summary>
        public void playTimeSFX()
        {
            // play the countdown announcements once when their second starts
            switch (timeLeft)
            {
                case 61:
                    if (!timeFXPlaying)
                    {
                        timeFX = sfx.time60.Play(0.5f, 0, 0, false);
                        timeFXPlaying = true;
                    }
                    break;
                case 60:
                    timeFXPlaying = false;
                    break;
                case 46:
                    if (!timeFXPlaying)
                    {
                        timeFX = sfx.time45.Play(0.5f, 0, 0, false);
                        timeFXPlaying = true;
                    }
                    break;
                case 45:
                    timeFXPlaying = false;
                    break;
                case 31:
                    if (!timeFXPlaying)
                    {
                        timeFX = sfx.time30.Play(0.5f, 0, 0, false);
                        timeFXPlaying = true;
                    }
                    break;
                case 30:
                    timeFXPlaying = false;
                    break;
                case 16:
                    if (!timeFXPlaying)
                    {
                        timeFX = sfx.time15.Play(0.5f, 0, 0, false);
                        timeFXPlaying = true;
                    }
                    break;
                case 15:
                    timeFXPlaying = false;
                    break;
                case 11:
                    if (!timeFXPlaying)
                    {
                        timeFX = sfx.time10.Play(0.5f, 0, 0, false);
                        timeFXPlaying = true;
                    }
                    break;
                case 10:
                    timeFXPlaying = false;
                    break;
                // No clearing case follows this one; at 0 inGameTimer switches to state 2, where
                // playTimeSFX is no longer called.
                case 1:
                    if (!timeFXPlaying)
                    {
                        timeFX = sfx.time1.Play(0.5f, 0, 0, false);
                        timeFXPlaying = true;
                    }
                    break;
            }
        }

        public void placeHumans()
        {
            // accounts for scaling human by .5
            float y1 = 550;
            float y2 = 575;
            // Twenty humans in a row, alternating between y 550 and 575 so that neighbours are
            // staggered.
            for (int i = 0; i < 20; i++)
            {
                currentListOfHumans.Add(new GameObject(human, 0, true));
                // The spacing is half the texture width, using integer division. For a texture 40
                // pixels wide, the step is 20 and x runs from 275 to 275 + 19 * 20 = 655.
                float x = 275 + ((float)(human.Width / 2) * i);
                if ((i % 2) == 0)                               
                   currentListOfHumans[i].imgToPoly(ref _physicsSimulator, new Vector2(x, y1));          
                else
                    currentListOfHumans[i].imgToPoly(ref _physicsSimulator, new Vector2(x, y2));
          
                 
            }

        }

        /// <summary>
        /// Called every frame in states 0 and 1. A release is detected as pressed last frame and up
        /// now, so the previous mouse and keyboard states must be saved at the end of every call.
        /// While S is held, no key is handled.
        /// </summary>
        public void keyboardControl()
        {
            //Keyboard Control on chain
            // set current kb, store in prev
             currentMouse = Mouse.GetState();
             //store current Key board state
            currentKbs = Keyboard.GetState();

            //Mouse control
            if (currentMouse.LeftButton == ButtonState.Released && previousMouse.LeftButton == ButtonState.Pressed)
            {
                // A left-button release on the title screen: the first one goes to the
                // instructions and the second starts play.
                if(gamestate == 0)
                {
                      if(titleSwitch == 0)
                        titleSwitch++;
                    else
                        gamestate++;
                }
            }

            //if key is not equal to s
            if (!currentKbs.IsKeyDown(Keys.S))
            {
                // if key is released,
                if (currentKbs.IsKeyUp(Keys.W) && previousKbs.IsKeyDown(Keys.W) && gamestate != 0)
                {
                    // Releasing W drops the object. Storing timeLeft schedules the next object,
                    // removing the spring frees the hanging one, and the group change applies to
                    // the last entry of currentListOfBOs, which is that object.
                    prevTimeLeft = timeLeft;
                    _physicsSimulator.Remove(linearSpring);
                    //*****ENABLE COLLISIONS FOR OBJECT ON CHAIN BEING DROPPED*****
                    // **********THIS IS A HACK NOT A FEATURE :)*******
                    currentListOfBOs[currentListOfBOs.Count() - 1]._geom.CollisionGroup = 0;
                    objectIsOnChain = false;
                    //movement sfx
                    sfx.Release02.Play(2f, 0, 0, false);

                }
                // if key is still pressed, continue moving
                else if (currentKbs.IsKeyDown(Keys.A))
                {
                    // apply force in direction of movement  
                    chain.Bodies[chain.Bodies.Count() - 1].ApplyImpulse(new Vector2(-50f, 0f));
                }
                else if (currentKbs.IsKeyDown(Keys.D))
                {
                    // apply force in direction of movement  
                    chain.Bodies[chain.Bodies.Count() - 1].ApplyImpulse(new Vector2(50f, 0f));
                }

                //launch fireballs
                else if (currentKbs.IsKeyDown(Keys.Space))
                {
                    // Only one branch runs per frame: a W release wins over A or D, and holding A
                    // or D blocks Space.
                    if (gamestate != 0)
                    {
                        // Each held frame launches one fireball from each side. The left one
                        // starts at (50, 300) with an x speed of 0 to 499 to the right, and the
                        // right one starts at (750, 300) mirrored; both get a y speed of 0 to 49,
                        // downward on screen.
                        LoadFireballs(new Vector2(50f, 300f), new Vector2((float)(random.Next() % 500), (float)(random.Next() % 50)));
                        LoadFireballs(new Vector2(750, 300), new Vector2((float)(-1 * (random.Next() % 500)), (float)(random.Next() % 50)));
                    }
                }

                //title screen
               else if (currentKbs.IsKeyUp(Keys.Space) && previousKbs.IsKeyDown(Keys.Space) && gamestate == 0)
                {
                    // Releasing Space on the title or instructions screen starts play directly,
                    // without the clicks.
                    gamestate = 1;
                }
            }
            //store current kb2 into kb1
            previousKbs = currentKbs;

            //store current mouse into previous
            previousMouse = currentMouse;
        }

        private void UpdateChain()
        {           
            // pull chain down
            foreach (Body b in chain.Bodies)
            {
                // The simulator's gravity is zero, so this per-link force is what makes the chain
                // hang; it is applied on every frame of play.
                b.ApplyForce(new Vector2(0f, 500f));
            }
            // guide chain when pulling
            if (chain.Bodies[chain.Bodies.Count - 1].LinearVelocity.Length() < 50f && chain.Bodies[chain.Bodies.Count() - 1].Position.X - 350 > 0)
            {
                // When the end link slows below 50, an impulse throws it upward and back toward x
                // 350, the chain's start. It pushes left when the link is right of 350 and right
                // when it is left of 350; nothing happens at exactly 350.
                chain.Bodies[chain.Bodies.Count - 1].ApplyImpulse(new Vector2(-2000f, -500));
            }
            else if (chain.Bodies[chain.Bodies.Count - 1].LinearVelocity.Length() < 50f && chain.Bodies[chain.Bodies.Count() - 1].Position.X - 350 < 0)
            {
                chain.Bodies[chain.Bodies.Count - 1].ApplyImpulse(new Vector2(2000f, -500));
            }

        }

        private void attachObjectToChain()
        {
            //attach random BO to end of chain
            pick = random.Next() % listOfBOs.Count();

            // The copy takes only the template's texture and IsAlive.
            GameObject BO = new GameObject(listOfBOs[pick].Texture, 1, listOfBOs[pick].IsAlive);
            // Placed at the last link's position; the spring below joins the two body centres,
            // since both anchors are zero.
            BO.imgToPoly(ref _physicsSimulator, chain.Bodies[chain.Bodies.Count() - 1].Position);
            // add spring between texturebody and last link in chain
            linearSpring = SpringFactory.Instance.CreateLinearSpring(
                _physicsSimulator, BO.Body, Vector2.Zero, chain.Bodies[chain.Bodies.Count() - 1], Vector2.Zero, 200f, 4f);

            // Appended last, which keeps the hanging object at the end of the list for the W drop
            // and the end-phase removal.
            currentListOfBOs.Add(BO);


            // assign collision handler
            BO._geom.OnCollision += OnCollision;

            //add initial force for first drop
            BO.Body.ApplyForce(new Vector2(0f, 500f));
            // show that object is on chain
            objectIsOnChain = true;
        }

        private void LoadFireballs(Vector2 startPos, Vector2 velocity)
        {
            GameObject projectile = new GameObject(fireballTexture, 2, true);
            projectile.imgToPoly(ref _physicsSimulator, startPos);
            // The velocity is set directly; UpdateFireballs then adds a downward force of 500 each
            // frame, so the paths arc toward the floor.
            projectile.Body.LinearVelocity = velocity;
            // assign collision handler
            projectile._geom.OnCollision += OnFire;
            currentListOfProjectiles.Add(projectile);
        }

        /// <summary>
        /// Fireball collision handler. It treats geom2 as what was hit and geom1 as the fireball;
        /// returning false ignores the contact, and true lets the simulator resolve it.
        /// </summary>
        private bool OnFire(Geom geom1, Geom geom2, ContactList contactList)
        {
            GameObject fireGameObject = null;
            
           
            // geom2 is human
            foreach(GameObject g in currentListOfHumans)
            {
               
                if (geom2.Equals(g._geom))
                {
                    _physicsSimulator.Remove(g.Body);
                    _physicsSimulator.Remove(g._geom);
                    // The human is remembered and removed from the list after the loop, since a
                    // List cannot be changed while a foreach enumerates it.
                    fireGameObject = g;
                }
            }

            if (fireGameObject != null)
            {
                // remove it from humans list
                currentListOfHumans.Remove(fireGameObject);
                //play scream sound if it has'nt been played already
                if (screamStarted != true)
                {
                    // The index runs from 0 to 9, so screams must hold at least ten clips;
                    // screamStarted limits this to one scream per second across both handlers.
                    sfx.screams[random.Next()%10].Play(1, 0, 0, false);
                    screamStarted = true;
                }

            }
            
            // fireball hits the floor: remove it
            if(geom2.Equals(_floorGeom))
            {      
                // A fireball touching the floor leaves the simulator and the draw list; the
                // handler still returns true for this contact.
                _physicsSimulator.Remove(geom1.Body);
                _physicsSimulator.Remove(geom1);
                currentListOfProjectiles.RemoveAll(g => g._geom == geom1);
            }
                      
          //  geom is a wall (feels hackish...) return false
          else if (geom2.Equals(_wallGeom[0]) || geom2.Equals(_wallGeom[1]))
            {
               // Wall contacts are ignored, so fireballs spawned at the wall edges pass through.
               return false;              
            }
            
            // otherwise collide
            return true;
        }

        /// <summary>
        /// Handler for objects attached to the chain. It removes any human touched, freezes an
        /// object that meets a body at rest other than a wall, and ignores contacts with chain
        /// links; every other contact is resolved normally.
        /// </summary>
        private bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            /********* COLLISION BTW HUMANS ***********/
            bool isObject = false;
            GameObject humanGameObject = null;

            // geom1 or geom2 is human
            foreach (GameObject g in currentListOfHumans)
            {
                // Both sides are checked, so a human is caught whichever geom it is.
                if (geom1.Equals(g._geom) || geom2.Equals(g._geom))
                {
                    _physicsSimulator.Remove(g._geom);
                    _physicsSimulator.Remove(g.Body);
                    humanGameObject = g;
                    //play scream only once per second
                    if (screamStarted != true)
                    {
                        sfx.screams[random.Next() % 10].Play(1, 0, 0, false);
                        screamStarted = true;
                    }

                }
            }

            if (humanGameObject != null)
            {
                currentListOfHumans.Remove(humanGameObject);
            }

            // if BO not a wall or is not a human, but a stopped BO, stop humans 
            if (!geom1.Equals(_wallGeom[0]) && !geom1.Equals(_wallGeom[1])
                && !geom2.Equals(_wallGeom[0]) && !geom2.Equals(_wallGeom[1]))
            {
                // geom1 is stopped BO
                if (geom2.Body.AngularVelocity == 0f && geom2.Body.LinearVelocity == Vector2.Zero)
                {
                    // stop geom1
                    geom1.Body.LinearVelocity = Vector2.Zero;
                    geom1.Body.AngularVelocity = 0f;
                    geom1.Body.ClearForce();                   
                    // The rest test is exact equality with zero, which bodies frozen here or by
                    // UpdateCurrentBOs meet. Returning false leaves the mover where it touched, so
                    // a falling object that meets a frozen one stops on contact and they stack.
                    isObject = true;
                }
                // geom2 is stopped BO
                else if (geom1.Body.AngularVelocity == 0f && geom1.Body.LinearVelocity == Vector2.Zero)
                {
                    // stop geom2
                    geom2.Body.LinearVelocity = Vector2.Zero;
                    geom2.Body.AngularVelocity = 0f;
                    geom2.Body.ClearForce();
                    isObject = true;
                }
            }

            // done dropping BO
            // if geom1 or geom2 is a chain link body
           for (int i = 0; i < chain.Geoms.Count(); i++)
            {
                // Any contact involving a chain link is ignored, so the hanging object and the
                // links pass through each other.
                if (geom1.Equals(chain.Geoms[i]) || geom2.Equals(chain.Geoms[i]))
                {
                    isObject = true;
                }
            }
            return !isObject;           
        }
        
        private void UpdateCurrentBOs()
        {
            // update BO bodies falling
            // keep status of BO as falling until BO hits floor
            foreach (GameObject BOBody in currentListOfBOs)
            {
                // Collide tests this geom against the floor geom each frame. Objects touching the
                // floor are locked with zero velocity and no force; the others get 1000 downward
                // as their gravity, including the hanging object, which adds to the pull on the
                // chain.
                if (BOBody._geom.Collide(_floorGeom))
                {
                    // then keep BO floor-locked
                    BOBody.Body.AngularVelocity = 0f;
                    BOBody.Body.LinearVelocity = new Vector2(0, 0);
                    BOBody.Body.ClearForce();
                }
                else
                {
                    BOBody.Body.ApplyForce(new Vector2(0f, 1000f));
                }
            }
        }

        /// <summary>
        /// Called every frame in states 1 and 2. On each tick it counts one second down, clears
        /// screamStarted and, in state 2, launches fireballs; at timeLeft 0 it moves play to the
        /// end phase with 6 seconds, and the end phase to the result screen.
        /// </summary>
        private void inGameTimer(GameTime gameTime)
        {
            timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            //for animationg monsters left to right
            if (gamestate == 1)
            {
                // At 0.02 per frame, the left monster needs 7500 frames (about 125 seconds at 60
                // frames per second) to reach 150, so in a 61-second round it covers about 73
                // pixels.
                if (monster1Pos.X < 150)
                    monster1Pos.X = monster1Pos.X + 0.02f;
                if (monster2Pos.X > 650)
                    monster2Pos.X = monster2Pos.X - 0.02f;
            }
            
            if (timer > second)
            {
                timeLeft--;
                timer = 0;
                screamStarted = false;
                if (gamestate == 2)
                {
                    // Eight fireballs per second during the end phase, four from each side, with
                    // the same random speed ranges as the Space launch.
                    LoadFireballs(new Vector2(50f, 300f), new Vector2((float)(random.Next() % 500), (float)(random.Next() % 50)));
                    LoadFireballs(new Vector2(50f, 300f), new Vector2((float)(random.Next() % 500), (float)(random.Next() % 50)));
                    LoadFireballs(new Vector2(50f, 300f), new Vector2((float)(random.Next() % 500), (float)(random.Next() % 50)));
                    LoadFireballs(new Vector2(50f, 300f), new Vector2((float)(random.Next() % 500), (float)(random.Next() % 50)));
                    LoadFireballs(new Vector2(750, 300), new Vector2((float)(-1 * (random.Next() % 500)), (float)(random.Next() % 50)));
                    LoadFireballs(new Vector2(750, 300), new Vector2((float)(-1 * (random.Next() % 500)), (float)(random.Next() % 50)));
                    LoadFireballs(new Vector2(750, 300), new Vector2((float)(-1 * (random.Next() % 500)), (float)(random.Next() % 50)));
                    LoadFireballs(new Vector2(750, 300), new Vector2((float)(-1 * (random.Next() % 500)), (float)(random.Next() % 50)));
                }
            }
            // Checked every frame, but timeLeft changes only on a tick; because it restarts from 6
            // in state 2, the end phase lasts about six seconds.
            if (timeLeft == 0)
            {
                if (gamestate == 1)
                {
                    gamestate = 2;
                    timeLeft = 6;
                }
                else if (gamestate == 2)
                {
                    gamestate = 3;
                }
                   
            }

        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // Begin without a sort mode draws in call order, so later calls cover earlier ones and
            // the layer depths passed below have no effect.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            switch (gamestate)
            {
                case 0:
                    // 0 shows the title with a click prompt and 1 shows the instructions.
                    switch (titleSwitch)
                    {
                        case 0:
                            spriteBatch.Draw(titleScreen, backgroundRect, Color.White);
                                spriteBatch.DrawString(font, "Click for Instructions", new Vector2(30, 450), Color.Black);
                            break;
                        case 1:
                            spriteBatch.Draw(instructionScreen, backgroundRect, Color.White);
                            spriteBatch.DrawString(font, "Click to Play ", new Vector2(200, 400), Color.Black);
                            break;                                   
                    }

                    break;

                    // Draw order is background, chain, humans, objects, monsters, then fireballs;
                    // the floor is drawn after the switch in every state.
                    case 1:                    
                 //if game
                    spriteBatch.Draw(background, backgroundRect, Color.White);
                    DrawChain();
                    DrawHumans();
                    DrawCurrentBOs();
                    DrawMonsters();
                    DrawFireballs();

                    break;
                // The end phase skips the chain.
                case 2:
                    spriteBatch.Draw(background, backgroundRect, Color.White);
                    DrawHumans();
                    DrawCurrentBOs();
                    DrawMonsters();
                    DrawFireballs();

                    spriteBatch.DrawString(font, "End of Game!", new Vector2(300f, 300f), Color.SteelBlue);
                    break;

                case 3:
                    // The same no-humans-left test picks this image and, in Update, the result
                    // music.
                    spriteBatch.Draw(currentListOfHumans.Count == 0 ? win : fail, backgroundRect, Color.White);
                    break;
            }

            // the floor
            spriteBatch.Draw(_floorTexture, _floorBody.Position, null, Color.White, _floorBody.Rotation, _floorOrigin, 1f, SpriteEffects.None, 0f);
           
            spriteBatch.End();
            base.Draw(gameTime);
        }

        private void DrawHumans()
        {
            // Draw humans
            foreach (GameObject g in currentListOfHumans)
            {
                // Each sprite is drawn around its object's Origin at the body position and rotated
                // with its body.
                spriteBatch.Draw(g.Texture, g.Body.Position, null, Color.White, g.Body.Rotation, g.Origin, 1f, SpriteEffects.None, 1);
            }
        }

        private void DrawChain()
        {
            // Draw chain
            foreach (Body b in chain.Bodies)
            {
                spriteBatch.Draw(chainTexture, b.Position, null, Color.White, b.Rotation, chainOrigin, 1f, SpriteEffects.None, 1);
            }
        }

        private void DrawCurrentBOs()
        {
            // Draw BO bodies
            foreach (GameObject BO in currentListOfBOs)
            {
                spriteBatch.Draw(BO.Texture, BO.Body.Position, null, Color.White, BO.Body.Rotation, BO.Origin, 1f, SpriteEffects.None, 1);
            }
        }

        private void UpdateHumans()
        {
            // Keep letting all the humans go. ran out of time! :)
            if (currentListOfHumans.Count == 0)
            {
                //  have to wait one frame to win...beautiful. 
                gameOver = true;  
                // With no humans left, play jumps straight to state 3 without the end phase, and
                // state 3 then plays the winning music.
                gamestate = 3;               
            }

            foreach (GameObject g in currentListOfHumans)
            {
                // Collision response is turned off on every human each frame of play, so contacts
                // do not push the humans.
                g._geom.CollisionResponseEnabled = false;
            }
        } 
        private void UpdateFireballs()
        {
                       
            // update fireball projectiles
            foreach (GameObject g in currentListOfProjectiles)
            {
                // A downward force of 500 each frame acts as the fireballs' gravity, since the
                // simulator has none.
                g.Body.ApplyForce(new Vector2(0f, 500f));
            }
        }

        private void DrawMonsters()
        {
            // One texture is drawn twice at half scale around its centre, with the left copy
            // mirrored horizontally.
            spriteBatch.Draw(monster1, monster1Pos, new Rectangle(0, 0, monster1.Width, monster1.Height), Color.White, 0.0f, new Vector2(monster1.Width / 2, monster1.Height / 2), 0.5f, SpriteEffects.FlipHorizontally , 0.0f);
            spriteBatch.Draw(monster1, monster2Pos, new Rectangle(0, 0, monster1.Width, monster1.Height), Color.White, 0.0f, new Vector2(monster1.Width / 2, monster1.Height / 2), 0.5f, SpriteEffects.None , 0.0f);

        }

        private void DrawFireballs()
        {
            // Draw fireballs
            foreach (GameObject g in currentListOfProjectiles)
            {
                // Drawn at the body position without an origin, so the texture's top-left corner
                // sits at that position.
                spriteBatch.Draw(fireballTexture, g.Body.Position, Color.White);
            }
        }
    }
}
