// One test per job of shared/jobs.md, each played through the example's Game like a player would.
using System.Linq;
using midafen.braneria.ClimberGame;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;
using Anim = midafen.braneria.ClimberGame.ClimberAnimationHandler.CLIMBER_ANIM_TYPE;

namespace Tests
{
    /// <summary>
    /// Each fact drives the game through Do command strings and GameTest helpers, then checks scene
    /// objects, component state and host-side counters such as Analytics.HostEvents,
    /// Advertisement.HostShownCount and the UM_ShareUtility share fields.
    /// </summary>
    public class JobTests : GameTest
    {
        [Fact] // 1
        public void LevelStartsWithTheSettingItsArgumentsChoose()
        {
            // The second argument 1 gives the setting checked below: health 50, no ammunition,
            // HardCrackedRock shown and EasyBonusFlag hidden. Tests 5 and 7 pass the same argument
            // to Game001.
            Do("level Game003 1", "wait 0.5");
            Assert.Equal(50, Health.Value);
            Assert.Equal(0, Ammo.value);
            Assert.True(Climber.GameHeight > 100f);
            Assert.True(Active("HardCrackedRock"));
            Assert.False(Active("EasyBonusFlag"));
            Assert.Equal(Anim.IDLE, ClimberController.finalAnimType);
            // The left hand starts on HoldL0's target point, within 0.1 by the Near comparer.
            Assert.Equal(Hold("HoldL0").targetPoint.position, Climber.leftHandBone.transform.position, new Near(0.1f));
        }

        [Fact] // 2
        public void TappedHoldsAreClimbedAndTheHeightReadoutRises()
        {
            Do("level Game001", "wait 1");
            // The readout is read before any grab, so the later comparison covers the whole climb
            // from HoldL1 to HoldR2.
            int start = HeightReadout();
            Grab("HoldL1");
            Assert.Same(Climber.leftHandEffector, Hold("HoldL1").HandEffector);
            // The reach cut the first hang's foot step short: once back, that foot holds nothing.
            Do("wait 1");
            Assert.DoesNotContain(Object.FindObjectsOfType<HoldController>(), h => h.FootEffector != null);
            // HoldR1 is grabbed only after some hold has a foot effector again, which is the order
            // the comment above relies on.
            WaitFor(() => Object.FindObjectsOfType<HoldController>().Any(h => h.FootEffector != null), 6);
            Grab("HoldR1");
            Assert.Same(Climber.rightHandEffector, Hold("HoldR1").HandEffector);
            // Grab with true is also used for the rows in test 8. After these two grabs the
            // readout must exceed the starting value.
            Grab("HoldL2", true); Grab("HoldR2", true);
            Assert.True(HeightReadout() > start);
            Do("wait 1");
            // After the climb, the look-at solver's target sits on the BirdNest, within 0.1.
            Assert.Equal(Obj("BirdNest").transform.position, Climber.lookAtIK.solver.target.position, new Near(0.1f));
        }

        [Fact] // 3
        public void ReachableHoldsShowAHighlight()
        {
            Do("level Game001", "wait 1");
            // Highlights are found by HasHighlight below. HoldL1 must have an active one at the
            // start, while HoldFar and FinalHold must not. Test 8 checks that FinalHold gains one
            // near the top.
            Assert.True(HasHighlight("HoldL1"));
            Assert.False(HasHighlight("HoldFar"));
            Assert.False(HasHighlight("FinalHold"));
        }

        [Fact] // 4
        public void GrabbingAPickupHoldAddsHealthWithSoundEffectAndText()
        {
            Do("level Game001", "wait 0.5");
            // Health is set to 50 first so the +20 is visible. The check accepts 69 and up rather
            // than exactly 70.
            Health.SetValue(50, true);
            var text = Object.FindObjectsOfType<Text>().Single(t => t.text == "+20 health");
            // The floating text already exists before the pickup but is faded out with renderer
            // alpha 0. After the grabs, its alpha must rise above 0.5.
            Assert.Equal(0f, text.canvasRenderer.GetAlpha());
            Grab("HoldL1");
            Grab("HoldR2");
            Assert.True(Health.Value >= 69);
            // The pickup clone is gone once it has been collected.
            Assert.Null(Obj("HealthPickup(Clone)"));
            Assert.True(Played("Health up") > 0);
            Assert.True(Active("Pickup Health"));
            WaitFor(() => text.canvasRenderer.GetAlpha() > 0.5f, 2);
        }

        [Fact] // 5
        public void FatigueDrainsHealthOnceEngagedThenBarAndHeartbeatShow()
        {
            Do("level Game001 1", "wait 0.5");
            // 22 is just above the 20 that health must later drop below, so only a drain that
            // starts after the tap can pass the check.
            Health.SetValue(22, true);
            Do("wait 2");
            // Two seconds without input leave health at 22 and the bar hidden. The drain and the
            // bar come only after the tap on HeightText.
            Assert.Equal(22, Health.Value);
            Assert.False(Active("Energy Bar"));
            Do("tap HeightText");
            WaitFor(() => Active("Energy Bar"), 3);
            WaitFor(() => Health.Value < 20 && One<HeartBeatSFXController>().turnedOn, 3);
            Do("wait 1");
            Assert.True(Played("Heart beat") > 0);
        }

        [Fact] // 6
        public void ACautionSignWarnsOfAStoneAndTappingItShootsTheStone()
        {
            Do("level Game001", "wait 1");
            // Test 7 uses this same sequence, two grabs and a tap on HoldL2, to bring up the sign.
            Grab("HoldL1"); Grab("HoldR1"); Do("tap HoldL2");
            WaitFor(() => Active("Caution with Hint"), 6);
            Do("wait 0.1");
            var sign = Obj("Caution with Hint");
            // The sign must be in the top fifth of the screen. For example, with a screen 1000
            // pixels high its screen y must exceed 800.
            Assert.True(Camera.main.WorldToScreenPoint(sign.transform.position).y > Screen.height * 0.8f);
            Do("tap Caution with Hint", "wait 0.2");
            // With Game001 loaded without the extra argument, the tap spends a shot: ammunition
            // ends at 2, the abort puff shows, and five seconds later no stone is active and the
            // climber is still up.
            Assert.Equal(2, Ammo.value);
            Assert.True(Active("Drop abort puff"));
            Do("wait 5");
            Assert.False(Active("Falling Stone"));
            Assert.False(Climber.IsFallen);
        }

        [Fact] // 7
        public void AStoneHittingTheClimberEndsTheGame()
        {
            // The argument 1 sets ammunition to 0, as test 1 shows for Game003. Here the same tap
            // plays "Shot empty" instead of stopping the stone, which then fells the climber.
            Do("level Game001 1", "wait 1");
            var climber = Climber;
            Grab("HoldL1"); Grab("HoldR1"); Do("tap HoldL2");
            WaitFor(() => Active("Caution with Hint"), 6);
            Do("wait 0.1", "tap Caution with Hint");
            Assert.True(Played("Shot empty") > 0);
            WaitFor(() => climber.IsFallen, 8);
            Do("wait 3");
            // After the fall, the hips body is dynamic and uses gravity, so the stub's
            // InternalStep integrates it each step.
            var hips = Obj("hips").GetComponent<Rigidbody>();
            Assert.True(!hips.isKinematic && hips.useGravity);
            Assert.True(Active("Panel UI"));
            Assert.True(Active("buttonTryAgain"));
            Assert.False(Active("buttonNext"));
            Assert.Equal("GAME_OVER", Snapshot("MusicMixer"));
            // Drop comes after the game-over checks. One second later, neither caution sign is
            // active.
            Drop();
            Do("wait 1");
            Assert.False(Active("Caution") || Active("Caution with Hint"));
        }

        [Fact] // 8
        public void TheFinalHoldWinsAndMarksTheLevelCompleted()
        {
            Do("level Game001", "wait 1");
            // Rows 1 to 9 are grabbed left then right, HoldL1, HoldR1 up to HoldL9, HoldR9. Only
            // then must FinalHold show a highlight.
            for (int r = 1; r < 10; r++) { Grab("HoldL" + r, true); Grab("HoldR" + r, true); }
            Do("wait 1");
            Assert.True(HasHighlight("FinalHold"));
            Grab("FinalHold", true);
            Do("wait 3");
            Assert.True(Climber.IsGameComplete);
            Assert.True(Active("buttonNext"));
            Assert.Equal("YOU_WIN", Snapshot("MusicMixer"));
            // The win posts exactly one analytics event, keyed Level001.
            Assert.Equal("Level001", Analytics.HostEvents.Single().Key);
            var anim = Climber.GetComponent<Animator>();
            Assert.True(anim.enabled);
            Assert.Equal((int)Anim.CELEBRATE, anim.GetInteger(ClimberAnimationHandler.PARAM_NAME_ANIM_TYPE));
            // Restart comes after the in-level checks. Only Level001's completion must survive it,
            // and the Progress line reports a completed count of 1.
            Restart();
            Assert.True(IsCompleted("Level001"));
            Assert.False(IsCompleted("Level002"));
            Assert.Equal("Progress: Level001 unlocked; completed count 1", Do("show Progress"));
        }

        [Fact] // 9
        public void HudShowsVersionOnLevelSelectAndGameReadoutsInALevel()
        {
            // Before any level loads, LevelNameText shows the version and the settings button is
            // on while the pause button is off. In Game002 the same text shows the scene and its
            // title.
            Assert.Equal("Ver. " + ClimberUtils.APP_VERSION, Text("LevelNameText"));
            Assert.True(Active("buttonSetting"));
            Assert.False(Active("buttonPause"));
            Do("level Game002", "wait 1");
            Assert.Equal("Game002/The Dynamite", Text("LevelNameText"));
            Assert.StartsWith("♥100%|", Text("HeightText"));
            Assert.True(Active("buttonPause"));
            Assert.True(Active("Canvas Energy Bar"));
        }

        [Fact] // 10
        public void PauseFreezesAndEscapeResumes()
        {
            // Escape on the level select opens the panel with resume and music toggle, but without
            // retry or back-to-menu.
            Do("key Escape", "wait 1");
            Assert.True(Active("buttonResume") && Active("toggleMusic"));
            Assert.False(Active("buttonTryAgain") || Active("buttonBackToMenu"));
            Do("key Escape", "wait 0.5", "level Game001", "wait 1");
            var hud = Obj("Canvas UI").GetComponent<CanvasGroup>();
            // About a second into the level, the HUD alpha must lie strictly between 0.1 and 0.9.
            // It is checked again at exactly 0 while paused and 1 after resuming.
            Assert.InRange(hud.alpha, 0.1f, 0.9f);
            Do("wait 4", "tap buttonPause", "wait 1");
            Assert.True(Active("Panel UI"));
            // Pausing also brings the MusicVolume mixer float below -10. Escape then restores
            // timeScale 1 and hides the panel.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Active("buttonResume") && Active("buttonBackToMenu") && Active("toggleMusic"));
            Assert.False(Active("buttonNext"));
            Assert.False(Active("HintBackground"));
            Assert.Equal(0f, hud.alpha);
            Assert.True(MixerFloat("MusicVolume") < -10f);
            Do("key Escape", "wait 0.5");
            Assert.False(Active("Panel UI"));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Active("HintBackground"));
            Assert.Equal(1f, hud.alpha);
            // A second Escape while playing opens the panel again, so Escape toggles rather than
            // only resuming.
            Do("key Escape", "wait 1");
            Assert.True(Active("Panel UI"));
        }

        [Fact] // 11
        public void MusicFollowsTheSceneAndItsZonesAndTheToggleMutesIt()
        {
            // The level select plays the HOME track. In Game001 the snapshot is IDLE and only the
            // IDLE track plays.
            Do("wait 1");
            Assert.True(Playing("Music HOME track"));
            Do("level Game001", "wait 1.5");
            Assert.Equal("IDLE", Snapshot("MusicMixer"));
            Assert.True(Playing("Music IDLE track"));
            Assert.False(Playing("Music CHASE track"));
            // Moving MusicZone onto the climber's head puts the head inside the zone. The switch
            // to CHASE is then checked after the wait.
            Obj("MusicZone").transform.position = Climber.headBone.transform.position;
            Do("wait 0.5"); // the zone's switch follows 0.3 s after entering it
            Assert.Equal("CHASE", Snapshot("MusicMixer"));
            Do("wait 1.5");
            Assert.True(Playing("Music CHASE track"));
            Assert.False(Playing("Music IDLE track"));
            // Music is turned off from the pause panel and the game is resumed before the
            // MasterMixer snapshot is read. The grab afterwards shows that sound effects such as
            // "Hand to hold" still play.
            Do("tap buttonPause", "wait 1", "tap toggleMusic", "tap buttonResume", "wait 0.5");
            Assert.Equal("BGM Off 10", Snapshot("MasterMixer"));
            Grab("HoldL1");
            Assert.True(Played("Hand to hold") > 0);
        }

        [Fact] // 12
        public void LevelsLoadThroughTheLoaderRetryAndReturnToTheMenu()
        {
            // Loading through the Loading scene must end with Game002 as the loaded level.
            Do("level Loading Game002", "wait 1");
            Assert.Equal("Game002", Application.loadedLevelName);
            Do("tap buttonPause", "wait 1", "tap buttonTryAgain", "wait 1");
            Assert.Equal("Game002", Application.loadedLevelName);
            // Try again reloads the same level and counts one retry. The win's analytics event
            // carries that count, and returning to the menu resets it to 0.
            Assert.Equal(1, ClimberUtils.LevelRetryCount);
            QuickWin(null);
            Assert.Equal("1", Analytics.HostEvents.Single(e => e.Key == "Level002").Value["retry"].ToString());
            Do("tap buttonBackToMenu", "wait 1");
            Assert.Equal(ClimberUtils.LEVEL_SELECTOR_LEVEL_NAME, Application.loadedLevelName);
            Assert.Equal(0, ClimberUtils.LevelRetryCount);
        }

        [Fact] // 13
        public void PhotoShareCapturesWithoutTheOverlayAndSharesWithTheTitle()
        {
            // With a scene name, QuickWin wins that level. With null, as in tests 12 and 16, it
            // acts on the level already loaded, which is why test 12's event is keyed Level002.
            QuickWin("Game001");
            Do("tap buttonPhotoShare");
            // The overlay is hidden right after the tap and back 0.2 seconds later. By then one
            // share has gone out, captioned Climber, with a texture as wide as the screen.
            Assert.False(Active("Overlay"));
            Do("wait 0.2");
            Assert.True(Active("Overlay"));
            Assert.Equal(1, UM_ShareUtility.HostShareCount);
            Assert.Equal("Climber", UM_ShareUtility.HostLastCaption);
            Assert.Equal(Screen.width, UM_ShareUtility.HostLastTexture.width);
        }

        [Fact] // 14
        public void VideoTurnedOnInThePanelRecordsOnResumeAndSharesInPortrait()
        {
            Do("level Game001", "wait 1", "tap buttonPause", "wait 1");
            // The mic button becomes interactable only after video sharing is turned on in the
            // pause panel.
            Assert.False(Obj("buttonMic").GetComponent<Button>().interactable);
            Do("tap buttonVideoShare");
            Assert.True(Obj("buttonMic").GetComponent<Button>().interactable);
            // Only this scene's VideoCapture answers: the level select's left the events.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(G.Execute("tap buttonResume"), "Record was successfully started"));
            Do("wait 1");
            Assert.True(ISN_ReplayKit.Instance.IsRecording);
            Assert.True(One<PointerHighlighter>().enableHighlight);
            // The indicator colour is sampled and compared 0.3 seconds later, so it must change
            // over time while recording.
            var rec = Obj("recIndicator").GetComponent<Image>().color;
            Do("wait 0.3");
            Assert.NotEqual(rec, Obj("recIndicator").GetComponent<Image>().color);
            // In landscape, pausing stops the recording without a share dialog. Turning back to
            // portrait then brings the dialog up.
            Do("orient LandscapeLeft");
            Assert.DoesNotContain("share dialog", G.Execute("tap buttonPause") + G.Execute("wait 1"));
            Assert.False(ISN_ReplayKit.Instance.IsRecording);
            Assert.Contains("share dialog", G.Execute("orient Portrait") + G.Execute("wait 0.1"));
        }

        [Fact] // 15
        public void TheToggleSequenceUnlocksTheDebugPanelAndItsOptionsWork()
        {
            Do("level Game001", "wait 1", "tap buttonPause", "wait 1");
            // The debug entry answers "panel open" only after ToggleSequence. Test 16 sets
            // IsTriggerEnabled directly instead.
            ToggleSequence();
            Assert.Contains("panel open", Do("debug " + EntryCode()));
            Do("option AddAmmunition");
            Assert.Equal(25, Ammo.value);
            Health.SetValue(50, true);
            Do("option AddHealth");
            Assert.Equal(75, Health.Value);
            var climber = Climber;
            // DieNow leaves the climber standing while DivineMode is on, and fells it once
            // DivineMode is off.
            Do("option DivineMode on", "option DieNow");
            Assert.False(climber.IsFallen);
            Do("option DivineMode off", "option DieNow");
            Assert.True(climber.IsFallen);
            // MarkCompelteTill 3 marks Level002 complete but not Level003. ResetLevels then clears
            // Level002 again.
            Do("option MarkCompelteTill 3");
            Assert.True(IsCompleted("Level002") && !IsCompleted("Level003"));
            Do("option ResetLevels");
            Assert.False(IsCompleted("Level002"));
        }

        [Fact] // 16
        public void SwitchingLanguageTranslatesTheCompletionGreeting()
        {
            // After the win in Game010 no next button shows. Language 1 turns the back-to-menu
            // label into the greeting asserted below.
            Do("level Game010", "wait 0.5");
            SRDebug.Instance.IsTriggerEnabled = true; // as the QA sequence does (job 15)
            Do("debug " + EntryCode(), "option Language 1");
            QuickWin(null);
            Assert.False(Active("buttonNext"));
            Assert.Equal("よくできました！メニューへ", Obj("buttonBackToMenu").GetComponentInChildren<Text>().text);
        }

        [Fact] // 17
        public void LeavingForTheNextLevelShowsAnAdOnceItHasLoaded()
        {
            QuickWin("Game001");
            // No ad is shown at the win itself. Leaving with buttonNext loads Game002 and shows
            // exactly one.
            Assert.Equal(0, Advertisement.HostShownCount);
            Do("tap buttonNext", "wait 0.5");
            Assert.Equal("Game002", Application.loadedLevelName);
            Assert.Equal(1, Advertisement.HostShownCount);
        }

        [Fact] // 18
        public void SceneBehavioursRun()
        {
            Do("level Game001");
            // The ladder is placed and the switch is given HoldR1 before any time passes, so the
            // later grabs of HoldL5 and HoldR1 act on them.
            Place("Ladder", 0f, 0.35f);
            One<ElectricSwitchController>().hold = Hold("HoldR1");
            var geese = Obj("Geese").transform.rotation;
            var bugs = Obj("Bugs").transform.position;
            // The geese rotation and the bugs position are read first, then two seconds must
            // change both.
            Do("wait 2");
            Assert.NotEqual(geese, Obj("Geese").transform.rotation);
            Assert.NotEqual(bugs, Obj("Bugs").transform.position);
            Assert.False(Active("FarMountain"));
            Assert.True(Active("Clouds") && Active("Birds") && Active("UI"));
            Assert.False(Obj("InvisibleWall").GetComponent<MeshRenderer>().enabled);
            Assert.False(Input.multiTouchEnabled);
            var camY = Camera.main.transform.position.y;
            var ladder = Obj("Ladder").transform.rotation;
            // Grabbing HoldL5 must turn the ladder and play "Wood squeak". Grabbing HoldR1 must
            // bring the lever below 0.5 and the camera more than 0.1 above its earlier height,
            // then the lever back above 0.9.
            Grab("HoldL5");
            Assert.NotEqual(ladder, Obj("Ladder").transform.rotation);
            Assert.True(Played("Wood squeak") > 0);
            Grab("HoldR1");
            WaitFor(() => Obj("Lever").transform.localPosition.x < 0.5f, 3);
            Assert.True(Camera.main.transform.position.y > camY + 0.1f);
            WaitFor(() => Obj("Lever").transform.localPosition.x > 0.9f, 10);
        }

        /// <summary>
        /// True when some direct child whose name starts with Highlight is itself active.
        /// activeSelf ignores whether the hold's parents are active.
        /// </summary>
        static bool HasHighlight(string hold) =>
            Obj(hold).transform.Cast<Transform>().Any(t => t.name.StartsWith("Highlight") && t.gameObject.activeSelf);
    }
}
