/*
 * Checks the GameStateManager replacement on a bare Game: how often stacked states are told after
 * pushes, pops and changes, which states are components, enabled and visible, their draw order,
 * and a state popping itself inside its handler. It also checks ButtonHandler's edge detection.
 * xUnit makes a new instance, and so a new Game, for each test and disposes it afterwards.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Motoblast;
using XELibrary;
using Xunit;

namespace Motoblast.Tests
{
    public class GameStateManagerTests : IDisposable
    {
        /// <summary>
        /// A state that counts how often it is told, and may pop itself when it finds itself on top.
        /// </summary>
        private class TestState : BaseGameState
        {
            public int Told;
            public bool PopWhenOnTop;

            public TestState(Game game) : base(game) { }

            protected override void StateChanged(object sender, EventArgs e)
            {
                Told++;
                base.StateChanged(sender, e);
                if (PopWhenOnTop && GameManager.State == Value)
                {
                    // The flag is cleared first because PopState tells every state again, this
                    // handler included, and the state would otherwise pop a second time.
                    PopWhenOnTop = false;
                    GameManager.PopState();
                }
            }
        }

        private readonly Game game = new Game();
        private readonly GameStateManager manager;
        private readonly TestState a, b, c;

        public GameStateManagerTests()
        {
            manager = new GameStateManager(game);
            a = new TestState(game);
            b = new TestState(game);
            c = new TestState(game);
        }

        public void Dispose()
        {
            game.Dispose();
        }

        [Fact]
        public void EveryStackedStateIsToldAndOnlyStackedStatesAreComponents()
        {
            Assert.Empty(game.Components);

            manager.ChangeState(a);
            manager.PushState(b);
            // ChangeState(a) told a once, and PushState(b) told a and b.
            Assert.Equal(2, a.Told);
            Assert.Equal(1, b.Told);
            Assert.Same(b, manager.State);
            Assert.True(manager.ContainsState(a));
            Assert.Contains(b, game.Components);
            Assert.False(a.Enabled || a.Visible);
            Assert.True(b.Enabled && b.Visible);
            // DrawOrder is 2000 for a at depth 0 and 2100 for b at depth 1.
            Assert.True(b.DrawOrder > a.DrawOrder);

            manager.PopState();
            Assert.Equal(3, a.Told);
            Assert.Equal(1, b.Told);
            Assert.DoesNotContain(b, game.Components);
            Assert.True(a.Enabled && a.Visible);

            manager.PushState(b);
            manager.ChangeState(c);
            Assert.Equal(new IGameComponent[] { c }, game.Components);
            Assert.False(manager.ContainsState(a) || manager.ContainsState(b));
            // Still 4, because ChangeState removes a and b without telling them and tells only c.
            Assert.Equal(4, a.Told);
        }

        [Fact]
        public void AStateMayPopItselfInsideStateChanged()
        {
            manager.ChangeState(a);
            manager.PushState(b);
            manager.PushState(c);
            b.PopWhenOnTop = true;

            manager.PopState();

            Assert.Same(a, manager.State);
            Assert.Equal(new IGameComponent[] { a }, game.Components);
            Assert.True(a.Enabled && a.Visible);
            // Three come from setup, one from the pop's outer round, and one from the round that
            // b's own pop started; b was last in the outer snapshot, so nothing follows it.
            Assert.Equal(5, a.Told);
        }

        [Fact]
        public void ButtonHandlerIsTrueOnlyOnTheFrameAButtonGoesDown()
        {
            ButtonHandler handler = new ButtonHandler();
            GamePadState up = new GamePadState(), down = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A);

            bool[] pressed = new bool[4];
            GamePadState[] frames = { down, down, up, down };
            for (int i = 0; i < frames.Length; i++)
            {
                handler.Update(new GamePadState[] { up, frames[i], up, up });
                pressed[i] = handler.WasButtonPressed(PlayerIndex.Two, Buttons.A);
                Assert.False(handler.WasButtonPressed(0, Buttons.A));
            }
            // Pad two reads down, down, up, down. The first frame counts as a press because the
            // handler's earlier state is the default, with A up, while pad one stays up
            // throughout.
            Assert.Equal(new[] { true, false, false, true }, pressed);
        }
    }
}
