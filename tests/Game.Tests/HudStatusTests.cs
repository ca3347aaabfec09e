/*
 * Checks the HUD parts that follow the player's state: the heart slots, the black medallion's
 * slots and energy bar, the damage overlay, the progress panel and the companion's heart monitor.
 * Most tests spawn a player through PlayerFixture and build the part. They then change health,
 * medallion energy or the level and progression variables, and read colours, active flags and
 * texts afterwards.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Hearts, the medallion, the damage flash and the collected progress.</summary>
    public class HudStatusTests : HudTestBase
    {
        /// <summary>
        /// Hit ignores defense, so value is the health lost. attackID is drawn at random for each
        /// hit, and a nonzero bleeding adds bleeding lasting 3 s at an hp rate of 1.
        /// </summary>
        static Damage Hit(int value, int bleeding = 0) => new Damage
        {
            value = value, ignoreDefense = true, attackID = Random.Range(1000, 100000),
            attackAbilities = new SpecialAbilities { bleeding = bleeding, bleedingDuration = 3f, bleedingHpRate = 1f }
        };

        [Fact]
        public void TheHeartsCountMaxHealthFillToCurrentHealthAndBlinkWhileBleeding()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            UIPlayerHP hp = null;
            Engine.Build(() => hp = HudFixture.Hud().playerHp);
            Step(1);
            // The spawned player starts with 20 health, so 20 slot containers are active and all
            // of them full.
            Assert.Equal(20, hp.slots_container.Count(c => c.activeSelf));
            Assert.All(hp.slots.Take(20), s => Assert.Equal(HudFixture.Full, s.color));

            // Losing 4 of 20 leaves slots 0 to 15 full and slots 16 to 19 empty, and nothing
            // blinks.
            player.SendMessage("TakeDamage", Hit(4));
            Step(1);
            Assert.All(hp.slots.Take(16), s => Assert.Equal(HudFixture.Full, s.color));
            Assert.All(hp.slots.Skip(16).Take(4), s => Assert.Equal(HudFixture.Empty, s.color));
            Assert.False(hp.blinkColor.enabled);

            // A bleeding hit of 1 brings health to 15 and starts the blink with a count of 15.
            // After 4 s the blink is off and slot 13 is empty, so bleeding took at least 2 more.
            player.SendMessage("TakeDamage", Hit(1, bleeding: 100));
            Step(1);
            Assert.True(hp.blinkColor.enabled);
            Assert.Equal(15, hp.blinkColor.count);
            StepSeconds(4f);
            Assert.False(hp.blinkColor.enabled);
            Assert.Equal(HudFixture.Empty, hp.slots[13].color);
        }

        [Fact]
        public void TheMedallionShowsOnceHadWithASlotPerTotalFilledByWhatIsLeftAndItsEnergy()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            UIMedallionController medallion = null;
            Engine.Build(() =>
            {
                medallion = HudFixture.Child<UIMedallionController>(null, "Medallion");
                medallion.gameObject.AddComponent<CanvasGroup>();
                // Row builds a rect with ten image children, and the slots, backgrounds and
                // borders each get one such row.
                RectTransform Row(string name)
                {
                    var row = HudFixture.Child<RectTransform>(medallion.transform, name);
                    for (int i = 0; i < 10; i++) HudFixture.Child<Image>(row, name + i);
                    return row;
                }
                medallion.slotsRect = Row("Slots");
                medallion.backgroundRect = Row("Backgrounds");
                medallion.borderRect = Row("Borders");
                medallion.energyBar = HudFixture.Child<Image>(medallion.transform, "Energy");
                // The blink works on the energy bar alone.
                medallion.blinkColor = HudFixture.Blink(medallion.energyBar.gameObject, new Graphic[] { medallion.energyBar });
            });
            Step(1);
            var group = medallion.GetComponent<CanvasGroup>();
            // Without the medallion the whole group is hidden at alpha 0.
            Assert.Equal(0f, group.alpha);

            // Owning the medallion, healing it and absorbing 5 shows the group. Backgrounds 0 and
            // 1 are active but 2 is not, slot 0 is filled but slot 1 is not, and the energy bar is
            // half full.
            GameController.instance.Progression.BlackMedallion = true;
            player.blackMedallion.Heal();
            player.AbsorbeEnemyLife(5f);
            Step(1);
            Assert.Equal(1f, group.alpha);
            Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => medallion.backgroundRect.GetChild(i).gameObject.activeSelf));
            Assert.Equal(new[] { true, false }, Enumerable.Range(0, 2).Select(i => medallion.slotsRect.GetChild(i).GetComponent<Image>().enabled));
            Assert.Equal(0.5f, medallion.energyBar.fillAmount);
            Assert.False(medallion.blinkColor.enabled);

            // Absorbing 50 more turns on the energy bar's blink.
            player.AbsorbeEnemyLife(50f);
            Step(1);
            Assert.True(medallion.blinkColor.enabled);
        }

        [Fact]
        public void AHitFlashesTheDamageOverlayWhichThenFadesAway()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            Image overlay = null;
            Engine.Build(() =>
            {
                var flash = HudFixture.Child<UIDamageImage>(null, "Damage");
                // The overlay image is given to the flash through PlayerFixture.Set, with a 0.25 s
                // fade in and a 0.5 s fade out.
                PlayerFixture.Set(flash, "image", overlay = flash.gameObject.AddComponent<Image>());
                flash.fadeInTime = 0.25f;
                flash.fadeOutTime = 0.5f;
            });
            Step(2);
            Assert.False(overlay.enabled);

            // A hit turns the overlay on. Alpha is near 1 at 0.25 s and about half 0.25 s into the
            // fade out, and the image is off by 1 s.
            player.SendMessage("TakeDamage", Hit(2));
            Step(1);
            Assert.True(overlay.enabled);
            StepSeconds(0.25f);
            Assert.InRange(overlay.color.a, 0.9f, 1f);
            StepSeconds(0.25f);
            Assert.InRange(overlay.color.a, 0.4f, 0.6f);
            StepSeconds(0.5f);
            Assert.False(overlay.enabled);
        }

        [Fact]
        public void TheProgressPanelShowsTheEchoesFragmentsKeysAndMedallionCollectedWhenOpened()
        {
            PlayerFixture.Spawn(Vector3.zero);
            GameObject panel = null;
            UIEcho echoes = null;
            UIFragment fragments = null;
            UIKeySlot keys = null;
            UIBlackMedallion medallion = null;
            GameObject Icon(Component parent, string name) => HudFixture.Child<Image>(parent.transform, name).gameObject;
            Engine.Build(() =>
            {
                panel = new GameObject("Progress");
                echoes = HudFixture.Child<UIEcho>(panel.transform, "Echoes");
                echoes.echo1_ico = Icon(echoes, "Echo1");
                echoes.echo2_ico = Icon(echoes, "Echo2");
                echoes.echo3_ico = Icon(echoes, "Echo3");
                echoes.echo4_ico = Icon(echoes, "Echo4");
                echoes.border = Icon(echoes, "Border");
                echoes.border.SetActive(false);
                fragments = HudFixture.Child<UIFragment>(panel.transform, "Fragments");
                fragments.fragmentCounter = HudFixture.Label(fragments.transform, "");
                keys = HudFixture.Child<UIKeySlot>(panel.transform, "Keys");
                keys.diamondKeyIcon = Icon(keys, "Diamond");
                keys.squareKeyIcon = Icon(keys, "Square");
                keys.pentagonKeyIcon = Icon(keys, "Pentagon");
                medallion = HudFixture.Child<UIBlackMedallion>(panel.transform, "Medallion");
                medallion.icon = Icon(medallion, "Icon");
                panel.SetActive(false);
            });
            // The variables are set while the panel is inactive, so the parts can only have read
            // them once the panel is turned on.
            var level = GameController.instance.GetLevelVariables();
            foreach (string echo in GameConstants.ECHOES) level.Set(echo, false);
            level.Set("Fragment", 0);

            panel.SetActive(true);
            Step(1);
            // With nothing collected the fragment counter reads 0 and the echo, key and medallion
            // icons are off.
            Assert.Equal("0", Screen);
            Assert.False(echoes.echo1_ico.activeSelf || keys.diamondKeyIcon.activeSelf || medallion.icon.activeSelf);
            panel.SetActive(false);

            foreach (string echo in GameConstants.ECHOES) level.Set(echo, true);
            level.Set("Fragment", 3);
            var progression = GameController.instance.Progression;
            // The diamond key, the polygon key and the medallion are owned. The pentagon icon
            // shows for the polygon key, and the square icon stays off.
            progression.DiamondKey = progression.PolygonKey = progression.BlackMedallion = true;
            // There is no step before these asserts, so turning the panel on refreshes every part
            // at once.
            panel.SetActive(true);
            Assert.Equal("3", Screen);
            // With every echo set, the fourth echo icon and the border both show.
            Assert.True(echoes.echo4_ico.activeSelf && echoes.border.activeSelf);
            Assert.Equal(new[] { true, false, true }, new[] { keys.diamondKeyIcon, keys.squareKeyIcon, keys.pentagonKeyIcon }.Select(k => k.activeSelf));
            Assert.True(medallion.icon.activeSelf);
        }
    }
}

namespace Game.Tests
{
    /// <summary>UIAriannaHUD and UIAriannaHeartRate: the companion's heart monitor while she lies lifeless.</summary>
    public class HudCompanionTests : HudTestBase
    {
        [Fact]
        public void TheHeartMonitorShowsWhileTheCompanionIsLifelessBeatingFasterAsHerTimeRunsOutAndKeepsItsPaceOnRespawn()
        {
            var level = StartLevel();
            // The heart rate part hangs off the game over's ariannaHUD, and its monitor stays off
            // until the companion is lifeless.
            var rate = level.gameOver.ariannaHUD.heartRate;
            var monitor = rate.rateMonitor;
            Assert.False(monitor.gameObject.activeSelf);

            // One second after she turns lifeless the monitor plays and the camera renders into
            // the raw image's texture. The rate is 60 with the normal colour.
            level.companion.SetLifeless();
            StepSeconds(1f);
            Assert.True(monitor.gameObject.activeSelf && monitor.IsPlaying && rate.rawImage.gameObject.activeSelf);
            Assert.True(rate.heartRateCamera.enabled);
            Assert.Same(rate.rawImage.texture, rate.heartRateCamera.targetTexture);
            Assert.Equal((60, monitor.NormalColour), (monitor.BeatsPerMinute, monitor.CurrentColour));
            // At 6 s the rate is 90 with the medium colour, and at 9 s it is 120 with the bad
            // colour. Over those 3 s, 120 per minute gives at most 6 beats, hence the range of 4
            // to 6.
            StepSeconds(5f);
            Assert.Equal((90, monitor.MediumColour), (monitor.BeatsPerMinute, monitor.CurrentColour));
            int beats = monitor.Beats;
            StepSeconds(3f);
            Assert.Equal((120, monitor.BadColour), (monitor.BeatsPerMinute, monitor.CurrentColour));
            Assert.InRange(monitor.Beats - beats, 4, 6);

            // After RestartLevel the monitor still shows and keeps 120 instead of going back to
            // 60.
            level.manager.RestartLevel();
            StepSeconds(0.5f);
            Assert.Equal((true, 120), (monitor.gameObject.activeSelf, monitor.BeatsPerMinute));
        }

        [Fact]
        public void WhenHerTimeRunsOutTheMonitorFlatlines()
        {
            // Built directly, outside any level. Setting normalizedTime to 0 with critialBPM 120
            // flatlines the monitor in its flatline colour within the assignment, with no step.
            var rate = new GameObject("HeartRate").AddComponent<UIAriannaHeartRate>();
            rate.rateMonitor = new GameObject("Monitor").AddComponent<SWP_HeartRateMonitor>();
            rate.critialBPM = 120;
            rate.normalizedTime = 0f;
            Assert.True(rate.rateMonitor.FlatLine);
            Assert.Equal(rate.rateMonitor.FlatlineColour, rate.rateMonitor.CurrentColour);
        }
    }
}
