using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using XELibrary;

namespace Motoblast {
	/// <summary>
	/// Trial Game Screen
	/// </summary>
	public sealed class BuyMeState : BaseGameState, IBuyMeState {
		// To access AudioManager
		public AudioManager audioManager;
		/// <summary>
		/// Drawn stretched over the whole viewport; the bounds are read once in LoadContent, so a
		/// later viewport change is not picked up.
		/// </summary>
		Texture2D bgTexture;
		Rectangle bgPicPos;

		public BuyMeState(Game game)
			: base(game) {

			// GameServiceContainer.AddService throws if IBuyMeState is already registered, so only
			// one instance may be built per Game.
			game.Services.AddService(typeof(IBuyMeState), this);
			// The audio manager service must be registered before this state is constructed.
			audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
		}

		protected override void LoadContent() {
			bgTexture = Content.Load<Texture2D>("Textures\\buyme");
			bgPicPos = GraphicsDevice.Viewport.Bounds;
		}

		public override void Update(GameTime gameTime) {

			// Leave component.
			// Returns to the start menu if it is on the stack, otherwise leaves the application
			if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.B)) {
				// If the start menu is on the stack, B pops back to it. Otherwise this screen is
				// the root, so the game exits.
				if (GameManager.ContainsState(OurGame.StartMenuState.Value)) {
					GameManager.PopState();
				}
				else {
					OurGame.Exit();
				}
			}

			// Open Marketplace
			if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.X)) {
				SignedInGamerCollection signedInGamers = Gamer.SignedInGamers;

				// Players who are not signed in, or who may not buy content, get the sign-in
				// prompt instead of the marketplace.
				if (signedInGamers[(PlayerIndex)Moto.CurrentIndex] != null 
					&& signedInGamers[(PlayerIndex)Moto.CurrentIndex].Privileges.AllowPurchaseContent) {
					try {
						// Guide calls throw while the Guide is already open. Any exception is
						// swallowed, so the screen just stays as it is.
						if (!Guide.IsVisible) {
							Guide.ShowMarketplace((PlayerIndex)Moto.CurrentIndex);
						}
					}
					catch { }
				}
				else {
					try {
						if (!Guide.IsVisible) {
							Guide.ShowSignIn(1, true);
						}
					}
					catch { }
				}
			}

			// If player has purchased the game, go to the start screen,
			// change sound to KA-CHING!
			if (!Guide.IsTrialMode) {
				GameManager.ChangeState(OurGame.StartGameScreenState.Value);
				audioManager.Play("2204");
			}
			base.Update(gameTime);
		}


		public override void Draw(GameTime gameTime) {
			OurGame.spriteBatch.Begin();
			OurGame.spriteBatch.Draw(bgTexture, bgPicPos, Color.White);
			OurGame.spriteBatch.End();
		}

		protected override void StateChanged(object sender, EventArgs e) {
		}
	}
}
