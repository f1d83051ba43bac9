/*
 * Drives the game's scenes through Program.Play, one input line at a time, and checks three
 * things: the status line that Program.Play returns, the "sound" lines written to the console, and
 * the fields of the scene objects. For each test, the constructor sends console output to a fresh
 * writer and registers the scenes. A test then loads a scene with Engine.Load, or through
 * StartRound, and feeds it timed lines. Only and PlayerAlone deactivate objects so that one
 * behaviour can be checked alone. Heard and Sounds work as a pair: Heard gives an offset, and
 * Sounds counts only the sounds played after it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's stand-in keeps its state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test builds its scene as the program does and plays it with the program's input lines.</summary>
public class GameTests {
    /// <summary>
    /// Collects all console output for one test; Sounds splits it into lines and Heard reads its
    /// length.
    /// </summary>
    private readonly StringWriter m_output = new StringWriter();

    /// <summary>
    /// xUnit creates a new instance for every test, so each test starts with an empty capture and
    /// re-registered scenes.
    /// </summary>
    public GameTests() {
        Console.SetOut(m_output);
        Scenes.Register();
    }

    /// <summary>
    /// ToArray makes every line run through Program.Play before Last picks the final status;
    /// without it, Last over the Select could skip the earlier lines. An empty call throws from
    /// Last.
    /// </summary>
    private static string Play(params string[] lines) => lines.Select(Program.Play).ToArray().Last();

    /// <summary>The sounds played since the output was this long.</summary>
    private int Sounds(string name, int since = 0) =>
        m_output.ToString().Substring(since).Split('\n').Count(l => l.StartsWith("sound " + name));

    /// <summary>
    /// Length of the captured text so far; pass it as since to Sounds so that only later sounds are
    /// counted.
    /// </summary>
    private int Heard => m_output.GetStringBuilder().Length;

    /// <summary>Loads the round for the team and plays, by default past the fly-over and count-in.</summary>
    private static GameManager StartRound(int team, string first = "9.1") {
        // The menu test shows that choosing a team leaves it under this key, so setting it here
        // stands in for the menu.
        PlayerPrefs.SetInt("Team", team);
        Engine.Load("Gameplay");
        // The default "9.1" matches the round test: the count-in sound has played by 2.5 + 2.6 =
        // 5.1, and by 5.1 + 4 = 9.1 the clock reads 01:59.
        Play(first);
        return GameManager.singleton;
    }

    /// <summary>Takes all demons but these out of play.</summary>
    private static void Only(GameManager manager, params Demon[] keep) {
        // Keep lists the demons to leave active; with no arguments, as in the goal test, every
        // demon on both teams is deactivated.
        foreach (Demon d in manager.m_satanTeam.m_teamMembers.Concat(manager.m_cthulhuTeam.m_teamMembers))
            d.gameObject.SetActive(keep.Contains(d));
    }

    /// <summary>Takes the goat and all demons but the player's out of play.</summary>
    private static Demon PlayerAlone(GameManager manager) {
        Only(manager, Demon.ActiveDemon);
        // The goat is also hidden so that it cannot collide with the lone demon.
        manager.m_goat.SetActive(false);
        return Demon.ActiveDemon;
    }

    /// <summary>
    /// The check is a strict distance bound (0.05 by default), and the failure message shows both
    /// vectors.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual, float within = 0.05f) =>
        Assert.True(Vector3.Distance(expected, actual) < within, $"expected {expected}, got {actual}");

    [Fact]
    public void Splash_loads_the_menu_after_two_seconds_and_a_key_does_not_skip_it() {
        Engine.Load("Splash");
        // After 1.9 seconds, even with Boost pressed, the splash is still showing; 0.2 seconds
        // more takes the total to 2.1 and brings up the menu.
        Assert.Contains(" Splash |", Play("1.9 Boost"));
        Assert.Contains(" Menu | Title |", Play("0.2"));
    }

    [Fact]
    public void Menu_switches_teams_with_wrapping_slides_the_panels_and_loads_the_round() {
        Engine.Load("Menu");
        Assert.Contains(" Menu | Title |", Play("0.1"));
        Assert.Contains("| TeamSelect Cthulhu Satan |", Play("0.1 Space"));
        Assert.Equal(1, Sounds("choose-team"));
        Menu menu = Object.FindObjectOfType<Menu>();

        // A first Next press 0.5 seconds after Space moves the team from 0 to 1; the panels are
        // checked mid-slide after 0.5 seconds and again after a further 0.5.
        Play("0.5", "0.1 Next");
        Assert.Equal(1, menu.m_team);
        Assert.Contains("| TeamSelect Satan Cthulhu |", Play("0.5"));
        Assert.True(menu.m_satanTeam.localPosition.x > 140f && menu.m_cthulhuTeam.localPosition.x < -140f);
        Play("0.5");
        Assert.True(menu.m_satanTeam.localPosition.x < 15f);
        // Each input flips the team between 0 and 1, so Next and Prev wrap; a horizontal axis of
        // ±0.6 acts like Next or Prev. The "1" line between inputs lets each slide finish.
        foreach ((string input, int team) in new[] { ("Next", 0), ("Prev", 1), ("Horizontal=0.6", 0), ("Horizontal=-0.6", 1) }) {
            Play("0.1 " + input, "1");
            Assert.Equal(team, menu.m_team);
        }

        Assert.Contains(" Menu | Title |", Play("0.1 Cancel"));
        // A Space 0.1 seconds after Cancel leaves the title up; one sent 0.5 seconds later opens
        // team select.
        Assert.Contains(" Menu | Title |", Play("0.1 Space"));
        Assert.Contains("| TeamSelect ", Play("0.4", "0.1 Space"));
        // Boost after 0.5 seconds shows Loading; 0.02 seconds more reaches Gameplay with team 1
        // saved.
        Assert.Contains("| Loading |", Play("0.5", "0.02 Boost"));
        Assert.Contains(" Gameplay |", Play("0.02"));
        Assert.Equal(1, PlayerPrefs.GetInt("Team"));
    }

    [Theory]
    [InlineData("3v2", "Satan Wins!", "3 to 2", "satan-wins")]
    [InlineData("2v3", "Cthulhu Wins!", "3 to 2", "cthulhu-wins")]
    [InlineData("1v1", "It's a draw!", "1 all!", "draw")]
    public void Victory_shows_the_result_and_takes_a_key_only_after_two_seconds(string score, string winner, string result, string clip) {
        // The "3v2" form is the one the round writes at its end, as the round test checks.
        PlayerPrefs.SetString("Score", score);
        Engine.Load("Victory");
        // Space at 1.9 seconds is ignored and the result stays up; the winner and score texts and
        // the matching clip are checked.
        Assert.Contains($" Victory | Winner \"{winner}\" Score \"{result}\" |", Play("1.9 Space"));
        Assert.Equal(1, Sounds(clip));
        Assert.Contains(" Menu |", Play("0.2", "0.02 Space"));
    }

    [Fact]
    public void A_round_flies_over_counts_in_plays_two_minutes_and_shows_the_score() {
        // At 2.5 seconds the camera is still in the fly-over, near (0, 10, 30) and facing the
        // origin, and the demons ignore Vertical=1.
        GameManager manager = StartRound(0, "2.5 Vertical=1");
        Near(new Vector3(0f, 10f, 30f), Camera.main.transform.position, 0.5f);
        Assert.True(Vector3.Dot(Camera.main.transform.forward, Vector3.Normalize(Vector3.zero - Camera.main.transform.position)) > 0.999f);
        Assert.All(manager.m_satanTeam.m_teamMembers, d => Near(Vector3.zero, d.GetComponent<Rigidbody>().velocity));

        // At 5.1 seconds the count-in has played, the goat has not appeared yet, and the camera
        // sits 5 behind and 4 above the player.
        Play("2.6");
        Assert.Equal(1, Sounds("count-in"));
        Assert.Null(GameObject.FindGameObjectWithTag("Goat"));
        Transform player = Demon.ActiveDemon.transform;
        Near(player.position - player.forward * 5f + Vector3.up * 4f, Camera.main.transform.position);

        // At 9.1 seconds the clock shows 01:59, the score shows red and blue zeros, and the goat
        // appears at (0, 5.5, 0).
        Assert.Contains("| Time \"01:59\" Score \"<color=red>0</color> <color=white>/</color> <color=blue>0</color>\" |", Play("4"));
        Assert.Equal(1, Sounds("goat1"));
        Near(new Vector3(0f, 5.5f, 0f), manager.m_goat.transform.position);

        // 120 seconds later the clock reads 00:00, and after 3.1 seconds more the Victory scene
        // loads with the final score saved.
        Assert.Contains(" Gameplay | Time \"00:00\"", Play("120"));
        Assert.Contains(" Victory | Winner ", Play("3.1"));
        Assert.Equal(manager.m_satanTeam.Score + "v" + manager.m_cthulhuTeam.Score, PlayerPrefs.GetString("Score"));
        Assert.True(Sounds("satan-squeak") > 0 && Sounds("cthulhu-squeak") > 0);
    }

    [Fact]
    public void Pause_stops_the_clock_and_the_demons_until_resumed_and_quit_goes_to_the_menu() {
        GameManager manager = StartRound(0);
        // Quit does nothing while the pause panel is hidden.
        Assert.Contains(" Gameplay |", Play("click Quit"));
        Assert.Contains("\" PausePanel Resume Quit |", Play("0.02 Pause"));
        float clock = manager.m_timeRemainingSeconds;
        int heard = Heard;
        // While paused, 3 seconds of drive and boost input move neither the clock nor the sound
        // log.
        Play("3 Vertical=1 Boost");
        Assert.Equal(clock, manager.m_timeRemainingSeconds);
        Assert.Equal(0, Sounds("boost", heard));

        Assert.DoesNotContain("PausePanel", Play("click Resume"));
        Play("0.1");
        Assert.True(manager.m_timeRemainingSeconds < clock);
        // Pausing again and clicking Quit goes back to the menu.
        Assert.Contains(" Menu |", Play("0.02 Pause", "click Quit"));
    }

    [Fact]
    public void Teams_get_their_models_and_the_chosen_team_switches_demons_both_ways() {
        // Team 1 makes Cthulhu the player's team, so no Satan demon is controlled.
        GameManager manager = StartRound(1, "0.02");
        TeamManager satan = manager.m_satanTeam, cthulhu = manager.m_cthulhuTeam;
        foreach (TeamManager team in new[] { satan, cthulhu }) {
            Assert.All(team.m_teamMembers, d => {
                Assert.Equal(team.m_teamID, d.m_teamID);
                Assert.Equal(team.m_teamName + "Model", d.m_model.name);
                // Every model gets a nonzero animOffset of at most 3.
                Assert.InRange(d.m_model.GetComponent<Animator>().GetFloat("animOffset"), 1e-6f, 3f);
            });
        }
        Assert.DoesNotContain(satan.m_teamMembers, d => d.Controlled);
        int first = cthulhu.m_activeIndex;
        Assert.Same(cthulhu.m_teamMembers[first], cthulhu.m_teamMembers.Single(d => d.Controlled));

        Play("5.1");
        // Step is the offset from the first active index, taken mod 3. Each Prev moves back one,
        // so 2 means one before first; each Next moves forward one, with the index wrapping both
        // ways.
        foreach ((string button, int step) in new[] { ("Prev", 2), ("Prev", 1), ("Prev", 0), ("Next", 1), ("Next", 2), ("Next", 0) }) {
            Play("0.1 " + button, "0.5");
            Demon active = cthulhu.m_teamMembers[(first + step) % 3];
            Assert.Same(active, cthulhu.m_teamMembers.Single(d => d.Controlled));
            Assert.Same(active, Demon.ActiveDemon);
            Near(active.transform.position - active.transform.forward * 5f + Vector3.up * 4f, Camera.main.transform.position);
        }

        // Under "marked 2", each team's attacker is checked to be its uncontrolled demon nearest
        // the goat, and its position is among the gizmos drawn.
        Assert.Contains("| marked 2", Play("1"));
        Vector3 goat = GameObject.FindGameObjectWithTag("Goat").transform.position;
        foreach (TeamManager team in new[] { satan, cthulhu }) {
            Demon nearest = team.m_teamMembers.Where(d => !d.Controlled).OrderBy(d => Vector3.Distance(d.transform.position, goat)).First();
            Assert.Same(nearest, team.m_teamMembers.Single(d => d.Attacking));
            Assert.Contains(nearest.transform.position, Gizmos.Drawn);
        }
    }

    [Fact]
    public void Lords_get_an_animation_offset_at_start() {
        // Lords get a nonzero offset of at most 2, tighter than the demons' 3.
        Assert.All(StartRound(0, "0.02").m_lords, l => Assert.InRange(l.GetComponent<Animator>().GetFloat("animOffset"), 1e-6f, 2f));
    }

    [Fact]
    public void The_players_demon_turns_drives_and_boosts_at_most_once_per_two_seconds() {
        GameManager manager = StartRound(0);
        Demon player = PlayerAlone(manager);
        Rigidbody body = player.GetComponent<Rigidbody>();
        Vector3 facing = player.transform.forward;

        // Holding Horizontal=1 for 1 second turns the demon 90 degrees from its starting facing.
        Play("1 Horizontal=1");
        Assert.True(Vector3.Dot(player.transform.forward, Quaternion.Euler(0f, 90f, 0f) * facing) > 0.999f);
        Play("0.5 Vertical=1");
        Assert.True(Vector3.Dot(body.velocity, player.transform.forward) > 0.5f);
        Play("1.5 Vertical=-1");
        Assert.True(Vector3.Dot(body.velocity, player.transform.forward) < -0.5f);

        int heard = Heard;
        // A boost pushes the forward speed past 20 and plays one sound. Another Boost 1.94 seconds
        // later plays nothing, and one at 2.14 seconds plays again.
        Play("0.04 Boost");
        Assert.True(Vector3.Dot(body.velocity, player.transform.forward) > 20f);
        Play("1.9 Boost");
        Assert.Equal(1, Sounds("boost", heard));
        Play("0.2 Boost");
        Assert.Equal(2, Sounds("boost", heard));
    }

    [Fact]
    public void Ai_demons_attack_the_goat_and_the_others_wander_on_the_pitch_or_seek_the_goat_from_afar() {
        GameManager manager = StartRound(0);
        Demon[] demons = manager.m_cthulhuTeam.m_teamMembers;
        // Only Cthulhu's demons stay active, and the next step must pick exactly one of them as
        // attacker.
        Only(manager, demons);
        Play("0.04");
        Demon attacker = demons.Single(d => d.Attacking);
        Vector3 toGoat = GameObject.FindGameObjectWithTag("Goat").transform.position - attacker.transform.position;
        // The height is zeroed so that only the ground-plane facing toward the goat is compared.
        toGoat.y = 0f;
        Assert.True(Vector3.Dot(attacker.transform.forward, toGoat.normalized) > 0.99f);
        Assert.True(Vector3.Dot(attacker.GetComponent<Rigidbody>().velocity, toGoat) > 0f);

        Demon[] others = demons.Where(d => d != attacker).ToArray();
        // One demon is placed far up the +z axis facing +z, and the other at x = 20 facing +x;
        // after 0.04 seconds both must have turned back toward the origin side.
        others[0].transform.position = new Vector3(0f, 0.5f, 60f);
        others[0].transform.rotation = Quaternion.identity;
        others[1].transform.position = new Vector3(20f, 0.5f, 0f);
        others[1].transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Play("0.04");
        Assert.True(others[0].transform.forward.z < -0.9f);
        Assert.True(others[1].transform.forward.x < 0f);
    }

    [Fact]
    public void The_camera_springs_behind_and_above_the_active_demon_looking_at_it() {
        GameManager manager = StartRound(0);
        Demon player = PlayerAlone(manager);
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        // Moving the demon 10 units sideways puts the camera far from its target, so the spring
        // can be seen closing the gap over 8 seconds.
        player.transform.position += new Vector3(10f, 0f, 0f);
        Vector3 target = player.transform.position - player.transform.forward * 5f + Vector3.up * 4f;

        Play("0.1");
        Assert.True(Vector3.Distance(target, Camera.main.transform.position) > 5f);
        Play("8");
        Near(target, Camera.main.transform.position, 0.1f);
        // The camera looks at a point 2 units above the demon, not at its origin.
        Vector3 head = player.transform.position + Vector3.up * 2f;
        Assert.True(Vector3.Dot(Camera.main.transform.forward, Vector3.Normalize(head - Camera.main.transform.position)) > 0.999f);

        // A collider placed between the head and the camera's spot must pull the camera to within
        // 2 units of the head.
        new GameObject("Pillar", typeof(Collider)).transform.position = head - player.transform.forward * 2.5f + Vector3.up;
        Play("5");
        Assert.True(Vector3.Distance(head, Camera.main.transform.position) < 2f);
    }

    [Fact]
    public void A_goat_in_a_goal_scores_for_that_team_with_the_sacrifice_effects_until_the_result() {
        GameManager manager = StartRound(1);
        // With every demon inactive, only the goat moves; its child body is placed at z = 25, in
        // the goal that scores for the red, Satan side.
        Only(manager);
        GameObject goat = manager.m_goat;
        goat.transform.children[0].position = new Vector3(0f, 1f, 25f);
        string status = Play("0.1");

        Assert.Contains("Score \"<color=red>1</color> <color=white>/</color> <color=blue>0</color>\" Sacrifice [satan-sacrifice] |", status);
        Assert.True(Sounds("sacrifice") == 1 && Sounds("satan-lord") == 1);
        // The scored goat object is gone and a new one stands at (0, 5.5, 0).
        Assert.DoesNotContain(goat, Engine.Objects);
        Near(new Vector3(0f, 5.5f, 0f), manager.m_goat.transform.position);
        // 0.1 seconds in, the sacrifice text has started to fade and has grown to a scale of about
        // 1.3 to 1.5.
        Assert.InRange(manager.m_sacrificeText.GetComponent<CanvasRenderer>().GetAlpha(), 0.8f, 0.99f);
        Assert.InRange(manager.m_sacrificeText.transform.localScale.x, 1.3f, 1.5f);
        Assert.True(manager.m_lords[0].GetComponent<Animator>().GetBool("scored") && manager.m_lordParticles[0].isPlaying);
        Assert.False(manager.m_lords[1].GetComponent<Animator>().GetBool("scored") || manager.m_lordParticles[1].isPlaying);
        Assert.All(manager.m_gibs, g => Assert.True(g.activeSelf));
        Assert.All(manager.m_gibs, g => Assert.InRange(g.GetComponent<Rigidbody>().velocity.magnitude, 6.5f, 8.5f));

        // By 1.1 seconds the text is gone with alpha 0. The gibs stay active at 4.9 seconds and
        // are cleared by 5.1.
        Assert.DoesNotContain("Sacrifice", Play("1"));
        Assert.Equal(0f, manager.m_sacrificeText.GetComponent<CanvasRenderer>().GetAlpha());
        Play("3.8");
        Assert.All(manager.m_gibs, g => Assert.True(g.activeSelf));
        Play("0.2");
        Assert.All(manager.m_gibs, g => Assert.False(g.activeSelf));

        // Setting the clock almost to zero ends the round at once, and 3.2 seconds later the
        // result shows.
        manager.m_timeRemainingSeconds = 0.01f;
        Assert.Contains(" Victory | Winner \"Satan Wins!\" Score \"1 to 0\" |", Play("3.2"));
    }

    [Fact]
    public void A_demon_launches_the_goat_only_within_half_a_second_of_boosting_and_once_per_half_second() {
        GameManager manager = StartRound(0);
        Demon player = Demon.ActiveDemon;
        Only(manager, player);
        Rigidbody goat = manager.m_goat.transform.children[0].GetComponent<Rigidbody>();
        Vector3 forward = player.transform.forward;
        // Touch stops both bodies, puts the goat 1.4 ahead of and 0.5 above the player, then steps
        // 0.02 seconds.
        void Touch() {
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
            goat.velocity = Vector3.zero;
            goat.transform.position = player.transform.position + forward * 1.4f + Vector3.up * 0.5f;
            Play("0.02");
        }

        Touch();
        Assert.True(goat.velocity.magnitude < 1f);
        // The goat is moved 20 units aside so that the boost itself cannot hit it before Touch.
        goat.transform.position += new Vector3(20f, 0f, 0f);
        Play("0.04 Boost");
        Touch();
        // A touch 0.06 seconds after boosting launches the goat forward at more than 9; an
        // immediate second touch does not.
        Assert.True(Vector3.Dot(goat.velocity, forward) > 9f);
        Touch();
        Assert.True(goat.velocity.magnitude < 1f);

        int heard = Heard;
        for (int i = 0; i < 20; i++)
            manager.m_goat.GetComponent<GoatBall>().Scream();
        // Sounds("goat") also counts "goat1" lines, so those are subtracted, leaving the 20 scream
        // sounds.
        Assert.Equal(20, Sounds("goat", heard) - Sounds("goat1", heard));
    }

    [Fact]
    public void Demons_that_touch_both_play_a_bump_and_their_models_get_bumped() {
        GameManager manager = StartRound(0);
        Demon a = manager.m_cthulhuTeam.m_teamMembers[0], b = manager.m_cthulhuTeam.m_teamMembers[1];
        Only(manager, a, b);
        // Placing the demons 0.3 apart makes them overlap, giving two bump sounds and both models
        // flagged as bumped.
        b.transform.position = a.transform.position + new Vector3(0.3f, 0f, 0f);
        int heard = Heard;
        Play("0.02");
        Assert.Equal(2, Sounds("bump", heard));
        Assert.All(new[] { a, b }, d => Assert.True(d.m_model.GetComponent<Animator>().GetBool("bumped")));
    }
}
