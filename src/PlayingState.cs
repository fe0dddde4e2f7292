/*
 * Runs one level of a motorbike action game. It owns the level map, rider, enemy, bullet, particle
 * and effect components, and turns gamepad input into steering torque, nitro impulses and laser
 * shots. It also keeps health, combo score, timers, checkpoints and the mission result. Levels are
 * set up by LoadLevel, which resets the components and calls InitializeGame, and by StartGame,
 * which needs that loaded level for the first checkpoint's time. Each frame Update applies input
 * and the events other components push in through the Report methods, and HandleMissionGoals
 * decides win or loss before handing control to the campaign or pause menu. UpdateCheckpoint
 * snapshots the play fields so RestartAtCheckpoint can restore them, and Draw renders shader quads
 * plus a sprite HUD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// Registered as the IPlayingState service in its constructor; its Report methods are the entry
    /// points for kills, stunts, damage and boss status, all of which feed the fields that Update
    /// reads on the next frame.
    /// </summary>
    public sealed class PlayingState : BaseGameState, IPlayingState, IGameState
    {
        #region Declarations
        /// <summary>
        /// Camera Z distance used when play starts or restarts; the camera is placed at the bike's
        /// X and Y with this depth.
        /// </summary>
        private const float INITIALDISTANCE = 150.0f;
        /// <summary>
        /// Exponent of PowerCurve for steering, and also the draw scale of the mission state text
        /// and the factor in MissionStateText's centering, so changing it affects all three.
        /// </summary>
        private const float power = 0.8f;

        /// <summary>
        /// The running game cast to Moto, used for its camera and its sprite batch.
        /// </summary>
        Moto motoGame;
        LevelDescriptor levelDesc;
        Driver driver;
        LevelMap levelMap;
        /// <summary>
        /// Shared physics world; FindCollision ray casts into it for the laser.
        /// </summary>
        FarseerPhysics.Dynamics.World physics;
        EnemyManager enManager;
        BulletManager bulletManager;
        EffectsManager effectsManager;
        ParticleManager particleManager;
        IInputHandler input;
        AudioManager audioManager;
        FPS fps;

        #region Enemies
        /// <summary>
        /// Enemy spawn list taken from the level descriptor. enemyListIndex is the next entry
        /// Update looks at; entries are consumed strictly in list order, at most one per frame.
        /// </summary>
        List<EnemyEntity> enemies;
        int enemyListIndex = 0;
        #endregion

        #region Dialogs
        /// <summary>
        /// Level dialogs, started in list order as the bike passes each one's X; dialogListIndex
        /// counts those already started.
        /// </summary>
        List<DialogEntity> dialogs;
        int dialogListIndex = 0;
        #endregion

        #region RestartAtCheckpoint
        /// <summary>
        /// Snapshot written by UpdateCheckpoint and read back by RestartAtCheckpoint; the index
        /// stays -1 until the first snapshot is taken.
        /// </summary>
        int recentCheckpointIndex = -1;
        float recentPlayerHealth;
        int recentScore;
        float recentSecondsLeft;
        int recentHighestComboScore;
        int recentLongestCombo;
        Vector3 recentBikePosition;
        Vector2 recentBikeSpeed;
        Vector3 recentBossPosition;

        float recentNitroAmount;
        int recentEnemyListIndex;
        float recentTimeLimit;
        int recentDialogListIndex;

        bool recentIsComboFull;
        float recentComboAmount;
        Color recentComboColor;

        int recentEnemiesDestroyed;
        float recentBossEnemyDistance;
        float recentBossEnemyHealth;
        bool recentRelevantEnemyNotKilled;
       
        string recentMissionInfoText;
        MissionState recentMissionStatus;
        #endregion
        Matrix deviateClockwise;
        Matrix deviateCounterClockwise;

        /// <summary>
        /// Bike position of the previous frame; Update shifts the current position into it before
        /// reading the new one from the driver.
        /// </summary>
        Vector3 oldBikePosition;

        /// <summary>
        /// Rider's physics body, fetched from the driver in LoadContent; steering torque, nitro
        /// impulses, crash recovery force and checkpoint restarts all act on it directly.
        /// </summary>
        FarseerPhysics.Dynamics.Body bikeBody;
        /// <summary>
        /// Centered status message such as a loss reason, drawn only when non-empty. Setting it
        /// through MissionStateText also recenters it; the plain field is used only to clear it.
        /// </summary>
        string missionStateText = "";
        /// <summary>
        /// Drives the nitro bar animation. UpdateHUD advances it by 20 per second and wraps it back
        /// to 1 once it passes 25.
        /// </summary>
        float animationCounter = 1.0f;

        CubePrimitive centerCube;

        #region fonts
        SpriteFont adventureFont;
        #endregion

        #region Textures
        Texture2D healthTexture;
        Texture2D nitroTexture;
        Texture2D comboTexture;
        Texture2D comboOverlayTexture;
        Texture2D hudBackgroundTexture;
        /// <summary>
        /// Created in LoadContent as a single dark red pixel and stretched over the whole screen as
        /// the low-health overlay.
        /// </summary>
        Texture2D blendingTexture;
        Texture2D flipTextTexture;
        /// <summary>
        /// Both colors start fully transparent; Draw rewrites only their alpha channel.
        /// </summary>
        Color blendingColor;
        Color flipTextColor;
        /// <summary>
        /// Climbs from 0 to 511 and wraps while crashed, forming a triangle wave for the flip text
        /// alpha; when not crashed it decays by 15 per frame down to 0.
        /// </summary>
        int flipBlendCounter;

        #endregion

        #region BasicEffect members

        BasicEffect basicEffect;
        Texture2D laserTexture_t;
        Texture2D laserTexture_n;

        Texture2D checkpointTexture;


        #endregion
        
        #region Parameter declarations
        /// <summary>
        /// Title-safe area used to place every HUD element; fullViewport is the whole back buffer
        /// and is used only for the red overlay.
        /// </summary>
        Rectangle viewport;
        Rectangle fullViewport;

        /// <summary>
        /// Bar sizes in pixels at full value; UpdateHUD scales each bar's Width by the current
        /// fraction of its maximum.
        /// </summary>
        int healthBarWidth = 155;
        int healthBarHeight = 14;
        int nitroBarWidth = 155;
        int nitroBarHeight = 14;
        int comboBarWidth = 155;
        int comboBarHeight = 14;
        int bossHealthBarWidth = 200;
        int bossHealthBarHeight = 30;
        string multiplyString = " x ";

        Vector3 bikePosition = Vector3.Zero;

        float playerFullHealth = Params.PLAYER_FULL_HEALTH;
        /// <summary>
        /// Nitro tank. It refills at nitroRefillRate per second, so an empty tank is full again
        /// after 5000 / 900, about 5.6 seconds.
        /// </summary>
        float nitroFullAmount = 5000.0f;
        float nitroRefillRate = 900.0f; // per second
        float comboFullAmount = Params.COMBO_FULL_AMOUNT;

        /// <summary>
        /// How much health the player gets when comboFull
        /// </summary>
        float comboLifeReplenish = Params.COMBO_LIFE_REPLENISH;

        /// <summary>
        /// Tint of the combo glow; its alpha pulses while the combo bar is full.
        /// </summary>
        Color comboColor = Color.White;

        /// <summary>
        /// Cooldown until the next laser shot may fire. Update subtracts each frame's time, so it
        /// goes negative while idle, and a shot resets it to the shoot interval.
        /// </summary>
        TimeSpan nextPlayerShot = TimeSpan.Zero;

        #region Sounds
        string sndPlayershot = "playershot";
        string sndMenuenter = "menuenter";
        string sndDropped = "2301";
        string sndHurryup = "2300";
        string sndImpressive = "impressive";
        string sndMissionwon = "missionwon";
        string sndReplenish = "replenish";
        string sndNitro = "nitro";
        #endregion

        #region DifficultyParamers
        /// <summary>
        /// Defaults taken from Params and overwritten by SetDifficultyParameters.
        /// </summary>
        float comboFactor = Params.COMBO_FACTOR;
        float playerDamage = Params.PLAYER_DAMAGE;
        float enemyDamageFactor = Params.ENEMY_DAMAGE_FACTOR;
        /// <summary>
        /// Multiplier on each checkpoint's time bonus; 1 keeps the level's own times.
        /// </summary>
        float checkpointTimeFactor = 1.0f;
        #endregion
        #endregion
        
        #region Fields

        #region Rectangle
        Rectangle healthPosition;
        Rectangle nitroPosition;
        /// <summary>
        /// Source rectangle into the animated nitro sprite sheet. UpdateHUD moves it between frames
        /// and crops its width to the filled part of the bar.
        /// </summary>
        Rectangle nitroSourcePosition;
        Rectangle comboPosition;
        /// <summary>
        /// Combo bar rectangle grown by 3 pixels on each side, for the glow drawn when the combo
        /// bar is full.
        /// </summary>
        Rectangle comboGlowPosition;
        Rectangle bossHealthBarPosition;
        Rectangle flipTextRectangle;
        #endregion
        /// <summary>
        /// Turns screen pixels of the nitro bar into source pixels of the sheet: 100 / 155, so a
        /// full 155 pixel bar samples 100 texture pixels.
        /// </summary>
        float nitroBarTextureRatio;
        #region GarbageCollector
        /// <summary>
        /// Seconds left and health recorded at each checkpoint passed, handed to PlayerPerformance
        /// by GetPlayerPerformance.
        /// </summary>
        List<int> lifeRemain = new List<int>();
        List<int> timeRemain = new List<int>();
        WeakReference gcTracker = new WeakReference(new object());
        float[][] gcTimes = new float[2][];
        int gcCount;
        #endregion
        
        #region Vectors
        #region Vector2
        Vector2 scoreTextPosition;
        Vector2 trickTextPosition;
        Vector2 comboScoreTextPosition;
        Vector2 hudBackgroundPosition;
        Vector2 comboScoreDrawnPosition;
        /// <summary>
        /// One-pixel diagonal offsets. Text is drawn four times in black at these offsets and once
        /// in color on top, which gives it an outline.
        /// </summary>
        Vector2 upperLeft = new Vector2(-1, -1), lowerLeft = new Vector2(-1, 1),
            upperRight = new Vector2(1, -1), lowerRight = new Vector2(1, 1);
        string comboScoreText;
        #endregion
        #region Vector3
        Vector2 timerTextPosition;
        /// <summary>
        /// Integer seconds left, rewritten in place each frame by UpdateHUD.
        /// </summary>
        StringBuilder timer;

        Vector2 missionStateTextPosition;
        Vector2 missionInfoTextPosition;
        string missionInfoText;
        
        #endregion
        #endregion

        #region Laser members
        /// <summary>
        /// Vertex layout shared by the laser and checkpoint quads.
        /// </summary>
        public VertexDeclaration vertexDeclaration;
        /// <summary>
        /// Four-vertex laser quad, rebuilt by CreateLaserVertices on every frame the player aims.
        /// </summary>
        VertexPositionNormalTangentTexture[] laserVertices;
        VertexPositionNormalTangentTexture[] checkpointVertices;
        /// <summary>
        /// Two triangles, (0,1,2) and (2,3,0), covering a four-vertex quad; the laser and the
        /// checkpoint both use this list.
        /// </summary>
        short[] laserIndices;
        /// <summary>
        /// Nearest hit along the current ray as a fraction of its length, from 0 at the muzzle to 1
        /// at full range; set to 1 by FindCollision and lowered by RayCastCallback.
        /// </summary>
        float laserFraction;
        List<Vector2> intSecPoints;
        #endregion
        
        #region Classes (I know, it's bad..., but it's C#, so what can you do?)
        /// <summary>
        /// Pending tricks and kills since the last bank. Its Count is the combo multiplier, and
        /// AddComboScore or ClearComboScore empties it.
        /// </summary>
        List<string> trickText;
        List<string> trickTextDraw;
        #endregion
        /// <summary>
        /// Health gain still to be shown; Update spawns one health particle and subtracts one per
        /// frame.
        /// </summary>
        int healthToDraw;

        /// <summary>
        /// score is the real total; scoreDrawn is the number on screen, which UpdateHUD counts up
        /// toward score.
        /// </summary>
        int score;
        int scoreDrawn;
        int comboScoreDrawn;
        /// <summary>
        /// Points of the pending tricks before the multiplier is applied; kept as a float because
        /// stunt points scale with distance.
        /// </summary>
        float comboScore;
        StringBuilder comboScoreString;
        StringBuilder scoreString;

        int highestComboScore;
        int longestCombo;

        float playerHealth;

        
        int enemiesDestroyed;
        /// <summary>
        /// Latest state from ReportStuntState; Update banks the combo when it is None and drops it
        /// while it is Crashed.
        /// </summary>
        StuntType stuntState;
        bool challengeMode;
        Random random;

        #region PlayerParameters
        float nitroAmount;

        /// <summary>
        /// Amount of combo, range: 0 to comboFullAmount
        /// </summary>
        float comboAmount;
        /// <summary>
        /// Set when comboAmount reaches comboFullAmount; pressing X then spends the whole bar on
        /// health.
        /// </summary>
        bool isComboFull;
        bool isShooting;
        /// <summary>
        /// Checkpoint timer in seconds; once it has been below zero for 2 seconds the mission is
        /// lost.
        /// </summary>
        float secondsLeft;
        /// <summary>
        /// Index into checkpoints of the one the bike must pass next.
        /// </summary>
        int nextCheckpoint;
        List<CheckpointEntity> checkpoints;
        #endregion

        #region MissionParameters
        /// <summary>
        /// Terrain outline points ordered by X. terrainHullIndex tracks the segment under the bike
        /// and moves at most one step per frame.
        /// </summary>
        List<Vector2> terrainHull;
        int terrainHullIndex;
        /// <summary>
        /// Seconds of full-strength vibration left; Update switches the motors off when it runs
        /// out.
        /// </summary>
        float vibrationTime;

        MissionState missionState;
        MissionGoal missionGoal;
        MissionType missionType;
        string missionGoalText;
        string missionFailText;

        /// <summary>
        /// Delay before leaving the level after the result is known; counted down only once
        /// missionState is no longer Ongoing.
        /// </summary>
        TimeSpan timeUntilEndLevel;
        /// <summary>
        /// Remaining mission time for TimeLimit missions. timeLimitSeconds caches its integer part
        /// so the info text is rebuilt only when the whole second changes.
        /// </summary>
        float timeLimit;
        int timeLimitSeconds;

        /// <summary>
        /// Mission permissions, copied from the mission goal by InitializeGame.
        /// </summary>
        bool crashAllowed = false;
        bool nitroAllowed = false;
        bool comboAllowed = false;
        bool shootingAllowed = false;

        /// <summary>
        /// Difficulty-dependent value from SetDifficultyParameters. Depending on the mission type
        /// it is the time limit, the kill count, the point limit or the boss's start distance ahead
        /// of the bike.
        /// </summary>
        float missionParam = 0.0f;

        float bossEnemyDistance;
        float bossEnemyHealth;
        /// <summary>
        /// Set when a boss report says it is still alive or a relevant enemy got away; at the last
        /// checkpoint a Pursuit mission is won only if it is false.
        /// </summary>
        bool relevantEnemyNotKilled;
        /// <summary>
        /// Set when the player uses the crash recovery buttons; TutorialCrash compares it with
        /// crashAllowed at the end.
        /// </summary>
        bool crashedAndReset = false;
        bool backflipped = false;
        /// <summary>
        /// ID of the trailing dialog shown after a win because the bike never reached it; -1 when
        /// there is none.
        /// </summary>
        int missingDialog;

        #endregion
        #region Lasers
        Effect effect;
        #endregion

        /// <summary>
        /// Copy of the last frame's elapsed seconds.
        /// </summary>
        float elapsedBefore = 0.0f;
        #endregion
        #endregion

        #region Contructor
        /// <summary>
        /// Creates each child component and adds it to the game's components disabled and hidden;
        /// StateChanged switches them on when this state becomes current.
        /// </summary>
        public PlayingState(Game game)
            : base(game)
        {
            motoGame = (Moto)game;
            levelMap = new LevelMap(game);
            this.Game.Components.Add(levelMap);
            this.levelMap.Enabled = false;
            this.levelMap.Visible = false;

            this.driver = new Driver(game);
            this.Game.Components.Add(driver);
            this.driver.Enabled = false;
            this.driver.Visible = false;

            // Variable time step. Rates such as nitro refill and timers are multiplied by the
            // measured frame time, while counters such as flipBlendCounter, healthToDraw and the
            // score count-up still advance once per frame.
            Game.IsFixedTimeStep = false;

            physics = Physics.PhysicsWorld;

            enManager = new EnemyManager(game);
            this.Game.Components.Add(enManager);
            this.enManager.Enabled = false;
            this.enManager.Visible = false;

            bulletManager = new BulletManager(game);
            this.Game.Components.Add(bulletManager);
            this.bulletManager.Enabled = false;
            this.bulletManager.Visible = false;

            particleManager = new ParticleManager(game);
            this.Game.Components.Add(particleManager);
            this.particleManager.Enabled = false;
            this.particleManager.Visible = false;

            effectsManager = new EffectsManager(game);
            this.Game.Components.Add(effectsManager);
            this.effectsManager.Enabled = false;
            this.effectsManager.Visible = false;

            // Input and audio services are fetched once here, so they have to be registered before
            // this state is constructed.
            input = (IInputHandler)game.Services.GetService(typeof(IInputHandler));
            audioManager = (AudioManager)game.Services.GetService(typeof(IAudioManager));
            this.Game.Services.AddService(typeof(IPlayingState), this);
        }

        #endregion

        #region LevelLoading
        /// <summary>
        /// Reads the level file from under the content root, rebuilds the map, enemy and bullet
        /// managers and the camera's terrain outline, zeros the score fields and places the
        /// checkpoint quad at the first checkpoint. The level must have at least one checkpoint.
        /// Unlike the parameterless overload it spawns no boss; SetDifficultyParameters adds it.
        /// </summary>
        public void LoadLevel(string filename)
        {
            levelDesc = new LevelDescriptor(Content.RootDirectory + filename);

            levelMap.ResetLevelMap();
            levelMap.LoadLevel(levelDesc);

            checkpoints = levelDesc.Checkpoints;
            enManager.Reset();
            enManager.TerrainHull = levelDesc.TerrainHull;
            bulletManager.Reset();
            motoGame.Camera.TerrainHull = levelDesc.TerrainHull;
            terrainHull = levelDesc.TerrainHull;
            nextCheckpoint = 0;
            score = 0;
            scoreDrawn = 0;
            comboScoreDrawn = 0;
            comboScore = 0.0f;
            highestComboScore = 0;
            longestCombo = 0;
            CreateCheckpointVertices(new Vector3(checkpoints[0].position, 0.0f), ref checkpointVertices);

            InitializeGame();
        }

        /// <summary>
        /// Reloads the level descriptor already parsed with the same resets, then spawns the
        /// Pursuit or EscapeBoss boss missionParam ahead of the start and 200 units above it, using
        /// the difficulty value stored earlier.
        /// </summary>
        public void LoadLevel()
        {
            levelMap.ResetLevelMap();
            levelMap.LoadLevel(levelDesc);

            checkpoints = levelDesc.Checkpoints;
            enManager.Reset();
            enManager.TerrainHull = levelDesc.TerrainHull;
            bulletManager.Reset();
            motoGame.Camera.TerrainHull = levelDesc.TerrainHull;
            terrainHull = levelDesc.TerrainHull;
            nextCheckpoint = 0;
            score = 0;
            scoreDrawn = 0;
            comboScoreDrawn = 0;
            comboScore = 0.0f;
            highestComboScore = 0;
            longestCombo = 0;
            CreateCheckpointVertices(new Vector3(checkpoints[0].position, 0.0f), ref checkpointVertices);

            InitializeGame();
            if (missionType == MissionType.Pursuit
                || missionType == MissionType.EscapeBoss)
            {
                enManager.AddEnemy(missionGoal.enemyType, 
                    new Vector2(bikePosition.X + missionParam, bikePosition.Y+200.0f));
            }
        }

        /// <summary>
        /// Restores the snapshot UpdateCheckpoint took. The shown score starts over from 0 and
        /// counts up to the restored total. Enemy spawning restarts at the first list entry, and
        /// Update then skips the entries behind the bike one per frame. A boss is respawned at its
        /// saved position with its saved health. The pending trick list is replaced, so unbanked
        /// tricks are dropped.
        /// </summary>
        public void RestartAtCheckpoint()
        {
            nextCheckpoint = recentCheckpointIndex;
            playerHealth = recentPlayerHealth;
            score = recentScore;
            scoreDrawn = 0;
            comboScoreDrawn = 0;
            secondsLeft = recentSecondsLeft;
            highestComboScore = recentHighestComboScore;
            longestCombo = recentLongestCombo;
            isComboFull = recentIsComboFull;
            comboAmount = recentComboAmount;
            comboColor = recentComboColor;
            enemiesDestroyed = recentEnemiesDestroyed;
            bossEnemyDistance = recentBossEnemyDistance;
            bossEnemyHealth = recentBossEnemyHealth;
            relevantEnemyNotKilled = recentRelevantEnemyNotKilled;
            missionState = recentMissionStatus;
            missionInfoText = recentMissionInfoText;
            enemyListIndex = 0;
            dialogListIndex = recentDialogListIndex;
            enManager.Reset();
            timeLimit = recentTimeLimit;
            if (missionType == MissionType.Pursuit || missionType == MissionType.EscapeBoss)
            {
                enManager.AddEnemy(missionGoal.enemyType, new Vector2(recentBossPosition.X, recentBossPosition.Y));
                enManager.SetBossHealth(recentBossEnemyHealth, missionGoal.enemyType);
            }
            oldBikePosition = recentBikePosition;
            bikePosition = recentBikePosition;
            driver.setBikePosition(recentBikePosition);
            driver.Reset();
            // Velocity is restored after the driver reset, so the bike resumes at the speed it had
            // when the snapshot was taken.
            bikeBody.LinearVelocity = recentBikeSpeed;
            motoGame.Camera.Position = new Vector3(recentBikePosition.X, recentBikePosition.Y, INITIALDISTANCE);
            trickText = new List<string>();
            comboScoreText = string.Empty;
            nitroAmount = recentNitroAmount;
            crashedAndReset = false;
            // Index 0 is the snapshot taken by StartGame, so only a restart from the level start
            // shows the mission goal text again.
            if (recentCheckpointIndex == 0)
                effectsManager.AddMissionText(bikePosition + new Vector3(100, 10, 100), new StringBuilder(
                    HelperFunctions.BreakString(missionGoalText, adventureFont, 1000.0f)));
        }

        /// <summary>
        /// Puts the bike at the level start, refills health, copies the mission goal's type,
        /// permissions and texts, and rewinds the enemy and dialog lists. timeLimit takes the
        /// current missionParam, so SetDifficultyParameters has to run after this for a TimeLimit
        /// mission to get the value for its difficulty.
        /// </summary>
        private void InitializeGame()
        {
            enemies = levelDesc.Enemies;
            dialogs = levelDesc.Dialogs;

            bikePosition = levelDesc.InitialPlayerPosition;
            oldBikePosition = bikePosition;
            enemyListIndex = 0;
            dialogListIndex = 0;
            driver.setBikePosition(bikePosition);
            driver.Reset();
            playerHealth = playerFullHealth;
            timer = new StringBuilder(3);
            missionGoal = levelDesc.GoalOfMission;
            missionType = missionGoal.missionType;
            crashAllowed = missionGoal.crashAllowed;
            nitroAllowed = missionGoal.nitroAllowed;
            comboAllowed = missionGoal.comboAllowed;
            shootingAllowed = missionGoal.shootingAllowed;
            missionGoalText = missionGoal.missionGoalText;
            missionFailText = missionGoal.missionFailText;
            missionInfoText = "";
            // The enemy manager receives the whole mission goal to set its notification behavior.
            enManager.SetNotificationBehavior(missionGoal);

            enemiesDestroyed = 0;
            comboAmount = 0.0f;
            backflipped = false;
            crashedAndReset = false;

            timeUntilEndLevel = TimeSpan.FromSeconds(3.0);
            terrainHullIndex = 0;
            timeLimit = missionParam;

            #region GCCount
            lifeRemain = new List<int>();
            timeRemain = new List<int>();
            #endregion
        }
        #endregion

        #region Content
        /// <summary>
        /// Loads fonts, textures and the normal-mapping shader, lays out the HUD from the
        /// title-safe area and calls InitializeGame. The driver must already exist, because its
        /// position and body are read here.
        /// </summary>
        protected override void LoadContent()
        {
            adventureFont = Content.Load<SpriteFont>("Fonts\\Adventure");

            healthTexture = Content.Load<Texture2D>("Textures\\healthTexture");
            nitroTexture = Content.Load<Texture2D>("Textures\\nitroanicomic");
            comboTexture = Content.Load<Texture2D>("Textures\\combo");
            comboOverlayTexture = Content.Load<Texture2D>("Textures\\comboOverlay");
            flipTextTexture = Content.Load<Texture2D>("Textures\\flipText");

            hudBackgroundTexture = Content.Load<Texture2D>("Textures\\hudbar");
            // Single-pixel texture; a color filled in code lets one sprite draw cover the whole
            // screen at any size.
            blendingTexture = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            blendingTexture.SetData(new Color[] { Color.DarkRed });
            flipTextColor = new Color(255, 255, 255, 0);
            blendingColor = new Color(32, 32, 32, 0);

            checkpointTexture = Content.Load<Texture2D>("Textures\\checkpoint");
            
            // Lasers
            laserTexture_t = Content.Load<Texture2D>("Textures\\laser");
            effect = Game.Content.Load<Effect>("Effects\\NormalMapping");
            basicEffect = new BasicEffect(GraphicsDevice);
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;

            // Draw only updates ColorMap, View and Projection afterwards, so the light stays at
            // the bike position from load time.
            effect.Parameters["LightPosition"].SetValue(driver.getBikePosition());
            effect.Parameters["World"].SetValue(Matrix.Identity);
            effect.Parameters["AmbientColor"].SetValue(1.0f);
            effect.Parameters["ColorMap"].SetValue(laserTexture_t);
            effect.Parameters["NormalMap"].SetValue(laserTexture_n);
            effect.Parameters["LightDiffuseColor"].SetValue(Color.White.ToVector4());

            // The same six indices serve both quads, since both are built with the same vertex
            // order.
            laserIndices = new short[] { 0, 1, 2, 2, 3, 0 };
            laserVertices = new VertexPositionNormalTangentTexture[4];
            vertexDeclaration = new VertexDeclaration(VertexPositionNormalTangentTexture.VertexElements);
            intSecPoints = new List<Vector2>();

            viewport = GraphicsDevice.Viewport.TitleSafeArea;
            fullViewport = GraphicsDevice.Viewport.Bounds;

            #region Initialize Positions
            // The HUD frame sits 5 pixels inside the bottom-left of the safe area; the health,
            // nitro and combo bars are placed 89 pixels right of it and 10, 33 and 56 pixels down.
            hudBackgroundPosition = new Vector2(viewport.Left + 5, viewport.Bottom - 5 - hudBackgroundTexture.Height);
            scoreTextPosition = new Vector2(viewport.Left + 5, viewport.Top + 2);
            comboScoreDrawnPosition = new Vector2(scoreTextPosition.X + 200.0f, scoreTextPosition.Y);
            comboScoreTextPosition = new Vector2(viewport.Left + 5, viewport.Top + adventureFont.LineSpacing * 0.4f + 2);
            trickTextPosition = new Vector2(viewport.Left + 5, hudBackgroundPosition.Y - adventureFont.LineSpacing);
            // Timer just right of the safe area's center, one line above its bottom.
            timerTextPosition = new Vector2(viewport.Center.X + adventureFont.Spacing * 4.0f, (viewport.Bottom + adventureFont.LineSpacing*-1));
            missionStateTextPosition = new Vector2(viewport.Center.X - adventureFont.MeasureString("Time").X,
                viewport.Center.Y - adventureFont.MeasureString("Time").Y);
            missionInfoTextPosition = new Vector2(viewport.Center.X - 80.0f, viewport.Top + 10);
            healthPosition = new Rectangle((int)hudBackgroundPosition.X + 89, (int)hudBackgroundPosition.Y + 10, healthBarWidth, healthBarHeight);
            nitroPosition = new Rectangle((int)hudBackgroundPosition.X + 89, (int)hudBackgroundPosition.Y + 33, nitroBarWidth, nitroBarHeight);
            // One frame of the nitro sheet is 196 by 98 pixels; UpdateHUD moves between frames in
            // steps of 200 across and 100 down.
            nitroSourcePosition = new Rectangle(0, 0, 196, 98);
            nitroBarTextureRatio = 100.0f / nitroBarWidth;
            comboPosition = new Rectangle((int)hudBackgroundPosition.X + 89, (int)hudBackgroundPosition.Y + 56, comboBarWidth, comboBarHeight);
            comboGlowPosition = new Rectangle(comboPosition.X - 3, comboPosition.Y - 3, comboPosition.Width + 6, comboPosition.Height + 6);
            bossHealthBarPosition = new Rectangle(viewport.Center.X - healthBarWidth / 2, viewport.Top + 40,
                healthBarWidth, healthBarHeight);
            // Flip text box is centered, 40% of the safe area wide, 4% of its width tall, and a
            // quarter of its height above the bottom.
            flipTextRectangle = new Rectangle(viewport.Center.X - (int)(viewport.Width * 0.2f), viewport.Bottom - (int)(viewport.Height * 0.25f),
                (int)(viewport.Width * 0.4f), (int)(viewport.Width * 0.04f));

            #endregion
            #region Matrices initialization

            deviateClockwise = Matrix.CreateRotationZ(0.020f);
            deviateCounterClockwise = Matrix.CreateRotationZ(-0.020f);

            #endregion

            audioManager.Listener.Forward = Vector3.Forward;
            audioManager.Listener.Up = Vector3.Up;
            audioManager.Listener.Velocity = Vector3.Left * 100;

            // The body is cached once here; the restart, steering, nitro and laser code all read
            // it.
            bikeBody = driver.getBikeBody();

            InitializeGame();
            centerCube = new CubePrimitive(GraphicsDevice);

            comboScoreString = new StringBuilder(30);
            scoreString = new StringBuilder(20);
            gcTimes[0] = new float[15];
            gcTimes[1] = new float[15];

            base.LoadContent();
        }
        #endregion

        #region Update and Helper Functions
        /// <summary>
        /// Order matters each frame. The combo is banked or dropped from last frame's reports
        /// before the HUD updates. The new bike position is read before the death effects, dialogs,
        /// spawns and mission checks that use it, and input forces are applied last.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            elapsedBefore = elapsed;
            nextPlayerShot -= gameTime.ElapsedGameTime;

            // Update score
            if (stuntState == StuntType.None && trickText.Count > 0)
            {
                AddComboScore();
            }
            else if (stuntState == StuntType.Crashed)
            {
                ClearComboScore();
            }

            UpdateHUD(gameTime);

            oldBikePosition = bikePosition;
            bikePosition = driver.getBikePosition();

            // While time remains the motors are set to full each frame; the frame it runs out they
            // are stopped and the value clamped to 0.
            if (vibrationTime > 0.0f)
            {
                vibrationTime -= elapsed;
                if (vibrationTime <= 0.0f)
                {
                    GamePad.SetVibration((PlayerIndex)Moto.CurrentIndex, 0.0f, 0.0f);
                    vibrationTime = 0.0f;
                }
                else
                    GamePad.SetVibration((PlayerIndex)Moto.CurrentIndex, 1.0f, 1.0f);
            }
            // Below half of full health the bike trails smoke every frame.
            if (playerHealth < Params.PLAYER_FULL_HEALTH / 2)
            {
                particleManager.AddSmokeParticle(bikePosition, driver.getBikeVelocity());
            }

            levelMap.bikePosition = bikePosition;
            motoGame.Camera.bikePosition = bikePosition;
            motoGame.Camera.bikeVelocity = driver.getBikeVelocity();
            audioManager.Listener.Position = motoGame.Camera.Position;

            #region Player is dead

            // While dead, the bike's motion is zeroed each frame and fire and explosion effects
            // keep spawning; HandleMissionGoals turns the death into a loss or, for AlwaysWin, a
            // win.
            if (playerHealth <= 0.0f)
            {
                particleManager.AddFireParticle(ref bikePosition);
                particleManager.AddSmallExplosion(ref bikePosition);
                // Caps the vibration at one VIBRATION_TIME instead of adding up, so each new hit
                // restarts it at full length.
                vibrationTime = Math.Min(vibrationTime + Params.VIBRATION_TIME, Params.VIBRATION_TIME);
                bikeBody.ResetDynamics();
                bikeBody.LinearVelocity = Vector2.Zero;
                bikeBody.AngularVelocity = 0.0f;
            }
            #endregion

            #region Nitro, healing, pausing

            // Spending a full combo empties the bar and adds health without passing full. Example:
            // with full health 100, health 70 and a replenish of 50, the gain is min(50, 30) = 30,
            // shown as one particle per frame for 30 frames.
            if (comboAllowed && 
                isComboFull && input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.X))
            {
                isComboFull = false;
                comboAmount = 0.0f;
                comboPosition.Width = 0;
                comboColor = Color.White;

                int health = (int)(Math.Min(comboLifeReplenish, playerFullHealth - playerHealth));
                audioManager.Play(sndReplenish);
                playerHealth += health;
                healthToDraw += health;
            }

            if (healthToDraw > 0)
            {
                particleManager.AddHealthParticle(ref bikePosition, 1);
                healthToDraw--;
            }
            // Start always pushes the pause menu with the mission goal text.
            if (input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.Start))
            {
                GameManager.PushState(OurGame.PauseMenuState.Value);
                OurGame.PauseMenuState.SetPauseMenuTextAndState(false, missionGoalText);
            }

            // Losing window focus or the gamepad also pauses, but only if the pause menu is not
            // already in the state stack, because this check repeats every frame.
            if (!Game.IsActive || !GamePad.GetState((PlayerIndex)Moto.CurrentIndex).IsConnected)
            {
                if (!GameManager.ContainsState(OurGame.PauseMenuState.Value))
                {
                    GameManager.PushState(OurGame.PauseMenuState.Value);
                    OurGame.PauseMenuState.SetPauseMenuTextAndState(false, missionGoalText);
                }
            }

            if (stuntState == StuntType.Crashed)
            {
                // Climbs by 2 per frame and wraps after 511, so one fade in and out of the flip
                // text takes 256 frames; Draw maps 0, 255 and 511 to alpha 0, 51 and 0.
                flipBlendCounter += 2;
                if (flipBlendCounter > 511)
                    flipBlendCounter = 0;
                
                // Restart on A-button
                if (input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.LeftShoulder) || 
                    input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
                {
                    // Recovery applies a large upward force and a negative torque to the body, and
                    // records the recovery for the TutorialCrash check.
                    bikeBody.ApplyForce(Vector2.UnitY * 800000.0f);
                    bikeBody.ApplyTorque(-2000000.0f);
                    crashedAndReset = true;
                }
            }
           
            else
                flipBlendCounter = Math.Max(flipBlendCounter - 15, 0);

            #endregion

            #region Dialog
            // At most one dialog starts per frame, when the bike passes its X. A dialog state
            // already in the stack is reset first, so it is not pushed twice.
            if (dialogListIndex < dialogs.Count && dialogs[dialogListIndex].position.X < bikePosition.X)
            {
                OurGame.DialogState.StartDialog(dialogs[dialogListIndex].DialogID);
                if (GameManager.ContainsState(OurGame.DialogState.Value))
                    OurGame.DialogState.ResetStateAndExit();
                GameManager.PushState(OurGame.DialogState.Value);
                dialogListIndex++;
            }
            #endregion

            #region Enemy creation
            // Spawns the next listed enemy once it is less than ENEMY_DRAW_AHEAD_DISTANCE ahead of
            // the bike; an entry already behind the bike is skipped. The index advances before the
            // switch, so a type with no case here is consumed without spawning anything.
            if (enemyListIndex < enemies.Count && enemies[enemyListIndex].position.X - bikePosition.X < Params.ENEMY_DRAW_AHEAD_DISTANCE)
            {
                if (enemies[enemyListIndex].position.X - bikePosition.X < 0)
                    enemyListIndex++;
                else
                {
                    EnemyEntity ee = enemies[enemyListIndex++];
                    switch (ee.type)
                    {
                        case EnemyType.Mine:
                            enManager.AddEnemy(EnemyType.Mine, new Vector2(ee.position.X, ee.position.Y));
                            break;
                        case EnemyType.Tank:
                            enManager.AddEnemy(EnemyType.Tank, new Vector2(ee.position.X, ee.position.Y));
                            break;
                        case EnemyType.Plane:
                            // Planes, bombers and bikes start further back by their start-behind
                            // distance plus the draw-ahead distance. Since the listed X is less
                            // than the draw-ahead distance ahead of the bike, they always appear
                            // at least their start-behind distance behind the bike; bombers are
                            // also raised by the waypoint offset.
                            enManager.AddEnemy(EnemyType.Plane, new Vector2(ee.position.X, ee.position.Y)
                                + new Vector2(-Params.PLANE_START_BEHIND_DISTANCE - Params.ENEMY_DRAW_AHEAD_DISTANCE, 0));
                            break;
                        case EnemyType.Observatory:
                            enManager.AddEnemy(EnemyType.Observatory, new Vector2(ee.position.X, ee.position.Y));
                            break;
                        case EnemyType.Bomber:
                            enManager.AddEnemy(EnemyType.Bomber, new Vector2(ee.position.X, ee.position.Y) +
                                new Vector2(-Params.PLANE_START_BEHIND_DISTANCE - Params.ENEMY_DRAW_AHEAD_DISTANCE, Params.BOMBER_WAYPOINT_OFFSET));
                            break;
                        case EnemyType.MGHelicopter:
                            enManager.AddEnemy(EnemyType.MGHelicopter, new Vector2(ee.position.X, ee.position.Y));
                            break;
                        case EnemyType.RocketHelicopter:
                            enManager.AddEnemy(EnemyType.RocketHelicopter, new Vector2(ee.position.X, ee.position.Y));
                            break;
                        case EnemyType.Bike:
                            enManager.AddEnemy(EnemyType.Bike, new Vector2(ee.position.X, ee.position.Y) +
                                new Vector2(-Params.BIKE_START_BEHIND_DISTANCE - Params.ENEMY_DRAW_AHEAD_DISTANCE, 0));
                            break;
                        case EnemyType.Warehouse:
                            enManager.AddEnemy(EnemyType.Warehouse, new Vector2(ee.position.X, ee.position.Y));
                            break;
                    }
                }
            }
            #endregion

            #region Time and mission		
            // The hurry-up cue plays once, on the frame the timer crosses 2 seconds. Example: 2.01
            // minus 0.016 gives 1.994; 1.994 + 0.016 > 2 and 1.994 < 2, so it plays, and on the
            // next frame the first test fails.
            secondsLeft -= elapsed;
            if (secondsLeft + elapsed > 2.0f && secondsLeft < 2.0f)
                audioManager.Play(sndHurryup);


            // The field is passed by ref, so HandleMissionGoals sees the position just read from
            // the driver.
            HandleMissionGoals(ref bikePosition, elapsed);


            #endregion

            #region Shooting

            if (shootingAllowed)
            {
                // Right stick aims. A squared length above 0.3, a deflection of about 0.55, counts
                // as shooting; below that the laser is hidden.
                if (input.GamePads[Moto.CurrentIndex].ThumbSticks.Right.LengthSquared() > 0.3)
                {
                    isShooting = true;
                    Vector3 aim = Vector3.Normalize(new Vector3(input.GamePads[Moto.CurrentIndex].ThumbSticks.Right, 0.0f));
                    // The arm angle follows the stick directly, measured from the positive X axis.
                    float armRotation = (float)Math.Atan2(aim.Y, aim.X);
                    driver.ArmRotation = armRotation;

                    // Muzzle
                    Vector3 outerOrigin = bikePosition + Vector3.Transform(Vector3.Up * Params.ORIGIN_OFFSET
                        + Vector3.Left * Params.ORIGIN_LEFT_OFFSET, Matrix.CreateRotationZ(bikeBody.Rotation));
                    outerOrigin += Vector3.Transform(Vector3.Right * Params.ARM_LENGTH,
                        Matrix.CreateRotationZ(armRotation)) + new Vector3(Params.ARM_OFFSET, 0.0f, 0.0f) + driver.getBikeVelocity();

                    // Lasers
                    Vector3 innerOrigin = CreateLaserVertices(outerOrigin, aim, ref laserVertices);

                    // Fire rate is limited by the cooldown, not by the stick; holding aim fires
                    // once per PLAYER_SHOOT_INTERVAL.
                    if (nextPlayerShot <= TimeSpan.Zero)
                    {
                        audioManager.Play(sndPlayershot);
                        bulletManager.AddPlayerBullet(ref innerOrigin, ref aim, playerDamage, driver.getBikeVelocity());
                        effectsManager.AddSmallMuzzleFlash(ref outerOrigin, (float)Math.Atan2(aim.Y, aim.X));
                        nextPlayerShot = TimeSpan.FromSeconds(Params.PLAYER_SHOOT_INTERVAL);
                    }
                }
                else
                {
                    isShooting = false;
                }
            }
            else
                isShooting = false;


            #endregion

            #region Moving
            // Normalizes the body angle into 0 to 2π; C# % keeps the sign, so -1.0 first stays
            // -1.0 and then becomes 2π - 1.0, about 5.28.
            float bikeRotation = (float)(bikeBody.Rotation % (Math.PI * 2));
            if (bikeRotation < 0.0f)
                bikeRotation = MathHelper.TwoPi - Math.Abs(bikeRotation) % MathHelper.TwoPi;
            if (Math.Abs(input.GamePads[Moto.CurrentIndex].ThumbSticks.Left.X) > 0.0f)
            {
                // Stick right gives negative torque. Example: stick X 0.5 becomes 0.574 after
                // PowerCurve, about -86,000 torque.
                float torque = -PowerCurve(input.GamePads[Moto.CurrentIndex].ThumbSticks.Left.X) * 1.0f * 15000.0f * 10;
                // Above 4 rad/s in either direction, torque that would add to the spin is dropped,
                // while torque against it still applies.
                if (bikeBody.AngularVelocity > 4.0f)
                {
                    if (torque > 0)
                        torque = 0;
                }
                else if (bikeBody.AngularVelocity < -4.0f && torque < 0)
                    torque = 0;
                bikeBody.ApplyTorque(torque);
            }

            #endregion

            #region Nitro

            // Refill happens every frame before any use, capped at nitroFullAmount; at 60 frames
            // per second that is 15 units per frame.
            nitroAmount = Math.Min(nitroAmount + nitroRefillRate * elapsed, nitroFullAmount);
            float throttle = input.GamePads[Moto.CurrentIndex].ThumbSticks.Left.Y;

            if (nitroAllowed && throttle > 0.4)
            {
                // Boost only while the bike faces forward, meaning a rotation below π/2 or above
                // 3π/2.
                if (bikeRotation < MathHelper.PiOver2 || bikeRotation > (MathHelper.TwoPi - MathHelper.PiOver2))
                {
                    Vector3 nitroThrottleOrigin = bikePosition;
                    nitroThrottleOrigin.Y -= 3.0f;

                    // Impulse along the bike's facing, scaled by the tank level, the frame time
                    // and the throttle, so a fuller tank pushes harder.
                    bikeBody.ApplyLinearImpulse(Vector2.Transform(Vector2.UnitX * 25.0f, Matrix.CreateRotationZ(bikeBody.Rotation))
                        * nitroAmount * elapsed * throttle);

                    // Sound and flame effects only appear above 1000 units, although the push
                    // itself applies at any level.
                    if (nitroAmount > 1000)
                    {
                        audioManager.Play(sndNitro);
                        particleManager.AddThrottleParticle(ref nitroThrottleOrigin,
                            Vector3.Down * 100);
                        particleManager.AddFireParticle(ref nitroThrottleOrigin);
                    }
                    // Drain is proportional to the tank. At full throttle and 60 frames per second
                    // each frame removes 5% of it, so boost and tank fade together instead of
                    // stopping abruptly.
                    nitroAmount -= nitroAmount * elapsed * throttle * 3;
                }
            }


            #endregion

            #region Combo Score STuff
            if (trickText.Count > 0)
            {
                // The same builder is cleared and refilled each frame as points, " x ", then trick
                // count, or left empty when nothing is pending.
                comboScoreString.Length = 0;
                Util.AppendNumber(comboScoreString, (int)comboScore);                
                comboScoreString.Append(multiplyString);
                Util.AppendNumber(comboScoreString, trickText.Count);
            }
            else
                comboScoreString.Length = 0;
            #endregion

            base.Update(gameTime);
        }

        /// <summary>
        /// Raises the stick deflection to the 0.8 power and keeps its sign, which strengthens small
        /// inputs: 0.5 gives 0.574 and 0.1 gives 0.158, while ±1 stays ±1.
        /// </summary>
        private float PowerCurve(float value)
        {
            return ((float)Math.Pow(Math.Abs(value), power)) * Math.Sign(value);
        }

        /// <summary>
        /// While Ongoing it checks death, checkpoint time, mission time, tutorial crashes, falling
        /// below the terrain and checkpoint progress, in that order; later checks can overwrite the
        /// state or text set earlier in the same frame. Once the mission is over it counts down
        /// timeUntilEndLevel and then leaves: to the pause menu after a loss, back to the campaign
        /// after a win.
        /// </summary>
        private void HandleMissionGoals(ref Vector3 bikePosition, float elapsed)
        {
            if (missionState == MissionState.Ongoing)
            {
                // Cleared every frame, so messages set below show only while their condition
                // holds; end-of-mission texts stay because this branch stops running.
                missionStateText = "";
                if (playerHealth <= 0.0f) // I am dead
                {
                    // For AlwaysWin, dying is the win. Dialog 3 is queued, EndGame switches the
                    // components off, and the dialog is pushed; the 8 second delay runs before
                    // returning to the campaign.
                    if (missionType == MissionType.AlwaysWin)
                    {
                        missionState = MissionState.Won;
                        missionStateText = "Captured!";

                        timeUntilEndLevel = TimeSpan.FromSeconds(8.0);
                        OurGame.DialogState.StartDialog(3);
                        if (GameManager.ContainsState(OurGame.DialogState.Value))
                            OurGame.DialogState.ResetStateAndExit();
                        EndGame();
                        GameManager.PushState(OurGame.DialogState.Value);
                    }
                    else
                    {
                        missionState = MissionState.Lost;
                        MissionStateText = "You are dead!";
                        timeUntilEndLevel = TimeSpan.FromSeconds(2.0);
                    }
                }
                // At zero the message appears, but the mission is lost only once the timer is
                // below -2, and then with no fade delay.
                if (secondsLeft <= 0) // Track chip time is over
                {
                    MissionStateText = "Time's up!";
                    if (secondsLeft < -2.0f)
                    {
                        missionState = MissionState.Lost;
                        timeUntilEndLevel = TimeSpan.Zero;
                    }
                }

                #region Handle Time Limit
                timeLimit -= elapsed;
                // Rebuilt only when the whole second changes. Example: 75.4 seconds gives 75 and
                // "1:15". The cast truncates toward zero, so values between 0 and -1 still read 0
                // and the loss comes when timeLimit reaches -1.
                if ((missionType == MissionType.TimeLimit && ((int)timeLimit) != timeLimitSeconds))
                {
                    timeLimitSeconds = (int)timeLimit;
                    missionInfoText = (timeLimitSeconds / 60) + ":"
                        + (timeLimitSeconds % 60).ToString("D2");
                    if (timeLimitSeconds < 0)
                    {
                        missionState = MissionState.Lost;
                        // The fail text is wrapped in place to the safe-area width before it is
                        // shown.
                        HelperFunctions.BreakString(ref missionFailText, ref adventureFont, viewport.Width);
                        MissionStateText = missionFailText;
                        timeUntilEndLevel = TimeSpan.FromSeconds(2.0);
                    }
                }
                else if ((missionType == MissionType.Pursuit && ((int)timeLimit) != timeLimitSeconds))
                {
                    timeLimitSeconds = (int)timeLimit;
                    missionInfoText = "Distance: " + bossEnemyDistance + " m";
                }

                #endregion
                #region Crash on purpose?
                if (stuntState == StuntType.Crashed)
                {
                    // In the crash and backflip tutorials, a crash where crashes are not allowed
                    // loses at once.
                    if (missionType == MissionType.TutorialCrash
                        || missionType == MissionType.TutorialBackflip)
                    {
                        if (!crashAllowed)
                        {
                            missionState = MissionState.Lost;
                            MissionStateText = "Don't crash here!";
                            timeUntilEndLevel = TimeSpan.FromSeconds(2.0);
                        }
                    }
                }
                #endregion

                // Keeps terrainHullIndex between 0 and Count - 2 so that points i and i + 1 always
                // exist; the outline needs at least two points. A large jump is caught up over
                // several frames.
                if (terrainHull[terrainHullIndex].X > bikePosition.X)
                {
                    terrainHullIndex--;
                    if (terrainHullIndex <= 0)
                        terrainHullIndex = 0;
                }
                else if (terrainHull[terrainHullIndex + 1].X < bikePosition.X)
                {
                    terrainHullIndex++;
                    if (terrainHullIndex >= terrainHull.Count - 1)
                        terrainHullIndex = terrainHull.Count - 2;
                }
                // Counts as dropped when both ends of the segment under the bike are more than 200
                // units above it; more than 1000 below ends the mission at once with no fade
                // delay.
                if (Math.Min(terrainHull[terrainHullIndex].Y, terrainHull[terrainHullIndex + 1].Y) > bikePosition.Y + 200.0f
                    && terrainHull[terrainHullIndex].X < bikePosition.X && terrainHull[terrainHullIndex + 1].X > bikePosition.X)
                {
                    MissionStateText = " Dropped! ";
                    audioManager.Play(sndDropped);
                    if (Math.Min(terrainHull[terrainHullIndex].Y, terrainHull[terrainHullIndex + 1].Y) > bikePosition.Y + 1000.0f)
                    {
                        missionState = MissionState.Lost;
                        timeUntilEndLevel = TimeSpan.Zero;
                    }
                }
                // Add new checkpoint?
                if (checkpoints[nextCheckpoint].position.X - bikePosition.X <= 0)
                {
                    // Reached last checkpoint? - Win!
                    if (nextCheckpoint >= checkpoints.Count - 1)
                    {
                        // Pending tricks are banked before the end checks, so PointLimit counts
                        // them.
                        AddComboScore();
                        CheckVictoryConditionsOnEnd();
                        if (missionState == MissionState.Won)
                            MissionStateText = "Mission accomplished!";
                        else
                        {
                            HelperFunctions.BreakString(ref missionFailText, ref adventureFont, viewport.Width);
                            MissionStateText = missionFailText;
                        }
                        timeUntilEndLevel = TimeSpan.FromSeconds(2.0);
                    }
                    else
                    {
                        // Not the last checkpoint: store a new restart point, extend the timer and
                        // heal.
                        UpdateCheckpoint(false);
                        missionStateText = "";
                    }
                }
            }
            else // Time to fade out
            {
                // Fade-out: count the delay down with the frame time.
                timeUntilEndLevel -= TimeSpan.FromSeconds(elapsed);
                if (missionState == MissionState.Lost && timeUntilEndLevel <= TimeSpan.Zero)
                {
                    // After a loss the components are switched off and the pause menu is pushed
                    // with the end-of-level flag set.
                    EndGame();
                    GameManager.PushState(OurGame.PauseMenuState.Value);
                    OurGame.PauseMenuState.SetPauseMenuTextAndState(true, missionGoalText);
                }
                else if (missionState == MissionState.Won && timeUntilEndLevel <= TimeSpan.Zero)
                {
                    // After a win the components are switched off and this state is popped so the
                    // campaign can continue.
                    EndGame();
                    // Show dialog, while loading a new level
                    if (GameManager.State == OurGame.DialogState.Value)
                        OurGame.DialogState.ResetStateAndExit();
                    // If a dialog lying beyond the last checkpoint was never reached and the
                    // campaign is in the stack, the last dialog of the list is started and its ID
                    // kept in missingDialog for GetPlayerPerformance; the dialog is pushed on top
                    // after this state is popped.
                    if (dialogListIndex < dialogs.Count
                        && dialogs[dialogListIndex].position.X > checkpoints[checkpoints.Count-1].position.X
                        && GameManager.ContainsState(OurGame.CampaignState.Value))
                    {
                        missingDialog = dialogs[dialogs.Count - 1].DialogID;
                        OurGame.DialogState.StartDialog(dialogs[dialogs.Count-1].DialogID); 
                        GameManager.PopState();
                        StateChanged(OurGame.CampaignState.Value, new EventArgs());
                        GameManager.PushState(OurGame.DialogState.Value);
                    }
                    else
                    {
                        GameManager.PopState(); // Play state
                        StateChanged(OurGame.CampaignState.Value, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Decides the result at the last checkpoint. Normal, AlwaysWin, DestroyAll, TimeLimit and
        /// EscapeBoss win just by arriving, since their losses come earlier from death or timers.
        /// MinDestroy needs at least missionParam kills, PointLimit strictly more than missionParam
        /// points, Pursuit no surviving relevant enemy, and TutorialBackflip a backflip. Other
        /// types leave the state unchanged.
        /// </summary>
        private void CheckVictoryConditionsOnEnd()
        {
            switch (missionGoal.missionType)
            {
                #region Init
                case MissionType.Normal:
                case MissionType.AlwaysWin:
                    SetMissionWon();
                    break;
                case MissionType.DestroyAll:
                    SetMissionWon();
                    break;
                case MissionType.MinDestroy:
                    if (enemiesDestroyed >= missionParam)
                        SetMissionWon();
                    else
                        missionState = MissionState.Lost;
                    break;
                case MissionType.TimeLimit:
                    SetMissionWon();
                    break;
                case MissionType.PointLimit:
                    if (score > missionParam)
                        SetMissionWon();
                    else
                        missionState = MissionState.Lost;
                    break;
                case MissionType.Pursuit: // kill enemy before end
                    if (!relevantEnemyNotKilled)
                        SetMissionWon();
                    else
                        missionState = MissionState.Lost;
                    break;
                case MissionType.EscapeBoss: // Don't die
                    SetMissionWon();
                    break;
                // TutorialCrash wins exactly when crashedAndReset matches crashAllowed: a crash
                // and recovery is required where allowed and forbidden otherwise.
                case MissionType.TutorialCrash:
                    if (crashAllowed)
                        if (crashedAndReset)
                            SetMissionWon();
                        else
                            missionState = MissionState.Lost;
                    else
                        if (crashedAndReset)
                            missionState = MissionState.Lost;
                        else
                            SetMissionWon();
                    break;
                case MissionType.TutorialBackflip:
                    if (backflipped)
                        SetMissionWon();
                    else
                        missionState = MissionState.Lost;
                    break;
                
                    #endregion
            }
        }

        /// <summary>
        /// Banks the pending tricks: the truncated combo points times the number of tricks are
        /// added to score, and records and the combo bar are updated. comboAmount grows by the
        /// banked points × comboFactor × 10 and is clamped at the cap, which sets isComboFull.
        /// </summary>
        private void AddComboScore()
        {

            int comboScoreToAdd = (int)comboScore * trickText.Count;
            // scoreDrawn starts from the old total so the HUD counts up by the banked amount,
            // which is shown beside it as comboScoreDrawn until the count-up ends.
            scoreDrawn = score;
            score += comboScoreToAdd;
            comboScoreDrawn = comboScoreToAdd;
            if (trickText.Count > longestCombo)
                longestCombo = trickText.Count;
            if (comboScoreToAdd > highestComboScore)
                highestComboScore = comboScoreToAdd;
            comboAmount += comboScoreToAdd * comboFactor * 10.0f;
            if (comboAmount >= comboFullAmount)
            {
                comboAmount = comboFullAmount;
                isComboFull = true;
                comboColor = Color.White;
            }
            comboScore = 0.0f;


            // The floating score appears only for combos of two or more; a single trick is scored
            // silently.
            if (trickText.Count >= 2)
            {
                Vector3 pos = bikePosition + Vector3.Up * 60.0f + Vector3.Left * 20;
                effectsManager.AddScore(ref pos, comboScoreToAdd);
                if (comboScoreToAdd > Params.IMPRESSIVE_SCORE_MIN)
                {
                    pos += Vector3.Up * 10.0f;
                    effectsManager.AddText(ref pos, new StringBuilder("Impressive"));
                }

            }
            trickText.Clear();
        }

        /// <summary>
        /// Drops pending tricks without scoring; Update calls it every frame while crashed. It also
        /// snaps scoreDrawn to score, ending any count-up in progress.
        /// </summary>
        private void ClearComboScore()
        {
            scoreDrawn = score;
            comboScoreDrawn = 0;
            comboScore = 0.0f;
            trickText.Clear();
        }

        /// <summary>
        /// With storeOnly false it advances to the next checkpoint, extends the timer, heals and
        /// moves the checkpoint quad before storing the snapshot. With storeOnly true, as in
        /// StartGame, it only stores the snapshot of the current state.
        /// </summary>
        private void UpdateCheckpoint(bool storeOnly)
        {
            if (!storeOnly)
            {
                nextCheckpoint++;
                if (nextCheckpoint < checkpoints.Count)
                {
                    #region Garbage Count
                    timeRemain.Add((int)secondsLeft);
                    #endregion
                    // Leftover time carries over unless it is negative. Example: with a scaled
                    // bonus of 20, 3.2 seconds left becomes 23.2, but -1.5 becomes 20.
                    secondsLeft = Math.Max(checkpoints[nextCheckpoint].time * checkpointTimeFactor,
                        secondsLeft + checkpoints[nextCheckpoint].time * checkpointTimeFactor);
                    float oldPlayerHealth = playerHealth;
                    // The heal comes from the checkpoint just passed and is capped at full health;
                    // the amount actually gained is queued as health particles.
                    playerHealth = Math.Min(playerFullHealth, playerHealth + checkpoints[nextCheckpoint - 1].health);
                    healthToDraw = (int)(playerHealth - oldPlayerHealth);
                    CreateCheckpointVertices(new Vector3(checkpoints[nextCheckpoint].position, 0.0f), 
                        ref checkpointVertices);
                    #region GarbageCount
                    lifeRemain.Add((int)playerHealth);
                    #endregion
                }
            }
            // Store position
            recentCheckpointIndex = nextCheckpoint;
            recentEnemyListIndex = enemyListIndex;
            recentDialogListIndex = dialogListIndex;
            recentPlayerHealth = playerHealth;
            recentScore = score;
            recentSecondsLeft = secondsLeft;
            recentHighestComboScore = highestComboScore;
            recentLongestCombo = longestCombo;
            recentNitroAmount = nitroAmount;
            recentIsComboFull = isComboFull;
            recentComboAmount = comboAmount;
            recentComboColor = comboColor;
            recentBikePosition = bikePosition;
            // Bike velocity and boss position are stored too, so a restart resumes the bike at its
            // speed and the boss where it was.
            recentBikeSpeed = bikeBody.LinearVelocity;
            recentBossPosition = enManager.BossPosition;

            recentEnemiesDestroyed = enemiesDestroyed ;
            recentBossEnemyDistance = bossEnemyDistance;
            recentBossEnemyHealth = bossEnemyHealth;
            recentRelevantEnemyNotKilled = relevantEnemyNotKilled;
            recentMissionInfoText = missionInfoText;
            recentMissionStatus = missionState;
            recentTimeLimit = timeLimit;
        }

        /// <summary>
        /// Per-frame HUD bookkeeping: score count-up, combo glow pulse, bar widths, the nitro
        /// sprite frame and the timer text.
        /// </summary>
        private void UpdateHUD(GameTime gameTime)
        {
            // Update score
            if (scoreDrawn < score)
            {
                // Moves 1/60 of the remaining gap per frame, at least 1, and never overshoots.
                // Example: a 600 point gap first steps by 10, then by smaller amounts as it
                // closes.
                int scoreIncrement = Math.Max(1, (score - scoreDrawn) / 60);
                scoreDrawn += scoreIncrement;
                if (scoreDrawn == score)
                    comboScoreDrawn = 0;
            }
            if (comboAmount == comboFullAmount)
            {
                // Alpha follows 100·|t mod 2 - 1|, a triangle wave from 100 down to 0 and back
                // over 2 seconds.
                comboColor.A = (byte)(100 * Math.Abs(gameTime.TotalGameTime.TotalSeconds % 2 - 1));
            }
            // Animation
            animationCounter += (float)gameTime.ElapsedGameTime.TotalSeconds * 20.0f;
            if (animationCounter > 25.0f)
                animationCounter = 1.0f;

            // Bar widths are the current fraction of the maximum times the full width, truncated
            // to whole pixels.
            int nitroBarWidthActual = (int)(nitroBarWidth * (nitroAmount / nitroFullAmount));
            healthPosition.Width = (int)(healthBarWidth * (playerHealth / playerFullHealth));
            nitroPosition.Width = nitroBarWidthActual;
            comboPosition.Width = (int)(comboBarWidth * (comboAmount / comboFullAmount));
            // Counter 1–10 uses column 0, above 10 up to 20 column 200, above 20 up to 25 column
            // 400, with rows in steps of 100. Example: 12.7 gives column 200, row (12 - 10) × 100
            // = 200.
            if (animationCounter <= 10)
            {
                nitroSourcePosition.X = 0;
                nitroSourcePosition.Y = ((int)animationCounter - 1) * 100;
            }
            else if (animationCounter <= 20)
            {
                nitroSourcePosition.X = 200;
                nitroSourcePosition.Y = ((int)animationCounter - 10) * 100;
            }
            else if (animationCounter <= 25)
            {
                nitroSourcePosition.X = 400;
                nitroSourcePosition.Y = ((int)animationCounter - 20) * 100;
            }
            // The source crop shrinks with the bar, so a partly filled bar shows the left part of
            // the frame instead of squashing it.
            nitroSourcePosition.Width = (int)(nitroBarWidthActual * nitroBarTextureRatio);
            timer.Length = 0;
                Util.AppendNumber(timer, (int)secondsLeft);
        }

        /// <summary>
        /// Builds the laser quad from the muzzle to the first ray hit. direction is expected to be
        /// a unit vector; rotated by 90° and doubled, it offsets one long edge 2 units sideways.
        /// Aiming right, (1, 0) gives an offset of (0, 2). Returns the hit point.
        /// </summary>
        private Vector3 CreateLaserVertices(Vector3 origin, Vector3 direction, ref VertexPositionNormalTangentTexture[] laserVertices)
        {
            Vector2 collisonPoint = FindCollision(new Vector2(origin.X, origin.Y), new Vector2(direction.X, direction.Y));

            // Far-Left
            Vector3 position = origin + Vector3.Transform(direction * 2.0f, Matrix.CreateRotationZ(MathHelper.PiOver2));
            Vector2 texCoord = new Vector2(0.0f, 0.0f);
            laserVertices[0] = new VertexPositionNormalTangentTexture(position, Vector3.Forward,
                Vector3.Left, texCoord);
            // Far-Right
            position = Vector3.Transform(direction * 2.0f, Matrix.CreateRotationZ(MathHelper.PiOver2))
                + new Vector3(collisonPoint, 0.0f);
            texCoord = new Vector2(1.0f, 0.0f);
            laserVertices[1] = new VertexPositionNormalTangentTexture(position, Vector3.Forward,
                Vector3.Left, texCoord);
            // Near-Right
            position = new Vector3(collisonPoint, 0.0f);
            texCoord = new Vector2(1.0f, 1.0f);
            laserVertices[2] = new VertexPositionNormalTangentTexture(position, Vector3.Forward,
                Vector3.Left, texCoord);
            // Near-Left
            position = origin;
            texCoord = new Vector2(0.0f, 1.0f);
            laserVertices[3] = new VertexPositionNormalTangentTexture(position, Vector3.Forward,
                Vector3.Left, texCoord);

            return new Vector3(collisonPoint, 0.0f);
        }

        /// <summary>
        /// Replaces the checkpoint vertices with a vertical quad 1800 units tall centered on
        /// origin. Vector3.Down × 10 rotated by 90° about Z is (10, 0, 0), so the quad runs from
        /// the checkpoint X to 10 units right of it.
        /// </summary>
        private void CreateCheckpointVertices(Vector3 origin, ref VertexPositionNormalTangentTexture[] checkPointVertices)
        {
            checkPointVertices = new VertexPositionNormalTangentTexture[4];
            // Far-Left
            Vector3 farLeft = origin;
            origin.Y += 900.0f;
            farLeft.Y -= 900.0f;
            Vector3 position = origin + Vector3.Transform(Vector3.Down * 10.0f, Matrix.CreateRotationZ(MathHelper.PiOver2));
            Vector2 texCoord = new Vector2(0.0f, 0.0f);
            checkPointVertices[0] = new VertexPositionNormalTangentTexture(position, Vector3.Forward,
                Vector3.Left, texCoord);
            // Far-Right
            position = Vector3.Transform(Vector3.Down * 10.0f, Matrix.CreateRotationZ(MathHelper.PiOver2))
                + farLeft;
            texCoord = new Vector2(1.0f, 0.0f);
            checkPointVertices[1] = new VertexPositionNormalTangentTexture(position, Vector3.Forward,
                Vector3.Left, texCoord);
            // Near-Right
            position = farLeft;
            texCoord = new Vector2(1.0f, 1.0f);
            checkPointVertices[2] = new VertexPositionNormalTangentTexture(position, Vector3.Forward,
                Vector3.Left, texCoord);
            // Near-Left
            position = origin;
            texCoord = new Vector2(0.0f, 1.0f);
            checkPointVertices[3] = new VertexPositionNormalTangentTexture(position, Vector3.Forward,
                Vector3.Left, texCoord);
        }

        /// <summary>
        /// Casts a ray of PLAYER_SHOOTING_RANGE along direction and returns the nearest hit. It
        /// lerps between the two ends by laserFraction: with no hit it stays 1 and returns the far
        /// end, and a hit at 0.25 returns the point a quarter of the way along.
        /// </summary>
        private Vector2 FindCollision(Vector2 point1, Vector2 direction)
        {
            intSecPoints.Clear();
            Vector2 point2 = point1 + (direction * Params.PLAYER_SHOOTING_RANGE);

            laserFraction = 1.0f;

            physics.RayCast(new FarseerPhysics.Dynamics.RayCastCallback(this.RayCastCallback), point1, point2);

            return (1.0f - laserFraction) * point1 + point2 * laserFraction;
        }

        /// <summary>
        /// Returning -1 makes the physics ray cast ignore this fixture and continue, so every
        /// fixture on the ray is reported and the nearest is kept here as the smallest fraction.
        /// Collectables and the player are skipped so the beam passes through them.
        /// </summary>
        public float RayCastCallback(FarseerPhysics.Dynamics.Fixture fixture, Vector2 point, Vector2 normal, float fraction)
        {
            if (fixture.UserData.type == FarseerPhysics.ObjectType.Collectable ||
                fixture.UserData.type == FarseerPhysics.ObjectType.Player
                )
                return -1.0f;

            laserFraction = Math.Min(laserFraction, fraction);

            return -1.0f;
        }
        #endregion

        #region Draw
        private void SetRenderStates()
        {
            // Additive blending with depth testing for the glowing shader quads; spriteBatch.Begin
            // sets its own states for the HUD.
            GraphicsDevice.BlendState = BlendState.Additive;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Hands the camera matrices to each child component, draws the laser only while aiming,
        /// then the checkpoint quad, then the whole HUD in one sprite batch. Sprites submitted
        /// later are drawn on top, so the bars lie under the HUD frame and the red overlay covers
        /// everything.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            this.SetRenderStates();

            driver.View = OurGame.Camera.View;
            driver.Projection = OurGame.Camera.Projection;

            levelMap.View = OurGame.Camera.View;
            levelMap.Projection = OurGame.Camera.Projection;

            enManager.View = OurGame.Camera.View;
            enManager.Projection = OurGame.Camera.Projection;

            bulletManager.View = OurGame.Camera.View;
            bulletManager.Projection = OurGame.Camera.Projection;

            particleManager.SetCamera(OurGame.Camera.View, OurGame.Camera.Projection);

            effectsManager.View = OurGame.Camera.View;
            effectsManager.Projection = OurGame.Camera.Projection;

            if (isShooting)
                DrawLaser();

            DrawCheckpoint();

            #region Score
            scoreString.Length = 0;
            Util.AppendNumber(scoreString, scoreDrawn, 9);

            motoGame.spriteBatch.Begin();

            motoGame.spriteBatch.DrawString(adventureFont, scoreString, scoreTextPosition + upperLeft, Color.Black, 0.0f,
                Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);
            motoGame.spriteBatch.DrawString(adventureFont, scoreString, scoreTextPosition + upperRight, Color.Black, 0.0f,
                Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);
            motoGame.spriteBatch.DrawString(adventureFont, scoreString, scoreTextPosition + lowerLeft, Color.Black, 0.0f,
                Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);
            motoGame.spriteBatch.DrawString(adventureFont, scoreString, scoreTextPosition + lowerRight, Color.Black, 0.0f,
                Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);
            motoGame.spriteBatch.DrawString(adventureFont, scoreString, scoreTextPosition, Color.White, 0.0f,
                Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);
            // The last banked combo is shown next to the score until the count-up reaches the
            // total.
            if (comboScoreDrawn > 0)
                motoGame.spriteBatch.DrawString(adventureFont, comboScoreDrawn.ToString(), comboScoreDrawnPosition, Color.Orange, 0.0f,
                Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);

            // Combo Score
            motoGame.spriteBatch.DrawString(adventureFont, comboScoreString, comboScoreTextPosition + upperRight, Color.Black, 0.0f, 
                Vector2.Zero, 0.35f, SpriteEffects.None, 0.0f);
            motoGame.spriteBatch.DrawString(adventureFont, comboScoreString, comboScoreTextPosition + upperLeft, Color.Black, 0.0f,
                Vector2.Zero, 0.35f, SpriteEffects.None, 0.0f);
            motoGame.spriteBatch.DrawString(adventureFont, comboScoreString, comboScoreTextPosition + lowerRight, Color.Black, 0.0f,
                Vector2.Zero, 0.35f, SpriteEffects.None, 0.0f);
            motoGame.spriteBatch.DrawString(adventureFont, comboScoreString, comboScoreTextPosition + lowerLeft, Color.Black, 0.0f,
                Vector2.Zero, 0.35f, SpriteEffects.None, 0.0f);
            motoGame.spriteBatch.DrawString(adventureFont, comboScoreString, comboScoreTextPosition, Color.Orange, 0.0f,
                Vector2.Zero, 0.35f, SpriteEffects.None, 0.0f);

            // Stunts
            for (int i = 0; i < trickText.Count; i++)
            {
                motoGame.spriteBatch.DrawString(adventureFont, trickText[trickText.Count - i - 1],
                    new Vector2(trickTextPosition.X, trickTextPosition.Y - i * adventureFont.LineSpacing * 0.3f) + upperLeft,
                    Color.Black, 0.0f, Vector2.Zero, 0.3f, SpriteEffects.None, 0.0f);
                motoGame.spriteBatch.DrawString(adventureFont, trickText[trickText.Count - i - 1],
                    new Vector2(trickTextPosition.X, trickTextPosition.Y - i * adventureFont.LineSpacing * 0.3f) + upperRight,
                    Color.Black, 0.0f, Vector2.Zero, 0.3f, SpriteEffects.None, 0.0f);
                motoGame.spriteBatch.DrawString(adventureFont, trickText[trickText.Count - i - 1],
                    new Vector2(trickTextPosition.X, trickTextPosition.Y - i * adventureFont.LineSpacing * 0.3f) + lowerLeft,
                    Color.Black, 0.0f, Vector2.Zero, 0.3f, SpriteEffects.None, 0.0f);
                motoGame.spriteBatch.DrawString(adventureFont, trickText[trickText.Count - i - 1],
                    new Vector2(trickTextPosition.X, trickTextPosition.Y - i * adventureFont.LineSpacing * 0.3f) + lowerRight,
                    Color.Black, 0.0f, Vector2.Zero, 0.3f, SpriteEffects.None, 0.0f);
                motoGame.spriteBatch.DrawString(adventureFont,
                    trickText[trickText.Count - i - 1],
                    new Vector2(trickTextPosition.X, trickTextPosition.Y - i * adventureFont.LineSpacing * 0.3f),
                    Color.Orange, 0.0f, Vector2.Zero, 0.3f, SpriteEffects.None, 0.0f);
            }


            // HUD
            motoGame.spriteBatch.Draw(healthTexture, healthPosition, Color.White);

            // Health and combo bars go before the HUD frame, so the frame is drawn over them.
            if (comboAllowed) // Following code checks for comboscore to appear
                motoGame.spriteBatch.Draw(comboTexture, comboPosition, Color.White);
            motoGame.spriteBatch.Draw(hudBackgroundTexture, hudBackgroundPosition, Color.White);
            if (comboAllowed && comboAmount == comboFullAmount)
            {
                motoGame.spriteBatch.Draw(comboOverlayTexture, comboGlowPosition, comboColor);
            }


            if (flipBlendCounter > 2)
            {
                // Triangle wave: counter 0–255 rises and 256–511 falls, scaled by 0.2 to a peak
                // alpha of 51.
                flipTextColor.A = (byte)(0.2f * (flipBlendCounter > 255 ? 511 - flipBlendCounter : flipBlendCounter));
                motoGame.spriteBatch.Draw(flipTextTexture, flipTextRectangle, flipTextColor);
            }
            if (nitroAllowed)
                motoGame.spriteBatch.Draw(nitroTexture, nitroPosition, nitroSourcePosition, Color.White);

            if (missionInfoText != "")
                motoGame.spriteBatch.DrawString(adventureFont,
                    missionInfoText,
                    missionInfoTextPosition, Color.White, 0.0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0.0f);
            // Only Pursuit missions show the boss health bar, sized by
            // ReportBossDistanceAndHealth.
            if (missionType == MissionType.Pursuit)
                motoGame.spriteBatch.Draw(healthTexture, bossHealthBarPosition, Color.White);

            motoGame.spriteBatch.DrawString(adventureFont, timer, timerTextPosition, Color.White);

            if (missionStateText.Length > 0)
            {
                // Mission state text is drawn at scale power, the same scale MissionStateText uses
                // to center it.
                motoGame.spriteBatch.DrawString(adventureFont, missionStateText, missionStateTextPosition + upperLeft, Color.Black, 0.0f,
                    Vector2.Zero, power, SpriteEffects.None, 0.0f);
                motoGame.spriteBatch.DrawString(adventureFont, missionStateText, missionStateTextPosition + upperRight, Color.Black, 0.0f,
                    Vector2.Zero, power, SpriteEffects.None, 0.0f);
                motoGame.spriteBatch.DrawString(adventureFont, missionStateText, missionStateTextPosition + lowerLeft, Color.Black, 0.0f,
                    Vector2.Zero, power, SpriteEffects.None, 0.0f);
                motoGame.spriteBatch.DrawString(adventureFont, missionStateText, missionStateTextPosition + lowerRight, Color.Black, 0.0f,
                    Vector2.Zero, power, SpriteEffects.None, 0.0f);
                motoGame.spriteBatch.DrawString(adventureFont, missionStateText, missionStateTextPosition, Color.White, 0.0f,
                    Vector2.Zero, power, SpriteEffects.None, 0.0f);
            }
            // Red pulse below a quarter of full health. Alpha is 48 - (64·h/full + 16·|2 - t mod
            // 4|). At 10% health it swings from 41.6 down to 9.6 over 4 seconds. Since 64·h/full
            // stays below 16 and the wave is at most 32, the alpha does not go below 0.
            if (playerHealth < playerFullHealth * 0.25)
            {
                blendingColor.A = (byte)(48.0f - (playerHealth / playerFullHealth * 64.0f + 16.0 * 
                    Math.Abs(2.0f - (gameTime.TotalGameTime.TotalSeconds % 4))));
                motoGame.spriteBatch.Draw(blendingTexture, fullViewport, blendingColor);
            }
            motoGame.spriteBatch.End();
            #endregion
        }

        /// <summary>
        /// Shares the normal-mapping effect and index list with DrawLaser and swaps only the color
        /// map before drawing its two triangles.
        /// </summary>
        private void DrawCheckpoint()
        {
            effect.Parameters["ColorMap"].SetValue(checkpointTexture);
            effect.Parameters["View"].SetValue(OurGame.Camera.View);
            effect.Parameters["Projection"].SetValue(OurGame.Camera.Projection);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalTangentTexture>(
                    PrimitiveType.TriangleList, checkpointVertices, 0, 4, laserIndices, 0, 2, vertexDeclaration);
            }
        }

        /// <summary>
        /// Same drawing as DrawCheckpoint but with the laser texture and the quad rebuilt this
        /// frame in Update.
        /// </summary>
        private void DrawLaser()
        {
            effect.Parameters["ColorMap"].SetValue(laserTexture_t);
            effect.Parameters["View"].SetValue(OurGame.Camera.View);
            effect.Parameters["Projection"].SetValue(OurGame.Camera.Projection);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalTangentTexture>(
                    PrimitiveType.TriangleList, laserVertices, 0, 4, laserIndices, 0, 2, vertexDeclaration);
            }
        }
        #endregion

        #region GameManag
        /// <summary>
        /// Starts the game
        /// </summary>
        public void StartGame()
        {
            // The camera starts 100 units ahead of the bike. A level must be loaded first, since
            // the first checkpoint's time sets the timer.
            motoGame.Camera.Position = new Vector3(bikePosition.X + 100, bikePosition.Y, INITIALDISTANCE);
            motoGame.Camera.bikePosition = new Vector3(bikePosition.X + 100, bikePosition.Y, INITIALDISTANCE);
            trickText = new List<string>();
            comboScoreText = string.Empty;
            audioManager.Play("motobikeStart");
            audioManager.StopPlayList();
            audioManager.StartPlayList(new string[] { "musicpulse" });
            audioManager.Stop("menumusic");

            random = new Random();
            secondsLeft = checkpoints[0].time;
            missionState = MissionState.Ongoing;
            crashedAndReset = false;
            backflipped = false;
            enemiesDestroyed = 0;
            relevantEnemyNotKilled = false;
            // Snapshots the start as checkpoint 0, so a restart before the first checkpoint
            // returns here and shows the goal text again.
            UpdateCheckpoint(true);
            nitroAmount = 0.0f;
            comboColor = Color.White;
            missingDialog = -1;
            vibrationTime = 0;

            effectsManager.AddMissionText(bikePosition + new Vector3(100, 10, 100), new StringBuilder(
                HelperFunctions.BreakString(missionGoalText, adventureFont, 1000.0f)));
        }
        private void EndGame()
        {
            // Stops vibration, switches every component off and clears enemies and bullets; both
            // end-of-level paths call it before leaving the state.
            GamePad.SetVibration((PlayerIndex)Moto.CurrentIndex, 0.0f, 0.0f);
            SwitchAllOff();
            enManager.Reset();
            bulletManager.Reset();
        }
        public void SwitchAllOff()
        {
            // Disables and hides this state and every child component.
            this.Visible = false;
            this.Enabled = false;
            levelMap.Enabled = false;
            levelMap.Visible = false;
            driver.Enabled = false;
            driver.Visible = false;
            enManager.Enabled = false;
            enManager.Visible = false;
            bulletManager.Enabled = false;
            bulletManager.Visible = false;
            particleManager.Enabled = false;
            particleManager.Visible = false;
            effectsManager.Enabled = false;
            effectsManager.Visible = false;
        }
        protected override void StateChanged(object sender, EventArgs e)
        {
            // When another state other than the dialog is current, such as the pause menu, this
            // state keeps drawing its HUD but stops updating, and the child components are hidden.
            // While playing or in a dialog everything runs.
            base.StateChanged(sender, e);

            if (GameManager.State != Value && GameManager.State != OurGame.DialogState.Value)
            {
                this.Visible = true;
                this.Enabled = false;
                levelMap.Enabled = false;
                levelMap.Visible = false;
                driver.Enabled = false;
                driver.Visible = false;
                enManager.Enabled = false;
                enManager.Visible = false;
                bulletManager.Enabled = false;
                bulletManager.Visible = false;
                particleManager.Enabled = false;
                particleManager.Visible = false;
                effectsManager.Enabled = false;
                effectsManager.Visible = false;
            }
            else
            {
                this.Visible = true;
                this.Enabled = true;
                levelMap.Enabled = true;
                levelMap.Visible = true;
                driver.Enabled = true;
                driver.Visible = true;
                enManager.Enabled = true;
                enManager.Visible = true;
                bulletManager.Enabled = true;
                bulletManager.Visible = true;
                particleManager.Enabled = true;
                particleManager.Visible = true;
                effectsManager.Enabled = true;
                effectsManager.Visible = true;
            }
        }
        #endregion

        #region PlayerEvents
        /// <summary>
        /// Adds the kill's points to the pending combo and a line to the trick list, so kills are
        /// banked with stunts when the rider next lands.
        /// </summary>
        public void ReportKillEvent(EnemyType type)
        {
            switch (type)
            {
                #region AddComboScore
                case EnemyType.Mine:
                    comboScore += Params.SCORE_MINE;
                    trickText.Add("Mine Destroyed");
                    break;
                case EnemyType.Plane:
                    comboScore += Params.SCORE_PLANE;
                    trickText.Add("Plane Destroyed");
                    break;
                case EnemyType.Tank:
                    comboScore += Params.SCORE_TANK;
                    trickText.Add("Tank Destroyed");
                    break;
                case EnemyType.Observatory:
                    comboScore += Params.SCORE_OBSERVATORY;
                    trickText.Add("Rocket tower Destroyed");
                    break;
                case EnemyType.Missile:
                    comboScore += Params.SCORE_MISSILE;
                    trickText.Add("Missile Destroyed");
                    break;
                case EnemyType.Bomber:
                    comboScore += Params.SCORE_BOMBER;
                    trickText.Add("Bomber Destroyed");
                    break;
                case EnemyType.MGHelicopter:
                    comboScore += Params.SCORE_MG_HELICOPTER;
                    trickText.Add("MG-Heli Destroyed");
                    break;
                case EnemyType.RocketHelicopter:
                    comboScore += Params.SCORE_ROCKET_HELICOPTER;
                    trickText.Add("Rocket-Heli Destroyed");
                    break;
                case EnemyType.Bike:
                    comboScore += Params.SCORE_BIKE;
                    trickText.Add("Motorbike-Trooper Destroyed");
                    break;
                #endregion
            }
            // Counts every kill report, including types with no case above.
            enemiesDestroyed++;
            if (missionType == MissionType.MinDestroy)
                missionInfoText = "Destroyed: " + enemiesDestroyed +" / " + missionParam;
        }

        /// <summary>
        /// For every mission type except EscapeBoss, an enemy getting away loses at once with the
        /// fail text and a 2 second delay.
        /// </summary>
        public void ReportFailedToKill(EnemyType enemyType)
        {
            if (missionType != MissionType.EscapeBoss)
            {
                relevantEnemyNotKilled = true;
                missionState = MissionState.Lost;
                HelperFunctions.BreakString(ref missionFailText, ref adventureFont, viewport.Width);
                MissionStateText = missionFailText;
                timeUntilEndLevel = TimeSpan.FromSeconds(2.0);
            }
           
        }

        public void ReportBossDistanceAndHealth(float distance, float health)
        {
            bossEnemyDistance = distance;
            if (health != bossEnemyHealth)
            {
                bossEnemyHealth = health;

                // Bar width is the boss's health fraction times 200 pixels for its type. Example:
                // a boss at half its full health gets a 100 pixel bar. The width is recomputed
                // only when the health changes.
                if (missionGoal.enemyType == EnemyType.BossPlane)
                    bossHealthBarPosition.Width = (int)(bossHealthBarWidth * bossEnemyHealth / Params.BOSS_PLANE_FULLHEALTH);
                else if (missionGoal.enemyType == EnemyType.BossBomber)
                    bossHealthBarPosition.Width = (int)(bossHealthBarWidth * bossEnemyHealth / Params.BOSS_BOMBER_FULLHEALTH);
                else if (missionGoal.enemyType == EnemyType.BossFortress)
                    bossHealthBarPosition.Width = (int)(bossHealthBarWidth * bossEnemyHealth / Params.BOSS_FORTRESS_FULLHEALTH);
            }

            // A dead boss wins the mission; SetMissionWon runs once, so the win music is not
            // restarted by later reports.
            if (bossEnemyHealth <= 0)
            {
                if (missionState != MissionState.Won)
                    SetMissionWon();
                MissionStateText = "Mission accomplished!";
                timeUntilEndLevel = TimeSpan.FromSeconds(2.0);
            }
            else
                relevantEnemyNotKilled = true;
        }

        /// <summary>
        /// Marks the win and restarts the playlist with the win cue followed by the level music.
        /// </summary>
        public void SetMissionWon()
        {
            missionState = MissionState.Won;
            audioManager.StopPlayList();
            audioManager.StartPlayList(new string[] { sndMissionwon, "musicpulse" });
        }

        /// <summary>
        /// Stored only; Update acts on it on the next frame.
        /// </summary>
        public void ReportStuntState(StuntType type)
        {
            stuntState = type;
        }

        public void ReportStuntEvent(StuntType type, float parameter)
        {
            switch (type)
            {
                case StuntType.Jumping:
                    // Stunt points scale with the reported amount, and the trick line shows it
                    // unrounded.
                    comboScore += Params.SCORE_PER_METER_JUMP * parameter;
                    trickText.Add("Jump: " + parameter.ToString());
                    break;
                case StuntType.Wheelie:
                    comboScore += Params.SCORE_PER_METER_WHEELIE * parameter;
                    trickText.Add("Wheelie: " + parameter.ToString());
                    break;
                case StuntType.Endo:
                    comboScore += Params.SCORE_PER_METER_ENDO * parameter;
                    trickText.Add("Endo: " + parameter.ToString());
                    break;
                case StuntType.Flip:
                    if (parameter > 0.0f)
                    {
                        // Counts whole turns after adding a fixed offset to the angle. Example: an
                        // angle of 4.0 gives (4.0 + 2.5447) / 6.2832 ≈ 1.04, one flip; any angle
                        // from about 3.74 up to about 10.03 counts as one.
                        int flips = (int)((parameter + 2.544690056897873) / (Math.PI * 2));
                        comboScore += Params.SCORE_FRONT_FLIP * flips;
                        trickText.Add("Frontflip x " + flips.ToString());
                    }
                    else
                    {
                        int flips = (int)((-parameter + 2.544690056897873) / (Math.PI * 2));
                        comboScore += Params.SCORE_BACK_FLIP * flips;
                        trickText.Add("Backflip x " + flips.ToString());
                        // Any backflip, even one counted as zero turns, satisfies
                        // TutorialBackflip.
                        backflipped = true;
                    }
                    break;
            }
        }

        public void ReportDamageTaken(int damage)
        {
            // Damage is scaled by the difficulty factor and can take health below zero; Update and
            // HandleMissionGoals react once it is at or below zero.
            playerHealth -= damage * enemyDamageFactor;
            vibrationTime = Math.Min(vibrationTime + Params.VIBRATION_TIME, Params.VIBRATION_TIME);
        }
        #endregion

        #region Misc
        public PlayerPerformance GetPlayerPerformance()
        {
            // Copies the end-of-level numbers, the mission's grade thresholds, the per-checkpoint
            // lists and the missed dialog ID.
            return new PlayerPerformance(missionState, score, highestComboScore, longestCombo, (int)secondsLeft,
                missionGoal.minScoreC, missionGoal.minScoreB, missionGoal.minScoreA, timeRemain, lifeRemain, missingDialog);
        }

        /// <summary>
        /// Property used to set the mission text, and reposition the text, so it's centered again
        /// </summary>
        private string MissionStateText
        {
            get { return missionStateText;}
            set
            {
                missionStateText = value;
                // Recenters only horizontally: half the measured width at scale power is taken
                // from the safe area's center X.
                missionStateTextPosition.X = viewport.Center.X
                        - 0.5f * adventureFont.MeasureString(missionStateText).X * power;
            }
        }

        /// <summary>
        /// Applies difficulty parameters from the settings menu.
        /// </summary>
        public void SetDifficultyParameters(float comboFactor, float playerDamage, float enemyDamageFactor, float checkpointTimeFactor,
            DifficultySetting difficulty)
        {
            // Needs the level loaded, since missionGoal supplies the per-difficulty value. A
            // TimeLimit mission gets its time from it; an EscapeBoss or Pursuit mission gets its
            // boss spawned missionParam ahead of the bike and 200 units above it.
            this.comboFactor = comboFactor;
            this.playerDamage = playerDamage;
            this.enemyDamageFactor = enemyDamageFactor;
            this.checkpointTimeFactor = checkpointTimeFactor;
            switch (difficulty)
            {
                case DifficultySetting.Easy:
                    missionParam = missionGoal.paramEasy;
                    break;
                case DifficultySetting.Medium:
                    missionParam = missionGoal.paramMedium;
                    break;
                case DifficultySetting.Hard:
                    missionParam = missionGoal.paramHard;
                    break;
            }

            if (missionGoal.missionType == MissionType.TimeLimit)
                timeLimit = missionParam;
            else if (missionType == MissionType.EscapeBoss
                || missionType == MissionType.Pursuit)
            {
                enManager.AddEnemy(missionGoal.enemyType,
                    new Vector2(bikePosition.X + missionParam, bikePosition.Y + 200.0f));
            }
        }
        #endregion
    }
}
