/*
 * Sets the Text's words and colour, shows it, and hides it again after the given seconds, which
 * are waited in a coroutine started on this behaviour.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NotificationView : MonoBehaviour
{
    public Text Text;

    public void ShowNotify(string text, Color color, float seconds)
    {
        StartCoroutine(ShowNotifyAction(text, color, seconds));
    }
    IEnumerator ShowNotifyAction(string text, Color color, float seconds)
    {
        Text.text = text;
        Text.color = color;
        Text.gameObject.SetActive(true);

        yield return new WaitForSeconds(seconds);

        Text.gameObject.SetActive(false);
    }
}
