using System;
using Microsoft.Xna.Framework;

namespace GreatVikingsAdventures
{
    /// <summary>
    /// The boss stage: GameLevel on the arena map, without the upgrade button. Its 'B' walks toward the hero, and
    /// beating it saves boss 0 and the next level.
    /// </summary>
    class GameBoss : GameLevel
    {
        public GameBoss(Game game) : base(game)
        {
        }

        protected override string PlikMapy => "arena.txt";

        protected override bool MaUpgrade => false;

        public void LoadBoss()
        {
            LoadLevel();
        }

        protected override void RuchWroga(Wrog w)
        {
            float dx = Math.Sign(bohater.X - w.poz.X) * 2;
            if (Math.Abs(bohater.X - w.poz.X) > 8 && !Ziemia(w.poz.X + dx * 32, w.poz.Y - 1))
                w.poz.X += dx;
            w.dx = dx;
        }

        protected override void SmiercWroga(Wrog w)
        {
            heroAttr.boss = 0;
            heroAttr.level += 1;
            Koniec();
        }

        protected override void Dalej()
        {
            cNextGame = true;
        }

        protected override void DrawDodatki(SpriteRender spriteRender)
        {
            foreach (Wrog w in wrogowie)
                Print(spriteRender, w.energia.ToString(), new Vector2(880, 25));
        }
    }
}
