/*
 * Checks that SpriteRender draws a frame packed rotated in its sheet back upright. The frame is
 * drawn into a 4x4 render target and its pixels are read back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GreatVikingsAdventures.Tests
{
    public class SpriteRenderTests
    {
        [Fact]
        public void ARotatedFrameIsDrawnTurnedBack()
        {
            using var gra = new Gra();
            var device = gra.Game.GraphicsDevice;
            // a red-blue strip, packed a quarter turn clockwise into its sheet: red above blue
            using var sheet = new Texture2D(device, 1, 2);
            sheet.SetData(new[] { Color.Red, Color.Blue });
            var frame = new SpriteFrame(sheet, new Rectangle(0, 0, 1, 2), new Vector2(2, 1), Vector2.Zero, true);

            using var target = new RenderTarget2D(device, 4, 4);
            using var batch = new SpriteBatch(device);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            // PointClamp keeps each texel a solid pixel, so exact colours can be compared.
            batch.Begin(samplerState: SamplerState.PointClamp);
            new SpriteRender(batch).Draw(frame, new Vector2(1, 1), Color.White, 0f, 1f, SpriteEffects.None);
            batch.End();
            device.SetRenderTarget(null);

            var pixels = new Color[16];
            target.GetData(pixels);
            // Drawn at (1,1), the 1x2 strip must come out 2 wide and 1 tall: red at pixel (1,1),
            // index 5, and blue at (2,1), index 6. Index 9 below red must stay black.
            Assert.Equal(Color.Red, pixels[1 * 4 + 1]);
            Assert.Equal(Color.Blue, pixels[1 * 4 + 2]);
            Assert.Equal(Color.Black, pixels[2 * 4 + 1]);
        }
    }
}
