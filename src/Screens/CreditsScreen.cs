/*
 * Shows a scrolling credits screen. The text is built once as fog-particle text, with pictures and
 * a background drawn at the same scroll offset. Each Update moves a scroll target, either by
 * automatic drift or by key, stick and trigger input, and the drawn offset eases toward that
 * target. The screen fades out when the viewer backs out, pauses, or scrolls past the end. Once
 * the fade reaches zero it frees its own textures and content manager and marks itself disposed,
 * and Draw then does nothing.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TheBridge.GameElements;
using TheBridge.Clock;
using TheBridge.Rendering;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.Particles;
using TheBridge.Mathematics;
using TheBridge.Audio.Enums;

namespace TheBridge.Screens
{
	class CreditsScreen : GameScreen
	{
		private const float Scale = 0.36f;

		private const float MusicianScale = 0.75f;

		private const float FogScale = 0.54545456f;

		private const float HorizontalSpacingFromCenterForTwoColumns = 360;

		private const float TitleTextHoriztonalSpacing = 20;

		/// <summary>
		/// True when the screen opened on its own after the finale. In that case the fade-in waits
		/// for a steady draw rate, Select does not exit, no PauseScreen follows, no exit sound
		/// plays, and the fade-out is three times longer.
		/// </summary>
		private readonly bool autoLaunchedAfterFinale;
		
		/// <summary>
		/// GameClock tick time of the last manual scroll. Setting it 50000000 ticks in the past
		/// makes AllowAutoMovement true at once.
		/// </summary>
		private long lastKeyPressTime;

		private TextFogParticleContainer particles;
		/// <summary>
		/// Most negative allowed scroll target, set after layout as minus the last text line's Y
		/// minus 75.
		/// </summary>
		private float finalYOffset;

		/// <summary>
		/// Fade value multiplied into every drawn colour. It starts at 0 and is animated with GoTo
		/// toward 1 (fade-in) or 0 (fade-out).
		/// </summary>
		public readonly tfloat transparency;

		/// <summary>
		/// scrollingOffset is what gets drawn and follows scrollingTarget smoothly. Both only
		/// become more negative as the credits move up.
		/// </summary>
		private Vector2 scrollingOffset;
		private Vector2 scrollingTarget;

		private Microsoft.Xna.Framework.Content.ContentManager contentManager;

		private Texture2D TyCreditsPicture;
		private Texture2D WelvetiaCreditsPicture;
		private Texture2D CreditsScreenBackground;
		private Texture2D QuantumLogo;

		/// <summary>
		/// Whether a page trigger was held on the last Update, so a held trigger jumps one page
		/// only once.
		/// </summary>
		bool previousContainedPage;
		private float yVelocity;

		/// <summary>
		/// These three are only used when autoLaunchedAfterFinale is true, to time the fade-in.
		/// </summary>
		private long lastDrawTime;
		private float averageTimeBetweenDraws;
		private long screenCreationTime;

		public CreditsScreen(bool autoLaunchedAfterFinale) : base(true, ScreenType.CreditsScreen)
		{
			this.autoLaunchedAfterFinale = autoLaunchedAfterFinale;

			// Layout runs before the images load because it also sets finalYOffset.
			InitiallizeParticles();
			lastKeyPressTime = GameClock.DTNow;
			yVelocity = 0f;
			scrollingOffset = Vector2.Zero;
			scrollingTarget = Vector2.Zero;
			previousContainedPage = false;

			// The clock is set to the current UTC ticks before loading and again after it.
			// Timestamps taken below then start after the loading time, not before it.
			GameClock.DTNow = DateTime.UtcNow.Ticks;
			
			transparency = new tfloat(0f);

			// A separate content manager lets Update unload exactly these four images when the
			// screen closes.
			contentManager = new Microsoft.Xna.Framework.Content.ContentManager(GameWorld.SharedContent.ServiceProvider, GameWorld.SharedContent.RootDirectory);

			TextureStatic.AddImage(ImageType.TyCreditsPicture, contentManager);
			TextureStatic.AddImage(ImageType.WelvetiaCreditsPicture, contentManager);
			TextureStatic.AddImage(ImageType.CreditsScreenBackground, contentManager);
			TextureStatic.AddImage(ImageType.QuantumLogo, contentManager);

			TyCreditsPicture = TextureStatic.Get(ImageType.TyCreditsPicture);
			WelvetiaCreditsPicture = TextureStatic.Get(ImageType.WelvetiaCreditsPicture);
			CreditsScreenBackground = TextureStatic.Get(ImageType.CreditsScreenBackground);
			QuantumLogo = TextureStatic.Get(ImageType.QuantumLogo);

			TextureStatic.SingleImages[(int)ImageType.Particle] = null;
			TextureStatic.SingleImages[(int)ImageType.BlackBackground] = null;
			TextureStatic.SingleImages[(int)ImageType.BlackPixel] = null;
			TextureStatic.SingleImages[(int)ImageType.HintButtonSelected] = null;

			GC.Collect();

			GameClock.DTNow = DateTime.UtcNow.Ticks;

			// A manual launch fades in over 1 at once. An auto launch starts at 0, and Update
			// starts the fade-in later.
			if (!autoLaunchedAfterFinale)
				transparency.GoTo (1f, 1f, true, TransitionType.Cubic);
			else
			{
				// 300000 ticks is 30 ms, already below the 500000 threshold in Update. So unless
				// slow Draw calls raise this average first, the fade-in starts on the first
				// Update.
				averageTimeBetweenDraws = 300000f;
				lastDrawTime = GameClock.DTNow;
				screenCreationTime = GameClock.DTNow;
			}

		}

		private void InitiallizeParticles()
		{
			// Positions below are in unscrolled screen space. The drawn Y is the position plus
			// scrollingOffset.Y.
			this.particles = new TextFogParticleContainer (FogScale, 0.99998f, 0.99997f);
			particles.ForCreditsScreen = true;
			Vector2 position = new Vector2 (1360, 440);
			particles.AddText ("Jordan Vale", position, Scale * 1.25f, true, true, 1.5f, false); 

			// position accumulates through the whole method. From (1360, 440) it moves to Y 560,
			// then 660, then (560, 1390) for the next name, then Y 1510.
			particles.AddText (StringManager.GetString (Phrase.CreditsDesign), position += new Vector2 (0, 120), Scale * 0.875f, true, false, 1f, false);
			particles.AddText (StringManager.GetString (Phrase.CreditsProgram), position += new Vector2 (0, 100), Scale * 0.875f, true, false, 1f, false);

			particles.AddText (StringManager.RemoveRomanceAccents("Rafael Ortuño"), position += new Vector2 (-800, 730), Scale * 1.25f, true, true, 1.5f, false);
			particles.AddText (StringManager.GetString (Phrase.CreditsArt), position += new Vector2 (0, 120), Scale * 0.875f, true, false, 1f, false);

			// Re-centres the column before the centred title entries. The first of these lands at
			// Y 1950.
			position.X = 960f;
			AddTitleTextEntry (StringManager.GetString (Phrase.CreditsMusic) + ":", "Harper Quill", position += new Vector2 (0, 440));
			AddTitleTextEntry (StringManager.GetString(Phrase.CreditsLegal) + ":", "Morgan Reeve", position += new Vector2(0, 100));
			AddTitleTextEntry (StringManager.GetString(Phrase.UnityConversion) + ":", "Porting Studio Inc.", position += new Vector2(0, 300));

			position.X = 960;
			position.Y += 300;

			AddCenteredSmallText(StringManager.GetString(Phrase.CreditsTestingFeedback), position, false);
			// Starts X at 1320 so the first AddTwoColumnTextEntry call wraps to the left column
			// and moves down a row.
			position += new Vector2(HorizontalSpacingFromCenterForTwoColumns, 0);
			string[] names = new string[]
			{
				"Avery Stone",
				"Blake Hollis",
				"Carter Lowe Jr.",
				"Dana Fisk",
				"Eli Brandt",
				"Wei Lin",
				"Gavin Pratt",
				"Hugo Marsh",
				"Elena Varga",
				"Luis Romero",
				"Kyle Benson",
				"Reed Ashford-Lind",
				"Vikram Rao",
				"Nora Jean Whitlock",
				"Owen Keller",
				"Noah Brenner",
				"Riley Hart",
				"Lucien Dorn",
				"Mason Pike",
				"Enzo Ricci",
				"Mihai Dobre",
				"Sean Cho",
				"Felix Grant",
				"Evan Roth",
				"Clara O'Brien",
				"Quinn Harlow",
				"Jamie Nolan",
				"Gunnar Olafsson",
				"Victor Lund",
				"Miles Archer",
				"Wes Tanner",
				"Mei Zhou"
			};

			for (int i = 0; i < names.Length; i++)
				AddTwoColumnTextEntry(names[i], ref position);

			position.X = 960;

			// Blocks are separated by a 300 gap, and lines within a block are 100 apart.
			AddCenteredSmallText(StringManager.GetString(Phrase.CreditsLocalization), position += new Vector2(0, 300), false);
			AddTitleTextEntry(StringManager.GetString(Phrase.Hungarian) + ":", "Bence Molnar", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Spanish) + ":", "Diego M. Serrano", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Italian) + ":", "Luca Bellini Fabbri", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Ukrainian) + ":", "Oleg Petrenko", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Italian) + ":", "Nora Jean Whitlock", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Romanian) + ":", "Mihai Dobre", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.German) + ":", StringManager.RemoveRomanceAccents("Jürgen Hölzmann"), position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Russian) + ":", "Dmitri Volkov", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Portuguese) + ":", "Thiago Alves", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Korean) +":", "Polyglot Partners Ltd.", position += new Vector2(0, 100));

			AddTitleTextEntry(StringManager.GetString(Phrase.SimplifiedChinese) + ":", StringManager.RemoveRomanceAccents("Polyglot Partners Ltd."), position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Thai) + ":", "Polyglot Partners Ltd.", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Turkish) + ":", StringManager.RemoveRomanceAccents("Burak Öztürk"), position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.German) + ":", "Hana Seo", position += new Vector2(0, 100));

			AddTitleTextEntry(StringManager.GetString(Phrase.Polish) + ":", "Wordsmith Localizers", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Hungarian) + ":", "Eszter Horvath", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Russian) + ":", "Pavel Orlov", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.French) + ":", "Camille Durand", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.French) + ":", "Ciaran Doyle", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Dutch) + ":", "Joost de Wit", position += new Vector2(0, 100));
			AddTitleTextEntry(StringManager.GetString(Phrase.Hungarian)+ ":", "Gabor Szabo", position += new Vector2(0, 100));

			AddCenteredSmallText("DevsHelpingDevs", position += new Vector2(0, 100), true);	
			AddCenteredSmallText("Polyglot Partners Ltd.", position += new Vector2(0, 100), true);												
			AddCenteredSmallText("Wordsmith Localizers", position += new Vector2(0, 100), true);

			AddCenteredSmallText (StringManager.GetString (Phrase.CreditsPromoMaterials), position += new Vector2(0, 300), false);
			AddTitleTextEntry (StringManager.GetString (Phrase.CreditsLaunchTrailer) + ":", "Nora Jean Whitlock", position += new Vector2 (0, 100));
			AddTitleTextEntry (StringManager.GetString (Phrase.CreditsWebmaster) + ":", "Clara O'Brien", position += new Vector2 (0, 100));

			AddCenteredSmallText (StringManager.GetString(Phrase.CreditsExpoLine1), position += new Vector2 (0, 300), false);
			AddCenteredSmallText (StringManager.GetString(Phrase.CreditsExpoLine2), position += new Vector2 (0, 100), false);
			// Optional lines are only added when the current language gives them non-empty text,
			// so everything after moves up 100 per missing line.
			if (!string.IsNullOrEmpty(StringManager.GetString (Phrase.CreditsExpoLine3)))
				AddCenteredSmallText (StringManager.GetString(Phrase.CreditsExpoLine3), position += new Vector2 (0, 100), false);
			if (!string.IsNullOrEmpty(StringManager.GetString (Phrase.CreditsExpoLine4)))
				AddCenteredSmallText (StringManager.GetString(Phrase.CreditsExpoLine4), position += new Vector2 (0, 100), false);

			AddCenteredSmallText("IndieCade 2011", position += new Vector2(0, 120));
			AddCenteredSmallText("DICE 2012", position += new Vector2(0, 100));
			AddCenteredSmallText("Game Developers Conference 2012", position += new Vector2(0, 100));
			AddCenteredSmallText("Power of Play 2012", position += new Vector2(0, 100));
			AddCenteredSmallText("Seattle iFest 2012", position += new Vector2(0, 100));
			AddCenteredSmallText("Seattle Indies Expo 2012", position += new Vector2(0, 100));
			AddCenteredSmallText("Penny Arcade Expo 2012", position += new Vector2(0, 100));
			AddCenteredSmallText("Redmond Digital Art Festival 2012", position += new Vector2(0, 100));

			position.X = 960;
			AddCenteredSmallText (StringManager.GetString (Phrase.CreditsSoundLine1), position += new Vector2 (0, 300), false);
			AddCenteredSmallText (StringManager.GetString (Phrase.CreditsSoundLine2), position += new Vector2 (0, 100), false);	
			AddCenteredSmallText (StringManager.GetString (Phrase.CreditsSoundLine3), position += new Vector2 (0, 100), false);
			if (!string.IsNullOrEmpty(StringManager.GetString (Phrase.CreditsSoundLine4)))
				AddCenteredSmallText (StringManager.GetString (Phrase.CreditsSoundLine4), position += new Vector2 (0, 100), false);


			position.X = 960;
			AddCenteredSmallText(StringManager.GetString(Phrase.CreditsFontLine1), position += new Vector2(0, 300), false);
			AddCenteredSmallText(StringManager.GetString(Phrase.CreditsFontLine2), position += new Vector2(0, 100), false);

			position.X = 960;
			position.Y += 640;
			particles.AddText (StringManager.GetString(Phrase.LegalNoticeLine1PC), position += new Vector2 (0, 100), 0.2f, true, false, 1f, false);

			particles.AddText (StringManager.GetString(Phrase.LegalNoticeLine2PC), position += new Vector2 (0, 100), 0.2f, true, false, 1f, false);

			particles.AddText("www.game-credits.example", position += new Vector2(0, 300), Scale * 0.75f, true, true, 1f, false);

			// Called once after all text is added, before any drawing.
			particles.AdjustParticles();

			// For example, if the last line ends at Y 9000, finalYOffset is -9075, and at that
			// offset the last line is drawn 75 above the top edge.
			finalYOffset = -position.Y - 75;
		}

		/// <summary>
		/// Small centred text that defaults to bold.
		/// </summary>
		void AddCenteredSmallText(string text, Vector2 textPosition)
		{
			AddCenteredSmallText(text, textPosition, true);
		}

		void AddCenteredSmallText(string text, Vector2 textPosition, bool bold)
		{
			particles.AddText(text, textPosition, Scale * 0.75f, true, bold, 1f, false);
		}

		//accounted for titles using slightly different font
		void AddTitleTextEntry(string title, string name, Vector2 textPosition)
		{
			// The title is measured with the bold font and the name with the regular font. Both
			// are scaled so their widths match the drawn sizes.
			float titleWidth = Drawer.fontBold.MeasureString(title).X * 4 * Scale * MusicianScale;
			float nameWidth = Drawer.font.MeasureString(name).X * 4 * Scale * MusicianScale;

			// The title and the name together are centred on textPosition.X, with the title's
			// right edge and the name's left edge TitleTextHoriztonalSpacing apart. For example,
			// with a title width of 100 and a name width of 200, the total is 320: the title is
			// centred at X-110 and spans X-160 to X-60, and the name is centred at X+60 and spans
			// X-40 to X+160.
			float totalWidth = titleWidth + nameWidth + TitleTextHoriztonalSpacing;

			AddCenteredSmallText (title, 
			                     textPosition + new Vector2 (titleWidth * 0.5f - totalWidth * 0.5f, 0),
			                     false);
			AddCenteredSmallText (name,
			                     textPosition + new Vector2 (totalWidth * 0.5f - nameWidth * 0.5f, 0));
		}

		/// <summary>
		/// Alternates between X 600 and X 1320 around the centre. Starting from 1320, the first
		/// call goes to (600, Y+100), the second to (1320, same Y), and the third to (600, Y+200),
		/// so each pair shares a row.
		/// </summary>
		void AddTwoColumnTextEntry(string text, ref Vector2 textPosition)
		{
			if (textPosition.X < 960)
			{
				textPosition.X += HorizontalSpacingFromCenterForTwoColumns * 2;
			}
			else
			{
				textPosition.X -= HorizontalSpacingFromCenterForTwoColumns * 2;
				textPosition.Y += 100;
			}
			particles.AddText(text, textPosition, Scale * 0.75f, true, true, 1f, false);
		}

		public override void Update ()
		{
			base.Update ();
			GameClock.Pause();

			// Auto-launched fade-in starts once the average draw interval is below 500000 ticks
			// (50 ms) or 4 seconds have passed since creation.
			if (autoLaunchedAfterFinale && !this.FadingOut && transparency.Value == 0f && !transparency.IsTransitioning)
			{
				// Detect if the GPU is faster than the CPU, by the fact that draws are occurring faster than frames are updating.
				if (averageTimeBetweenDraws < 500000f || GameClock.DTNow - screenCreationTime > 40000000L)
					transparency.GoTo (1f, 1f, true, TransitionType.Cubic);
			}

			if (!FadingOut)
			{
				// Any of these starts the fade-out: back, pause, automatic scrolling past the end,
				// or select on a manual launch.
				if (GameWorld.controller.ContainsAsBool(ActionType.GoBack) ||
				    GameWorld.controller.ContainsAsBool(ActionType.Pause) ||
					(scrollingOffset.Y < finalYOffset && AllowAutoMovement()) ||
				    (!this.autoLaunchedAfterFinale && GameWorld.controller.ContainsAsBool(ActionType.Select)))
				{
					BeginFadeOut();
					if (!autoLaunchedAfterFinale)
					{
						// Pause alone closes the screen without opening a PauseScreen. The other
						// exit causes open one.
						if (GameWorld.controller.ContainsAsBool (ActionType.GoBack) || GameWorld.controller.ContainsAsBool (ActionType.Select) || (scrollingOffset.Y < finalYOffset && AllowAutoMovement ()))
							GameWorld.screens.Play (new PauseScreen ());
					}
				}
			}
			

			//scrolling handling
			if (AllowAutoMovement())
			{
				// Automatic scrolling speeds up by 0.02 per Update to a limit of -1.6. yVelocity
				// is not reset in this class, so after manual input auto-scrolling resumes at the
				// speed it had reached.
				yVelocity -= 0.02f;
				yVelocity = MathHelper.Max(yVelocity, -1.6f);
				scrollingTarget.Y += yVelocity;
			}

			// Eases the offset 5% toward the target each Update. For a target of -100 from 0, the
			// offset is -5, then -9.75.
			scrollingOffset = 0.05f * scrollingTarget + 0.95f * scrollingOffset;

			if (!FadingOut)
			{
				// A positive deltaY means scrolling down through the credits, and the target moves
				// by -6 per unit. Keys and sticks add together, so the value is clamped below.
				float deltaY = 0f;
				if (Keyboard.GetState().IsKeyDown(Keys.W) || Keyboard.GetState().IsKeyDown(Keys.Up))
					deltaY -= 1;

				if (Keyboard.GetState().IsKeyDown(Keys.S) || Keyboard.GetState().IsKeyDown(Keys.Down))
					deltaY += 1;

				if (PCIntegrator.IsGamePadConnected())
				{
					deltaY -= GamePad.GetState().ThumbSticks.Left.Y;

					deltaY -= GamePad.GetState().ThumbSticks.Right.Y;

					if (GamePad.GetState().IsButtonDown(Buttons.DPadUp))
						deltaY -= 1;

					if (GamePad.GetState().IsButtonDown(Buttons.DPadDown))
						deltaY += 1;
				}

				// Near the end, downward input is ignored and the idle timer is backdated.
				// Auto-scrolling then carries the credits past finalYOffset and triggers the exit.
				if (scrollingTarget.Y < finalYOffset + 800 && deltaY > 0)
				{
					deltaY = 0;
					lastKeyPressTime = GameClock.DTNow - 50000000L;
				}

				// Dead zone for stick noise. Only input of 0.15 or more counts as a key press and
				// pauses auto-scrolling for 5 seconds.
				if (Math.Abs(deltaY) < 0.15f)
					deltaY = 0f;
				else
					lastKeyPressTime = GameClock.DTNow;

				scrollingTarget.Y += -6f * MathHelper.Clamp(deltaY, -1, 1);

				bool containedPage = false;
				if (!PCIntegrator.IsUsingTouch()) // triggers are not convenient for use with touch screens.
				{
					// The right trigger pages down by 1080 only while the target is above the end
					// zone. The direction flips when Drawer.MirrorScreen is set.
					if (GameWorld.controller.Contains(ActionType.RightTrigger) > 0.3f)

						if (scrollingTarget.Y > finalYOffset + 800) 
					{
						if (!previousContainedPage)
							scrollingTarget.Y -= 1080 * (Drawer.MirrorScreen ? -1 : 1);

						lastKeyPressTime = GameClock.DTNow;

						// A page jump that crosses into the end zone is clamped to its edge. The
						// idle timer is also backdated so auto-scrolling finishes the credits.
						if (scrollingTarget.Y < finalYOffset + 800) // do not let it exceed the final position.
						{
							scrollingTarget.Y = finalYOffset + 800;
							lastKeyPressTime = GameClock.DTNow - 50000000L;
						}

						containedPage = true;
					}
					// The left trigger pages back up. The clamp below keeps the target from going
					// above 0.
					if (GameWorld.controller.Contains(ActionType.LeftTrigger) > 0.3f)
					{
						if (!previousContainedPage)
							scrollingTarget.Y += 1080 * (Drawer.MirrorScreen ? -1 : 1);
						lastKeyPressTime = GameClock.DTNow;
						containedPage = true;
					}
				}
				previousContainedPage = containedPage;
				scrollingTarget.Y = MathHelper.Clamp(scrollingTarget.Y, finalYOffset, 0); // do not let it exceed the final position.
			}


			// Cleanup runs once the fade-out reaches 0. The textures are disposed and set to null,
			// and the content manager is unloaded. Disposed makes Draw return early.
			if (FadingOut && this.transparency.Value == 0f)
			{
				TyCreditsPicture.Dispose ();
				TyCreditsPicture = null;
				WelvetiaCreditsPicture.Dispose ();
				WelvetiaCreditsPicture = null;

				QuantumLogo.Dispose ();
				QuantumLogo = null;

				CreditsScreenBackground.Dispose();
				CreditsScreenBackground = null;
				contentManager.Unload ();
				contentManager = null;

				GC.Collect();
				this.Disposed = true;
			}
			transparency.Update ();
		}

		private bool AllowAutoMovement()
		{
			// True after 50000000 ticks (5 seconds) with no manual scrolling.
			return GameClock.DTNow - lastKeyPressTime >= 50000000L;
		}

		public override void BeginFadeOut ()
		{
			FadingOut = true;
			// The fade-out lasts 0.7, or 2.1 when auto-launched.
			transparency.GoTo (0, 0.7f * (this.autoLaunchedAfterFinale ? 3 : 1), true, TransitionType.Cubic);
			if(!this.autoLaunchedAfterFinale)
				GameWorld.audioManager.PlaySound(false, SoundType.MenuExit, 0.5f);
		}

		public override void Draw ()
		{
			if (Disposed) {
				return;
			}

			if (autoLaunchedAfterFinale)
			{
				// Exponential average of the time between draws, where each new interval counts
				// for 10%. Update uses it to start the auto-launched fade-in.
				averageTimeBetweenDraws = averageTimeBetweenDraws * 0.9f + 0.1f * (GameClock.DTNow - lastDrawTime);
				lastDrawTime = GameClock.DTNow;
			}

			base.Draw ();

			particles.Draw (transparency.Value, scrollingOffset, 1f, 1f, false, SpriteEffects.None, Color.White);

			// The pictures are placed in the same unscrolled space as the text, so they scroll
			// with it.
			Drawer.Draw (TyCreditsPicture, new Vector2(560, 540) + scrollingOffset, null, Color.White * transparency.Value, 0, TextureStatic.GetOrigin(ImageType.TyCreditsPicture, 0), 2f, SpriteEffects.None, 0.999979f);

			Drawer.Draw (WelvetiaCreditsPicture, new Vector2(1360, 1440) + scrollingOffset, null, Color.White * transparency.Value, 0, TextureStatic.GetOrigin(ImageType.WelvetiaCreditsPicture, 0), 2f, SpriteEffects.None, 0.999979f);

			// The logo sits at the final text Y plus 75 minus 665, which is 590 above the last
			// line.
			Drawer.Draw(QuantumLogo, new Vector2(960, -finalYOffset - 665) + scrollingOffset, null, Color.White * transparency.Value, 0, TextureStatic.GetOrigin(ImageType.QuantumLogo, 0), 1, SpriteEffects.None, 0.999979f);

			if (Keyboard.GetState ().IsKeyDown (Keys.B)) {
				// While B is held, the version string is drawn. Its origin is the full measured
				// size, so its bottom-right corner stays at (1900, 1070).
				Drawer.DrawStringBoldOutlined (GameWorld.VersionString, new Vector2 (1900, 1070), Color.White * transparency.Value, 0f, Drawer.fontBold.MeasureString (GameWorld.VersionString), 0.2f * Vector2.One, SpriteEffects.None, 0.99999f);
				

			} else if (Keyboard.GetState ().IsKeyDown (Keys.T) && Keyboard.GetState ().IsKeyDown (Keys.Y)){
				string output = "Hello from Seattle.";
				Drawer.DrawStringBoldOutlined (output, new Vector2 (1900, 1070), Color.White * transparency.Value, 0f, Drawer.fontBold.MeasureString (output), 0.2f * Vector2.One, SpriteEffects.None, 0.99999f);
			}
			// The background is tinted gray and drawn at layer depth 0.999955, below the pictures
			// at 0.999979 and the overlay text at 0.99999.
			Drawer.Draw (CreditsScreenBackground, Drawer.SlightlyBufferedRectangle, null, Color.Gray * transparency.Value, 0, Vector2.Zero, SpriteEffects.None, 0.999955f);
		}
	}
}
