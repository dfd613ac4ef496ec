/*
 * Groups the game's persistence helpers with starting values and an enemy energy formula. HeroAttr
 * holds the hero's progress. SaveGameFile writes it as 34 four-byte integers in a fixed order, and
 * LoadGame reads them back in exactly that order. Reset builds the starting state and writes it to
 * both save files; LoadGame calls Reset when neither file exists. GameSetup holds the sound
 * settings, which are stored the same way in a separate three-integer file. All files live in the
 * MyDocuments special folder, and booleans are stored as 1 for true and 2 for false.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Framework;
using System.IO;
using Java.IO;
using Microsoft.Xna.Framework.Media;
using Android.Content.Res;
using Java.Math;

namespace GreatVikingsAdventures
{
    public class Tools
    {
        /// <summary>
        /// Decodes an asset from the Android asset manager straight into a texture, closing the
        /// stream once decoding finishes.
        /// </summary>
        public static Texture2D LoadTexture(string file, GraphicsDevice graphicsDevice)
        {
            Texture2D texture2D;
            Stream stream = Game.Activity.Assets.Open(file);
            texture2D = Texture2D.FromStream(graphicsDevice, stream);
            stream.Dispose();
            return texture2D;
        }

        /// <summary>
        /// The field order here does not match the file layout; only the write order in
        /// SaveGameFile and the read order in LoadGame define the layout.
        /// </summary>
        public struct HeroAttr
        {
            public int wersja;

            public int ktHero;

            public int pkt, pktZebrane, pktNext, pktRozdane;

            public int zloto;

            public int runy;

            public int toporki;

            public int strzaly;

            public int miecz1, miecz2, miecz3;

            public int toporek1, toporek2, toporek3;

            public int strzala1, strzala2, strzala3;

            public bool vip;

            public int energia;

            public int level, level2;

            public bool ragnarUnlock;

            public int boss;

            public bool help;

            public int weapon;

            public int enemyMoc2;
            public int enemyMoc3, enemyMoc4, enemyMoc5;
            public int ostEnemy;

            public int countAds;

            public int purchase;
        };

        /// <summary>
        /// Sets the three tiers of the sword, axe and arrow values and leaves every other field as
        /// passed. Because the struct arrives by value, the caller must use the returned copy.
        /// </summary>
        public static HeroAttr UstawStartoweParametryBroni(HeroAttr heroAttr)
        {
            heroAttr.miecz1 = 17;
            heroAttr.miecz2 = 25;
            heroAttr.miecz3 = 40;

            heroAttr.toporek1 = 15;
            heroAttr.toporek2 = 23;
            heroAttr.toporek3 = 38;

            heroAttr.strzala1 = 15;
            heroAttr.strzala2 = 23;
            heroAttr.strzala3 = 38;

            return heroAttr;
        }
        /// <summary>
        /// Writes 34 integers, 136 bytes, in BitConverter's native byte order. Adding, removing or
        /// reordering a write breaks LoadGame unless it changes in step.
        /// </summary>
        public static void SaveGameFile(HeroAttr heroAttr, string f)
        {
            FileOutputStream f1 = new FileOutputStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), f));

            // Booleans become 1 or 2. LoadGame tests for 1, so any other value, including 0 from a
            // short file, reads back as false.
            int v = (heroAttr.vip == true) ? 1 : 2;
            int r = (heroAttr.ragnarUnlock == true) ? 1 : 2;
            int h = (heroAttr.help == true) ? 1 : 2;
            f1.Write(BitConverter.GetBytes(heroAttr.wersja));
            f1.Write(BitConverter.GetBytes(heroAttr.energia));
            f1.Write(BitConverter.GetBytes(heroAttr.ktHero));
            f1.Write(BitConverter.GetBytes(heroAttr.level));
            f1.Write(BitConverter.GetBytes(heroAttr.level2));
            f1.Write(BitConverter.GetBytes(heroAttr.miecz1));
            f1.Write(BitConverter.GetBytes(heroAttr.miecz2));
            f1.Write(BitConverter.GetBytes(heroAttr.miecz3));
            f1.Write(BitConverter.GetBytes(heroAttr.pkt));
            f1.Write(BitConverter.GetBytes(heroAttr.pktNext));
            f1.Write(BitConverter.GetBytes(heroAttr.pktRozdane));
            f1.Write(BitConverter.GetBytes(heroAttr.pktZebrane));
            f1.Write(BitConverter.GetBytes(r));
            f1.Write(BitConverter.GetBytes(heroAttr.runy));
            f1.Write(BitConverter.GetBytes(heroAttr.strzala1));
            f1.Write(BitConverter.GetBytes(heroAttr.strzala2));
            f1.Write(BitConverter.GetBytes(heroAttr.strzala3));
            f1.Write(BitConverter.GetBytes(heroAttr.strzaly));
            f1.Write(BitConverter.GetBytes(heroAttr.toporek1));
            f1.Write(BitConverter.GetBytes(heroAttr.toporek2));
            f1.Write(BitConverter.GetBytes(heroAttr.toporek3));
            f1.Write(BitConverter.GetBytes(heroAttr.toporki));
            f1.Write(BitConverter.GetBytes(v));
            f1.Write(BitConverter.GetBytes(heroAttr.zloto));
            f1.Write(BitConverter.GetBytes(heroAttr.boss));
            f1.Write(BitConverter.GetBytes(h));
            f1.Write(BitConverter.GetBytes(heroAttr.weapon));
            f1.Write(BitConverter.GetBytes(heroAttr.enemyMoc2));
            f1.Write(BitConverter.GetBytes(heroAttr.enemyMoc3));
            f1.Write(BitConverter.GetBytes(heroAttr.enemyMoc4));
            f1.Write(BitConverter.GetBytes(heroAttr.enemyMoc5));
            f1.Write(BitConverter.GetBytes(heroAttr.ostEnemy));
            f1.Write(BitConverter.GetBytes(heroAttr.countAds));
            f1.Write(BitConverter.GetBytes(heroAttr.purchase));
            f1.Flush();
            f1.Close();
        }


        public struct GameSetup
        {
            public int wersja;

            public bool music;

            public bool sfx;
        };

        
        /// <summary>
        /// Keeps two identical copies of the save. Each write is retried once after an exception. A
        /// second failure on the first file propagates and leaves the second copy unwritten.
        /// </summary>
        public static void SaveGame(HeroAttr heroAttr)
        {
            try
            {
                SaveGameFile(heroAttr, "gva.sav");
            }
            catch
            {
                SaveGameFile(heroAttr, "gva.sav");
            }


            try
            {
                SaveGameFile(heroAttr, "gva2.sav");
            }
            catch
            {
                SaveGameFile(heroAttr, "gva2.sav");
            }
        }

        /// <summary>
        /// When ile is 1 the result is 10 whatever moc is. Otherwise it is (ile-1)*moc plus a
        /// random value from moc/3 up to moc-2, since Random.Next excludes its upper bound. For
        /// example, ile 3 and moc 30 give 60 + Next(10, 29), which is 70 to 88. With boss set, the
        /// result is always ile*moc, here 90. When ile is not 1, moc must be at least 1, or Next
        /// gets a minimum above its maximum and throws.
        /// </summary>
        public static int GetEnemyEne(int ile, int moc, bool boss)
        {
            int mocEnemy = moc;

            Random rand = Random.Shared;
            if (ile == 1)
            {
                mocEnemy = 10;

            }
            else
            {
                mocEnemy = ((ile - 1) * moc) + rand.Next(moc / 3, moc - 1);
            }

            if (boss)
            {
                mocEnemy = ile * moc;
            }

            return mocEnemy;
        }

        /// <summary>
        /// Starts a new game and overwrites both save files; nothing is returned, so callers reload
        /// through LoadGame.
        /// </summary>
        public static void Reset()
        {
            HeroAttr heroAttr1 = new HeroAttr();

            heroAttr1.wersja = 1;

            heroAttr1.pkt = 1;
            heroAttr1.pktNext = 1;
            heroAttr1.pktRozdane = 0;
            heroAttr1.pktZebrane = 0;
            heroAttr1.ktHero = 1;

            heroAttr1.runy = 25;
            heroAttr1.strzaly = 15;
            heroAttr1.toporki = 15;
            heroAttr1.zloto = 0;
            heroAttr1.vip = false;

            heroAttr1.energia = 70;

            heroAttr1.level = 1;
            heroAttr1.level2 = 1;

            heroAttr1.ragnarUnlock = false;

            heroAttr1.boss = 0;

            heroAttr1.help = true;

            // The result is assigned back because the helper works on a copy of the struct.
            heroAttr1 = UstawStartoweParametryBroni(heroAttr1);

            heroAttr1.weapon = 1;


            heroAttr1.enemyMoc2 = 30;
            heroAttr1.enemyMoc3 = 30;
            heroAttr1.enemyMoc4 = 30;
            heroAttr1.enemyMoc5 = 30;
            heroAttr1.ostEnemy = 0;
            heroAttr1.countAds = 0;
            heroAttr1.purchase = 0;

            SaveGame(heroAttr1);
        }



        /// <summary>
        /// Returns the saved hero state, creating the starting save first if neither copy exists.
        /// </summary>
        public static HeroAttr LoadGame()
        {
            HeroAttr heroAttr1 = new HeroAttr();


            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "gva.sav");
            string dir2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "gva2.sav");
            if (!System.IO.File.Exists(dir) && !System.IO.File.Exists(dir2))
            {
                Reset();
            }

            // gva.sav is preferred; gva2.sav is used when the first copy is missing or shorter than a
            // whole save, as an interrupted save leaves it.
            if ((!System.IO.File.Exists(dir) || new System.IO.FileInfo(dir).Length < 34*4) && System.IO.File.Exists(dir2))
            {
                dir = dir2;
            }

            // Reads up to 136 bytes. If the chosen file is shorter, the rest of the buffer stays
            // zero, so the trailing fields load as 0 and their flags as false.
            FileInputStream inStream = new FileInputStream(dir);


            byte[] bytes = new byte[34*4];
            inStream.Read(bytes);
            inStream.Close();

            // 136 bytes divided by 4 gives the 34 integers.
            var gameInts = new int[bytes.Length / sizeof(uint)];
            for (var i = 0; i < gameInts.Length; ++i)
            {
                gameInts[i] = BitConverter.ToInt32(bytes, i * sizeof(uint));
            }


            // The index p must advance in exactly the order SaveGameFile writes, with one step per
            // field.
            int p = 0;

            heroAttr1.wersja = gameInts[p++];

            heroAttr1.energia = gameInts[p++];
            heroAttr1.ktHero = gameInts[p++];
            heroAttr1.level = gameInts[p++];
            heroAttr1.level2 = gameInts[p++];
            heroAttr1.miecz1 = gameInts[p++];
            heroAttr1.miecz2 = gameInts[p++];
            heroAttr1.miecz3 = gameInts[p++];
            heroAttr1.pkt = gameInts[p++];
            heroAttr1.pktNext = gameInts[p++];
            heroAttr1.pktRozdane = gameInts[p++];
            heroAttr1.pktZebrane = gameInts[p++];
            int r = gameInts[p++];
            heroAttr1.ragnarUnlock = r == 1;
            heroAttr1.runy = gameInts[p++];
            heroAttr1.strzala1 = gameInts[p++];
            heroAttr1.strzala2 = gameInts[p++];
            heroAttr1.strzala3 = gameInts[p++];
            heroAttr1.strzaly = gameInts[p++];
            heroAttr1.toporek1 = gameInts[p++];
            heroAttr1.toporek2 = gameInts[p++];
            heroAttr1.toporek3 = gameInts[p++];

            heroAttr1.toporki = gameInts[p++];
            int v = gameInts[p++];
            heroAttr1.vip = v == 1;

            heroAttr1.zloto = gameInts[p++];
            heroAttr1.boss = gameInts[p++];


            int w = gameInts[p++];
            heroAttr1.help = w == 1;
            heroAttr1.weapon = gameInts[p++];

            heroAttr1.enemyMoc2 = gameInts[p++];
            heroAttr1.enemyMoc3 = gameInts[p++];
            heroAttr1.enemyMoc4 = gameInts[p++];
            heroAttr1.enemyMoc5 = gameInts[p++];
            heroAttr1.ostEnemy = gameInts[p++];
            heroAttr1.countAds = gameInts[p++];
            heroAttr1.purchase = gameInts[p++];

            // Energy is capped at 70, the same value Reset starts with.
            if (heroAttr1.energia > 70)
                heroAttr1.energia = 70;


            return heroAttr1;
        }

        /// <summary>
        /// Writes three integers, 12 bytes: the version, then music and sfx as 1 or 2.
        /// </summary>
        public static void SaveGameSetup(GameSetup gameSetup)
        {

            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "gva.set");

            int m = (gameSetup.music == true) ? 1 : 2;
            int s = (gameSetup.sfx == true) ? 1 : 2;
            FileOutputStream f = new FileOutputStream(path);

            f.Write(BitConverter.GetBytes(gameSetup.wersja));
            f.Write(BitConverter.GetBytes(m));
            f.Write(BitConverter.GetBytes(s));
            f.Flush();
            f.Close();
        }

        public static GameSetup LoadGameSetup()
        {
            GameSetup gameSetup = new GameSetup();

            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "gva.set");

            // On first run, defaults are written before reading, so the read below always finds a
            // file.
            if (!System.IO.File.Exists(dir))
            {

                gameSetup.wersja = 1;
                gameSetup.music = true;
                gameSetup.sfx = true;

                SaveGameSetup(gameSetup);


            }

            FileInputStream inStream = new FileInputStream(dir);

            int p = 0;

            // 12 bytes hold the three integers written by SaveGameSetup.
            byte[] bytes = new byte[1*12];
            inStream.Read(bytes);


            inStream.Close();

            var gameInts = new int[bytes.Length/ sizeof(uint)];
            for (var i = 0; i < gameInts.Length; ++i)
            {
                gameInts[i] = BitConverter.ToInt32(bytes, i * sizeof(uint));
            }

            gameSetup.wersja = gameInts[p++];
            int m = gameInts[p++];
            gameSetup.music = m == 1;
            int s = gameInts[p++];
            gameSetup.sfx = s == 1;

            return gameSetup;
        }
    }
}
