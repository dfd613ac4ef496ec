/*
 * Plays a timed logo intro: Draw paints the "mcg" logo scaled from a 1280x720 layout and lays a
 * full-screen "black" sprite over it, and Update moves that sprite's alpha down, holds it, then
 * moves it back up. Update advances the faza state machine in steps at most every 1/50 s, and Draw
 * reads the resulting mAlphaValue, so the owner must call both every frame. When the cover is
 * opaque again, cIntroEnd becomes true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GreatVikingsAdventures
{
	class Intro : DrawableGameComponent
	{
        Game game;
        /// <summary>
        /// Stays false until phase 2 brings the cover back to full alpha, and this class never
        /// resets it.
        /// </summary>
        public bool cIntroEnd;
        SpriteSheet mcgTexture;

        public int maxWidth = 1280;
        public int maxHeight = 720;

        GameTime gameFullTime;

        TimeSpan nowTime, dtFrame, timePerFrame, previousFrameChangeTime;
        TimeSpan nowTimeZ, dtFrameZ, timePerFrameZ, previousFrameChangeTimeZ;

        private float mAlphaObValue = 255;
        private float mAlphaValue = 255;

        /// <summary>
        /// faza is the phase (0 cover fading out, 1 hold, 2 cover fading back); zli counts hold
        /// steps in phase 1.
        /// </summary>
        private int faza, zli;

        public Intro(Game game) : base(game)
		{
			this.game = game;
            cIntroEnd = false;
            LoadContent();
        }

        void SetupScale()
        {
            // Taking the larger ratio makes the 1280x720 layout cover the whole viewport, e.g.
            // 1920x1200 gives max(1.5, 1.667) = 1.667, so the width becomes 2133.
            float horScaling = GraphicsDevice.Viewport.Width/((float)maxWidth);
            float verScaling = GraphicsDevice.Viewport.Height/((float)maxHeight);
            float max = Math.Max(horScaling, verScaling);
            Settings.ScreenScale = max;

            float w = maxWidth*max;
            float h = maxHeight * max;

            // Half the overflow, negative on the overflowing axis, centers the crop: the 1920x1200
            // case gives (-106.7, 0).
            Settings.ScreenCenterVector = new Vector2((GraphicsDevice.Viewport.Width-w)*0.5f, (GraphicsDevice.Viewport.Height-h)*0.5f);
        }

        protected override void LoadContent()
        {
            SpriteSheetLoader loader = new SpriteSheetLoader(game.Content, GraphicsDevice);
            mcgTexture = loader.Load("mcg", game);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteRender spriteRender, GameTime gameTimee)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

            // Ustawienia proporcji ekranu w calym swiecie gry
            SetupScale();

            Vector2 p1 = new Vector2(0, 0);
            spriteRender.Draw(mcgTexture.Sprite("logo"), p1 * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0f, Settings.ScreenScale, SpriteEffects.None);

            // Integer division plus 1 gives the cover's scale, the larger of width/10+1 and
            // height/10+1 (129 at 1280x720); it is drawn from the screen origin without the center
            // offset.
            float rozmiarx = ((GraphicsDevice.Viewport.Width / 10)) + 1;
            if (rozmiarx < ((GraphicsDevice.Viewport.Height / 10)) + 1)
                rozmiarx = ((GraphicsDevice.Viewport.Height / 10)) + 1;

            // Fade do bialekaratki
            int alpha = (int)MathHelper.Clamp(mAlphaValue, 0, 255);
            Color kolorsh = new Color(255, 255, 255, alpha);
            spriteRender.Draw(mcgTexture.Sprite("black"), new Vector2(0, 0) * Settings.ScreenScale, kolorsh, 0f, rozmiarx, SpriteEffects.None);

            spriteBatch.End();
        }

        public void Update(GameTime gameTime)
        {
            gameFullTime = gameTime;

            nowTimeZ = gameTime.TotalGameTime;
            dtFrameZ = nowTimeZ - previousFrameChangeTimeZ;
            timePerFrameZ = TimeSpan.FromSeconds(1.0f / 50);

            // fade z kar to bialekaratki
            if (dtFrameZ > timePerFrameZ)
            {
                // Resetting the timestamp makes the next step wait a full 20 ms; without it every
                // later Update would step.
                previousFrameChangeTimeZ = nowTimeZ; /* wazne musi byc :) */

                 if (faza == 0)
                {
                    mAlphaObValue = 255;
                    if (mAlphaValue > 0)
                    {
                        // Steps of 6 from 255 reach -3 after 43 steps; the next step snaps to 0
                        // and enters phase 1.
                        mAlphaValue = mAlphaValue - 6;
                    }
                    else
                    {
                        faza = 1;
                        mAlphaValue = 0;
                    }
                }
                else if (faza == 1)
                {
                    zli = zli + 1;
                    // The hold ends after 21 steps, so it lasts more than 0.42 s.
                    if (zli > 20)
                    {
                        faza = 2;
                    }
                }
                else if (faza == 2 )
                {
                    if (mAlphaValue < 255)
                    {
                        mAlphaValue = mAlphaValue + 6;
                    }
                    else
                    {
                        // From 0, 43 steps of 6 reach 258; the next step clamps to 255 and raises
                        // cIntroEnd, which later steps keep repeating.
                        mAlphaValue = 255;
                        cIntroEnd = true;
                    }
                }


            }

        }

        static class Settings
        {
            /// <summary>
            /// These defaults hold until the first Draw calls SetupScale; the class is nested and
            /// private, so its values are separate from LoadingGame's.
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
