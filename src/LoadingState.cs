/*
 * Shows a mission briefing screen: a background, the mission's goal and gameplay hint, and an
 * animated loading prompt that turns into a press-A prompt once a countdown ends. The constructor
 * registers the instance as the ILoadingState service, so other code calls ShowLoadingSplash to
 * pick the mission text and reset the countdown before the state is shown. Update runs the
 * countdown and pops the state from GameManager when A is pressed after it expires. Draw renders
 * the text fields that ShowLoadingSplash and Update fill in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Text;

namespace Motoblast
{
    public sealed class LoadingState : BaseGameState, ILoadingState
    {
        private Texture2D texture;
        private SpriteFont comicFont;

        StringBuilder loadingDrawText = new StringBuilder("");
        string loadingText = "Loading...";


        int currentMission;
        Vector2 goalPosition;
        Vector2 loadingPosition;
        Vector2 hintsPosition;

        /// <summary>
        /// The goals and the hints below are parallel 26-entry tables indexed by the same
        /// currentMission value, so an entry's position must stay aligned between them.
        /// </summary>
        public static string[] missionGoals= new string[] { 
            "Accelerate\nyour bike!",
            "Jump \nand land!",
            "Land\nupside down!",
            "Perform\na backflip!",
            "Shoot\nall mines",
            "",
            "Check\nthe area!",
            "Follow\nthe route!",
            "Destroy\nevery A10!",
            "Protect\nthe platoon!",
            "Get off \nthe mountain!",
            "Reach the \npoint limit!",
            "Cross \nthe area!",
            "Intercept \nthe agent!",
            "Catch \nthe agent!",
            "Get to \nMRF headquarters!",
            "Meet \nthe agent!",
            "Destroy all \nrocket towers!",
            "Wreck \nchaos!",
            "Reach the \neast entry!",
            "Reach the \nproduction site!",
            "Destroy \nthe bomber!",
            "Destroy \nall warehouses!",
            "Escape \nDr. Kreutzer",
            "Destroy \nthe warehouses!",
            "Destroy \nKreutzer's fortress!"

        };

        string missionGoalText ="";
        string missionHintText = "";
        
        /// <summary>
        /// Seconds left before the prompt switches to Press A; it is set in ShowLoadingSplash and
        /// decreased in Update.
        /// </summary>
        float timeUntilLoadingDone;
        float missionGoalTextSize;
        public static string[] missionHints = new string[]
        {
            "- Accelerate by pressing right trigger\n- Pressing left trigger slows the bike down",
            "- Pushing left thumbstick to the left and right turns the bike during jumps",
            "- If you land upside down you can either press left shoulder button or \"A\" to reset the bike",
            "- Always try to land upright with the rear wheel touching the ground first",
            "- Julie shoots in the direction the right thumbstick is pointing",
            "",
            "- Always try to land upright with the rear wheel touching the ground first",
            "- If enemies are around keep on shooting in the direction you are driving",
            "- Use your Nitro Rocket Propulsion (NRP) by pressing left thumbstick up to jump higher and further and avoid rough terrain!\n- NRP works best in air!",
            "- Destroy as many units as possible\n- Nitro is most effective during jumps or if your speed is far below your top speed",
            "- Use your nitro during jumps to save precious time",
            "- Destroy as many enemies as possible while jumping to create combos! \n- If the combo bar flashes yellow, press 'X' to heal",
            "- Perform flips or backflips during jumps to significantly increase combo scores",
            "- Pursuit the plane and shoot it down before the agent escapes!",
            "- During jumps turn the bike to a 45 degree angle and then use nitro to jump much further",
            "- Key to surviving is maintaining a high speed. Shoot ground units first",
            "- Perform flips or backflips during jumps to significantly increase combo scores",
            "- During jumps turn the bike to a 45 degree angle and then use nitro to jump much further",
            "- Key to surviving is maintaining a high speed. Shoot ground units first",
            "- Always try to shoot bombers before they get ahead of you",
            "- Helicopters inflict massive damage. Take them down as soon as you spot them",
            "- Nitro is most effective during jumps or if your speed is far below your top speed",
            "- Helicopters inflict massive damage. Take them down as soon as you spot them",
            "- Key to surviving is maintaining a high speed. Shoot ground units first",
            "- If enemies are around keep on shooting in the direction you are driving",
            "- Get him!"
        };

        public LoadingState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(ILoadingState), this);
        }
        
        public override void Draw(GameTime gameTime)
        {
            OurGame.spriteBatch.Begin();
            OurGame.spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            OurGame.spriteBatch.DrawString(comicFont, loadingDrawText, loadingPosition, Color.Black);
            // The goal is drawn rotated by -0.15 radians and scaled by missionGoalTextSize, while
            // the hint uses a fixed 0.6 scale.
            OurGame.spriteBatch.DrawString(comicFont, missionGoalText, goalPosition, Color.Black, -0.15f, Vector2.Zero,missionGoalTextSize,SpriteEffects.None,0);
            OurGame.spriteBatch.DrawString(comicFont, missionHintText, hintsPosition, Color.Black,0,Vector2.Zero,0.6f,SpriteEffects.None,0);
            OurGame.spriteBatch.End();

            base.Draw(gameTime);
        }
        

        public override void Update(GameTime gameTime)
        {
            // Elapsed seconds are subtracted on each update, so the prompt changes after
            // Params.FAKE_LOADING_TIME seconds of game time.
            timeUntilLoadingDone -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if(timeUntilLoadingDone > 0)
            {
                // Setting Length to 0 clears the reused builder before the text is rebuilt each
                // frame.
                loadingDrawText.Length = 0;
                loadingDrawText.AppendLine(loadingText);
                // AppendLine puts the line break after the three dots at indices 7 to 9, so
                // removing some of them cycles the dot count once per second: seconds divisible by
                // 3 show no dots, remainder 1 shows one dot, and remainder 2 shows two.
                switch (gameTime.TotalGameTime.Seconds % 3)
                {
                    case 0:
                        loadingDrawText.Remove(7, 3);
                        break;
                    case 1:
                        loadingDrawText.Remove(8, 2);
                        break;
                    case 2:
                        loadingDrawText.Remove(9, 1);
                        break;
                }
            }
            else
            {
                loadingDrawText.Length = 0;
                loadingDrawText.AppendLine("Press A");
                // The state leaves only on an A press after the countdown has run out.
                if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
                    GameManager.PopState();
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Shows the loading splash with the goal and the hint of the given mission.
        /// Negative mission numbers are mapped differently from the others.
        /// </summary>
        /// <param name="mission"></param>
        public void ShowLoadingSplash(int mission)
        {
            // Negative missions from -7 to -1 map to entries 0 to 6, and others from 0 to 20 map
            // to entries 5 to 25. Values outside these ranges index past the 26-entry tables and
            // throw.
            if (mission < 0)
                this.currentMission = mission + 7;
            else
                this.currentMission = mission + 5;
            this.timeUntilLoadingDone = Params.FAKE_LOADING_TIME;
            // Longer goals are drawn smaller: the 21-character first goal gives 0.9 - 21 * 0.01 =
            // 0.69.
            missionGoalTextSize = 0.9f - missionGoals[currentMission].Length * 0.01f;
            missionGoalText = missionGoals[currentMission];
            // The font is loaded here if it is still null, so the method works even if LoadContent
            // has not yet set it.
            if (comicFont == null)
                comicFont = Content.Load<SpriteFont>("Fonts\\ComicLarge");
            missionHintText = missionHints[currentMission];
            // The hint and font are passed by reference with a 900 width, so the hint drawn is
            // whatever BreakString leaves in missionHintText.
            HelperFunctions.BreakString(ref missionHintText, ref comicFont, 900.0f);
            
        }

        protected override void LoadContent()
        {
            this.texture = Content.Load<Texture2D>("Textures\\loadingScreen");
            comicFont = Content.Load<SpriteFont>("Fonts\\ComicLarge");
            // The goal sits 20 pixels below the top-left of the title-safe area, while the hint
            // and loading prompt use fixed screen coordinates.
            this.goalPosition = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Top + 20);
            this.hintsPosition = new Vector2(140 , 260);
            this.loadingPosition = new Vector2(850,610);
        }
        
    }
}
