using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GreatVikingsAdventures
{
    /// <summary>
    /// Draws sheet frames. A rotated frame lies a quarter turn clockwise in its sheet, so it is turned back.
    /// </summary>
    public class SpriteRender
    {
        readonly SpriteBatch spriteBatch;

        public SpriteRender(SpriteBatch spriteBatch)
        {
            this.spriteBatch = spriteBatch;
        }

        public void Draw(SpriteFrame sprite, Vector2 position, Color color, float rotation, float scale, SpriteEffects effects)
        {
            if (sprite.IsRotated)
                rotation -= MathHelper.PiOver2;
            spriteBatch.Draw(sprite.Texture, position, sprite.SourceRectangle, color, rotation, sprite.Origin, scale, effects, 0f);
        }
    }
}
