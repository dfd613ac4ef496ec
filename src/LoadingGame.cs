/*
 * Shows a loading screen: Draw paints the "startgui" background, logo and figures and the
 * "loading" captions, scaled from a 1280x720 layout, under a full-screen "black" cover whose alpha
 * Update drives. PrzygotujLoading resets every flag and the phase and must run before each use.
 * Update fades the cover out in steps at most every 1/100 s, then raises startLoad and waits. Once
 * the public endLoaded flag is set from outside, Update fades the cover back and raises
 * loadingComplete. Draw and Update share mAlphaValue, and Draw recomputes the Settings scale on
 * every call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Linq;
using GreatVikingsAdventures;

namespace GreatVikingsAdventures
{
    class LoadingGame : DrawableGameComponent
    {
        Game game;

        public bool startLoad;
        public bool endLoaded;

        SpriteSheet loadingTexture;
        SpriteSheet guiTexture;

        public int maxWidth = 1280;
        public int maxHeight = 720;

        public bool loadingComplete;

        private float mAlphaValue = 255;

        public int zliLoading;

        private int faza;

        GameTime gameFullTime;

        TimeSpan nowTimeZ, dtFrameZ, timePerFrameZ, previousFrameChangeTimeZ;

        /// <summary>
        /// Lets one instance run the sequence again; without it startLoad, endLoaded and
        /// loadingComplete would stay true from the previous run.
        /// </summary>
        public void PrzygotujLoading()
        {
            loadingComplete = false;
            zliLoading = 0;
            mAlphaValue = 255;
            faza = 0;
            startLoad = false;
            endLoaded = false;
        }

        public LoadingGame(Game game) : base(game)
        {
            this.game = game;
            // LoadContent runs in the constructor, so each instance loads both sprite sheets once.
            LoadContent();
        }

        void SetupScale()
        {
            // bazowa rozdzielczoscia jezeli albo poziomo albo pionowo >1280 2.0f ja przyjalem 1280x720 px
            // dla wyliczenia rozmiarow obu osi, jezeli ponad bazowa rozdzielczosc to jest ponad 1 i w efekcie
            // powyzej 1 skalowanie dla koordynatow i zmniejszenia prostokatow obszaru klikniecia oraz pozwala
            // zapobiec nierownemu ruchowi sprite postaci

            float horScaling = GraphicsDevice.Viewport.Width / ((float)maxWidth);
            float verScaling = GraphicsDevice.Viewport.Height / ((float)maxHeight);
            float max = Math.Max(horScaling, verScaling);
            Settings.ScreenScale = max;

            float w = maxWidth * max;
            float h = maxHeight * max;

            Settings.ScreenCenterVector = new Vector2((GraphicsDevice.Viewport.Width - w) * 0.5f, (GraphicsDevice.Viewport.Height - h) * 0.5f);
        }

        protected override void LoadContent()
        {
            SpriteSheetLoader spritesLoader = new SpriteSheetLoader(game.Content, GraphicsDevice);
            loadingTexture = spritesLoader.Load("loading", game);
            guiTexture = spritesLoader.Load("startgui", game);
        }

        /// <summary>
        /// Keeps a sprite inside the viewport. A negative coordinate becomes the unscaled sprite
        /// origin plus korx or kory. A right or bottom edge past the viewport is pulled back by the
        /// overflow. Example: at width 1280 and scale 1, a sprite 600 wide with origin 0 at p.X 744
        /// ends at 1344, so p.X becomes 744 - 64 = 680.
        /// </summary>
        private Vector2 GetScalePos(Vector2 p, SpriteFrame _GameSprite, float korx = 0, float kory = 0)
        {
            if (p.X < 0)
                p.X = 0 + _GameSprite.Origin.X + korx;
            if (p.Y < 0)
                p.Y = 0 + _GameSprite.Origin.Y + kory;

            if (p.X + (_GameSprite.Size.X - _GameSprite.Origin.X) * Settings.ScreenScale > GraphicsDevice.Viewport.Width)
                p.X = p.X - (p.X + (_GameSprite.Size.X - _GameSprite.Origin.X) * Settings.ScreenScale - GraphicsDevice.Viewport.Width);
            if (p.Y + (_GameSprite.Size.Y - _GameSprite.Origin.Y) * Settings.ScreenScale > GraphicsDevice.Viewport.Height)
                p.Y = p.Y - (p.Y + (_GameSprite.Size.Y - _GameSprite.Origin.Y) * Settings.ScreenScale - GraphicsDevice.Viewport.Height);

            return p;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteRender spriteRender, GameTime gameTimee, int boss)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

            // Ustawienia proporcji ekranu w calym swiecie gry
            SetupScale();

            spriteRender.Draw(guiTexture.Sprite("bg"), new Vector2(0, 0) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0f, Settings.ScreenScale, SpriteEffects.None);

            Vector2 polozeniepapka1 = new Vector2(744, 26);
            // The logo and the captions add the center offset twice, unlike the background; the
            // logo is then clamped by GetScalePos.
            spriteRender.Draw(guiTexture.Sprite("logo"), GetScalePos(polozeniepapka1 * Settings.ScreenScale + Settings.ScreenCenterVector * 2, guiTexture.Sprite("logo")), Color.White, 0f, Settings.ScreenScale, SpriteEffects.None);

            Vector2 polozeniepapka2 = new Vector2(11, 340);
            // The figures get no center offset and are only clamped.
            spriteRender.Draw(guiTexture.Sprite("ludki"), GetScalePos(polozeniepapka2 * Settings.ScreenScale, guiTexture.Sprite("ludki")), Color.White, 0f, Settings.ScreenScale, SpriteEffects.None);


            Vector2 pascio = new Vector2(661, 449);
            spriteRender.Draw(loadingTexture.Sprite("loading1"), pascio * Settings.ScreenScale + Settings.ScreenCenterVector * 2, Color.White, 0f, Settings.ScreenScale, SpriteEffects.None);

            // A positive boss value adds a second caption 100 layout pixels below the first.
            if (boss > 0)
            {
                Vector2 pascio4 = new Vector2(661, 549);
                spriteRender.Draw(loadingTexture.Sprite("loading2"), pascio4 * Settings.ScreenScale + Settings.ScreenCenterVector * 2, Color.White, 0f, Settings.ScreenScale, SpriteEffects.None);
            }

            // The cover's scale is the larger of width/10+1 and height/10+1 under integer
            // division, e.g. 129 at 1280x720.
            float rozmiarx = ((GraphicsDevice.Viewport.Width / 10) ) + 1;
            if (rozmiarx < ((GraphicsDevice.Viewport.Height / 10) ) + 1)
                rozmiarx = ((GraphicsDevice.Viewport.Height / 10) ) + 1;

            // Fade do bialekaratki
            int alpha = (int)MathHelper.Clamp(mAlphaValue, 0, 255);
            Color kolorsh = new Color(255, 255, 255, alpha);
            spriteRender.Draw(guiTexture.Sprite("black"), new Vector2(0, 0) * Settings.ScreenScale, kolorsh, 0f, rozmiarx, SpriteEffects.None);

            spriteBatch.End();
        }

        public void Update(GameTime gameTime)
        {
            gameFullTime = gameTime;

            nowTimeZ = gameTime.TotalGameTime;
            dtFrameZ = nowTimeZ - previousFrameChangeTimeZ;

            // Steps come at most every 10 ms, half of Intro's 20 ms interval.
            timePerFrameZ = TimeSpan.FromSeconds(1.0f / 100);

            // fade do czerni i obsuga ekranu loading
            if (dtFrameZ > timePerFrameZ)
            {

                // Resetting the timestamp makes each step wait a full interval again; without it
                // every later Update would step.
                previousFrameChangeTimeZ = nowTimeZ; /* wazne musi byc :) */

                if (faza == 0)
                {
                    zliLoading = 0;
                    // Steps of 3 from 255 reach exactly 0 after 85 steps. The next step raises
                    // startLoad and enters phase 1, where Update changes nothing until endLoaded
                    // is set.
                    if (mAlphaValue > 0)
                        mAlphaValue = mAlphaValue - 3;
                    else
                    {
                        faza = 1;
                        startLoad = true;
                    }

                }
                else if (faza == 2)
                {
                    // From 0, 64 steps of 4 reach 256, and the next step sets loadingComplete; the
                    // value stays above 255 and Draw clamps it.
                    if (mAlphaValue < 255)
                        mAlphaValue = mAlphaValue + 4;
                    else
                    {
                        loadingComplete = true;
                    }

                }
            }

            // This check runs on every Update whatever the timer says, and it forces phase 2 from
            // any phase, including phase 0 before startLoad is raised.
            if (endLoaded)
                faza = 2;

        }

        static class Settings
        {
            /// <summary>
            /// This class is private to LoadingGame, so the scale set here is independent of
            /// Intro's.
            /// </summary>
            static Settings()
            {
                ScreenScale = 1.0f;
                ScreenCenterVector = Vector2.Zero;
            }

            public static float ScreenScale { get; set; }

            public static Vector2 ScreenCenterVector { get; set; }
        }
    }
}
