/*
 * Plays the boss stage through the Gra harness. A save set to level 3 is played to the level exit,
 * which loads the boss stage instead of a normal level. The save that Tools reads back shows where
 * the game stands, with boss at 1 while the boss stage is pending and back at 0 after it.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace GreatVikingsAdventures.Tests
{
    public class BossTests
    {
        [Fact]
        public void AfterTheThirdLevelTheBossIsFoughtAndBeatenThenANormalLevelLoads()
        {
            var save = Gra.Nowy();
            save.level = 3;
            using var gra = new Gra(save: save);
            gra.Graj();
            // x = 38.5 * 64 = 2464 is the exit spot that the level tests also use.
            gra.Level.bohater = new Vector2(38.5f * 64, 512);
            gra.Until(() => GameState.stateGame == GameState.StateGame.LoadingLevel);
            gra.Gotowy();
            Assert.Equal((4, 1), (Tools.LoadGame().level, Tools.LoadGame().boss));
            var boss = gra.Boss;
            // With GameLevel gone, Etap in Gra falls back to the boss stage.
            Assert.Null(gra.Level);
            Assert.Equal(120, boss.wrogowie[0].energia);

            // 90 px left of the boss is within reach of the attack button at 1170,650. The loop
            // stops once the boss is gone, or after 20 taps.
            boss.bohater = boss.wrogowie[0].poz - new Vector2(90, 0);
            for (int i = 0; i < 20 && boss.wrogowie.Count > 0; i++)
                gra.Tap(gra.L(1170, 650));
            Assert.Empty(boss.wrogowie);
            gra.Until(() => GameState.stateGame == GameState.StateGame.LoadingLevel);
            gra.Gotowy();
            Assert.NotNull(gra.Level);
            Assert.Equal((5, 0), (Tools.LoadGame().level, Tools.LoadGame().boss));
        }

        [Fact]
        public void LosingAllEnergyToTheBossShowsTheDeathPrompt()
        {
            var save = Gra.Nowy();
            save.boss = 1;
            save.level = 4;
            save.energia = 20;
            using var gra = new Gra(save: save);
            gra.Graj();
            // 20 energy and 40 px from the boss lets the boss drain the hero without any tapping.
            gra.Boss.bohater = gra.Boss.wrogowie[0].poz - new Vector2(40, 0);
            gra.Until(() => gra.Boss.drawConfirmDeath);
            Assert.Equal(0, gra.Boss.energia);
        }
    }
}
