/*
 * Once at least 15 seconds of game time have built up, calls Print on each profiler in
 * Profiler.AllProfilers and then writes a blank debug line. ProfileMarker calls Start when it is
 * created and Stop when it is disposed, so a using block brackets the code inside it.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace Motoblast
{
    class ProfilerComponent : GameComponent
    {
        double totalTime;

        public ProfilerComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            totalTime += gameTime.ElapsedGameTime.TotalSeconds;
            // The elapsed total passed to Print can exceed 15 seconds if a frame overshoots; it
            // then restarts from zero.
            if (totalTime >= 15)
            {
                foreach (Profiler profiler in Profiler.AllProfilers)
                {
                    profiler.Print(totalTime);
                }

                Debug.WriteLine(String.Empty);
                totalTime = 0;
            }
            
        }
    }


    struct ProfileMarker : IDisposable
    {
        Profiler profiler;

        public ProfileMarker(Profiler profiler)
        {
            this.profiler = profiler;  
            profiler.Start();
        }

        public void Dispose()
        {
            profiler.Stop();
        }
    }
}
