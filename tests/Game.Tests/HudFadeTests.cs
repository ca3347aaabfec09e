/*
 * Checks the fading and title components by stepping time and reading alpha, colour and enabled
 * state at set moments. CanvasFade and CameraFade also run while the game is paused, and their
 * WaitForFade instructions are awaited through Wait so a flag shows when each fade ended. Other
 * tests cover a canvas group fader, a title screen with camera effects, cinematic titles, a
 * dissolve volume keyed to a body inside its trigger, and a tooltip picker.
 */
using System.Collections;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Fades and titles: CanvasFade, CameraFade, CanvasGroupFader, FadeTitleScreen, SetTitle/SetText, Fade, RandomTooltip.</summary>
    public class HudFadeTests : HudTestBase
    {
        /// <summary>
        /// Yields to the fade's wait instruction and then calls done, so a test can see the moment
        /// the instruction stopped waiting.
        /// </summary>
        static IEnumerator Wait(CustomYieldInstruction fade, System.Action done)
        {
            yield return fade;
            done();
        }

        [Fact]
        public void CanvasFadeGoesToBlackEvenWhilePausedWaitsForTheEndAndFadesOutAgain()
        {
            CanvasFade fade = null;
            Engine.Build(() =>
            {
                fade = new GameObject("Canvas").AddComponent<CanvasFade>();
                fade.image = HudFixture.Child<Image>(fade.transform, "Fade");
                fade.fadeInTime = 0.5f;
            });
            // A new CanvasFade starts shown and clears by itself within its 0.5 s fadeInTime,
            // which is checked at 0.6 s.
            Step(1);
            Assert.True(fade.image.enabled);
            StepSeconds(0.6f);
            Assert.False(fade.image.enabled);

            // Pausing before FadeIn shows the fade still advances while paused. At 0.25 s the
            // image is on, alpha is between 0.7 and 0.8 and the wait is still running, and by 0.55
            // s it is fully black and done.
            GameService.SetPause(true);
            bool done = false;
            fade.FadeIn();
            fade.StartCoroutine(Wait(fade.WaitForFade(), () => done = true));
            StepSeconds(0.25f);
            Assert.True(fade.image.enabled);
            Assert.InRange(fade.image.color.a, 0.7f, 0.8f);
            Assert.False(done);
            StepSeconds(0.3f);
            Assert.Equal(Color.black, fade.image.color);
            Assert.True(done);

            fade.FadeOut();
            StepSeconds(0.6f);
            Assert.False(fade.image.enabled);
        }

        [Fact]
        public void CanvasFadeToWhiteStaysWhiteFadingOutAndSetBlackIsAtOnce()
        {
            CanvasFade fade = null;
            Engine.Build(() =>
            {
                fade = new GameObject("Canvas").AddComponent<CanvasFade>();
                fade.image = HudFixture.Child<Image>(fade.transform, "Fade");
            });
            // FadeInToWhite reaches full white within 0.3 s. Fading out from there keeps red,
            // green and blue at 1 and lowers only alpha, which is partway three frames in.
            fade.FadeInToWhite();
            StepSeconds(0.3f);
            Assert.Equal(Color.white, fade.image.color);
            fade.FadeOut();
            Step(3);
            Assert.Equal((1f, 1f, 1f), (fade.image.color.r, fade.image.color.g, fade.image.color.b));
            Assert.InRange(fade.image.color.a, 0.01f, 0.99f);

            // SetBlack gives full alpha by the next frame and leaves no fade running, even in the
            // middle of a fade out.
            fade.SetBlack();
            Step(1);
            Assert.Equal(1f, fade.image.color.a);
            Assert.False(fade.IsFading);
        }

        [Fact]
        public void CameraFadeFadesInOnItsOwnClockAndOutAndSetBlackIsAtOnce()
        {
            CameraFade fade = null;
            Engine.Build(() => fade = new GameObject("Camera").AddComponent<CameraFade>());
            // The camera fade also advances under pause. At 0.1 s alpha lies between 0.3 and 0.9,
            // and by 0.3 s it is 1 with the wait finished.
            GameService.SetPause(true);
            bool done = false;
            fade.FadeIn();
            fade.StartCoroutine(Wait(fade.WaitForFade(), () => done = true));
            StepSeconds(0.1f);
            Assert.InRange(fade.fadeColor.a, 0.3f, 0.9f);
            StepSeconds(0.2f);
            Assert.Equal(1f, fade.fadeColor.a);
            Assert.True(done);

            fade.FadeOut();
            StepSeconds(0.3f);
            Assert.Equal(0f, fade.fadeColor.a);
            // SetBlack is checked here without a step, so the camera's alpha changes within the
            // call.
            fade.SetBlack();
            Assert.Equal(1f, fade.fadeColor.a);
        }

        [Fact]
        public void CanvasGroupFaderFadesOverItsTimeAndAFinishedFadeOutCanHideTheGroup()
        {
            CanvasGroupFader fader = null;
            Engine.Build(() =>
            {
                fader = new GameObject("Panel").AddComponent<CanvasGroupFader>();
                fader.canvasGroup = fader.gameObject.AddComponent<CanvasGroup>();
                fader.disableOnFadeOut = true;
            });
            // A 0.5 s FadeIn is about half done at 0.25 s and full at 0.55 s.
            fader.FadeIn(0.5f);
            StepSeconds(0.25f);
            Assert.InRange(fader.canvasGroup.alpha, 0.4f, 0.55f);
            StepSeconds(0.3f);
            Assert.Equal(1f, fader.canvasGroup.alpha);

            // A FadeOut of zero time sets alpha to 0 at once, yet the object is still active a
            // frame later. A timed FadeOut not forced to start from one does hide it, since
            // disableOnFadeOut is set.
            fader.FadeOut(0f);
            Assert.Equal(0f, fader.canvasGroup.alpha);
            Step(1);
            Assert.True(fader.gameObject.activeSelf);
            fader.FadeOut(0.5f, forceStartFromOne: false);
            StepSeconds(0.6f);
            Assert.False(fader.gameObject.activeSelf);
        }

        [Fact]
        public void TheTitleScreenFadesInWithItsVignetteAndBlur()
        {
            CanvasGroup title = null;
            UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration vignette = null;
            Engine.Build(() =>
            {
                var camera = new GameObject("Main Camera").AddComponent<Camera>();
                vignette = camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
                vignette.enabled = false;
                title = HudFixture.Child<CanvasGroup>(null, "Title");
                title.alpha = 0f;
                HudFixture.Label(title.transform, "A game");
                title.gameObject.SetActive(false);
                // FadeTitleScreen gets the camera whose vignette it turns on at the start and the
                // inactive title it fades in over its 2 s duration.
                var fader = new GameObject("TitleFade").AddComponent<FadeTitleScreen>();
                fader.mainCamera = camera;
                fader.duration = 2f;
                fader.titleScreen = title.gameObject;
            });
            Step(1);
            Assert.True(vignette.enabled);
            StepSeconds(0.4f);
            // At 0.4 s of 2 s the alpha is 0.05 to 0.2, which is slower than linear, and the label
            // is on screen. At 3.4 s the title is nearly full, with vignette intensity near 0.2
            // and blur near 0.3.
            Assert.InRange(title.alpha, 0.05f, 0.2f);
            Assert.Equal("A game", Screen);
            StepSeconds(3f);
            Assert.InRange(title.alpha, 0.95f, 1f);
            Assert.InRange(vignette.intensity, 0.19f, 0.2f);
            Assert.InRange(vignette.blur, 0.29f, 0.3f);
        }

        [Fact]
        public void ACinematicTitleShowsItsLocalizedTextFadingInAndOutAndSetTextSetsAText()
        {
            SetTitle title = null;
            SetText caption = null;
            Engine.Build(() =>
            {
                var banner = HudFixture.Child<CanvasGroup>(null, "Banner");
                banner.alpha = 0f;
                HudFixture.Label(banner.transform, "");
                banner.gameObject.SetActive(false);
                title = new GameObject("Title").AddComponent<SetTitle>();
                title.titleCinematic = banner.gameObject;
                // testo holds a localization key, and SetTextScreen shows its text on the banner's
                // label.
                title.testo = "#TUT_LUCE_FIND";
                title.duration = 2f;
                caption = new GameObject("Caption").AddComponent<SetText>();
                caption.textField = HudFixture.Label(caption.transform, "");
                caption.testo = "#TUT_JAIL_FARAWAY";
            });
            Step(1);
            var group = title.titleCinematic.GetComponent<CanvasGroup>();
            // SetTextScreen fades the banner in over its 2 s duration, and RemoveTextScreen fades
            // it back out within 3.5 s.
            title.SetTextScreen();
            StepSeconds(0.4f);
            Assert.InRange(group.alpha, 0.05f, 0.2f);
            StepSeconds(3f);
            Assert.InRange(group.alpha, 0.95f, 1f);
            Assert.Equal("Find her", Screen);

            title.RemoveTextScreen();
            StepSeconds(3.5f);
            Assert.InRange(group.alpha, 0f, 0.05f);
            // SetText writes its key's text to textField within the call, with no step.
            caption.SetTextScreen();
            Assert.Equal("She has been taken far away", caption.textField.text);
        }

        [Fact]
        public void AFadeVolumeDissolvesItsItemsWhileSomeoneIsInsideAndRestoresThemAfter()
        {
            MeshRenderer wall = null;
            GameObject body = null;
            Engine.Build(() =>
            {
                wall = new GameObject("Wall").AddComponent<MeshRenderer>();
                // The trigger at the origin lists the wall as its item. The body starts 10 units
                // away, outside it.
                var fade = InteractFixture.Trigger<Fade>(Vector3.zero, new Vector3(2f, 2f, 2f));
                fade.items = new[] { wall.gameObject };
                fade.fadeOutTime = 0.5f;
                fade.fadeInTime = 1f;
                body = InteractFixture.Body("Player", new Vector3(10f, 0f, 0f));
            });
            // Reads the wall's _Dissolve value back from its renderer's property block, where the
            // Fade volume writes it.
            float Dissolve()
            {
                var block = new MaterialPropertyBlock();
                wall.GetPropertyBlock(block);
                return block.GetFloat("_Dissolve");
            }
            Step(1);
            // Entering the volume dissolves the wall towards 1 over the 0.5 s fadeOutTime, about
            // half at 0.25 s. Leaving brings it back to 0 over the 1 s fadeInTime, about half at
            // 0.5 s.
            body.transform.position = Vector3.zero;
            StepSeconds(0.25f);
            Assert.InRange(Dissolve(), 0.4f, 0.6f);
            StepSeconds(0.5f);
            Assert.Equal(1f, Dissolve());

            body.transform.position = new Vector3(10f, 0f, 0f);
            StepSeconds(0.5f);
            Assert.InRange(Dissolve(), 0.4f, 0.6f);
            StepSeconds(0.6f);
            Assert.Equal(0f, Dissolve());
        }

        [Fact]
        public void ARandomTooltipLeavesExactlyOneTipShown()
        {
            // The tooltip is built outside Build with three fresh tips. Each of five
            // RandomizeTooltip calls must leave exactly one tip active.
            var tooltip = new GameObject("Tooltip").AddComponent<RandomTooltip>();
            tooltip.tooltips = Enumerable.Range(0, 3).Select(i => new GameObject("Tip" + i)).ToArray();
            for (int i = 0; i < 5; i++)
            {
                tooltip.RandomizeTooltip();
                Assert.Single(tooltip.tooltips, t => t.activeSelf);
            }
        }
    }
}
