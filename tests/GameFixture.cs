using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using rhodes.input;
using sedohr.player;
using Xunit;

namespace sedohr.tests
{
    /// <summary>
    /// One game for the whole run, started as Program.Main starts it and then stepped by the tests.
    /// The graphics context belongs to the thread that made the game, so every test body runs on
    /// that one thread through run().
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _thread;
        internal SedohrGame Game;

        public GameFixture()
        {
            _thread = new Thread(() =>
            {
                foreach (Action action in _work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            _thread.Start();
            run(() =>
            {
                Game = new SedohrGame();
                Game.RunOneFrame();
            });
        }

        internal GameStateManager Manager
        {
            get { return (GameStateManager)typeof(SedohrGame).GetField("gameStateManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        /// <summary>
        /// The state on top of the manager's stack.
        /// </summary>
        internal GameState top()
        {
            return field<Stack<GameState>>(Manager, "_stateStack").Peek();
        }

        /// <summary>
        /// One update of the top state with the menu player's button just pressed, then that
        /// player's input put back as it was.
        /// </summary>
        internal void press(string button)
        {
            Input input = Manager.getInput();
            int player = (int)Manager.PlayerControllingMenu;
            InputState current = input.current[player], previous = input.previous[player];
            object pressed = current, released = previous;
            typeof(InputState).GetField(button).SetValue(pressed, ButtonState.Pressed);
            typeof(InputState).GetField(button).SetValue(released, ButtonState.Released);
            input.current[player] = (InputState)pressed;
            input.previous[player] = (InputState)released;
            top().update(frame());
            input.current[player] = current;
            input.previous[player] = previous;
        }

        /// <summary>
        /// Updates the state for the given number of sixtieth-of-a-second frames.
        /// </summary>
        internal static void step(GameState state, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                state.update(frame());
            }
        }

        /// <summary>
        /// Holds F11 down, as the keyboard reports it, through two frames of the state, twice
        /// with a frame between: full screen is toggled once a press, on and back off. Full
        /// screen here covers the desktop: a display mode switch under Xvfb can hang SDL's quit.
        /// </summary>
        internal static void assertF11TogglesOncePerPress(GameState state)
        {
            List<Keys> keys = staticField<List<Keys>>(typeof(Keyboard), "_keys");
            GraphicsDeviceManager graphics = melnefen.graphics.GraphicsCore.getSingleton.Graphics;
            graphics.HardwareModeSwitch = false;
            bool windowed = graphics.IsFullScreen;
            for (int press = 1; press <= 2; press++)
            {
                keys.Add(Keys.F11);
                step(state, 2);
                keys.Remove(Keys.F11);
                step(state, 1);
                Assert.Equal(press == 1 ? !windowed : windowed, graphics.IsFullScreen);
            }
        }

        /// <summary>
        /// The name of the player's current state.
        /// </summary>
        internal static string state(Player player)
        {
            return field<PlayerState>(player, "_currentState").Name;
        }

        /// <summary>
        /// A private instance field of the object, declared by its type or a base type.
        /// </summary>
        internal static T field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null) return (T)info.GetValue(owner);
            }
            throw new MissingFieldException(name);
        }

        internal static T staticField<T>(Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Runs the action on the game's thread and hands back what it threw.
        /// </summary>
        public void run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new Exception("on the game thread", error);
            }
        }

        /// <summary>
        /// A frame of the given seconds, as the game's clock hands it to the states.
        /// </summary>
        public static GameTime frame(float seconds = 1 / 60f)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        public void Dispose()
        {
            run(() => Game.Dispose());
            _work.CompleteAdding();
            _thread.Join();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
