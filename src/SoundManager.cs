using UnityEngine;

public class SoundManager : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Held by the Home scene and kept across scene loads, so InGame plays through the same source.
    /// </summary>
    public static SoundManager Ins;

    private void Awake()
    {
        // Only the first instance is stored in Ins and kept across scene loads; a later one is
        // destroyed.
        if (Ins == null)
        {
            Ins = this;
            DontDestroyOnLoad(this);
        }
        else
            Destroy(gameObject);
    }
    #endregion

    public enum SoundType
    {
        Button,
        LevelUp,
        LineClear
    }

    public AudioSource audioSource;
    public AudioClip buttonSound;
    public AudioClip levelUpSound;
    public AudioClip lineClearSound;

    public void PlaySingle(SoundType type)
    {
        switch (type)
        {
            case SoundType.Button:
                audioSource.PlayOneShot(buttonSound);
                break;
            case SoundType.LevelUp:
                audioSource.PlayOneShot(levelUpSound);
                break;
            case SoundType.LineClear:
                audioSource.PlayOneShot(lineClearSound);
                break;
        }
    }

    /// <summary>
    /// Turns all sound off, and on again at the next call.
    /// </summary>
    public void SoundSwitch()
    {
        audioSource.mute = !audioSource.mute;
    }
}
