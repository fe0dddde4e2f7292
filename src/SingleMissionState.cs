/*
 * Runs a single mission as a small state machine driven by Update: it asks for a difficulty,
 * starts the playing state with that difficulty's parameters, then either shows the won screen or
 * returns. StartSingleMission must be called first to set the mission and the GetDifficulty step.
 * The difficulty screen is pushed on top of this state. StateChanged picks up the choice when this
 * state is current again and clears waitingForDifficulty so the Playing step can go on. The state
 * registers itself as the ISingleMissionState service when constructed.
 */
namespace Motoblast
{
    using Microsoft.Xna.Framework;
    using System;
    using XELibrary;

    public sealed class SingleMissionState : BaseGameState, ISingleMissionState, IGameState
    {
        private SceneState sceneState;
        private DifficultySetting difficulty;
        /// <summary>
        /// Points multiplier for the chosen difficulty; it is passed to the level-won screen rather
        /// than to the playing state.
        /// </summary>
        private float difficultyFactor;
        private float comboFactor;
        private float playerDamage;
        private float enemyDamageFactor;
        private float checkpointTimeFactor;
        private int currentMission;
        private bool waitingForDifficulty;
        private PlayerPerformance perf;

        public SingleMissionState(Game game) : base(game)
        {
            base.Game.Services.AddService(typeof(ISingleMissionState), this);
        }

        public override void Update(GameTime gameTime)
        {
            switch (this.sceneState)
            {
                case SceneState.GetDifficulty:
                    GameManager.PushState(OurGame.SelectDifficultyLevelState.Value);
                    this.waitingForDifficulty = true;
                    // Moving to Playing right away is harmless, because the Playing step does
                    // nothing while waitingForDifficulty is set.
                    this.sceneState = SceneState.Playing;
                    break;

                case SceneState.Playing:
                    // Runs only after StateChanged has read a difficulty. Settings must load
                    // before StartGame, because StartGame passes the loaded fields on.
                    if (!this.waitingForDifficulty)
                    {
                        this.LoadDifficultySettings();
                        this.StartGame();
                        this.sceneState = SceneState.PlayingEnded;
                    }
                    break;

                case SceneState.PlayingEnded:
                    // Reached on the next Update this state receives after StartGame. Any result
                    // other than Won pops this state with no score screen.
                    this.perf = OurGame.PlayingState.GetPlayerPerformance();
                    if (this.perf.missionState == MissionState.Won)
                    {
                        this.sceneState = SceneState.Score;
                    }
                    else
                    {
                        GameManager.PopState();
                    }
                    break;

                case SceneState.Score:
                    OurGame.LevelWonState.SetScore(this.currentMission, this.perf, this.difficulty, this.difficultyFactor);
                    Moto.RequestSave();
                    // This state is popped before LevelWonState is pushed, so the won screen takes
                    // its place on the stack.
                    GameManager.PopState();
                    GameManager.PushState(OurGame.LevelWonState.Value);
                    break;
            }
            base.Update(gameTime);
        }

        protected override void StateChanged(object sender, EventArgs e)
        {
            if ((GameManager.State == base.Value) && this.waitingForDifficulty)
            {
                // Unset means no level was chosen, so this state pops itself. Either way the flag
                // is cleared, so the choice is read only once.
                this.difficulty = OurGame.SelectDifficultyLevelState.GetDifficultyLevel();
                if (this.difficulty != DifficultySetting.Unset)
                {
                    this.sceneState = SceneState.Playing;
                }
                else
                {
                    GameManager.PopState();
                }
                this.waitingForDifficulty = false;
            }
            base.StateChanged(sender, e);
        }

        private void StartGame()
        {
            GameManager.PushState(OurGame.PlayingState.Value);
            // Parameters are set before StartGame so the run begins with this difficulty's values.
            OurGame.PlayingState.SetDifficultyParameters(this.comboFactor, this.playerDamage, this.enemyDamageFactor, this.checkpointTimeFactor, this.difficulty);
            OurGame.PlayingState.StartGame();
        }

        public void StartSingleMission(int level)
        {
            this.sceneState = SceneState.GetDifficulty;
            this.currentMission = level;
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        private void LoadDifficultySettings()
        {
            // A difficulty other than Easy, Medium or Hard leaves all five fields at their
            // previous values, or at zero if they were never set.
            switch (this.difficulty)
            {
                case DifficultySetting.Easy:
                    this.difficultyFactor = Params.POINTS_MULTIPLICATOR;
                    this.comboFactor = Params.COMBO_FACTOR;
                    this.playerDamage = Params.PLAYER_DAMAGE;
                    this.enemyDamageFactor = Params.ENEMY_DAMAGE_FACTOR;
                    this.checkpointTimeFactor = Params.CHECKPOINT_TIME_FACTOR;
                    break;

                case DifficultySetting.Medium:
                    this.difficultyFactor = Params.POINTS_MULTIPLICATOR_MEDIUM;
                    this.comboFactor = Params.COMBO_FACTOR_MEDIUM;
                    this.playerDamage = Params.PLAYER_DAMAGE_MEDIUM;
                    this.enemyDamageFactor = Params.ENEMY_DAMAGE_FACTOR_MEDIUM;
                    this.checkpointTimeFactor = Params.CHECKPOINT_TIME_FACTOR_MEDIUM;
                    break;

                case DifficultySetting.Hard:
                    this.difficultyFactor = Params.POINTS_MULTIPLICATOR_HARD;
                    this.comboFactor = Params.COMBO_FACTOR_HARD;
                    this.playerDamage = Params.PLAYER_DAMAGE_HARD;
                    this.enemyDamageFactor = Params.ENEMY_DAMAGE_FACTOR_HARD;
                    this.checkpointTimeFactor = Params.CHECKPOINT_TIME_FACTOR_HARD;
                    break;
            }
        }

        private enum SceneState
        {
            GetDifficulty,
            Playing,
            PlayingEnded,
            Score,
            Save
        }
    }
}
