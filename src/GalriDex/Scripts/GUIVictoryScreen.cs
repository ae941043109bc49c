using UnityEngine;
using System.Collections;

// The end-of-level screen (won or lost): results, star rating and the player's level progress.
public class GUIVictoryScreen : MonoBehaviour {
    public UILabel playerLevelTxt;
    public UILabel levelHPPercentage;
    public UILabel levelName;
    public UILabel goldEarnedTxt;
    public Transform starsWin;
    public Transform starsFail;
    public UISlider levelProgress;              // progress toward the next player level
    public float levelAnimTime = 1.0f;
    public GameObject pauseMenu;                // hidden while the screen shows

    public void SetStarRating(int rating) {
        starsWin.gameObject.SetActive(true);
        starsFail.gameObject.SetActive(true);
        for (int i = 0; i < starsWin.childCount; ++i) {
            starsWin.GetChild(i).gameObject.SetActive(i < rating);
            starsFail.GetChild(i).gameObject.SetActive(i >= rating);
        }
    }

    // Ranges are (start, end) of units slain for the old and the new level; levelUpOffset is
    // (units slain at the last level-up) - (units slain before this level), as the modes give it.
    public void AnimateToNewLevel(int oldLevel, int newLevel, Vector2 oldRange, Vector2 newRange, int unitsSlain, int levelUpOffset) {
        StartCoroutine(AnimateLevel(oldLevel, newLevel, oldRange, newRange, unitsSlain, -levelUpOffset));
    }

    IEnumerator AnimateLevel(int oldLevel, int newLevel, Vector2 oldRange, Vector2 newRange, int unitsSlain, int progress) {
        float from = (progress - oldRange.x) / (oldRange.y - oldRange.x);
        float to = newLevel > oldLevel ? 1.0f : (progress + unitsSlain - oldRange.x) / (oldRange.y - oldRange.x);
        yield return StartCoroutine(TweenSlider(from, to));

        if (newLevel > oldLevel) {
            // The count starts again at the level-up, toward newRange.
            playerLevelTxt.text = newLevel.ToString();
            levelProgress.sliderValue = 0.0f;
        }
    }

    IEnumerator TweenSlider(float from, float to) {
        float tweenStartTime = Time.time;
        while (tweenStartTime + levelAnimTime > Time.time) {
            float T = 1.0f - ((tweenStartTime + levelAnimTime) - Time.time) / levelAnimTime;
            levelProgress.sliderValue = Mathf.Lerp(from, to, Mathf.Clamp(T, 0.0f, 1.0f));
            yield return null;
        }
        levelProgress.sliderValue = to;
    }

    public void HidePauseMenu() {
        pauseMenu.SetActive(false);
    }

    public void PlayAnim() {
        if (animation) {
            animation.Play();
        }
    }
}
