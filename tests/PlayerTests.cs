/*
 * Checks the player's controls: crouching on LeftControl, footstep sounds and their pacing, E on a
 * doll or on another interactable, and quitting. Each test builds its own level, acts through
 * level.Do or Input.SetAxis, then reads the player's scale, the cursor, the FirstPersonController
 * and the printed lines.
 */
using StarterAssets;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    readonly Level level = Level.Build();

    [Fact]
    public void LeftControlTogglesCrouch()
    {
        level.Do("press LeftControl");
        // Crouching scales only the height, to 0.3, and a second press restores it to 1.
        Assert.Equal(0.3f, level.Player.transform.localScale.y);
        level.Do("press LeftControl");
        Assert.Equal(1f, level.Player.transform.localScale.y);
    }

    [Fact]
    public void StepsSoundPastTheDeadZoneAtMostEveryHalfSecond()
    {
        // A vertical axis of 0.1 stays inside the dead zone for a full second. Full sideways input
        // then plays a first step within 0.46 s and a second by 0.56 s, about half a second apart.
        Input.SetAxis("Vertical", 0.1f);
        Engine.Run(1);
        Assert.Equal(0, Play.Count("[sound] Player plays Step"));
        Input.SetAxis("Horizontal", -1);
        Engine.Run(0.46f);
        Assert.Equal(1, Play.Count("[sound] Player plays Step"));
        Engine.Run(0.1f);
        Assert.Equal(2, Play.Count("[sound] Player plays Step"));
    }

    [Fact]
    public void WithoutStepClipsWalkingWarns()
    {
        level.Player.GetComponent<PlayerFootsteps>().footstepSounds = new AudioClip[0];
        level.Do("walk 0 2");
        Assert.Contains("[warning] No footstep sounds assigned.", Engine.Lines);
    }

    [Fact]
    public void EOnADollOpensItsRiddle()
    {
        Play.Ask(level, Level.StandingDolls()[0]);
        Assert.Contains("[screen] shown DialogueCanvas", Engine.Lines);
        Assert.False(level.Player.GetComponent<FirstPersonController>().enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void EOnAnInteractColliderWithoutAScriptDoesNothing()
    {
        GameObject crate = new GameObject("Crate") { tag = "Interact" };
        crate.transform.position = new Vector3(0, 0, 2);
        crate.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
        // Layer 2 is Ignore Raycast, which the default raycast mask leaves out, so the wide
        // trigger zone does not block an aim at the crate two units ahead.
        GameObject zone = new GameObject("CrateZone") { tag = "InteractionRaycast", layer = 2 };
        BoxCollider zoneBox = zone.AddComponent<BoxCollider>();
        zoneBox.size = new Vector3(6, 6, 6);
        zoneBox.isTrigger = true;
        level.Do("press E");
        Assert.Contains("[screen] shown InteractPopUp", Engine.Lines);
        Assert.DoesNotContain(Engine.Lines, line => line.StartsWith("[error]"));
    }

    [Fact]
    public void QuitQuitsTheApplication()
    {
        // level.Do gives false for quit, and the quit is printed.
        Assert.False(level.Do("quit"));
        Assert.Contains("[app] quit", Engine.Lines);
    }
}
