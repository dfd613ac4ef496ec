/*
 * Runs the game's title and hero-selection menu as a MonoGame component, with an in-menu shop,
 * rewarded-ad bonuses and a one-time in-app VIP purchase. Update reads touch input, moves the
 * phase counter faza through fade-in, title, cross-fade, selection and fade-out, and steps three
 * fixed-rate clocks for fades, animations and pulses. Draw renders whichever layers the phase and
 * the c-prefixed dialog flags call for. Button positions worked out in Draw are kept in fields,
 * and Update hit-tests them on the next frame; the static Settings scale is refreshed the same
 * way. Billing and ad continuations run asynchronously and report back only by setting those flags
 * and changing heroAttr, which is passed to Tools.SaveGame after each change.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Meldenex;
using System.Net;
using AdMobBuddy;
using Plugin.CurrentActivity;
using Java.Nio;
using Android.App;
using Android.Content;

namespace GreatVikingsAdventures
{
    /// <summary>
    /// The constructor calls LoadContent itself. Draw and Update here take explicit arguments and
    /// are not overrides, so whatever owns this component must call both every frame.
    /// </summary>
    internal class MainMenu : DrawableGameComponent
    {
        /// <summary>
        /// Used for content loading and, inside ad continuations, for looking up IAdManager in
        /// game.Services.
        /// </summary>
        private Game game;
        //muzyka
        private Song music;
        //dzwieki
        private SoundEffect sfx;
        private SoundEffectInstance instance;

        /// <summary>
        /// VIP price in whole currency units, filled by ShopGetCost from the store's micro-units.
        /// It stays 0 until a fetch succeeds, and while it is 0 DrawVip prints no prices.
        /// </summary>
        private float vCost = 0f;
        /// <summary>
        /// vCost times 1.25, printed by DrawVip in the "c" style, which draws the "skr" sprite over
        /// the text.
        /// </summary>
        private float vCost2 = 0f;
        /// <summary>
        /// Store currency code of the VIP product. PrintSell draws USD, EUR and PLN as symbol
        /// glyphs and any other code as its lowercase letters.
        /// </summary>
        private string vWaluta = "";

        /// <summary>
        /// Idle frame names for the three hero portraits. Each hero has its own counter
        /// (ktAnimHero1 to 3), which Update wraps to 0 after 10, so indices 0 to 10 are the ones
        /// drawn.
        /// </summary>
        private string[] anim = { "h___IdleAxe_000", "h___IdleAxe_001", "h___IdleAxe_002", "h___IdleAxe_003", "h___IdleAxe_004", "h___IdleAxe_005", "h___IdleAxe_006", "h___IdleAxe_007", "h___IdleAxe_008", "h___IdleAxe_009", "h___IdleAxe_010", "h___IdleAxe_011"};
        /// <summary>
        /// Frame sequence for the upper free-bonus badge. Update advances animFree at 15 Hz and
        /// wraps it at this array's length, so anim1 sets the cycle length for both badges.
        /// </summary>
        private string[] anim1 = { "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free8", "free7", "free6", "free5" };
        /// <summary>
        /// Frame sequence for the lower badge. It is read with the same animFree index as anim1, so
        /// its free8 to free5 run comes at a different point of the shared cycle than the upper
        /// badge's.
        /// </summary>
        private string[] anim2 = { "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free8", "free7", "free6", "free5", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4", "free4" };

        /// <summary>
        /// While any of cConfirm, cConfirmInternet, the three purchase-result flags, cConfirmShop
        /// or cConfirmVip is true, every selection-screen button in Update is blocked. Draw layers
        /// the shop, VIP, message and quit dialogs in that order.
        /// </summary>
        public bool cConfirm = false; //confirm koniec gry
        public bool cConfirmInternet = false; //confirm internet
        public bool cQuitGame = false;//czy wychodzimy z gry
        public bool cConfirmShop = false; //confirm sklep
        public bool cConfirmVip = false; //confirm vip
        /// <summary>
        /// These three are set from billing continuations. DrawConfirmInternet chooses its message
        /// from them in the order OK, failed, pending.
        /// </summary>
        public bool cConfirmPurchaseOk = false; // potwierdzenie zakupu
        public bool cConfirmPurchaseFailed = false; // potwierdzenie braku zakupu
        public bool cConfirmPurchasePending = false; // potwierdzenie, ze transakcja sie czeka
        private bool cShopNoCase = false; //potwierdzenie ze nie ma kasy na sklep
        private bool cRagnarNoCase = false; //potwierdzenie ze nie ma kasy na ragnara
        const int sklepIleBroni = 35; //ile sie kupi broni
        const int sklepCena = 300; //cena za bron
        const int ragnarCost = 10000; // cena uwolnienia Ragnara
        /// <summary>
        /// Passed to AddMinutes to build the deadlines timeBonus1 and timeBonus2, so a reward
        /// earned now makes that bonus available again 600 seconds later.
        /// </summary>
        const int bonusCzas = 10; // co ile minut mozna odebrac bonus za reklame

        /// <summary>
        /// Sprite atlases are loaded once in LoadContent. font and sellfont hold per-character
        /// glyphs whose keys are a colour prefix plus a character code (see Print and PrintSell).
        /// </summary>
        private SpriteSheet guiTexture;
        private SpriteSheet selectTexture;
        private SpriteSheet select1Texture;
        private SpriteSheet select2Texture;
        private SpriteSheet select3Texture;
        private SpriteSheet font;
        private SpriteSheet sellfont;
        private SpriteSheet gui;
        private SpriteSheet confirmTexture;
        private SpriteSheet shopTexture;

        /// <summary>
        /// Becomes true only when the final fade to black in faza 5 reaches full alpha after a hero
        /// has been chosen. MediaPlayer is stopped at the same moment.
        /// </summary>
        public bool selectComplete = false;

        /// <summary>
        /// Design resolution. Every layout coordinate in this class is in this 1280x720 space and
        /// is mapped to the screen through Settings.ScreenScale and ScreenCenterVector.
        /// </summary>
        public int maxWidth = 1280;
        public int maxHeight = 720;

        /// <summary>
        /// Alpha of the full-screen black overlay that Draw puts on last: 255 hides everything and
        /// 0 shows the menu. It fades out in faza 0 and back in during faza 5.
        /// </summary>
        private float mAlphaValue = 255f;
        /// <summary>
        /// Alpha applied to menu artwork through selCol. It drops to 0 in faza 2 and rises again in
        /// faza 3, giving the title-to-selection cross-fade. It is clamped to 0-255 only at draw
        /// time, so the stored value can briefly leave that range.
        /// </summary>
        private float mAlphaObValue = 255f;

        /// <summary>
        /// Public counter, set to 0 on every fade step of faza 0.
        /// </summary>
        public int zliLoading = 0;

        /// <summary>
        /// Menu phase: 0 fades in from black, 1 is the title waiting for a tap, 2 fades the title
        /// art out, 3 fades the selection art in, 4 is the idle selection screen, and 5 fades to
        /// black after a hero is picked. Values below 3 draw the title and values above 2 draw the
        /// selection screen.
        /// </summary>
        private int faza = 0;
        /// <summary>
        /// Current frame indices into anim for the three portraits. They start at 1, 4 and 8 so the
        /// three idle loops run out of step.
        /// </summary>
        private int ktAnimHero1 = 1;
        private int ktAnimHero2 = 4;
        private int ktAnimHero3 = 8;
        /// <summary>
        /// Frame index shared by anim1 and anim2.
        /// </summary>
        private int animFree = 0;
        /// <summary>
        /// UTC tick deadlines for the two ad bonuses; a bonus can be claimed once its deadline is
        /// at or before now. LoadContent sets both to the current time, so both bonuses are offered
        /// as soon as the menu opens.
        /// </summary>
        private long timeBonus1 = 0;
        private long timeBonus2 = 0;

        /// <summary>
        /// Pulse scale for the title's touch prompt and, on the selection screen, for the VIP
        /// button and the second countdown icon. tapDod is the change per step, and Update flips
        /// its sign at the bounds.
        /// </summary>
        private float tapScale = 1;
        private float tapDod = 0.005f;

        /// <summary>
        /// Separate pulse scales for other selection-screen sprites. tapScale2 starts at 0.3 and
        /// grows until it first passes 1.0; after that it swings between 0.8 and 1.0 like
        /// tapScale3.
        /// </summary>
        private float tapScale2 = 0.3f;
        private float tapScale3 = 0.8f;
        private float tapDod2 = 0.005f;
        private float tapDod3 = 0.005f;
        /// <summary>
        /// Counts 15 Hz steps while a VIP payment is pending. Once it passes 3500 (about 233
        /// seconds) the pending state is queried again without messages.
        /// </summary>
        private int zliPending = 0;

        /// <summary>
        /// Screen-space button positions written by Draw and its dialog helpers and hit-tested in
        /// Update; they are all zero before the first Draw. button4 is shared by the shop and VIP
        /// close buttons, which are placed at the same point.
        /// </summary>
        private Vector2 button4;
        private Vector2 sellBt1;
        private Vector2 sellBt2;
        private Vector2 sellBt3;
        private Vector2 sellBt4;
        private Vector2 buttonSel;
        private Vector2 vipButton;
        private Vector2 pause2Button;
        private Vector2 pause3Button;

        private GameTime gameFullTime;

        /// <summary>
        /// Three independent frame clocks, each with a current time, elapsed delta, period and
        /// last-step time. The Z set steps fades every 0.01 s, the W set steps animations and
        /// pending polls at 15 Hz, and the unsuffixed set steps pulse scales at 30 Hz.
        /// </summary>
        private TimeSpan nowTime;
        private TimeSpan dtFrame;
        private TimeSpan timePerFrame;
        private TimeSpan previousFrameChangeTime;

        private TimeSpan nowTimeZ;
        private TimeSpan dtFrameZ;
        private TimeSpan timePerFrameZ;
        private TimeSpan previousFrameChangeTimeZ;
     

        private TimeSpan nowTimeW;
        private TimeSpan dtFrameW;
        private TimeSpan timePerFrameW;
        private TimeSpan previousFrameChangeTimeW;

        /// <summary>
        /// Touch state captured once per Update. The dialog helpers called from Draw also hit-test
        /// against it, so they see the touches from the most recent Update.
        /// </summary>
        private TouchCollection touchCollection;

        /// <summary>
        /// Rotation and breathing scale of the three glow sprites. objectsRotate grows by 0.2 rad
        /// per 15 Hz step without wrapping, and objectsScale swings roughly between 0.65 and 1.0.
        /// </summary>
        private float objectsRotate = 0f;
        private float objectsScale = 1f;
        private float objectsScaleD = -0.05f;

        /// <summary>
        /// Saved hero progress and settings, loaded in LoadContent and handed back to Tools after
        /// each change.
        /// </summary>
        Tools.HeroAttr heroAttr;
        Tools.GameSetup gameSetup;

        /// <summary>
        /// Store product id used for the price lookup, the purchase and matching purchase records.
        /// </summary>
        string productAppId = "vip_gva";

        /// <summary>
        /// Loads assets and saved state and starts the music straight away by calling LoadContent
        /// itself.
        /// </summary>
        public MainMenu(Game game) : base(game)
        {
            this.game = game;
            LoadContent();
        }

        /// <summary>
        /// Fits the 1280x720 layout by cover: the larger of the two axis ratios is used, so the
        /// layout fills the viewport and overflows on one axis. ScreenCenterVector is the (usually
        /// negative) offset that centres the overflow. Example: a 2400x1080 viewport gives scaleX
        /// 1.875, scaleY 1.5, scale 1.875, target height 1350 and offset (0, -135). Positions that
        /// add the offset once are centred. Adding it twice anchors a position to the right or
        /// bottom edge, because 1280*scale + 2*offset.X equals the viewport width.
        /// </summary>
        private void SetupScale()
        {
            float scaleX = (float)GraphicsDevice.Viewport.Width / maxWidth;
            float scaleY = (float)GraphicsDevice.Viewport.Height / maxHeight;
            float scale = Math.Max(scaleX, scaleY);

            Settings.ScreenScale = scale;

            float targetWidth = maxWidth * scale;
            float targetHeight = maxHeight * scale;

            Settings.ScreenCenterVector = new Vector2((GraphicsDevice.Viewport.Width - targetWidth) / 2.0f,
                                                     (GraphicsDevice.Viewport.Height - targetHeight) / 2.0f);

        }
        /// <summary>
        /// Draws text from a per-character glyph atlas. Each character becomes a sprite key of
        /// color plus a code and is drawn at pos, tinted by col. pos then moves right by the glyph
        /// width plus sp, both times ScreenScale and scale, and down by dodY. Three-character
        /// strings start dodY higher and 15 pixels further left. The widths used for the advance
        /// are read from the font field.
        /// </summary>
        private void Print(SpriteRender spriteRender, SpriteSheet sprite, string text, string color, Vector2 pos, float scale, float sp, float dodY,Color col)
        {
            if (text.Length == 3)
            {
                pos.Y -= dodY;
                pos.X -= 15;
            }

            // Uppercase letters and digits are lowercased (digits stay the same), and lowercase
            // letters are doubled. With color "7", "A" gives the key "7a", "a" gives "7aa" and "5"
            // gives "75".
            string dlugie = "QWERTYUIOPASDFGHJKLZXCVBNM1234567890";
            string male = "qwertyuiopasdfghjklzxcvbnm";

            for (int iii = 0; iii < text.Length; iii++)
            {
                bool pom = false;

                string textb = text[iii].ToString();

                if (dlugie.IndexOf(textb) >= 0)
                {
                    textb = textb.ToLower();

                }
                else if (male.IndexOf(textb) >= 0)
                {
                    textb += textb;

                }

                // Punctuation maps to fixed glyph codes; for example ":" with color "7" becomes
                // "7s9". A space uses glyph "1" only for its width and is not drawn. Any character
                // outside these sets goes into the key unchanged.
                switch (textb)
                {
                    case " ":
                        textb = "1";
                        pom = true;
                        break;
                    case ":":
                        textb = "s9";
                        break;
                    case "/":
                        textb = "s14";
                        break;
                    case ",":
                        textb = "s10";
                        break;
                    case ".":
                        textb = "s8";
                        break;
                    case "?":
                        textb = "s1";
                        break;
                    case "+":
                        textb = "s3";
                        break;
                }

                string key = color + textb;
                if (pom == false)
                {
                    spriteRender.Draw(sprite.Sprite(key), pos, col, 0.0f, Settings.ScreenScale * scale, SpriteEffects.None);
                }
                // sp is a spacing in layout pixels, scaled like the glyph width. Callers pass -1,
                // so neighbouring glyphs overlap by one pixel.
                pos.X += font.Sprite(key).Size.X * Settings.ScreenScale * scale + sp * Settings.ScreenScale * scale;
                pos.Y += dodY;

            }

        }

        /// <summary>
        /// Draws a store price with the sellfont atlas at a fixed scale of 1.5. The currency code
        /// picks the layout: USD and EUR put a symbol before the amount, PLN puts one after it, and
        /// any other code follows the amount after a space. With color "c", a "skr" sprite is then
        /// drawn centred over the printed text.
        /// </summary>
        private void PrintSell(SpriteRender spriteRender, SpriteSheet sprite, string cost, string waluta, string color, Vector2 pos)
        {
            // Starting point for the "skr" sprite, one layout pixel up and to the left of the
            // text.
            Vector2 posC = new Vector2(pos.X-1, pos.Y - 1);
            float sc = 1.5f;
            string text = "";

            float length = 0;

            // For example, cost "3.99" with USD becomes "$ 3.99" and with PLN becomes "3.99 *".
            // The symbol characters are mapped to glyph keys in the switch below.
            if (waluta == "USD")
            {
                text = "$ " + cost;
            }
            else if (waluta == "EUR")
            {
                text = "# " + cost;
            }
            else if (waluta == "PLN")
            {
                text = cost + " *";
            }
            else
            {
                text = cost + " " + waluta;
            }

            // Lowercased so the letters of other currency codes match lowercase glyph keys.
            text = text.ToLower();
            for (int iii = 0; iii < text.Length; iii++)
            {
                bool pom = false;

                string textb = text[iii].ToString();

                // A space only moves 2 layout pixels. Both "." and "," map to "kp", so the decimal
                // separator that ToString("0.00") produces for the current culture is drawn the
                // same either way.
                switch (textb)
                {
                    case " ":
                        textb = "kp";
                        pom = true;
                        break;
                    case ".":
                        textb = "kp";
                        break;
                    case ",":
                        textb = "kp";
                        break;
                    case "*":
                        textb = "zl";
                        break;
                    case "#":
                        textb = "eu";
                        break;
                    case "$":
                        textb = "ud";
                        break;
                }

                string key = color + textb;
                if (pom == false)
                {
                    spriteRender.Draw(sprite.Sprite(key), pos, Color.White, 0.0f, Settings.ScreenScale * sc, SpriteEffects.None);
                    // length adds up the unscaled width (glyph width * 1.5 + 2 per glyph) for
                    // centring the overlay, while pos moves by the same amount times ScreenScale.
                    pos.X += (sprite.Sprite(key).Size.X* sc + 2) * Settings.ScreenScale;
                    length += sprite.Sprite(key).Size.X * sc + 2;
                }
                else
                {
                    pos.X += 2 * Settings.ScreenScale;
                    length += 2;
                }

            }

            // Centres the overlay on the text by moving posC by half the text length minus half
            // the drawn overlay width. Example: text length 100 and a 40-wide "skr" give tr 30 and
            // texl 50, so posC.X moves right by 20 * ScreenScale.
            if (color == "c")
            {
                float texl = (length / 2);
                float tr = (sprite.Sprite("skr").Size.X * sc / 2);
                if (texl < tr)
                {
                    posC.X -= (tr - texl) * Settings.ScreenScale;
                }
                else
                {
                    posC.X += (texl - tr) * Settings.ScreenScale;
                }

                spriteRender.Draw(sprite.Sprite("skr"), posC, Color.White, 0.0f, Settings.ScreenScale * sc, SpriteEffects.None);
            }

        }
        /// <summary>
        /// Returns true when an HTTP read of a public site opens, and false on any exception. It
        /// blocks the calling thread for the whole request, so every caller runs it through
        /// Task.Run.
        /// </summary>
        public static bool isInternetConnecion()
        {
            try
            {
                WebClient myClient;
                using (myClient = new WebClient())
                {
                    using (myClient.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }

        }


        /// <summary>
        /// Resets every dialog and purchase flag, loads the atlases, the tap sound and the menu
        /// song, reloads hero and setup state, rewinds animation values and restarts the music.
        /// Both bonus deadlines are set to now, so both ad bonuses are offered immediately.
        /// </summary>
        protected override void LoadContent()
        {
            cConfirm = false;
            cConfirmInternet = false;
            cConfirmPurchaseOk = false;
            cConfirmPurchaseFailed = false;
            cConfirmPurchasePending = false;
            cConfirmShop = false;
            cConfirmVip = false;
            cQuitGame = false;
            timeBonus1 = DateTime.UtcNow.Ticks;
            timeBonus2 = DateTime.UtcNow.Ticks;
            cRagnarNoCase = false;
            zliPending = 0;

            SpriteSheetLoader loader = new SpriteSheetLoader(game.Content, GraphicsDevice);
            guiTexture = loader.Load("startgui", game);
            selectTexture = loader.Load("selectgui", game);
            select1Texture = loader.Load("selectgui1", game);
            select2Texture = loader.Load("selectgui2", game);
            select3Texture = loader.Load("selectgui3", game);
            font = loader.Load("font", game);
            gui = loader.Load("levelgui", game);
            confirmTexture = loader.Load("confirm", game);
            shopTexture = loader.Load("shop", game);
            sellfont = loader.Load("sellfont", game);

            // The tap sound played on each accepted button press.
            sfx = game.Content.Load<SoundEffect>("8");

            music = game.Content.Load<Song>("menu");

            heroAttr = Tools.LoadGame();
            gameSetup = Tools.LoadGameSetup();

            ktAnimHero1 = 1;
            ktAnimHero2 = 4;
            ktAnimHero3 = 8;
            animFree = 0;

            tapScale2 = 0.3f;
            tapScale3 = 0.8f;
            tapDod = 0.005f;
            tapDod2 = 0.005f;
            tapDod3 = 0.005f;

            objectsRotate = 0;
            objectsScale = 1;
            objectsScaleD = -0.05f;

            // The volume is set to 1.0 and then replaced by the saved music setting: 0.5 when on,
            // 0 when off. When muted, the song keeps playing silently.
            MediaPlayer.Play(music);
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 1.0f;

            if (gameSetup.music)
            {
                MediaPlayer.Volume = 0.5f;
            }
            else
            {
                MediaPlayer.Volume = 0;
            }

            // Non-VIP players get a silent price fetch so DrawVip has a price ready. komunikat
            // false suppresses the internet and failure dialogs, but a completed purchase found
            // here still grants VIP and raises the OK message.
            if (heroAttr.vip == false)
            {
                PobierzCeneVip(false);
            }
        }

        /// <summary>
        /// True when any current touch with the given state lies strictly inside target; a point
        /// exactly on an edge misses. With Pressed, a held finger matches only on the frame it goes
        /// down, so each tap fires once.
        /// </summary>
        private bool TouchSelect(Rectangle target, TouchLocationState state)
        {
            foreach (TouchLocation tl in touchCollection)
            {
                if (tl.State == state && tl.Position.X > target.Left && tl.Position.X < target.Right && tl.Position.Y > target.Top && tl.Position.Y < target.Bottom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Quit dialog. It dims the screen, draws the panel with OK and cancel buttons, and handles
        /// its own taps during Draw. OK sets cQuitGame and closes the dialog; cancel only closes
        /// it.
        /// </summary>
        private void DrawConfirm(SpriteRender spriteRender)
        {
            // The backdrop scale is the larger of width/10+1 and height/10+1 using integer
            // division, for example 193 for 1920x1080. The backdrop is drawn from the top-left
            // corner.
            float ppX = GraphicsDevice.Viewport.Width / 10 + 1;
            if (ppX < (GraphicsDevice.Viewport.Height / 10 + 1))
            {
                ppX = GraphicsDevice.Viewport.Height / 10 + 1;
            }
            spriteRender.Draw(confirmTexture.Sprite("bg55"), new Vector2(0, 0), Color.White, 0.0f, ppX, SpriteEffects.None);

            // The panel is centred horizontally in layout space at y 170. Its child sprites and
            // buttons sit at fixed layout offsets from it before scaling.
            Vector2 panel = new Vector2(maxWidth / 2 - confirmTexture.Sprite("panel1").Size.X / 2, 170);
            spriteRender.Draw(confirmTexture.Sprite("panel1"), panel * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            spriteRender.Draw(confirmTexture.Sprite("ik2"), (panel + new Vector2(342, 67)) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            spriteRender.Draw(confirmTexture.Sprite("nap1"), (panel + new Vector2(117, 102)) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            Vector2 ok = (panel + new Vector2(122, 200)) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(confirmTexture.Sprite("bt1"), ok, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            Vector2 cancel = (panel + new Vector2(286, 200)) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(confirmTexture.Sprite("bt2"), cancel, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            if (TouchSelect(new Rectangle((int)ok.X, (int)ok.Y, (int)((confirmTexture.Sprite("bt1").Size.X) * Settings.ScreenScale), (int)((confirmTexture.Sprite("bt1").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
            {
                sfx.Play();
                cConfirm = false;
                cQuitGame = true;
            }

            if (TouchSelect(new Rectangle((int)cancel.X, (int)cancel.Y, (int)((confirmTexture.Sprite("bt2").Size.X) * Settings.ScreenScale), (int)((confirmTexture.Sprite("bt2").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
            {
                sfx.Play();
                cConfirm = false;
            }
        }

        /// <summary>
        /// Message dialog for a missing connection and for purchase results. It clears cConfirmVip
        /// on every frame it is shown, so a message replaces the VIP dialog.
        /// </summary>
        private void DrawConfirmInternet(SpriteRender spriteRender)
        {
            cConfirmVip = false;
            float ppX = GraphicsDevice.Viewport.Width / 10 + 1;
            if (ppX < (GraphicsDevice.Viewport.Height / 10 + 1))
            {
                ppX = GraphicsDevice.Viewport.Height / 10 + 1;
            }
            spriteRender.Draw(confirmTexture.Sprite("bg55"), new Vector2(0, 0), Color.White, 0.0f, ppX, SpriteEffects.None);

            Vector2 panel = new Vector2(maxWidth / 2 - confirmTexture.Sprite("panel1").Size.X / 2, 170);
            spriteRender.Draw(confirmTexture.Sprite("panel1"), panel * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            spriteRender.Draw(confirmTexture.Sprite("ik3"), (panel + new Vector2(306, 83)) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            // The message sprite defaults to "nap3" and is overridden in the order purchase OK,
            // failed, pending, so when several flags are set the first one wins.
            string komu1 = "nap3";
            if (cConfirmPurchaseOk)
            {
                komu1 = "nap4";

            }
            else if (cConfirmPurchaseFailed)
            {
                komu1 = "nap5";

            }
            else if (cConfirmPurchasePending)
            {
                komu1 = "nap6";
            }
            spriteRender.Draw(confirmTexture.Sprite(komu1), (panel + new Vector2(108, 110)) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            Vector2 ok = (panel + new Vector2(207, 200)) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(confirmTexture.Sprite("bt3"), ok, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            // One OK tap clears cConfirmInternet and all three purchase-result flags together,
            // which also unblocks the selection-screen buttons in Update.
            if (TouchSelect(new Rectangle((int)ok.X, (int)ok.Y, (int)((confirmTexture.Sprite("bt2").Size.X) * Settings.ScreenScale), (int)((confirmTexture.Sprite("bt2").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
            {
                sfx.Play();
                cConfirmInternet = false;
                cConfirmPurchaseOk = false;
                cConfirmPurchaseFailed = false;
                cConfirmPurchasePending = false;
            }
        }

        /// <summary>
        /// Shop overlay: two product panels each showing +sklepIleBroni, buy buttons showing
        /// sklepCena, rewarded-ad buttons beneath them, current stock counts, a close button and
        /// the heroAttr.zloto balance. Taps are handled in Update using the sellBt and button4
        /// positions stored here.
        /// </summary>
        private void DrawShop(SpriteRender spriteRender)
        {
            // Vertical shift in layout pixels applied to the panels and buttons below, moving them
            // 40 pixels up.
            int pc = -40;
            float ppX = GraphicsDevice.Viewport.Width / 10 + 1;
            if (ppX < (GraphicsDevice.Viewport.Height / 10 + 1))
            {
                ppX = GraphicsDevice.Viewport.Height / 10 + 1;
            }
            spriteRender.Draw(confirmTexture.Sprite("bg55"), new Vector2(0, 0), Color.White, 0.0f, ppX, SpriteEffects.None);

            Vector2 panel = new Vector2(maxWidth / 2, 100);
            spriteRender.Draw(shopTexture.Sprite("nap1"), panel * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            Vector2 panel2 = new Vector2(maxWidth / 2 - 220, 220 + pc) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(shopTexture.Sprite("we2"), panel2, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            Print(spriteRender, font, "+" + sklepIleBroni, "7", panel2 + new Vector2(-10, 156)*Settings.ScreenScale, 1, -1, 0, Color.White);

            Vector2 panel3 = new Vector2(maxWidth / 2 + 220, 220 + pc) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(shopTexture.Sprite("we3"), panel3, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            Print(spriteRender, font, "+" + sklepIleBroni, "7", panel3 + new Vector2(-10, 156) * Settings.ScreenScale, 1, -1, 0, Color.White);

            sellBt1 = new Vector2(maxWidth / 2 - 220, 490 + pc) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(shopTexture.Sprite("button3"), sellBt1, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            Print(spriteRender, font, sklepCena.ToString(), "7", sellBt1 + new Vector2(8, 20) * Settings.ScreenScale, 1, -1, 0, Color.White);

            sellBt2 = new Vector2(maxWidth / 2 + 220, 490 + pc) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(shopTexture.Sprite("button3"), sellBt2, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            Print(spriteRender, font, sklepCena.ToString(), "7", sellBt2 + new Vector2(8, 20) * Settings.ScreenScale, 1, -1, 0, Color.White);

            sellBt3 = new Vector2(maxWidth / 2 - 220, 600 + pc) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(shopTexture.Sprite("button4"), sellBt3, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            sellBt4 = new Vector2(maxWidth / 2 + 220, 600 + pc) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(shopTexture.Sprite("button4"), sellBt4, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            // Current heroAttr.strzaly and heroAttr.toporki are printed over the left and right
            // panels. These match the sellBt1/sellBt3 and sellBt2/sellBt4 columns that add to them
            // in Update.
            Print(spriteRender, font, heroAttr.strzaly.ToString(), "7", panel2 + new Vector2(-55, 50)*Settings.ScreenScale, 1, -1, 0, Color.White);
            Print(spriteRender, font, heroAttr.toporki.ToString(), "7", panel3 + new Vector2(-55, 50) * Settings.ScreenScale, 1, -1, 0, Color.White);

            // Anchored to the top-right edge by adding ScreenCenterVector twice; GetScalePos then
            // keeps it inside the viewport.
            button4 = GetScalePos(new Vector2(maxWidth - 140, 52) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, shopTexture.Sprite("bt2"), 0, 0);
            spriteRender.Draw(shopTexture.Sprite("bt2"), button4, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            // Drawn without ScreenCenterVector, so it is anchored to the viewport's top-left. Draw
            // skips its own coin counter while the shop is open, so it is not drawn twice.
            spriteRender.Draw(gui.Sprite("coin"), new Vector2(190, 20) * Settings.ScreenScale, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            Print(spriteRender, font, heroAttr.zloto.ToString(), "b", new Vector2(255, 25) * Settings.ScreenScale, 1, -1, 0, Color.White);

            // Set by a buy tap without enough heroAttr.zloto. It shows the "c0" sprite with the
            // cost until the shop is opened again or the VIP button is pressed.
            if(cShopNoCase)
            {
                spriteRender.Draw(shopTexture.Sprite("c0"), new Vector2(244 , 60) * Settings.ScreenScale, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                Print(spriteRender, font, sklepCena.ToString(), "b", new Vector2(304, 115) * Settings.ScreenScale, 1, -1, 0, Color.White);
            }
        }

        /// <summary>
        /// VIP offer overlay: title, offer art, close button and buy button. Once a price is known
        /// it also shows the price and the 1.25x figure. Taps on button4 and buttonSel are handled
        /// in Update.
        /// </summary>
        private void DrawVip(SpriteRender spriteRender)
        {
            float ppX = GraphicsDevice.Viewport.Width / 10 + 1;
            if (ppX < (GraphicsDevice.Viewport.Height / 10 + 1))
            {
                ppX = GraphicsDevice.Viewport.Height / 10 + 1;
            }
            spriteRender.Draw(confirmTexture.Sprite("bg55"), new Vector2(0, 0), Color.White, 0.0f, ppX, SpriteEffects.None);

            Vector2 panel = new Vector2(maxWidth / 2, 100);
            spriteRender.Draw(shopTexture.Sprite("nap2"), panel * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            panel = new Vector2(maxWidth / 2, maxHeight / 2);
            spriteRender.Draw(shopTexture.Sprite("vip"), panel * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            button4 = GetScalePos(new Vector2(maxWidth - 140, 52) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, shopTexture.Sprite("bt2"), 0, 0);
            spriteRender.Draw(shopTexture.Sprite("bt2"), button4, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            buttonSel = new Vector2(maxWidth / 2 + 30, maxHeight / 2 + 70) * Settings.ScreenScale + Settings.ScreenCenterVector;
            spriteRender.Draw(shopTexture.Sprite("butt"), buttonSel, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            spriteRender.Draw(shopTexture.Sprite("promo"), new Vector2(10, 17) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            // Example: a price of 3.99 USD prints "$ 3.99", and vCost2 4.9875 prints "$ 4.99" in
            // the "c" style.
            if (vCost > 0)
            {

                PrintSell(spriteRender, sellfont, vCost.ToString("0.00"), vWaluta, "", new Vector2(471, 450) * Settings.ScreenScale + Settings.ScreenCenterVector);
                PrintSell(spriteRender, sellfont, vCost2.ToString("0.00"), vWaluta, "c", new Vector2(491, 481) * Settings.ScreenScale + Settings.ScreenCenterVector);
            }
        }

        /// <summary>
        /// Moves a screen position back inside the viewport for a sprite with the given origin. A
        /// negative coordinate is replaced by the origin plus dx or dy, in unscaled pixels. If the
        /// scaled part of the sprite right of or below the origin would pass the viewport edge, the
        /// position moves back by the overflow. Example: t.X 1900, width 200, origin 100, scale 1,
        /// viewport 1920: 1900+100 = 2000 overflows by 80, so t.X becomes 1820.
        /// </summary>
        private Vector2 GetScalePos(Vector2 t, SpriteFrame s, float dx = 0, float dy = 0)
        {
            if (t.X < 0)
            {
                t.X = 0 + s.Origin.X + dx;
            }
            if (t.Y < 0)
            {
                t.Y = 0 + s.Origin.Y + dy;
            }

            if (t.X + (s.Size.X - s.Origin.X) * Settings.ScreenScale > GraphicsDevice.Viewport.Width)
            {
                t.X -= t.X + (s.Size.X - s.Origin.X) * Settings.ScreenScale - GraphicsDevice.Viewport.Width;

            }

            if (t.Y + (s.Size.Y - s.Origin.Y) * Settings.ScreenScale > GraphicsDevice.Viewport.Height)
            {
                t.Y -= t.Y + (s.Size.Y - s.Origin.Y) * Settings.ScreenScale - GraphicsDevice.Viewport.Height;
            }

            return t;
        }

        /// <summary>
        /// Renders one frame inside a single Begin/End pair. SetupScale runs first so every
        /// position below uses this frame's scale. Layers go background, title or selection art,
        /// shop, VIP, message, quit dialog and finally the black fade overlay, each covering the
        /// ones before it.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteRender spriteRender, GameTime gameTimee)
        {

            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            // Setup scale
            SetupScale();


            // selCol scales all four channels by mAlphaObValue, so sprites fade as premultiplied
            // colour. more is the same colour 50 units dimmer and is used for numbers, so stat
            // text reaches 0 first during a fade-out.
            int alpha = (int)MathHelper.Clamp(mAlphaObValue, 0, 255);
            Color selCol = new Color(alpha, alpha, alpha, alpha);

            int alphaMore = (int)MathHelper.Clamp(mAlphaObValue-50, 0, 255);
            Color more = new Color(alphaMore, alphaMore, alphaMore, alphaMore);

            spriteRender.Draw(guiTexture.Sprite("bg"), new Vector2(0, 0) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

            // faza 0 to 2 show the title screen, with the touch prompt pulsing by tapScale.
            if (faza < 3)
            {
                spriteRender.Draw(guiTexture.Sprite("logo"), GetScalePos(new Vector2(744, 26) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, guiTexture.Sprite("logo"), 0, 0), selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                spriteRender.Draw(guiTexture.Sprite("ludki"), GetScalePos(new Vector2(11, 340) * Settings.ScreenScale, guiTexture.Sprite("ludki"), 0, 0), selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                spriteRender.Draw(guiTexture.Sprite("touch"), GetScalePos(new Vector2(940, 480) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, guiTexture.Sprite("touch"), 0, 0), selCol, 0.0f, Settings.ScreenScale * tapScale, SpriteEffects.None);
                spriteRender.Draw(guiTexture.Sprite("mcg"), GetScalePos(new Vector2(940, 692) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, guiTexture.Sprite("mcg"), 0, 0), selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
            }

            else if (faza > 2)
            {
                // The music and quit buttons are anchored to the bottom-right edge. The music icon
                // switches between "pause3" and "pause6" with the saved setting.
                pause2Button = new Vector2(1181, 630) * Settings.ScreenScale + Settings.ScreenCenterVector * 2;
                spriteRender.Draw(selectTexture.Sprite("ter"), new Vector2(0, 750) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                if (gameSetup.music)
                {
                    spriteRender.Draw(gui.Sprite("pause3"), pause2Button, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                }
                else
                {
                    spriteRender.Draw(gui.Sprite("pause6"), pause2Button, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                }

                pause3Button = new Vector2(1101, 630) * Settings.ScreenScale + Settings.ScreenCenterVector * 2;
                spriteRender.Draw(gui.Sprite("pause4"), pause3Button, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                spriteRender.Draw(guiTexture.Sprite("logo"), GetScalePos(new Vector2(997, 26) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, guiTexture.Sprite("logo"), 0, 0), selCol, 0.0f, Settings.ScreenScale * 0.5f, SpriteEffects.None);

                spriteRender.Draw(selectTexture.Sprite("point"), new Vector2(640, 400) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("point"), new Vector2(940, 430) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("point"), new Vector2(340, 430) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);


                // Hero 2 shows its "unlock" price tag and a "kl" lock until it is bought with
                // ragnarCost or VIP is owned; hero 3 shows "viponly" and a lock until VIP. The
                // price sprite is looked up by the text of ragnarCost.
                if (!heroAttr.vip && !heroAttr.ragnarUnlock)
                {
                    spriteRender.Draw(selectTexture.Sprite("unlock"), new Vector2(261, 456) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                    spriteRender.Draw(selectTexture.Sprite(ragnarCost.ToString()), new Vector2(303, 475) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                }

                if (!heroAttr.vip)
                {
                    spriteRender.Draw(selectTexture.Sprite("viponly"), new Vector2(890, 454) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                }
                // Heroes 1, 2 and 3 stand at x 640, 340 and 940 in layout space, matching their
                // hit areas in Update.
                spriteRender.Draw(select1Texture.Sprite(anim[ktAnimHero1]), new Vector2(640, 405) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(select2Texture.Sprite(anim[ktAnimHero2]), new Vector2(340, 435) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(select3Texture.Sprite(anim[ktAnimHero3]), new Vector2(940, 435) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                spriteRender.Draw(selectTexture.Sprite("nap"), GetScalePos(new Vector2(640, 40) * Settings.ScreenScale + Settings.ScreenCenterVector, selectTexture.Sprite("nap"), 0, 30), selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                if (!heroAttr.vip && !heroAttr.ragnarUnlock)
                {
                    spriteRender.Draw(selectTexture.Sprite("kl"), new Vector2(340, 430) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                }
                if (!heroAttr.vip)
                {
                    spriteRender.Draw(selectTexture.Sprite("kl"), new Vector2(940, 430) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                }

                // Shown after a hero 2 tap without enough heroAttr.zloto. Any other button press
                // clears it.
                if (cRagnarNoCase)
                {
                    spriteRender.Draw(shopTexture.Sprite("c0"), new Vector2(244, 60) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                    spriteRender.Draw(selectTexture.Sprite(ragnarCost.ToString()), new Vector2(284, 125) * Settings.ScreenScale + Settings.ScreenCenterVector, Color.White, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                }

                // Three stat numbers per hero in the more tint, with dodY 1 so each following
                // digit sits one pixel lower.
                Print(spriteRender, font, heroAttr.miecz1.ToString(), "7", new Vector2(585, 482) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);
                Print(spriteRender, font, heroAttr.strzala1.ToString(), "7", new Vector2(585, 548) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);
                Print(spriteRender, font, heroAttr.toporek1.ToString(), "7", new Vector2(585, 614) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);
                Print(spriteRender, font, heroAttr.miecz2.ToString(), "7", new Vector2(285, 512) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);
                Print(spriteRender, font, heroAttr.strzala2.ToString(), "7", new Vector2(285, 578) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);
                Print(spriteRender, font, heroAttr.toporek2.ToString(), "7", new Vector2(285, 644) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);
                Print(spriteRender, font, heroAttr.miecz3.ToString(), "7", new Vector2(885, 512) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);
                Print(spriteRender, font, heroAttr.strzala3.ToString(), "7", new Vector2(885, 578) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);
                Print(spriteRender, font, heroAttr.toporek3.ToString(), "7", new Vector2(885, 644) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 1, more);

                // Three glow sprites that rotate and breathe with objectsRotate and objectsScale.
                // The first is anchored to the top-left and the other two to the right edge.
                spriteRender.Draw(selectTexture.Sprite("poswiata"), new Vector2(100, 290) * Settings.ScreenScale, selCol, objectsRotate, Settings.ScreenScale * objectsScale * 1.3f, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("poswiata"), new Vector2(1192, 290) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, objectsRotate, Settings.ScreenScale * objectsScale * 1.5f, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("poswiata"), new Vector2(1192, 470) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, objectsRotate, Settings.ScreenScale * objectsScale * 1.5f, SpriteEffects.None);


                spriteRender.Draw(gui.Sprite("runa"), new Vector2(30, 20) * Settings.ScreenScale, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                Print(spriteRender, font, heroAttr.runy.ToString(), "b", new Vector2(80, 25) * Settings.ScreenScale, 1, -1, 0, selCol);

                // Hidden while the shop is open, because DrawShop draws its own coin counter above
                // the backdrop.
                if (!cConfirmShop)
                {
                    spriteRender.Draw(gui.Sprite("coin"), new Vector2(190, 20) * Settings.ScreenScale, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                    Print(spriteRender, font, heroAttr.zloto.ToString(), "b", new Vector2(255, 25) * Settings.ScreenScale, 1, -1, 0, selCol);
                }

                // Two ad bonus buttons on the right edge: the upper one for 25 heroAttr.runy and
                // the lower one for 500 heroAttr.zloto, matching GoBonus1 and GoBonus2.
                spriteRender.Draw(selectTexture.Sprite(anim1[animFree]), new Vector2(1125, 221) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("ad"), new Vector2(1120, 323) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("free1"), new Vector2(1192, 299) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, 0.0f, Settings.ScreenScale * tapScale2, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("free3"), new Vector2(1161, 256) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                spriteRender.Draw(selectTexture.Sprite(anim2[animFree]), new Vector2(1125, 400) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("ad"), new Vector2(1120, 502) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("free2"), new Vector2(1191, 477) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, 0.0f, Settings.ScreenScale * tapScale3, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("free3"), new Vector2(1161, 435) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);

                spriteRender.Draw(selectTexture.Sprite("shop1"), new Vector2(39, 255) * Settings.ScreenScale, selCol, 0.0f, Settings.ScreenScale, SpriteEffects.None);
                spriteRender.Draw(selectTexture.Sprite("shop2"), new Vector2(119, 271) * Settings.ScreenScale, selCol, 0.0f, Settings.ScreenScale * tapScale3, SpriteEffects.None);

                // Each bonus shows its reward label once its deadline has passed, and an mm:ss
                // countdown before that.
                long ticks = DateTime.UtcNow.Ticks;

                if (timeBonus1 <= ticks)
                {
                    Print(spriteRender, font, "x25", "7", new Vector2(1214, 325) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, 1, -1, 0, more);
                }

                if (timeBonus2 <= ticks)
                {
                    Print(spriteRender, font, "x500", "7", new Vector2(1184, 508) * Settings.ScreenScale + Settings.ScreenCenterVector * 2, 1, -1, 0, more);
                }

                if (timeBonus1 > ticks)
                {
                    // Splits the remaining whole seconds into minutes and seconds; for example 437
                    // s gives 7 and 17, printed "07:17". Right after a reward the countdown starts
                    // at "10:00".
                    long seconds = (timeBonus1 - ticks) / TimeSpan.TicksPerSecond;
                    int minutes = (int)Math.Floor((decimal)seconds / 60);
                    int pozseconds = (int)seconds - (minutes * 60);

                    Print(spriteRender, font, minutes.ToString("00") + ":" + pozseconds.ToString("00"), "7", new Vector2(1175, 325) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 0, more);
                    spriteRender.Draw(selectTexture.Sprite("klep"), new Vector2(1152, 336) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale * tapScale3, SpriteEffects.None);
                }

                if (timeBonus2 > ticks)
                {
                    long seconds = (timeBonus2 - ticks) / TimeSpan.TicksPerSecond;
                    int minutes = (int)Math.Floor((decimal)seconds / 60);
                    int pozseconds = (int)seconds - (minutes * 60);

                    Print(spriteRender, font, minutes.ToString("00") + ":" + pozseconds.ToString("00"), "7", new Vector2(1175, 508) * Settings.ScreenScale + Settings.ScreenCenterVector, 1, -1, 0, more);
                    spriteRender.Draw(selectTexture.Sprite("klep"), new Vector2(1152, 516) * Settings.ScreenScale + Settings.ScreenCenterVector, selCol, 0.0f, Settings.ScreenScale * tapScale, SpriteEffects.None);
                }

                // The VIP button is drawn only for non-VIP players: as "vips" while a payment is
                // pending (purchase 1), otherwise as "vip". Its position is still computed every
                // frame for Update's hit test.
                vipButton = GetScalePos(new Vector2(99, 636) * Settings.ScreenScale, selectTexture.Sprite("vip"), 0, 0);

                if (heroAttr.vip == false)
                {
                    if (heroAttr.purchase != 1)
                    {
                        spriteRender.Draw(selectTexture.Sprite("vip"), vipButton, selCol, 0.0f, Settings.ScreenScale * tapScale, SpriteEffects.None);
                    }
                    else
                    {
                        spriteRender.Draw(selectTexture.Sprite("vips"), vipButton, selCol, 0.0f, Settings.ScreenScale * tapScale, SpriteEffects.None);
                    }
                }

                // Dialogs are drawn after the selection art so they cover it. The message dialog
                // comes last of these and replaces the VIP dialog.
                if (cConfirmShop)
                {
                    DrawShop(spriteRender);
                }

                if (cConfirmVip)
                {
                    DrawVip(spriteRender);
                }
           


                if (cConfirmInternet || cConfirmPurchaseOk || cConfirmPurchaseFailed || cConfirmPurchasePending)
                {
                    DrawConfirmInternet(spriteRender);
                }
            }

            // The quit dialog can appear in either phase range and sits above everything except
            // the fade overlay.
            if (cConfirm)
            {
                DrawConfirm(spriteRender);
            }

   

            // Black overlay with alpha mAlphaValue, stretched over the viewport and drawn last so
            // fades also cover dialogs.
            float pp = GraphicsDevice.Viewport.Width / 10 + 1;
            if (pp < (GraphicsDevice.Viewport.Height / 10 + 1))
            {
                pp = GraphicsDevice.Viewport.Height / 10 + 1;
            }
            int alph = (int)MathHelper.Clamp(mAlphaValue, 0, 255);
            Color p = new Color(255, 255, 255, alph);
            spriteRender.Draw(guiTexture.Sprite("black"), new Vector2(0, 0) * Settings.ScreenScale, p, 0.0f, pp, SpriteEffects.None);


            spriteBatch.End();
        }

       

        /// <summary>
        /// Starts the VIP purchase without awaiting it; the outcome arrives through the c-flags.
        /// </summary>
        private void GoVip()
        {
            DokonajZakupuVip();
        }

        /// <summary>
        /// Ad reward callback for the first bonus. On success it adds 25 to heroAttr.runy, locks
        /// the bonus for bonusCzas minutes and saves. An unsuccessful ad changes nothing, so the
        /// bonus stays available.
        /// </summary>
        private void GoBonus1(object obj, RewardedVideoEventArgs e)
        {
            if (e.Success)
            {
                heroAttr.runy += 25;
                timeBonus1 = DateTime.UtcNow.AddMinutes(bonusCzas).Ticks;
                Tools.SaveGame(heroAttr);
            }
        }

        /// <summary>
        /// Ad reward callback for the second bonus. On success it adds 500 to heroAttr.zloto, locks
        /// the bonus for bonusCzas minutes and saves.
        /// </summary>
        private void GoBonus2(object obj, RewardedVideoEventArgs e)
        {
            if (e.Success)
            {
                heroAttr.zloto += 500;
                timeBonus2 = DateTime.UtcNow.AddMinutes(bonusCzas).Ticks;
                Tools.SaveGame(heroAttr);
            }
        }

        /// <summary>
        /// Shop ad reward: adds sklepIleBroni to heroAttr.strzaly and saves. Unlike the menu
        /// bonuses it sets no deadline, so it can be earned again straight away.
        /// </summary>
        private void GoBonus3(object obj, RewardedVideoEventArgs e)
        {
            if (e.Success)
            {
                heroAttr.strzaly += sklepIleBroni;
                Tools.SaveGame(heroAttr);
            }
        }

        /// <summary>
        /// Shop ad reward for the right-hand column: adds sklepIleBroni to heroAttr.toporki and
        /// saves, with no deadline.
        /// </summary>
        private void GoBonus4(object obj, RewardedVideoEventArgs e)
        {
            if (e.Success)
            {
                heroAttr.toporki += sklepIleBroni;
                Tools.SaveGame(heroAttr);
            }
        }

        /// <summary>
        /// Handles one frame of input and timing. Touches are read once, then checked in this
        /// order: shop buttons, title or selection buttons for the current faza, VIP dialog
        /// buttons. After that, three clocks step fades, animations and pulses. Hit areas come from
        /// positions stored by the previous Draw.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            gameFullTime = gameTime;

            touchCollection = TouchPanel.GetState();

            // While the shop is open its buttons are live, and the selection buttons below stay
            // blocked by the cConfirmShop condition.
            if (cConfirmShop)
            {
                if (TouchSelect(new Rectangle((int)button4.X, (int)button4.Y, (int)((shopTexture.Sprite("bt2").Size.X) * Settings.ScreenScale), (int)((shopTexture.Sprite("bt2").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
                {
                    sfx.Play();
                    cConfirmShop = false;
                    cRagnarNoCase = false;
                }

                // Buy buttons. The hit area starts 88 screen pixels left of the stored draw
                // position. With enough heroAttr.zloto the cost is deducted and sklepIleBroni
                // added (for example zloto 750 becomes 450 and strzaly grows by 35); otherwise
                // cShopNoCase shows the shortfall notice.
                if (TouchSelect(new Rectangle((int)sellBt1.X-88, (int)sellBt1.Y, (int)((shopTexture.Sprite("button3").Size.X) * Settings.ScreenScale), (int)((shopTexture.Sprite("button3").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
                {
                    sfx.Play();
                    cRagnarNoCase = false;
                    if (heroAttr.zloto >= sklepCena)
                    {
                        heroAttr.zloto -= sklepCena;
                        heroAttr.strzaly += sklepIleBroni;
                        Tools.SaveGame(heroAttr);
                    }
                    else
                    {
                        cShopNoCase = true;
                    }
                }

                if (TouchSelect(new Rectangle((int)sellBt2.X-88, (int)sellBt2.Y, (int)((shopTexture.Sprite("button3").Size.X) * Settings.ScreenScale), (int)((shopTexture.Sprite("button3").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
                {
                    sfx.Play();
                    cRagnarNoCase = false;
                    if (heroAttr.zloto >= sklepCena)
                    {
                        heroAttr.zloto -= sklepCena;
                        heroAttr.toporki += sklepIleBroni;
                        Tools.SaveGame(heroAttr);
                    }
                    else
                    {
                        cShopNoCase = true;
                    }
                }

                // Ad buttons check connectivity on a background task, and the continuation also
                // runs off the game thread. It either shows the rewarded ad or raises
                // cConfirmInternet. All four reward handlers are removed before one is added, so
                // only this button's handler fires and repeated taps do not stack handlers.
                // Removing a handler that is not attached has no effect.
                if (TouchSelect(new Rectangle((int)sellBt3.X - 88, (int)sellBt3.Y, (int)((shopTexture.Sprite("button4").Size.X) * Settings.ScreenScale), (int)((shopTexture.Sprite("button4").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
                {
                    sfx.Play();
                    cRagnarNoCase = false;
                    System.Threading.Tasks.Task.Run(isInternetConnecion).ContinueWith(t =>
                    {
                        if (t.Result)
                        {
                            IAdManager admanager = game.Services.GetService<IAdManager>();
                            admanager.OnVideoReward -= GoBonus3;
                            admanager.OnVideoReward -= GoBonus4;
                            admanager.OnVideoReward -= GoBonus1;
                            admanager.OnVideoReward -= GoBonus2;

                            admanager.OnVideoReward += GoBonus3;
                            admanager.DisplayRewardedVideoAd();
                        }
                        else
                        {
                            cConfirmInternet = true;
                        }
                    });
                }
                // Same flow as the previous button, with GoBonus4 adding to heroAttr.toporki.
                if (TouchSelect(new Rectangle((int)sellBt4.X - 88, (int)sellBt4.Y, (int)((shopTexture.Sprite("button4").Size.X) * Settings.ScreenScale), (int)((shopTexture.Sprite("button4").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
                {
                    sfx.Play();
                    cRagnarNoCase = false;
                    System.Threading.Tasks.Task.Run(isInternetConnecion).ContinueWith(t =>
                    {
                        if (t.Result)
                        {
                            IAdManager admanager = game.Services.GetService<IAdManager>();
                            admanager.OnVideoReward -= GoBonus3;
                            admanager.OnVideoReward -= GoBonus4;
                            admanager.OnVideoReward -= GoBonus1;
                            admanager.OnVideoReward -= GoBonus2;
                            admanager.OnVideoReward += GoBonus4;
                            admanager.DisplayRewardedVideoAd();
                        }
                        else
                        {
                            cConfirmInternet = true;
                        }
                    });
                }
            }
            // faza 5 skips all title and selection buttons while the final fade runs.
            if (faza < 5)
            {
                if (faza < 3)
                {
                    if (cConfirm == false)
                    {
                        // A tap in the title's touch area in faza 0, 1 or 2, while the quit dialog
                        // is closed, starts the cross-fade by setting faza 2.
                        if (TouchSelect(new Rectangle((int)(668 * Settings.ScreenScale + Settings.ScreenCenterVector.X * 2), (int)(443 * Settings.ScreenScale + Settings.ScreenCenterVector.Y * 2), (int)(560 * Settings.ScreenScale), (int)(100 * Settings.ScreenScale)), TouchLocationState.Pressed))
                        {
                            sfx.Play();
                            cRagnarNoCase = false;
                            faza = 2;
                        }
                    }
                }
                if (faza > 2)
                {


                    // Each selection button repeats this check that no dialog is open. Because the
                    // checks run in order, a button that opens a dialog in this frame blocks all
                    // later buttons for the same frame.
                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        if (TouchSelect(new Rectangle((int)pause2Button.X, (int)pause2Button.Y, (int)((gui.Sprite("pause3").Size.X) * Settings.ScreenScale), (int)((gui.Sprite("pause3").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
                        {

                            sfx.Play();

                            // Toggles the music volume between 0.5 and 0 and saves the setting.
                            // The song keeps playing while muted.
                            if (gameSetup.music)
                            {
                                MediaPlayer.Volume = 0;
                                gameSetup.music = false;
                            }
                            else
                            {
                                MediaPlayer.Volume = 0.5f;
                                gameSetup.music = true;
                            }
                            Tools.SaveGameSetup(gameSetup);
                        }
                    }
                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        if (TouchSelect(new Rectangle((int)pause3Button.X, (int)pause3Button.Y, (int)((gui.Sprite("pause4").Size.X) * Settings.ScreenScale), (int)((gui.Sprite("pause4").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
                        {
                            sfx.Play();
                            cConfirm = true;
                        }
                    }

                    // VIP button. Its hit area is 126x125 layout pixels, starting 53 pixels up and
                    // to the left of the drawn position. A pending payment (purchase 1) re-checks
                    // its state with messages. Otherwise the price fetch starts and the VIP dialog
                    // opens at once, showing prices once they arrive.
                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        if (TouchSelect(new Rectangle((int)(vipButton.X - 53 * Settings.ScreenScale), (int)(vipButton.Y - 53 * Settings.ScreenScale), (int)(126 * Settings.ScreenScale), (int)(125 * Settings.ScreenScale)), TouchLocationState.Pressed))
                        {
                            sfx.Play();
                            cRagnarNoCase = false;
                            cShopNoCase = false;
                            cConfirmShop = false;
                            if (heroAttr.purchase == 1)
                            {
                                PobierzInfoOczekujace(true);
                            }
                            else
                            {
                                PobierzCeneVip(true);
                                cConfirmVip = true;
                            }
                        }
                    }

                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        // Hero 1 is always available: selecting it sets ktHero, saves and starts
                        // the fade to faza 5.
                        if (TouchSelect(new Rectangle((int)(550 * Settings.ScreenScale + Settings.ScreenCenterVector.X), (int)(175 * Settings.ScreenScale + Settings.ScreenCenterVector.Y), (int)(176 * Settings.ScreenScale), (int)(294 * Settings.ScreenScale)), TouchLocationState.Pressed))
                        {
                            sfx.Play();
                            cRagnarNoCase = false;
                            heroAttr.ktHero = 1;
                            Tools.SaveGame(heroAttr);
                            faza = 5;
                        }
                    }
                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        // Hero 2 is selected outright when VIP or ragnarUnlock is set. Otherwise
                        // it is bought once for ragnarCost (for example 12000 zloto becomes 2000
                        // and ragnarUnlock is saved), or cRagnarNoCase shows the shortfall.
                        if (TouchSelect(new Rectangle((int)(248 * Settings.ScreenScale + Settings.ScreenCenterVector.X), (int)(219 * Settings.ScreenScale + Settings.ScreenCenterVector.Y), (int)(183 * Settings.ScreenScale), (int)(273 * Settings.ScreenScale)), TouchLocationState.Pressed))
                        {
                            sfx.Play();
                            cRagnarNoCase = false;
                            if (heroAttr.vip || heroAttr.ragnarUnlock)
                            {
                                heroAttr.ktHero = 2;
                                Tools.SaveGame(heroAttr);
                                faza = 5;
                            }
                            else if (heroAttr.zloto >= ragnarCost)
                            {
                                heroAttr.zloto -= ragnarCost;
                                heroAttr.ktHero = 2;
                                heroAttr.ragnarUnlock = true;
                                Tools.SaveGame(heroAttr);
                                faza = 5;
                            }
                            else
                            {
                                cRagnarNoCase = true;
                            }
                        }
                    }
                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        // Only VIP players can tap hero 3.
                        if (heroAttr.vip)
                        {
                            if (TouchSelect(new Rectangle((int)(841 * Settings.ScreenScale + Settings.ScreenCenterVector.X), (int)(208 * Settings.ScreenScale + Settings.ScreenCenterVector.Y), (int)(185 * Settings.ScreenScale), (int)(292 * Settings.ScreenScale)), TouchLocationState.Pressed))
                            {
                                sfx.Play();
                                heroAttr.ktHero = 3;
                                Tools.SaveGame(heroAttr);
                                faza = 5;
                            }
                        }
                    }

                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        // Bonus buttons respond only after their deadline, so taps during the
                        // countdown are ignored. The ad flow matches the shop's ad buttons, with
                        // GoBonus1 or GoBonus2 as the handler.
                        long ticks = DateTime.UtcNow.Ticks;
                        if (timeBonus1 <= ticks)
                        {
                            if (TouchSelect(new Rectangle((int)(1127 * Settings.ScreenScale + Settings.ScreenCenterVector.X * 2), (int)(222 * Settings.ScreenScale + Settings.ScreenCenterVector.Y * 2), (int)(123 * Settings.ScreenScale), (int)(117 * Settings.ScreenScale)), TouchLocationState.Pressed))
                            {
                                sfx.Play();
                                cRagnarNoCase = false;
                                System.Threading.Tasks.Task.Run(isInternetConnecion).ContinueWith(t =>
                                {
                                    if (t.Result)
                                    {
                                        IAdManager admanager = game.Services.GetService<IAdManager>();
                                        admanager.OnVideoReward -= GoBonus3;
                                        admanager.OnVideoReward -= GoBonus4;
                                        admanager.OnVideoReward -= GoBonus1;
                                        admanager.OnVideoReward -= GoBonus2;
                                        admanager.OnVideoReward += GoBonus1;
                                        admanager.DisplayRewardedVideoAd();
                                    }
                                    else
                                    {
                                        cConfirmInternet = true;
                                    }
                                });
                            }
                        }
                    }

                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        long ticks = DateTime.UtcNow.Ticks;
                        if (timeBonus2 <= ticks)
                        {
                            if (TouchSelect(new Rectangle((int)(1127 * Settings.ScreenScale + Settings.ScreenCenterVector.X * 2), (int)(400 * Settings.ScreenScale + Settings.ScreenCenterVector.Y * 2), (int)(123 * Settings.ScreenScale), (int)(117 * Settings.ScreenScale)), TouchLocationState.Pressed))
                            {
                                sfx.Play();
                                cRagnarNoCase = false;
                                System.Threading.Tasks.Task.Run(isInternetConnecion).ContinueWith(t =>
                                {
                                    if (t.Result)
                                    {
                                        IAdManager admanager = game.Services.GetService<IAdManager>();
                                        admanager.OnVideoReward -= GoBonus3;
                                        admanager.OnVideoReward -= GoBonus4;
                                        admanager.OnVideoReward -= GoBonus1;
                                        admanager.OnVideoReward -= GoBonus2;
                                        admanager.OnVideoReward += GoBonus2;
                                        admanager.DisplayRewardedVideoAd();
                                    }
                                    else
                                    {
                                        cConfirmInternet = true;
                                    }
                                });
                            }
                        }
                    }

                    if (cConfirm == false && cConfirmInternet == false && cConfirmPurchaseFailed == false && cConfirmPurchaseOk == false && cConfirmPurchasePending == false && cConfirmShop == false && cConfirmVip == false)
                    {
                        // Shop button, anchored to the viewport's top-left. Opening the shop
                        // clears both shortfall notices.
                        if (TouchSelect(new Rectangle((int)(22 * Settings.ScreenScale), (int)(219 * Settings.ScreenScale), (int)(153 * Settings.ScreenScale), (int)(141 * Settings.ScreenScale)), TouchLocationState.Pressed))
                        {
                            sfx.Play();
                            cRagnarNoCase = false;
                            cShopNoCase = false;
                            cConfirmShop = true;
                        }
                    }
                }
            }

            // VIP dialog buttons. The close button shares button4 with the shop. The buy area is a
            // fixed 208x60 layout box at buttonSel, and each tap there starts a new PurchaseVip.
            if (cConfirmVip == true)
            {
                
                if (TouchSelect(new Rectangle((int)button4.X, (int)button4.Y, (int)((shopTexture.Sprite("bt2").Size.X) * Settings.ScreenScale), (int)((shopTexture.Sprite("bt2").Size.Y) * Settings.ScreenScale)), TouchLocationState.Pressed))
                {
                    sfx.Play();
                    cConfirmVip = false;
                }
             
                if (TouchSelect(new Rectangle((int)buttonSel.X, (int)buttonSel.Y, (int)(208 * Settings.ScreenScale), (int)(60 * Settings.ScreenScale)), TouchLocationState.Pressed))
                {
                    GoVip();
                }

            }

            // Fade clock, stepped once more than 0.01 s has passed, so at most once per frame.
            // Traced through faza 2: mAlphaObValue drops by 7 from 255 to 3, then to -4, and the
            // next step sets faza 3. In faza 3 it climbs by 7 back to 255, once more to 262, then
            // faza becomes 4. Clamping in Draw hides the overshoot.
            nowTimeZ = gameTime.TotalGameTime;
            dtFrameZ = nowTimeZ - previousFrameChangeTimeZ;
            timePerFrameZ = TimeSpan.FromSeconds(0.01f);

            if (dtFrameZ > timePerFrameZ)
            {

                previousFrameChangeTimeZ = nowTimeZ;

                // faza 0 lowers the black overlay by 3 per step, taking 85 steps from 255 to 0,
                // and enters faza 1 on the step after that.
                if (faza == 0)
                {
                    mAlphaObValue = 255;
                    zliLoading = 0;
                    if (mAlphaValue > 0)
                    {
                        mAlphaValue = mAlphaValue - 3;
                    }
                    else
                    {
                        faza = 1;
                    }
                }
                else if (faza == 2)
                {
                    if (mAlphaObValue > 0)
                    {
                        mAlphaObValue = mAlphaObValue - 7;
                    }
                    else
                    {
                        faza = 3;
                    }
                }
                else if (faza == 3)
                {
                    if (mAlphaObValue <= 255)
                    {

                        mAlphaObValue = mAlphaObValue + 7;
                    }
                    else
                    {
                        faza = 4;
                    }
                }
                else if (faza == 5)
                {
                 
                    // faza 5 raises the overlay by 6 per step, from 0 to 252 and then 258. Once it
                    // is 255 or more, every later step stops the song and sets selectComplete.
                    if (mAlphaValue < 255)
                    {
                        mAlphaValue = mAlphaValue + 6;
                    }
                    else
                    {
                        MediaPlayer.Stop();
                        selectComplete = true;
                    }
                }
            }

            // 15 Hz clock for the pending-payment poll and the selection-screen animations.
            nowTimeW = gameTime.TotalGameTime;
            dtFrameW = nowTimeW - previousFrameChangeTimeW;
            timePerFrameW = TimeSpan.FromSeconds(1.0f / 15);

            if (dtFrameW > timePerFrameW)
            {
                previousFrameChangeTimeW = nowTimeW;

                // While a payment is pending, its state is queried again without messages about
                // every 233 seconds (3501 steps at 15 Hz). A completed purchase found this way
                // still grants VIP and shows the OK message.
                if(heroAttr.purchase == 1)
                {
                    zliPending += 1;
                    if(zliPending > 3500)
                    {
                        zliPending = 0;
                        PobierzInfoOczekujace(false);
                    }
                }

                if (faza > 2)
                {
                    // Badge frames wrap at the length of anim1, and hero frames wrap to 0 after
                    // index 10.
                    animFree += 1;
                    if (animFree >= anim1.Length)
                    {
                        animFree = 0;
                    }

                    ktAnimHero1 += 1;
                    if (ktAnimHero1 > 10)
                    {
                        ktAnimHero1 = 0;
                    }

                    ktAnimHero2 += 1;
                    if (ktAnimHero2 > 10)
                    {
                        ktAnimHero2 = 0;
                    }

                    ktAnimHero3 += 1;
                    if (ktAnimHero3 > 10)
                    {
                        ktAnimHero3 = 0;
                    }

                    // objectsScale moves in steps of 0.05: from 1.0 it falls to 0.65, the first
                    // value below 0.7, and then rises back until it reaches about 1.0.
                    objectsRotate += 0.2f;

                    objectsScale += objectsScaleD;

                    if (objectsScale < 0.7f)
                    {
                        objectsScaleD = 0.05f;
                    }

                    if (objectsScale >= 1)
                    {
                        objectsScaleD = -0.05f;

                    }
                }
            }

            // 30 Hz clock for the pulsing prompt scales.
            nowTime = gameTime.TotalGameTime;
            dtFrame = nowTime - previousFrameChangeTime;
            timePerFrame = TimeSpan.FromSeconds(1.0f / 30);

            if (dtFrame > timePerFrame)
            {

                previousFrameChangeTime = nowTime;

                // On the title screen, tapScale swings by 0.005 per step between 1.0 and just over
                // 1.1.
                if (faza == 1)
                {
                    tapScale += tapDod;
                    if (tapScale > 1.1f)
                    {
                        tapDod = -0.005f;
                    }
                    else if (tapScale <= 1)
                    {
                        tapDod = 0.005f;
                    }
                }

                // On the selection screen each pulse swings by 0.01 per step between 0.8 and just
                // over 1.0. tapScale2 starts at 0.3 and climbs into that range first.
                if (faza > 2)
                {

                    tapScale += tapDod;
                    if (tapScale > 1.0f)
                    {
                        tapDod = -0.01f;
                    }
                    else if (tapScale <= 0.8)
                    {
                        tapDod = 0.01f;
                    }

                    tapScale2 += tapDod2;
                    if (tapScale2 > 1.0f)
                    {
                        tapDod2 = -0.01f;
                    }
                    else if (tapScale2 <= 0.8)
                    {
                        tapDod2 = 0.01f;
                    }

                    tapScale3 += tapDod3;
                    if (tapScale3 > 1.0f)
                    {
                        tapDod3 = -0.01f;
                    }
                    else if (tapScale3 <= 0.8)
                    {
                        tapDod3 = 0.01f;
                    }

                }
            }
        }


        /// <summary>
        /// These async void wrappers let Update and LoadContent start billing work without awaiting
        /// it. Each inner method catches its own exceptions and reports through the c-flags and
        /// heroAttr.
        /// </summary>
        private async void PobierzInfoOczekujace(bool komunikat)
        {

            await ShopGetPending(komunikat);
        }

        /// <summary>
        /// Called on menu entry and from the VIP button. komunikat decides whether internet and
        /// failure messages are raised.
        /// </summary>
        private async void PobierzCeneVip(bool komunikat)
        {

            await ShopGetCost(komunikat);
        }

        private async void DokonajZakupuVip()
        {

            await PurchaseVip();
        }

        /// <summary>
        /// Checks the store again for the VIP product. With komunikat true it first shows the
        /// no-internet message when offline, but still continues. A completed purchase is
        /// acknowledged if needed and grants VIP once; a pending one shows the pending message only
        /// when komunikat is true. Returns false when connecting fails or any step throws, and true
        /// otherwise.
        /// </summary>
        async System.Threading.Tasks.Task<bool> ShopGetPending(bool komunikat)
        {

            if (komunikat == true)
            {
                if (await System.Threading.Tasks.Task.Run(isInternetConnecion) == false)
                {
                    cConfirmInternet = true;
                    cConfirmVip = false;
                }
            }

            try
            {
                var connected = await Plugin.InAppBilling.CrossInAppBilling.Current.ConnectAsync();
                if (connected == false)
                {
                    return false;
                }

                var productIds = new[] { productAppId };
                var items = await Plugin.InAppBilling.CrossInAppBilling.Current.GetProductInfoAsync(Plugin.InAppBilling.ItemType.InAppPurchase, productIds);

                var purchases = await Plugin.InAppBilling.CrossInAppBilling.Current.GetPurchasesAsync(Plugin.InAppBilling.ItemType.InAppPurchase);

                // Purchased takes precedence over pending. The record picked by FirstOrDefault is
                // not null, because the check above found a record with this product id.
                if (purchases?.Any(p => p.ProductId == productAppId && p.State == Plugin.InAppBilling.PurchaseState.Purchased) == true)
                {
                    var purchase = purchases?.Where(p => p.ProductId == productAppId).FirstOrDefault();

      

                    if (purchase.IsAcknowledged == false)
                    {
                        await Plugin.InAppBilling.CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    }

                    // The grant sets vip, adds ragnarCost to both heroAttr.runy and
                    // heroAttr.zloto, adds 1000 to strzaly and toporki, sets purchase to 2, saves
                    // and raises the OK message. The heroAttr.vip guard stops repeated checks from
                    // granting twice.
                    if (heroAttr.vip == false)
                    {
                        cConfirmVip = false;
                        heroAttr.vip = true;
                        heroAttr.runy += ragnarCost;
                        heroAttr.strzaly += 1000;
                        heroAttr.toporki += 1000;
                        heroAttr.zloto += ragnarCost;
                        heroAttr.purchase = 2;
                        Tools.SaveGame(heroAttr);
                        cConfirmVip = false;
                        cConfirmPurchaseOk = true;
                    }
                }
                else if (purchases?.Any(p => p.ProductId == productAppId && p.State == Plugin.InAppBilling.PurchaseState.PaymentPending) == true)
                {
                    if (komunikat == true)
                    {
                        cConfirmPurchasePending = true;
                    }
                }

                // Failed or canceled records reset purchase to 0, so the VIP button goes back to
                // its normal sprite. This is only reported when messages are requested.
                if (komunikat == true)
                {
                    if (purchases?.Any(p => p.ProductId == productAppId && p.State == Plugin.InAppBilling.PurchaseState.Failed) == true)
                    {
                        heroAttr.purchase = 0;
                        Tools.SaveGame(heroAttr);
                        cConfirmPurchaseFailed = true;
                    }
                    if (purchases?.Any(p => p.ProductId == productAppId && p.State == Plugin.InAppBilling.PurchaseState.Canceled) == true)
                    {
                        heroAttr.purchase = 0;
                        Tools.SaveGame(heroAttr);
                        cConfirmPurchaseFailed = true;
                    }
                }


                // Disconnect errors are ignored, so the return value reflects the lookup itself.
                try
                {
                    await Plugin.InAppBilling.CrossInAppBilling.Current.DisconnectAsync();
                }
                catch
                {

                }

                return true;
            }
            catch (Exception ex)
            {
               

                try
                {
                    await Plugin.InAppBilling.CrossInAppBilling.Current.DisconnectAsync();
                }
                catch
                {

                }

                return false;
            }
        }

        /// <summary>
        /// Fetches the VIP price and also applies any completed purchase in the same way as
        /// ShopGetPending, but without the pending branch.
        /// </summary>
        async System.Threading.Tasks.Task<bool> ShopGetCost(bool komunikat)
        {

            if (komunikat == true)
            {
                if (await System.Threading.Tasks.Task.Run(isInternetConnecion) == false)
                {
                    cConfirmInternet = true;
                    cConfirmVip = false;
                }
            }

            try
            {
                var connected = await Plugin.InAppBilling.CrossInAppBilling.Current.ConnectAsync();
                if (connected == false)
                {
                    return false;
                }

                var productIds = new[] { productAppId };
                var items = await Plugin.InAppBilling.CrossInAppBilling.Current.GetProductInfoAsync(Plugin.InAppBilling.ItemType.InAppPurchase, productIds);

                // MicrosPrice is in millionths of the currency unit, so 3990000 gives vCost 3.99
                // and vCost2 4.9875. If several items come back, the last one's values are kept.
                foreach (var item in items)
                {
                    vCost = (float)item.MicrosPrice / 1000000;
                    vCost2 = vCost * 1.25f;
                    vWaluta = item.CurrencyCode;
                }

                var purchases = await Plugin.InAppBilling.CrossInAppBilling.Current.GetPurchasesAsync(Plugin.InAppBilling.ItemType.InAppPurchase);

               if (purchases?.Any(p => p.ProductId == productAppId && p.State == Plugin.InAppBilling.PurchaseState.Purchased) == true)
                {
                    var purchase = purchases?.Where(p => p.ProductId == productAppId).FirstOrDefault();

                    if (purchase.IsAcknowledged == false)
                    {
                        await Plugin.InAppBilling.CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    }

                    if (heroAttr.vip == false)
                    {
                        cConfirmVip = false;
                        heroAttr.vip = true;
                        heroAttr.runy += ragnarCost;
                        heroAttr.strzaly += 1000;
                        heroAttr.toporki += 1000;
                        heroAttr.zloto += ragnarCost;
                        heroAttr.purchase = 2;
                        Tools.SaveGame(heroAttr);
                        cConfirmVip = false;
                        cConfirmPurchaseOk = true;
                    }
                }

                if (komunikat == true)
                {
                    if (purchases?.Any(p => p.ProductId == productAppId && p.State == Plugin.InAppBilling.PurchaseState.Failed) == true)
                    {
                        heroAttr.purchase = 0;
                        Tools.SaveGame(heroAttr);
                        cConfirmPurchaseFailed = true;
                    }
                    if (purchases?.Any(p => p.ProductId == productAppId && p.State == Plugin.InAppBilling.PurchaseState.Canceled) == true)
                    {
                        heroAttr.purchase = 0;
                        Tools.SaveGame(heroAttr);
                        cConfirmPurchaseFailed = true;
                    }
                }

                try
                {
                    await Plugin.InAppBilling.CrossInAppBilling.Current.DisconnectAsync();
                }
                catch
                {

                }

                return true;
            }

            catch (Exception ex)
            {
              

                try
                {
                    await Plugin.InAppBilling.CrossInAppBilling.Current.DisconnectAsync();
                }
                catch
                {

                }

                return false;
            }
        }


        /// <summary>
        /// Runs the store purchase flow for the VIP product and turns the outcome into flags. Null
        /// or an exception shows the failed message. Purchased disconnects and calls
        /// ShopGetCost(false), which grants VIP and shows the OK message. PaymentPending saves
        /// purchase 1, closes the VIP dialog and shows the pending message. Failed or Canceled
        /// saves purchase 0 and shows the failed message. Returns true only for Purchased.
        /// </summary>
        async System.Threading.Tasks.Task<bool> PurchaseVip()
        {
            try
            {
                var connected = await Plugin.InAppBilling.CrossInAppBilling.Current.ConnectAsync();
                if (connected == false)
                {
                    return false;
                }

                var purchase = await Plugin.InAppBilling.CrossInAppBilling.Current.PurchaseAsync(productAppId, Plugin.InAppBilling.ItemType.InAppPurchase);


                if (purchase == null)
                {
                    try
                    {
                        await Plugin.InAppBilling.CrossInAppBilling.Current.DisconnectAsync();
                    }
                    catch
                    {

                    }

                    cConfirmPurchaseFailed = true;
                    return false;
                }
                else if (purchase.State == Plugin.InAppBilling.PurchaseState.Purchased)
                {
                            // ShopGetCost opens its own connection, so this one is closed first.
                            await Plugin.InAppBilling.CrossInAppBilling.Current.DisconnectAsync();
                            await ShopGetCost(false);
                            return true;
                }
                else if (purchase.State == Plugin.InAppBilling.PurchaseState.PaymentPending)
                {
                    cConfirmPurchasePending = true;
                    heroAttr.purchase = 1;
                    Tools.SaveGame(heroAttr);
                    cConfirmVip = false;
                }
                else if (purchase.State == Plugin.InAppBilling.PurchaseState.Failed || purchase.State == Plugin.InAppBilling.PurchaseState.Canceled)
                {
                    heroAttr.purchase = 0;
                    Tools.SaveGame(heroAttr);
                    cConfirmPurchaseFailed = true;
                }
            }
            catch (Plugin.InAppBilling.InAppBillingPurchaseException purchaseEx)
            {
             
                try
                {
                    await Plugin.InAppBilling.CrossInAppBilling.Current.DisconnectAsync();
                }
                catch
                {

                }

                cConfirmPurchaseFailed = true;
                return false;
            }
            catch (Exception ex)
            {
 

                try
                {
                    await Plugin.InAppBilling.CrossInAppBilling.Current.DisconnectAsync();
                }
                catch
                {

                }

                cConfirmPurchaseFailed = true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Scale and offset shared by all drawing and hit testing. SetupScale overwrites both at
        /// the start of each Draw, so Update works with the previous frame's values.
        /// </summary>
        private static class Settings
        {
            public static float ScreenScale { get; set; } = 1f;
            public static Vector2 ScreenCenterVector { get; set; } = Vector2.Zero;
        }

    }
}
