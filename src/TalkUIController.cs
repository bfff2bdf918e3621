/*
 * Shows one dialogue bubble at a time, taken from the left or right set by style index, with its
 * sprite loaded by BaseLoader and its voice played on AudioManager's music channel. Show hides
 * every bubble and stops the last remembered voice before it shows the new line. m_VoicePath keeps
 * that voice for StopSound, which OnClickNext calls before it invokes onNext.
 */
using UnityEngine;
using System;

// The dialogue bubbles: each shows a picture of its line and plays its voice.
public class TalkUIController : MonoBehaviour
{
    public SpriteRenderer[] leftBubbles;    // by bubble style
    public SpriteRenderer[] rightBubbles;
    public GameObject btnNext;
    public Action onNext;

    string m_VoicePath;

    public void ShowRight(string imagePath, string voicePath, bool flip, int style = 0)
    {
        // style indexes the array directly, so a style past its length throws
        // IndexOutOfRangeException.
        Show(rightBubbles[style], imagePath, voicePath, flip);
    }

    public void ShowLeft(string imagePath, string voicePath, bool flip, int style = 0)
    {
        Show(leftBubbles[style], imagePath, voicePath, flip);
    }

    // flip: the bubble is mirrored.
    void Show(SpriteRenderer bubble, string imagePath, string voicePath, bool flip)
    {
        Hide();
        bubble.gameObject.SetActive(true);
        bubble.sprite = BaseLoader.LoadSprite(imagePath);
        Vector3 scale = bubble.transform.localScale;
        // Abs makes flip absolute rather than a toggle: an x scale of -2 becomes 2 when not
        // flipped and -2 when flipped, whatever it was before.
        scale.x = Mathf.Abs(scale.x) * (flip ? -1f : 1f);
        bubble.transform.localScale = scale;
        StopSound();
        if (!string.IsNullOrEmpty(voicePath))
        {
            m_VoicePath = voicePath;
            AudioManager.Instance.PlayMusic(voicePath);
        }
    }

    public void Hide()
    {
        foreach (SpriteRenderer bubble in leftBubbles)
        {
            bubble.gameObject.SetActive(false);
        }
        foreach (SpriteRenderer bubble in rightBubbles)
        {
            bubble.gameObject.SetActive(false);
        }
    }

    public void ShowNextBtn()
    {
        btnNext.SetActive(true);
    }

    public void OnClickNext()
    {
        StopSound();
        if (onNext != null)
        {
            onNext();
        }
    }

    public void StopSound()
    {
        if (m_VoicePath != null)
        {
            AudioManager.Instance.StopMusicByPath(m_VoicePath);
        }
    }
}
