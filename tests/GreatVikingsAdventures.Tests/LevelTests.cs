/*
 * Plays the first level through the Gra harness by tapping and holding the on-screen controls. The
 * helpers below turn each control's spot in the 1280x720 layout into a screen point. Many tests
 * set GameLevel.bohater directly to skip the walk, then run frames until the game reacts. Results
 * are read from the level's public fields and from the save and settings that Tools reads back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace GreatVikingsAdventures.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Each helper calls L with one centring offset against the current viewport, so the points
        /// follow the window size.
        /// </summary>
        static Vector2 Prawo(Gra g) => g.L(240, 650);
        static Vector2 Lewo(Gra g) => g.L(110, 650);
        static Vector2 Bron(Gra g) => g.L(910, 650);
        static Vector2 Skok(Gra g) => g.L(1040, 650);
        static Vector2 Atak(Gra g) => g.L(1170, 650);
        static Vector2 Pauza(Gra g) => g.L(1180, 60);
        static Vector2 Ok(Gra g) => g.L(572, 400);
        static Vector2 Anuluj(Gra g) => g.L(736, 400);

        [Fact]
        public void TheChosenHeroRunsJumpsAndLands()
        {
            using var gra = new Gra();
            gra.Graj();
            Vector2 start = gra.Level.bohater;
            gra.Hold(Prawo(gra), 20);
            // 20 held frames should carry the hero 90 to 110 px, about 5 px a frame, with no
            // change in height.
            Assert.InRange(gra.Level.bohater.X - start.X, 90, 110);
            Assert.Equal(start.Y, gra.Level.bohater.Y);

            gra.Tap(Skok(gra));
            gra.Frames(5);
            // Y grows downwards, so five frames after the jump tap the hero must be over 40 px
            // above the ground. Another 60 frames are enough to land back on it exactly.
            Assert.True(gra.Level.bohater.Y < start.Y - 40);
            gra.Frames(60);
            Assert.Equal(start.Y, gra.Level.bohater.Y);
        }

        [Fact]
        public void TheHeroStaysInsideTheMap()
        {
            using var gra = new Gra();
            gra.Graj();
            gra.Hold(Lewo(gra), 60);
            // 60 frames of walking left would go far past the edge. The hero must end between x 24
            // and x 29.
            Assert.InRange(gra.Level.bohater.X, 24, 29);
        }

        [Fact]
        public void EnemiesWalkToAndFroOnTheirGround()
        {
            using var gra = new Gra();
            gra.Graj();
            var wrog = gra.Level.wrogowie[0];
            // X is tracked for its lowest and highest value over 300 frames, while Y must never
            // change.
            float start = wrog.poz.X, min = start, max = start, y = wrog.poz.Y;
            for (int i = 0; i < 300; i++)
            {
                gra.Frames(1);
                min = System.Math.Min(min, wrog.poz.X);
                max = System.Math.Max(max, wrog.poz.X);
                Assert.Equal(y, wrog.poz.Y);
            }
            // Each turn must lie 120 to 128 px from the start, which is at most two 64-px tiles
            // either way.
            Assert.InRange(start - min, 120, 2 * 64);
            Assert.InRange(max - start, 120, 2 * 64);
        }

        [Fact]
        public void EachWeaponKillsAnEnemyWhoseCoinAddsGold()
        {
            using var gra = new Gra();
            gra.Graj();
            var level = gra.Level;
            for (int bron = 1; bron <= 3; bron++)
            {
                // The weapon button is tapped until the wanted weapon comes up, so the test does
                // not depend on the cycling order.
                while (level.heroAttr.weapon != bron)
                    gra.Tap(Bron(gra));
                var wrog = level.wrogowie[0];
                int amunicja = level.heroAttr.toporki + level.heroAttr.strzaly;
                level.bohater = wrog.poz - new Vector2(80, 0);
                gra.Tap(Atak(gra));
                gra.Until(() => !level.wrogowie.Contains(wrog));
                // Weapon 1 uses no ammunition, while weapons 2 and 3 each use one axe or arrow.
                Assert.Equal(bron == 1 ? 0 : 1, amunicja - level.heroAttr.toporki - level.heroAttr.strzaly);

                int zloto = level.heroAttr.zloto;
                // The dropped coin is the newest entry in monety. Standing 32 px below it for two
                // frames picks it up.
                level.bohater = level.monety[level.monety.Count - 1].pozycja + new Vector2(0, 32);
                gra.Frames(2);
                Assert.Equal(zloto + 1, level.heroAttr.zloto);
            }
            // Both counts start at 15, so one axe and one arrow were used.
            Assert.Equal((14, 14), (level.heroAttr.toporki, level.heroAttr.strzaly));
        }

        [Fact]
        public void WithNoAxesLeftNothingIsThrown()
        {
            var save = Gra.Nowy();
            // Weapon 2 throws axes, so with none left the attack must leave the enemy alive.
            save.weapon = 2;
            save.toporki = 0;
            using var gra = new Gra(save: save);
            gra.Graj();
            var wrog = gra.Level.wrogowie[0];
            gra.Level.bohater = wrog.poz - new Vector2(80, 0);
            gra.Tap(Atak(gra));
            gra.Frames(10);
            Assert.Contains(wrog, gra.Level.wrogowie);
            Assert.Equal(0, gra.Level.heroAttr.toporki);
        }

        [Fact]
        public void DeathAsksOkPlaysAgainCancelQuits()
        {
            var save = Gra.Nowy();
            save.energia = 10;
            using var gra = new Gra(save: save);
            gra.Graj();
            var level = gra.Level;
            Vector2 start = level.bohater;
            level.heroAttr.zloto = 5;
            level.bohater = level.wrogowie[0].poz;
            // 10 energy lets standing on the enemy end the hero quickly.
            gra.Until(() => level.drawConfirmDeath);
            Assert.Equal(0, level.energia);

            gra.Tap(Ok(gra));
            gra.Until(() => !level.drawConfirmDeath && (int)Gra.Pole(level, "faza") == 1);
            // OK restarts the level: the hero is back at the start, energy is back to the saved
            // 10, and the 5 gold set above is lost because it was never saved. All three enemies
            // are there again.
            Assert.Equal((start, 10, 0, 3), (level.bohater, level.energia, level.heroAttr.zloto, level.wrogowie.Count));

            level.bohater = level.wrogowie[0].poz;
            gra.Until(() => level.drawConfirmDeath);
            gra.Tap(Anuluj(gra));
            gra.Until(() => GameState.stateGame == GameState.StateGame.MainMenu);
        }

        [Fact]
        public void FallingIntoAGapIsDeath()
        {
            using var gra = new Gra();
            gra.Graj();
            // x = 14.5 * 64 = 928 is over a gap, so the hero falls and dies.
            gra.Level.bohater = new Vector2(14.5f * 64, 512);
            gra.Until(() => gra.Level.drawConfirmDeath);
        }

        [Fact]
        public void PauseResumesTogglesMusicAndQuitsAfterConfirmation()
        {
            using var gra = new Gra();
            gra.Graj();
            var level = gra.Level;
            gra.Tap(Pauza(gra));
            Assert.True(level.pause && level.cPause);
            float x = level.bohater.X;
            // While paused, holding right must not move the hero.
            gra.Hold(Prawo(gra), 5);
            Assert.Equal(x, level.bohater.X);

            // The pause screen's button at 640,320 switches music off. This is saved to settings
            // and the volume drops to 0. The button at 500,320 resumes play.
            gra.Tap(gra.L(640, 320));
            Assert.False(Tools.LoadGameSetup().music);
            Assert.Equal(0f, MediaPlayer.Volume);
            gra.Tap(gra.L(500, 320));
            Assert.False(level.pause || level.cPause);

            gra.Tap(Pauza(gra));
            // The quit button at 780,320 swaps the pause screen for the confirm dialog. Cancel
            // then ends both the dialog and the pause.
            gra.Tap(gra.L(780, 320));
            Assert.True(level.cConfirm && !level.cPause);
            gra.Tap(Anuluj(gra));
            Assert.False(level.cConfirm || level.pause);

            gra.Tap(Pauza(gra));
            gra.Tap(gra.L(780, 320));
            gra.Tap(Ok(gra));
            gra.Until(() => GameState.stateGame == GameState.StateGame.MainMenu);
        }

        [Fact]
        public void UpgradeSpendsTenRunesOnAPowerOnlyWhileThereAreTen()
        {
            using var gra = new Gra();
            gra.Graj();
            // The button at 1080,60 opens the upgrade screen and pauses play.
            gra.Tap(gra.L(1080, 60));
            Assert.True(gra.Level.cUpgradeWeapon && gra.Level.pause);
            // The hero starts with 25 runes. The first two upgrades cost 10 each (25 to 15 to 5),
            // so miecz1 goes from 17 to 19. The third upgrade and the one at 790,260 find only 5
            // runes, so strzala1 stays at 15.
            for (int i = 0; i < 3; i++)
                gra.Tap(gra.L(490, 260));
            gra.Tap(gra.L(790, 260));
            var h = Tools.LoadGame();
            Assert.Equal((5, 19, 15), (h.runy, h.miecz1, h.strzala1));
            gra.Tap(gra.L(640, 425));
            Assert.False(gra.Level.cUpgradeWeapon || gra.Level.pause);
        }

        [Fact]
        public void TheExitSavesTheGoldAndTheNextLevelLoads()
        {
            using var gra = new Gra();
            gra.Graj();
            var level = gra.Level;
            // Picking up the first coin gives 1 gold before the hero is moved to the exit.
            level.bohater = level.monety[0].pozycja + new Vector2(0, 32);
            gra.Frames(2);
            level.bohater = new Vector2(38.5f * 64, 512);
            gra.Until(() => GameState.stateGame == GameState.StateGame.LoadingLevel);
            var h = Tools.LoadGame();
            // The save now holds level 2, the 1 picked-up gold, and no pending boss.
            Assert.Equal((2, 1, 0), (h.level, h.zloto, h.boss));
            gra.Gotowy();
            Assert.NotSame(level, gra.Level);
        }
    }
}
