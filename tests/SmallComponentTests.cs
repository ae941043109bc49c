/*
 * Checks single components, each in a scene set up by Host.Build or loaded by name: drum hits,
 * resolution scaling, animation events, spawn bursts, the menu brush, the palette button and
 * sprite facing. Spawned copies are found by the "(Clone)" suffix that Object.Instantiate adds to
 * their names. Player makes prefabs with an AudioSource so that their copies can play the clip
 * they are given.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SmallComponentTests : GameTest {
	/// <summary>
	/// Matching on the "(Clone)" suffix leaves out the prefab itself.
	/// </summary>
	static GameObject[] Clones(string name) { return Host.SceneObjects.Where(o => o.name == name + "(Clone)").ToArray(); }

	static GameObject Player(string name) {
		GameObject p = Host.NewPrefab(name);
		p.AddComponent<AudioSource>();
		return p;
	}

	/// <summary>
	/// Each clip lasts half a second.
	/// </summary>
	static AudioClip Clip(string name) { return new AudioClip { name = name, length = 0.5f }; }

	[Fact]
	public void DrumsPlayARandomClipThroughANewAudioEffectEveryInterval() {
		AudioClip[] clips = { Clip("Bom"), Clip("Tak"), Clip("Dum") };
		GameObject hit = Player("DrumHit");
		Host.Build(() => {
			DrumSoundcontroller d = new GameObject("Drums").AddComponent<DrumSoundcontroller>();
			d.sounds = clips;
			d.audioEffect = hit;
		});
		Host.Run(1.4f, 0.05f);
		Assert.Empty(Clones("DrumHit"));
		Host.Run(0.3f, 0.05f);
		Assert.Single(Clones("DrumHit"));
		Assert.True(Clones("DrumHit")[0].audio.isPlaying);
		Host.Run(1.3f, 0.05f);
		Assert.Single(Clones("DrumHit"));
		Host.Run(12f, 0.05f);
		GameObject[] hits = Clones("DrumHit");
		Assert.Equal(9, hits.Length);
		Assert.All(hits, h => Assert.Contains(h.audio.clip, clips));
		Assert.True(hits.Select(h => h.audio.clip).Distinct().Count() > 1);
	}

	[Theory]
	[InlineData(532, 1f)]
	[InlineData(798, 1.5f)]
	[InlineData(266, 0.5f)]
	public void UiScalesByScreenWidthOver532(int width, float scaleX) {
		int old = Screen.width;
		Screen.width = width;
		try {
			GameObject ui = null;
			Host.Build(() => { ui = new GameObject("Ui"); ui.AddComponent<ScaleUiForResolution>(); });
			Host.Step();
			Assert.Equal(scaleX, ui.transform.localScale.x, 4);
			Assert.Equal(1f, ui.transform.localScale.y);
		} finally { Screen.width = old; }
	}

	[Fact]
	public void AnimationEventsSpawnClipAndEffectAtTheObject() {
		AudioClip[] clips = { Clip("Swish"), Clip("Splat") };
		GameObject player = Player("SoundPlayer"), burst = Host.NewPrefab("Burst"), drip = Host.NewPrefab("Drip");
		GameObject g = null;
		Host.Build(() => {
			g = new GameObject("Animated");
			g.transform.position = new Vector3(2f, 0f, 3f);
			SoundEvent s = g.AddComponent<SoundEvent>();
			s.audioClip = clips;
			s.audioPlayer = player;
			g.AddComponent<ParticleEvent>().particleEffects = new[] { burst, drip };
		});
		// Index 1 selects clips[1] and particleEffects[1], so only Drip spawns, positioned at the
		// object and parented to it.
		g.SendMessage("PlaySound", 1);
		g.SendMessage("PlayParticleEffect", 1);
		GameObject sound = Assert.Single(Clones("SoundPlayer")), effect = Assert.Single(Clones("Drip"));
		Assert.Same(clips[1], sound.audio.clip);
		Assert.True(sound.audio.isPlaying);
		Assert.Equal(g.transform.position, sound.transform.position);
		Assert.Equal(g.transform.position, effect.transform.position);
		Assert.Same(g.transform, effect.transform.parent);
		Assert.Empty(Clones("Burst"));
	}

	[Fact]
	public void SpawnBurstTakesTheUnitsColour() {
		// Every colour key of the spawned burst is set to the unit's colour, and the number of
		// keys matches the prefab.
		Prefabs.Build();
		Unit unit = null;
		Host.Build(() => unit = ((GameObject)Object.Instantiate(Prefabs.palette[0], Vector3.zero, Quaternion.identity)).GetComponent<Unit>());
		Host.Run(1f, 0.05f);
		Color[] colours = Assert.Single(Clones("SpawnEffect")).GetComponent<ParticleAnimator>().colorAnimation;
		Assert.Equal(Prefabs.spawnEffect.GetComponent<ParticleAnimator>().colorAnimation.Length, colours.Length);
		Assert.All(colours, c => Assert.Equal(unit.unitColor, c));
	}

	[Fact]
	public void MenuBrushPaintsAcrossWhileTheSliderFills() {
		Host.LoadScene("MainMenu");
		BrushPainting bp = Object.FindObjectsOfType<BrushPainting>().Single();
		float X(Transform t) { return t.position.x; }
		// At 0.55 s the brush is halfway between its starting anchor and its start-painting
		// anchor, and the slider is still at 0.
		Host.Run(0.55f, 0.05f);
		Assert.Equal((X(bp.brushStartingAnchor) + X(bp.startPaintingAnchor)) / 2f, X(bp.brush), 1);
		Assert.Equal(0f, bp.uiSlider.sliderValue);
		// By 1.2 s the slider is partly filled and the brush is between the painting anchors; at
		// 1.65 s the slider is full, and by 2.85 s the brush rests on its ending anchor.
		Host.Run(0.65f, 0.05f);
		Assert.InRange(bp.uiSlider.sliderValue, 0.1f, 0.5f);
		Assert.InRange(X(bp.brush), X(bp.startPaintingAnchor) + 0.1f, X(bp.donePaintingAnchor) - 0.1f);
		Host.Run(0.45f, 0.05f);
		Assert.Equal(1f, bp.uiSlider.sliderValue);
		Host.Run(1.2f, 0.05f);
		Assert.Equal(bp.brushEndingAnchor.position, bp.brush.position);
	}

	[Fact]
	public void PaletteButtonLoopsOrStopsItsAnimation() {
		Host.LoadScene("MainMenu");
		AnimatingMenuItem item = Host.SceneObjects.Single(o => o.name == "PaletteDoneButton").GetComponent<AnimatingMenuItem>();
		Host.Run(3f, 0.05f);
		Assert.True(item.animation.isPlaying);	// the full starting palette animates its continue button
		// Switching off stops the animation and sets WrapMode.Once; switching on loops it again.
		item.SetAnimating(false);
		Assert.False(item.animation.isPlaying);
		Assert.Equal(WrapMode.Once, item.animation.wrapMode);
		item.SetAnimating(true);
		Host.Run(3f, 0.05f);
		Assert.True(item.animation.isPlaying);
		Assert.Equal(WrapMode.Loop, item.animation.wrapMode);
	}

	[Fact]
	public void AngleTestFacesTheTargetMirroringBelow180() {
		AngleTest at = null;
		Transform target = null;
		Host.Build(() => {
			at = new GameObject("Viewer").AddComponent<AngleTest>();
			target = new GameObject("Target").transform;
			GameObject sprite = new GameObject("Sprite");
			sprite.transform.parent = at.transform;
			sprite.transform.localScale = new Vector3(2f, 1f, 1f);
			at.sprite = sprite.AddComponent<Animator>();
			at.target = target;
			at.moving = true;
		});
		// From the origin, a target at (1,1) gives 315, (1,0) gives 270, (-1,0) gives 90 with the
		// sprite's x scale negated, and (0,-1) gives 180 unmirrored.
		foreach ((float x, float z, float angle, float scaleX) in new[] { (1f, 1f, 315f, 2f), (1f, 0f, 270f, 2f), (-1f, 0f, 90f, -2f), (0f, -1f, 180f, 2f) }) {
			target.position = new Vector3(x, 0f, z);
			Host.Step();
			Assert.Equal(angle, at.sprite.GetFloat("Direction"), 2);
			Assert.Equal(scaleX, at.sprite.transform.localScale.x);
		}
		Assert.True(at.sprite.GetBool("Moving"));
		Assert.False(at.sprite.GetBool("Attacking"));
		at.attacking = true;
		Host.Step();
		Assert.True(at.sprite.GetBool("Attacking"));
	}
}
