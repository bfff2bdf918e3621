/*
 * Slides the map page's top buttons into view and binds the sound toggle to a saved "audio"
 * preference, where 1 means sound on and a toggled-on button means muted. ShowUI staggers the
 * slides with 0, 0.1, 0.2 and 0.4 s delays and matching rope sounds, then reads the preference and
 * subscribes OnAudioChange. ShowSkip and HideSkip slide the skip button in or out, and its touch
 * scaling is enabled only while it is shown.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MapUIController : MonoBehaviour
{
	public Toggle btnSound;
    public RectTransform btnHome;
    public RectTransform btnMoregame;
    public RectTransform btnStore;
    public RectTransform btnSkip;
    public TalkUIController m_TalkUI;

	public void Init()
	{
	}

    public IEnumerator ShowUI() {
        yield return new WaitForSeconds(0.1f);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        (btnSound.transform as RectTransform).DOAnchorPosY(-50, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);

        int audio = PlayerPrefs.GetInt("audio", 1);
        // Set before the listener is added, so restoring the saved state plays no click and does
        // not rewrite the preference.
        btnSound.isOn = audio == 0;
        btnSound.onValueChanged.AddListener(OnAudioChange);
    }

    private void OnAudioChange(bool flag)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        btnSound.isOn = flag;
        PlayerPrefs.SetInt("audio", flag ? 0 : 1);
        // Mutes globally through AudioListener.volume; Save writes the preference to disk right
        // away.
        AudioListener.volume = flag ? 0 : 1;
        PlayerPrefs.Save();
    }

    public void ShowSkip() {
        btnSkip.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        btnSkip.GetComponent<UITouchScale>().enabled = true;
    }

    public void HideSkip() {
        btnSkip.DOAnchorPosY(55, 0.2f).SetEase(Ease.OutBack);
        btnSkip.GetComponent<UITouchScale>().enabled = false;
    }
}
