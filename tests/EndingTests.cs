/*
 * Plays the ending (scene 5) through two speeches, the scrolling outro and two captions, checking
 * sprites, bubble text and position, caption growth and the continue arrow. A key completes a line
 * that is still typing; the next key moves on, and Return and Space both serve. The first test
 * leaves for scene 1 after the last caption, and the second shows that a key during a typing
 * caption only completes it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EndingTests : GameTest
{
	static string Text(string name) => Get<Text>(name).text;
	static Vector2 Size(string name) => ((RectTransform)Find(name).transform).sizeDelta;
	/// <summary>
	/// The arrow is the cutscene's sign that it waits for a key.
	/// </summary>
	static bool Arrow => Globals.me.cutsceneArrow.activeSelf;

	/// <summary>Runs frames until the named object is active.</summary>
	static void Until(string name)
	{
		// Gives up silently after 300 frames, leaving the following assertions to catch a caption
		// that never appears.
		for (int i = 0; i < 300 && !Find(name).activeSelf; i++) Frames(1);
	}

	/// <summary>Past the thinking pause: the first line completed by one key, the second said by the next, closed by a third.</summary>
	static void Speeches()
	{
		// 110 frames clear the thinking pause before the first line starts.
		Frames(110);
		Frames(1, KeyCode.Return);
		Frames(2);
		Frames(1, KeyCode.Space);
		Frames(2);
		Frames(1, KeyCode.Return);
	}

	[Fact]
	public void EndingPlaysThroughAndReturnsToBoot()
	{
		Load(5);
		Frames(20);
		Assert.Equal("heroineThink", Get<SpriteRenderer>("Heroine").sprite.name);
		Assert.Equal("hunterThink", Get<SpriteRenderer>("Hunter").sprite.name);
		Frames(90);
		Assert.Equal("heroineIdle", Get<SpriteRenderer>("Heroine").sprite.name);
		// The whole line is already in the text with tags added; stripping them gives the line,
		// and the raw text opens with the begin tag while it types.
		Assert.Equal("We made it.", SpeechBubble.me.text.text.Replace(SpeechBubble.tagBegin, "").Replace(SpeechBubble.tagEnd, ""));
		Assert.StartsWith(SpeechBubble.tagBegin + "We", SpeechBubble.me.text.text);
		Assert.False(SpeechBubble.me.isComplete);
		Assert.False(Arrow);
		Frames(1, KeyCode.Return);
		Frames(2);
		Assert.True(SpeechBubble.me.isComplete);
		Assert.True(Arrow);
		Frames(1, KeyCode.Space);
		Assert.Contains("The night is over.", SpeechBubble.me.text.text);
		// The second line's bubble sits 1.8 units above the hunter's first child.
		Assert.Equal(Find("Hunter").transform.GetChild(0).position + new Vector3(0, 1.8f, 0), SpeechBubble.me.transform.position);
		Frames(2);
		Frames(1, KeyCode.Return);
		Frames(2);
		Assert.False(SpeechBubble.me.gameObject.activeSelf);
		Assert.True(Get<BgScrollDown>("Outro").enabled);

		Until("CaptionPanel0");
		Frames(10);
		Assert.InRange(Text("Caption0").Length, 2, 10);
		Assert.InRange(Size("CaptionPanel0").x, 17, 639);
		float y = Find("City").transform.position.y;
		Assert.True(y < 1);
		// 400 frames finish both captions: full text, the panel at 640 by 48, city at -5 and sky
		// at 2.
		Frames(400);
		Assert.Equal("And so the city slept again.", Text("Caption0"));
		Assert.Equal("Thanks for playing!", Text("Caption1"));
		Assert.Equal(new Vector2(640, 48), Size("CaptionPanel0"));
		Assert.Equal(-5, Find("City").transform.position.y, 3);
		Assert.Equal(2, Find("Sky").transform.position.y, 3);
		Assert.True(Arrow);
		y = Find("CaptionPanel0").transform.position.y;
		Assert.True(y > -200);

		// A key with the arrow up sets goFast, hides the arrow and lifts the panel more than 3
		// units in 10 frames; 150 frames later scene 1 is active.
		Frames(1, KeyCode.Return);
		Assert.True(CaptionExpander.goFast);
		Assert.False(Arrow);
		Frames(10);
		Assert.True(Find("CaptionPanel0").transform.position.y > y + 3);
		Frames(150);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
	}

	[Fact]
	public void KeyDuringCaptionCompletesAndExpandsIt_LastOneDoesNotClose()
	{
		Load(5);
		Speeches();
		Until("CaptionPanel0");
		Frames(4);
		Assert.True(Text("Caption0").Length < 5);
		Frames(1, KeyCode.Return);
		Frames(2);
		Assert.Equal("And so the city slept again.", Text("Caption0"));
		Assert.Equal(new Vector2(640, 48), Size("CaptionPanel0"));

		Until("CaptionPanel1");
		Frames(3);
		Assert.True(Size("CaptionPanel1").x < 100);
		Frames(1, KeyCode.Space);
		Frames(4);
		Assert.Equal("Thanks for playing!", Text("Caption1"));
		Assert.Equal(new Vector2(640, 48), Size("CaptionPanel1"));
		// A key on the last caption only completes it: 60 frames on, the arrow waits, goFast is
		// off and scene 5 stays.
		Frames(60);
		Assert.True(Arrow);
		Assert.False(CaptionExpander.goFast);
		Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
	}
}
