namespace Motoblast
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            using (Moto game = new Moto())
            {
                game.graphics.PreferMultiSampling = false; // Mesa's software renderer crashes in multisampled draws
                game.Components.Add(new Stubs.VirtualGamePad(game));
                game.Run();
            }
        }
    }
}
