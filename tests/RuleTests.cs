// The rules, branches and error paths the jobs rest on, part by part.
using System;
using System.Linq;
using MadLevelManager;
using midafen.braneria.ClimberGame;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Motion = midafen.braneria.ClimberGame.ReachPoseState.HandMotionType;
using State = midafen.braneria.ClimberGame.PoseStateMachine.StateEnum;

namespace Tests
{
    /// <summary>
    /// Each test derives from GameTest, so it runs on a fresh game with its own prefs file, drives
    /// it with text commands through Do, and then reads live components found by name or type.
    /// </summary>
    public class RuleTests : GameTest
    {
        // ReachPoseState.IsPreferLeftHand with both hands on holds, each case placed so that the
        // rules after it would choose the other hand. Hands start 0.3 left and right of the middle.
        [Fact]
        public void HandChoiceFollowsHipThenAlternationThenLineThenSide()
        {
            // The level loads before any hold moves, since Place finds holds in the live scene by
            // name.
            Do("level Game001");
            Place("HoldL8", -0.1f, 0.3f);  // between the hands, left of the hip, no move yet: hip decides
            Place("HoldR8", -0.05f, 0.4f); // between, left of the hip, last move left: the other hand
            Place("HoldL9", -0.05f, 0.7f); // in line with the right hand: right, though alternation says left
            Place("HoldR9", 0.3f, 0.6f);   // right of the right hand: right, though alternation says left
            // The wait comes after all four moves, so every grab below sees the final layout.
            Do("wait 1");
            // Order matters because the alternation rule looks at the last hand that moved: HoldL8
            // records LEFT, so HoldR8 must then go to the other hand, RIGHT.
            foreach (var (hold, motion) in new[] { ("HoldL8", Motion.LEFT), ("HoldR8", Motion.RIGHT), ("HoldL9", Motion.RIGHT), ("HoldR9", Motion.RIGHT) })
            {
                // Grab polls for up to 4 s, so a hold that no hand reaches fails inside Grab with
                // its "in vain" message, before these asserts run.
                Grab(hold);
                Assert.Equal(motion, Poser.lastHandMotionType);
                // This checks that the attached hand matches the reported motion: LEFT maps to
                // leftHandEffector and any other value to the right one.
                Assert.Same(motion == Motion.LEFT ? Climber.leftHandEffector : Climber.rightHandEffector, Hold(hold).HandEffector);
            }
        }

        /// <summary>
        /// A hold out of reach records RIGHT_TOO_FAR and attaches no hand; both hands stay on their
        /// holds, and the look-at IK target moves onto the hold's target point.
        /// </summary>
        [Fact]
        public void AHoldOutOfReachOnlyGetsAGlance()
        {
            Do("level Game001", "wait 1", "tap HoldFar", "wait 1");
            Assert.Equal(Motion.RIGHT_TOO_FAR, Poser.lastHandMotionType);
            Assert.Null(Hold("HoldFar").HandEffector);
            Assert.True(Poser.AreBothHandsHolding());
            // Near compares by distance, so the positions must lie within 0.01 units of each
            // other.
            Assert.Equal(Hold("HoldFar").targetPoint.position, Climber.lookAtIK.solver.target.position, new Near(0.01f));
        }

        [Fact]
        public void QueuedHoldsWaitForTheReachInHandAndCountOnce()
        {
            // HoldR1 is tapped twice while the left hand is still reaching for HoldL1.
            Do("level Game001", "wait 1", "tap HoldL1", "tap HoldR1", "tap HoldR1");
            // Just after the taps only the left hand moves, so the right-hand reach has to wait.
            Assert.True(Poser.IsLeftHandTransitioning());
            Assert.False(Poser.IsRightHandTransitioning());
            // The queued reach gets up to 5 s; WaitFor checks every 0.1 s.
            WaitFor(() => Hold("HoldR1").HandEffector != null, 5);
            Do("wait 1");
            // The last motion is RIGHT and the left hand is still on HoldL1, so the queued right
            // reach did not displace it.
            Assert.Equal(Motion.RIGHT, Poser.lastHandMotionType);
            Assert.Same(Climber.leftHandEffector, Hold("HoldL1").HandEffector);
        }

        // HandEffector.RollShoulder: a hold up and out to the side rolls the clavicle both ways.
        [Fact]
        public void TheShoulderRollsTowardAHoldAboveAndBesideIt()
        {
            Do("level Game001", "wait 1");
            var hand = Climber.leftHandEffector;
            var clavicle = Climber.leftClavicleBone.transform;
            // The shoulder is reset before the rest rotation is read, so the baseline is the
            // unrolled clavicle and not some earlier roll.
            hand.ResetShoulder();
            var rest = clavicle.localRotation;
            // The target is 0.3 out and 0.3 up from the clavicle on both axes.
            hand.interactionPoint.position = clavicle.position + new Vector3(-0.3f, 0.3f, 0f);
            hand.RollShoulder();
            // Up and out by the full limits: the largest vertical and (left hand) horizontal roll, at 0.75.
            var expected = rest * Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(30f, -12f, -12f), 0.75f);
            // Two rotated axes are compared instead of the quaternions, since q and -q are the
            // same rotation; two axes that are not parallel fix the rotation fully.
            Assert.Equal(expected * Vector3.up, clavicle.localRotation * Vector3.up, new Near(0.01f));
            Assert.Equal(expected * Vector3.forward, clavicle.localRotation * Vector3.forward, new Near(0.01f));
        }

        // HoldsManager.ReleaseEffector on a hold that a hand and a foot share.
        [Fact]
        public void ReleasingOneOfTwoEffectorsOnAHoldKeepsTheOtherOnIt()
        {
            Do("level Game001", "wait 1");
            var holds = One<HoldsManager>();
            var hold = Hold("FootL1");
            var hand = Climber.leftHandEffector;
            var foot = Climber.leftFootEffector;
            holds.AssociateEffectorToHold(hand, hold);
            // The hand and the foot now share FootL1, one in each slot.
            holds.AssociateEffectorToHold(foot, hold);
            // Releasing the foot clears only FootEffector; the hand stays linked both ways and the
            // hold stays in HoldsInUse.
            holds.ReleaseEffector(foot);
            Assert.Same(hand, hold.HandEffector);
            Assert.Same(hold, hand.hold);
            Assert.Null(hold.FootEffector);
            Assert.Contains(hold, holds.HoldsInUse);
            // The foot is put back and the hand released, to check the opposite case.
            holds.AssociateEffectorToHold(foot, hold);
            holds.ReleaseEffector(hand);
            Assert.Same(foot, hold.FootEffector);
            Assert.Null(hold.HandEffector);
            Assert.Contains(hold, holds.HoldsInUse);
            // The hold leaves HoldsInUse only when its last effector goes.
            holds.ReleaseEffector(foot);
            Assert.DoesNotContain(hold, holds.HoldsInUse);
        }

        [Fact]
        public void OnceFallingThePoseStateMachineTakesNoOtherState()
        {
            Do("level Game001", "wait 1");
            var poser = Poser;
            var machine = poser.StateMachine; // the ragdoll's poser is destroyed and clears it
            // At zero health the climber falls; the wait lets the ragdoll switch happen before
            // isRagdoll is read.
            Health.SetValue(0, true);
            Do("wait 1");
            Assert.True(poser.isRagdoll);
            // Both a direct Reach call and a tap are tried, yet the machine must still report FALL
            // next and leave HoldL1 without a hand.
            machine.Reach(Hold("HoldL1"));
            Do("tap HoldL1", "wait 1");
            Assert.Equal(State.FALL, machine.NextStateUpdate);
            Assert.Null(Hold("HoldL1").HandEffector);
        }

        [Fact]
        public void HealthAndAmmoStayInRangeAndAmmoColourShowsLowAndEmpty()
        {
            Do("level Game001", "wait 0.5");
            // Increase and Deduct return the new value, clamped to the range: adding 500 gives
            // 100, taking 500 gives 0.
            Assert.Equal(100, Health.Increase(500, true));
            Assert.Equal(0, Health.Deduct(500, true));
            var bg = Obj("AmmoBackground").GetComponent<Image>();
            var text = Obj("AmmoText").GetComponent<Text>();
            // Ammo stops at 25 even when 100 is added, and 25 shows the normal colours.
            Assert.Equal(25, Ammo.Increase(100));
            Assert.Equal(("25", Ammo.normalBackground, Ammo.normalText), (text.text, bg.color, text.color));
            // 25 − 22 = 3, which shows the low colours.
            Ammo.Deduct(22);
            Assert.Equal(("3", Ammo.lowBackground, Ammo.lowText), (text.text, bg.color, text.color));
            // 3 − 10 clamps to 0, which shows the empty colours.
            Assert.Equal(0, Ammo.Deduct(10));
            Assert.Equal(("0", Ammo.emptyBackground, Ammo.emptyText), (text.text, bg.color, text.color));
        }

        [Fact]
        public void FatigueTakesOnePointPerTimeLimitOverMaxHealthAndNoneWithoutALimit()
        {
            Do("level Game001 1", "wait 0.5", "tap HeightText");
            int before = Health.Value;
            Do("wait 3");
            Assert.InRange(before - Health.Value, 4, 6); // 60 s over 100 points: one every 0.6 s
            Do("level Game001 1");
            // A zero time limit is set after the reload and before the tap, so it is in force when
            // the climb starts.
            One<DifficultySetupBase>().gameLevelSettings[1].timeLimitSec = 0f;
            Do("wait 0.5", "tap HeightText", "wait 0.5");
            before = Health.Value; // the tick on engaging has come
            Do("wait 3");
            Assert.Equal(before, Health.Value);
        }

        [Fact]
        public void LevelProgressHelpers()
        {
            Do("level Game009", "wait 0.2");
            // Completing up to 4 marks Level003 done and unlocked but leaves Level004 locked and
            // not done, so the bound is exclusive and the completed count is 3.
            ClimberUtils.MadLevelSetCompletedUpTo(4);
            Assert.True(IsCompleted("Level003") && !MadLevelProfile.IsLocked("Level003"));
            Assert.True(!IsCompleted("Level004") && MadLevelProfile.IsLocked("Level004"));
            Assert.Equal(3, ClimberUtils.MadLevelCompletedGameCount());
            // After the reset Level001 is no longer completed, yet the completed game count reads
            // 1.
            ClimberUtils.MadLevelSetCompletedReset();
            Assert.False(IsCompleted("Level001"));
            Assert.Equal(1, ClimberUtils.MadLevelCompletedGameCount());
            Assert.Equal("Game010", ClimberUtils.MadLevelGetNextGameName());
            Assert.True(ClimberUtils.MadLevelHasMoreGame());
            // Each reload adds one to LevelRetryCount, so two reloads give 2; loading the next
            // level sets it back to 0.
            ClimberUtils.MadLevelReloadCurrentLevel();
            Do("wait 0.2");
            ClimberUtils.MadLevelReloadCurrentLevel();
            Do("wait 0.2");
            Assert.Equal(2, ClimberUtils.LevelRetryCount);
            ClimberUtils.MadLevelLoadNextLevel();
            Do("wait 0.2");
            Assert.Equal(0, ClimberUtils.LevelRetryCount);
            // Game010 is the last game: once it is loaded, the next name is null and no game is
            // left.
            Assert.Equal("Game010", Application.loadedLevelName);
            Assert.Null(ClimberUtils.MadLevelGetNextGameName());
            Assert.False(ClimberUtils.MadLevelHasMoreGame());
        }

        [Fact]
        public void TheMuteMaskIsSavedAndAppliedOnTheNextStart()
        {
            // A fresh prefs file starts with the master mixer on "All On 11".
            Assert.Equal("All On 11", Snapshot("MasterMixer"));
            Do("tap buttonSetting", "wait 1", "tap toggleSFX", "tap buttonResume", "wait 0.5");
            Assert.Equal("SFX Off 01", Snapshot("MasterMixer"));
            // Restart reuses the same prefs file, so the saved SFX-off state must show in the
            // mixer and in both toggles.
            Restart();
            Assert.Equal("SFX Off 01", Snapshot("MasterMixer"));
            Do("tap buttonSetting", "wait 1");
            Assert.False(Obj("toggleSFX").GetComponent<Toggle>().isOn);
            Assert.True(Obj("toggleMusic").GetComponent<Toggle>().isOn);
        }

        [Fact]
        public void AZoneSwitchPendingWhenTheClimberFallsKeepsTheGameOverMusic()
        {
            Do("level Game001 0", "wait 1", "tap buttonPause", "wait 1");
            // The toggle sequence enables the debug trigger, which the debug command below needs.
            ToggleSequence();
            Do("tap buttonResume", "wait 0.5");
            // The music zone is moved onto the climber's head, so a zone change is pending when
            // the climber dies.
            Obj("MusicZone").transform.position = Climber.headBone.transform.position;
            Do("wait 0.1", "debug " + EntryCode(), "option DieNow", "wait 0.5");
            Assert.Equal("GAME_OVER", Snapshot("MusicMixer"));
            // Three seconds later the snapshot is still GAME_OVER, so the pending zone switch did
            // not replace it.
            Do("wait 3");
            Assert.Equal("GAME_OVER", Snapshot("MusicMixer"));
        }

        [Fact]
        public void APoolGrowsWhenAllItsObjectsAreInUseAndReusesFreedOnes()
        {
            Do("level Game001", "wait 0.5");
            var pool = One<ObjectPoolManager>().GetGameObjectPoolByName(StoneDropper.OBJ_POOL_FALLING_STONE);
            int size = pool.Pool.Count;
            // One object more than the pool holds is taken, and each is activated so that it
            // counts as in use.
            var taken = Enumerable.Range(0, size + 1).Select(_ => { var g = pool.NextAutoDisableIn3Sec(); g.SetActive(true); return g; }).ToList();
            // All are distinct, so the pool made a new object instead of handing out a busy one.
            Assert.Equal(size + 1, taken.Distinct().Count());
            Do("wait 0.1");
            Assert.Equal(size + 1, pool.Pool.Count);
            // Once taken[1] is freed, it is the next object handed out.
            taken[1].SetActive(false);
            Assert.Same(taken[1], pool.NextAutoDisableIn3Sec());
        }

        [Fact]
        public void TheDebugPanelNeedsTheTriggerAndTheDaysCode()
        {
            Assert.False(SRDebug.Instance.IsTriggerEnabled);
            Assert.Equal(EntryCode(), string.Concat(SRDebug.Instance.Settings.EntryCode));
            // The codes differ from day to day, so tomorrow's code is a real wrong code below.
            Assert.NotEqual(CodeFor(DateTime.Now), CodeFor(DateTime.Now.AddDays(1)));
            // With the trigger off, even the right code is refused.
            Assert.Contains("trigger is off", Do("debug " + EntryCode()));
            SRDebug.Instance.IsTriggerEnabled = true;
            Assert.Contains("wrong code", Do("debug " + CodeFor(DateTime.Now.AddDays(1))));
            Assert.Contains("panel open", Do("debug " + EntryCode()));
        }

        [Fact]
        public void OnlyTheExactToggleSequenceEnablesTheDebugTrigger()
        {
            Do("tap buttonSetting", "wait 1");
            // Three music taps instead of four break the sequence, so the trigger stays off.
            ToggleSequence(music: 3);
            Assert.False(SRDebug.Instance.IsTriggerEnabled);
            Do("tap toggleMusic"); // a music toggle out of the sequence starts it over
            ToggleSequence();
            Assert.True(SRDebug.Instance.IsTriggerEnabled);
            // Any further SFX tap after the sequence turns the trigger off again.
            Do("tap toggleSFX");
            Assert.False(SRDebug.Instance.IsTriggerEnabled);
        }

        [Fact]
        public void AMissingLocalisationKeyShowsItself()
        {
            Assert.Equal("Climber", ClimberUtils.LocalizedString(L10NInScriptKeys.L10N_KEY_APP_TITLE));
            // An unknown key comes back as the key itself.
            Assert.Equal("NoSuchKey", ClimberUtils.LocalizedString("NoSuchKey"));
        }

        [Fact]
        public void AnAdIsShownOnceAfterTheMenuLoadsAndNotWhenAdsAreOff()
        {
            Do("level Game001", "wait 1", "tap buttonPause", "wait 1", "tap buttonBackToMenu", "wait 0.5");
            // Going back to the menu shows exactly one ad.
            Assert.Equal(1, Advertisement.HostShownCount);
            // Loading a level shows no further ad.
            Do("level Game002", "wait 1");
            Assert.Equal(1, Advertisement.HostShownCount);
            // With ads turned off on the controller, the next return to the menu adds none.
            One<NavigationController>().adsEnabled = false;
            Do("tap buttonPause", "wait 1", "tap buttonBackToMenu", "wait 0.5");
            Assert.Equal(1, Advertisement.HostShownCount);
        }

        [Fact]
        public void NoStoneDropsFromAboveTheNoDropPoint()
        {
            Do("level Game001", "wait 0.5");
            var top = Obj("NoDropPoint").transform.position;
            // The drop one unit above NoDropPoint comes first, so a Caution seen later can only
            // come from the drop one unit below.
            One<StoneDropper>().Drop(0.5f, top + Vector3.up, Quaternion.identity, null, 1f, false);
            Do("wait 0.5");
            Assert.False(Active("Caution"));
            One<StoneDropper>().Drop(0.5f, top + Vector3.down, Quaternion.identity, null, 1f, false);
            Do("wait 0.5");
            Assert.True(Active("Caution"));
        }
    }
}
