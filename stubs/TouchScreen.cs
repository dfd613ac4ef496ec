// Stand-in for the Android touch screen: once a frame the mouse's left button becomes a touch at the mouse position
// (Pressed, Moved while held, Released), fed to MonoGame's own TouchPanel through its internal AddEvent.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace GreatVikingsAdventures
{
    public class TouchScreen : GameComponent
    {
        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });

        bool held;

        public TouchScreen(Game game) : base(game) { }

        public static void Touch(TouchLocationState state, Vector2 position)
        {
            addEvent.Invoke(null, new object[] { 1, state, position });
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed;
            if (down || held)
                Touch(down ? (held ? TouchLocationState.Moved : TouchLocationState.Pressed) : TouchLocationState.Released, mouse.Position.ToVector2());
            held = down;
        }
    }
}
