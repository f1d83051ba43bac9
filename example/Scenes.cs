// Does the engine's part: builds in code the four scenes that Unity's scene files would hold, with
// what the scripts' public fields and look-ups ask for and blank placeholder clips and textures.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register must run before Engine.Load. Engine.Load calls each builder after emptying
/// Engine.Objects, and every GameObject constructed adds itself to that list, so whatever a builder
/// constructs becomes the scene.
/// </summary>
public static class Scenes {
    /// <summary>The pause panel's buttons: each is clicked only while it is shown.</summary>
    public static readonly Dictionary<string, (GameObject button, Action onClick)> Buttons =
        new Dictionary<string, (GameObject, Action)>();

    public static void Register() {
        Engine.Scenes["Splash"] = () => new GameObject("Splash", typeof(Splash));
        Engine.Scenes["Menu"] = BuildMenu;
        Engine.Scenes["Gameplay"] = BuildGameplay;
        Engine.Scenes["Victory"] = BuildVictory;
    }

    private static void BuildMenu() {
        Menu menu = new GameObject("Menu", typeof(AudioSource), typeof(Menu)).GetComponent<Menu>();
        menu.m_title = Ui<RawImage>("Title");
        menu.m_teamSelect = new GameObject("TeamSelect", typeof(RectTransform));
        // Satan, the team picked at first, is the last child, drawn on top.
        menu.m_cthulhuTeam = (RectTransform)Ui<RawImage>("Cthulhu", menu.m_teamSelect).transform;
        menu.m_satanTeam = (RectTransform)Ui<RawImage>("Satan", menu.m_teamSelect).transform;
        menu.m_loading = Ui<RawImage>("Loading");
        menu.m_chooseTeamClip = new AudioClip("choose-team");
    }

    private static void BuildVictory() {
        GameOver gameOver = new GameObject("GameOver", typeof(AudioSource), typeof(GameOver)).GetComponent<GameOver>();
        gameOver.m_winnerText = Ui<Text>("Winner");
        gameOver.m_scoreText = Ui<Text>("Score");
        gameOver.m_drawClip = new AudioClip("draw");
        gameOver.m_satanWinClip = new AudioClip("satan-wins");
        gameOver.m_cthulhuWinClip = new AudioClip("cthulhu-wins");
    }

    private static void BuildGameplay() {
        // The MainCamera tag is what Camera.main looks for, and Program's status line reads the
        // camera's position through it.
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(MyCamera)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 10f, -30f);

        GameManager manager = new GameObject("GameManager", typeof(AudioSource), typeof(GameManager)).GetComponent<GameManager>();
        manager.m_timeText = Ui<Text>("Time");
        manager.m_scoreText = Ui<Text>("Score");
        // The extra CanvasRenderer type comes ahead of RectTransform and RawImage in the list that
        // Ui builds. The image is then disabled so that it starts hidden.
        manager.m_sacrificeText = Ui<RawImage>("Sacrifice", null, typeof(CanvasRenderer));
        manager.m_sacrificeText.enabled = false;
        manager.m_sacrificeTextures = new[] { new Texture("satan-sacrifice"), new Texture("cthulhu-sacrifice") };
        manager.m_pausePanel = new GameObject("PausePanel", typeof(RectTransform));
        // Each load of Gameplay refills the table, so clicks reach this scene's manager and not
        // one left from an earlier load.
        Buttons.Clear();
        Buttons["Resume"] = (Ui<RawImage>("Resume", manager.m_pausePanel).gameObject, manager.PauseResume);
        Buttons["Quit"] = (Ui<RawImage>("Quit", manager.m_pausePanel).gameObject, manager.PauseQuit);
        // Hiding the panel makes each button's activeInHierarchy false, so Program ignores clicks
        // on them until the panel is shown again.
        manager.m_pausePanel.SetActive(false);

        // The goat script sits on a parent whose child, GoatBody, carries the Goat tag, the
        // collider and the rigidbody. MakePrefab takes both objects out of Engine.Objects, so only
        // copies made by Instantiate take part in frames.
        manager.m_goatPrefab = new GameObject("Goat", typeof(AudioSource), typeof(GoatBall));
        manager.m_goatPrefab.GetComponent<GoatBall>().m_sounds = Clips("goat", 3);
        Body(new GameObject("GoatBody", typeof(Rigidbody), typeof(Collider)) { tag = "Goat" }, 1f, 5f, 0.5f)
            .transform.SetParent(manager.m_goatPrefab.transform);
        Engine.MakePrefab(manager.m_goatPrefab);
        manager.m_goatStart = new GameObject("GoatStart").transform;
        manager.m_goatStart.position = new Vector3(0f, 5.5f, 0f);

        manager.m_countInClip = new AudioClip("count-in");
        manager.m_satanClips = Clips("satan-lord", 2);
        manager.m_cthulhuClips = Clips("cthulhu-lord", 2);
        manager.m_sacrificeClips = Clips("sacrifice", 2);
        manager.m_boostClips = Clips("boost", 2);
        manager.m_satanDemonClips = Clips("satan-squeak", 2);
        manager.m_cthulhuDemonClips = Clips("cthulhu-squeak", 2);
        manager.m_bumpClips = Clips("bump", 2);
        // The gibs stay in Engine.Objects but are made inactive, so Engine.Live leaves their
        // rigidbodies out of physics until something activates them.
        manager.m_gibs = Enumerable.Range(1, 4).Select(i => new GameObject("Gib" + i, typeof(Rigidbody))).ToArray();
        foreach (GameObject gib in manager.m_gibs)
            gib.SetActive(false);

        // Both models become prefabs in the loop and are kept out of the scene, and every demon of
        // both teams shares this same array.
        GameObject[] models = { new GameObject("SatanModel", typeof(Animator)), new GameObject("CthulhuModel", typeof(Animator)) };
        string[] names = { "Satan", "Cthulhu" };
        manager.m_lords = new GameObject[2];
        manager.m_lordParticles = new ParticleSystem[2];
        TeamManager[] teams = new TeamManager[2];
        for (int team = 0; team < 2; team++) {
            Engine.MakePrefab(models[team]);
            // Satan's demons start at -z facing +z, where Satan's goal is; Cthulhu's the other way.
            float end = team == 0 ? 1f : -1f;
            // Yaw 0 leaves Satan's forward at +z, and yaw 180 turns Cthulhu's to -z.
            Quaternion facing = Quaternion.Euler(0f, team * 180f, 0f);
            teams[team] = new GameObject(names[team] + "Team", typeof(TeamManager)).GetComponent<TeamManager>();
            teams[team].m_teamID = team;
            teams[team].m_teamName = names[team];
            // ToArray runs the lambda at once, within this pass of the loop, so the captured team
            // still holds this pass's value and each team gets exactly three demons.
            teams[team].m_teamMembers = Enumerable.Range(0, 3).Select(i => {
                GameObject demon = Body(new GameObject(names[team] + "Demon" + i,
                        typeof(Rigidbody), typeof(Collider), typeof(AudioSource), typeof(Demon)) { tag = "Demon" }, 0.5f, 2f, 1f);
                // For i of 0, 1 and 2 the demons stand at x of -5, 0 and 5, in a row at z -10 for
                // Satan and +10 for Cthulhu. A y of 0.5 equals their collider radius, so they
                // start resting on the ground plane.
                demon.transform.position = new Vector3(i * 5f - 5f, 0.5f, -10f * end);
                demon.transform.rotation = facing;
                demon.GetComponent<Demon>().m_models = models;
                return demon.GetComponent<Demon>();
            }).ToArray();

            ScoreTrigger goal = new GameObject(names[team] + "Goal", typeof(Collider), typeof(ScoreTrigger)).GetComponent<ScoreTrigger>();
            // The goals sit at z +25 for Satan and -25 for Cthulhu. As triggers of radius 3 they
            // raise OnTriggerEnter instead of pushing bodies apart.
            goal.transform.position = new Vector3(0f, 0f, 25f * end);
            goal.GetComponent<Collider>().radius = 3f;
            goal.GetComponent<Collider>().isTrigger = true;
            goal.manager = manager;
            goal.m_teamID = team;

            manager.m_lords[team] = new GameObject(names[team] + "Lord", typeof(Animator), typeof(AudioSource), typeof(RandomAnimOffset));
            // Each lord stands 7 beyond its team's goal, at z of ±32, with its particles at ±30
            // and height 3.
            manager.m_lords[team].transform.position = new Vector3(0f, 0f, 32f * end);
            manager.m_lordParticles[team] = new GameObject(names[team] + "LordParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            manager.m_lordParticles[team].transform.position = new Vector3(0f, 3f, 30f * end);
            // Team 0 gets yaw 180 and team 1 yaw 0, so each emitter faces back toward the field's
            // centre, tilted by the -30 pitch.
            manager.m_lordParticles[team].transform.rotation = Quaternion.Euler(-30f, 180f - team * 180f, 0f);
        }
        manager.m_satanTeam = teams[0];
        manager.m_cthulhuTeam = teams[1];
    }

    /// <summary>
    /// The types in more come first, then RectTransform, which makes the GameObject constructor
    /// give the object a RectTransform, and then T. A null parent leaves the object at the root,
    /// where Program's status walk starts.
    /// </summary>
    private static T Ui<T>(string name, GameObject parent = null, params Type[] more) where T : Component {
        GameObject o = new GameObject(name, more.Append(typeof(RectTransform)).Append(typeof(T)).ToArray());
        o.transform.SetParent(parent?.transform);
        return o.GetComponent<T>();
    }

    /// <summary>
    /// The object must already carry a Collider and a Rigidbody. It is returned so that the call
    /// can be chained.
    /// </summary>
    private static GameObject Body(GameObject o, float radius, float mass, float drag) {
        o.GetComponent<Collider>().radius = radius;
        o.GetComponent<Rigidbody>().mass = mass;
        o.GetComponent<Rigidbody>().drag = drag;
        return o;
    }

    /// <summary>
    /// Clips("goat", 3) gives blank clips named goat1, goat2 and goat3.
    /// </summary>
    private static AudioClip[] Clips(string name, int count) =>
        Enumerable.Range(1, count).Select(i => new AudioClip(name + i)).ToArray();
}
