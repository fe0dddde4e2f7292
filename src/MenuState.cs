using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using XELibrary;

namespace Motoblast {
	/// <summary>
	/// Base class for menu game states: draws the title, the menu entries with shadows,
	/// an explanation of the selected entry and an optional character picture.
	/// </summary>
	public abstract class MenuState : BaseGameState {
		#region Fields

		// selected is protected, so that derived classes might override it to default to a higher value
		protected int selected = 1;

		protected SpriteFont adventureFont;
		private SpriteFont comicFont;
		protected BasicEffect basicEffect;

		private DrawingState state;

		
		
		

		// menu entries text and menu section title
		protected string menuTitle = "";
		protected string[] entries = { "" };
		
		// explanations shown according to the selected entry
		protected string[] explanations = { "" };

		
		
		
		// positions of text elements
		private Vector2 headerTextPos;
		protected Vector2 posMenuEntries;
		protected Vector2 lineSpacing;

		// Positions of pictures
		private Rectangle bgPicPos, bgExplanationPos;
		protected Rectangle characterSource, characterPos;

		// position, where the explanation will be rendered
		private Vector2 explanationTextPos;
		private Texture2D texture;
		protected Texture2D menuBg;
		protected Texture2D characterPicture;
		private Texture2D titleBg;

		// positions where the pictures are drawn
		// set in Update and used in Draw for sliding animation
		protected Rectangle bgPicDrawOffset, characterDrawOffset;
		protected Vector2 menuEntriesDrawOffset;

		protected Microsoft.Xna.Framework.Color[] entryColors = { Microsoft.Xna.Framework.Color.White };

		Rectangle posHeader = Rectangle.Empty;
		
		// index of the character picture to show, -1 for none
		protected int characterUsed = -1;

		// used for sometimes necessary resizing of fonts
		protected float fontSize = 1.0f;

		// offsets for the shadow drawn behind each menu entry text
		Vector2 upperLeft = new Vector2(-1, -1),
			lowerLeft = new Vector2(-1, 1),
			upperRight = new Vector2(1, -1),
			lowerRight = new Vector2(1, 1);

		protected AudioManager audioManager;
		#endregion

		#region Initialization

		public MenuState(Game game)
			: base(game) {
			
			// The IAudioManager service must be registered before any menu is constructed, and it
			// must be an AudioManager.
			audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
		}

		#endregion

		#region Update and Draw

		public override void Update(GameTime gameTime) {
			// handle menu navigation with the directional pad or the left thumbstick
			if (
				ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.DPadUp) ||
				ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.LeftThumbstickUp)) {

				changeSelected(-1);
			}
			else if (
				ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.DPadDown) ||
				ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.LeftThumbstickDown)) {

					changeSelected(1);
			}

			// move pictures
			bgPicDrawOffset.X = bgPicPos.X;
			bgPicDrawOffset.Width = bgPicPos.Width;
			bgPicDrawOffset.Height = bgPicPos.Height;
			characterDrawOffset.Y = characterPos.Y;
			characterDrawOffset.Width = characterPos.Width;
			characterDrawOffset.Height = characterPos.Height;

			// Each update slides elements 50 pixels toward their rest positions. The entries start
			// at -1000 and reach 0 after 20 updates; the character starts at 1000 and reaches 700
			// after 6.
			if (menuEntriesDrawOffset.X < 0) {
				menuEntriesDrawOffset += Vector2.UnitX * 50;
			}
			if (bgPicDrawOffset.Y < bgPicPos.Y) {
				bgPicDrawOffset.Y += 50;
			}
			if (characterDrawOffset.X > characterPos.X) {
				characterDrawOffset.X -= 50;
			}

			// stop controller rumble
			GamePad.SetVibration((PlayerIndex)Moto.CurrentIndex, 0, 0);

			base.Update(gameTime);
		}

		/// <summary>
		/// Changes the selection between the menu entries
		/// </summary>
		/// <param name="change">by how much move the current selection</param>
		private void changeSelected(int change) {
			// reset color of currently selected entry
			entryColors[selected] = Color.White;

			// The selection is clamped to 0..entries.Length - 1, and entryColors must be at least
			// that long. The sound plays even when the clamp leaves the selection unchanged.
			selected += change;
			
			// check if changed selection is okay
			if (change > 0) {
				if (selected >= entries.Length) {
					selected = entries.Length - 1;
				}
			}
			else {
				if (selected < 0) {
					selected = 0;
				}
			}

			// highlight new selection
			entryColors[selected] = Color.Yellow;
			audioManager.Play("menuchoose");
		}



		public override void Draw(GameTime gameTime) {
			OurGame.spriteBatch.Begin();
			// draw background
			OurGame.spriteBatch.Draw(menuBg, bgPicDrawOffset, Color.White);
			OurGame.spriteBatch.Draw(texture, bgExplanationPos, Color.White);
			OurGame.spriteBatch.Draw(titleBg, posHeader, Color.White);

			// if a character should be pictured, it does it here
			if (characterUsed != -1) {
				OurGame.spriteBatch.Draw(characterPicture, characterDrawOffset, characterSource, Color.White);
			}

			// draw title
			OurGame.spriteBatch.DrawString(comicFont, menuTitle, headerTextPos, Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

			// draw entries with shadows to improve readability
			if (entries.Length < 10) {
				for (int i = 0; i < entries.Length; i++) {
					// Four black copies, each offset one pixel diagonally, are drawn first. The
					// colored text drawn last then sits on top of its shadow.
					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset) + upperLeft,
						Color.Black, -0.1f, Vector2.Zero, fontSize, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset) + upperRight,
						Color.Black, -0.1f, Vector2.Zero, fontSize, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset) + lowerLeft,
						Color.Black, -0.1f, Vector2.Zero, fontSize, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset) + lowerRight,
						Color.Black, -0.1f, Vector2.Zero, fontSize, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset),
						entryColors[i], -0.1f, Vector2.Zero, fontSize, SpriteEffects.None, 0);
				}
			}
			else { // we have to display two columns
				for (int i = 0; i < 11 && i < entries.Length; i++) {
					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset) + upperLeft,
						Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset) + upperRight,
						Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset) + lowerLeft,
						Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset) + lowerRight,
						Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * i + menuEntriesDrawOffset),
						entryColors[i], 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
				}

				// The second column starts to the right by 1.2 times the unscaled width of the
				// first entry.
				Vector2 second = new Vector2(adventureFont.MeasureString(entries[0]).X * 1.2f, 0);

				for (int i = 11; i < entries.Length; i++) {
					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * (i - 11) + second + menuEntriesDrawOffset) + upperLeft,
						Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * (i - 11) + second + menuEntriesDrawOffset) + upperRight,
						Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * (i - 11) + second + menuEntriesDrawOffset) + lowerLeft,
						Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * (i - 11) + second + menuEntriesDrawOffset) + lowerRight,
						Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

					OurGame.spriteBatch.DrawString(adventureFont, entries[i], posMenuEntries + (lineSpacing * (i - 11) + second + menuEntriesDrawOffset),
						entryColors[i], 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
				}
			}

			// explanations needs an entry for every selectable index.
			OurGame.spriteBatch.DrawString(comicFont, explanations[selected], explanationTextPos, Color.Black, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
			OurGame.spriteBatch.End();

			base.Draw(gameTime);
		}

		#endregion

		#region Loading and StateChanged

		protected override void StateChanged(object sender, EventArgs e) {
			base.StateChanged(sender, e);
			// Each activation selects the first entry and highlights it, which overrides the
			// initial value of selected.
			selected = 0;

			// reset to default color
			entryColors[0] = Color.Yellow;
			for (int i = 1; i < entryColors.Length; i++) {
				entryColors[i] = Color.White;
			}

			// start menu music and pause game music when this menu becomes active
			if (GameManager.State == Value && !audioManager.IsPlaying("menumusic")) {
				audioManager.Play("menumusic");
				audioManager.PauseCategory("Music");
			}

			// prepare sliding animation
			bgPicDrawOffset = new Rectangle(0, -200, bgPicPos.Width, bgPicPos.Height);
			characterDrawOffset = new Rectangle(1000, 0, characterPos.Width, characterPos.Height);
			menuEntriesDrawOffset = new Vector2(-1000, 0);
		}

		protected override void LoadContent() {
			adventureFont = Content.Load<SpriteFont>("Fonts\\Adventure");
			comicFont = Content.Load<SpriteFont>("Fonts\\ComicLarge");

			texture = Content.Load<Texture2D>("Textures\\menubg");
			titleBg = Content.Load<Texture2D>("Textures\\titlebg");
			characterPicture = Content.Load<Texture2D>("Textures\\menucharacters");

			bgPicPos = GraphicsDevice.Viewport.Bounds;

			bgExplanationPos = GraphicsDevice.Viewport.TitleSafeArea;

			// The header box is one "i" wider than the title and 1.3 lines high. The title is
			// drawn half an "i" in and a quarter line down. menuTitle must be set before
			// LoadContent.
			posHeader = new Rectangle(GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Top,
				(int)(comicFont.MeasureString(menuTitle).X + comicFont.MeasureString("i").X), (int)(comicFont.LineSpacing * 1.3f));

			posMenuEntries = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + 5, GraphicsDevice.Viewport.TitleSafeArea.Top + adventureFont.LineSpacing * 2);
			if (entries.Length < 10) {
				lineSpacing = new Vector2(0, adventureFont.LineSpacing);
			}
			else {
				lineSpacing = new Vector2(0, adventureFont.LineSpacing * 0.6f);
			}

			explanationTextPos = new Vector2(
				GraphicsDevice.Viewport.TitleSafeArea.Center.X + 10,
				(int)(GraphicsDevice.Viewport.TitleSafeArea.Bottom - 1.05f * comicFont.LineSpacing));

			for (int i = 0; i < explanations.Length; i++) {
				HelperFunctions.BreakString(ref explanations[i], ref comicFont, 1300);
				
				// keep only the first two lines
				if (explanations[i].Split(new string[] { "\n" }, StringSplitOptions.None).Length > 2) {
					string[] res = explanations[i].Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
					explanations[i] = res[0] + "\n" + res[1].Substring(0, Math.Max(0, res[1].Length - 3)) + "...";
				}
			}

			headerTextPos = new Vector2(posHeader.X + comicFont.MeasureString("i").X * 0.5f,
				posHeader.Y + comicFont.LineSpacing * 0.25f);

			basicEffect = new BasicEffect(GraphicsDevice) {
				TextureEnabled = true,
				VertexColorEnabled = true,
			};
			// menucharacters holds four 1024x1024 quadrants, taken clockwise from the top left: 0
			// top left, 1 top right, 2 bottom right, 3 bottom left. characterUsed must be set
			// before LoadContent, and other values leave characterSource unset.
			switch (characterUsed) {
				
				
					// charactersource is the part of picture to be shown
				case 0:
					characterSource = new Rectangle(0, 0, 1024, 1024);
					break;
				case 1:
					characterSource = new Rectangle(1024, 0, 1024, 1024);
					break;
				case 2:
					characterSource = new Rectangle(1024, 1024, 1024, 1024);
					break;
				case 3:
					characterSource = new Rectangle(0, 1024, 1024, 1024);
					break;
				case -1:
					break;
			}

			characterPos = new Rectangle(
				700, 70, 512, 512);
			
		}

		#endregion
	}
}
