/*
 * Plays background music and sound effects through the two AudioSources of an AudioSystem
 * component, which registers itself from Awake and immediately starts "bgm0". The on/off switches
 * persist in PlayerPrefs, and every play call checks them before loading a clip from the bgm or
 * sound bundle.
 */
using UnityEngine;

public class AudioMgr : Singleton<AudioMgr>
{
    private AudioSystem _audioSystem;

    public bool RegisterAudioSource(AudioSystem audioSystem)
    {
        _audioSystem = audioSystem;
        return PlayBgm("bgm0", 0.3f);
    }

    public bool GetBgmFlag()
    {
        // Stored inverted, so 0 means on; since PlayerPrefs.GetInt returns 0 for a missing key,
        // music is on by default.
        return PlayerPrefs.GetInt("bgm") == 0 ? true : false;
    }

    public void SetBgmFlag(bool flag)
    {
        // Needs RegisterAudioSource to have run first, because _audioSystem is null until then.
        _audioSystem.Bgm.volume = flag ? 1 : 0;
        PlayerPrefs.SetInt("bgm", flag ? 0 : 1);
        //打开背景音乐开关
        if (flag)
        {
            PlayBgm("bgm0", 0.3f);
        }
    }

    public bool GetSoundFlag()
    {
        return PlayerPrefs.GetInt("sound") == 0 ? true : false;
    }

    public void SetSoundFlag(bool flag)
    {
        _audioSystem.Sound.volume = flag ? 1 : 0;
        PlayerPrefs.SetInt("sound", flag ? 0 : 1);
    }

    public bool PlayBgm(string name, float volume = 1f)
    {
        if (!GetBgmFlag())
        {
            return false;
        }

        var clip = AssetBundleMgr.LoadRes<AudioClip>(AssetBundlePath.Bgm, name);
        if (clip == null)
            return false;

        _audioSystem.Bgm.clip = clip;
        _audioSystem.Bgm.Play();
        return true;
    }

    public bool PlaySound(string name, float volume = 1f)
    {
        if (!GetSoundFlag())
        {
            return false;
        }

        var clip = AssetBundleMgr.LoadRes<AudioClip>(AssetBundlePath.Sound, name);
        if (clip == null)
            return false;
        // Replaces the clip on the single sound source and cuts off whatever it was playing;
        // PlayOneSound overlaps sounds instead by using PlayOneShot.
        _audioSystem.Sound.clip = clip;
        _audioSystem.Sound.Play();
        return true;
    }

    public bool PlayOneSound(string name, float volume = 1f)
    {
        if (!GetSoundFlag())
        {
            return false;
        }

        var clip = AssetBundleMgr.LoadRes<AudioClip>(AssetBundlePath.Sound, name);
        if (clip == null)
            return false;

        _audioSystem.Sound.PlayOneShot(clip);
        return true;
    }

    public bool PlayOneSound(AudioClip clip, float volume = 1f)
    {
        if (!GetSoundFlag())
        {
            return false;
        }

        if (clip == null)
            return false;

        _audioSystem.Sound.PlayOneShot(clip);
        return true;
    }
}

public class AudioSystem : MonoBehaviour
{
    public AudioSource Bgm;
    public AudioSource Sound;

    void Awake()
    {
        Singleton<AudioMgr>.Instance.RegisterAudioSource(this);
    }

    private void OnApplicationPause(bool focus)
    {
        // Unity passes true when the application pauses, so music stops while the app is in the
        // background and plays again on return.
        if (focus)
        {
            Bgm.Pause();
        }
        else
        {
            Bgm.Play();
        }
    }
}
