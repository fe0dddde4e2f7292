/*
 * Runs the game shell: it sets up the graphics device, registers the input, camera, audio,
 * state-manager and gamer-services components, creates one instance of each game state and starts
 * at the intro screen. Static fields hold settings, high scores and campaign progress shared by
 * every state, and UpdateScores folds a finished mission's results into them. Saving and loading
 * are requested through RequestSave and RequestLoad, which only raise flags; Update then either
 * writes or reads at once on a connected storage device or opens the device selector, whose
 * callback GetDevice completes the pending request. The file also defines small data holders, two
 * particle-system presets and a stationary observatory enemy with a compound physics body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Moto : Game
    {
        /// <summary>
        /// Sentinel for currentCampaignMission, used both as its initial value and as the value set
        /// when loading finds no usable save file.
        /// </summary>
        public const int campaignNotStarted = -99; // means the campaign is not started
        public static int CurrentIndex = 0;
        public static float gameMusicVolume = 70f;
        public static float menuMusicVolume = 60f;
        public static float dialogVolume = 100f;
        public static float soundEffectsVolume = 100f;
        public static bool showSubtitles = true;
        public static int highestComboScore = 0;
        public static int longestCombo = 0;
        /// <summary>
        /// One slot per mission, so a level index passed to UpdateScores must lie in 0..19 unless a
        /// loaded save supplies arrays of another length.
        /// </summary>
        public static int[] missionScores = new int[20];
        /// <summary>
        /// Twenty entries kept parallel to missionScores; a rating only changes when the matching
        /// score is beaten.
        /// </summary>
        public static char[] missionRatings = new char[] { 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D', 'D'};
        public static int currentCampaignMission = campaignNotStarted; // == not started

        public GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;

        private InputHandler input;
        private GameStateManager gameManager;
        public DriverCamera Camera;
        private AudioManager audioManager;

        public static RenderTarget2D defaultRenderTarget;

        public IStartMenuState StartMenuState;
        public IMissionSelectState MissionSelectState;
        public IOptionsMenuState OptionsMenuState;
        public ILevelWonState LevelWonState;
        public IPlayingState PlayingState;
        public IPauseMenuState PauseMenuState;
        public ICutsceneState CutsceneState;
        public ILoadingState LoadingState;
        public IDialogState DialogState;
        public IBriefingState BriefingState;
        public ICampaignState CampaignState;
        public ISingleMissionState SingleMissionState;
        public ISelectDifficultyLevelState SelectDifficultyLevelState;
        public ICampaignMenuState CampaignMenuState;
        public IShowHighscoreState ShowHighscoreState;
        public IIntroScreenState IntroScreenState;
        public IStartGameScreenState StartGameScreenState;
        public ICreditsState CreditsState;
        public IBuyMeState BuyMeState;

        public static bool gameHasBeenLoaded = false;

        // shared aspects between sessions in campaign
        public static DifficultySetting campaignDifficulty;

        private static int debugLoadCounter = 0;
        /// <summary>
        /// saveRequested and loadRequested are set by the static request methods and consumed by
        /// Update; isLoadingDevice stays true while a device selector is open, so Update does not
        /// open a second one.
        /// </summary>
        private static bool saveRequested = false;
        private static bool loadRequested = false;
        private static bool isLoadingDevice = false;
        public SaveGameData sgd;

        private object stateobj = null;
        /// <summary>
        /// Storage device remembered across frames, so later saves and loads skip the selector
        /// while it stays connected.
        /// </summary>
        private StorageDevice device;

        public Moto()
        {
            graphics = new GraphicsDeviceManager(this);
            // Requests a 1280 by 720 back buffer; LoadContent later sizes defaultRenderTarget from
            // the parameters the device actually received.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferMultiSampling = true;
            graphics.SynchronizeWithVerticalRetrace = true;
            Content.RootDirectory = "Content";

            input = new InputHandler(this);
            Components.Add(input);
            Camera = new DriverCamera(this);
            Components.Add(Camera);
            // The sound folder path is the content root with a Sounds subfolder appended, so it
            // follows any change to Content.RootDirectory made before this line.
            audioManager = new AudioManager(this, "motoblast", "motoblast", Content.RootDirectory + @"\Sounds\");
            Components.Add(audioManager);

            gameManager = new GameStateManager(this);
            Components.Add(gameManager);
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));


            // Each state gets a reference to this game; the game keeps them in public fields so
            // that states can reach one another through it.
            PlayingState = new PlayingState(this);
            StartMenuState = new StartMenuState(this);
            MissionSelectState = new MissionSelectState(this);
            LevelWonState = new LevelWonState(this);
            OptionsMenuState = new OptionsMenuState(this);
            PauseMenuState = new PauseMenuState(this);
            CutsceneState = new CutsceneState(this);
            LoadingState = new LoadingState(this);
            DialogState = new DialogState(this);
            BriefingState = new BriefingState(this);
            CampaignState = new CampaignState(this);
            SingleMissionState = new SingleMissionState(this);
            SelectDifficultyLevelState = new SelectDifficultyLevelState(this);
            CampaignMenuState = new CampaignMenuState(this);
            ShowHighscoreState = new ShowHighscoreState(this);
            StartGameScreenState = new StartGameScreenState(this);
            IntroScreenState = new IntroScreenState(this);
            CreditsState = new CreditsState(this);
            BuyMeState = new BuyMeState(this);
            
            // The intro screen is the first state shown; every other state is reached from there
            // through the state manager.
            gameManager.ChangeState(IntroScreenState.Value);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            // Matches the back buffer in size, surface format, depth format and multisample count,
            // so content drawn into this target lines up with the screen.
            defaultRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, true, pp.BackBufferFormat, pp.DepthStencilFormat, pp.MultiSampleCount, pp.RenderTargetUsage);
        }

        protected override void UnloadContent()
        {
            // Clears the static thread reference first and only then signals the event used in
            // Draw.
            Driver.physicsThread = null; Driver.startComputationEvent.Set();
        }

        protected override void Update(GameTime gameTime)
        {
            // Stops controller rumble on every frame in which the playing state is not in the
            // state manager, so vibration started during play does not continue in menus.
            if (!gameManager.ContainsState(PlayingState.Value))
                GamePad.SetVibration((PlayerIndex)Moto.CurrentIndex, 0f, 0f);

            if (saveRequested)
            {
                // With a connected device already chosen, the save runs immediately and DoSaveGame
                // clears the flag itself.
                if (device != null && device.IsConnected)
                {
                    
                    DoSaveGame(device);
                }
                else if (!isLoadingDevice)
                {
                    // Otherwise, unless a selector is already open, the old device is dropped and
                    // the selector is opened with "Save" as its state, which GetDevice reads back
                    // to know what to do.
                    device = null;
                    stateobj = "Save";
                                       
    
                    try
                    {
                        // The selector is only opened while the Guide is hidden; the flag stays
                        // set until then, so the request is tried again on each later frame.
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                        {
                            StorageDevice.BeginShowSelector((PlayerIndex)Moto.CurrentIndex, GetDevice, stateobj);
                            isLoadingDevice = true;
                            saveRequested = false;
                        }

                    }
                    catch { }
                }
            }

            // Same flow as the save branch, using the "Load" state string so that GetDevice calls
            // DoLoadGame.
            if (loadRequested)
            {
                if (device != null && device.IsConnected)
                {
                    DoLoadGame(device);
                }
                else if (!isLoadingDevice)
                {
                    device = null;
                    stateobj = "Load";
                    

                    try
                    {
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                        {
                            StorageDevice.BeginShowSelector((PlayerIndex)Moto.CurrentIndex, GetDevice, stateobj);
                            isLoadingDevice = true;
                            loadRequested = false;
                        }
                    }
                    catch { }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Signals the shared Driver event once per drawn frame, before clearing the screen and
            // drawing the components.
            Driver.startComputationEvent.Set();
            // Draw game
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
        }


         /// <summary>
         /// Compares each result with the stored record using a strict greater-than, so ties never
         /// count, and returns three flags: index 0 for longest combo, 1 for highest combo score, 2
         /// for the mission score. The parameters share names with the static fields, hence the
         /// Moto prefix on the stored values. Example: with missionScores[3] at 500 and a new score
         /// of 700 for level 3, the score becomes 700, the rating is replaced and flag 2 is true; a
         /// score of 500 would change neither value.
         /// </summary>
         public static bool[] UpdateScores(int level, int longestCombo, int highestComboScore, int missionScore, char missionRating)
        {
            bool[] newHighscore = new bool[3];
            if (longestCombo > Moto.longestCombo)
            {
                Moto.longestCombo = longestCombo;
                newHighscore[0] = true;
            }
            if (highestComboScore > Moto.highestComboScore)
            {
                Moto.highestComboScore = highestComboScore;
                newHighscore[1] = true;
            }
            if (missionScore > missionScores[level])
            {
                missionScores[level] = missionScore;
                newHighscore[2] = true;
                // The rating is only stored together with a higher score, so a better rating
                // earned with a lower score is not kept.
                missionRatings[level] = missionRating;
            }
            return newHighscore;
        }

        #region Save and load
        public static void RequestSave()
        {
            saveRequested = true;
        }

        public static void RequestLoad()
        {
            loadRequested = true;
        }

        /// <summary>
        /// Opens the selector with a state string that GetDevice matches to neither "Save" nor
        /// "Load", so it only stores the chosen device for later requests.
        /// </summary>
        private void RequestDevice()
        {
            try {
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    device = null;
                    stateobj = "GetDevice for Player";
                    StorageDevice.BeginShowSelector((PlayerIndex)Moto.CurrentIndex, GetDevice, stateobj);
                }
            } 
            catch {}
        }

        /// <summary>
        /// Selector callback: it stores whatever device was chosen, which may be null when the
        /// player cancels, and clears isLoadingDevice so Update may open the selector again.
        /// </summary>
        private void GetDevice(IAsyncResult result)
        {
            device = StorageDevice.EndShowSelector(result);
            string state = (string)result.AsyncState;

            isLoadingDevice = false;
            // A pending save or load only runs when a connected device came back; otherwise the
            // request is dropped, since Update cleared its flag when it opened the selector.
            if (device != null && device.IsConnected)
            {
                if (state.Equals("Save"))
                {
                    DoSaveGame(device);
                }
                else if (state.Equals("Load"))
                {
                    DoLoadGame(device);
                }
            }
        }

        private static void DoSaveGame(StorageDevice device)
        {
            // The flag is cleared before the signed-in check, so a save attempted with no gamer at
            // CurrentIndex is dropped rather than retried.
            saveRequested = false;

            SaveGameData data;
            data = new SaveGameData();

            data.soundEffectsVolume = soundEffectsVolume;
            data.gameMusicVolume = gameMusicVolume;
            data.dialogVolume = dialogVolume;
            data.menuMusicVolume = menuMusicVolume;
            data.showSubtitles = showSubtitles;
            data.highestComboScore = highestComboScore;
            data.longestCombo = longestCombo;
            // The score and rating arrays are assigned by reference, so the serialized data reads
            // the live arrays.
            data.missionScores = missionScores;
            data.missionRatings = missionRatings;
            data.difficulty = campaignDifficulty;
            data.currentCampaignMission = currentCampaignMission;
            

            SignedInGamerCollection gamers = Gamer.SignedInGamers;
            // Storage containers are opened for a signed-in gamer, so without one at CurrentIndex
            // nothing is written.
            if (gamers[(PlayerIndex)Moto.CurrentIndex] == null)
            {
                return;
            }

            IAsyncResult result = device.BeginOpenContainer("Storage", null, null);
            // Blocks the calling thread until the container is open, turning the asynchronous API
            // into a synchronous save.
            result.AsyncWaitHandle.WaitOne();

            using StorageContainer container = device.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();


            string filename = "savegame.sav";

            // The old file is deleted first, so the new file holds only the newly serialized data.
            if (container.FileExists(filename))
                container.DeleteFile(filename);

            using Stream stream = container.CreateFile(filename);

            XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));


            serializer.Serialize(stream, data);

            stream.Close();

            container.Dispose();
            
        }

        private static void DoLoadGame(StorageDevice device)
        {
            debugLoadCounter++;
            // Like the save path, the flag is cleared before the signed-in check, so a load with
            // no gamer at CurrentIndex is dropped.
            loadRequested = false;
            SignedInGamerCollection gamers = Gamer.SignedInGamers;
            if (gamers[(PlayerIndex)Moto.CurrentIndex] == null)
            {
                return;
            }

            IAsyncResult result = device.BeginOpenContainer("Storage", null, null);
            result.AsyncWaitHandle.WaitOne();

            using StorageContainer container = device.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();

            string filename = "savegame.sav";

            // A missing save file leaves settings and scores at their current values and only
            // marks the campaign as not started.
            if (!container.FileExists(filename))
            {
                currentCampaignMission = campaignNotStarted; // equals NOT_STARTED
                container.Dispose();
                return;
            }

            using Stream stream = container.OpenFile(filename, FileMode.Open);

            XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));

            SaveGameData data;
            try
            {
                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException,
                // which is handled as having no save.
                data = (SaveGameData)serializer.Deserialize(stream);
            }
            catch (InvalidOperationException)
            {
                currentCampaignMission = campaignNotStarted; // a corrupt save counts as none
                return;
            }

            soundEffectsVolume = data.soundEffectsVolume;
            gameMusicVolume = data.gameMusicVolume;
            dialogVolume = data.dialogVolume;
            menuMusicVolume = data.menuMusicVolume;
            showSubtitles = data.showSubtitles;
            highestComboScore = data.highestComboScore;
            longestCombo = data.longestCombo;
            // The arrays are replaced by those read from the file, so their lengths now follow the
            // saved data rather than the initial twenty entries.
            missionScores = data.missionScores;
            missionRatings = data.missionRatings;
            campaignDifficulty = data.difficulty;
            currentCampaignMission = data.currentCampaignMission;
            // Set only after a successful read, so it distinguishes a real load from a missing or
            // unreadable file.
            gameHasBeenLoaded = true;

            stream.Close();

            container.Dispose();
        }
        #endregion
    }

    /// <summary>
    /// Pairs a 2D placement with an asset kind, and keeps a world matrix that the class itself
    /// never sets.
    /// </summary>
    public class Asset
    {
        public Vector2 position;
        public AssetType type;

        public Matrix world;

        public Asset(Vector2 position, AssetType type)
        {
            this.position = position;
            this.type = type;
        }
    }

    public class MissionGoal
    {
        #region constructor
        public MissionGoal() { }
        #endregion

        public MissionType missionType;
        // all game in general
        public LandscapeType landscapeType = LandscapeType.Himalaya;
        public bool crashAllowed;
        public bool nitroAllowed;
        public bool comboAllowed;
        public bool shootingAllowed;
        public EnemyType enemyType = EnemyType.BossPlane;
        public string missionGoalText = "";
        public string missionFailText = "";
        // for mode dependent values
        public int paramEasy;
        public int paramMedium;
        public int paramHard;
        // score rating
        public int minScoreC = 0;
        public int minScoreB = 0;
        public int minScoreA = 0;
    }

    public class DialogEntity
    {
        /// <summary>
        /// Defaults to zero when the position-only constructor is used.
        /// </summary>
        public int DialogID = 0;
        public Vector2 position;
        
        public DialogEntity(Vector2 position)
        {
            this.position = position;
        }

        public DialogEntity(int DialogID, Vector2 position)
        {
            this.DialogID = DialogID;
            this.position = position;
        }

        public override string ToString()
        {
            // Gives the ID, one space, then the position text, for example "5 " followed by the
            // vector's string form.
            return DialogID.ToString() + " " + position.ToString();
        }
    }

     /// <summary>
    /// Custom particle system for creating large smoke plumes.
    /// </summary>
    class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        /// <summary>
        /// Set the properties that will be used by DrawableParticleSystem.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\smoke";

            // Caps this system at 200 live particles.
            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.MinHorizontalVelocity = 0f;
            settings.MaxHorizontalVelocity = 50f;

            settings.MinVerticalVelocity = -10f;
            settings.MaxVerticalVelocity = 50f;

            // Gravity points down the Y axis, against the upward start velocity of up to 50.
            settings.Gravity = new Vector3(0, -20f, 0);
            settings.EndVelocity = 0f;

            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -2f;
            settings.MaxRotateSpeed = 2f;

            settings.MinStartSize = 10f;
            // Minimum and maximum start size are equal, so every particle starts at size 10 and
            // grows to between 100 and 200 over its four-second life.
            settings.MaxStartSize = 10f;

            settings.MinEndSize = 100f;
            settings.MaxEndSize = 200f;
        }
    }

    // the explosion for the enemy ships (used in gameplay only)
    sealed class ExplosionSmallParticleSystem : ParticleSystem
    {
        public ExplosionSmallParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\explosionsmall";

            settings.MaxParticles = 100;

            // Short-lived puffs: 0.3 seconds with 0.1 duration randomness, at most 100 at a time.
            settings.Duration = TimeSpan.FromSeconds(0.3f);
            settings.DurationRandomness = 0.1f;
            settings.MinHorizontalVelocity = -10f;
            settings.MaxHorizontalVelocity = 10f;

            settings.MinVerticalVelocity = -5f;
            settings.MaxVerticalVelocity = 30f;

            settings.EndVelocity = 2f;

            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = -1f;
            settings.MaxRotateSpeed = 1f;

            settings.MinStartSize = 2f;
            settings.MaxStartSize = 2f;

            settings.MinEndSize = 50f;
            settings.MaxEndSize = 100f;

            // Additive blending brightens overlapping particles instead of covering them.
            settings.BlendState = BlendState.Additive;
        }
    }

    /// <summary>
    /// The observatory enemy, extending from StationaryEnemy.
    /// </summary>
    sealed class ObservatoryEnemy : StationaryEnemy
    {        
        private FarseerPhysics.Common.Vertices obsVertices;
        /// <summary>
        /// Countdown to the next attack; starting at three seconds delays the first shot after the
        /// enemy appears.
        /// </summary>
        private TimeSpan timeSinceAttack = TimeSpan.FromSeconds(3.0);
        /// <summary>
        /// Public counter that player contacts in OnCollision decrease toward zero; Update makes
        /// the body static whenever it reads zero.
        /// </summary>
        public int contactCounter;

        public ObservatoryEnemy(Model model, Texture2D texture, Vector3 position)
            : base(model, texture, position)
        {
            Type = EnemyType.Observatory;

            Health = Params.OBSERVATORY_FULLHEALTH;
            Scale = Params.OBSERVATORY_SCALE;

            // The outline is built around the enemy's position, then split into convex pieces,
            // since physics polygons must be convex.
            CreateObsVertices(new Vector2(position.X, position.Y));
            List<FarseerPhysics.Common.Vertices> parts = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition(obsVertices);

            body = FarseerPhysics.Factories.BodyFactory.CreateCompoundPolygon(
                Physics.PhysicsWorld,
                parts,
                Params.OBSERVATORY_MASS);
            body.IgnoreGravity = false;
            // The body starts disabled; nothing in this class enables it.
            body.Enabled = false;
            body.Tag = "observatory";
            body.Friction = 0.3f;
            body.IsBullet = true;

            // Every fixture from the decomposition gets the ground-enemy tag and this class's
            // collision handler, so a hit on any piece counts the same.
            foreach (FarseerPhysics.Dynamics.Fixture geom in body.FixtureList)
            {
                geom.UserData = new FarseerPhysics.PhysicsTag(FarseerPhysics.ObjectType.GroundEnemy);
                geom.OnCollision += new FarseerPhysics.Dynamics.OnCollisionEventHandler(OnCollision);
            }
            body.CollisionCategories = Params.CC_GROUND_ENEMY;
            body.CollidesWith = Params.CWITH_GROUND_ENEMY;

        }

        /// <summary>
        /// Creates the vertices for the observatory.
        /// </summary>
        private void CreateObsVertices(Vector2 translation)
        {
            obsVertices = new FarseerPhysics.Common.Vertices();

            // Five points form a trapezoid in world units: base from x -9 to 10 at y -2, top from
            // x -3 to 3 at y 6, height 8, area (19 + 6) / 2 * 8 = 100.
            obsVertices.Add(new Vector2(0 + translation.X, -2 + translation.Y));
            obsVertices.Add(new Vector2(-9 + translation.X, -2 + translation.Y));
            obsVertices.Add(new Vector2(-3 + translation.X, 6 + translation.Y));
            obsVertices.Add(new Vector2(3 + translation.X, 6 + translation.Y));
            obsVertices.Add(new Vector2(10 + translation.X, -2 + translation.Y));

            // As listed, the points run clockwise (the shoelace sum is -200); reversing them gives
            // the counter-clockwise winding that Farseer polygons use.
            obsVertices.Reverse();
        }

        /// <summary>
        /// Collision detection.
        /// </summary>
        private bool OnCollision(FarseerPhysics.Dynamics.Fixture geom1, FarseerPhysics.Dynamics.Fixture geom2,
            FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            
            // A player bullet subtracts the damage stored in its tag from Health and marks the
            // enemy as hit for a number of frames.
            if (geom2.UserData.type == FarseerPhysics.ObjectType.PlayerBullet)
            {
                Health -= geom2.UserData.userData;

                killedByPlayer = true;
                hitByPlayer = Params.SHOW_HIT_FRAMES;
            }
            else if (geom2.UserData.type == FarseerPhysics.ObjectType.Player)
            {
                // Each player contact lowers the counter by one but never below zero.
                if (contactCounter > 0)
                    contactCounter--;
            }

            // Returning true always lets the physics engine resolve the contact.
            return true;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            // A dying enemy moves to the exploding state on the next update and skips the rest of
            // the update for that frame.
            if (State == EnStates.Dying)
            {
                State = EnStates.Exploding;
                return;
            }
            // Elapsed time is treated as milliseconds; at 16 per frame the initial three-second
            // timer runs out after 188 frames.
            timeSinceAttack -= TimeSpan.FromMilliseconds(elapsed);
            // attack every INTERVAL as soon as motorcycle is near enough
            if (timeSinceAttack <= TimeSpan.Zero &&
                Math.Abs(playerPosition.X - Position.X) < 400f)
            {
                timeSinceAttack = TimeSpan.FromSeconds(Params.OBSERVATORY_FIRE_INTERVAL);
                // Shots start six units above the enemy's position.
                AttackOrigin = Position + new Vector3(0,6,0);
                attacks = true;
            }

            // Position is read back from the physics body, so the model follows whatever the
            // simulation did to it.
            Position = new Vector3(body.Position, 0);

            // needed for enemy bullets
            Rotation = Matrix.CreateRotationZ(body.Rotation);

            // important: 3D is rotated to the side!
            World = Matrix.CreateScale(Scale) * Rotation
                * Matrix.CreateTranslation(Position + ( Vector3.Up * -3));

            // body becomes static if no more wheel contact 
            if (contactCounter == 0)
            {
                // Once the counter is zero the body is fixed in place and is no longer moved by
                // the simulation.
                body.IsStatic = true;
            }
        }
    }
}
