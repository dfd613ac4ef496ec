/*
 * Runs the game as a state machine keyed on the static GameState.stateGame, which moves through
 * Intro, MainMenu, LoadingLevel, GameLevel or GameBoss, and Exit. Update first applies the Back
 * button to the active screen, then reacts to quit flags, then advances the current screen and
 * changes state when that screen signals it is finished. Draw passes the shared SpriteBatch and
 * SpriteRender to the screen for the current state. Screens are built fresh when entered and set
 * to null when left, after any sprite batch they left open is ended. heroAttr is reloaded from
 * Tools.LoadGame after each run, and its boss field decides whether the next load builds a level
 * or a boss fight.
 */
using Android.Graphics;
using Android.Graphics.Fonts;
using Android.OS;
using Android.Preferences;
using GreatVikingsAdventures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace GreatVikingsAdventures
{
    public class GreatVikingsAdventures : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Screen instances stay null while unused; Update checks GameLevel, GameBoss and MainMenu
        /// for null before reading their quit flags.
        /// </summary>
        GameLevel GameLevel;
        GameBoss GameBoss;
        LoadingGame LoadingGame;
        MainMenu MainMenu;
        Intro Intro;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteRender spriteRender;

        public const int maxWidth = 1280;
        public const int maxHeight = 720;
      

        /// <summary>
        /// Each flag is set true when its screen is created and false when Update drops that
        /// screen; Draw only draws a screen whose flag is set.
        /// </summary>
        bool cMainMenu;
        bool cGameLevel;
        bool cGameBoss;

        Tools.HeroAttr heroAttr;
        int lvl;
        int dlvl;

        /// <summary>
        /// Setting stateGame here makes every new game instance start at the intro, whatever value
        /// the static field held before.
        /// </summary>
        public GreatVikingsAdventures()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            graphics.GraphicsProfile = GraphicsProfile.HiDef;
            graphics.ApplyChanges();

            GameState.stateGame = GameState.StateGame.Intro;
        }

        /// <summary>
        /// The reset flags mean nothing is loaded yet (loadingStart false), so the LoadingLevel
        /// case will call LoadLevel once the loading screen sets startLoad.
        /// </summary>
        void StartoweGameLevel()
        {
            GameLevel = new GameLevel(this);
            GameLevel.cConfirm = false;
            GameLevel.pause = false;
            GameLevel.cQuitGame = false;
            GameLevel.cNextGame = false;
            GameLevel.loadingComplete = false;
            GameLevel.loadingStart = false;
            cGameLevel = true;
        }

        /// <summary>
        /// Boss counterpart of StartoweGameLevel; the LoadingLevel case calls LoadBoss on it under
        /// the same loadingStart and startLoad checks.
        /// </summary>
        void StartoweGameBoss()
        {
            GameBoss = new GameBoss(this);
            GameBoss.cConfirm = false;
            GameBoss.pause = false;
            GameBoss.cQuitGame = false;
            GameBoss.cNextGame = false;
            GameBoss.loadingComplete = false;
            GameBoss.loadingStart = false;
            cGameBoss = true;
        }

        /// <summary>
        /// Clears the menu's selection, quit and confirm flags so the new menu opens with no dialog
        /// showing.
        /// </summary>
        void StartoweMainMenu()
        {
            MainMenu = new MainMenu(this);
            MainMenu.selectComplete = false;
            MainMenu.cQuitGame = false;
            MainMenu.cConfirm = false;
            cMainMenu = true;
        }

        

        /// <summary>
        /// LoadingGame and Intro are created before base.Initialize, which calls LoadContent, so
        /// both exist before the first Update.
        /// </summary>
        protected override void Initialize()
        {
            LoadingGame = new LoadingGame(this);
            LoadingGame.loadingComplete = false;
            LoadingGame.zliLoading = 0;
            Intro = new Intro(this);
            base.Initialize();
        }

        /// <summary>
        /// The main menu is built here ahead of time, so it is ready when the intro ends; the
        /// MainMenu case uses it without creating it.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteRender = new SpriteRender(spriteBatch);

            heroAttr = Tools.LoadGame();
            StartoweMainMenu();
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Ends a Begin that a screen may have left open before that screen is replaced;
        /// SpriteBatch.End throws when no Begin is pending, and the empty catch discards any
        /// exception, so calling this twice is harmless.
        /// </summary>
        private void ZakonczSpriteBatch()
        {
            try
            {
                spriteBatch.End();
            }
            catch
            {

            }
            
        }


        protected override void Update(GameTime gameTime)
        {
            // Back closes the innermost open overlay first; only when none is open does it open
            // the quit confirmation and pause the game. The check runs on every frame in which the
            // button reads as pressed.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                if (GameState.stateGame == GameState.StateGame.GameLevel)
                {
                    if (GameLevel.cUpgradeWeapon)
                    {
                        GameLevel.cUpgradeWeapon = false;
                        GameLevel.pause = false;
                    }
                    else if (GameLevel.cPause)
                    {
                        GameLevel.pause = false;
                        GameLevel.cPause = false;
                    }
                    else if (GameLevel.cConfirm)
                    {
                        GameLevel.pause = false;
                        GameLevel.cConfirm = false;
                    }
                    else if(!GameLevel.drawConfirmDeath)
                    {
                        GameLevel.cConfirm = true;
                        GameLevel.pause = true;
                    }

                }
                if (GameState.stateGame == GameState.StateGame.GameBoss)
                {
                    if (GameBoss.cPause)
                    {
                        GameBoss.pause = false;
                        GameBoss.cPause = false;
                    }
                    else if (GameBoss.cConfirm)
                    {
                        GameBoss.pause = false;
                        GameBoss.cConfirm = false;
                    }
                    else if(!GameBoss.drawConfirmDeath) {
                        GameBoss.cConfirm = true;
                        GameBoss.pause = true;
                    }

                }

                // In the menu, Back closes the shop confirmation before anything else, then opens
                // or closes the quit confirmation.
                if (GameState.stateGame == GameState.StateGame.MainMenu)
                {
                    if (MainMenu.cConfirmShop)
                    {
                        MainMenu.cConfirmShop = false;
                    }
                    else if (MainMenu.cConfirm)
                    {
                        MainMenu.cConfirm = false;
                    }
                    else
                    {
                        MainMenu.cConfirm = true;
                    }
                }
            }

            // Going back to the menu ends the sprite batch, drops the level, builds a new menu and
            // reloads heroAttr, so the next load starts from saved data.
            if (GameLevel != null)
            {
                if (GameLevel.cQuitGame)
                {
                    GameLevel.cQuitGame = false;
                    GameState.stateGame = GameState.StateGame.MainMenu;
                    ZakonczSpriteBatch();
                    GameLevel = null;
                    StartoweMainMenu();
                    heroAttr = Tools.LoadGame();
                }
            }

            if (GameBoss != null)
            {
                if (GameBoss.cQuitGame)
                {
                    ZakonczSpriteBatch();
                    GameBoss.cQuitGame = false;
                    GameState.stateGame = GameState.StateGame.MainMenu;
                    GameBoss = null;
                    StartoweMainMenu();
                    heroAttr = Tools.LoadGame();
                }
            }

            // Setting Exit here lets the switch below shut down in this same frame.
            if (MainMenu != null)
            { 
                if (MainMenu.cQuitGame) { MainMenu.cQuitGame = false; GameState.stateGame = GameState.StateGame.Exit; }
            }


            switch (GameState.stateGame)
            {
                case GameState.StateGame.Intro:
                    Intro.Update(gameTime);
                    // The intro releases itself on completion; the menu it hands over to was
                    // already built in LoadContent.
                    if (Intro.cIntroEnd)
                    {
                        Intro.Dispose();
                        GameState.stateGame = GameState.StateGame.MainMenu;
                    }
                    break;
                case GameState.StateGame.LoadingLevel:

                    // A boss value of 0 loads a normal level and any other value loads a boss
                    // fight. The screen is built on the first frame of loading; the actual load
                    // runs when loadingStart is false and LoadingGame.startLoad is set, and
                    // endLoaded then tells the loading screen. Play starts only once both the
                    // screen and LoadingGame report loadingComplete, and
                    // LoadingGame.PrzygotujLoading is called before the next load.
                    if (heroAttr.boss == 0)
                    {
                        if (GameLevel == null)
                        {
                            StartoweGameLevel();
                        }
                        if (!GameLevel.loadingStart && LoadingGame.startLoad)
                        {
                            GameLevel.LoadLevel();
                            LoadingGame.endLoaded = true;
                        }
                        if (GameLevel.loadingComplete && LoadingGame.loadingComplete)
                        {
                            GameState.stateGame = GameState.StateGame.GameLevel;
                            LoadingGame.PrzygotujLoading();
                        }
                    }
                    else
                    {
                        // Same load sequence as the level branch, using LoadBoss and ending in the
                        // GameBoss state.
                        if (GameBoss == null)
                        {
                            StartoweGameBoss();
                        }
                        if (!GameBoss.loadingStart && LoadingGame.startLoad)
                        {
                            GameBoss.LoadBoss();
                            LoadingGame.endLoaded = true;
                        }
                        if (GameBoss.loadingComplete && LoadingGame.loadingComplete)
                        {
                            GameState.stateGame = GameState.StateGame.GameBoss;
                            LoadingGame.PrzygotujLoading();
                        }

                    }
                    // The loading screen is updated on every frame of this state, after the checks
                    // above.
                    LoadingGame.Update(gameTime);
                    break;

                case GameState.StateGame.MainMenu:
                    MainMenu.Update(gameTime);
                    // After a choice is made the menu is discarded and loading begins; heroAttr is
                    // not reloaded here, so it still holds the value from LoadContent or from the
                    // last reload.
                    if (MainMenu.selectComplete)
                    {
                        ZakonczSpriteBatch();
                        MainMenu = null;
                        cMainMenu = false;
                        GameState.stateGame = GameState.StateGame.LoadingLevel;
                    }
                    break;

                case GameState.StateGame.GameLevel:
                    GameLevel.Update(gameTime);
                    // Once the level is finished it is discarded and heroAttr is reloaded, so the
                    // next LoadingLevel pass reads the saved boss value to choose between a level
                    // and a boss.
                    if (GameLevel.cLevelComplete)
                    {
                        if (GameLevel != null)
                        {
                            ZakonczSpriteBatch();
                            GameLevel = null;
                            cGameLevel = false;
                        }
                        heroAttr = Tools.LoadGame();
                        GameState.stateGame = GameState.StateGame.LoadingLevel;
                    }

                    break;

                case GameState.StateGame.GameBoss:
                    GameBoss.Update(gameTime);
                    // The boss screen reports that it is finished through cNextGame rather than
                    // cLevelComplete; after that the sequence matches the level case.
                    if (GameBoss.cNextGame)
                    {
                        if (GameBoss != null)
                        {
                            ZakonczSpriteBatch();
                            GameBoss = null;
                            cGameBoss = false;
                        }
                        heroAttr = Tools.LoadGame();
                        GameState.stateGame = GameState.StateGame.LoadingLevel;
                    }
                    break;

                // Drops every screen reference, ends the sprite batch once, asks the framework to
                // exit, then kills the Android process by its own process id.
                case GameState.StateGame.Exit:
                    if (GameLevel != null)
                    {
                        GameLevel = null;
                    }
                    if (GameBoss != null)
                    {
                        GameBoss = null;
                    }
                    if (LoadingGame != null)
                    {
                        ZakonczSpriteBatch();
                        LoadingGame = null;
                    }

                    if (MainMenu != null)
                    {
                        MainMenu = null;
                    }
                    Exit();
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    break;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws only the screen for the current state; the loading screen also gets heroAttr.boss,
        /// the same value the LoadingLevel case uses to pick a level or a boss.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            switch (GameState.stateGame)
            {
                case GameState.StateGame.Intro:
                    Intro.Draw(spriteBatch, spriteRender, gameTime);
                    break;
                case GameState.StateGame.MainMenu:
                    if (cMainMenu)
                    {
                        MainMenu.Draw(spriteBatch, spriteRender, gameTime);
                    }
                    break;
                case GameState.StateGame.LoadingLevel:
                    LoadingGame.Draw(spriteBatch, spriteRender, gameTime, heroAttr.boss);
                    break;

                case GameState.StateGame.GameLevel:
                    if (cGameLevel)
                    {
                        GameLevel.Draw(spriteBatch, spriteRender, gameTime);
                    }
                    break;
                case GameState.StateGame.GameBoss:
                    if (cGameBoss)
                    {
                        GameBoss.Draw(spriteBatch, spriteRender, gameTime);
                    }
                    break;

            }

            base.Draw(gameTime);
        }

    }
    /// <summary>
    /// Static state shared by every screen and by the game loop. Quit, EndGame and LoadingBoss have
    /// no case in either switch above, so in those states Update and Draw only call their base
    /// methods.
    /// </summary>
    public class GameState
    {
        public enum BlackScreenFinish { Game, Death, Exit, Next }
        public enum JoyState { Clear, Up, Right, Left, Fire }
        public static bool czyReklama;
        public enum StateGame { MainMenu, GameLevel, Quit, Exit, EndGame, GameBoss, LoadingLevel, LoadingBoss, Intro }
        public static StateGame stateGame;

        public static BlackScreenFinish blackScreenFinish;
    }

    /// <summary>
    /// Static animation state shared process-wide: state holds the current animation and tmpState a
    /// second value of the same enum.
    /// </summary>
    public class HeroAnimState
    {
        public enum State { Attack, Die, Dizzy, Fly, Idle, IdleAxe, IdleCross, Jump, JumpAxe, JumpCross, Roll, Run, RunAxe, RunCross, Shot, Sliding, Swim, Throwing }

        public static State state;
        public static State tmpState;
    }
    /// <summary>
    /// Static movement mode (running, swimming or flying), shared by every screen.
    /// </summary>
    public class HeroState
    {
        public enum State { Run, Swim, Fly }
        public static State state;
    }

    /// <summary>
    /// Fixed layout constants; the 1280 by 720 screen size equals maxWidth and maxHeight on the
    /// game class.
    /// </summary>
    public class GameSettings
    {

        public const int screenWidth = 1280;
        public const int screenHeight = 720;
        public const int kafelSize = 64;
        public const int kafelIlWidth = 15;
        public const int kafelIlHeight = 10;

        public const float playerSpeed = 5;

    }
}
