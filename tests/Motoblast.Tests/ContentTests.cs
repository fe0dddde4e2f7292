/*
 * Loads the game's content in the shared running game: every built .xnb asset through its
 * ContentManager, each tutorial and mission level descriptor, and the dialog list whose IDs the
 * levels and missions must name. It ends by playing a dialog with a take long enough to wrap, then
 * waits for the start menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Motoblast.Tests
{
    /// <summary>The built content, the level files and the dialog file load with the game's own code.</summary>
    [Collection("Game")]
    public class ContentTests
    {
        readonly GameFixture game;

        public ContentTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void EveryBuiltAssetLoadsThroughTheGamesContentManager()
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Content");
            string[] assets = Directory.GetFiles(root, "*.xnb", SearchOption.AllDirectories);
            // More than 90 files are required, so an empty or missing Content folder fails here
            // instead of the loop passing over nothing.
            Assert.True(assets.Length > 90);
            // Each asset name is its path under Content without the extension and with
            // backslashes, so a/b.xnb loads as a\b.
            foreach (string asset in assets)
                Assert.NotNull(game.Game.Content.Load<object>(Path.ChangeExtension(Path.GetRelativePath(root, asset), null).Replace('/', '\\')));
        }

        [Fact]
        public void EveryLevelAndItsDialogsLoad()
        {
            DialogState dialogState = (DialogState)game.Game.DialogState;
            // LoadContent is private, and invoking it fills the dialogs list that is read next.
            typeof(DialogState).GetMethod("LoadContent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialogState, null);
            HashSet<int> dialogIds = new HashSet<int>(GameFixture.Field<List<DialogElement>>(dialogState, "dialogs").Select(d => d.DialogID));

            // 26 names: tut01 to tut05, then mission00 to mission20.
            string[] levels = Enumerable.Range(1, 5).Select(i => "tut0" + i).Concat(Enumerable.Range(0, 21).Select(i => "mission" + i.ToString("00"))).ToArray();
            foreach (string level in levels)
            {
                LevelDescriptor descriptor = new LevelDescriptor(game.Game.Content.RootDirectory + @"\Levels\" + level + ".xml");
                Assert.NotEmpty(descriptor.GoalOfMission.missionGoalText);
                Assert.NotEmpty(descriptor.Terrain);
                Assert.True(descriptor.Checkpoints.Count >= 2, level);
                Assert.All(descriptor.Dialogs, d => Assert.Contains(d.DialogID, dialogIds));
            }
            // Each mission from 1 to 20 needs a dialog whose ID is its number times 100, e.g. 300
            // for mission 3.
            for (int mission = 1; mission <= 20; mission++)
                Assert.Contains(mission * 100, dialogIds);

            // a take that wraps to many lines plays through
            DialogElement longTalk = new DialogElement { DialogID = 101 };
            longTalk.takes.Add(new Take { character = CharacterType.Julie, text = string.Join(" ", Enumerable.Repeat("Julie rides on.", 100)), time = 1000 });
            game.ToMainMenu();
            dialogState.StartDialog(101);
            game.Manager.PushState(dialogState.Value);
            List<DialogElement> dialogs = GameFixture.Field<List<DialogElement>>(dialogState, "dialogs");
            // The take is removed again below, so later tests see only the file's dialogs.
            dialogs.Insert(0, longTalk);
            Assert.True(game.RunUntil(() => game.State == game.Game.StartMenuState.Value, 1000));
            dialogs.Remove(longTalk);
        }
    }
}
