/*
 * Runs a campaign as a fixed plan of 29 entries, each pairing a level file and a mission number
 * with an ordered list of scene steps. StartCampaign picks the plan entry for a mission and loads
 * the difficulty values. Each Update then acts on the current step: most steps push another screen
 * over this state and call NextState to move on. NextState walks through the steps of an entry and
 * then through the entries, and it keeps the saved mission number in line. After the last entry it
 * returns to the start menu with the credits shown.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XELibrary;
#endregion

#region Enums

/// <summary>
/// Unset matches none of the cases in LoadDifficultySettings. Starting a campaign with it leaves
/// the five difficulty values as they were, which is zero on a new instance.
/// </summary>
public enum DifficultySetting { Easy, Medium, Hard, Unset };
/// <summary>
/// Only Won is tested after play. Lost and Aborted both end the campaign by popping this state.
/// </summary>
public enum MissionState { Won, Lost, Aborted};

#endregion

namespace Motoblast
{
    #region CampaignState

    /// <summary>
    /// The Campaign state, Let's you start a Campaign mission
    /// </summary>
    public sealed class CampaignState : BaseGameState, ICampaignState
    {
        #region Scene Plan, States and Missions / and ScenePlanEntity structure

        /// <summary>
        /// PlayingEnded is never listed in the plan. Update switches to it by itself after Playing,
        /// so the step index still points at Playing while the level runs.
        /// </summary>
        enum SceneState { Briefing, Loading, Playing, PlayingEnded, Cutscene, Score, Save };

        // only for the campaign state 
        // represents a campaign state
        struct ScenePlanEntity
        {
            /// <summary>
            /// Steps run in array order. NextState moves to the next plan entry once the last step
            /// of this array is done.
            /// </summary>
            public SceneState[] sceneStates;
            /// <summary>
            /// StartGame reads this only in the Playing step, so entries made of cutscenes alone
            /// carry an empty name.
            /// </summary>
            public string levelFile;
            /// <summary>
            /// This number is passed to the briefing, loading, cutscene and score screens and
            /// matched by StartCampaign. Tutorials use -7 to -1, the intro cutscene uses 0,
            /// missions use 1 to 20 and the closing cutscenes use 21.
            /// </summary>
            public int missionIndex;

            public ScenePlanEntity(string levelFile, SceneState[] sceneStates, int missionIndex)
            {
                this.levelFile = levelFile;
                this.sceneStates = sceneStates;
                this.missionIndex = missionIndex;
            }

        }
        #endregion

        /// <summary>
        /// Usually a copy of sceneStates[currentSceneStateIndex] of the current entry, except while
        /// it is PlayingEnded.
        /// </summary>
        SceneState sceneState;
        DifficultySetting difficulty;
        /// <summary>
        /// Filled by LoadDifficultySettings. difficultyFactor goes to the score screen; the other
        /// four go to the playing state before each level.
        /// </summary>
        float difficultyFactor,comboFactor,playerDamage,enemyDamageFactor,checkpointTimeFactor;

        int currentMission = 0;
        /// <summary>
        /// The position in the plan is an entry index plus a step index into that entry's
        /// sceneStates.
        /// </summary>
        int currentScenePlanIndex;
        int currentSceneStateIndex;
        
        /// <summary>
        /// Holds the result of the last played level from PlayingEnded until the Score step hands
        /// it to the score screen.
        /// </summary>
        PlayerPerformance perf;

        /// <summary>
        /// Static, so all instances share one plan. Each constructor refills the same 29 slots
        /// through CreateScenePlan.
        /// </summary>
        static ScenePlanEntity[] scenePlan = new ScenePlanEntity[29];

        #region Constructor

        public CampaignState(Game game) : base(game)
        {
            // Registers this instance so other components can reach the campaign through
            // ICampaignState.
            game.Services.AddService(typeof(ICampaignState), this);

            CreateScenePlan();  // levelAcessPlan structure filled with levels and its behaviour
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            switch (sceneState)
            {
                #region Briefing
                case SceneState.Briefing:

                    // Each pushing step shows its screen on top of this state and advances at
                    // once, so the following step runs on a later Update.
                    GameManager.PushState(OurGame.BriefingState.Value);
                    OurGame.BriefingState.StartBriefing(currentMission);
                    NextState();
                    break;
                #endregion

                #region Loading
                case SceneState.Loading:

                    OurGame.LoadingState.ShowLoadingSplash(currentMission);
                    GameManager.PushState(OurGame.LoadingState.Value);
                    NextState();
                    break;
                #endregion

                #region Playing
                case SceneState.Playing:
                    StartGame();
                    // sceneState is set directly instead of through NextState. This keeps
                    // currentSceneStateIndex on Playing, so the NextState call after a win steps
                    // past it.
                    sceneState = SceneState.PlayingEnded;
                    break;
                #endregion

                #region PlayingEnded
                case SceneState.PlayingEnded:
                    //Get the performance number
                    perf = OurGame.PlayingState.GetPlayerPerformance();

                    // Example: entry 1 lists Loading, Playing. A won level moves the step index
                    // from 1 to 2, which ends the entry and starts entry 2 at its Loading step for
                    // tut03.xml.
                    if (perf.missionState == MissionState.Won)
                    {
                        NextState();
                    }
                    else
                    {
                        // Any other result pops this state and leaves the plan position where it
                        // was.
                        GameManager.PopState();
                    }
                    break;
                #endregion

                #region Cutscene
                case SceneState.Cutscene:
                    OurGame.CutsceneState.ShowCutscene(currentMission);
                    GameManager.PushState(OurGame.CutsceneState.Value);
                    NextState();
                    break;
                #endregion

                #region Score
                case SceneState.Score:
                    // Score follows the mission's cutscene and depends on perf being set by the
                    // PlayingEnded step before it.
                    OurGame.LevelWonState.SetScore(currentMission, perf, difficulty, difficultyFactor);
                    GameManager.PushState(OurGame.LevelWonState.Value);
                    // reset rich presence
                    SignedInGamerCollection gc = SignedInGamer.SignedInGamers;
                        // Presence is cleared only if a gamer is signed in at the current player
                        // index.
                        if (gc[(PlayerIndex)Moto.CurrentIndex] != null)
                            gc[(PlayerIndex)Moto.CurrentIndex].Presence.PresenceMode = GamerPresenceMode.None;
                    // The mission number is raised before the save request, so a save made here
                    // resumes at the next mission. NextState then reloads currentMission from the
                    // next entry, which for missions 1 to 19 is the same number.
                    currentMission++;
                    Moto.currentCampaignMission = currentMission; // for savegame
                    if (!Guide.IsTrialMode)
                    {
                        Moto.RequestSave();
                    }
                    NextState();
                    break;
                #endregion
            }
            base.Update(gameTime);
        }
        #endregion

        #region Others: NextState, Start, LoadDifficultySettings, StateChanged,LoadContent 

        /// <summary>
        /// Go to the next mission state (see scene plan)
        /// </summary>
        private void NextState()
        {
            // In trial mode the stored mission stays at 1 once currentMission passes 1. Otherwise
            // the stored mission follows currentMission.
            if (Guide.IsTrialMode && currentMission >1)
            {
                Moto.currentCampaignMission = 1; // further saves not allowed, so just save the last mission the trial user
            }                                    // you can play
            else
            {
                Moto.currentCampaignMission = currentMission; // for having a correct savegame
            }

            // Example: in a mission entry with 5 steps, the step index goes from 4 (Score) to 5,
            // which reaches the array length and moves on to the next entry.
            currentSceneStateIndex++;
            
            // finished scene state required?
            if (currentSceneStateIndex >= scenePlan[currentScenePlanIndex].sceneStates.Length)
            {
                // next mission
                currentScenePlanIndex++;
                // In trial mode, leaving entry 7 (the intro cutscene) lands on entry 10,
                // mission03.xml, instead of entry 8.
                if (Guide.IsTrialMode) // security against trial hacking != 0
                {
                    if (currentScenePlanIndex == 8)
                        currentScenePlanIndex = 10;
                }
                // Every new entry starts at its first step.
                currentSceneStateIndex = 0;

                // Past entry 28 the campaign is replaced by the start menu, with the credits
                // pushed over it, and sceneState is left unchanged.
                if (currentScenePlanIndex >= scenePlan.Length)
                {
                    GameManager.ChangeState(OurGame.StartMenuState.Value);

                    // Show credits
                    GameManager.PushState(OurGame.CreditsState.Value);
                  
                    return;
                }
                // get new mission index
                currentMission = scenePlan[currentScenePlanIndex].missionIndex;
                sceneState = scenePlan[currentScenePlanIndex].sceneStates[currentSceneStateIndex];
                return;
            }
            // there was no change of the mission, but only in the mission state
            sceneState = scenePlan[currentScenePlanIndex].sceneStates[currentSceneStateIndex];
        }

        /// <summary>
        /// Start and Init the Game
        /// </summary>
        private void StartGame()
        {
            // Level files are looked up under the Levels folder. The level is loaded and the
            // difficulty values are set before the playing state is pushed and started.
            OurGame.PlayingState.LoadLevel(@"\Levels\" + scenePlan[currentScenePlanIndex].levelFile);
            OurGame.PlayingState.SetDifficultyParameters(comboFactor, playerDamage, enemyDamageFactor,
                checkpointTimeFactor, difficulty);

            //Show the playing screen (can only be reached from this state) and let it start.
            GameManager.PushState(OurGame.PlayingState.Value);
            OurGame.PlayingState.StartGame();
        }

        /// <summary>
        /// Draw the campaign state
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        /// <summary>
        /// Start the campaign state (fire it up) from zero or a savegame
        /// </summary>
        /// <param name="mission"></param>
        /// <param name="difficulty"></param>
        public void StartCampaign(int mission, DifficultySetting difficulty)
        {
            currentMission = mission;
            // If no entry has this mission number, the plan index keeps its previous value, while
            // the step index still resets to 0.
            SetScenePlanSettings(mission);
            sceneState =  scenePlan[currentScenePlanIndex].sceneStates[currentSceneStateIndex];

            //Set the difficulty setting and its parameters
            this.difficulty = difficulty;
            // The difficulty is also stored on Moto, next to the saved mission number.
            Moto.campaignDifficulty = difficulty;
            LoadDifficultySettings();
        }

        /// <summary>
        /// Set the right index in the scene plan regarding the mission number and the right state
        /// </summary>
        /// <param name="mission"></param>
        private void SetScenePlanSettings(int mission)
        {
            // A linear search takes the first entry with the mission number. Each number appears
            // once in this plan.
            for (int i = 0; i < scenePlan.Length; i++)
            {
                if (scenePlan[i].missionIndex == mission)
                {
                    currentScenePlanIndex = i;
                    break;
                }
            }
            currentSceneStateIndex = 0; // restart
        }

        /// <summary>
        /// Loads the right challenge settings
        /// </summary>
        private void LoadDifficultySettings()
        {
            switch (difficulty)
            {
                case DifficultySetting.Easy:
                    difficultyFactor = Params.POINTS_MULTIPLICATOR; 
                    comboFactor = Params.COMBO_FACTOR; 
                    playerDamage = Params.PLAYER_DAMAGE; 
                    enemyDamageFactor = Params.ENEMY_DAMAGE_FACTOR;
                    checkpointTimeFactor = Params.CHECKPOINT_TIME_FACTOR;
                    break;
                case DifficultySetting.Medium:
                    difficultyFactor = Params.POINTS_MULTIPLICATOR_MEDIUM; 
                    comboFactor = Params.COMBO_FACTOR_MEDIUM; 
                    playerDamage = Params.PLAYER_DAMAGE_MEDIUM; 
                    enemyDamageFactor = Params.ENEMY_DAMAGE_FACTOR_MEDIUM;
                    checkpointTimeFactor = Params.CHECKPOINT_TIME_FACTOR_MEDIUM;
                    break;
                case DifficultySetting.Hard:
                    difficultyFactor = Params.POINTS_MULTIPLICATOR_HARD;
                    comboFactor = Params.COMBO_FACTOR_HARD;
                    playerDamage = Params.PLAYER_DAMAGE_HARD;
                    enemyDamageFactor = Params.ENEMY_DAMAGE_FACTOR_HARD;
                    checkpointTimeFactor = Params.CHECKPOINT_TIME_FACTOR_HARD;
                    break;
            }
        }

        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);

            // Whenever a different state becomes current, this state is marked visible again.
            if (this.GameManager.State != this.Value)
                this.Visible = true;
        }

        protected override void LoadContent()
        {
        }


        /// <summary>
        /// Setup the static settings
        /// </summary>
        void CreateScenePlan()
        {
            // Every entry gets its own array. Entries 8 to 27 all use briefing, loading, playing,
            // cutscene, score.
            SceneState[] sceneStates;

            sceneStates = new SceneState[] { SceneState.Cutscene, SceneState.Loading, SceneState.Playing };
            // Entry 0 opens with a cutscene before the first tutorial level.
            scenePlan[0] = new ScenePlanEntity("tut01.xml", sceneStates, -7);	//First level is Tutorial 01 (steering)

            sceneStates = new SceneState[] { SceneState.Loading, SceneState.Playing };
            scenePlan[1] = new ScenePlanEntity("tut02.xml", sceneStates, -6);	//Second level is Tutorial 02 (shooting)

            sceneStates = new SceneState[] { SceneState.Loading, SceneState.Playing };
            scenePlan[2] = new ScenePlanEntity("tut03.xml", sceneStates, -5);	//3rd level is Tutorial 03 (weapons)

            sceneStates = new SceneState[] { SceneState.Loading, SceneState.Playing };
            scenePlan[3] = new ScenePlanEntity("tut04.xml", sceneStates, -4);	//4th level is Tutorial 04 (enemies)

            sceneStates = new SceneState[] { SceneState.Loading, SceneState.Playing };
            scenePlan[4] = new ScenePlanEntity("tut05.xml", sceneStates, -3);	//5th level is Tutorial 05 (powerups)

            sceneStates = new SceneState[] { SceneState.Cutscene };
            // This entry and entry 7 only show a cutscene, so their empty level name is never
            // loaded.
            scenePlan[5] = new ScenePlanEntity("", sceneStates, -2);			//One cutscene in the middle

            sceneStates = new SceneState[] { SceneState.Loading, SceneState.Playing };
            scenePlan[6] = new ScenePlanEntity("mission00.xml", sceneStates, -1);	//Mission 00 (final test)

            sceneStates = new SceneState[] { SceneState.Cutscene };
            scenePlan[7] = new ScenePlanEntity("", sceneStates, 0);			//The intro cutscene

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[8] = new ScenePlanEntity("mission01.xml", sceneStates, 1);	//Mission 01-20

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[9] = new ScenePlanEntity("mission02.xml", sceneStates, 2);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[10] = new ScenePlanEntity("mission03.xml", sceneStates, 3);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[11] = new ScenePlanEntity("mission04.xml", sceneStates, 4);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[12] = new ScenePlanEntity("mission05.xml", sceneStates, 5);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[13] = new ScenePlanEntity("mission06.xml", sceneStates, 6);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[14] = new ScenePlanEntity("mission07.xml", sceneStates, 7);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[15] = new ScenePlanEntity("mission08.xml", sceneStates, 8);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[16] = new ScenePlanEntity("mission09.xml", sceneStates, 9);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[17] = new ScenePlanEntity("mission10.xml", sceneStates, 10);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[18] = new ScenePlanEntity("mission11.xml", sceneStates, 11);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[19] = new ScenePlanEntity("mission12.xml", sceneStates, 12);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[20] = new ScenePlanEntity("mission13.xml", sceneStates, 13);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[21] = new ScenePlanEntity("mission14.xml", sceneStates, 14);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[22] = new ScenePlanEntity("mission15.xml", sceneStates, 15);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[23] = new ScenePlanEntity("mission16.xml", sceneStates, 16);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[24] = new ScenePlanEntity("mission17.xml", sceneStates, 17);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[25] = new ScenePlanEntity("mission18.xml", sceneStates, 18);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[26] = new ScenePlanEntity("mission19.xml", sceneStates, 19);

            sceneStates = new SceneState[] { SceneState.Briefing, SceneState.Loading, SceneState.Playing, SceneState.Cutscene, SceneState.Score };
            scenePlan[27] = new ScenePlanEntity("mission20.xml", sceneStates, 20);

            // The last entry plays two cutscenes for mission 21. Finishing them sends NextState
            // past the end of the plan, to the menu and credits.
            sceneStates = new SceneState[] { SceneState.Cutscene, SceneState.Cutscene };
            scenePlan[28] = new ScenePlanEntity("", sceneStates, 21);			       //Cutscene Credits and Success
        }
        #endregion
    }

    #endregion
}
