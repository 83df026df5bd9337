/*
 * Opens photo mode from the pause menu of a quick race in the constructor, which xUnit runs again
 * for every test, then drives it with simulated buttons, mouse drags, the mouse wheel and its
 * sliders. Press and Hold send named actions and run frames so their result can be read. Drag also
 * calls the mouse handler's pointer down and up, so the handler sees a press over the photo.
 * Camera, Offset and Stickers are read afresh each time, and the asserts compare them with what
 * the sliders and inputs should produce.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DRIVE.PhotoMode;
using DRIVE.Start;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.Tests.RaceScreens;
using DRIVE.UI.Popups;
using Rewired.StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace DRIVE.Tests.PhotoMode
{
    /// <summary>Photo mode, opened from the pause menu of a quick race: the orbit camera and its
    /// effects, the stickers, and the screenshot.</summary>
    public class PhotoModeTests : RaceScreensTest
    {
        public PhotoModeTests()
        {
            StartQuickRace();
            GameStart.Press("GameplayWindow/pauseButton");
            GameStart.Press("PausePopup/photoModeButton");
            Assert.True(race.PhotoMode.Visible);
        }

        private static void Press(string action)
        {
            InputSimulator.PressButton(action);
            // Three frames let the action be read and its effect land before the test checks it.
            EngineLoop.RunFrames(3);
        }

        /// <summary>Holds the button for that many frames.</summary>
        private static void Hold(string action, int frames)
        {
            InputSimulator.SetButton(action, true);
            EngineLoop.RunFrames(frames);
            InputSimulator.SetButton(action, false);
            // One more frame after the release lets the release be seen.
            EngineLoop.Frame();
        }

        /// <summary>Drags the mouse over the photo with the button held, that far each frame.</summary>
        private static void Drag(int button, Vector2 delta, int frames)
        {
            var handler = Boot.Find("inputs/mouseButtonHandler").GetComponent<MouseButtonHandler>();
            handler.OnPointerDown(new PointerEventData(EventSystem.current));
            InputSimulator.SetMouseButton(button, true);
            InputSimulator.SetMouseDelta(delta);
            EngineLoop.RunFrames(frames);
            InputSimulator.SetMouseDelta(Vector2.zero);
            InputSimulator.SetMouseButton(button, false);
            handler.OnPointerUp(new PointerEventData(EventSystem.current));
            EngineLoop.Frame();
        }

        private static Slider Slider(string name) => Boot.Find("photoModeController/" + name + "Slider").GetComponent<Slider>();

        private static Cinemachine.CinemachineFreeLook Camera => UnityEngine.Object.FindObjectOfType<Cinemachine.CinemachineFreeLook>();

        private static Vector3 Offset => Camera.GetComponent<Cinemachine.CinemachineCameraOffset>().m_Offset;

        /// <summary>
        /// Read each time it is used, so after a deletion or reset it counts only the stickers
        /// left.
        /// </summary>
        private static RectTransform[] Stickers => Boot.Find("canvasObject/stickers").GetComponentsInChildren<Image>().Select(i => i.rectTransform).ToArray();

        [Fact]
        public void TheCameraControlsMoveTheOrbitCameraAndTheEffectsSetTheVolumeThenBackToThePauseMenu()
        {
            // The photo mode's camera takes over; the game stays paused.
            Assert.False(PausePopup.Get.Visible);
            // Priority 99 puts the photo camera above the game's camera; it falls to 1 when photo
            // mode closes, while the time scale stays 0 both times.
            Assert.Equal((99, 0f), (Camera.Priority, Time.timeScale));

            // Rolled a quarter turn, lifted on its arm, turned round the car, moved in by the wheel.
            Slider("viewRoll").value = 0.5f;
            // A roll slider of 0.5 gives a 45° dutch angle, that is 90° per unit.
            Assert.Equal(45f, Camera.m_Lens.Dutch, 3);
            Drag(0, new Vector2(0, -30), 10);
            Assert.InRange(Offset.y, 1f, 1.3f);
            var turn = Camera.m_XAxis.Value;
            Drag(1, new Vector2(-30, 0), 10);
            // Thirty pixels left for ten frames is 300 pixels, which lowers the X axis by 0.3:
            // 0.001 per pixel.
            Assert.Equal(turn - 0.3f, Camera.m_XAxis.Value, 3);
            InputSimulator.SetMouseWheel(0.5f);
            EngineLoop.Frame();
            InputSimulator.SetMouseWheel(0f);
            Assert.Equal(1.5f, Offset.z, 3);

            // The effects: exposure, contrast, saturation, depth of field, vignette, a frame.
            Slider("exposure").value = -0.5f;
            Slider("contrast").value = 1f;
            Slider("saturation").value = -1f;
            Slider("focusDistance").value = 1f;
            Slider("aperture").value = -1f;
            Slider("vignette").value = 0.5f;
            race.PhotoModeEffects.TryGet(out ColorAdjustments colour);
            race.PhotoModeEffects.TryGet(out DepthOfField depth);
            // Expected mappings: exposure -0.5 gives -1.5, contrast 1 gives 50, saturation -1
            // gives -100, focus distance 1 gives 20 and aperture -1 gives 1.
            Assert.Equal((-1.5f, 50f, -100f), (colour.postExposure.value, colour.contrast.value, colour.saturation.value));
            Assert.Equal((20f, 1f), (depth.focusDistance.value, depth.aperture.value));
            Assert.Equal(new Color(1, 1, 1, 0.5f), Boot.Find("photoModeController/photoModeVignette").GetComponent<Image>().color);
            Slider("frames").value = 1;
            // Frame slider 1 hides frameNone and shows frame1.
            Assert.Equal((false, true), (Boot.Find("canvasObject/frameNone").activeSelf, Boot.Find("canvasObject/frame1").activeSelf));

            // To the stickers and back: the camera's settings stay as they were.
            Press("PM-Option 2");
            Press("PM-Cancel");
            Assert.Equal((-0.5f, 0.5f), (Slider("exposure").value, Slider("viewRoll").value));
            // The effect volume's exposure is unchanged too, not only the slider.
            Assert.Equal(-1.5f, colour.postExposure.value);

            // The reset turns the camera back to where it opened.
            Press("PM-Submit");
            Assert.Equal((0f, 0.5f), (Camera.m_XAxis.Value, Camera.m_YAxis.Value));

            // Leaving photo mode goes back to the pause menu.
            Press("PM-Cancel");
            Assert.False(race.PhotoMode.Visible);
            Assert.True(PausePopup.Get.Visible);
            Assert.Equal((1, 0f), (Camera.Priority, Time.timeScale));
        }

        [Fact]
        public void AScreenshotIsSavedAsADatedPngTwiceTheScreenSizeAndCounted()
        {
            var folder = Path.Combine(Application.dataPath, "Screenshots");
            var before = DateTime.Now.AddSeconds(-1);

            Press("PM-Take Screenshot");

            // Only files written since a second before the press count, so older screenshots in
            // the folder are ignored; exactly one must be new.
            var file = Assert.Single(Directory.GetFiles(folder, "screenshot-*.png").Where(f => File.GetLastWriteTime(f) >= before));
            try
            {
                // The name carries the time, as screenshot-MM-dd-yy (HH-mm-ss).png; ParseExact
                // throws on any other form.
                var taken = DateTime.ParseExact(Path.GetFileName(file), "'screenshot-'MM-dd-yy '('HH-mm-ss').png'", CultureInfo.InvariantCulture);
                Assert.InRange(taken, before.AddSeconds(-1), DateTime.Now);
                var png = File.ReadAllBytes(file);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
                // The first four bytes are the PNG signature; the IHDR chunk keeps width and
                // height as big-endian integers at offsets 16 and 20, here twice the screen's.
                Assert.Equal((Screen.width * 2, Screen.height * 2), (BigEndian(png, 16), BigEndian(png, 20)));
                Assert.Equal(1, StoreManager.Get.GetStatValue(StatsConfigs.PhotosTaken));
            }
            finally
            {
                // The file is removed even when an assert fails, so later runs don't find it.
                File.Delete(file);
            }
        }

        [Fact]
        public void StickersAreStampedMovedScaledTurnedDeletedAndReset()
        {
            Press("PM-Option 2");

            // Two stamps, the second with the next sticker.
            Press("PM-Submit");
            Press("PM-DPad Right");
            // DPad Right picks the next sticker before the second stamp.
            Press("PM-Submit");
            var stickers = Stickers;
            Assert.Equal(new[] { "sticker1", "sticker2" }, stickers.Select(s => s.GetComponent<Image>().sprite.name));

            // The last one stamped is moved, scaled up and down, and turned.
            Drag(0, new Vector2(-10, 0), 6);
            // Ten pixels left for six frames moves the last sticker to x -60; rounding absorbs
            // float error.
            Assert.Equal((-60f, 0f), (Mathf.Round(stickers[1].anchoredPosition.x), stickers[1].anchoredPosition.y));
            Hold("PM-Right Shoulder 1", 30);
            Hold("PM-Left Shoulder 1", 6);
            // Thirty frames growing and six shrinking leave a scale of 1.4.
            Assert.Equal(1.4f, stickers[1].localScale.x, 2);
            Hold("PM-Right Shoulder 2", 30);
            // localEulerAngles runs from 0 to 360, so DeltaAngle turns 315 into -45.
            Assert.Equal(-45f, Mathf.DeltaAngle(0, stickers[1].localEulerAngles.z), 1);
            // The first sticker stays where it was stamped, at its first size.
            Assert.Equal((Vector2.zero, Vector3.one), (stickers[0].anchoredPosition, stickers[0].localScale));

            // Deleting takes the last one; the photo mode's reset takes the rest.
            Press("PM-Option 2");
            Assert.Single(Stickers);
            Press("PM-Cancel");
            // Cancel first leaves the sticker tool, so Submit acts on photo mode itself.
            Press("PM-Submit");
            Assert.Empty(Stickers);
        }

        /// <summary>
        /// Joins four bytes most significant first: 0, 0, 7, 128 gives 1920.
        /// </summary>
        private static int BigEndian(byte[] bytes, int at) => bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
    }
}
