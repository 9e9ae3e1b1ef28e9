/*
 * Checks the dolls: where DollController places them, how MoveDoll shifts them between spawn
 * points, what right and wrong riddle answers do, and when the door lets the player out. Each test
 * builds its own level. Most act through Play and level.Do as a player would (walking, aiming,
 * pressing E, clicking answer buttons), then read fields of the dolls controller, the Tinker and
 * the player, or the printed lines. Play.Button chooses a button by comparing its text with the
 * first answer listed for the doll's riddle.
 */
using System.Collections.Generic;
using System.Linq;
using StarterAssets;
using UnityEngine;
using Xunit;

public class DollTests
{
    readonly Level level = Level.Build();

    [Fact]
    public void EachDollStandsOnItsOwnSpawnPoint()
    {
        Vector3[] places = Level.StandingDolls().Select(doll => doll.transform.position).ToArray();
        Assert.Equal(3, places.Distinct().Count());
        // Every doll sits at x and z of plus or minus 6, on the corners of a square around the
        // origin.
        Assert.All(places, place => Assert.True(Mathf.Abs(place.x) == 6 && Mathf.Abs(place.z) == 6));
        Assert.Equal(3, level.Dolls.numberOfCodesNeeded);
    }

    [Fact]
    public void WithFewerSpawnPointsThanDollsEachPointGetsOne()
    {
        // Two spawn points, at the origin and at (3, 0, 0), face three requested dolls, and the
        // test expects exactly two clones and no error line.
        GameObject prefab = new GameObject("Doll") { tag = "Interact" };
        Engine.ToPrefab(prefab);
        List<Transform> points = new List<Transform> { new GameObject("A").transform, new GameObject("B").transform };
        points[1].position = new Vector3(3, 0, 0);
        Level.Add<DollController>(new GameObject("Dolls"), ("numberOfDollsToSpawn", 3), ("dollPrefabs", new[] { prefab, prefab, prefab }), ("possibleSpawnLocations", points));
        Engine.Step();
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Interact").Count(o => o.name == "Doll(Clone)"));
        Assert.DoesNotContain(Engine.Lines, line => line.StartsWith("[error]"));
    }

    [Fact]
    public void AMovedDollTakesAFreePointAndFreesItsOwn()
    {
        // These assertions hold when one spawn point is left free: dolls[0] takes it and frees its
        // own, which is then the only free point for dolls[1], and all three dolls still stand
        // apart.
        GameObject[] dolls = Level.StandingDolls();
        Vector3 first = dolls[0].transform.position;
        level.Dolls.MoveDoll(dolls[0].transform);
        level.Dolls.MoveDoll(dolls[1].transform);
        Assert.Equal(first, dolls[1].transform.position);
        Assert.Equal(3, dolls.Select(doll => doll.transform.position).Distinct().Count());

        // An object that is not a doll still takes the last free point. dolls[2] then finds none,
        // stays where it was, and one warning is logged.
        level.Dolls.MoveDoll(new GameObject("Stray").transform);
        Vector3 last = dolls[2].transform.position;
        level.Dolls.MoveDoll(dolls[2].transform);
        Assert.Equal(last, dolls[2].transform.position);
        Assert.Equal(1, Play.Count("[warning] No unoccupied spawn points available."));
    }

    [Fact]
    public void TheRightAnswerCountsTheCodeAndTakesTheDoll()
    {
        GameObject doll = Level.StandingDolls()[0];
        Play.Ask(level, doll);
        string[] shown = level.AnswerButtons.Select(button => button.GetComponent<TMPro.TextMeshProUGUI>().text).ToArray();
        // The buttons must show every answer of the doll's riddle, in any order.
        Assert.Equal(Play.Answers(doll).OrderBy(a => a), shown.OrderBy(a => a));
        level.Do("click " + Play.Button(level, doll, true));
        // A destroyed object compares equal to null under Unity's rule, so this checks that the
        // doll was taken.
        Assert.True(doll == null);
        Assert.Equal(1, level.Dolls.codesCollected);
        Assert.True(level.Player.GetComponent<FirstPersonController>().enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Contains("[screen] CodesFound: Codes found 1 / 3", Engine.Lines);
        Assert.Contains("[screen] hidden DialogueCanvas", Engine.Lines);
        // The codes count stays on screen for a while and must be hidden two seconds later.
        level.Do("wait 2");
        Assert.Contains("[screen] hidden CodesFound", Engine.Lines);
    }

    [Fact]
    public void AWrongAnswerMovesTheDollAndSendsTheTinker()
    {
        GameObject doll = Level.StandingDolls()[0];
        Vector3 was = doll.transform.position;
        Play.Ask(level, doll);
        level.Do("click " + Play.Button(level, doll, false));
        Assert.Equal(0, level.Dolls.codesCollected);
        Assert.NotEqual(was, doll.transform.position);
        TinkersController tinker = level.Tinker.GetComponent<TinkersController>();
        // The Tinker is sent after a target other than the player.
        Assert.True(tinker.bTargetLocked);
        Assert.False(tinker.bIsHuntingPlayer);
    }

    [Fact]
    public void AskedAgainOnlyTheAnswerNowShownRuns()
    {
        GameObject doll = Level.StandingDolls()[0];
        // Ten opens in a row must leave one working set of answer buttons: one right click counts
        // one code and sends no Tinker.
        for (int i = 0; i < 10; i++)
        {
            doll.GetComponent<DialogueController>().Interact();
        }
        level.Do("click " + Play.Button(level, doll, true));
        Assert.Equal(1, level.Dolls.codesCollected);
        Assert.False(level.Tinker.GetComponent<TinkersController>().bTargetLocked);
    }

    [Fact]
    public void TheDoorLetsThePlayerOutOnlyWithEveryCode()
    {
        level.Do("walk 0 10");
        Assert.Contains("[screen] DoorPrompt: Codes needed: 0 / 3", Engine.Lines);
        // Two presses without the codes must log Find more dolls only once.
        level.Do("press E");
        level.Do("press E");
        Assert.Equal(1, Play.Count("[log] Find more dolls"));
        // Each DollLaughed call counts one code, and the third opens the way. Nothing loads until
        // the player presses E at the door.
        level.Dolls.DollLaughed();
        level.Dolls.DollLaughed();
        Assert.False(level.Dolls.canEscape);
        level.Dolls.DollLaughed();
        Assert.True(level.Dolls.canEscape);
        Assert.Null(Engine.SceneLoaded);

        // Walking away hides the prompt. Coming back with all codes shows the escape text, and
        // pressing E then loads Main Menu.
        level.Do("walk 0 0");
        Assert.Contains("[screen] hidden DoorPrompt", Engine.Lines);
        level.Do("walk 0 10");
        Assert.Contains("[screen] DoorPrompt: Press E to Escape", Engine.Lines);
        level.Do("press E");
        Assert.Equal("Main Menu", Engine.SceneLoaded);
    }
}
