/*
 * Each test starts a fresh world with Play.World, or the menu with Play.Menu, and drives it
 * through Play.Run with taps, drags, holds, key presses and waits. It then checks the player's
 * position, health, camera angles, fog distance and CrossPlatformInputManager state. The
 * properties at the top read Host.controller on every use, so they always point at the controller
 * of the current run. Values that only last for some frames, such as the peak of a jump or the
 * fill of the hold circle, are collected by handlers added to EngineLoop.EndOfFrame and removed
 * once the commands return.
 */
using System;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

/// <summary>Walk and look, fall damage, swim and drown, and the touch controls.</summary>
public class MovementTests
{
    static FPController Me => Host.controller;
    static Vector3 At => Me.transform.position;
    static int Health => Me.player.GetHealth();
    /// <summary>
    /// Local Euler angles wrap into 0 to 360, so a tilt of minus cameraRestriction reads as 360
    /// minus cameraRestriction.
    /// </summary>
    static Vector3 Pitch => Me.camera.transform.localEulerAngles;

    /// <summary>Sets the player down at a point and lets it settle.</summary>
    static void Put(float x, float y, float z, float wait = 0.5f)
    {
        Me.transform.position = new Vector3(x, y, z);
        Play.Run("wait " + wait);
    }

    /// <summary>Runs the commands and returns the highest the player got meanwhile.</summary>
    static float Peak(params string[] lines)
    {
        var top = At.y;
        // The closure updates the captured top once per frame, so the jump's highest point is kept
        // even after the player lands.
        Action watch = () => top = Mathf.Max(top, At.y);
        EngineLoop.EndOfFrame += watch;
        Play.Run(lines);
        // Removing the handler stops it from running in frames that belong to later commands.
        EngineLoop.EndOfFrame -= watch;
        return top;
    }

    [Fact]
    public void StickWalksAlongTheViewClimbsOneBlockAndPadTurns()
    {
        Play.World();
        var start = At;
        // This pushes the stick straight forward for 1.5 s; the checks below expect a straight
        // walk that steps up one block onto the furnace.
        Play.Run("drag Stick 0 200 1.5");
        Assert.Equal(start.x, At.x, 2);
        Assert.True(At.z > 2.5f, "walked onto the furnace at z 3");
        Assert.Equal(start.y + 1, At.y, 1);
        var steps = Me.transform.Find("Footsteps").GetComponent<AudioSource>().clip;
        Assert.StartsWith("grass step", steps.name);

        Play.Run("drag TouchPad 200 0 0.5");
        var yaw = Me.transform.eulerAngles.y;
        Assert.InRange(yaw, 10, 80);
        start = At;
        Play.Run("drag Stick 0 60 1");
        var way = At - start;
        // Atan2(x, z) measures from +z toward +x, the same way as the yaw. For example, a yaw of
        // 45 means equal x and z steps. A precision of 0 compares whole degrees.
        Assert.Equal(yaw, MathF.Atan2(way.x, way.z) * Mathf.Rad2Deg, 0);

        var sounds = Me.GetComponent<AudioSource>().oneShots;
        sounds.Clear();
        Play.Run("tap JumpButton", "wait 1");
        Assert.Contains(sounds, c => c.name.EndsWith("landing"));
    }

    [Fact]
    public void StickInsideTheDeadZoneDoesNotMove()
    {
        Play.World();
        var start = At;
        Play.Run("drag Stick 0 25 1");
        Assert.Equal(start, At);
        // Past the stick's own dead zone, yet under 0.1 on each axis.
        Play.Run("drag Stick 25 25 1");
        Assert.Equal(start, At);
        // Only at 50 does the stick get past the dead zone, so 25 on one axis, or on both, leaves
        // the player in place.
        Play.Run("drag Stick 0 50 1");
        Assert.NotEqual(start, At);
    }

    [Fact]
    public void PadTiltsTheCameraNoFurtherThanCameraRestriction()
    {
        Play.World();
        Play.Run("drag TouchPad 0 2000 1");
        // A drag far longer than needed pins the tilt at the limit. The long drag back then ends
        // at the other limit.
        Assert.Equal(360 - Me.cameraRestriction, Pitch.x, 1);
        Play.Run("drag TouchPad 0 -4000 1");
        Assert.Equal(Me.cameraRestriction, Pitch.x, 1);
        // The pad tilts only the camera's pitch; turning goes to the body's yaw.
        Assert.Equal(0, Pitch.y, 1);
    }

    [Fact]
    public void JumpOnlyFromTheGround()
    {
        Play.World();
        var ground = At.y;
        var once = Peak("tap JumpButton", "wait 1") - ground;
        Assert.InRange(once, 1.1f, 2);
        // Three taps in a row reach the same height as one to within 0.1, so taps while in the air
        // add nothing.
        Assert.Equal(once, Peak("tap JumpButton", "tap JumpButton", "tap JumpButton", "wait 1") - ground, 1);
    }

    [Fact]
    public void WalkingOffTheLedgeCostsAPointPerBlockBeyondTheThreshold()
    {
        Play.World();
        Put(-5.5f, 16.9f, -0.5f);
        Play.Run("drag Stick 0 200 1", "wait 0.5");
        Assert.Equal(10.9f, At.y, 1);
        // Six blocks down, counted as 5.9 by the steps in the air: one block beyond four.
        Assert.Equal(19, Health);
    }

    [Fact]
    public void FallsUpToTheThresholdAndIntoWaterCostNothing()
    {
        Play.World();
        // A drop from 14.9 to the ground at 10.9 is four blocks, exactly the threshold, so no
        // health is lost.
        Put(0.5f, 14.9f, 0.5f, 1);
        Assert.Equal(20, Health);
        Put(5, 20.9f, -2, 1);
        Assert.Equal(20, Health);
    }

    [Fact]
    public void UnderWaterHealthDropsAfterTheDelayAndTheViewTurnsToWater()
    {
        Play.World();
        Put(5, 10.9f, -3.5f);
        // After 3.5 s in the pool no damage has been taken; two seconds more are past the delay.
        Play.Run("drag Stick 0 200 1", "wait 3.5");
        Assert.True(At.y < 9, "in the pool");
        Assert.Equal(20, Health);
        Play.Run("wait 2");
        Assert.True(Health < 20);
        Assert.True(Me.underWaterShow.underWaterMat.GetFloat("_WaterLevel") > 9);
        // Under water the fog distance is 20; on land it goes back to 100.
        Assert.Equal(20, VoxelPlay.VoxelPlayEnvironment.instance.fogDistance);
        // Set down on land, as a respawn does, the view clears.
        Put(0.5f, 10.9f, 0.5f);
        Assert.Equal(100, VoxelPlay.VoxelPlayEnvironment.instance.fogDistance);
    }

    [Fact]
    public void LeavingTheWaterStartsTheDrowningDelayAgain()
    {
        Play.World();
        Put(5, 7.9f, -2, 2.5f);
        // Looking up, the stick swims up along the view and over the edge at z 0.
        Play.Run("drag TouchPad 0 300 0.5", "drag Stick 0 400 2", "wait 1");
        Assert.Equal(10.9f, At.y, 1);
        Assert.Equal(100, VoxelPlay.VoxelPlayEnvironment.instance.fogDistance);
        Put(5, 7.9f, -2, 3.5f);
        Assert.Equal(20, Health);
        // Standing still, the head is found under water within 0.5 s.
        Play.Run("wait 3");
        Assert.True(Health < 20);
        // Out and straight back in, never standing still.
        Play.Run("drag Stick 0 400 2");
        var health = Health;
        Put(5, 7.9f, -2, 3.5f);
        // Each trip out of the water starts the delay again, so 3.5 s back in costs no health.
        Assert.Equal(health, Health);
    }

    [Fact]
    public void TapPressesHoldFillsTheCircleAndThePadSwipesAndFollowsTheFinger()
    {
        Play.Menu();
        PlayerPrefs.SetFloat("StickSize", 1);
        PlayerPrefs.SetFloat("Sensitivity", 2);
        Play.Run("tap World0", "tap PlayButton", "wait 5");

        Play.Run("tap ActionButton");
        Assert.True(CrossPlatformInputManager.GetButtonUp("Press"));
        var circle = Host.Find("ActionCircle").GetComponent<UnityEngine.UI.Image>();
        float fill = 0;
        bool longPress = false, mouseMode = false;
        // The hold circle's fill and the buttons last only a few frames, so their peaks are
        // recorded every frame.
        Action watch = () =>
        {
            fill = Mathf.Max(fill, circle.fillAmount);
            longPress |= CrossPlatformInputManager.GetButton("LongPress");
            mouseMode |= CrossPlatformInputManager.GetButton("UsingMouse");
        };
        EngineLoop.EndOfFrame += watch;
        Play.Run("hold ActionButton 0.4");
        // A 0.4 s hold is too short for a long press, and it is not reported as a tap either.
        Assert.False(longPress || CrossPlatformInputManager.GetButtonUp("Press"));
        Play.Run("hold ActionButton 1");
        Assert.True(longPress);
        Assert.Equal(1, fill);
        // Once the hold ends, the circle is empty again.
        Assert.Equal(0, circle.fillAmount);

        Play.Run("tap Stick");
        Assert.True(CrossPlatformInputManager.GetButtonUp("PressStick"));
        Play.Run("drag Stick 100 0 0.2");
        Assert.True(CrossPlatformInputManager.GetButtonUp("SwipeStick"));
        // 35 mm at the stored ratio 1, from a 100 px base: 3500 / (100 * 25.4 / dpi) px.
        Assert.Equal(3500 / (100 * 25.4f / Screen.dpi), Host.Find("StickBase").GetComponent<RectTransform>().sizeDelta.x, 0);
        Play.Run("drag TouchPad 200 0 0.2");
        Assert.True(CrossPlatformInputManager.GetButtonUp("Swipe"));
        Assert.InRange(Me.transform.eulerAngles.y, 30, 90);
        Assert.Equal(new Vector3(600, 270, 0), CrossPlatformInputManager.mousePosition);
        Assert.False(mouseMode);

        // Without the crosshair the pointer follows the finger; a very fast drag is mouse mode.
        Play.Run("key Escape", "tap CrosshairToggle", "key Escape", "drag TouchPad 1500 0 0.03");
        EngineLoop.EndOfFrame -= watch;
        Assert.True(mouseMode);
        Assert.Equal(new Vector3(900 + 1500, 270, 0), CrossPlatformInputManager.mousePosition);
    }
}
