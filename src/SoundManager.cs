/*
 * Plays sound effects, looping background tracks, a looping bicycle clip and a shuffled music
 * playlist that is synced from a server list to mp3 files on disk. One persistent instance owns
 * the audio sources. When a scene whose name contains "Top" first becomes active, Update fetches
 * the server list and deletes stale local files. It then either asks the UpdateSound panel to
 * download missing files or loads the Top playlist. Loaded clips go into curListSoundSetting, and
 * listSound, a shuffled list of indexes, sets their order. Update starts the next clip whenever
 * music stops, unless isStop was set by entering a "Live" scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using static Networking.Api;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class SoundManager : MonoBehaviour
{
    public static bool ENABLE_FEATURE = true;
    /// <summary>
    /// Fallbacks when PlayerPrefs has no saved volume; the setters scale them again, so 0.1 music
    /// gives a source volume of 0.05.
    /// </summary>
    public const float DEFAULT_MUSIC_VOLUME = 0.1f;
    public const float DEFAULT_SOUND_VOLUME = 0.2f;
    /// <summary>
    /// Set by the first instance's Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static SoundManager Instance = null;
    public AudioSource EffectsSource;
    public AudioSource MusicSource;
    public AudioSource BicycleRunSource;
    public AudioClip[] effectClips;
    public AudioClip[] musicClips;
    public AudioClip[] bicycleRunClips;
    /// <summary>
    /// Bounds for the random pitch that RandomSoundEffect applies.
    /// </summary>
    public float LowPitchRange = 0.95f;
    public float HighPitchRange = 1.05f;
    /// <summary>
    /// Clips of the current playlist, in the order their loads finished; listSound holds indexes
    /// into this list.
    /// </summary>
    public List<AudioClip> curListSoundSetting = new List<AudioClip>();
    /// <summary>
    /// Ids of the tracks that LoadListAudio loads for the Top playlist.
    /// </summary>
    public List<int> listIDInTop = new List<int>();
    public List<int> listSound = new List<int>();
    /// <summary>
    /// Ids that checkListId keeps only if they are in listSoundSettingAdmin; BackSoundToTop appends
    /// to it.
    /// </summary>
    public List<int> listIndexSound = new List<int>();
    /// <summary>
    /// Server sound entries keyed by id, cleared and refilled on each GetSoundFromAdmin.
    /// </summary>
    public Dictionary<int, SoundAdmin> listSoundSettingAdmin = new Dictionary<int, SoundAdmin>();
    /// <summary>
    /// Server entries with no local file, downloaded in list order by DownloadSoundMiss.
    /// </summary>
    public List<SoundAdmin> soundMiss = new List<SoundAdmin>();

    public UpdateSound updateSound;

    /// <summary>
    /// Set before the fetch starts, so Update launches it only once while this stays true.
    /// </summary>
    public bool gotSoundAdmin = false;
    public bool isDone = false;
    public bool isStop = false;
    public AudioMixerGroup voiceAudioMixerGroup;
    
    /// <summary>
    /// Playlist position; it starts at 1 so that the first GetClip, with only the seeded entry,
    /// wraps to 0.
    /// </summary>
    private int indexCurSound = 1;
    public bool isDefault = true;
    /// <summary>
    /// Comparison for List.Sort that returns -1, 0 or 1 at random for each pair, so the sort gives
    /// a shuffled order.
    /// </summary>
    int RandomSort(int a, int b)
    {
        return UnityEngine.Random.Range(-1, 2);
    }
    private void OnEnable()
    {
        StopBackgroundMusic();
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        SetMusicVolume(PlayerPrefs.GetFloat("MUSIC_VOLUME", DEFAULT_MUSIC_VOLUME));
        SetSoundVolume(PlayerPrefs.GetFloat("SOUND_VOLUME", DEFAULT_SOUND_VOLUME));
    }

    private void Start()
    {
        // Seeds the playlist with the first music clip at index 0, so Update has something to play
        // before the server list loads.
        curListSoundSetting.Add(musicClips[0]);
        listSound.Add(0);
        VoiceCallSoundMode.SetCommunicationDevice();
    }

    private void Update()
    {
        // Only the first frame in a scene whose name contains "Top" starts the server sync;
        // gotSoundAdmin keeps later frames from repeating it.
        if (SceneManager.GetActiveScene().name.Contains("Top") && !gotSoundAdmin)
        {
            gotSoundAdmin = true;
            GetSoundFromAdmin().Forget();
        }

        if (curListSoundSetting.Count <= 0)
            return;

        // Playlist clips play with loop off, so isPlaying turns false when a clip ends and the
        // next one is picked here; a looping track from PlayBackgroundMusic keeps isPlaying true
        // and is left alone.
        if (!MusicSource.isPlaying && !isStop)
        {
            MusicSource.clip = GetClip();
            MusicSource.loop = false;
            MusicSource.Play();
        }
    }

    public async UniTask GetSoundFromAdmin()
    {
        var list = await SoundAd.GetSoundAdminList();
        listSoundSettingAdmin.Clear();
        foreach(var item in list)
        {
            // Dictionary.Add throws if the server list repeats an id.
            listSoundSettingAdmin.Add(item.id, item);
        }

        string path = string.Format(StringManager.MUSIC_PAR_PATH, Application.persistentDataPath);
        if(!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        var listFileMusic = System.IO.Directory.GetFiles(path);
        var saveMusicIdList = new List<string>();
        foreach (string filePath in listFileMusic)
        {
            string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            saveMusicIdList.Add(fileName);

            Debug.Log("File name: " + fileName);
        }

        for (int i = 0; i < saveMusicIdList.Count; i++)
        {
            // Files whose name is not a whole number are left alone; numbered files with no
            // matching server id are deleted.
            if (int.TryParse(saveMusicIdList[i], out int result) == false)
                continue;
            if (listSoundSettingAdmin.TryGetValue(result, out var value) == false)
            {
                Debug.Log("File " + saveMusicIdList[i]);
                string filePath = string.Format(StringManager.MUSIC_PATH, Application.persistentDataPath, saveMusicIdList[i]);
                System.IO.File.Delete(filePath);
            }
        }
        

        soundMiss.Clear();
        foreach (var setting in listSoundSettingAdmin)
        {
            // Matching is on the exact file name, so an entry counts as missing whenever no file
            // is named by its id string.
            if (!saveMusicIdList.Contains(setting.Value.id.ToString()))
            {
                soundMiss.Add(setting.Value);
            }
        }

        // With files missing, the Top playlist loads only after DownloadSoundMiss finishes; if no
        // UpdateSound object is found, nothing loads here.
        if (soundMiss.Count > 0)
        {
            updateSound = FindObjectOfType<UpdateSound>();
            if(updateSound)
            {
                updateSound.ShowNeedUpdateSound();
                updateSound.btnUpdate.onClick.AddListener(DownloadSoundMiss);
            }    
        }
        else
        {
            await LoadListAudio(listIDInTop);
        }
    }

    public void DownloadSoundMiss()
    {
        UniTask.Void(async () =>
        {
            // Each file gets an equal share of 98 percent of the bar: with 4 files, file index 1
            // at half done maps to (0.5 + 1) × 0.25 × 0.98 = 0.3675. The last 2 percent is set
            // after the playlist loads.
            float stepPercent = 1f / soundMiss.Count;
            float downloadPercent = 0.98f;

            for (int i = 0; i < soundMiss.Count; i++)
            {
                // Progress reports can arrive after the loop has moved on, so the lambda captures
                // a copy made for this pass of the loop.
                int index = i;
                // Each download is awaited before the next starts.
                await FileUtils.DownloadAndSaveFile(string.Format(StringManager.MUSIC_PATH, Application.persistentDataPath, soundMiss[i].id), soundMiss[i].path, null, new Progress<float>(v => updateSound.UpdateProcess((v + index) * stepPercent * downloadPercent)));
            }

            await LoadListAudio(listIDInTop);
            updateSound.UpdateProcess(1);
            updateSound.Hide();
        });
    }

    async UniTask LoadAllAudio()
    {
        int loadCount = listSoundSettingAdmin.Count;
        foreach (var audio in listSoundSettingAdmin)
        {
            // The count drops only on success, so the wait below ends once every entry has loaded.
            StartCoroutine(LoadAudioClip(string.Format(StringManager.MUSIC_PATH, Application.persistentDataPath, audio.Value.id), audio.Value.id, () => loadCount--));
        }

        await UniTask.WaitUntil(() => loadCount == 0, PlayerLoopTiming.Update);

        isDone = true;
    }

    public async UniTask LoadListAudio(List<int> listAudio)
    {
        // Both the success and the failure callback decrement, so the wait ends after every id has
        // reported, including ids whose file does not exist.
        int loadCount = listAudio.Count;
        // While the list is empty, Update returns early and starts nothing new until loads add
        // clips.
        curListSoundSetting.Clear();
        foreach (var audio in listAudio)
        {
            StartCoroutine(LoadAudioClip(string.Format(StringManager.MUSIC_PATH, Application.persistentDataPath, audio), audio, () => loadCount--, () => loadCount--));
        }

        await UniTask.WaitUntil(() => loadCount == 0, PlayerLoopTiming.Update);

        isDone = true;
        // Rebuilds the play order for however many clips actually loaded.
        PlayRandom();
    }

    public void CallLoadListAudio(List<int> listAudio)
    {
        LoadListAudio(listAudio).Forget();
    }

    IEnumerator LoadAudioClip(string filePath, int id, Action onSuccess, Action onFail = null)
    {
        if (System.IO.File.Exists(filePath))
        {
            WWW www = new WWW("file://" + filePath);
            while (!www.isDone)
            {
                yield return null;
            }

            AudioClip dataAssetBundle = www.GetAudioClip();
            // Clips are appended as their loads complete, not in the order of the requested ids.
            curListSoundSetting.Add(dataAssetBundle);
            onSuccess?.Invoke();
        }
        else
        {
            onFail?.Invoke();
        }
    }
    public void PlayRandom()
    {
        CreateListIndexSound();
    }
    /// <summary>
    /// Filters listIndexSound down to the ids present in the server map and returns true when none
    /// remain.
    /// </summary>
    bool checkListId()
    {
        List<int> listUpdate = new List<int>();
        foreach(int id in listIndexSound)
        {
            if(listSoundSettingAdmin.TryGetValue(id, out var v))
            {
                listUpdate.Add(id);
            }
        }
        listIndexSound = listUpdate;

        return listIndexSound.Count <= 0;
    }

    AudioClip GetClip()
    {
        // Advances before reading and wraps to 0 at the end: with 3 entries and the index at 2,
        // the next call returns the clip at listSound[0].
        indexCurSound++;
        if (indexCurSound >= listSound.Count)
        {
            indexCurSound = 0;
        }
        return curListSoundSetting[listSound[indexCurSound]];
    }

    public void Play(int index)
    {
        EffectsSource.clip = effectClips[index];
        EffectsSource.Play();
    }

    public void PlayBackgroundMusic(int index)
    {
        // When isDefault is false, only scenes whose name contains "Title" may switch the music.
        if (!isDefault)
        {
            if (!SceneManager.GetActiveScene().name.Contains("Title"))
                return;
        }
        MusicSource.clip = musicClips[index];
        MusicSource.loop = true;
        MusicSource.Play();
    }

    void CreateListIndexSound()
    {
        // Builds 0 to Count minus 1 (a range from 1, then minus 1 each), so 3 clips give 0, 1, 2
        // before the random sort.
        listSound = Enumerable.Range(1, curListSoundSetting.Count).ToList();

        for (int i = 0; i < listSound.Count; i++)
        {
            listSound[i] -= 1;
        }
        listSound.Sort(RandomSort);
        Debug.Log(listSound);
    }
    public void PlayBicycleRunMusic(int index)
    {
        BicycleRunSource.clip = bicycleRunClips[index];
        BicycleRunSource.loop = true;
        BicycleRunSource.Play();
    }
    public void StopBicycleRunMusic()
    {
        BicycleRunSource.Stop();
    }
    public void StopBackgroundMusic()
    {
        // Music stops when isDefault is set or in a Live scene; isStop then becomes true only in a
        // Live scene, which keeps Update from restarting the playlist there.
        if (isDefault || SceneManager.GetActiveScene().name.Contains("Live"))
        {
            MusicSource.Stop();
            MusicSource.clip = null;
        }
        isStop = SceneManager.GetActiveScene().name.Contains("Live");
    }

    public void RandomSoundEffect(params AudioClip[] clips)
    {
        int randomIndex = Random.Range(0, clips.Length);
        // Random.Range with floats includes both ends, so with the default bounds the pitch lies
        // between 0.95 and 1.05.
        float randomPitchRange = Random.Range(LowPitchRange, HighPitchRange);

        EffectsSource.pitch = randomPitchRange;
        EffectsSource.clip = clips[randomIndex];
        EffectsSource.Play();
    }

    public void SetSoundVolume(float value)
    {
        EffectsSource.volume = value;
        // The bicycle source plays at a quarter of the effects volume, so 0.2 gives 0.05.
        BicycleRunSource.volume = value / 4;
    }

    public void SetMusicVolume(float value)
    {
        MusicSource.volume = value / 2;
    }

    public void SetVoiceChatVolume(float value)
    {
        // Converts the level to decibels with a 15 dB offset for the mixer's VoiceVolume
        // parameter: 1 gives 15 and 0.1 gives -5.
        voiceAudioMixerGroup.audioMixer.SetFloat("VoiceVolume", Mathf.Log10(value) * 20 + 15);
    }

    public void BackSoundToTop()
    {
        // Re-adds the Top ids for checkListId and reloads the Top clips, which reshuffles them.
        listIndexSound.AddRange(listIDInTop);
        LoadListAudio(listIDInTop).Forget();
    }
}
