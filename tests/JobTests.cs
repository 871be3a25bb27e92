/*
 * Checks the game's rules by loading the scene that Scene.Build makes and stepping the stub engine
 * by hand. Each test reloads scene 0 through Begin and reaches later stages through Trip and Push.
 * Click and the Input fields stand in for the player, and Wait runs whole 0.02-second frames. The
 * helpers read state back through Scene's static dummy and gui fields and the engine's object
 * list.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

// The engine's state is static: every test stays in this one class, which xunit runs one at a time.
public class JobTests
{
    /// <summary>
    /// Runs once before the first test, so scene 0 exists for Begin.
    /// </summary>
    static JobTests() { Engine.scenes.Add(Build); }

    /// <summary>
    /// The hips' children come in creation order (head, left arm, right arm), so limbs[0] is the
    /// head.
    /// </summary>
    static Transform[] limbs => dummy.hips.Cast<Transform>().ToArray();
    static Transform box => Engine.objects.First(g => g.tag == "Box").transform;
    static Rigidbody Body(Component c) => c.GetComponent<Rigidbody>();
    static string View() => Camera.main.transform.Cast<Transform>().Single(v => v.gameObject.activeSelf).name;
    static string[] Played() => dummy.audioSource.played.Select(c => c.name).ToArray();
    static bool BarShown() => gui.forceBar.parent.gameObject.activeSelf;
    static (string, Dummy.STATE) Said() => (gui.messageText.text, dummy.state);
    static (float, float) Times() => (Time.timeScale, Time.fixedDeltaTime);
    static Animator Ani(Component c) => c.GetComponent<Animator>();

    static void Wait(float seconds)
    {
        // The -0.5 keeps float error from adding a frame. Wait(0.1) gives about 4.5, so i runs
        // from 0 to 4 for five frames, and Wait(0.98) runs 49.
        for (int i = 0; i < seconds / 0.02f - 0.5f; i++) { Engine.Frame(0.02f); }
    }

    static void Click(float x, float y)
    {
        Input.mouseDown = true;
        Input.mousePosition = new Vector3(x, y, 0);
        Engine.Frame(0.02f);
    }

    // The Retry button shows after these real seconds, and not before.
    static void RetryAfter(float seconds)
    {
        Wait(seconds - 0.1f);
        Assert.False(gui.buttonRetry.activeSelf);
        Wait(0.1f);
        Assert.True(gui.buttonRetry.activeSelf);
    }

    static void Begin()
    {
        // LoadScene destroys every object not kept by DontDestroyOnLoad and rebuilds the scene.
        // The next frame runs Awake, Start and a first Update on the new components.
        Engine.LoadScene(0);
        Engine.Frame(0.02f);
    }

    static void Trip()
    {
        Begin();
        Click(0, 0);
        // Gives the run at most 250 frames, or five real seconds, to reach the box.
        for (int i = 0; i < 250 && dummy.state != Dummy.STATE.TRIP; i++) { Engine.Frame(0.02f); }
    }

    static void Push()
    {
        Trip();
        Wait(0.5f);
        // Setting the scale directly fixes the shot's force, which PushHim reads back as 73.
        // PushHim also shows that a click at (0, 1) hits the hips.
        gui.forceBar.localScale.x = 0.73f;
        Click(0, 1);
    }

    [Fact]
    public void RoundStarts()
    {
        Begin();
        Assert.Equal(("Click MOUSE to START", "vCamWait", (1f, 0.02f)), (gui.messageText.text, View(), Times()));
        Assert.False(gui.buttonRetry.activeSelf || gui.scores.activeSelf || BarShown());
        Assert.True(Ani(dummy).enabled && limbs.All(t => Body(t).isKinematic && t.tag == "Dummy" && t.GetComponent<AddScore>()));
        Assert.All(dummy.items, t => Assert.True(t.parent == dummy.transform && t.Cast<Transform>().Append(t).All(p => Body(p).isKinematic)));
    }

    [Fact]
    public void ClickToRun()
    {
        Begin();
        Click(0, 0);
        Assert.Equal(("vCamRun", ""), (View(), gui.messageText.text));
        Wait(0.98f);
        Assert.Equal(Dummy.STATE.IDLE, dummy.state);
        Wait(0.52f);
        Assert.Equal((Dummy.STATE.RUN, "go"), (dummy.state, Ani(dummy).triggers.Last()));
        Assert.Equal(-0.5f, dummy.transform.position.z, 3);
        dummy.SndPaso();
        Assert.Equal("sndPaso", Played().Last());
    }

    [Fact]
    public void TripOverTheBox()
    {
        Trip();
        Assert.Equal(new[] { "sndGrito", "sndOutch" }, Played());
        // Tripping slows time and the physics step tenfold, to timeScale 0.1 and fixedDeltaTime
        // 0.002.
        Assert.Equal(("trip", (0.1f, 0.002f)), (Ani(dummy).triggers.Last(), Times()));
        Assert.Equal((1f, -1f), (Body(box).velocity.y, Body(box).velocity.z));
        Assert.True(dummy.GetComponent<BoxCollider>().isTrigger && dummy.items.All(t => t.parent == null && !Body(t).isKinematic));
        Wait(0.5f);
        Assert.Equal(("Push him!!! Click over dummy.", "vCamShot", true), (gui.messageText.text, View(), BarShown()));
        Assert.Equal("go", Ani(gui.forceBar.parent).triggers.Last());
    }

    [Fact]
    public void PushHim()
    {
        Trip();
        Wait(0.5f);
        Click(5, 5);
        Assert.Equal(("Click OVER dummy!!!", Dummy.STATE.TRIP), Said());
        Click(0, 0.1f);
        Assert.Equal(("Only click OVER dummy!!!", Dummy.STATE.TRIP), Said());
        gui.forceBar.localScale.x = 0.73f;
        Click(0, 1);
        // The force is the bar's 0.73 as a whole number, and after the shot time runs at half
        // speed.
        Assert.Equal((Dummy.STATE.FALL, 73, "Hips", (0.5f, 0.01f)), (dummy.state, gui.shotForce, gui.shotLimb, Times()));
        // Skip(2) passes over the two sounds of the trip.
        Assert.Equal(new[] { "sndGolpe", "sndGrito2" }, Played().Skip(2));
        Assert.All(dummy.items.Append(dummy.hips), t => Assert.Equal(-14.6f, Body(t).velocity.z, 1));
        Assert.False(Ani(dummy).enabled || limbs.Any(t => Body(t).isKinematic) || BarShown());
        Wait(0.5f);
        Assert.Equal(("vCamFall", "73", true), (View(), gui.txtForce.text, gui.scores.activeSelf));
        RetryAfter(9.5f);
    }

    [Fact]
    public void Scores()
    {
        Push();
        // A shot that starts at z = 2 with the hips at z = -8 gives 2 - (-8) = 10, shown as 10m.
        gui.shotInitZ = 2;
        dummy.hips.position = new Vector3(0, 0.1f, -8);
        Engine.Frame(0.02f);
        Assert.Equal("10m.", gui.txtDistance.text);
    }

    [Fact]
    public void Fractures()
    {
        Trip();
        // A touch during the trip, before the push, scores nothing.
        box.position = limbs[0].position;
        Wait(0.1f);
        Assert.Equal(0, gui.shotScore);
        Push();
        Wait(2);
        // A new touch of the head, away from the rest, counts one.
        int score = gui.shotScore;
        limbs[0].position = box.position = new Vector3(5, 3, 0);
        // Two frames are enough for a physics step to find the overlap and for the count to show.
        Wait(0.04f);
        Assert.Equal((score + 1).ToString(), gui.txtFractures.text);
    }

    [Fact]
    public void Fail()
    {
        Trip();
        dummy.Fail();
        Assert.Equal((("FAIL!!!", Dummy.STATE.FALL), false), (Said(), Body(limbs[0]).isKinematic));
        RetryAfter(4);
    }

    [Fact]
    public void ItemsBreak()
    {
        Trip();
        Rigidbody item = Body(dummy.items[0]);
        // Runs up to 1000 frames until the falling item breaks, which it marks by turning
        // kinematic. Its two pieces then move apart along x.
        for (int i = 0; i < 1000 && !item.isKinematic; i++) { Engine.Frame(0.02f); }
        Rigidbody[] pieces = dummy.items[0].Cast<Transform>().Select(Body).ToArray();
        Assert.True(item.isKinematic && pieces[0].velocity.x < 0 && pieces[1].velocity.x > 0);
        Engine.Frame(0.02f);
        // Once cleared by hand, isKinematic must stay false through the next frame.
        item.isKinematic = false;
        Engine.Frame(0.02f);
        Assert.False(item.isKinematic);
    }

    [Fact]
    public void Retry()
    {
        Trip();
        gui.ButtonRetry();
        // The frame after ButtonRetry starts the reloaded scene, with time back at its normal
        // scale.
        Engine.Frame(0.02f);
        Assert.Equal((("Click MOUSE to START", Dummy.STATE.IDLE), (1f, 0.02f)), (Said(), Times()));
    }

    [Fact]
    public void MusicPlaysOn()
    {
        Begin();
        // A second load must not add a second Music object.
        Begin();
        Assert.Single(Engine.objects, g => g.GetComponent<Music>());
    }

    [Fact]
    public void EscapeQuits()
    {
        Begin();
        Input.key = KeyCode.Escape;
        // Like a click, the key lasts one frame.
        Engine.Frame(0.02f);
        Assert.True(Application.quitCalled);
    }
}
