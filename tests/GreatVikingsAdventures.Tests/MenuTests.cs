/*
 * Exercises the intro, the title screen and hero select by tapping layout points through Gra. Menu
 * fields are read directly, and private ones through Gra.Pole. Saves come from Gra.Nowy and are
 * edited before the game starts. Network checks are steered with Siec. Store purchases are steered
 * with the static CrossInAppBilling.Current, whose lists outlive a single test.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Plugin.InAppBilling;
using Xunit;

namespace GreatVikingsAdventures.Tests
{
    public class MenuTests
    {
        [Fact]
        public void IntroFadesInHoldsFadesOutThenTheMenuShows()
        {
            using var gra = new Gra(intro: true);
            var intro = Gra.Pole(gra.Game, "Intro");
            float min = 255;
            gra.Until(() =>
            {
                // The intro's alpha is sampled every frame. It must reach 0 at some point and be
                // back at 255 when the menu takes over.
                min = System.Math.Min(min, (float)Gra.Pole(intro, "mAlphaValue"));
                return GameState.stateGame == GameState.StateGame.MainMenu;
            });
            Assert.True(min <= 0);
            Assert.Equal(255f, (float)Gra.Pole(intro, "mAlphaValue"));
            gra.Frames(2);
            Assert.NotNull(gra.Menu);
        }

        [Fact]
        public void TapOnTitleOpensHeroSelect()
        {
            using var gra = new Gra();
            Assert.Equal(0, (int)Gra.Pole(gra.Menu, "faza"));
            gra.HeroSelect();
        }

        [Fact]
        public void MusicButtonTurnsMusicOffAndOnAndStaysSoAfterARestart()
        {
            using (var gra = new Gra())
            {
                gra.HeroSelect();
                // With centre 2, 1200,650 is the music button. The second game keeps the files
                // (czysc: false), so it starts muted and the same tap brings the volume back to
                // 0.5.
                gra.Tap(gra.L(1200, 650, 2));
                Assert.False(Tools.LoadGameSetup().music);
                Assert.Equal(0f, MediaPlayer.Volume);
            }
            using (var gra = new Gra(czysc: false))
            {
                Assert.Equal(0f, MediaPlayer.Volume);
                gra.HeroSelect();
                gra.Tap(gra.L(1200, 650, 2));
                Assert.True(Tools.LoadGameSetup().music);
                Assert.Equal(0.5f, MediaPlayer.Volume);
            }
        }

        [Fact]
        public void ExitButtonAsksFirstCancelClosesAndOkEndsTheGame()
        {
            using var gra = new Gra();
            gra.HeroSelect();
            // 1120,650 opens the quit dialog, and 736,400 is its Cancel button.
            gra.Tap(gra.L(1120, 650, 2));
            Assert.True(gra.Menu.cConfirm);
            gra.Tap(gra.L(736, 400));
            Assert.False(gra.Menu.cConfirm);
            Assert.False(gra.Menu.cQuitGame);

            gra.Tap(gra.L(1120, 650, 2));
            // The next frame of the game loop would end this process, so only the menu's own frame runs here.
            TouchScreen.Touch(TouchLocationState.Pressed, gra.L(572, 400));
            // Update and then Draw are called directly, since the menu reads the press in Draw.
            gra.Menu.Update(new GameTime());
            gra.Menu.Draw((SpriteBatch)Gra.Pole(gra.Game, "spriteBatch"), (SpriteRender)Gra.Pole(gra.Game, "spriteRender"), new GameTime());
            Assert.True(gra.Menu.cQuitGame);
        }

        [Fact]
        public void HeroOneStartsTheGame()
        {
            var save = Gra.Nowy();
            // The saved hero 3 is replaced by hero 1 as soon as hero 1 is tapped.
            save.ktHero = 3;
            using var gra = new Gra(save: save);
            gra.HeroSelect();
            gra.Tap(gra.L(640, 300));
            Assert.Equal(1, Tools.LoadGame().ktHero);
            gra.Until(() => GameState.stateGame == GameState.StateGame.LoadingLevel);
        }

        [Fact]
        public void HeroTwoIsUnlockedForItsGoldOrShowsTheNoGoldNote()
        {
            var save = Gra.Nowy();
            // 9999 gold is one short. Hero 2 stays locked, the no-gold note shows and the menu
            // does not move on. With 10000 gold all of it is spent, and hero 2 is unlocked and
            // chosen.
            save.zloto = 9999;
            using (var gra = new Gra(save: save))
            {
                gra.HeroSelect();
                gra.Tap(gra.L(340, 350));
                Assert.True((bool)Gra.Pole(gra.Menu, "cRagnarNoCase"));
                Assert.Equal(1, Tools.LoadGame().ktHero);
                Assert.True((int)Gra.Pole(gra.Menu, "faza") < 5);
            }
            save.zloto = 10000;
            using (var gra = new Gra(save: save))
            {
                gra.HeroSelect();
                gra.Tap(gra.L(340, 350));
                var h = Tools.LoadGame();
                Assert.Equal((2, 0, true), (h.ktHero, h.zloto, h.ragnarUnlock));
                gra.Until(() => GameState.stateGame == GameState.StateGame.LoadingLevel);
            }
        }

        [Fact]
        public void HeroThreeNeedsVip()
        {
            var save = Gra.Nowy();
            using (var gra = new Gra(save: save))
            {
                gra.HeroSelect();
                // Without VIP the tap at 930,350 changes neither the hero nor the game state.
                gra.Tap(gra.L(930, 350));
                gra.Frames(2);
                Assert.Equal(1, Tools.LoadGame().ktHero);
                Assert.Equal(GameState.StateGame.MainMenu, GameState.stateGame);
            }
            save.vip = true;
            using (var gra = new Gra(save: save))
            {
                gra.HeroSelect();
                gra.Tap(gra.L(930, 350));
                Assert.Equal(3, Tools.LoadGame().ktHero);
                gra.Until(() => GameState.stateGame == GameState.StateGame.LoadingLevel);
            }
        }

        [Fact]
        public void ShopSellsArrowsAndAxesForGoldAndItsAdsNeedTheInternet()
        {
            var save = Gra.Nowy();
            save.zloto = 600;
            using var gra = new Gra(save: save);
            gra.HeroSelect();
            // The shop button lies in the unshifted layout, hence centre 0. Przycisk offsets each
            // button field by (-30, 20) to tap inside it.
            gra.Tap(gra.L(100, 290, 0));
            Assert.True(gra.Menu.cConfirmShop);
            Vector2 Przycisk(string name) => (Vector2)Gra.Pole(gra.Menu, name) + new Vector2(-30, 20);

            gra.Tap(Przycisk("sellBt1"));
            gra.Tap(Przycisk("sellBt2"));
            var h = Tools.LoadGame();
            // The two purchases together cost the 600 gold and raise arrows and axes from 15 to 50
            // each. A further arrow purchase then shows the no-gold note and adds nothing.
            Assert.Equal((0, 50, 50), (h.zloto, h.strzaly, h.toporki));

            gra.Tap(Przycisk("sellBt1"));
            Assert.True((bool)Gra.Pole(gra.Menu, "cShopNoCase"));
            Assert.Equal(50, Tools.LoadGame().strzaly);

            // The third shop button is an ad, which needs the internet check first.
            gra.Tap(Przycisk("sellBt3"));
            gra.Until(() => gra.Menu.cConfirmInternet);
        }

        [Fact]
        public void BonusButtonsNeedTheInternet()
        {
            using var gra = new Gra();
            gra.HeroSelect();
            gra.Tap(gra.L(1180, 280, 2));
            // No proxy answers here, so the check fails and the dialog opens. 657,400 closes it,
            // and the rune bonus stays at the starting 25.
            gra.Until(() => gra.Menu.cConfirmInternet);
            gra.Tap(gra.L(657, 400));
            Assert.False(gra.Menu.cConfirmInternet);
            gra.Tap(gra.L(1180, 450, 2));
            gra.Until(() => gra.Menu.cConfirmInternet);
            Assert.Equal(25, Tools.LoadGame().runy);

            // a network that does not answer: the game runs on while it is asked, and shows the dialog when it fails
            gra.Tap(gra.L(657, 400));
            using (new Siec(odpowiada: false))
            {
                var zegar = System.Diagnostics.Stopwatch.StartNew();
                gra.Tap(gra.L(1180, 280, 2));
                // Five frames under 5 s show the check runs beside the game loop. Disposing Siec
                // makes the waiting request fail and the dialog appear.
                gra.Frames(5);
                Assert.True(zegar.Elapsed.TotalSeconds < 5, "the game waited for the network");
                Assert.False(gra.Menu.cConfirmInternet);
            }
            gra.Until(() => gra.Menu.cConfirmInternet);
        }

        [Fact]
        public void AnAdGivesItsBonusThenTheButtonWaitsItsTime()
        {
            using var siec = new Siec(odpowiada: true);
            using var gra = new Gra();
            gra.HeroSelect();
            gra.Tap(gra.L(1180, 280, 2));
            // With an answering proxy the ads give 25 runes (25 to 50) and 500 gold (0 to 500).
            gra.Until(() => Tools.LoadGame().runy == 50);
            gra.Tap(gra.L(1180, 450, 2));
            gra.Until(() => Tools.LoadGame().zloto == 500);

            long zaDziesiec = System.DateTime.UtcNow.AddMinutes(9.9).Ticks;
            // Both bonus timers must lie about ten minutes ahead. Repeated taps within the next
            // second must change nothing.
            Assert.True((long)Gra.Pole(gra.Menu, "timeBonus1") > zaDziesiec);
            Assert.True((long)Gra.Pole(gra.Menu, "timeBonus2") > zaDziesiec);
            gra.Tap(gra.L(1180, 280, 2));
            gra.Tap(gra.L(1180, 450, 2));
            var zegar = System.Diagnostics.Stopwatch.StartNew();
            gra.Until(() => zegar.Elapsed.TotalSeconds > 1);
            var h = Tools.LoadGame();
            Assert.Equal((50, 500), (h.runy, h.zloto));
        }

        [Fact]
        public void VipOpensAndBuyingItFailsUnpaid()
        {
            using var gra = new Gra();
            gra.HeroSelect();
            gra.Tap((Vector2)Gra.Pole(gra.Menu, "vipButton"));
            gra.Until(() => gra.Menu.cConfirmInternet); // the no-internet dialog closes the VIP screen here

            // with the internet the VIP screen would stay open: its buy button goes to the store
            gra.Menu.cConfirmInternet = false;
            // The VIP screen is forced open again. buttonSel plus (100, 30) taps its buy button,
            // which reaches PurchaseAsync.
            gra.Menu.cConfirmVip = true;
            gra.Frames(1);
            gra.Tap((Vector2)Gra.Pole(gra.Menu, "buttonSel") + new Vector2(100, 30));
            Assert.True(gra.Menu.cConfirmPurchaseFailed);
            Assert.False(Tools.LoadGame().vip);
        }

        [Fact]
        public void ABoughtVipIsGrantedAndSaved()
        {
            var kupione = new InAppBillingPurchase { ProductId = "vip_gva", State = PurchaseState.Purchased, PurchaseToken = "t1" };
            // The purchase is listed before the game starts, so the startup check finds it. It is
            // cleared in finally because Current is shared by every test.
            CrossInAppBilling.Current.Purchases.Add(kupione);
            try
            {
                using var gra = new Gra();
                var h = Tools.LoadGame();
                // The bought VIP adds 10000 runes (25 to 10025), 10000 gold, and 1000 arrows and
                // axes (15 to 1015), and sets purchase to 2.
                Assert.Equal((true, 10025, 10000, 1015, 1015, 2), (h.vip, h.runy, h.zloto, h.strzaly, h.toporki, h.purchase));
                Assert.True(kupione.IsAcknowledged);
                Assert.True(gra.Menu.cConfirmPurchaseOk);
            }
            finally
            {
                CrossInAppBilling.Current.Purchases.Clear();
            }
        }
    }
}
