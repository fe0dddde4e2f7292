/*
 * Options menu screen built on MenuState: it adjusts four volume settings and toggles subtitles,
 * storing values in static Moto fields and passing volumes to AudioManager categories. Update
 * reads the held stick or d-pad each frame, clamps volumes to 0..100 and mirrors each value as
 * text in currentSettings. Draw renders that text beside the matching entry on top of the base
 * menu. StateChanged refreshes the text from the Moto fields when this state becomes active, then
 * lets the base reset the selection and slide-in animation.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using XELibrary;

namespace Motoblast {
	/// <summary>
	/// Displays global options.
	/// </summary>
	public sealed class OptionsMenuState : MenuState, IOptionsMenuState {
		// throttles toggling the subtitle setting while left or right is held
		float restTime = 0;

		// this shadows entries var to show current settings for each setting
		private string[] currentSettings = {"100", "100", "100", "100", "ON"};
		/// <summary>
		/// These values index entries, explanations and currentSettings alike, so the three arrays
		/// must keep this order; Back has no slot in the five-element currentSettings, so no value
		/// is drawn beside it.
		/// </summary>
		private enum EntrySelect { Effect = 0, GameMusic = 1, Dialog = 2, MenuMusic = 3, Subtitles = 4, Back = 5 };
		#region Initialization
		public OptionsMenuState(Game game)
			: base(game) {
			game.Services.AddService(typeof(IOptionsMenuState), this);

			// initialize menu entry texts
			menuTitle = "Options";
			// 3 makes MenuState.LoadContent pick the quadrant at (0, 1024) of the character
			// texture.
			characterUsed = 3;
			entries = new string[] { "Effect Volume", "Game Music Volume", "Dialog Volume", "Menu Music Volume", "Subtitles", "Back to Main menu" };
			explanations = new string[]{
				"Adjust the loudness of shots, explosions, crashes...",
				"Adjust the loudness of music played in-game",
				"Adjust the volume of spoken dialogs",
				"Adjust the loudness of music played in menus",
				"Turn subtitles on or off",
				"Save settings and return to Main menu",
			};

			// Sized to entries so that changeSelected and the base Draw can index a color for
			// every entry.
			entryColors = new Color[entries.Length];
			for (int i = 0; i < entryColors.Length; i++) {
				entryColors[i] = Color.White;
			}

			// smaller font size to accomodate option texts on next lines
			fontSize = 0.8f;
		}
		#endregion

		#region Update and Draw
		public override void Update(GameTime gameTime) {
			// process move inputs and exit state inputs
			if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A)) {
				switch (selected) {
					case (int)EntrySelect.Subtitles:
						// toggle subtitle setting
						Moto.showSubtitles = !Moto.showSubtitles;
						currentSettings[(int)EntrySelect.Subtitles] = Moto.showSubtitles ? "ON" : "OFF";
						break;
					case (int)EntrySelect.Back:
						GameManager.PopState();
						break;
				}
			}
			
			// look for changed settings
			float changeValue = 0;
			// The thumbstick X is negative when pushed left and positive when pushed right, so it
			// is used as the change directly: a full tilt moves the volume by about 1 per frame,
			// while the d-pad gives a fixed 0.5 per frame.
			if (Input.GamePads[Moto.CurrentIndex].IsButtonDown(Buttons.LeftThumbstickLeft)) {
				changeValue = Input.GamePads[Moto.CurrentIndex].ThumbSticks.Left.X;
			}
			else if (Input.GamePads[Moto.CurrentIndex].IsButtonDown(Buttons.DPadLeft)) {
				changeValue = -0.5f;
			}
			else if (Input.GamePads[Moto.CurrentIndex].IsButtonDown(Buttons.LeftThumbstickRight)) {
				changeValue = Input.GamePads[Moto.CurrentIndex].ThumbSticks.Left.X;
			}
			else if (Input.GamePads[Moto.CurrentIndex].IsButtonDown(Buttons.DPadRight)) {
				changeValue = 0.5f;
			}

			// Applied on every frame the input is held, not once per press; for example, 99.8 plus
			// 0.5 from DPadRight gives 100.3, which is clamped to 100.
			if (changeValue != 0) {
				float newVolume = 0;
				switch (selected) {
					case (int)EntrySelect.Effect:
						newVolume = Moto.soundEffectsVolume + changeValue;

						if (newVolume > 100) {
							newVolume = 100;
						}
						if (newVolume < 0) {
							newVolume = 0;
						}

						Moto.soundEffectsVolume = newVolume;
						// The cast truncates for display, so a stored 49.9 shows as "49".
						currentSettings[(int)EntrySelect.Effect] = ((int)newVolume).ToString();
						// AudioManager takes a 0..1 fraction, so a volume of 50 becomes 0.5.
						audioManager.SetVolume("Default", newVolume / 100);
						break;
					case (int)EntrySelect.GameMusic:
						newVolume = Moto.gameMusicVolume + changeValue;

						if (newVolume > 100) {
							newVolume = 100;
						}
						if (newVolume < 0) {
							newVolume = 0;
						}

						Moto.gameMusicVolume = newVolume;
						currentSettings[(int)EntrySelect.GameMusic] = ((int)newVolume).ToString();
						audioManager.SetVolume("Music", newVolume / 100);
						break;
					case (int)EntrySelect.Dialog:
						newVolume = Moto.dialogVolume + changeValue;

						if (newVolume > 100) {
							newVolume = 100;
						}
						if (newVolume < 0) {
							newVolume = 0;
						}

						Moto.dialogVolume = newVolume;
						currentSettings[(int)EntrySelect.Dialog] = ((int)newVolume).ToString();
						audioManager.SetVolume("Dialog", newVolume / 100);
						break;
					case (int)EntrySelect.MenuMusic:
						newVolume = Moto.menuMusicVolume + changeValue;

						if (newVolume > 100) {
							newVolume = 100;
						}
						if (newVolume < 0) {
							newVolume = 0;
						}

						Moto.menuMusicVolume = newVolume;
						currentSettings[(int)EntrySelect.MenuMusic] = ((int)newVolume).ToString();
						audioManager.SetVolume("MenuMusic", newVolume / 100);
						break;
					case (int)EntrySelect.Subtitles:
						// prevent holding left and right from toggling subtitle setting
						restTime -= 0.5f;
						if (restTime <= 0) {
							Moto.showSubtitles = !Moto.showSubtitles;
							currentSettings[(int)EntrySelect.Subtitles] = Moto.showSubtitles ? "ON" : "OFF";
							restTime = 5;
						}
						break;
				}
			}

			// also exit by pressing back or B - and play a menu sound
			if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.Back) ||
				ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.B)) {
				audioManager.Play("menuleave");
				GameManager.PopState();
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime) {
			// The base draws the menu and ends its own sprite batch, so the values need a new
			// Begin/End pair to appear on top.
			base.Draw(gameTime);
			OurGame.spriteBatch.Begin();

			// draw current values
			for (int i = 0; i < currentSettings.Length; i++) {
				// Values sit right of the first entry's width times 1.2 and 60 pixels up, sharing
				// the entries' line spacing and tilt.
				OurGame.spriteBatch.DrawString(adventureFont, currentSettings[i],
					posMenuEntries + (lineSpacing * i) + new Vector2(adventureFont.MeasureString(entries[0]).X * 1.2f, -60),
					Color.White, -0.15f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);
			}
			OurGame.spriteBatch.End();
		}

		#endregion

		#region Loading
		protected override void LoadContent() {
			menuBg = Content.Load<Texture2D>("Textures\\mainbg");
			base.LoadContent();
		}

		protected override void StateChanged(object sender, EventArgs e) {
			// Only refresh the displayed values when this state is the current one; the base
			// handler runs either way.
			if (GameManager.State == Value) {
				// adjust display of currentSettings
				currentSettings[(int)EntrySelect.Effect] = ((int)Moto.soundEffectsVolume).ToString();
				currentSettings[(int)EntrySelect.GameMusic] = ((int)Moto.gameMusicVolume).ToString();
				currentSettings[(int)EntrySelect.Dialog] = ((int)Moto.dialogVolume).ToString();
				currentSettings[(int)EntrySelect.MenuMusic] = ((int)Moto.menuMusicVolume).ToString();
				currentSettings[(int)EntrySelect.Subtitles] = Moto.showSubtitles ? "ON" : "OFF";
			}
			base.StateChanged(sender, e);
		}
		#endregion
	}
}
