using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace Motoblast
{
    /// <summary>
    /// Matched case-insensitively against each take's character attribute in dialogs.xml.
    /// </summary>
    public enum CharacterType
    {
        Julie,
        Colonel,
        JulieYoung,
        ColonelYoung,
        Evelyna,
        Kreutzer
    }

    /// <summary>
    /// This sequence SHOULD have times in increasing order.
    /// </summary>
    public sealed class DialogElement
    {
        public int DialogID;
        public List<Take> takes;
        public DialogElement()
        {
            takes = new List<Take>();
        }
        public override string ToString()
        {
            string text = "--No content--";
            if (takes.Count > 0)
            {
                text = takes[0].character + ": \"" + takes[0].text + "\" Takes: " + takes.Count;
            }
            return DialogID + ": " + text;
        }
    }
    /// <summary>
    /// time is the take's end in milliseconds, counted from the start of the dialog, not a
    /// duration. The next take begins where this one ends, so times must increase.
    /// </summary>
    public sealed class Take
    {
        public CharacterType character;
        public string text;
        public float time;
        public override string ToString()
        {
            return character + ": \"" + text + "\" ms: " + time;
        }
    }

    /// <summary>
    /// Plays one dialog on top of another state. It starts the voice cue, steps through the takes
    /// by elapsed time, types out each take's text beside the speaker's portrait, turns the other
    /// audio down and pops itself at the end.
    /// </summary>
    public sealed class DialogState : BaseGameState, IDialogState
    {
        enum State
        {
            Init,
            Play,
            End
        }

        private State state;
        Texture2D texture;
        Texture2D julie;
        Texture2D julieYoung;
        Texture2D colonelYoung;
        Texture2D colonel;
        Texture2D eve;
        Texture2D kreutzer;
        SpriteFont comicFont;
        int dialogID;
        AudioManager audioManager;
        List<DialogElement> dialogs;
        DialogElement currentDialog;
        /// <summary>
        /// Milliseconds played in this dialog, excluding time spent paused.
        /// </summary>
        double timer;
        bool wasPaused;
        int currentTake;
        String dialogText;
        String drawText;
        Texture2D currentCharacter;
        Vector2 currentPosition;

        Vector2 imageLeftPosition;
        Vector2 imageRightPosition;
        Vector2 textPos;

        float pictureScale = 0.5f;

        // Header displaying subtitels.
        Rectangle posHeader = Rectangle.Empty;

        // Variables and helper vectors for drawing the text's shadow 
        Vector2 upperLeft = new Vector2(-1, -1);
        Vector2 lowerLeft = new Vector2(-1, 1);
        Vector2 upperRight = new Vector2(1, -1);
        Vector2 lowerRight = new Vector2(1, 1);

        // Indices in the dialog text at which a new line starts.
        private int[] newLineIndices;

        // Timer used to fade out music and sound effects.
        private float otherSoundsFactor;

        // Performance timer.
        private Stopwatch stopwatch;

        public DialogState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IDialogState), this);
            audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
            dialogs = new List<DialogElement>();
            stopwatch = new Stopwatch();
        }

        public override void Draw(GameTime gameTime)
        {
            OurGame.spriteBatch.Begin();
            // The subtitle header is drawn only while a portrait is shown.
            if (currentCharacter != null)
            {
                if (Moto.showSubtitles)
                {
                    OurGame.spriteBatch.Draw(texture, posHeader, Color.White);
                }
                OurGame.spriteBatch.Draw(currentCharacter, currentPosition, null, Color.White, 0, Vector2.Zero, pictureScale, SpriteEffects.None, 0);
            }
            if (dialogText != null && dialogText != "" && Moto.showSubtitles)
            {
                // Four white copies offset one pixel diagonally outline the black text drawn last.
                OurGame.spriteBatch.DrawString(comicFont, drawText, textPos + upperLeft, Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                OurGame.spriteBatch.DrawString(comicFont, drawText, textPos + upperRight, Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                OurGame.spriteBatch.DrawString(comicFont, drawText, textPos + lowerLeft, Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                OurGame.spriteBatch.DrawString(comicFont, drawText, textPos + lowerRight, Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                OurGame.spriteBatch.DrawString(comicFont, drawText, textPos, Color.Black, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            }
            OurGame.spriteBatch.End();
            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            switch (state)
            {
                case State.Init:
                    // The first dialog with the id wins; without a match, currentDialog keeps its
                    // previous value.
                    foreach (DialogElement element in dialogs)
                    {
                        if (element.DialogID == dialogID)
                        {
                            this.currentDialog = element;
                            break;
                        }
                    }

                    // The voice cue is named by the dialog id in decimal, for example "104".
                    audioManager.Play(currentDialog.DialogID.ToString());

                    state = State.Play;
                    timer = 0;
                    currentTake = 0;

                    // Reset the performance timer.
                    stopwatch.Reset();
                    stopwatch.Start();

                    // Set the cross fade factor to fade in.
                    otherSoundsFactor = 0.9f;

                    // Set the drawn text to empty.
                    drawText = "";

                    // Default value, no image.
                    currentCharacter = null;
                    // A dialog needs at least one take; an empty list makes this index throw.
                    SetTakeTextAndImage(currentDialog.takes[currentTake]);

                    break;
                case State.Play:
                    // The factor starts at 0.9 and drops 0.01 per frame. Volumes are only set
                    // while it is above 0.2, so music and effects settle near 20% of their percent
                    // settings after about 70 frames.
                    if (otherSoundsFactor > 0.2f)
                    {
                        audioManager.SetVolume("Music", Moto.gameMusicVolume * 0.01f * otherSoundsFactor);
                        audioManager.SetVolume("MenuMusic", Moto.menuMusicVolume * 0.01f * otherSoundsFactor);
                        audioManager.SetVolume("Default", Moto.soundEffectsVolume * 0.01f * otherSoundsFactor);
                    }
                    otherSoundsFactor -= 0.01f;

                    // If the game wasn't paused, we can increase our timer.
                    if (!wasPaused)
                    {
                        timer += stopwatch.Elapsed.TotalMilliseconds;
                        stopwatch.Reset();
                        stopwatch.Start();
                    }
                    // Cleared here so only the first frame after a pause skips adding time.
                    wasPaused = false;

                    // At most one take advances per frame, even if the timer has passed several
                    // take times.
                    if (timer > currentDialog.takes[currentTake].time)
                    {
                        currentTake++;
                        if (currentTake >= currentDialog.takes.Count)
                        {
                            // ResetStateAndExit runs on the next Update through State.End.
                            state = State.End;
                        }
                        else
                        {
                            SetTakeTextAndImage(currentDialog.takes[currentTake]);
                        }
                    }
                    else
                    {
                        UpdateDrawnText(timer);
                    }
                    break;
                case State.End:
                    ResetStateAndExit();
                    break;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Set the drawn text based on the timer.
        /// </summary>
        /// <param name="timer"></param>
        private void UpdateDrawnText(double timer)
        {
            // The time at which this image has started being displayed - this at the time the previous image ends.
            // Since we are removing lines from the top while typing them in at the bottom, this time is important.
            double lastImageEndTime = 0;
            // Example: the previous take ends at 2000 ms and this one at 5000 ms. Letters appear
            // from 2000 to 4700 ms, half of them by 3350 ms, and the last 300 ms hold the full
            // text. A take must end more than 300 ms after the previous one for the ratio to stay
            // positive.
            if (currentTake > 0)
            {
                lastImageEndTime = currentDialog.takes[currentTake - 1].time;
            }

            // The time we expect the last sentence to take at the most to be fully displayed:
            double expectedPerSentenceTime = currentDialog.takes[currentTake].time - 300f;

            // The percentage value how long this sentence has been displayed for yet:
            // The timer Math.Max(...1) to clamp the timer to 1 so we won't divide by 0.
            double timerPercentage = Math.Max(timer - lastImageEndTime, 1) / (expectedPerSentenceTime - lastImageEndTime);

            // Numbers of letters that will be shown, regardless of text width:
            int numberOfLettersToBeDisplayed = (int)Math.Ceiling(dialogText.Length * timerPercentage);

            // Count the line breaks that have been reached.
            int newLines = 0;
            int linesCount;
            // Unused slots hold int.MaxValue and never count as passed.
            for (linesCount = 0; linesCount < newLineIndices.Length; linesCount++)
            {
                if (numberOfLettersToBeDisplayed > newLineIndices[linesCount])
                {
                    newLines++;
                }
            }

            // Keep only the last three lines visible by cutting off the text at the top.
            int leftTextTruncationIndex = 0;
            if (newLines >= 3)
            {
                // On the fourth line (three breaks passed), the text starts after the first break,
                // leaving lines two to four.
                leftTextTruncationIndex = newLineIndices[newLines - 3];
            }

            // Show this amount of the line, but not more than drawn before.
            if (numberOfLettersToBeDisplayed > drawText.Length)
            {
                // Math.Min caps the length because the ratio passes 1 in the last 300 ms.
                drawText = dialogText.Substring(leftTextTruncationIndex, Math.Min(dialogText.Length, numberOfLettersToBeDisplayed) - leftTextTruncationIndex);
            }
        }

        private void SetTakeTextAndImage(Take take)
        {
            dialogText = take.text;
            drawText = "";
            // Line breaks are indexed after this call, so any breaks it inserts are counted.
            HelperFunctions.BreakString(ref dialogText, ref comicFont, 1100f);

            // Break the text into lines 
            // Initialize the array
            newLineIndices = new int[dialogText.Split('\n').Length];
            for (int i = 0; i < newLineIndices.Length; i++)
            {
                newLineIndices[i] = int.MaxValue;
            }
            int currentLine = 0;
            for (int i = 0; i < dialogText.Length; i++)
            {
                if (dialogText[i] == '\n')
                {
                    // Stores the index of the first character after the break, which is where the
                    // next line starts.
                    newLineIndices[currentLine++] = i + 1;
                }
            }


            // Julie portraits sit on the left and all others on the right. An unlisted type keeps
            // the previous portrait.
            switch (take.character)
            {
                case CharacterType.Julie:
                    currentCharacter = julie;
                    currentPosition = imageLeftPosition;
                    break;
                case CharacterType.Colonel:
                    currentCharacter = colonel;
                    currentPosition = imageRightPosition;
                    break;
                case CharacterType.JulieYoung:
                    currentCharacter = julieYoung;
                    currentPosition = imageLeftPosition;
                    break;
                case CharacterType.ColonelYoung:
                    currentCharacter = colonelYoung;
                    currentPosition = imageRightPosition;
                    break;
                case CharacterType.Evelyna:
                    currentCharacter = eve;
                    currentPosition = imageRightPosition;
                    break;
                case CharacterType.Kreutzer:
                    currentCharacter = kreutzer;
                    currentPosition = imageRightPosition;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only records the id; the lookup, the voice and the first take run in the next Update, in
        /// State.Init.
        /// </summary>
        public void StartDialog(int dialogID)
        {
            this.dialogID = dialogID;
            this.state = State.Init;
        }

        protected override void LoadContent()
        {
            julie = Content.Load<Texture2D>(@"Cutscenes\Julie");
            julieYoung = Content.Load<Texture2D>(@"Cutscenes\JulieYoung");
            colonel = Content.Load<Texture2D>(@"Cutscenes\Cornel");
            colonelYoung = Content.Load<Texture2D>(@"Cutscenes\CornelYoung");
            eve = Content.Load<Texture2D>(@"Cutscenes\Eve");
            kreutzer = Content.Load<Texture2D>(@"Cutscenes\Kreutzer");
            comicFont = Content.Load<SpriteFont>(@"Fonts\Comic");
            texture = Content.Load<Texture2D>(@"Textures\titlebg");

            XDocument document = new XDocument();
            // The path lies under the content root and is read through TitleContainer. The
            // document passed in is replaced inside LoadDialogs.
            LoadDialogs(Content.RootDirectory + @"\Dialogs\dialogs.xml", document);

            imageLeftPosition = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + 20,
                GraphicsDevice.Viewport.TitleSafeArea.Top);

            // Every right-side portrait is placed as if it were as wide as Julie's.
            imageRightPosition = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - 20 - julie.Width * pictureScale,
                GraphicsDevice.Viewport.TitleSafeArea.Top);

            // Text begins 30 pixels right of the left portrait and 15 pixels below its top.
            textPos = imageLeftPosition + new Vector2(julie.Width*pictureScale + 30, 15);

            posHeader = new Rectangle(GraphicsDevice.Viewport.TitleSafeArea.X + 20, GraphicsDevice.Viewport.TitleSafeArea.Y,
                GraphicsDevice.Viewport.TitleSafeArea.Width - 40, (int)(pictureScale * julie.Height));
        }

        /// <summary>
        /// When LoadContent is called this method is executed too.
        /// </summary>
        /// <param name="filename"></param>
        private void LoadDialogs(string filename, XDocument document)
        {
            // Clearing first makes a content reload replace the dialogs instead of appending to
            // them.
            dialogs.Clear();
            using Stream stream = TitleContainer.OpenStream(filename);
            document = XDocument.Load(stream);
            XElement dialogFile = document.Element("dialogfile");

            foreach (XElement dialog in dialogFile.Descendants("dialog"))
            {
                DialogElement de = new DialogElement();
                // A missing attribute throws NullReferenceException. int.Parse and float.Parse
                // throw FormatException on bad text, and float.Parse follows the current culture.
                de.DialogID = int.Parse(dialog.Attribute("id").Value);
                de.takes = new List<Take>();
                foreach (XElement take in dialog.Elements("take"))
                {
                    Take t = new Take();
                    // An unknown character name throws ArgumentException.
                    t.character = (CharacterType)Enum.Parse(typeof(CharacterType), take.Attribute("character").Value, true);
                    t.text = take.Attribute("text").Value;
                    t.time = float.Parse(take.Attribute("time").Value);
                    de.takes.Add(t);
                }
                dialogs.Add(de);
            }
        }

        /// <summary>
        /// StateChanged is raised when this GameState is either pushed/popped or pushed over.
        /// Since this state is only pushed on top of the game play, there is no need to reset
        /// game time when returning to gameplay. So, we just disable or enable this state updates and draws.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void StateChanged(object sender, EventArgs e)
        {
            // Opening the pause menu over the dialog pauses its voice, marks the pause so the
            // first frame back adds no time, and stops updates.
            if (GameManager.State == OurGame.PauseMenuState && currentDialog != null)
            {
                audioManager.Pause(currentDialog.DialogID.ToString());
                wasPaused = true;
                Enabled = false;
            }
            else if (GameManager.State == Value)
            {
                // Resuming restarts the stopwatch so the paused time is dropped, then updates are
                // enabled again.
                if (currentDialog != null && audioManager.IsPaused(currentDialog.DialogID.ToString()))
                {
                    audioManager.Resume(currentDialog.DialogID.ToString());
                    // Discard the time spent in the pause menu.
                    stopwatch.Reset();
                    stopwatch.Start();
                }
                Enabled = true;
            }
        }

        /// <summary>
        /// Restores the configured volumes (percent times 0.01), stops the voice and clears the
        /// portrait and text so nothing is drawn, then pops this state. The cutscene also calls it
        /// to cut a running dialog short.
        /// </summary>
        public void ResetStateAndExit()
        {
            audioManager.SetVolume("Music", Moto.gameMusicVolume * 0.01f);
            audioManager.SetVolume("MenuMusic", Moto.menuMusicVolume * 0.01f);
            audioManager.SetVolume("Default", Moto.soundEffectsVolume * 0.01f);
            if (currentDialog != null)
            {
                audioManager.Stop(currentDialog.DialogID.ToString());
            }
            currentCharacter = null;
            dialogText = "";
            GameManager.PopState();
        }
    }
}
