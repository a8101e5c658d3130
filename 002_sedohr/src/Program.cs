namespace sedohr
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (SedohrGame game = new SedohrGame())
            {
                game.Run();
            }
        }
    }
#endif
}
