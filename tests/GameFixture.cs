using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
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
