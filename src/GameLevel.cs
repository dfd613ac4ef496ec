/*
 * Runs one side-scrolling level from a text map. LoadLevel loads the saved hero, the sprite sheets
 * and the map, then Ustaw places every figure; it must run before Update or Draw, which use those
 * fields. Update reads the touches once per frame for every Klik, steps the fade phase and the
 * open dialog, and calls Graj for one frame of play. Draw works out kamera, which Ekran then uses,
 * and draws the map, the figures, the HUD, any dialog and the black fade layer last. Subclasses
 * may change the map file, the upgrade button, enemy movement, enemy death, the end action and the
 * extra HUD.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace GreatVikingsAdventures
{
    /// <summary>
    /// One level on a tile map from the assets. Phase 0 fades in from black, phase 1 plays, phase 2 fades to black and
    /// then does what GameState.blackScreenFinish says. World positions are pixels of the map, the feet of a figure.
    /// </summary>
    class GameLevel : DrawableGameComponent
    {
        /// <summary>
        /// An enemy: poz is its feet, start the X where it was placed (the centre of its patrol),
        /// dx its step per frame whose sign also sets its facing, and klatka its frame in the tile
        /// sheet.
        /// </summary>
        protected internal class Wrog
        {
            public Vector2 poz;
            public float start;
            public float dx = 1.5f;
            public int energia;
            public string klatka;
        }

        /// <summary>
        /// A thrown axe or arrow: droga adds up the pixels it has flown, and it is removed past 12
        /// tiles.
        /// </summary>
        class Pocisk
        {
            public Vector2 poz;
            public float dx, droga;
            public int moc;
            public string klatka;
        }

        Game game;

        public bool cConfirm, pause, cPause, cUpgradeWeapon, drawConfirmDeath;
        /// <summary>
        /// Nothing in this class reads these three; they are only set here.
        /// </summary>
        public bool cQuitGame, cNextGame, cLevelComplete;
        public bool loadingStart, loadingComplete;

        /// <summary>
        /// The layout size: every UI and world coordinate is in this 1280x720 space until
        /// SetupScale and Ui map it to the screen.
        /// </summary>
        int maxWidth = 1280;
        int maxHeight = 720;
        const int gora = 80; // the map starts below the HUD
        /// <summary>
        /// The hero's height in pixels, used for his hitbox, his wall probes and his head bump.
        /// </summary>
        const float wysBohatera = 90;

        SpriteSheet gui, confirmTexture, font, heroTexture, kafle;
        SoundEffect sfx;

        protected internal Tools.HeroAttr heroAttr;
        Tools.GameSetup gameSetup;

        /// <summary>
        /// mapa holds one string per row; szerokosc is the longest of the first kafelIlHeight rows,
        /// counted in tiles.
        /// </summary>
        string[] mapa;
        int szerokosc;
        /// <summary>
        /// The world X at the left edge of the view; Draw sets it, so Ekran always uses the value
        /// from the latest Draw.
        /// </summary>
        float kamera;
        protected internal Vector2 bohater;
        /// <summary>
        /// Vertical speed in pixels per frame, with positive meaning downward.
        /// </summary>
        float vy;
        bool naZiemi;
        SpriteEffects kierunek = SpriteEffects.None;
        protected internal int energia;
        /// <summary>
        /// nietykalny counts the frames of protection left after a hit, atak the frames of attack
        /// animation left, and klatkaHero the current hero animation frame.
        /// </summary>
        int nietykalny, atak, klatkaHero;
        protected internal List<Wrog> wrogowie = new List<Wrog>();
        protected internal List<Monety> monety = new List<Monety>();
        List<Pocisk> pociski = new List<Pocisk>();
        GameState.JoyState joy;

        /// <summary>
        /// Opacity of the black layer: 255 is fully black, which is why a level starts hidden and
        /// fades in.
        /// </summary>
        private float mAlphaValue = 255;
        private int faza;
        TouchCollection touchCollection;
        /// <summary>
        /// Two clocks: the Z one steps the fade up to 100 times a second, the other steps the
        /// animation 15 times a second.
        /// </summary>
        TimeSpan nowTimeZ, dtFrameZ, timePerFrameZ, previousFrameChangeTimeZ;
        TimeSpan nowTime, dtFrame, timePerFrame, previousFrameChangeTime;

        /// <summary>
        /// Top-left corners of the buttons in layout space; ok and anuluj sit inside the panel, so
        /// moving panel moves them too.
        /// </summary>
        static readonly Vector2 lewo = new Vector2(60, 600), prawo = new Vector2(190, 600), bron = new Vector2(860, 600),
            skok = new Vector2(990, 600), strzal = new Vector2(1120, 600), pauza = new Vector2(1140, 20), upgrade = new Vector2(1040, 20),
            panel = new Vector2(390, 170), ok = panel + new Vector2(122, 200), anuluj = panel + new Vector2(286, 200);

        public GameLevel(Game game) : base(game)
        {
            this.game = game;
        }

        protected virtual string PlikMapy => "poziom.txt";

        protected virtual bool MaUpgrade => true;

        /// <summary>
        /// Uses the larger of the two ratios, so the layout fills the whole screen and crops one
        /// side. For a 1920x1200 viewport the ratios are 1.5 and 1.667; 1280 times 1.667 is 2133,
        /// so the X offset is (1920-2133)/2, about -107, and the Y offset is 0.
        /// </summary>
        void SetupScale()
        {
            float horScaling = GraphicsDevice.Viewport.Width / ((float)maxWidth);
            float verScaling = GraphicsDevice.Viewport.Height / ((float)maxHeight);
            float max = Math.Max(horScaling, verScaling);
            Settings.ScreenScale = max;

            Settings.ScreenCenterVector = new Vector2((GraphicsDevice.Viewport.Width - maxWidth * max) * 0.5f, (GraphicsDevice.Viewport.Height - maxHeight * max) * 0.5f);
        }

        /// <summary>
        /// Runs before the first Update or Draw. The hero sheet is picked by the saved ktHero.
        /// </summary>
        public void LoadLevel()
        {
            loadingStart = true;
            heroAttr = Tools.LoadGame();
            gameSetup = Tools.LoadGameSetup();

            SpriteSheetLoader loader = new SpriteSheetLoader(game.Content, GraphicsDevice);
            gui = loader.Load("levelgui", game);
            confirmTexture = loader.Load("confirm", game);
            font = loader.Load("font", game);
            heroTexture = loader.Load("selectgui" + heroAttr.ktHero, game);
            kafle = loader.Load("kafle", game);
            sfx = game.Content.Load<SoundEffect>("8");

            using (StreamReader reader = new StreamReader(Microsoft.Xna.Framework.Game.Activity.Assets.Open(PlikMapy)))
            {
                // Dropping \r before splitting on \n keeps CRLF files from leaving a stray
                // character at the end of each row.
                mapa = reader.ReadToEnd().Replace("\r", "").Split('\n');
            }
            // Reads exactly kafelIlHeight rows, so the map file needs at least that many lines.
            for (int r = 0; r < GameSettings.kafelIlHeight; r++)
                szerokosc = Math.Max(szerokosc, mapa[r].Length);

            MediaPlayer.Volume = gameSetup.music ? 0.5f : 0;
            Ustaw();
            loadingComplete = true;
        }

        /// <summary>
        /// Puts the hero, the enemies and the coins where the map has them, with the energy of the save.
        /// </summary>
        void Ustaw()
        {
            energia = heroAttr.energia;
            vy = 0;
            nietykalny = 0;
            atak = 0;
            wrogowie.Clear();
            monety.Clear();
            pociski.Clear();
            // A map cell becomes the centre of its column and the bottom edge of its row, so feet
            // rest on the row's lower edge: cell (2,3) gives (2.5, 4) times kafelSize. Enemy
            // energy comes from the level, with 'B' giving the boss value, and coins are raised 32
            // px.
            for (int r = 0; r < GameSettings.kafelIlHeight; r++)
            {
                for (int k = 0; k < mapa[r].Length; k++)
                {
                    Vector2 p = new Vector2((k + 0.5f) * GameSettings.kafelSize, (r + 1) * GameSettings.kafelSize);
                    char znak = mapa[r][k];
                    if (znak == 'S')
                        bohater = p;
                    else if (znak == 'E' || znak == 'B')
                        wrogowie.Add(new Wrog { poz = p, start = p.X, klatka = znak == 'B' ? "boss" : "wrog", energia = Tools.GetEnemyEne(heroAttr.level, heroAttr.enemyMoc2, znak == 'B') });
                    else if (znak == 'C')
                        monety.Add(new Monety(k) { pozycja = p - new Vector2(0, 32) });
                }
            }
            // Resetting the fade to phase 0 makes a restart after death fade in again, just like a
            // fresh load.
            drawConfirmDeath = false;
            pause = false;
            GameState.blackScreenFinish = GameState.BlackScreenFinish.Game;
            faza = 0;
            mAlphaValue = 255;
        }

        /// <summary>
        /// Converts a world point to a map cell. Columns outside the map width count as wall, so
        /// the level has solid sides. Rows above or below, and cells past a short row, count as
        /// empty, so the hero can fall out of the bottom. For example, x = -1 gives column -1,
        /// which reads as '#'.
        /// </summary>
        char Znak(float x, float y)
        {
            int k = (int)Math.Floor(x / GameSettings.kafelSize);
            int r = (int)Math.Floor(y / GameSettings.kafelSize);
            if (k < 0 || k >= szerokosc)
                return '#';
            if (r < 0 || r >= GameSettings.kafelIlHeight || k >= mapa[r].Length)
                return '.';
            return mapa[r][k];
        }

        protected bool Ziemia(float x, float y)
        {
            return Znak(x, y) == '#';
        }

        /// <summary>
        /// A box whose bottom centre is at the feet.
        /// </summary>
        static Rectangle Pole(Vector2 stopy, float w, float h)
        {
            return new Rectangle((int)(stopy.X - w / 2), (int)(stopy.Y - h), (int)w, (int)h);
        }

        /// <summary>
        /// The enemy's box is the size of its sprite frame.
        /// </summary>
        Rectangle PoleWroga(Wrog w)
        {
            return Pole(w.poz, kafle.Sprite(w.klatka).Size.X, kafle.Sprite(w.klatka).Size.Y);
        }

        /// <summary>
        /// The chosen hero's power of a weapon: 1 sword, 2 axe, 3 arrow.
        /// </summary>
        ref int Moc(int ktBron)
        {
            switch (heroAttr.ktHero * 10 + ktBron)
            {
                case 12: return ref heroAttr.toporek1;
                case 13: return ref heroAttr.strzala1;
                case 21: return ref heroAttr.miecz2;
                case 22: return ref heroAttr.toporek2;
                case 23: return ref heroAttr.strzala2;
                case 31: return ref heroAttr.miecz3;
                case 32: return ref heroAttr.toporek3;
                case 33: return ref heroAttr.strzala3;
                default: return ref heroAttr.miecz1;
            }
        }

        /// <summary>
        /// Maps layout coordinates to screen pixels.
        /// </summary>
        Vector2 Ui(Vector2 layout)
        {
            return layout * Settings.ScreenScale + Settings.ScreenCenterVector;
        }

        /// <summary>
        /// World to screen: shift by the camera, push below the HUD strip, then apply Ui.
        /// </summary>
        Vector2 Ekran(Vector2 swiat)
        {
            return Ui(swiat + new Vector2(-kamera, gora));
        }

        /// <summary>
        /// Hit-tests the touches read this frame against the frame's scaled size, with the edges
        /// excluded. If trzymany is true, any touch that is not released counts, which suits held
        /// movement buttons. Otherwise only a touch that has just gone down counts, so one tap
        /// fires once.
        /// </summary>
        bool Klik(SpriteSheet sheet, string klatka, Vector2 layout, bool trzymany = false)
        {
            Vector2 p = Ui(layout);
            Vector2 size = sheet.Sprite(klatka).Size * Settings.ScreenScale;
            foreach (TouchLocation tl in touchCollection)
            {
                if ((trzymany ? tl.State != TouchLocationState.Released : tl.State == TouchLocationState.Pressed) && tl.Position.X > p.X && tl.Position.X < p.X + size.X && tl.Position.Y > p.Y && tl.Position.Y < p.Y + size.Y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores what to do once the screen is black and starts phase 2; Update takes no input
        /// outside phase 1, so play freezes during the fade.
        /// </summary>
        void Zaciemnij(GameState.BlackScreenFinish koniec)
        {
            GameState.blackScreenFinish = koniec;
            faza = 2;
        }

        /// <summary>
        /// Saves what the stage earned and fades to the next one.
        /// </summary>
        protected void Koniec()
        {
            Tools.SaveGame(heroAttr);
            Zaciemnij(GameState.BlackScreenFinish.Next);
        }

        /// <summary>
        /// Every level divisible by 3 flags a boss before the level number rises: level 3 sets boss
        /// to 1 and becomes level 4.
        /// </summary>
        protected virtual void Wygrana()
        {
            if (heroAttr.level % 3 == 0)
                heroAttr.boss = 1;
            heroAttr.level += 1;
            Koniec();
        }

        /// <summary>
        /// Runs once the fade after Koniec has finished.
        /// </summary>
        protected virtual void Dalej()
        {
            cLevelComplete = true;
        }

        /// <summary>
        /// Shows the death dialog; pause keeps Graj from running under it.
        /// </summary>
        void Smierc()
        {
            energia = 0;
            drawConfirmDeath = true;
            pause = true;
        }

        /// <summary>
        /// Walks to and fro on its ground: it turns at a wall, at an edge or two tiles from where it started.
        /// </summary>
        protected virtual void RuchWroga(Wrog w)
        {
            // przod is the point half a tile ahead. The enemy turns if there is wall at body
            // height, no ground just below, or if it would move more than two tiles from start. A
            // frame spent turning does not move it.
            float nx = w.poz.X + w.dx;
            float przod = nx + Math.Sign(w.dx) * GameSettings.kafelSize / 2;
            if (Ziemia(przod, w.poz.Y - 1) || !Ziemia(przod, w.poz.Y + 1) || Math.Abs(nx - w.start) > 2 * GameSettings.kafelSize)
                w.dx = -w.dx;
            else
                w.poz.X = nx;
        }

        /// <summary>
        /// Drops a coin where the enemy stood.
        /// </summary>
        protected virtual void SmiercWroga(Wrog w)
        {
            monety.Add(new Monety(0) { pozycja = w.poz - new Vector2(0, 32) });
        }

        /// <summary>
        /// The enemy leaves the list before SmiercWroga runs, so an override that ends the stage
        /// already sees it gone.
        /// </summary>
        void Trafienie(Wrog w, int moc)
        {
            w.energia -= moc;
            if (w.energia <= 0)
            {
                wrogowie.Remove(w);
                SmiercWroga(w);
            }
        }

        /// <summary>
        /// Starts 12 frames of attack animation. The sword strikes a box 24 plus one tile wide in
        /// front of the feet: facing right at X = 100 it starts at 100, facing left it ends at 100.
        /// Only the first enemy found is hit. Throws spend one axe or arrow from the ammo that the
        /// ref selects; with none left, nothing is thrown.
        /// </summary>
        void Atak()
        {
            int kier = kierunek == SpriteEffects.None ? 1 : -1;
            atak = 12;
            if (heroAttr.weapon == 1)
            {
                Rectangle zasieg = new Rectangle((int)(kier > 0 ? bohater.X : bohater.X - 24 - GameSettings.kafelSize), (int)(bohater.Y - wysBohatera), 24 + GameSettings.kafelSize, (int)wysBohatera);
                Wrog w = wrogowie.Find(e => zasieg.Intersects(PoleWroga(e)));
                if (w != null)
                    Trafienie(w, Moc(1));
                return;
            }
            ref int ile = ref (heroAttr.weapon == 2 ? ref heroAttr.toporki : ref heroAttr.strzaly);
            if (ile > 0)
            {
                ile--;
                pociski.Add(new Pocisk { poz = bohater - new Vector2(0, 48), dx = kier * 12, moc = Moc(heroAttr.weapon), klatka = heroAttr.weapon == 2 ? "topor" : "strzala" });
            }
        }

        /// <summary>
        /// One frame of play. The pause and upgrade buttons return at once, so nothing else happens
        /// that frame. The weapon cycles 1, 2, 3 and back to 1 through % 3 + 1, and a jump needs
        /// the hero on the ground.
        /// </summary>
        void Graj()
        {
            if (Klik(gui, "pauza", pauza))
            {
                sfx.Play();
                pause = true;
                cPause = true;
                return;
            }
            if (MaUpgrade && Klik(gui, "upgrade", upgrade))
            {
                sfx.Play();
                pause = true;
                cUpgradeWeapon = true;
                return;
            }
            if (Klik(gui, "bron" + heroAttr.weapon, bron))
            {
                sfx.Play();
                heroAttr.weapon = heroAttr.weapon % 3 + 1;
            }
            if (Klik(gui, "atak", strzal))
            {
                sfx.Play();
                Atak();
            }

            joy = Klik(gui, "lewo", lewo, true) ? GameState.JoyState.Left : Klik(gui, "prawo", prawo, true) ? GameState.JoyState.Right : GameState.JoyState.Clear;
            if (Klik(gui, "skok", skok) && naZiemi)
            {
                sfx.Play();
                vy = -16;
            }

            // the hero: across first, then up or down, landing on the top of a ground tile
            float dx = Predkosc(joy);
            // The side probe is 24 px ahead, at the edge of the 48-px hitbox, at the feet,
            // mid-body and head; any wall there blocks the step.
            if (dx != 0)
            {
                kierunek = dx < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                float bok = bohater.X + dx + Math.Sign(dx) * 24;
                if (!Ziemia(bok, bohater.Y - 1) && !Ziemia(bok, bohater.Y - wysBohatera / 2) && !Ziemia(bok, bohater.Y - wysBohatera))
                    bohater.X += dx;
            }
            // Gravity is 0.8 a frame, capped at 15. Landing tests two points 20 px either side and
            // snaps the feet to the top of the tile: with 64-px tiles, ny = 130 becomes 128. A
            // head bump keeps Y and stops the rise.
            vy = Math.Min(vy + 0.8f, 15);
            float ny = bohater.Y + vy;
            naZiemi = false;
            if (vy > 0 && (Ziemia(bohater.X - 20, ny) || Ziemia(bohater.X + 20, ny)))
            {
                ny = (float)Math.Floor(ny / GameSettings.kafelSize) * GameSettings.kafelSize;
                vy = 0;
                naZiemi = true;
            }
            else if (vy < 0 && (Ziemia(bohater.X - 20, ny - wysBohatera) || Ziemia(bohater.X + 20, ny - wysBohatera)))
            {
                ny = bohater.Y;
                vy = 0;
            }
            bohater.Y = ny;

            // The hitbox is taken after the move; both timers count down one frame at a time.
            Rectangle pole = Pole(bohater, 48, wysBohatera);
            if (nietykalny > 0)
                nietykalny--;
            if (atak > 0)
                atak--;

            // Iterates a copy of the list. A touch costs 10 energy and gives 60 frames of
            // protection, so several enemies together still cost only one hit in that time.
            foreach (Wrog w in wrogowie.ToArray())
            {
                RuchWroga(w);
                if (nietykalny == 0 && pole.Intersects(PoleWroga(w)))
                {
                    energia -= 10;
                    nietykalny = 60;
                }
            }

            // A projectile hits the first enemy whose box contains its point, and is removed on a
            // hit, in a wall, or after 12 tiles of flight.
            foreach (Pocisk p in pociski.ToArray())
            {
                p.poz.X += p.dx;
                p.droga += Math.Abs(p.dx);
                Wrog w = wrogowie.Find(e => PoleWroga(e).Contains(p.poz));
                if (w != null)
                    Trafienie(w, p.moc);
                if (w != null || Ziemia(p.poz.X, p.poz.Y) || p.droga > 12 * GameSettings.kafelSize)
                    pociski.Remove(p);
            }

            // A coin is taken when its point is inside the hero's box.
            foreach (Monety m in monety.ToArray())
            {
                if (pole.Contains(m.pozycja))
                {
                    monety.Remove(m);
                    heroAttr.zloto += 1;
                }
            }

            // Death is checked first: energy at or below 0, or feet two rows below the map.
            // Otherwise an 'X' in the cell at the feet wins.
            if (energia <= 0 || bohater.Y > (GameSettings.kafelIlHeight + 2) * GameSettings.kafelSize)
                Smierc();
            else if (Znak(bohater.X, bohater.Y - 1) == 'X')
                Wygrana();
        }

        static float Predkosc(GameState.JoyState joy)
        {
            return joy == GameState.JoyState.Left ? -GameSettings.playerSpeed : joy == GameState.JoyState.Right ? GameSettings.playerSpeed : 0;
        }

        /// <summary>
        /// The scale is set again each frame and the touches are read once for every Klik in this
        /// frame. Dialogs are handled in order: death, quit confirm, pause menu, upgrade, and play
        /// only when none is open.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            SetupScale();
            touchCollection = TouchPanel.GetState();

            if (faza == 1)
            {
                if (drawConfirmDeath)
                {
                    // OK after death fades out and reloads the save for a retry; cancel fades out
                    // and quits.
                    if (Klik(confirmTexture, "bt1", ok))
                    {
                        sfx.Play();
                        Zaciemnij(GameState.BlackScreenFinish.Death);
                    }
                    else if (Klik(confirmTexture, "bt2", anuluj))
                    {
                        sfx.Play();
                        Zaciemnij(GameState.BlackScreenFinish.Exit);
                    }
                }
                else if (cConfirm)
                {
                    if (Klik(confirmTexture, "bt1", ok))
                    {
                        sfx.Play();
                        cConfirm = false;
                        cQuitGame = true;
                    }
                    else if (Klik(confirmTexture, "bt2", anuluj))
                    {
                        sfx.Play();
                        cConfirm = false;
                        pause = false;
                    }
                }
                else if (cPause)
                {
                    // Resume, music toggle (saved at once) and quit; quit goes through the confirm
                    // dialog first.
                    if (Klik(gui, "pause1", panel + new Vector2(70, 110)))
                    {
                        sfx.Play();
                        cPause = false;
                        pause = false;
                    }
                    else if (Klik(gui, "pause3", panel + new Vector2(210, 110)))
                    {
                        sfx.Play();
                        gameSetup.music = !gameSetup.music;
                        MediaPlayer.Volume = gameSetup.music ? 0.5f : 0;
                        Tools.SaveGameSetup(gameSetup);
                    }
                    else if (Klik(gui, "pause4", panel + new Vector2(350, 110)))
                    {
                        sfx.Play();
                        cPause = false;
                        cConfirm = true;
                    }
                }
                else if (cUpgradeWeapon)
                {
                    // Each +1 to a weapon costs 10 runes and is saved straight away; a tap with
                    // fewer runes only plays the sound.
                    for (int i = 1; i <= 3; i++)
                    {
                        if (Klik(gui, "bron" + i, panel + new Vector2(i * 150 - 100, 40)))
                        {
                            sfx.Play();
                            if (heroAttr.runy >= 10)
                            {
                                heroAttr.runy -= 10;
                                Moc(i) += 1;
                                Tools.SaveGame(heroAttr);
                            }
                        }
                    }
                    if (Klik(confirmTexture, "bt2", panel + new Vector2(190, 225)))
                    {
                        sfx.Play();
                        cUpgradeWeapon = false;
                        pause = false;
                    }
                }
                else if (!pause)
                {
                    Graj();
                }
            }

            // The animation state goes by priority: die, then attack or throw, then jump, run and
            // idle. A change of state restarts its frames.
            HeroAnimState.state = drawConfirmDeath ? HeroAnimState.State.Die : atak > 0 ? (heroAttr.weapon == 1 ? HeroAnimState.State.Attack : HeroAnimState.State.Throwing)
                : !naZiemi ? HeroAnimState.State.Jump : joy == GameState.JoyState.Left || joy == GameState.JoyState.Right ? HeroAnimState.State.Run : HeroAnimState.State.Idle;
            if (HeroAnimState.state != HeroAnimState.tmpState)
            {
                HeroAnimState.tmpState = HeroAnimState.state;
                klatkaHero = 0;
            }

            // Animation frames and coin animation both advance at up to 15 steps a second.
            nowTime = gameTime.TotalGameTime;
            dtFrame = nowTime - previousFrameChangeTime;
            timePerFrame = TimeSpan.FromSeconds(1.0f / 15);
            if (dtFrame > timePerFrame)
            {
                previousFrameChangeTime = nowTime;
                klatkaHero++;
                foreach (Monety m in monety)
                    m.Update();
            }

            // The fade changes by 5 per tick, so a full fade takes 51 ticks of at least 10 ms
            // each.
            nowTimeZ = gameTime.TotalGameTime;
            dtFrameZ = nowTimeZ - previousFrameChangeTimeZ;
            timePerFrameZ = TimeSpan.FromSeconds(1.0f / 100);
            if (dtFrameZ > timePerFrameZ)
            {
                previousFrameChangeTimeZ = nowTimeZ; /* wazne musi byc :) */

                if (faza == 0)
                {
                    if (mAlphaValue > 0)
                        mAlphaValue = mAlphaValue - 5;
                    else
                        faza = 1;
                }
                else if (faza == 2)
                {
                    if (mAlphaValue < 255)
                        mAlphaValue = mAlphaValue + 5;
                    else
                    {
                        // Phase 3 is an end state that nothing here advances. After death, Ustaw
                        // sets phase 0, so the level fades in again from the save.
                        faza = 3;
                        if (GameState.blackScreenFinish == GameState.BlackScreenFinish.Death)
                        {
                            heroAttr = Tools.LoadGame();
                            Ustaw();
                        }
                        else if (GameState.blackScreenFinish == GameState.BlackScreenFinish.Exit)
                            cQuitGame = true;
                        else
                            Dalej();
                    }
                }
            }
        }

        /// <summary>
        /// Each character uses frame "b" plus that character, and the pen moves on by one pixel
        /// less than its width, so neighbouring glyphs overlap slightly.
        /// </summary>
        protected void Print(SpriteRender spriteRender, string text, Vector2 layout)
        {
            Vector2 pos = Ui(layout);
            foreach (char c in text)
            {
                SpriteFrame f = font.Sprite("b" + c);
                spriteRender.Draw(f, pos, Color.White, 0f, Settings.ScreenScale, SpriteEffects.None);
                pos.X += (f.Size.X - 1) * Settings.ScreenScale;
            }
        }

        void DrawUi(SpriteRender spriteRender, SpriteSheet sheet, string klatka, Vector2 layout)
        {
            spriteRender.Draw(sheet.Sprite(klatka), Ui(layout), Color.White, 0f, Settings.ScreenScale, SpriteEffects.None);
        }

        /// <summary>
        /// Covers the screen with bg55, scaled by a tenth of the larger viewport side plus one,
        /// then draws the panel and, if asked, its two buttons.
        /// </summary>
        void DrawPanel(SpriteRender spriteRender, bool przyciski)
        {
            float rozmiarx = Math.Max(GraphicsDevice.Viewport.Width / 10, GraphicsDevice.Viewport.Height / 10) + 1;
            spriteRender.Draw(confirmTexture.Sprite("bg55"), Vector2.Zero, Color.White, 0f, rozmiarx, SpriteEffects.None);
            DrawUi(spriteRender, confirmTexture, "panel1", panel);
            if (przyciski)
            {
                DrawUi(spriteRender, confirmTexture, "bt1", ok);
                DrawUi(spriteRender, confirmTexture, "bt2", anuluj);
            }
        }

        /// <summary>
        /// Hook for extra HUD items; the base class draws only the upgrade button.
        /// </summary>
        protected virtual void DrawDodatki(SpriteRender spriteRender)
        {
            if (MaUpgrade)
                DrawUi(spriteRender, gui, "upgrade", upgrade);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteRender spriteRender, GameTime gameTimee)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

            // Ustawienia proporcji ekranu w calym swiecie gry
            SetupScale();
            float s = Settings.ScreenScale;

            // Centres the hero without showing past either end of the map; a map narrower than
            // 1280 px stays at 0. With 40 tiles of 64 px the limit is 2560 - 1280 = 1280, and a
            // hero at X = 300 gives -340, which clamps to 0.
            kamera = MathHelper.Clamp(bohater.X - maxWidth / 2, 0, Math.Max(0, szerokosc * GameSettings.kafelSize - maxWidth));
            // Only ground and exit cells are drawn; the exit is placed at the centre-bottom of its
            // cell, like the figures.
            for (int r = 0; r < GameSettings.kafelIlHeight; r++)
            {
                for (int k = 0; k < mapa[r].Length; k++)
                {
                    if (mapa[r][k] == '#')
                        spriteRender.Draw(kafle.Sprite("ziemia"), Ekran(new Vector2(k, r) * GameSettings.kafelSize), Color.White, 0f, s, SpriteEffects.None);
                    else if (mapa[r][k] == 'X')
                        spriteRender.Draw(kafle.Sprite("wyjscie"), Ekran(new Vector2(k + 0.5f, r + 1) * GameSettings.kafelSize), Color.White, 0f, s, SpriteEffects.None);
                }
            }
            foreach (Monety m in monety)
                spriteRender.Draw(kafle.Sprite(m.Klatka), Ekran(m.pozycja + new Vector2(0, m.DodY)), Color.White, 0f, s, SpriteEffects.None);
            foreach (Wrog w in wrogowie)
                spriteRender.Draw(kafle.Sprite(w.klatka), Ekran(w.poz), Color.White, 0f, s, w.dx < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
            foreach (Pocisk p in pociski)
                spriteRender.Draw(kafle.Sprite(p.klatka), Ekran(p.poz), Color.White, 0f, s, p.dx < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);

            // The death animation stops on frame 5; the others loop over 6. The frame name adds
            // the state and a three-digit number.
            int klatka = HeroAnimState.state == HeroAnimState.State.Die ? Math.Min(klatkaHero, 5) : klatkaHero % 6;
            // While protected, the hero blinks every 5 frames: nietykalny = 59 gives 11, which is
            // odd, so he is drawn at 40%.
            Color kolorHero = nietykalny / 5 % 2 == 1 ? Color.White * 0.4f : Color.White;
            spriteRender.Draw(heroTexture.Sprite("h___" + HeroAnimState.state + "_" + klatka.ToString("000")), Ekran(bohater), kolorHero, 0f, s, kierunek);

            DrawUi(spriteRender, gui, "serce", new Vector2(60, 20));
            Print(spriteRender, Math.Max(energia, 0).ToString(), new Vector2(110, 25));
            DrawUi(spriteRender, gui, "coin", new Vector2(190, 20));
            Print(spriteRender, heroAttr.zloto.ToString(), new Vector2(245, 25));
            DrawUi(spriteRender, gui, "runa", new Vector2(330, 20));
            Print(spriteRender, heroAttr.runy.ToString(), new Vector2(380, 25));
            DrawUi(spriteRender, gui, "toporek", new Vector2(470, 20));
            Print(spriteRender, heroAttr.toporki.ToString(), new Vector2(520, 25));
            DrawUi(spriteRender, gui, "strzala", new Vector2(610, 20));
            Print(spriteRender, heroAttr.strzaly.ToString(), new Vector2(660, 25));

            DrawUi(spriteRender, gui, "lewo", lewo);
            DrawUi(spriteRender, gui, "prawo", prawo);
            DrawUi(spriteRender, gui, "bron" + heroAttr.weapon, bron);
            DrawUi(spriteRender, gui, "skok", skok);
            DrawUi(spriteRender, gui, "atak", strzal);
            DrawUi(spriteRender, gui, "pauza", pauza);
            DrawDodatki(spriteRender);

            // Dialogs are drawn over the HUD; the confirm dialog also serves after death, with
            // different text.
            if (cPause)
            {
                DrawPanel(spriteRender, false);
                DrawUi(spriteRender, gui, "pause1", panel + new Vector2(70, 110));
                DrawUi(spriteRender, gui, gameSetup.music ? "pause3" : "pause6", panel + new Vector2(210, 110));
                DrawUi(spriteRender, gui, "pause4", panel + new Vector2(350, 110));
            }
            if (cUpgradeWeapon)
            {
                DrawPanel(spriteRender, false);
                for (int i = 1; i <= 3; i++)
                {
                    DrawUi(spriteRender, gui, "bron" + i, panel + new Vector2(i * 150 - 100, 40));
                    Print(spriteRender, Moc(i).ToString(), panel + new Vector2(i * 150 - 80, 150));
                }
                DrawUi(spriteRender, confirmTexture, "bt2", panel + new Vector2(190, 225));
            }
            if (cConfirm || drawConfirmDeath)
            {
                DrawPanel(spriteRender, true);
                if (cConfirm)
                    DrawUi(spriteRender, confirmTexture, "ik2", panel + new Vector2(342, 67));
                DrawUi(spriteRender, confirmTexture, drawConfirmDeath ? "nap2" : "nap1", panel + new Vector2(117, 102));
            }

            // The fade layer goes on last so it covers everything, dialogs included.
            float rozmiarx = Math.Max(GraphicsDevice.Viewport.Width / 10, GraphicsDevice.Viewport.Height / 10) + 1;
            int alpha = (int)MathHelper.Clamp(mAlphaValue, 0, 255);
            spriteRender.Draw(gui.Sprite("black"), Vector2.Zero, new Color(255, 255, 255, alpha), 0f, rozmiarx, SpriteEffects.None);

            spriteBatch.End();
        }

        /// <summary>
        /// Static, so every level instance shares the same scale and offset.
        /// </summary>
        static class Settings
        {
            public static float ScreenScale { get; set; } = 1f;

            public static Vector2 ScreenCenterVector { get; set; } = Vector2.Zero;
        }
    }
}
