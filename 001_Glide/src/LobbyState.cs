using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using System.Diagnostics;

namespace Glide
{
    public class LobbyState : BaseState
    {
        NetworkSession session;

        PacketWriter packetWriter;
        PacketReader packetReader;

        Camera camera;

        Matrix viewMatrix;
        Matrix projMatrix;

        MalletModel[] cursors;
        LocalNetworkGamer[] gamers;
        int[] gamerID;

        TableModel table;
      
        Room room;

        Model surface;
        Model waterSurface;
        Texture2D surfaceTexture;
        PuckType puckType;

        int gameLimit;
        int scoreLimit;

        MenuOption[] tagsLeft;
        MenuOption[] tagsRight;

        MenuOption displayText1;
        MenuOption displayText2;
        MenuOption emptyText;

        MenuOption displayBorder;
        MenuOption quitText;
        MenuOption quitIcon;
        MenuOption readyText;
        MenuOption readyIcon;
        Matrix borderView;

        Stopwatch timer;
        Stopwatch glowTimer;
        TimerState timerState;

        bool[] ready;
        bool hostQuit;
        bool glowIncrease;

        NSSurfaceType surfaceType;
        Effect surfaceEffect;

        public LobbyState(StateManager newParent, NetworkSession newSession, PuckType newPuck, NSSurfaceType newSurface, int newGameLimit, int newScoreLimit)
            : base(newParent)
        {
            camera = new Camera(new Vector3(0, 10, 110), Quaternion.CreateFromYawPitchRoll(0, MathHelper.Pi / 4, 0), true);
            projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(Constants.FIELD_OF_VIEW),
                parent.Game.GraphicsDevice.Viewport.AspectRatio, Constants.MIN_VIEWING_DEPTH, Constants.MAX_VIEWING_DEPTH);
            surfaceType = newSurface;

            cursors = new MalletModel[Constants.MAX_PLAYERS];
            tagsLeft = new MenuOption[Constants.MAX_PLAYERS];
            tagsRight = new MenuOption[Constants.MAX_PLAYERS];
            ready = new bool[Constants.MAX_PLAYERS];
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                tagsLeft[i] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), Vector3.Zero, asset);
                tagsRight[i] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), Vector3.Zero, asset);

                ready[i] = false;
            }
            gamers = new LocalNetworkGamer[Constants.MAX_PLAYERS];

            gamerID = new int[] { -1, -1, -1, -1 };

            packetWriter = new PacketWriter();
            packetReader = new PacketReader();

            updateWhileInactive = true;

            puckType            = newPuck;

            table               = new TableModel(asset.LoadModel(AssetManager.ASSET_TABLE), asset.LoadModel(AssetManager.ASSET_RAIL_SCORE), asset.LoadModel(AssetManager.ASSET_SHIELD_SMALL), asset.LoadTexture(AssetManager.ASSET_TABLE_TEXTURE), asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE), Constants.TABLE_COLOR, Constants.RAIL_COLOR, projMatrix);

            switch (surfaceType)
            {
                case NSSurfaceType.NORMAL:
                    surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
                    break;
                case NSSurfaceType.GLOW:
                    surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_BLACK);
                    break;
                case NSSurfaceType.SAND:
                    surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_SAND);
                    break;
                case NSSurfaceType.WATER:
                    surfaceTexture = asset.LoadTexture(AssetManager.ASSET_SURFACE_WHITE);
                    break;
            }
            surface = asset.LoadModel(AssetManager.ASSET_SURFACE);
            waterSurface = asset.LoadModel(AssetManager.ASSET_WATER_SURFACE);
            surfaceEffect = asset.LoadEffect(AssetManager.ASSET_WATER_EFFECT);
            surfaceEffect.Parameters["gEnvTexture"].SetValue(asset.LoadTextureCube(AssetManager.ASSET_WATER_MAP));
            surfaceEffect.Parameters["NormalTexture"].SetValue(asset.LoadTexture(AssetManager.ASSET_WATER_WAVES));

            foreach (ModelMesh mesh in waterSurface.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = surfaceEffect;
                }
            }

            room                = new Room(asset.LoadModel(AssetManager.ASSET_ROOM), Constants.ROOM_COLOR, Vector3.Zero);
            gameLimit           = newGameLimit;
            scoreLimit          = newScoreLimit;

            borderView = Matrix.CreateLookAt(new Vector3(0, 70, 0), new Vector3(0, 0, 0), new Vector3(0, 0, -1));
            displayBorder = new MenuOption(asset.LoadModel(AssetManager.ASSET_BORDER), asset.LoadTexture(AssetManager.ASSET_BORDER_TEXTURE), Vector3.Zero, asset);
            quitText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Quit", true, Color.White), Constants.QUIT_POSITION, asset);
            quitIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_QUIT), Constants.QUIT_POSITION, asset);
            readyText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "   Confirm", true, Color.White), Constants.READY_POSITION, asset);
            readyIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_READY), Constants.READY_POSITION, asset);
            emptyText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "", true, Color.White), new Vector3(0, 0, 0), asset);

            displayText1 = emptyText;
            displayText2 = emptyText;
            timerState = TimerState.STOPPED;
            timer = new Stopwatch();
            glowTimer = new Stopwatch();
            glowTimer.Start();
            glowIncrease = true;
            hostQuit = false;

            session = newSession;

            session.GamerJoined += NSGamerJoined;
            session.GamerLeft += NSGamerLeft;
            session.GameStarted += NSGameStarted;
            session.GameEnded += NSGameEnded;
            session.SessionEnded += NSSessionEnded;
            
            if (Gamer.SignedInGamers.Count >= 4 && session.SessionType != NetworkSessionType.Local && !Guide.IsVisible)
            {
                try
                {
                    Guide.BeginShowMessageBox("Warning",
                                                        "Up to three local players may join a Net Game. To play with four local players, please start a Local Game.",
                                                        new string[] { "Ok" },
                                                        0,
                                                        MessageBoxIcon.Warning,
                                                        null,
                                                        null);
                }
                catch
                {
                }
            }

            SetPresence(GamerPresenceMode.SinglePlayer);
        }

        public override void Stop()
        {
            if (session != null)
            {
                session.Dispose();
            }
        }

        void NSSessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            SetPresence(GamerPresenceMode.StoryMode);

            if (session.IsHost)
            {
                parent.Pop();
            }
            else
            {
                hostQuit = true;
                displayText1 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "The host has", true, Color.Green), new Vector3(0, 0, -1.2f), asset);
                displayText2 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "ended the game", true, Color.Green), new Vector3(0, 0, 1.4f), asset);
                timerState = TimerState.MATCH_END;
                timer.Reset();
                timer.Start();
            }
        }

        void NSGameEnded(object sender, GameEndedEventArgs e)
        {
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                bool found = false;
                ready[i] = false;
                foreach (NetworkGamer gamer in session.AllGamers)
                {
                    if (gamer.Id == gamerID[i])
                    {
                        found = true;
                        gamer.Tag = cursors[i];
                        break;
                    }
                }
                if (!found && gamerID[i] != -1)
                {
                    gamerID[i] = -1;
                }
            }
            SetPresence(GamerPresenceMode.SinglePlayer);
        }

        void NSGameStarted(object sender, GameStartedEventArgs e)
        {
            parent.Push(new GameState(parent, session, puckType, surfaceType, gameLimit, scoreLimit));
        }

        void NSGamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (!e.Gamer.IsHost && !hostQuit)
            {
                displayText1 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, e.Gamer.Gamertag, true, Color.Green), new Vector3(0, 0, -1.2f), asset);
                displayText2 = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "left game", true, Color.Green), new Vector3(0, 0, 1.4f), asset);
                timer.Start();
                timerState = TimerState.GAME_END;
            }

            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (e.Gamer.Id == gamerID[i])
                {
                    cursors[i] = null;
                        tagsLeft[i] = emptyText;
                        tagsRight[i] = emptyText;
                    gamerID[i] = -1;
                    break;
                }
            }

            if (e.Gamer.IsHost && session != null)
            {
                session.Dispose();
            }
        }

        void NSGamerJoined(object sender, GamerJoinedEventArgs e)
        {
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (gamerID[i] == -1)
                {
                    cursors[i] = new MalletModel(asset.LoadModel(AssetManager.ASSET_MALLET), Constants.PLAYER_COLOR[i]);
                    cursors[i].position = Constants.LOBBY_POSITION[i];

                    if (e.Gamer.IsLocal)
                    {
                        gamers[i] = (LocalNetworkGamer)e.Gamer;
                    }
                    else
                    {
                        gamers[i] = null;
                    }

                    gamerID[i] = e.Gamer.Id;

                    e.Gamer.Tag = cursors[i];

                    tagsLeft[i] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_GAMERTAG_SIZE, e.Gamer.Gamertag, true, new Color(Constants.PLAYER_COLOR[i])), Constants.LOBBY_GAMERTAG_LEFT[i], asset);
                    tagsRight[i] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_GAMERTAG_SIZE, e.Gamer.Gamertag, true, new Color(Constants.PLAYER_COLOR[i])), Constants.LOBBY_GAMERTAG_RIGHT[i], asset);

                    return;
                }
            }
        }

        public override void Draw()
        {
            parent.GraphicsDevice.Clear(Constants.BACKGROUND_COLOR);

            viewMatrix = Matrix.CreateFromQuaternion(camera.getRotation()) * Matrix.CreateTranslation(-camera.getPosition());
            room.Draw(viewMatrix, projMatrix);
            table.Draw(ref viewMatrix);
              
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (cursors[i] != null)
                {
                    if (ready[i])
                    {
                        cursors[i].Draw(viewMatrix, projMatrix, false);
                    }
                    else if (glowIncrease)
                    {
                        cursors[i].Draw(viewMatrix, projMatrix, 0.5f + glowTimer.ElapsedMilliseconds / 500f, false);
                    }
                    else
                    {
                        cursors[i].Draw(viewMatrix, projMatrix, 2.5f - glowTimer.ElapsedMilliseconds / 500f, false);
                    }
                }
            }
            
            // Draw table portion of lobby (transparent table to put 
            // cursors behind players).
#if WINDOWS
            if (graphics.GraphicsDevice.DepthStencilBuffer.Format != DepthFormat.Unknown)
            {
#else
            {
#endif
            graphics.GraphicsDevice.Clear(ClearOptions.Stencil, Constants.BACKGROUND_COLOR, 0, 0);

            graphics.GraphicsDevice.RenderState.StencilEnable = true;
            graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.None;
            graphics.GraphicsDevice.RenderState.ReferenceStencil = 0;
            graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.Equal;
            graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.IncrementSaturation;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            Matrix[] transforms = new Matrix[surface.Bones.Count];
            surface.CopyAbsoluteBoneTransformsTo(transforms);
            
            foreach (ModelMesh mesh in surface.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect basicEffect = (BasicEffect)effect;

                    basicEffect.EnableDefaultLighting();

                    basicEffect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Vector3.Zero);
                    basicEffect.View = viewMatrix;
                    basicEffect.Projection = projMatrix;

                    basicEffect.DiffuseColor = Constants.TABLE_COLOR;
                }
                mesh.Draw();
            }
            
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphics.GraphicsDevice.RenderState.ColorWriteChannels = ColorWriteChannels.All;
            graphics.GraphicsDevice.RenderState.ReferenceStencil = 1;
            graphics.GraphicsDevice.RenderState.StencilPass = StencilOperation.Keep;
            graphics.GraphicsDevice.RenderState.StencilFunction = CompareFunction.LessEqual;
            
            graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;

            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (cursors[i] != null)
                {
                    cursors[i].Draw(viewMatrix, projMatrix, true);
                }
            }
            
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            graphics.GraphicsDevice.RenderState.StencilEnable = false;
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            // Draw portion of table on which play takes place
            }
            
            if (surfaceType != NSSurfaceType.WATER)
            {
                Matrix[] transforms = new Matrix[surface.Bones.Count];
                surface.CopyAbsoluteBoneTransformsTo(transforms);

                foreach (ModelMesh mesh in surface.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        BasicEffect basicEffect = (BasicEffect)effect;

                        basicEffect.EnableDefaultLighting();

                        basicEffect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Vector3.Zero);
                        basicEffect.View = viewMatrix;
                        basicEffect.Projection = projMatrix;

                        basicEffect.DiffuseColor = Constants.TABLE_COLOR;
                        basicEffect.SpecularColor = Vector3.One;

                        basicEffect.TextureEnabled = true;
                        basicEffect.Texture = surfaceTexture;

                        switch (surfaceType)
                        {
                            case NSSurfaceType.NORMAL:
                                basicEffect.SpecularColor = Vector3.One;
                                basicEffect.LightingEnabled = true;
                                basicEffect.Alpha = 0.65f;
                                break;
                            case NSSurfaceType.GLOW:
                                basicEffect.SpecularColor = Vector3.Zero;
                                basicEffect.LightingEnabled = true;
                                basicEffect.Alpha = 0.65f;
                                break;
                            case NSSurfaceType.SAND:
                                basicEffect.SpecularColor = Vector3.Zero;
                                basicEffect.LightingEnabled = false;
                                basicEffect.Alpha = 1.0f;
                                break;
                            case NSSurfaceType.WATER:
                                break;
                        }
                    }
                    mesh.Draw();
                }
            }
            else
            {
                Matrix[] transforms = new Matrix[waterSurface.Bones.Count];
                waterSurface.CopyAbsoluteBoneTransformsTo(transforms);

                foreach (ModelMesh mesh in waterSurface.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["gWorldXf"].SetValue(transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Constants.WATER_OFFSET));
                        effect.Parameters["gWorldITXf"].SetValue(Matrix.Transpose(Matrix.Invert(transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Constants.WATER_OFFSET))));
                        effect.Parameters["gWvpXf"].SetValue(transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Constants.WATER_OFFSET) * viewMatrix * projMatrix);
                        effect.Parameters["gViewIXf"].SetValue(Matrix.Invert(viewMatrix));
                        effect.Parameters["Alpha"].SetValue(0.65f);
                    }
                    mesh.Draw();
                }
            }
            
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (cursors[i] != null)
                {
                    if (cursors[i].position.X < 0)
                    {
                        tagsLeft[i].Draw(viewMatrix, projMatrix, 1.0f);
                    }
                    else
                    {
                        tagsRight[i].Draw(viewMatrix, projMatrix, 1.0f);
                    }
                }
            }

            graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
            if (timerState != TimerState.STOPPED)
            {
                displayBorder.Draw(borderView, projMatrix, 1.0f);
                displayText1.Draw(borderView, projMatrix, 1.0f);
                displayText2.Draw(borderView, projMatrix, 1.0f);
            }
            quitText.Draw(borderView, projMatrix, false);
            quitIcon.Draw(borderView, projMatrix, 1.0f);

            readyText.Draw(borderView, projMatrix, false);
            readyIcon.Draw(borderView, projMatrix, 1.0f);

            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        public override void Update(GameTime gameTime)
        {
            surfaceEffect.Parameters["gTimer"].SetValue((float)gameTime.TotalRealTime.TotalSeconds);

            if (timerState != TimerState.STOPPED && timer.ElapsedMilliseconds >= 2500)
            {
                if (timerState == TimerState.MATCH_END)
                {
                    parent.Pop();
                    return;
                }
                else
                {
                    timer.Reset();
                    timerState = TimerState.STOPPED;
                }
            }

            if (glowTimer.ElapsedMilliseconds >= 1000)
            {
                glowTimer.Reset();
                glowTimer.Start();
                glowIncrease = !glowIncrease;
            }

            foreach (LocalNetworkGamer localGamer in session.LocalGamers)
            {
                HandleInput(gameTime, localGamer);

                if (session.IsDisposed)
                {
                    parent.Pop();
                    return;
                }
                while (localGamer != null && localGamer.IsDataAvailable)
                {
                    NetworkGamer sender;

                    localGamer.ReceiveData(packetReader, out sender);

                    if (!sender.IsLocal)
                    {
                        switch ((NetInfoType)packetReader.ReadByte())
                        {
                            case NetInfoType.STATUS:

                                if (packetReader.ReadBoolean())
                                {
                                    if (!Guide.IsVisible)
                                    {
                                        try
                                        {
                                            Guide.BeginShowMessageBox("Error",
                                                                                "There must be at least one player on each side to start a game.",
                                                                                new string[] { "Ok" },
                                                                                0,
                                                                                MessageBoxIcon.Error,
                                                                                null,
                                                                                null);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                break;
                            case NetInfoType.SCORE:

                                packetReader.ReadBoolean();
                                packetReader.ReadInt32();
                                break;
                            case NetInfoType.MOVE:
                                byte numPlayers = packetReader.ReadByte();
                                for (int i = 0; i < numPlayers; i++)
                                {
                                    packetReader.ReadByte();
                                    packetReader.ReadInt32();
                                }
                                break;
                            case NetInfoType.GAME:
                                packetReader.ReadInt32();
                                packetReader.ReadSingle();
                                packetReader.ReadInt32();
                                packetReader.ReadSingle();

                                for (int i = 0; i < Constants.MAX_PLAYERS; i++)
                                {
                                    packetReader.ReadByte();
                                    packetReader.ReadInt32();
                                    packetReader.ReadInt32();
                                }
                                break;
                            case NetInfoType.LOBBY:

                                byte id = packetReader.ReadByte();

                                for (int i = 0; i < Constants.MAX_PLAYERS; i++)
                                {
                                    if (gamerID[i] == id && cursors[i] != null)
                                    {
                                        cursors[i].position = packetReader.ReadVector3();
                                        ready[i] = packetReader.ReadBoolean();
                                        break;
                                    }
                                }
                                break;
                            case NetInfoType.AVATAR:

                                int size = packetReader.ReadInt32();
                                long remaining = packetReader.Length - packetReader.Position;
                                if (size < 0 || size > remaining)
                                {
                                    size = (int)remaining;
                                }

                                for (int i = 0; i < size; i++)
                                    packetReader.ReadByte();
                                break;
                        }
                    }
                }

                if (localGamer != null)
                {
                    for (int i = 0; i < Constants.MAX_PLAYERS; i++)
                    {
                        if (localGamer.Id == gamerID[i])
                        {
                            packetWriter.Write((byte)NetInfoType.LOBBY);
                            packetWriter.Write((byte)gamerID[i]);
                            packetWriter.Write(cursors[i].position);
                            packetWriter.Write(ready[i]);
                            break;
                        }
                    }
                    localGamer.SendData(packetWriter, SendDataOptions.InOrder);
                }
            }

            // Update the session object.
            if (!session.IsDisposed)
            {
                try
                {
                    session.Update();
                }
                catch (Exception e)
                {
                    if (!Guide.IsVisible)
                    {
                        try
                        {
                            Guide.BeginShowMessageBox("Error",
                                                                "The current network session has failed due to a known XNA bug. Please create or join a new network game:"
                                                                 + e.Message,
                                                                new string[] { "Ok" },
                                                                0,
                                                                MessageBoxIcon.Error,
                                                                null,
                                                                null);
                        }
                        catch
                        {
                        }
                    }
                    if (session != null)
                    {
                        session.Dispose();
                    }
                }
            }

            if (!session.IsDisposed && session.IsHost && session.IsEveryoneReady && session.SessionState == NetworkSessionState.Lobby)
            {
                if (session.SessionType != NetworkSessionType.Local || session.LocalGamers.Count != 1)
                {
                    if ((cursors[0] == null || (cursors[0] != null && cursors[0].position.X < 0)) &&
                        (cursors[1] == null || (cursors[1] != null && cursors[1].position.X < 0)) &&
                        (cursors[2] == null || (cursors[2] != null && cursors[2].position.X < 0)) &&
                        (cursors[3] == null || (cursors[3] != null && cursors[3].position.X < 0)) ||
                        (cursors[0] == null || (cursors[0] != null && cursors[0].position.X > 0)) &&
                        (cursors[1] == null || (cursors[1] != null && cursors[1].position.X > 0)) &&
                        (cursors[2] == null || (cursors[2] != null && cursors[2].position.X > 0)) &&
                        (cursors[3] == null || (cursors[3] != null && cursors[3].position.X > 0)))
                    {
                        session.ResetReady();

                        for (int i = 0; i < Constants.MAX_PLAYERS; i++)
                        {
                            ready[i] = false;
                        }

                        if (!Guide.IsVisible)
                        {
                            try
                            {
                                Guide.BeginShowMessageBox("Error",
                                                                    "There must be at least one player on each side to start a game.",
                                                                    new string[] { "Ok" },
                                                                    0,
                                                                    MessageBoxIcon.Error,
                                                                    null,
                                                                    null);
                            }
                            catch
                            {
                            }
                        }
                        packetWriter.Write((byte)NetInfoType.STATUS);
                        packetWriter.Write(true);
                        ((LocalNetworkGamer)session.Host).SendData(packetWriter, SendDataOptions.InOrder);
                        return;
                    }
                }
                session.StartGame();
            }
        }

        public override void HandleInput(GameTime gameTime)
        { }

        public void HandleInput(GameTime gameTime, LocalNetworkGamer gamer)
        {
            if (gamer == null || !parent.Game.IsActive)
                return;

            currentGamepadState[0] = input.GetCurrentGamePadState(gamer.SignedInGamer.PlayerIndex);
            lastGamepadState[0] = input.GetLastGamePadState(gamer.SignedInGamer.PlayerIndex);

            if (currentGamepadState[0].IsButtonDown(Buttons.Back) && !lastGamepadState[0].IsButtonDown(Buttons.Back) && session != null)
            {
                SetPresence(GamerPresenceMode.StoryMode);
                session.Dispose();
                return;
            }

            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (cursors[i] != null && gamer.Id == gamerID[i])
                {
                    if (currentGamepadState[0].IsButtonDown(Buttons.A) && !lastGamepadState[0].IsButtonDown(Buttons.A) && cursors[i].position.X != 0)
                    {
                        gamer.IsReady = true;
                        ready[i] = true;
                    }
                    else if (currentGamepadState[0].IsButtonDown(Buttons.B) && !lastGamepadState[0].IsButtonDown(Buttons.B))
                    {
                        gamer.IsReady = false;
                        ready[i] = false;
                    }
                    
                    if (gamer.IsReady)
                    {
                        break;
                    }

                    if (currentGamepadState[0].ThumbSticks.Left.X < -Constants.DEAD_ZONE || currentGamepadState[0].IsButtonDown(Buttons.DPadLeft))
                    {
                        cursors[i].position.X = Constants.LOBBY_POSITION[i].X;
                    }
                    else if (currentGamepadState[0].ThumbSticks.Left.X > Constants.DEAD_ZONE || currentGamepadState[0].IsButtonDown(Buttons.DPadRight))
                    {
                        cursors[i].position.X = -Constants.LOBBY_POSITION[i].X;
                    }
                }
            }

            if (session.LocalGamers.Count == 1)
            {
                if (currentGamepadState[0].IsButtonDown(Buttons.RightStick) && !lastGamepadState[0].IsButtonDown(Buttons.RightStick))
                {
                    camera.reset();
                }

                if (currentGamepadState[0].IsButtonDown(Buttons.LeftShoulder))
                {
                    camera.moveIn(5);
                }
                else
                {
                    if (currentGamepadState[0].IsButtonDown(Buttons.RightShoulder))
                    {
                        camera.moveOut(5);
                    }
                }
                camera.rotate(currentGamepadState[0].ThumbSticks.Right.Y * 0.1f, 0, 0);
            }
        }
    }
}
