using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in runs one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the tests do as a player would, and read as the player would see and hear it.
/// </summary>
static class Play
{
    public static int Count(string text) => Engine.Lines.Count(line => line.Contains(text));

    public static string[] Answers(GameObject doll) => Level.Riddles[doll.name[4] - '1'].Skip(1).ToArray();

    /// <summary>
    /// Walks up to the doll, aims at it and presses E.
    /// </summary>
    public static void Ask(Level level, GameObject doll)
    {
        Vector3 at = doll.transform.position;
        level.Do(string.Format(CultureInfo.InvariantCulture, "walk {0} {1}", at.x * 0.7f, at.z * 0.7f));
        level.Do(string.Format(CultureInfo.InvariantCulture, "look {0} {1}", at.x, at.z));
        level.Do("press E");
    }

    /// <summary>
    /// The number of the button that shows the doll's right answer, or else a wrong one.
    /// </summary>
    public static int Button(Level level, GameObject doll, bool right)
    {
        string answer = Answers(doll)[0];
        return 1 + System.Array.FindIndex(level.AnswerButtons, button => (button.GetComponent<TextMeshProUGUI>().text == answer) == right);
    }
}
