/*
 * Main menu handlers. Each mode button stores the chosen mode in the static GameModeSelected,
 * which Game reads after the InGame scene loads, then starts loading that scene asynchronously.
 * The other buttons play a click and either open a web page or toggle sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Home : MonoBehaviour
{
    public static Game.GameMode GameModeSelected = Game.GameMode.Normal;

    private AsyncOperation async;

    private void Update()
    {
        if (async == null)
            return;
    }

    public void NormalModeButton()
    {
        // A second tap while the InGame scene loads neither loads it again nor changes the mode.
        if (async != null)
            return;
        SoundManager.Ins.PlaySingle(SoundManager.SoundType.Button);
        GameModeSelected = Game.GameMode.Normal;
        StartCoroutine(LoadScene());
    }

    public void TimeModeButton()
    {
        if (async != null)
            return;
        SoundManager.Ins.PlaySingle(SoundManager.SoundType.Button);
        GameModeSelected = Game.GameMode.Time;
        StartCoroutine(LoadScene());
    }

    public void RateGame()
    {
        SoundManager.Ins.PlaySingle(SoundManager.SoundType.Button);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.brickgame");
    }

    public void SoundButton()
    {
        SoundManager.Ins.PlaySingle(SoundManager.SoundType.Button);
        SoundManager.Ins.SoundSwitch();
    }

    private System.Collections.IEnumerator LoadScene()
    {
        // Keeping the operation in async is what makes later mode taps return early.
        async = SceneManager.LoadSceneAsync("InGame");
        yield return 0;
    }
}
