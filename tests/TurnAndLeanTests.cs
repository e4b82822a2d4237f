/*
 * Checks turnAndLean on a bike, which has playerScript, BikeSettings and sounds, and on a car,
 * which has carBehavior. Between frames of 1/60 s the objects move sideways, and the tests read
 * back rotation, screech volume, engine pitch and the printed clip log. Sideways speed sets a
 * target yaw and roll. The bike eases toward it, while a car with smoothing 0 takes it at once.
 * Restart, the wheelie calls, the screech clip setters and the frozen or dead flags change this
 * path. Each test runs one still frame before the movement it measures.
 */
using UnityEngine;
using Xunit;

public class TurnAndLeanTests : Scene
{
    [Fact]
    public void TurnsAndLeansFromSidewaysSpeed()
    {
        var bike = Bike();
        var car = Car();
        // With smoothing 0 the car reaches its target turn and lean in the same frame.
        car.smoothing = 0f;
        Frames(1, 0f, bike, car);
        Frames(1, 0.5f, bike, car);

        // 0.5 in 1/60 s: a target turn of -50 x (strength / 100), eased by 1/60 x 10 on the bike.
        Assert.Equal(-50f, car.transform.eulerAngles.y, 3);
        Assert.Equal(-50f, car.transform.eulerAngles.z, 3);
        // BikeSettings turnStrength 60 and leanStrength 80 give targets of -30 and -40, and one
        // eased frame moves 1/6 of the way: -5 and about -6.667.
        Assert.Equal(-30f / 6f, bike.transform.eulerAngles.y, 3);
        Assert.Equal(-40f / 6f, bike.transform.eulerAngles.z, 3);
    }

    [Fact]
    public void FirstFrameAfterRestartSnapsAndTinyAnglesSnapToZeroOnTheBikeOnly()
    {
        var bike = Bike();
        var car = Car();
        Frames(1, 0f, bike, car);
        // The first frame after Restart puts the bike in its rest pose instead of turning it, so
        // the 0.5 move leaves the bike's yaw at 0 while the car turns.
        bike.Restart();
        Frames(1, 0.5f, bike, car);
        Assert.Equal(0f, bike.transform.eulerAngles.y);
        Assert.NotEqual(0f, car.transform.eulerAngles.y);

        // Sixty still frames ease the car back toward 0 without reaching it, while the bike's
        // small remaining angles are snapped to exactly 0.
        Frames(60, 0f, bike, car);
        Assert.Equal(0f, bike.transform.eulerAngles.y);
        Assert.Equal(0f, bike.transform.eulerAngles.z);
        Assert.NotEqual(0f, car.transform.eulerAngles.y);
    }

    [Fact]
    public void EasesPitchTowardTarget()
    {
        var bike = Bike();
        Frames(1, 0f, bike);
        bike.SetTargetPitch(12f);
        Frames(1, 0f, bike);
        // Pitch eases by target x dt / 20 per frame: 12 x (1/60) / 20 = 0.01 degrees.
        Assert.Equal(12f * Frame60 / 20f, bike.transform.eulerAngles.x, 5);
    }

    [Fact]
    public void ScreechPlaysOnceAboveThresholdAndSwapsClip()
    {
        var bike = Bike();
        Frames(1, 0f, bike);
        // Two frames at 0.2 units cross the screech threshold and set volume 0.7; the following
        // still frame drops the volume to 0.
        Frames(2, 0.2f, bike);
        Assert.Equal(0.7f, bike.screechSoundObject.volume, 3);
        Frames(1, 0f, bike);
        Assert.Equal(0f, bike.screechSoundObject.volume);
        // Each crossing prints one play line, using the clip chosen by the most recent
        // Set...ScreechSound call. A still frame between crossings lets the next crossing play
        // again.
        bike.SetWitchScreechSound();
        Frames(1, 0.2f, bike);
        bike.SetNormalScreechSound();
        Frames(1, 0f, bike);
        Frames(1, 0.2f, bike);
        Assert.Equal("Screech plays screech\nScreech plays witch\nScreech plays screech\n", output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void EnginePitchDropsWithSpeedUntilAWheelie()
    {
        var bike = Bike();
        Frames(1, 0f, bike);
        Frames(1, 0.2f, bike);
        // At 0.2 units per frame, both engine loops get pitch 0.94.
        Assert.Equal(0.94f, bike.loopingSoundObject.pitch, 3);
        Assert.Equal(0.94f, bike.loopingSoundObject2.pitch, 3);
        // While a wheelie lasts, the pitch stays at 0.94 even at 0.5 per frame; after WheelieOff
        // the same speed gives 0.85.
        bike.OnWheelie();
        Frames(1, 0.5f, bike);
        Assert.Equal(0.94f, bike.loopingSoundObject.pitch, 3);
        bike.WheelieOff();
        Frames(1, 0.5f, bike);
        Assert.Equal(0.85f, bike.loopingSoundObject2.pitch, 3);
    }

    [Fact]
    public void PitchShiftTurnsOnTwelveSecondsAfterStartUnlessAWheelieCameFirst()
    {
        var bike = Bike();
        var car = Car();
        Frames(1, 0f, bike, car);
        bike.enablePitchShift = false;
        car.OnWheelie();
        // 11.9 s then 0.2 s crosses twelve seconds after start. The bike's pitch shift then turns
        // back on, while the car, whose OnWheelie came first, stays off.
        Engine.Frame(11.9f);
        Assert.False(bike.enablePitchShift);
        Engine.Frame(0.2f);
        Assert.True(bike.enablePitchShift);
        Assert.False(car.enablePitchShift);
    }

    [Fact]
    public void RestartTakesRestPoseAndBikeSettings()
    {
        var bike = Bike();
        Frames(1, 0f, bike);
        bike.transform.eulerAngles = new Vector3(0f, 90f, 0f);
        // Restart copies this turnStrength of 120 onto the bike and sets the screech clip back to
        // the normal one.
        BikeSettings.GetBikeSettings().turnStrength = 120f;
        bike.SetWitchScreechSound();
        bike.Restart();
        Assert.Equal(120f, bike.turnStrength);
        Assert.Equal("screech", bike.screechSoundObject.clip.name);
        Frames(1, 0f, bike);
        Frames(1, 0.5f, bike);
        // Turn is -50 x 120 / 100 = -60, and one eased frame moves 1/6 of that, -10, from the rest
        // yaw of 90, giving 80.
        Assert.Equal(90f - 60f / 6f, bike.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void RestartWithoutBikeSettingsSkipsTheRest()
    {
        var bike = Bike(withSettings: false);
        bike.turnStrength = 40f;
        Frames(1, 0f, bike);
        bike.SetWitchScreechSound();
        // Without BikeSettings, Restart keeps turnStrength 40 and the witch clip.
        bike.Restart();
        Assert.Equal(40f, bike.turnStrength);
        Assert.Equal("witch", bike.screechSoundObject.clip.name);
    }

    [Fact]
    public void NothingMovesWhileFrozenDeadNailDeadOrWrecked()
    {
        var bike = Bike();
        var car = Car();
        Frames(1, 0f, bike, car);
        var player = bike.GetComponent<playerScript>();
        var carAI = car.GetComponent<carBehavior>();
        System.Action[] stops = {
            () => GlobalState.GetInstance().frozen = true,
            () => player.isAlive = false,
            () => player.nailDeath = true,
        };
        // Each stop is applied alone and undone after its frame, so each check sees only one
        // condition.
        foreach (var stop in stops)
        {
            stop();
            Frames(1, 0.5f, bike);
            Assert.Equal(0f, bike.transform.eulerAngles.y);
            GlobalState.GetInstance().frozen = false;
            player.isAlive = true;
            player.nailDeath = false;
        }
        // The car stops through its own carBehavior.isAlive flag, not through playerScript.
        carAI.isAlive = false;
        Frames(1, 0.5f, car);
        Assert.Equal(0f, car.transform.eulerAngles.y);
    }
}
