/*
 * Plays the game's sounds by audio id through MasterAudio: the audio table (CAudioDataMgr) gives
 * the sound name MasterAudio knows. One background music plays at a time. The music and sound
 * mute switches are kept through StateStorage, so a restart finds them as they were left. Looping
 * itself is set on the sound in MasterAudio; a looped sound plays until StopSound or until the
 * sound is muted.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using XLua;

[Hotfix]
public class AudioManager
{
    #region 单例
    public static readonly AudioManager Instance = new AudioManager();

    private AudioManager()
    {
        bMusicMute = StateStorage.LoadData<bool>(MusicMuteKey);
        bSoundMute = StateStorage.LoadData<bool>(SoundMuteKey);
    }
    #endregion

    #region 成员变量
    private const string MusicMuteKey = "AudioMusicMuteState";
    private const string SoundMuteKey = "AudioSoundMuteState";
    private bool bMusicMute;
    private bool bSoundMute;
    /// <summary>
    /// Name of the background music chosen last, kept while the music is muted so that unmuting
    /// plays it again; null before any.
    /// </summary>
    private string CurBGSoundName;
    /// <summary>
    /// Looped sounds that are playing now.
    /// </summary>
    private readonly HashSet<string> LoopSoundSet = new HashSet<string>();
    #endregion

    #region 静音状态
    /// <summary>
    /// true silences the background music; saved at once.
    /// </summary>
    public bool MusicMuteState
    {
        get
        {
            return bMusicMute;
        }
        set
        {
            if (bMusicMute == value)
            {
                return;
            }
            bMusicMute = value;
            StateStorage.SaveData(MusicMuteKey, value);
            if (CurBGSoundName != null)
            {
                if (value)
                {
                    MasterAudio.StopAllOfSound(CurBGSoundName);
                }
                else
                {
                    MasterAudio.PlaySound(CurBGSoundName);
                }
            }
        }
    }

    /// <summary>
    /// true silences the sounds (muting also stops the looped ones); saved at once.
    /// </summary>
    public bool SoundMuteState
    {
        get
        {
            return bSoundMute;
        }
        set
        {
            if (bSoundMute == value)
            {
                return;
            }
            bSoundMute = value;
            StateStorage.SaveData(SoundMuteKey, value);
            if (value)
            {
                foreach (string Name in LoopSoundSet)
                {
                    MasterAudio.StopAllOfSound(Name);
                }
                LoopSoundSet.Clear();
            }
        }
    }
    #endregion

    #region 播放
    /// <summary>
    /// Plays a sound unless sounds are muted. Loop marks a sound that plays until StopSound.
    /// </summary>
    public void PlaySound(UInt32 ID, bool Loop = false)
    {
        string Name;
        if (bSoundMute || !GetAudioName(ID, out Name))
        {
            return;
        }
        if (Loop)
        {
            LoopSoundSet.Add(Name);
        }
        MasterAudio.PlaySound(Name);
    }

    /// <summary>
    /// Stops a looped sound started by PlaySound.
    /// </summary>
    public void StopSound(UInt32 ID)
    {
        string Name;
        if (GetAudioName(ID, out Name) && LoopSoundSet.Remove(Name))
        {
            MasterAudio.StopAllOfSound(Name);
        }
    }

    /// <summary>
    /// Switches the background music. The same music already chosen keeps playing unless Restart
    /// is true. The music loops by its MasterAudio setting.
    /// </summary>
    public void PlayBGSound(UInt32 ID, bool Loop, bool Restart)
    {
        string Name;
        if (!GetAudioName(ID, out Name) || (Name == CurBGSoundName && !Restart))
        {
            return;
        }
        if (CurBGSoundName != null && !bMusicMute)
        {
            MasterAudio.StopAllOfSound(CurBGSoundName);
        }
        CurBGSoundName = Name;
        if (!bMusicMute)
        {
            MasterAudio.PlaySound(Name);
        }
    }

    private bool GetAudioName(UInt32 ID, out string Name)
    {
        CAudioData AudioData = null;
        Name = null;
        if (!CGameDataMgr.Instance.AudioDataMgr.GetAudioData(ID, out AudioData))
        {
            DebugLog.LogWarning(string.Format("Audio id {0} is not in the audio table", ID));
            return false;
        }
        Name = AudioData.AudioName;
        return true;
    }
    #endregion
}
