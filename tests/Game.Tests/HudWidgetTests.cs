/*
 * Exercises the smaller UI widgets one by one, each built in isolation inside Engine.Build.
 * Services supplies the ControllerManager and an EventSystem with a StandaloneInputModule for the
 * widgets that resolve input glyphs or take focus. Glyph assertions compare sprite names: keyboard
 * glyphs such as "Return" until InputDevice.JoystickConnected is set, and pad glyphs such as "A"
 * after it. Several tests pause the game with GameService.SetPause(true) to show that a widget
 * keeps running on its own clock. The base class's Dispose lifts that pause again.
 */
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The small UI widgets, grouped by what drives them: input glyphs and buttons, focus, layout and colour, sounds, weapon slots.</summary>
    public class HudWidgetTests : HudTestBase
    {
        // The boot services a menu widget reaches: the controller manager and an event system with its input module.
        static void Services()
        {
            Engine.Build(() =>
            {
                new GameObject("Services").AddComponent<ControllerManager>();
                new GameObject("EventSystem").AddComponent<EventSystem>().gameObject.AddComponent<StandaloneInputModule>();
            });
        }

        /// <summary>
        /// EventSystem.current is the EventSystem that Services builds, so focus tests set and read
        /// selection through it.
        /// </summary>
        static EventSystem Events => EventSystem.current;

        // ---- input glyphs and buttons ----

        [Fact]
        public void AnActionButtonShowsItsGlyphAndClicksOnItsActionOnlyOnceItsWaitIsOver()
        {
            Services();
            UIActionButton button = null;
            int clicks = 0;
            Engine.Build(() =>
            {
                button = HudFixture.Child<UIActionButton>(null, "Skip");
                button.gameObject.AddComponent<Image>();
                button.inputAction = "UISubmit";
                // Taps during the first 0.2 seconds are ignored. Only the tap after
                // StepSeconds(0.2f) counts, giving exactly one click.
                button.waitBeforeInputValid = 0.2f;
                button.onClick.AddListener(() => clicks++);
            });
            MenuFixture.Tap("UISubmit");
            Assert.Equal(0, clicks);
            // The button's image is expected to carry the keyboard glyph for UISubmit, "Return".
            Assert.Equal("Return", button.GetComponent<Image>().sprite.name);
            StepSeconds(0.2f);
            MenuFixture.Tap("UISubmit");
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void TheBottomBarsGlyphsFollowTheDeviceInUse()
        {
            Services();
            UIControllerIcon submit = null, cancel = null;
            Engine.Build(() =>
            {
                var bar = HudFixture.Child<UIBottomBar>(null, "BottomBar");
                UIControllerIcon Icon(UIControllerIcon.UIInputAction action)
                {
                    var icon = HudFixture.Child<UIControllerIcon>(bar.transform, action.ToString());
                    icon.image = icon.gameObject.AddComponent<Image>();
                    icon.uiInputAction = action;
                    return icon;
                }
                // Both icons are registered with the bar. After two frames they show keyboard
                // glyphs, and one frame after a joystick connects they switch to the pad glyphs.
                bar.buttons = new[] { submit = Icon(UIControllerIcon.UIInputAction.UISubmit), cancel = Icon(UIControllerIcon.UIInputAction.UICancel) };
            });
            Step(2);
            Assert.Equal(("Return", "Escape"), (submit.image.sprite.name, cancel.image.sprite.name));
            InputDevice.JoystickConnected = true;
            Step(1);
            Assert.Equal(("A", "B"), (submit.image.sprite.name, cancel.image.sprite.name));
        }

        [Fact]
        public void AJoyButtonClicksOnceOnTheReleaseOfAPressMadeWhileShown()
        {
            Services();
            Step(1);
            // A plain object rather than a component, so it only runs when Frame calls its Update
            // by hand with the UISubmit action and the controller manager.
            var button = new UIJoyButton { gameObject = new GameObject("Button") };
            bool Frame()
            {
                Step(1);
                button.Update("UISubmit", GameService.controllerManager);
                return button.IsClicked;
            }
            InputDevice.Press("UISubmit");
            // A single press yields false, true, false over three frames: the click comes once, on
            // the frame after the press, and never repeats.
            Assert.Equal((false, true, false), (Frame(), Frame(), Frame()));

            // The press happens while the button is disabled. Re-enabling it must not turn that
            // earlier press into a click.
            button.Enabled(false);
            InputDevice.Press("UISubmit");
            Frame();
            button.Enabled(true);
            Assert.False(Frame());
        }

        // ---- focus ----

        [Fact]
        public void ASelectedButtonsLabelGrowsAndLostFocusReturnsToTheLastSelection()
        {
            Services();
            Button first = null, second = null;
            Engine.Build(() =>
            {
                var menu = new GameObject("Menu");
                menu.AddComponent<UIRegainFocus>();
                first = HudFixture.Button(menu.transform, "First", () => { });
                // Only the first button has a UIButtonIcon, whose fontHighlight of 30 sets its
                // label size while it is selected.
                first.gameObject.AddComponent<UIButtonIcon>().fontHighlight = 30;
                second = HudFixture.Button(menu.transform, "Second", () => { });
            });
            Step(1);
            var label = first.GetComponentInChildren<Text>();
            Events.SetSelectedGameObject(first.gameObject);
            Assert.Equal(30, label.fontSize);
            Step(1);
            Events.SetSelectedGameObject(null);
            // Deselecting returns the label to 14. On the next frame UIRegainFocus selects the
            // first button again.
            Assert.Equal(14, label.fontSize);
            Step(1);
            Assert.Same(first.gameObject, Events.currentSelectedGameObject);

            // The second button is made inactive before it is selected and then dropped. After a
            // frame, the test expects focus to stay null and not move back to the second button.
            second.gameObject.SetActive(false);
            Events.SetSelectedGameObject(second.gameObject);
            Step(1);
            Events.SetSelectedGameObject(null);
            Step(1);
            Assert.Null(Events.currentSelectedGameObject);
        }

        [Fact]
        public void SlotNavigationSkipsSlotsThatCannotBeUsed()
        {
            Services();
            UIWidgetSlotNavigation a = null, b = null, c = null, d = null;
            CanvasGroup group = null;
            Engine.Build(() =>
            {
                var row = new GameObject("Row");
                a = HudFixture.Child<UIWidgetSlotNavigation>(row.transform, "A");
                b = HudFixture.Child<UIWidgetSlotNavigation>(row.transform, "B");
                c = HudFixture.Child<UIWidgetSlotNavigation>(row.transform, "C");
                group = HudFixture.Child<CanvasGroup>(row.transform, "Locked");
                // Slot D sits under a CanvasGroup that is not interactable, so D counts as
                // unusable even though D itself is not marked that way.
                d = HudFixture.Child<UIWidgetSlotNavigation>(group.transform, "D");
                group.interactable = false;
                a.selectOnRight = b;
                b.selectOnRight = c;
                b.interactable = false;
                a.selectOnDown = d;
                d.selectOnRight = c;
            });
            Step(1);
            // From A, going right reaches C: B is not interactable, so its own right link is
            // followed. Going down reaches C as well: D is skipped through the group and its right
            // link leads on to C. A successful move also selects the target in the EventSystem.
            Assert.Same(c, a.SelectOnRight());
            Assert.Same(c.gameObject, Events.currentSelectedGameObject);
            Assert.Same(c, a.SelectOnDown());
            c.interactable = false;
            c.selectOnRight = a;
            // With C blocked, the chain runs from A to B to C and back to A, so A is returned. The
            // selection is expected to stay on C.
            Assert.Same(a, a.SelectOnRight());
            Assert.Same(c.gameObject, Events.currentSelectedGameObject);
        }

        [Fact]
        public void APanelBroughtToFrontDrawsLastAndItsImageTakesItsColour()
        {
            Transform parent = null;
            Image image = null;
            Engine.Build(() =>
            {
                parent = new GameObject("Canvas").transform;
                var panel = HudFixture.Child<UIBringToFront>(parent, "Panel");
                var recolour = panel.gameObject.AddComponent<UIChangeImageColor>();
                recolour.graphic = image = panel.gameObject.AddComponent<Image>();
                recolour.enabledColor = Color.yellow;
                HudFixture.Child<Image>(parent, "Other");
                // The panel starts inactive, with Other as the last child of the canvas.
                panel.gameObject.SetActive(false);
            });
            // The image sits on the panel itself, so this activates the panel. Bringing it to the
            // front makes it the last of the two children.
            image.gameObject.SetActive(true);
            Assert.Equal("Panel", parent.GetChild(1).name);
            // Turning the panel off and on again must reset a changed colour to enabledColor.
            image.color = Color.gray;
            image.gameObject.SetActive(false);
            image.gameObject.SetActive(true);
            Assert.Equal(Color.yellow, image.color);
        }

        [Fact]
        public void TheCanvasMatchesWidthOnScreensNarrowerThanItsReferenceElseHeight()
        {
            CanvasScaler scaler = null;
            Engine.Build(() =>
            {
                scaler = new GameObject("Canvas").AddComponent<CanvasScaler>();
                scaler.referenceResolution = new Vector2(1920f, 1080f);
                scaler.gameObject.AddComponent<UICanvasExt>().scaler = scaler;
            });
            Step(1);
            Assert.Equal(1f, scaler.matchWidthOrHeight);
            // At the start, matchWidthOrHeight is expected to be 1. A 1024x768 screen, with an
            // aspect of 1.33 against the reference's 1.78 and a width below 1920, switches it to
            // 0.
            UnityEngine.Screen.SetResolution(1024, 768, true);
            Step(1);
            Assert.Equal(0f, scaler.matchWidthOrHeight);
        }

        // ---- colour and motion over time ----

        [Fact]
        public void ABlinkRunsItsFirstTargetsAlongItsCurveAndRestoresThemAllWhenOff()
        {
            Image[] hearts = null;
            UIBlinkColor blink = null;
            Engine.Build(() =>
            {
                var row = new GameObject("Hearts");
                hearts = new[] { HudFixture.Child<Image>(row.transform, "A"), HudFixture.Child<Image>(row.transform, "B") };
                // The colour curve and targets come from HudFixture.Blink. The blink stays
                // disabled until TurnOn.
                blink = HudFixture.Blink(row, hearts);
            });
            Step(1);
            Assert.False(blink.enabled);
            blink.count = 1;
            blink.TurnOn();
            // Paused right after TurnOn, the first heart's green still sits near 0.5 at both 0.25
            // and 0.75 seconds, so the blink keeps running while paused. The second heart stays
            // white throughout.
            GameService.SetPause(true);
            StepSeconds(0.25f);
            Assert.InRange(hearts[0].color.g, 0.45f, 0.55f);
            Assert.Equal(Color.white, hearts[1].color);
            StepSeconds(0.5f);
            Assert.InRange(hearts[0].color.g, 0.45f, 0.55f);

            // TurnOff restores every target, the first heart included, to white.
            blink.TurnOff();
            Assert.Equal(Color.white, hearts[0].color);
        }

        [Fact]
        public void AnAnimationPlayerRunsItsClipOnItsOwnClockAndStopsAtTheEnd()
        {
            UIAnimationPlayer player = null;
            Engine.Build(() =>
            {
                player = new GameObject("Banner").AddComponent<UIAnimationPlayer>();
                player.target = player.gameObject;
                player.updateTime = true;
            });
            // With updateTime set, the clip advances while the game is paused: about 0.25 after
            // 0.25 seconds. It then stops at its length of 0.5 and disables itself.
            GameService.SetPause(true);
            player.Play(new AnimationClip { length = 0.5f });
            StepSeconds(0.25f);
            Assert.InRange(player.animTime, 0.24f, 0.27f);
            StepSeconds(0.5f);
            Assert.Equal(0.5f, player.animTime, 2);
            Assert.False(player.enabled);
        }

        [Fact]
        public void TheCreditsScrollFromBelowTheViewToAboveItOverTheirTime()
        {
            UIScrollRectScroller scroller = null;
            Engine.Build(() =>
            {
                var rect = new GameObject("Credits").AddComponent<ScrollRect>();
                rect.viewport = HudFixture.Child<RectTransform>(rect.transform, "Viewport");
                rect.viewport.sizeDelta = new Vector2(800f, 500f);
                rect.content = HudFixture.Child<RectTransform>(rect.viewport, "Content");
                rect.content.sizeDelta = new Vector2(800f, 2000f);
                scroller = rect.gameObject.AddComponent<UIScrollRectScroller>();
                scroller.rect = rect;
                // The scrollable range is 2000 - 500 = 1500, so one viewport height is 500 / 1500
                // ≈ 0.33 in normalized units. The scroll is expected to start above 1.33, meaning
                // the content begins below the view. It should end below -0.33, above the view. At
                // half the 10 seconds it should sit near the midpoint, (1.33 - 0.33) / 2 = 0.5.
                scroller.scrollingTime = 10f;
            });
            Step(1);
            Assert.True(scroller.scrollingPos > 1.33f);
            StepSeconds(5f);
            Assert.InRange(scroller.scrollingPos, 0.5f, 0.7f);
            Assert.True(scroller.isScrolling);
            // By 11.5 seconds the 10-second scroll is over and isScrolling is false.
            StepSeconds(6.5f);
            Assert.False(scroller.isScrolling);
            Assert.True(scroller.rect.verticalNormalizedPosition < -0.33f);
        }

        // ---- sounds ----

        [Fact]
        public void UiSoundsPlayOnSubmitOrSelectEvenWhileTheGameIsPaused()
        {
            Services();
            UIPlaySound sounds = null;
            Button button = null;
            UIMenuScreen menu = null;
            Engine.Build(() =>
            {
                sounds = new GameObject("UISound").AddComponent<UIPlaySound>();
                sounds.gameObject.AddComponent<UIMenuManager>();
                menu = HudFixture.Child<UIMenuScreen>(sounds.transform, "Menu");
                menu.gameObject.AddComponent<CanvasGroup>();
                menu.sounds = ScriptableObject.CreateInstance<UISounds>();
                // 4410 samples at 44100 Hz make a 0.1-second clip, so both sounds have finished by
                // the 0.2 seconds stepped below.
                menu.sounds.select = AudioClip.Create("Select", 4410, 1, 44100, false);
                button = HudFixture.Button(menu.transform, "Ok", () => { });
                var press = button.gameObject.AddComponent<UIPlaySoundEvent>();
                press.soundClip = AudioClip.Create("Press", 4410, 1, 44100, false);
                button.gameObject.AddComponent<UIPlaySoundOnSelect>();
            });
            Step(1);
            // The AudioSource is read from the sound object after the first frame. With
            // AudioListener paused, it must ignore the listener pause for the following sounds to
            // play.
            var source = sounds.GetComponent<AudioSource>();
            AudioListener.pause = true;
            Assert.True(source.ignoreListenerPause);
            // Selecting the button plays the menu's select sound, which stops within 0.2 seconds.
            // Submitting then plays the button's own press clip.
            Events.SetSelectedGameObject(button.gameObject);
            Assert.True(source.isPlaying);
            StepSeconds(0.2f);
            Assert.False(source.isPlaying);
            MenuFixture.Tap("UISubmit");
            Assert.True(source.isPlaying);
        }

        // ---- weapon slots ----

        [Theory]
        [InlineData(true, 1, true)]
        [InlineData(false, 1, false)]
        [InlineData(false, 2, true)]
        public void HandsDropToTheGroundOnlyWhenAllTheirWeaponsFitATwoHandedOneCountingOnce(bool twoHanded, int emptyGround, bool fits)
        {
            // Three cases. Case one: a two-handed weapon held in both hands needs only one free
            // ground slot, so it fits. Case two: two one-handed weapons with one free slot do not
            // fit. Case three: the same two weapons with both slots free do fit.
            UIWeaponsContainer hands = null;
            UIWeaponSlot[] ground = null;
            vCollectableMelee big = PlayerFixture.Weapon("Big", vMeleeWeapon.WeaponClass.TwoHandSword, Vector3.zero);
            vCollectableMelee a = PlayerFixture.Weapon("A", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            vCollectableMelee b = PlayerFixture.Weapon("B", vMeleeWeapon.WeaponClass.Sword, Vector3.zero);
            UIWeaponSlot Slot(Transform parent, string name)
            {
                var slot = HudFixture.Child<UIWeaponSlot>(parent, name);
                slot.gameObject.AddComponent<CanvasGroup>();
                slot.focus = HudFixture.Child<Image>(slot.transform, "Focus");
                slot.selected = HudFixture.Child<Image>(slot.transform, "Selected");
                // Each slot carries a "used" weapon card and an "empty" placeholder. Which one is
                // active shows whether the slot now holds a weapon.
                HudFixture.WeaponCard(slot.transform, "used");
                HudFixture.Child<RectTransform>(slot.transform, "empty");
                return slot;
            }
            Engine.Build(() =>
            {
                var panel = new GameObject("Weapons");
                hands = panel.AddComponent<UIWeaponsContainer>();
                hands.leftSlot = Slot(panel.transform, "Left");
                hands.rightSlot = Slot(panel.transform, "Right");
                ground = new[] { Slot(panel.transform, "Ground0"), Slot(panel.transform, "Ground1") };
            });
            Step(1);
            hands.leftSlot.currentMeleeItem = twoHanded ? big : a;
            hands.rightSlot.currentMeleeItem = twoHanded ? big : b;
            // With one free slot, Ground1 is taken by weapon A, leaving only Ground0 free.
            if (emptyGround == 1) ground[1].currentMeleeItem = a;

            // DropWeapons reports whether the drop happened. When it fails, Ground0 keeps showing
            // its empty placeholder. When it succeeds, Ground0 receives the big weapon or A, the
            // left hand's weapon.
            Assert.Equal(fits, hands.DropWeapons(ground));
            Assert.Equal(fits, ground[0].transform.Find("used").gameObject.activeSelf);
            Assert.Equal(!fits, ground[0].transform.Find("empty").gameObject.activeSelf);
            if (fits) Assert.Same(twoHanded ? big : a, ground[0].currentMeleeItem);
        }
    }
}
