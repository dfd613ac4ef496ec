using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GreatVikingsAdventures.Tests
{
    /// <summary>
    /// Runs the game as Program builds it, frame by frame, on fresh save files, and taps its touch screen.
    /// </summary>
    sealed class Gra : IDisposable
    {
        public readonly GreatVikingsAdventures Game;

        public Gra(bool intro = false, Tools.HeroAttr? save = null, bool czysc = true)
        {
            if (czysc)
                Czysc();
            if (save.HasValue)
                Tools.SaveGame(save.Value);
            Game = Program.Create();
            Game.IsFixedTimeStep = false; // one Update a frame: the menu reads a tap's Pressed in its Draw
            Game.RunOneFrame();
            if (!intro)
                GameState.stateGame = GameState.StateGame.MainMenu;
            Frames(2); // a screen takes its scale from its last Draw
        }

        public static void Czysc()
        {
            foreach (string f in new[] { "gva.sav", "gva2.sav", "gva.set" })
                File.Delete(Plik(f));
        }

        /// <summary>The save that a first start writes.</summary>
        public static Tools.HeroAttr Nowy()
        {
            Czysc();
            return Tools.LoadGame();
        }

        public static string Plik(string name) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), name);

        public static object Pole(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                    return f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        internal MainMenu Menu => (MainMenu)Pole(Game, "MainMenu");
        internal GameLevel Level => (GameLevel)Pole(Game, "GameLevel");
        internal GameBoss Boss => (GameBoss)Pole(Game, "GameBoss");
        internal GameLevel Etap => Level ?? Boss;

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Game.RunOneFrame();
        }

        public void Until(Func<bool> done)
        {
            var zegar = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(zegar.Elapsed.TotalSeconds < 30, "timed out");
                Game.RunOneFrame();
            }
        }

        /// <summary>A point of the 1280x720 layout on the screen, with the screens' centring offset taken 0, 1 or 2 times.</summary>
        public Vector2 L(float x, float y, int center = 1)
        {
            var v = Game.GraphicsDevice.Viewport;
            float s = Math.Max(v.Width / 1280f, v.Height / 720f);
            return new Vector2(x, y) * s + new Vector2(v.Width - 1280 * s, v.Height - 720 * s) * 0.5f * center;
        }

        public void Tap(Vector2 p)
        {
            TouchScreen.Touch(TouchLocationState.Pressed, p);
            Game.RunOneFrame();
            TouchScreen.Touch(TouchLocationState.Released, p);
            Game.RunOneFrame();
        }

        public void Hold(Vector2 p, int frames)
        {
            TouchScreen.Touch(TouchLocationState.Pressed, p);
            for (int i = 0; i < frames; i++)
            {
                Game.RunOneFrame();
                TouchScreen.Touch(TouchLocationState.Moved, p);
            }
            TouchScreen.Touch(TouchLocationState.Released, p);
            Game.RunOneFrame();
        }

        /// <summary>From the title screen to hero select.</summary>
        public void HeroSelect()
        {
            Tap(L(900, 490, 2));
            Until(() => (int)Pole(Menu, "faza") >= 3);
        }

        /// <summary>From the title screen through hero 1 and the loading screen into play.</summary>
        public void Graj()
        {
            HeroSelect();
            Tap(L(640, 300));
            Gotowy();
        }

        /// <summary>Waits for the next stage to load and fade in.</summary>
        public void Gotowy()
        {
            Until(() => GameState.stateGame == GameState.StateGame.GameLevel || GameState.stateGame == GameState.StateGame.GameBoss);
            Until(() => (int)Pole(Etap, "faza") == 1);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    /// <summary>
    /// The internet for the menu's check, which asks www.google.com: a proxy on this machine that answers every
    /// request, or one that never answers. Dispose takes it away, and a request still waiting on it fails.
    /// </summary>
    sealed class Siec : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly IWebProxy poprzedni = WebRequest.DefaultWebProxy;

        public Siec(bool odpowiada)
        {
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            if (odpowiada)
                Task.Run(async () =>
                {
                    while (true)
                    {
                        using TcpClient klient = await listener.AcceptTcpClientAsync();
                        NetworkStream s = klient.GetStream();
                        await s.ReadAsync(new byte[4096]);
                        await s.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                    }
                });
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = poprzedni;
            listener.Stop();
        }
    }
}
