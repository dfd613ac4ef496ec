/*
 * Keeps a per-coin counter that Update increments once per call, and turns it into a sprite frame
 * name and a vertical offset, each read cyclically from its own table.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GreatVikingsAdventures
{
    public class Monety
    {
        int anim;
        public Vector2 pozycja;

        /// <summary>
        /// The starting counter lets coins run out of phase with each other; it must not be
        /// negative, because a negative value gives a negative index in the lookups below.
        /// </summary>
        public Monety(int anim)
        {
            this.anim = anim;
        }

        /// <summary>
        /// Has 23 entries, so the offset rises to -10 and returns to 0 every 23 updates, while the
        /// 6 frames repeat every 6; the pair lines up again every 138 updates.
        /// </summary>
        float[] moveY = new float[] { 0, 0, 0, -2, -4, -6, -7, -8, -8, -9, -9, -10, -10, -10, -9, -9, -8, -8, -7, -6, -4, -2, 0 };

        string[] animFrame = new string[] { "c1", "c2", "c3", "c4", "c5", "c6" };

        public string Klatka => animFrame[anim % animFrame.Length];

        public float DodY => moveY[anim % moveY.Length];

        public void Update()
        {
            anim++;
        }
    }
}
