/*
 * Builds the game, registers an ad manager service and a touch screen component, then runs it; the
 * using block disposes the game once Run returns.
 */
using AdMobBuddy;

namespace GreatVikingsAdventures
{
    public static class Program
    {
        public static GreatVikingsAdventures Create()
        {
            var game = new GreatVikingsAdventures();
            game.Services.AddService<IAdManager>(new AdManager());
            game.Components.Add(new TouchScreen(game));
            return game;
        }

        static void Main()
        {
            using (var game = Create())
                game.Run();
        }
    }
}
