/*
 * Runs the intro or outro cinematic: a fixed, timed art sequence on the board's castle and
 * weather, alongside a chain of voiced subtitles. Play stores the prefix and starts both.
 * PlayNextSubtitle waits a configured or clip-derived time and fades the current subtitle out,
 * then shows the next one, whose fade-in completion schedules the following wait, or reports
 * OnIntroOutroCompleted to the parent. The skip button appears after two seconds and reports
 * completion the same way. When closing, the parent calls Pause and FadeOutSound to stop the art
 * coroutine, the subtitle tweens and the audio.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class IntroOutroKeeper : MonoBehaviour
{
    private const float SHOW_SUBTITLE_TIME = 0.5f;
    private const float HIDE_SUBTITLE_TIME = 0.25f;

    /// <summary>
    /// Castle zoom range: in from 0.55 towards 1.0, then back out.
    /// </summary>
    private const float MIN_SCALE = 0.55f;
    private const float MAX_SCALE = 1.00f;

	/// <summary>
	/// Filled at the start of PlayArtSequence from the board's IntroAnimationKeeper, not from the
	/// inspector.
	/// </summary>
	[HideInInspector]
    public GameObject DayCastleObject;
    [HideInInspector]
    public GameObject WeatherObject;
    [HideInInspector]
    public SpriteRenderer CastleBack;
    [HideInInspector]
    public SpriteRenderer CastleTop;
    
	public CanvasGroup BlackFaderGroup;
	public CanvasGroup LogoGroup;

	public AudioSource ASource;
    public UIButton SkipButton;

	public Text AText;
	public CanvasGroup ATextGroup;

	/// <summary>
	/// Index of the current subtitle entry for _prefix; -1 also marks the end for
	/// ShowSubtitleTextOrComplete.
	/// </summary>
	private int _subtitlesId;
	private string _prefix;

	public List<ParticleSystem> RainParticles;
	public List<ParticleSystem> LightningParticles;

	public Sprite CastleBackSprite;
	public Sprite CastleTopSprite;

    public IEnumerator Play(string param)
	{
		ATextGroup.alpha = 0f;
		_prefix = param;
		_subtitlesId = -1;

        ASource.volume = Singleton<GameManager>.Instance.Player.VoiceVolume;

		// Started by name so Pause can stop it by the same string.
		StartCoroutine("PlayArtSequence");

		// This first call only waits; subtitle 0 appears after entry 0's delay.
		PlayNextSubtitle();

		SkipButton.gameObject.SetActive(false);
		Invoke("ShowSkipButton", 2f);

		// Play ends after one frame; the sequence goes on in the coroutine and tweens it started.
		yield return 0;
	}

	private void PlayNextSubtitle() 
	{
		_subtitlesId++;
		// Past the end of the list the chain stops with nothing scheduled.
		if (Singleton<GameManager>.Instance.GameData.XMLIntroOutroData[_prefix].Count <= _subtitlesId)
		{
			return;
		}

		float time = Singleton<GameManager>.Instance.GameData.XMLIntroOutroData[_prefix][_subtitlesId];

		// Once a voice clip has been loaded by the previous ShowSubtitleText, its length replaces
		// the configured delay, so the next subtitle waits for the previous line's voice.
		if (ASource.clip != null)
		{
			time = ASource.clip.length;
		}

		// Reaching the last entry sets -1, so after this wait the cinematic ends. The last entry's
		// text is not shown.
		if (Singleton<GameManager>.Instance.GameData.XMLIntroOutroData[_prefix].Count - 1 == _subtitlesId)
		{
			_subtitlesId = -1;
		}


		// The tween is keyed to AText's object, so FadeOutSound's cancel also drops this pending
		// call.
		LeanTween.delayedCall(AText.gameObject, time, () => {
			if (ATextGroup.alpha > 0f)
			{
				LeanTween.value(AText.gameObject, ATextGroup.alpha, 0f, HIDE_SUBTITLE_TIME).setOnUpdate((float val) => {
					ATextGroup.alpha = val;
				}).setOnComplete(() => {
					ShowSubtitleTextOrComplete();
				});
			}
			else 
			{
				ShowSubtitleTextOrComplete();
			}

		});
		
	}

	private void ShowSubtitleTextOrComplete()
	{
		if (_subtitlesId >= 0)
		{
			ShowSubtitleText();
		}
		else
		{
			// Completion goes by SendMessage to the parent object, where
			// IntroOutroUIController.OnIntroOutroCompleted receives it.
			transform.parent.SendMessage("OnIntroOutroCompleted");
		}
	}

	private void HideSubtitleText()
	{
		if (ATextGroup.alpha == 0f)
		{
			return;
		}


		LeanTween.value(AText.gameObject, ATextGroup.alpha, 0f, HIDE_SUBTITLE_TIME).setOnUpdate((float val) => {
			ATextGroup.alpha = val;
		});
	}

	private void ShowSubtitleText()
	{
		// E.g. prefix "intro" at index 2 gives "intro_2", used for both the text and the voice
		// clip.
		string key = _prefix + "_" + _subtitlesId.ToString();
		AText.text = Localer.GetText(key);

		LeanTween.value(AText.gameObject, ATextGroup.alpha, 1f, SHOW_SUBTITLE_TIME).setOnUpdate((float val) => {
			ATextGroup.alpha = val;
		}).setOnComplete(() => {
			// The next wait starts when the 0.5 s fade-in completes, so each step takes its delay
			// plus 0.5 s.
			PlayNextSubtitle();
		});


		ASource.clip = MusicManager.getSoundClip(key);
		ASource.Play();
	}

	public void Pause()
	{
		StopCoroutine("PlayArtSequence");
	}

	public void FadeOutSound(float time)
	{
		// Cancels all tweens on AText's object, including the pending subtitle chain, so nothing
		// advances after closing.
		LeanTween.cancel(AText.gameObject);
		HideSubtitleText();

		if (ASource.isPlaying)
		{
			// Fades to 0 over the given time, then stops; audio not playing is left alone.
			LeanTween.value(gameObject, ASource.volume, 0f, time).setOnUpdate((float val) => {
				ASource.volume = val;
			}).setOnComplete(() => {
				ASource.Stop();
			});
		}
		
	}

    private void ShowSkipButton()
    {
        SkipButton.gameObject.SetActive(true);
    }

    public void ButtonSkipOnClick()
    {
        SkipButton.Disable();
        LeanTween.cancel(SkipButton.gameObject);
        transform.parent.SendMessage("OnIntroOutroCompleted");
    }

	public IEnumerator PlayArtSequence()
	{
        // Needs an object tagged "Board" with an IntroAnimationKeeper; the board is hidden here
        // and IntroOutroUIController.Hide shows it again.
        GameObject board = GameObject.FindGameObjectWithTag("Board");
        IntroAnimationKeeper keeper = board.GetComponent<IntroAnimationKeeper>();

        board.SetActive(false);
        DayCastleObject = keeper.DayCastle;
        CastleBack = keeper.CastleBack;
        CastleTop = keeper.CastleTop;
        WeatherObject = keeper.WeatherObject;

		BlackFaderGroup.alpha = 1f;
		LogoGroup.alpha = 0f;

		DayCastleObject.SetActive(true);


		LeanTween.value(BlackFaderGroup.gameObject, 1f, 0f, 2f).setOnUpdate((float val) => {
			BlackFaderGroup.alpha = val;
		});

		// The zoom to 1.0 is set for 42.5 s but cancelled after 40 s, so it stops short of full
		// scale.
		DayCastleObject.transform.localScale = new Vector3(MIN_SCALE, MIN_SCALE, 1f);
		LeanTween.scale(DayCastleObject, new Vector3(MAX_SCALE, MAX_SCALE, 1f), 42.5f);
		yield return new WaitForSeconds(40);


		LeanTween.cancel(DayCastleObject);


		// Storm: rain at +1 s, lightning 0 at +2.5 s and lightning 1 at +3 s, while the fader
		// darkens over 3 s.
		LeanTween.delayedCall(1f, () => {
			RunRain();
		});

		LeanTween.delayedCall(2.5f, () => {
			RunLightning(0);
		});

		LeanTween.delayedCall(3f, () => {
			RunLightning(1);
		});

		LeanTween.value(BlackFaderGroup.gameObject, 0f, 1f, 3f).setOnUpdate((float val) => {
			BlackFaderGroup.alpha = val;
		});

		// Just past the 3 s fade, so the sprite swap happens under full black.
		yield return new WaitForSeconds(3.05f);

		LeanTween.cancel(DayCastleObject);

		CastleBack.sprite = CastleBackSprite;
		CastleTop.sprite = CastleTopSprite;

		LeanTween.scale(DayCastleObject, new Vector3(MIN_SCALE, MIN_SCALE, 1f), 50.5f);

		LeanTween.cancel(BlackFaderGroup.gameObject);
		LeanTween.value(BlackFaderGroup.gameObject, 1f, 0f, 3f).setOnUpdate((float val) => {
			BlackFaderGroup.alpha = val;
		});

		yield return new WaitForSeconds(50f);

		// Final 6 s fade to black with the logo in over 3 s; rain stops 8.5 s later, after the 7 s
		// wait and the logo fade-out begin.
		LeanTween.value(BlackFaderGroup.gameObject, 0f, 1f, 6f).setOnUpdate((float val) => {
			BlackFaderGroup.alpha = val;
		});

		LeanTween.value(LogoGroup.gameObject, 0f, 1f, 3f).setOnUpdate((float val) => {
			LogoGroup.alpha = val;
		});

		LeanTween.delayedCall(8.5f, () => {
			StopRain();
		});

		yield return new WaitForSeconds(7);

		LeanTween.value(LogoGroup.gameObject, 1f, 0f, 3f).setOnUpdate((float val) => {
			LogoGroup.alpha = val;
		});

        // Hides the castle's parent, which IntroOutroUIController.OpenForm activated.
        DayCastleObject.transform.parent.gameObject.SetActive(false);
	}

	private void RunRain()
	{
		for (int i = 0; i < RainParticles.Count; i++)
		{
			RainParticles[i].Play(true);
		}
	}

	private void StopRain()
	{
		for (int i = 0; i < RainParticles.Count; i++)
		{
			RainParticles[i].Stop(true);
		}
	}

	/// <summary>
	/// Only indices 0 and 1 are used, so LightningParticles needs at least two entries.
	/// </summary>
	private void RunLightning(int id)
	{
		LightningParticles[id].Play(true);
	}
}
