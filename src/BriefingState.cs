/*
 * Plays the animated mission briefing. StartBriefing picks the goal text, the landscape picture
 * and two map points for a mission. Each Update then steps a timed state machine from Setup
 * through World, Country and MissionGoal to Done. Setup waits 750 ms and pushes the mission's
 * dialog. Each later stage lasts animTime and, in turn, shrinks a red square onto the world-map
 * point, shrinks it onto the country point, then types out the goal text. animStage goes up on
 * every transition and tells Draw how many layers to show; LoadContent must run before
 * StartBriefing, which uses the font and picture rectangles it sets.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Motoblast
{
    public interface IBriefingState : XELibrary.IGameState
    {
        /// <summary>
        /// mission is offset by 5 into missionGoals and landscapes and by one pair back into
        /// missionCoords, so mission 1 reads index 6 of the first two and elements 0 and 1 of the
        /// last.
        /// </summary>
        void StartBriefing(int mission);
    };

    public sealed class BriefingState : BaseGameState, IBriefingState
    {
        #region Members

        /// <summary>
        /// Length in milliseconds of each of the World, Country and MissionGoal stages; also the
        /// divisor that turns the time left into a 0..1 fraction.
        /// </summary>
        private const float animTime = 3000f;

        // Content
        private SpriteFont comicFont;
        private Texture2D bgTex;
        private Texture2D squareTex;
        private Texture2D world;
        private Texture2D scotlandTex;
        private Texture2D himalayaTex;
        private Texture2D siberiaTex;
        private Texture2D gearUpTex;

        // Sound
        AudioManager audioManager;

        // Helper Variables
        enum AnimState
        {
            Setup,
            World,
            Country,
            MissionGoal,
            Done
		}
		
		AnimState animState;
		/// <summary>
		/// Counts completed transitions, from 0 in Setup up to 4 at Done; Draw reveals one more
		/// layer for each value above 0, 1 and 2.
		/// </summary>
		int animStage;
		/// <summary>
		/// Counts down in milliseconds; StartBriefing sets it to 750 and every stage transition
		/// resets it to animTime.
		/// </summary>
		float animTimeLeft;
		/// <summary>
		/// Screen-pixel map points derived in StartBriefing from missionCoords; firstCoord lies on
		/// the world picture, secondCoord on the country picture.
		/// </summary>
		Vector2 firstCoord;
		Vector2 secondCoord;
		
		// Positions	
		Rectangle bgPicPosition;
		Rectangle leftPicPosition;
		Rectangle midPicPosition;
		Rectangle rightPicPosition;
		/// <summary>
		/// Drawn every frame; Update shrinks it onto firstCoord during World and onto secondCoord
		/// during Country.
		/// </summary>
		Rectangle selectRectangle;
		
		/// <summary>
		/// Only Himalaya, Scotland and Siberia landscapes set this, so any other landscape keeps
		/// the previously chosen picture.
		/// </summary>
		Texture2D midPicture;
		Texture2D rightPicture;

		int currentMission;
		
		/// <summary>
		/// Indexed by mission + 5: indices 0 to 5 hold the tutorial and Rio entries, so mission 1
		/// reads the first Himalaya goal at index 6.
		/// </summary>
		public static string[] missionGoals = {
			"Tut1",
			"Tut2",
			"Tut3",
			"Tut4",
			"Tut5",
			"", // Rio Tutorial
			// Himalaja Mission 1-5
			"Check the area for any signs of hostile forces",
			"Follow the route away from the mined area.",
			"Destroy every A10 you encounter! Use your Nitro Rocket Propulsion " +
			"(NRP) to jump higher and further!",
			"Protect the platoon close to your position! Destroy as many hostile " +
			"forces as possible!",
			"Make way for the bombers! Get off the mountain in time!",
			// Scotland Mission 6-11
			"Reach the point limit by destroying as many enemies as possible " +
			"while jumping through the air! Add flips for even more points!",
			"Cross the area and get a rough estimation of the enemies' strength! " +
			"Beware of its fortifications!",
			"Intercept the agent! Pursuit the plane and shoot it down before " +
			"the agent escapes!",
			"Get to the agent's position in time!",
			"Make your way to MRF headquarters!",
			"Meet the agent south of the mountain!",
			// Siberia Mission 12-18
			"Enable the agent to infiltrate the base. Destroy all rocket towers!",
			"Wreck chaos! Destroy as many hostile forces as possible!",
			"Reach the east entry before the gun towers are reactivated!",
			"Make your way to the production site. Try to escape hostile forces!",
			"Destroy the bomber that threatens Evelyna!",
			"Destroy all warehouses!",
			"Head for the airport! Escape Dr. Kreutzer!",
			// Position of Boss Mission 19
			"Destroy the remaining warehouses!",
			// Boss Mission 20
			"Hinder Dr. Kreutzer from escaping! Destroy his flying fortress!"
		};
		
		/// <summary>
		/// Full goal text with its header, after BreakString has run; missionGoalDrawString holds
		/// the part of it revealed so far.
		/// </summary>
		string missionGoalText;
        string missionGoalDrawString;
		/// <summary>
		/// Y is fixed in LoadContent near the bottom of the title-safe area; X is recomputed in
		/// StartBriefing to center each mission's text.
		/// </summary>
		Vector2 missionTextPosition;

		// Location of Circus, how many mission is only used for code readability
		static LandscapeType[] landscapes =
		{
		    LandscapeType.Circus,
			LandscapeType.Circus,
			LandscapeType.Circus,
			LandscapeType.Circus,
			LandscapeType.Circus,
		    // Rio Mission
		    LandscapeType.Rio,
		    // Himalaya Mission
		    LandscapeType.Himalaya,
			LandscapeType.Himalaya,
			LandscapeType.Himalaya,
			LandscapeType.Himalaya,
			LandscapeType.Himalaya,
			// Scotland Mission
			LandscapeType.Scotland,
			LandscapeType.Scotland,
			LandscapeType.Scotland,
			LandscapeType.Scotland,
			LandscapeType.Scotland,
			LandscapeType.Scotland,
			// Siberia Mission
			LandscapeType.Siberia,
			LandscapeType.Siberia,
			LandscapeType.Siberia,
			LandscapeType.Siberia,
			LandscapeType.Siberia,
			// Himalaya Mission
		    LandscapeType.Himalaya,
		    LandscapeType.Himalaya,
		    // Scotland Mission
		    LandscapeType.Scotland,
		    LandscapeType.Scotland
		};
		
		/// <summary>
		/// Pairs of 0..1 fractions of a picture's width and height: element (mission - 1) * 2 is
		/// the point on the world picture and the next one the point on the country picture.
		/// </summary>
		Vector2[] missionCoords =
		{
			// Rio Tutorial
			new Vector2(0.83f, 0.23f), new Vector2(0.45f, 0.32f),
			// Himalaya Mission 1-5
			new Vector2(0.83f, 0.23f), new Vector2(0.55f, 0.38f),
			new Vector2(0.83f, 0.23f), new Vector2(0.70f, 0.48f),
			new Vector2(0.83f, 0.23f), new Vector2(0.80f, 0.55f),
			new Vector2(0.83f, 0.23f), new Vector2(0.85f, 0.63f),
			// Scotland Mission 6-11
			new Vector2(0.49f, 0.18f), new Vector2(0.60f, 0.30f),
			new Vector2(0.49f, 0.18f), new Vector2(0.60f, 0.40f),
			new Vector2(0.49f, 0.18f), new Vector2(0.60f, 0.50f),
			new Vector2(0.49f, 0.18f), new Vector2(0.70f, 0.40f),
			new Vector2(0.49f, 0.18f), new Vector2(0.70f, 0.30f),
			new Vector2(0.49f, 0.18f), new Vector2(0.70f, 0.25f),
			// Siberia Mission 12-18
			new Vector2(0.80f, 0.10f), new Vector2(0.20f, 0.70f),
			new Vector2(0.80f, 0.10f), new Vector2(0.35f, 0.60f),
			new Vector2(0.80f, 0.10f), new Vector2(0.50f, 0.50f),
			new Vector2(0.80f, 0.10f), new Vector2(0.65f, 0.40f),
			new Vector2(0.80f, 0.10f), new Vector2(0.80f, 0.30f),
			new Vector2(0.83f, 0.23f), new Vector2(0.90f, 0.68f),
			new Vector2(0.83f, 0.23f), new Vector2(0.95f, 0.70f),
			// Himalaya Mission 19 (center)
			new Vector2(0.49f, 0.18f), new Vector2(0.70f,0.30f),
			// Siberia/Scotland Mission 20
			new Vector2(0.49f, 0.18f), new Vector2(0.70f, 0.25f)
		};
		#endregion

		/// <summary>
		/// Registers itself as the IBriefingState service so other code can reach StartBriefing;
		/// the audio manager is cast to the concrete AudioManager type.
		/// </summary>
		public BriefingState(Game game)
			: base(game)
		{
		    audioManager = (AudioManager) Game.Services.GetService(typeof(IAudioManager));
			game.Services.AddService(typeof(IBriefingState), this);
		}

		public override void Update(GameTime gameTime)
		{
			// ElapsedGameTime.Milliseconds is the whole-millisecond part of the frame time, so the
			// countdown moves in integer steps.
			animTimeLeft -= gameTime.ElapsedGameTime.Milliseconds;
			switch(animState)
			{
			case AnimState.Setup:
				if(animTimeLeft < 0)
				{
				    // The dialog id is the mission times 100, so mission 3 opens dialog 300; it is
				    // only pushed when the dialog is not already the current state.
				    if (GameManager.State.Value != OurGame.DialogState.Value)
				    {
				        OurGame.DialogState.StartDialog(currentMission*100);
				        GameManager.PushState(OurGame.DialogState.Value);
				    }
					animTimeLeft = animTime;
					animState = AnimState.World;
					animStage++;
				}
				break;
			case AnimState.World:
				if(animTimeLeft <= 0)
				{
					animTimeLeft = animTime;
					animState = AnimState.Country;
					animStage++;
				}
				else
				{
					// The square shrinks linearly from the world picture's width to 0 while
					// staying centered on firstCoord: with a width of 400 and 1500 ms left it is
					// 200 wide and its X is firstCoord.X - 100.
					selectRectangle.Width = (int)Math.Ceiling(leftPicPosition.Width * (animTimeLeft / animTime));
					selectRectangle.Height = selectRectangle.Width;
					selectRectangle.X = (int)(firstCoord.X - selectRectangle.Width/2);
					selectRectangle.Y = (int)(firstCoord.Y - selectRectangle.Height/2);
				}
				break;
			case AnimState.Country:
				if(animTimeLeft < 0)
				{
					animTimeLeft = animTime;
					animState = AnimState.MissionGoal;
					animStage++;
				}
				else
				{
					// Same shrink as in the World stage, now centered on the country point.
					selectRectangle.Width = (int)Math.Ceiling(leftPicPosition.Width * (animTimeLeft / animTime));
					selectRectangle.Height = selectRectangle.Width;
					selectRectangle.X = (int)(secondCoord.X - selectRectangle.Width/2);
					selectRectangle.Y = (int)(secondCoord.Y - selectRectangle.Height/2);
				}
				break;
			case AnimState.MissionGoal:
				if(animTimeLeft < 0)
				{
					animTimeLeft = animTime;
					animState = AnimState.Done;
					animStage++;
				}
				else
				{
					// Typewriter reveal: the character count grows with elapsed stage time, so
					// 1500 ms left of 3000 on a 120-character text shows 60; animTimeLeft is not
					// negative in this branch, so the length never exceeds the text.
					missionGoalDrawString = missionGoalText.Substring(
						0,
						(int)Math.Ceiling((animTime - animTimeLeft) / animTime * missionGoalText.Length));


                    // Past three lines only the first line, which holds the Goal header, and the
                    // last two are kept; blank lines are dropped by the split.
                    string[] lines = missionGoalDrawString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
				    if (lines.Length > 3)
				        missionGoalDrawString = lines[0] + "\n" + lines[lines.Length - 2] + "\n" + lines[lines.Length - 1];
				}
				break;
			}

		    // Skipping works in any stage: an open dialog is reset and exited first, then the
		    // state stack is popped.
		    if (Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.RightShoulder))
		    {
		        if (GameManager.State.Value == OurGame.DialogState.Value)
		        {
                    OurGame.DialogState.ResetStateAndExit();
		        }
		        GameManager.PopState();
		    }
            
            // A only closes the briefing once the animation reaches Done and while no dialog is
            // the current state.
            if (GameManager.State.Value != OurGame.DialogState.Value)
            {
                if(animState == AnimState.Done )
                {
                    if (Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
                        GameManager.PopState();
                }
            }

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
		    OurGame.spriteBatch.Begin();

			GraphicsDevice.Clear(Color.White);

			// Covers the viewport minus 50 pixels at the top and 10 at the bottom, as set up in
			// LoadContent.
			OurGame.spriteBatch.Draw(bgTex, bgPicPosition, null,Color.White);

			// Pictures are rotated -0.14 radians about their top-left corner; stage 2 adds the
			// country picture and world marker, stage 3 the gear-up picture, the country marker
			// and the goal text.
			if(animStage > 0)
			{
			    OurGame.spriteBatch.Draw(world,leftPicPosition, null,
                    Color.White,-0.14f,Vector2.Zero,SpriteEffects.None,0);	
			}
			if(animStage > 1)
			{
			    OurGame.spriteBatch.Draw(midPicture,midPicPosition,null,
                    Color.White,-0.14f,Vector2.Zero,SpriteEffects.None,0);
			    // The origin (60, 60) is in texture pixels and is the point placed on firstCoord;
			    // this marker is drawn at 0.3 scale against 0.5 for the country marker.
			    OurGame.spriteBatch.Draw(squareTex, firstCoord, null, Color.Red, 0f, new Vector2(60, 60), 0.3f, SpriteEffects.None, 0);
			}
			if(animStage > 2)
			{
			    OurGame.spriteBatch.Draw(rightPicture,rightPicPosition,null,
                    Color.White,-0.14f,Vector2.Zero,SpriteEffects.None,0);
			    OurGame.spriteBatch.Draw(squareTex, secondCoord, null, Color.Red, 0f, new Vector2(60, 60), 0.5f, SpriteEffects.None, 0);
			    // Scale 0.45 must match the factor StartBriefing uses when centering the text.
			    OurGame.spriteBatch.DrawString(comicFont, missionGoalDrawString, missionTextPosition, Color.Black, 0,
			                    Vector2.Zero, 0.45f, SpriteEffects.None, 0);
			}


			// Draw the selekt Rectangle
            OurGame.spriteBatch.Draw(squareTex, selectRectangle, Color.Red);

		    OurGame.spriteBatch.End();
			base.Draw(gameTime);
		}
		public void StartBriefing(int mission)
		{
            // Sett the correct Mission Text
            currentMission = mission;
            // The leading spaces and newline put the Goal header on its own first line, which
            // Update keeps when it trims long text.
            missionGoalText = "                                   Goal:\n" +
                missionGoals[mission + 5];

            // Runs before the measurement below so that centering and the line split in Update
            // both see the text as it will be drawn.
            HelperFunctions.BreakString(ref missionGoalText, ref comicFont, animTime);
			// Half of the measured width at scale 0.45 is subtracted from the title-safe center to
			// center the text.
			missionTextPosition.X = GraphicsDevice.Viewport.TitleSafeArea.Center.X  -
                                        (int)(comicFont.MeasureString(missionGoalText).X * 0.45f * 0.5f);

			switch(landscapes[mission + 5])
			{
			case LandscapeType.Himalaya:
				midPicture = himalayaTex;
				break;
			case LandscapeType.Scotland:
				midPicture = scotlandTex;
				break;
			case LandscapeType.Siberia:
				midPicture = siberiaTex;
				break;
			}
			rightPicture = gearUpTex;

			// Fractions become pixels: the first point is scaled onto the world picture's
			// rectangle and the second onto the country picture's, so X = 80, width 400 and 0.83
			// give 412.
			firstCoord = missionCoords[ (mission - 1) * 2];
			secondCoord = missionCoords[ (mission - 1) * 2 + 1];
			firstCoord = new Vector2( leftPicPosition.X + leftPicPosition.Width * firstCoord.X,
				leftPicPosition.Y + leftPicPosition.Height * firstCoord.Y);
			secondCoord = new Vector2( midPicPosition.X + midPicPosition.Width * secondCoord.X,
				midPicPosition.Y + midPicPosition.Height * secondCoord.Y);
			
			// Setup waits 750 ms before the first stage, and animStage 0 hides every picture until
			// then.
			animTimeLeft = 750f;
			animStage = 0;
			animState = AnimState.Setup;

            // Cleared so the previous mission's text does not show in the first frame of the
            // MissionGoal stage, before Update has filled it.
            missionGoalDrawString = "";
		}
		#region Loading & Unloading
		protected override void LoadContent()
		{
			var titleSafeRectangle = GraphicsDevice.Viewport.TitleSafeArea;
			bgTex = Content.Load<Texture2D>(@"Textures\briefingScreen");
			squareTex = Content.Load<Texture2D>(@"Textures\select");
			world = Content.Load<Texture2D>(@"Textures\world");
			scotlandTex = Content.Load<Texture2D>(@"Textures\scotland");
			himalayaTex = Content.Load<Texture2D>(@"Textures\himalaya");
			siberiaTex = Content.Load<Texture2D>(@"Textures\siberia");
			gearUpTex = Content.Load<Texture2D>(@"Textures\briefingGearUp");
			comicFont = Content.Load<SpriteFont>(@"Fonts\ComicLarge");

			// Horizontal step between picture left edges; each picture also sits 52 to 56 pixels
			// higher than the one before, forming a staircase.
			const int pictureMargin = 386;
			// Each picture is a square a little under a third of the title-safe width, so 1152
			// pixels give 381.
			int pictureWidth = (int)(titleSafeRectangle.Width / 3.02f);

			int pictureHeight = pictureWidth;

			bgPicPosition = GraphicsDevice.Viewport.Bounds;
			bgPicPosition.Y += 50;
			bgPicPosition.Height -= 60; // Hoehe unten verkuerzen

			leftPicPosition.X = 80;
			leftPicPosition.Y = 250;
			leftPicPosition.Width = pictureWidth;
			leftPicPosition.Height = pictureHeight;

			midPicPosition.X = leftPicPosition.X + pictureMargin;
			midPicPosition.Y = leftPicPosition.Y - 56;
			midPicPosition.Width = pictureWidth;
			midPicPosition.Height = pictureHeight;

			rightPicPosition.X = leftPicPosition.X + pictureMargin * 2;
			rightPicPosition.Y = leftPicPosition.Y - 108;
			rightPicPosition.Width = pictureWidth;
			rightPicPosition.Height = pictureHeight;

			missionTextPosition.X =  titleSafeRectangle.Center.X;
			// The text sits 1.4 line spacings above the title-safe bottom; the X set here is
			// replaced by StartBriefing.
			missionTextPosition.Y = titleSafeRectangle.Bottom - (comicFont.LineSpacing*1.4f);
		}
        #endregion

        /// <summary>
        /// Keeps the briefing enabled and visible when the dialog becomes the current state, so its
        /// timers keep running while the dialog it pushed is shown.
        /// </summary>
        protected override void StateChanged(object sender, EventArgs e)
        {
            if (GameManager.State == OurGame.DialogState.Value)
            {
                Enabled = true;
                Visible = true;
            }
        }
    }
}
