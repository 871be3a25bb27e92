/*
 * Builds the game's one scene from code and drives it from the console. Scene.Build creates the
 * objects and wires them into the public fields of the GUI, VCamera and Dummy components, keeping
 * the dummy and GUI in static fields. Main registers Build as scene 0 and loads it. It then reads
 * one command per line, turns it into input and a count of 0.02-second frames, and prints a status
 * line after each command. Between frames it also plays the clips the stub engine lacks: the force
 * bar's swing, footsteps and the end of the trip.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Scene 0 as code, with the public fields that the Unity scene sets. The dummy runs toward -z.
public static class Scene
{
    public static Dummy dummy;
    public static GUI gui;

    public static void Build()
    {
        GameObject ui = Part("gui", null);
        gui = ui.AddComponent<GUI>();
        gui.messageText = Label(ui);
        GameObject bar = Part("forceBar", ui.transform);
        bar.AddComponent<Animator>();
        gui.forceBar = Part("bar", bar.transform).transform;
        gui.buttonRetry = Part("buttonRetry", ui.transform);
        gui.scores = Part("scores", ui.transform);
        gui.txtForce = Label(gui.scores);
        gui.txtLimb = Label(gui.scores);
        gui.txtDistance = Label(gui.scores);
        gui.txtFractures = Label(gui.scores);

        GameObject cam = Part("camera", null, V(0, 0, 5));
        cam.tag = "MainCamera";
        cam.transform.forward = V(0, 0, -1);
        cam.AddComponent<Camera>();
        VCamera views = cam.AddComponent<VCamera>();
        foreach (string view in new[] { "vCamWait", "vCamRun", "vCamShot", "vCamFall" })
        {
            // Each name must be a public field of VCamera, because GetField returns null for any
            // other name and SetValue then throws. The views are children of the camera, so they
            // move with it.
            typeof(VCamera).GetField(view).SetValue(views, Part(view, cam.transform).transform);
        }

        // The floor's top face is at y = 0 (centre -0.5, height 1). The box is half a unit tall at
        // y = 0.25, so it rests on that face in the dummy's path.
        Part("floor", null, V(0, -0.5f, -10), V(20, 1, 28)).tag = "floor";
        Part("box", null, V(0, 0.25f, -3), V(0.5f, 0.5f, 0.5f), true).tag = "Box";
        Transform[] items = { Item(0.25f), Item(-0.25f) };

        GameObject d = Part("dummy", null, V(0, 0.95f, 0), V(0.6f, 1.8f, 0.4f));
        d.tag = "Dummy";
        d.transform.forward = V(0, 0, -1);
        d.AddComponent<Animator>();
        d.AddComponent<AudioSource>();
        dummy = d.AddComponent<Dummy>();
        dummy.gui = gui;
        dummy.items = items;
        // -1 sets every bit, so a test like layerMask & 1 << layer passes for any layer.
        dummy.impulseMask.value = -1;
        // The limbs below are parented to the hips, not the dummy, and are built in this order.
        // Enumerating the hips' children therefore gives head, left arm, right arm.
        dummy.hips = Part("mixamorig:Hips", d.transform, V(0, 1, 0), V(0.3f, 0.2f, 0.2f), true).transform;
        dummy.hips.tag = "Dummy";
        Part("mixamorig:Head", dummy.hips, V(0, 1.6f, 0), V(0.2f, 0.2f, 0.2f), true);
        Part("mixamorig:LeftArm", dummy.hips, V(0.4f, 1.3f, 0), V(0.3f, 0.1f, 0.1f), true);
        Part("mixamorig:RightArm", dummy.hips, V(-0.4f, 1.3f, 0), V(0.3f, 0.1f, 0.1f), true);
        foreach (string clip in new[] { "sndGrito", "sndOutch", "sndFractura", "sndGolpe", "sndPaso", "sndGrito2" })
        {
            // Each clip is a stub object named after its field, so the sounds the host prints are
            // these field names.
            typeof(Dummy).GetField(clip).SetValue(dummy, new AudioClip { name = clip });
        }

        Part("music", null).AddComponent<Music>();
    }

    /// <summary>
    /// A size whose x is zero, the default, gives no collider, and body adds a Rigidbody. The
    /// position is a world position: the parent is set first, and the stub's position setter moves
    /// only children, which a new object lacks.
    /// </summary>
    static GameObject Part(string name, Transform parent, Vector3 at = default, Vector3 size = default, bool body = false)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.position = at;
        if (size.x > 0) { g.AddComponent<BoxCollider>().size = size; }
        if (body) { g.AddComponent<Rigidbody>(); }
        return g;
    }

    static Text Label(GameObject parent) => Part("text", parent.transform).AddComponent<Text>();

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    static Transform Item(float x)
    {
        // An item is a body with two smaller bodies as children, 0.05 to each side of it, so
        // moving the item moves both pieces.
        Transform item = Part("item", null, V(x, 1.2f, -0.35f), V(0.2f, 0.2f, 0.2f), true).transform;
        item.gameObject.AddComponent<Item>();
        Part("piece", item, V(x - 0.05f, 1.2f, -0.35f), V(0.08f, 0.08f, 0.08f), true);
        Part("piece", item, V(x + 0.05f, 1.2f, -0.35f), V(0.08f, 0.08f, 0.08f), true);
        return item;
    }
}

// The host: 0.02-second frames on typed commands, and what the Retry button and the clips call.
static class Program
{
    static void Main()
    {
        // Invariant culture makes TryParse read '.' as the decimal point and makes the status line
        // print it, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.scenes.Add(Scene.Build);
        Engine.LoadScene(0);
        float bar = 0, step = 0, trip = 0;
        // Stops at end of input or once Application.Quit has been called.
        for (string line; !Application.quitCalled && (line = Console.ReadLine()) != null;)
        {
            string[] w = line.Split(' ');
            // A click or key runs 1 frame, and wait s runs round(s / 0.02) frames, so wait 0.5
            // gives 25. Anything else runs 0 frames but still prints a status line, and that
            // includes retry while the button is hidden.
            int frames = 1;
            // The button is held for one frame only, since Engine.Frame clears it.
            if (w[0] == "click" && w.Length == 3 && float.TryParse(w[1], out float x) && float.TryParse(w[2], out float y))
            {
                Input.mouseDown = true;
                Input.mousePosition = new Vector3(x, y, 0);
            }
            else if (line == "key Escape") { Input.key = KeyCode.Escape; }
            else if (line == "retry" && Scene.gui.buttonRetry.activeSelf) { Scene.gui.ButtonRetry(); }
            else if (w[0] == "wait" && w.Length == 2 && float.TryParse(w[1], out float s)) { frames = (int)Math.Round(s / 0.02f); }
            else { frames = 0; }

            Dummy d = Scene.dummy;
            GUI g = Scene.gui;
            for (int i = 0; i < frames; i++)
            {
                // The clips: the bar swings 0 to 1 and back; footsteps; the end of the trip.
                Animator ani = d.GetComponent<Animator>();
                // A disabled animator counts as playing no clip.
                string clip = ani.enabled ? ani.triggers.LastOrDefault() : null;
                // bar counts real seconds while the bar's parent is shown and restarts at 0 when
                // it is hidden.
                bar = g.forceBar.parent.gameObject.activeSelf ? bar + 0.02f : 0;
                // A triangle wave with a period of 2 seconds: bar 0.5 gives 0.5, 1 gives 1, 1.5
                // gives 0.5 and 2 gives 0.
                g.forceBar.localScale.x = 1 - Math.Abs(bar % 2 - 1);
                // Footsteps and the trip count scaled time and reset when another clip is last. A
                // step sounds every 0.4 scaled seconds of running.
                step = clip == "go" ? step + 0.02f * Time.timeScale : 0;
                trip = clip == "trip" ? trip + 0.02f * Time.timeScale : 0;
                if (step >= 0.4f) { step = 0; d.SndPaso(); }
                // Fail comes after one scaled second of the trip clip. At the timeScale of 0.1 the
                // tests see after a trip, that is 500 frames, or 10 real seconds.
                if (trip >= 1) { d.Fail(); }
                Engine.Frame(0.02f);
            }

            // The view is the single active child of the main camera, and Single throws if none or
            // more than one is active.
            Console.WriteLine($"{line}: {d.state} \"{g.messageText.text}\" view {Camera.main.transform.Cast<Transform>().Single(v => v.gameObject.activeSelf).name} timeScale {Time.timeScale} z {d.transform.position.z:0.##}"
                + (g.forceBar.parent.gameObject.activeSelf ? $" bar {g.forceBar.localScale.x:0.##}" : "")
                + (g.scores.activeSelf ? $" force {g.txtForce.text} limb {g.txtLimb.text} distance {g.txtDistance.text} fractures {g.txtFractures.text}" : "")
                + (g.buttonRetry.activeSelf ? " [Retry]" : ""));
            AudioSource a = d.GetComponent<AudioSource>();
            if (a.played.Any()) { Console.WriteLine("  sounds: " + string.Join(" ", a.played.Select(c => c.name))); }
            // Clearing after printing makes each command list only the sounds its own frames
            // played.
            a.played.Clear();
        }
    }
}
