/*
 * Checks the Tinker's patrol, sight, hunt, lock, jump scare and music, the monkey's cry and the
 * ambient noise. Each test drives a level through Engine.Step and Engine.Run, then reads component
 * fields and the lines printed to Engine.Lines. xUnit creates a new instance for each test, so
 * every test starts from its own Level.Build, while the Engine is driven through static calls.
 * Several tests move the player far off or set the Tinker's VisionDistance to 0, so that sight
 * does not start a hunt while timings are measured.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CreatureTests
{
    readonly Level level = Level.Build();
    readonly TinkersController tinker;
    readonly NavMeshAgent agent;

    public CreatureTests()
    {
        tinker = level.Tinker.GetComponent<TinkersController>();
        agent = level.Tinker.GetComponent<NavMeshAgent>();
    }

    [Fact]
    public void TheTinkerIdlesThenPatrolsToANewPointEachTime()
    {
        // The player is moved far off, so the patrol is measured without a hunt.
        level.Player.transform.position = new Vector3(100, 1, 100);
        tinker.PatrolSpeed = 20;
        // After 1.9 seconds the Tinker must still be idle with no path.
        Engine.Run(1.9f);
        Assert.Equal(0, agent.remainingDistance);
        float longestStop = 0, stop = 0;
        for (int i = 0; i < 2000; i++)
        {
            Engine.Step();
            // stop adds up the time of consecutive steps with no distance left, and any step in
            // motion resets it to zero. remainingDistance is 0 both on arrival and with no path.
            stop = agent.remainingDistance == 0 ? stop + Engine.StepTime : 0;
            longestStop = System.Math.Max(longestStop, stop);
        }
        // At speed 20 each walk is short, so the longest still run measures the idle pause between
        // patrol legs.
        Assert.InRange(longestStop, 1.9f, 2.5f);
        // The patrol must run at the PatrolSpeed set above, not at a hunt speed.
        Assert.Equal(20, agent.speed);
        Assert.True(Play.Count("[sound] TinkerLeftFoot plays") > 5 && Play.Count("[sound] TinkerRightFoot plays") > 5);
    }

    [Fact]
    public void TheTinkerHuntsThePlayerItSeesWithNothingInBetween()
    {
        level.Player.transform.position = new Vector3(12, 1, 19);
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(12, 0, 16);
        // At unit scale the wall's box spans x 10 to 14, y -2 to 2 and z 15.75 to 16.25, across
        // the way to the player at z 19.
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.5f);
        Engine.Step();
        Assert.False(tinker.bTargetLocked);
        // With the wall inactive the line is clear, and one step must be enough to lock on, switch
        // to HuntSpeed and scream.
        wall.SetActive(false);
        Engine.Step();
        Assert.True(tinker.bIsHuntingPlayer && tinker.bTargetLocked);
        Assert.Equal(tinker.HuntSpeed, agent.speed);
        Assert.Contains("[sound] Tinker plays TinkerScream", Engine.Lines);
    }

    [Fact]
    public void TouchingTheTinkerEndsInTheJumpScare()
    {
        // A player hunt whose lock ran out before the Tinker came near is over.
        HuntUnseen(level.Player);
        // The player passes (12, 1, 6) and then waits at the origin, a second each, and the Tinker
        // must stay active. Only standing half a unit toward -z and one unit above it ends in the
        // jump scare within 0.1 s.
        level.Player.transform.position = new Vector3(12, 1, 6);
        Engine.Run(1);
        level.Player.transform.position = Vector3.zero;
        Engine.Run(1);
        Assert.True(level.Tinker.activeSelf);
        level.Player.transform.position = level.Tinker.transform.position + new Vector3(0, 1, -0.5f);
        Engine.Run(0.1f);
        Assert.False(level.Tinker.activeSelf);
        Assert.Contains("[screen] shown JumpScareImage", Engine.Lines);
    }

    [Fact]
    public void ReachingAnotherTargetTheTinkerGoesIdle()
    {
        // A plain object with no collider serves as a non-player target. Within two seconds the
        // Tinker must reach it, stop with no distance left and drop the lock, and two seconds
        // later it must be back at PatrolSpeed.
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(12, 0, 6);
        tinker.StartHunt(target);
        Engine.Run(2);
        Assert.True(level.Tinker.activeSelf);
        Assert.False(tinker.bTargetLocked);
        Assert.Equal(0, agent.remainingDistance);
        Engine.Run(2);
        Assert.Equal(tinker.PatrolSpeed, agent.speed);
    }

    /// <summary>
    /// A hunt the Tinker can't see, with its target far away.
    /// </summary>
    void HuntUnseen(GameObject target)
    {
        // With VisionDistance 0 the Tinker cannot see, so sight plays no part in the lock.
        tinker.VisionDistance = 0;
        tinker.TargetLockTime = 1;
        target.transform.position = new Vector3(-100, 1, -100);
        tinker.StartHunt(target);
    }

    [Fact]
    public void TheLockHoldsThePlayerForTargetLockTimeAndOthersFor15Seconds()
    {
        // The player lock follows the TargetLockTime of 1 that HuntUnseen sets: held at 0.9 s,
        // gone at 1.1 s. Another target keeps the lock for 15 s despite that setting: held at 14.9
        // s, gone at 15.1 s.
        HuntUnseen(level.Player);
        Engine.Run(0.9f);
        Assert.True(tinker.bTargetLocked);
        Engine.Run(0.2f);
        Assert.False(tinker.bTargetLocked);
        HuntUnseen(new GameObject("Target"));
        Engine.Run(14.9f);
        Assert.True(tinker.bTargetLocked);
        Engine.Run(0.2f);
        Assert.False(tinker.bTargetLocked);
    }

    [Fact]
    public void HuntingMusicPlaysWhileLockedThenFadesOut()
    {
        AudioSource music = Object.FindFirstObjectByType<HuntingMusicController>().audioSource;
        HuntUnseen(level.Player);
        Engine.Step();
        Assert.True(music.isPlaying);
        // Four seconds after the one-second lock ends, the volume must be near half. Four seconds
        // later the music must have stopped, with its volume back at 1.
        Engine.Run(1 + 4);
        Assert.InRange(music.volume, 0.47f, 0.53f);
        Engine.Run(4);
        Assert.False(music.isPlaying);
        Assert.Equal(1, music.volume);
    }

    [Fact]
    public void TheMonkeyTouchedCriesOnceAndSendsTheTinker()
    {
        NavMeshAgent monkey = level.Monkey.GetComponent<NavMeshAgent>();
        // Touch puts the player one unit above the monkey for a step and then back at the origin
        // for a step, so contact starts and then ends.
        void Touch()
        {
            level.Player.transform.position = level.Monkey.transform.position + new Vector3(0, 1, 0);
            Engine.Step();
            level.Player.transform.position = Vector3.zero;
            Engine.Step();
        }
        Touch();
        Assert.True(tinker.bTargetLocked && !tinker.bIsHuntingPlayer);
        // Clearing the lock by hand shows whether a second touch sends the Tinker again. It must
        // not, and the screech must play only once.
        tinker.bTargetLocked = false;
        Touch();
        Assert.False(tinker.bTargetLocked);
        Assert.Equal(1, Play.Count("[sound] MonkeyModel plays MonkeyScreech"));
        // The monkey stands still after its cry and must walk at 0.45 again within 4.2 seconds.
        Assert.Equal(0, monkey.speed);
        Engine.Run(4.2f);
        Assert.Equal(0.45f, monkey.speed);
    }

    [Fact]
    public void AmbientNoisePlaysEveryThreeToEightSeconds()
    {
        // Waits drawn from 3 to 8 seconds fit these counts: nothing by 2.9 s, a first play by 8.1
        // s, and a second only if both waits are short.
        Engine.Run(2.9f);
        Assert.Equal(0, Play.Count("[sound] Ambience plays"));
        Engine.Run(5.2f);
        Assert.InRange(Play.Count("[sound] Ambience plays"), 1, 2);
    }
}
