/*
 * Tests the save and settings files through Tools alone, without running the game. It covers the
 * defaults written on first start, a full round trip, the fallback to the second save file, the
 * energy cap and enemy energy.
 */
using System.IO;
using Xunit;

namespace GreatVikingsAdventures.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void FirstStartWritesTheDefaults()
        {
            var h = Gra.Nowy();
            // A first load writes both save copies.
            Assert.True(File.Exists(Gra.Plik("gva.sav")) && File.Exists(Gra.Plik("gva2.sav")));
            Assert.Equal((1, 1, 70, 25, 15, 15, 0, 1, 0, false), (h.ktHero, h.level, h.energia, h.runy, h.strzaly, h.toporki, h.zloto, h.weapon, h.boss, h.vip));
            Assert.Equal((17, 15, 15, 40, 38, 38), (h.miecz1, h.toporek1, h.strzala1, h.miecz3, h.toporek3, h.strzala3));
        }

        [Fact]
        public void EverySavedValueComesBackInItsPlace()
        {
            var h = new Tools.HeroAttr { vip = true, ragnarUnlock = true, help = false };
            var pola = typeof(Tools.HeroAttr).GetFields();
            // HeroAttr is a struct, so the fields are set on one boxed copy. SetValue on the
            // unboxed value would change only a temporary copy. Each int field gets 100 plus its
            // index, so values that land in the wrong place would not match.
            object box = h;
            for (int i = 0; i < pola.Length; i++)
                if (pola[i].FieldType == typeof(int))
                    pola[i].SetValue(box, 100 + i);
            // Energy is set to 50 because loading caps it at 70, and 100 plus its index would not
            // come back unchanged.
            typeof(Tools.HeroAttr).GetField("energia").SetValue(box, 50);
            Tools.SaveGame((Tools.HeroAttr)box);
            Assert.Equal((Tools.HeroAttr)box, Tools.LoadGame());
        }

        [Fact]
        public void TheSecondCopyIsReadWhenTheFirstIsMissing()
        {
            var h = Gra.Nowy();
            h.zloto = 123;
            Tools.SaveGame(h);
            // With gva.sav gone, the value must come from gva2.sav.
            File.Delete(Gra.Plik("gva.sav"));
            Assert.Equal(123, Tools.LoadGame().zloto);
        }

        [Fact]
        public void EnergyAboveSeventyLoadsAsSeventy()
        {
            var h = Gra.Nowy();
            h.energia = 95;
            Tools.SaveGame(h);
            Assert.Equal(70, Tools.LoadGame().energia);
        }

        [Fact]
        public void SettingsStartOnAndRoundTrip()
        {
            Gra.Czysc();
            var s = Tools.LoadGameSetup();
            Assert.True(s.music && s.sfx);
            s.music = false;
            Tools.SaveGameSetup(s);
            Assert.Equal(s, Tools.LoadGameSetup());
        }

        [Fact]
        public void EnemyEnergyGrowsWithTheLevel()
        {
            // These cases expect 10 for arguments (1, 30, false) and a fixed 90 when the last
            // argument is true. With false at 3, 50 draws must all fall in 70 to 88.
            Assert.Equal(10, Tools.GetEnemyEne(1, 30, false));
            Assert.Equal(90, Tools.GetEnemyEne(3, 30, true));
            for (int i = 0; i < 50; i++)
                Assert.InRange(Tools.GetEnemyEne(3, 30, false), 70, 88);
        }
    }
}
