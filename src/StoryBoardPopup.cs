/*
 * Opens the popup, puts in its background and board pictures one frame apart, plays the voice
 * through the music player, and closes itself after the given seconds.
 */
using UnityEngine;
using System.Collections;

public class StoryBoardPopup : BasePopUp
{
    public SpriteRenderer bg;
    public SpriteRenderer board;

    public static StoryBoardPopup ShowStoryBoard(string bgPath, string boardPath, string voicePath, float seconds)
    {
        StoryBoardPopup popUp = Show<StoryBoardPopup>("StoryBoardPopup");
        popUp.StartCoroutine(popUp.PlayStory(bgPath, boardPath, voicePath, seconds));
        return popUp;
    }

    IEnumerator PlayStory(string bgPath, string boardPath, string voicePath, float seconds)
    {
        yield return LoadSpriteAndReplace(bgPath, bg);
        yield return LoadSpriteAndReplace(boardPath, board);
        // The wait starts only once both pictures are in.
        AudioManager.Instance.PlayMusic(voicePath);
        yield return new WaitForSeconds(seconds);
        Close();
    }
}
