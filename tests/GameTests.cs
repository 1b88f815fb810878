/*
 * Drives the example's scenes frame by frame through Frame.Step and checks object state, printed
 * sounds and logs against worked numbers. Load registers the builders and plays one empty frame so
 * the requested scene gets built. Play points Console output at a fresh writer, so each call
 * returns only what its own frames printed. Scenes, SceneManager, Input, Time and Frame keep
 * everything in static fields shared across tests, so parallel runs are off and every test starts
 * with Load.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scenes through the stand-in's frame step
public class GameTests
{
    // Loads the scene in a frame with nothing held
    private static void Load(string scene)
    {
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Play("");
    }

    // A frame for each line; returns what the game printed
    private static string Play(params string[] lines)
    {
        var output = new StringWriter();
        System.Console.SetOut(output);
        foreach (string line in lines)
        {
            Frame.Step(Scenes.Held(line), 1 / 60f);
        }
        return output.ToString();
    }

    private static string[] Repeat(string line, int frames) => Enumerable.Repeat(line, frames).ToArray();
    private static IEnumerable<GameObject> Strands() => SceneManager.GetActiveScene().GetRootGameObjects().Where(o => o.name == "strand(Clone)");
    private static float[] Springs() => Scenes.pieces.Select(p => p.GetComponent<SpringJoint2D>().distance).ToArray();

    [Fact]
    public void VerticalMovesTheMenuSelectionOneStepAPressAndWraps()
    {
        Load("MainMenu");
        // Holding -1 over two frames moves the index from 0 to 1 only once. After a release, -1
        // wraps 1 to 0 and 0.5 wraps 0 back to 1.
        Play("Vertical=-1", "Vertical=-1");
        Assert.Equal(1, Scenes.controller.index);
        Play("", "Vertical=-1", "", "Vertical=0.5");
        Assert.Equal(1, Scenes.controller.index);
    }

    [Fact]
    public void ButtonsShowSelectedAndPressedAndTheSelectSoundIsSilencedOnceAfterAPress()
    {
        Load("MainMenu");
        // Only Button1 becomes selected, so it plays select. The later Submit presses Button1,
        // which has no StartButton, so the scene stays MainMenu.
        Assert.Equal("sound select at volume 1\n", Play("Vertical=-1"));
        Assert.Equal(new[] { false, true }, Scenes.buttons.Select(b => b.GetBool("selected")));
        Assert.Equal("sound press at volume 1\n", Play("", "Submit"));
        Assert.True(Scenes.buttons[1].GetBool("pressed"));
        Assert.Equal("", Play(""));
        Assert.Equal("sound select at volume 1\n", Play("Vertical=1"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SubmitOnTheStartButtonLoadsMainScene()
    {
        Load("MainMenu");
        // Button0 is selected at the start. The scene loads at the end of the Submit frame, so the
        // name has already changed when Play returns.
        Assert.Contains("StartGame pressed", Play("Submit"));
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SpincentWalksFacingItsWayWithStepSoundsAndStopsAtTheCanvasEdge()
    {
        Load("MainScene");
        Transform spincent = Scenes.spincent.transform;
        Play("Vertical=-0.5");
        Assert.Equal(180, spincent.eulerAngles.z, 3);
        Assert.Equal(0, spincent.position.y);
        string steps = Play(Repeat("Horizontal=1", 9));
        // Nine frames at 1.5 units a second give 9 × 1.5 / 60 = 0.225.
        Assert.Equal(9 * 1.5f / 60, spincent.position.x, 4);
        Assert.Equal(270, spincent.eulerAngles.z, 3);
        Assert.True(Scenes.spincent.GetComponentInChildren<Animator>().GetBool("Walk"));
        Assert.Equal(2, Regex.Matches(steps, @"sound step\d at volume 0.4").Count);
        Play(Repeat("Horizontal=-1", 80));
        // Eighty frames to the left would carry it 2 units, yet it stops between -1.15 and -1.1.
        Assert.InRange(spincent.position.x, -1.15f, -1.1f);
        Assert.True(Scenes.spincent.GetComponentInChildren<Animator>().GetBool("Idle"));
    }

    [Fact]
    public void SpincentAttachesToThePieceItWalksIntoAndThePieceItLeftTurnsBack()
    {
        Load("MainScene");
        // Spincent overlaps Canvas2 once its x passes 1.8 - 1 - 0.1 = 0.7, which takes about 28
        // frames at 0.025 a frame.
        Play(Repeat("Horizontal=1", 30));
        Assert.Equal("Canvas2", Scenes.spincent.transform.parent.gameObject.name);
        Assert.Equal(new[] { 10, 10, 9 }, Scenes.pieces.Select(p => p.layer));
        // After 50 frames x is 1.25, past Canvas1's overlap edge at 1 + 0.1 = 1.1, so leaving
        // Canvas1 sets it back to layer 9.
        Play(Repeat("Horizontal=1", 20));
        Assert.Equal(new[] { 9, 10, 9 }, Scenes.pieces.Select(p => p.layer));
    }

    [Fact]
    public void Fire1ShootsAStrandAtThePieceAheadOrLogsThatNothingIsThere()
    {
        Load("MainScene");
        // Facing up, the cast meets Canvas3's circle at y 4 - 1 = 3. The strand sits midway at 1.5
        // and is 3 long, less one frame's reel of 0.0003.
        Assert.Equal("sound shot1 at volume 0.8\nsound webSplat at volume 0.8\nsound webRetract at volume 0.8\n", Play("Fire1"));
        GameObject strand = Strands().Single();
        Assert.Equal(1.5f, strand.transform.position.y, 4);
        Assert.Equal(3 - 0.0003f, strand.transform.localScale.y, 4);
        SpringJoint2D[] joints = strand.GetComponents<SpringJoint2D>();
        Assert.Equal(new[] { Scenes.pieces[0], Scenes.pieces[2] }, joints.Select(j => j.connectedBody.gameObject));
        // Anchors at ±0.5, scaled by length 3, sit at y 0 and 3. Canvas3's connected anchor -1 is
        // the hit at 3 seen from its centre at 4.
        Assert.Equal(new[] { (-0.5f, 0f), (0.5f, -1f) }, joints.Select(j => (j.anchor.y, j.connectedAnchor.y)));
        Assert.All(joints, j => Assert.Equal((false, false, 0.00001f, 2f), (j.autoConfigureConnectedAnchor, j.autoConfigureDistance, j.distance, j.dampingRatio)));
        var caps = Scenes.pieces.SelectMany(p => p.transform.GetComponentsInChildren<Transform>()).Where(t => t.gameObject.name == "strandCap(Clone)").ToList();
        Assert.Equal(new[] { ("Canvas1", 0f, 0f), ("Canvas3", 3f, 180f) }, caps.Select(c => (c.parent.gameObject.name, c.position.y, c.eulerAngles.z)));
        // Empty frames in between make each Fire1 a new press, since GetButtonDown needs the
        // button up the frame before. The shot names cycle back to shot1 after shot4.
        string shots = Play("", "Fire1", "", "Fire1", "", "Fire1", "", "Fire1");
        Assert.Equal(new[] { "shot2", "shot3", "shot4", "shot1" }, Regex.Matches(shots, @"shot\d").Select(m => m.Value));

        Load("MainScene");
        Play("Vertical=-1");
        Assert.Equal("Raycast hit nothing!?!\n", Play("Fire1"));
        Assert.Empty(Strands());
        // With Canvas1 scaled by 2, world and local offsets differ. Matching localPosition
        // therefore shows the anchor is in Canvas1's local units.
        Scenes.pieces[0].transform.localScale = new Vector3(2, 2, 1);
        Play("Vertical=1", "Fire1");
        Assert.Equal(Scenes.spincent.transform.localPosition.y, Strands().Single().GetComponent<SpringJoint2D>().connectedAnchor.y);
    }

    [Fact]
    public void HoldingFire1ReelsTheStrandInFasterToNoLessThanAMinimumAndReleaseEndsIt()
    {
        Load("MainScene");
        Play("Fire1", "Fire1", "Fire1");
        Transform strand = Strands().Single().transform;
        // Each held frame reels 0.0003 more than the one before: 0.0003 × (1 + 2 + 3) after three
        // frames.
        Assert.Equal(3 - 0.0003f * (1 + 2 + 3), strand.localScale.y, 4);
        Play(Repeat("Fire1", 40));
        float length = strand.localScale.y;
        Play("Fire1");
        // Frame 44 would reel 0.0003 × 44 = 0.0132, so the 0.01 seen is a cap per frame.
        Assert.Equal(length - 0.01f, strand.localScale.y, 4);
        Play(Repeat("Fire1", 300));
        Assert.Equal(0.4f, strand.localScale.y);
        Assert.Equal("sound ambience at volume 0.8\n", Play(""));
        Assert.Contains("strand none", Scenes.State());
    }

    [Fact]
    public void Fire2RestartsTheLevelAndFire3QuitsTheExample()
    {
        Load("MainScene");
        Assert.Contains("Did something", Play("Horizontal=1", "Fire1", "Fire2"));
        Assert.Equal((0f, "Canvas1"), (Scenes.spincent.transform.position.x, Scenes.spincent.transform.parent.gameObject.name));
        Assert.Empty(Strands());

        // Main runs from its own MainMenu. Submit loads MainScene at the end of frame one, and
        // frames one to three print MainScene states. Fire3 quits, so the last empty line is never
        // read.
        System.Console.SetIn(new StringReader("Submit\n\nFire3\n\n"));
        var output = new StringWriter();
        System.Console.SetOut(output);
        Program.Main();
        Assert.Equal(3, Regex.Matches(output.ToString(), "^MainScene ", RegexOptions.Multiline).Count);
    }

    [Fact]
    public void TheCameraKeepsItsOffsetClosingOnePercentOfTheGapAFrame()
    {
        Load("MainScene");
        Play("Horizontal=1", "Horizontal=1");
        float first = 0.025f * 0.01f;
        // In frame one Spincent is at 0.025 and the camera closes 1% of the gap, reaching 0.00025.
        // In frame two Spincent is at 0.05 and the camera adds 1% of 0.05 - 0.00025.
        Assert.Equal(first + (0.05f - first) * 0.01f, Scenes.camera.position.x, 6);
        Assert.Equal(-10, Scenes.camera.position.z);
    }

    [Fact]
    public void CanvasSpringsShrinkFasterEachFrameAfterTheLeadTimeToNoLessThanAMinimum()
    {
        Load("MainScene");
        foreach (GameObject piece in Scenes.pieces)
        {
            // Time.time keeps growing across tests, so the lead time is set from now. An offset of
            // 0.04 s falls between frames two and three.
            piece.GetComponent<PieceOfCanvas>().leadTime = Time.time + 0.04f;
        }
        Play("", "");
        Assert.All(Springs(), distance => Assert.Equal(3f, distance));
        Play("", "");
        // Frames three and four are past the lead time and shrink each spring by 0.0001, then
        // 0.0002.
        Assert.All(Springs(), distance => Assert.Equal(3 - 0.0001f - 0.0002f, distance, 5));
        Play(Repeat("", 300));
        Assert.All(Springs(), distance => Assert.Equal(0.005f, distance));
    }

    [Fact]
    public void CreateSegmentsChainsHingedSegmentsFromTheStartObjectToTheEndObject()
    {
        Load("MainMenu");
        var chain = new GameObject("WebChain").AddComponent<WebChain>();
        chain.segmentTypes = Enumerable.Range(0, 5).Select(i => Body("segment" + i, 0)).ToArray();
        GameObject from = Body("from", -0.5f), to = Body("to", 1.5f);
        Play("");
        chain.CreateSegments(new Vector3(0, 0, 0), new Vector3(1, 0, 0), Quaternion.identity, from, to);
        Assert.Equal(new[] { 0f, 0.4f, 0.8f }, chain.segments.Select(s => s.transform.position.x));
        Assert.All(chain.segments, s => Assert.Same(chain.transform, s.transform.parent));
        var joints = chain.segments.Select(s => s.GetComponent<HingeJoint2D>());
        Assert.Equal(new[] { (from, 0.5f), (chain.segments[0], 0.2f), (chain.segments[1], 0.2f) }, joints.Select(j => (j.connectedBody.gameObject, j.connectedAnchor.x)));
        HingeJoint2D end = to.GetComponent<HingeJoint2D>();
        Assert.Same(chain.segments[2], end.connectedBody.gameObject);
        Assert.Equal(-0.5f, end.anchor.x);
    }

    private static GameObject Body(string name, float x)
    {
        var body = new GameObject(name) { layer = 9 };
        body.transform.position = new Vector3(x, 0, 0);
        body.AddComponent<Rigidbody2D>();
        return body;
    }
}
