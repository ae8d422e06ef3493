/*
 * Handles menu button actions. Scene loads wait 0.2 real-time seconds, so they still run while the
 * game is paused. Mute stores the flag in player prefs and sets the global listener volume.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Actions : MonoBehaviour {
    public void LoadScene(string name) {
        StartCoroutine(LoadSceneAfterDelay(name));
    }

    IEnumerator LoadSceneAfterDelay(string name) {
        yield return CoroutineUtil.WaitForRealSeconds(0.2f);
        SceneManager.LoadScene(name);
        yield break;
    }

    public void Quit() {
        Application.Quit();
    }

    public void SetVolume(bool mute) {
        // Stores 1 for muted and 0 otherwise, which MainLogic reads back at startup to set its
        // sound toggle.
        PlayerPrefs.SetInt("IsMute", mute ? 1 : 0);
        AudioListener.volume = mute ? 0 : 1;
    }

    static class CoroutineUtil
    {
        public static IEnumerator WaitForRealSeconds(float time)
        {
            float start = Time.realtimeSinceStartup;
            // Time.realtimeSinceStartup ignores Time.timeScale, so this wait ends even when
            // timeScale is 0.
            while (Time.realtimeSinceStartup < start + time)
            {
                yield return null;
            }
        }
    }
}
