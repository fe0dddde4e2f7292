/*
 * Offers one menu entry per slot in Moto.missionScores. A mission can be played once the campaign
 * has passed it or it holds a score above zero. Pressing A on a locked entry plays an error sound.
 * On an unlocked entry it loads that mission's level file, pushes the single-mission state and
 * starts it with the mission number. StateChanged rebuilds the explanations from the stored
 * scores, and Update greys out locked entries.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Motoblast
{
    /// <summary>
    /// Lists the 20 missions; those won during the campaign can be played as single missions.
    /// </summary>
    public sealed class MissionSelectState : MenuState, IMissionSelectState
    {
        public MissionSelectState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IMissionSelectState), this);
            this.menuTitle = "Mission Select";
            this.characterUsed = 3;

            entries = new string[Moto.missionScores.Length];
            explanations = new string[entries.Length];
            entryColors = new Color[entries.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = "Mission " + (i + 1);
                explanations[i] = "";
                entryColors[i] = Color.White;
            }
        }

        /// <summary>
        /// A mission is unlocked once the campaign has gone past it or it has a score.
        /// </summary>
        private static bool IsUnlocked(int mission)
        {
            // mission is 1-based. With currentCampaignMission 4, missions 1 to 3 are unlocked, and
            // mission 5 only if slot 4 holds a score above zero.
            return mission < Moto.currentCampaignMission || Moto.missionScores[mission - 1] > 0;
        }

        public override void Update(GameTime gameTime)
        {
            if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
            {
                int mission = selected + 1;
                if (!IsUnlocked(mission))
                {
                    audioManager.Play("uierror");
                }
                else
                {
                    audioManager.Play("menuenter");
                    // The number is padded to two digits, so mission 7 loads
                    // \Levels\mission07.xml.
                    OurGame.PlayingState.LoadLevel("\\Levels\\mission" + mission.ToString("00") + ".xml");
                    GameManager.PushState(OurGame.SingleMissionState.Value);
                    OurGame.SingleMissionState.StartSingleMission(mission);
                }
            }
            else if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.Back) || ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.B))
            {
                audioManager.Play("menuleave");
                GameManager.PopState();
            }
            // The selected entry is skipped. This loop only ever turns entries gray, never back to
            // white.
            for (int i = 0; i < entries.Length; i++)
                if (i != selected && !IsUnlocked(i + 1))
                    entryColors[i] = Color.Gray;
            base.Update(gameTime);
        }

        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);
            // Runs on each state change, so scores and ratings stored since the menu was built
            // appear. Locked missions show the unlock hint instead.
            for (int i = 0; i < explanations.Length; i++)
                explanations[i] = IsUnlocked(i + 1)
                    ? "Best score: " + Moto.missionScores[i] + "   Rating: " + Moto.missionRatings[i]
                    : "Play this mission in the campaign to unlock it.";
        }

        protected override void LoadContent()
        {
            menuBg = Content.Load<Texture2D>("Textures\\mainbg");
            base.LoadContent();
        }
    }
}
