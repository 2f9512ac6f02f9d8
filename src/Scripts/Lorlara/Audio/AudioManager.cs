/*
 * Plays sound effects and looping music for the game. PlaySound finds each FxInfo entry with the
 * requested title and picks a random clip from it. PlayFx plays that clip on an AudioSource
 * borrowed from the unUsedFx pool, then returns the source after the clip's pitch-adjusted length
 * or a forced time; the pool grows when empty. ChangeSong starts MusicLoop, which cycles a
 * MusicInfo's tracks on musicSource, waiting each track's length. Two TimeSince timers hold the
 * sheep bleat and the character level-up sounds to at most one per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara
{

    [RequireComponent(typeof(AudioSource))]
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;
        public GameObject fxPoolPrefab;
        public List<FxInfo> audioFx = new List<FxInfo>();
        /// <summary>
        /// A fixed value returned by GetFxCount; the list's actual size is not consulted.
        /// </summary>
        int audioFxCount = 42;
        public List<MusicInfo> audioMusic = new List<MusicInfo>();
        int audioMusicCount = 1;
        int rnd;
        MusicClips selectedMusic;

        public AudioSource musicSource;

        /// <summary>
        /// Idle sources. A source is removed while it plays and added back when its wait ends.
        /// </summary>
        List<AudioSource> unUsedFx = new List<AudioSource>();
        public int poolCount;

        /// <summary>
        /// The pitch range PlayProgressWork spreads over task progress.
        /// </summary>
        float minPitch = 0.4f, maxPitch = 1.6f;

        Coroutine musicLoop;

        public void PlayTapSound()
        {
            PlaySound(FxClips.Click);
        }

        public void PlayProgressWork(int currentTaps, int neededTaps)
        {
            // Converting to float avoids integer division, where 2/4 would give 0.
            float current = currentTaps;
            float needed = neededTaps;

            // For example, 2 of 4 taps gives 0.5 and a pitch of 1.0, while 4 of 4 gives 1.6.
            float pitch = Mathf.Lerp(minPitch, maxPitch, current / needed);

            PlaySound(FxClips.ProgressWork, 0, 1, pitch);
        }

        TimeSince timeSinceCharLevelUp;
        TimeSince timeSinceSheepLevelUp;

        public void PlaySound(FxClips clip, float forceTime = 0, float volume = 1, float pitch = 1)
        {
            if (clip == FxClips.MAX)
            {
                return;
            }

            if (clip == FxClips.Sheep_Bleat)
            {
                // The timer resets only when a bleat actually plays, so blocked calls do not
                // extend the wait.
                if (timeSinceSheepLevelUp < 1f)
                {
                    return;
                }

                timeSinceSheepLevelUp = 0;
            }

            // All six level-up clips share one timer, so any one of them blocks the others for a
            // second.
            if (clip == FxClips.LevelUp_Brother || clip == FxClips.LevelUp_Dad || clip == FxClips.LevelUp_Gran || clip == FxClips.LevelUp_Grandad || clip == FxClips.LevelUp_Mc || clip == FxClips.LevelUp_Mum)
            {
                if (timeSinceCharLevelUp < 1f)
                {
                    return;
                }

                timeSinceCharLevelUp = 0;
            }

            // The loop does not stop at the first match, so duplicate entries with the same title
            // each play a sound.
            for (int i = 0; i < audioFx.Count; i++)
            {
                if (audioFx[i].clipTitle == clip)
                {
                    // Returning here ends the whole call, so any later entry with the same title
                    // is skipped as well.
                    if (audioFx[i].clips.Length == 0 || audioFx[i].clips[0] == null)
                    {
                        return;
                    }

                    rnd = Random.Range(0, audioFx[i].clips.Length);
                    // A volume of 0 is treated as full volume, so an entry cannot be muted this
                    // way.
                    float vol = audioFx[i].volume != 0 ? audioFx[i].volume : 1;
                    if (forceTime > 0)
                    {
                        StartCoroutine(PlayFx(audioFx[i].clips[rnd], new WaitForSeconds(forceTime), vol, pitch));
                    }
                    else
                    {
                        // A higher pitch plays faster, so the wait is length / pitch; for example,
                        // a 2 s clip at pitch 1.6 holds its source for 1.25 s.
                        StartCoroutine(PlayFx(audioFx[i].clips[rnd], new WaitForSeconds(audioFx[i].clips[rnd].length / pitch), vol, pitch));
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing if the same song is already looping. An unknown name leaves the current
        /// music playing. Each track's wait is built once, before the loop starts.
        /// </summary>
        public void ChangeSong(MusicClips newClip)
        {
            if (selectedMusic == newClip && musicLoop != null)
            {
                return;
            }

            for (int i = 0; i < audioMusic.Count; i++)
            {
                if (audioMusic[i].clipName == newClip)
                {
                    if (musicLoop != null)
                    {
                        StopCoroutine(musicLoop);
                    }

                    selectedMusic = newClip;

                    List<WaitForSeconds> waits = new List<WaitForSeconds>();
                    for (int a = 0; a < audioMusic[i].tracks.Length; a++)
                    {
                        waits.Add(new WaitForSeconds(audioMusic[i].tracks[a].length));
                    }

                    musicLoop = StartCoroutine(MusicLoop(audioMusic[i].tracks, waits.ToArray()));
                    return;
                }
            }
        }

        public int GetFxCount()
        {
            return audioFxCount;
        }

        public int GetMusicCount()
        {
            return audioMusicCount;
        }

        void Awake()
        {
            // A later manager keeps the existing instance but still builds its own pool.
            if (instance == null)
            {
                instance = this;
            }

            SetUpFxPool();

            musicSource = GetComponent<AudioSource>();

            timeSinceCharLevelUp = 0;
            timeSinceSheepLevelUp = 0;
        }
        void SetUpFxPool()
        {
            for (int i = 0; i < poolCount; i++)
            {
                AddFxToPool();
            }
        }

        /// <summary>
        /// The prefab must carry an AudioSource. Each new source is parented under this manager and
        /// kept disabled until PlayFx takes it.
        /// </summary>
        void AddFxToPool()
        {
            GameObject fxObject = Instantiate(fxPoolPrefab);
            fxObject.transform.parent = transform;
            AudioSource fxSource = fxObject.GetComponent<AudioSource>();
            fxSource.enabled = false;

            unUsedFx.Add(fxSource);
        }

        IEnumerator PlayFx(AudioClip clip, WaitForSeconds waitForClipLength, float volume = 0, float pitch = 1)
        {
            if (unUsedFx.Count <= 0)
            {
                AddFxToPool();
            }

            // Takes the first idle source. The pool has at least one entry here because an empty
            // pool was grown just above.
            AudioSource source = unUsedFx[0];
            unUsedFx.Remove(source);
            source.enabled = true;

            source.clip = clip;
            source.volume = volume == 0 ? 1 : volume;
            source.pitch = pitch;

            source.Play();
            yield return waitForClipLength;
            source.Stop();

            // Clearing and disabling the source before returning it leaves the pool in the same
            // state AddFxToPool creates.
            source.clip = null;
            source.enabled = false;
            unUsedFx.Add(source);
        }

        /// <summary>
        /// Runs until ChangeSong stops it. The index wraps after the last track, so three tracks
        /// play in the order 0, 1, 2, 0.
        /// </summary>
        IEnumerator MusicLoop(AudioClip[] songList, WaitForSeconds[] waitForSongToEnd)
        {
            int selectedSong = 0;

            while (true)
            {
                musicSource.clip = songList[selectedSong];
                musicSource.Play();
                yield return waitForSongToEnd[selectedSong];
                musicSource.Stop();

                selectedSong = selectedSong + 1 < songList.Length ? selectedSong + 1 : 0;
            }

        }
    }

    /// <summary>
    /// One inspector entry mapping an effect title to its clip variants, plus a 0 to 1 volume.
    /// </summary>
    [System.Serializable]
    public class FxInfo
    {
        public FxClips clipTitle;
        public AudioClip[] clips;

        [Range(0, 1)]
        public float volume = 1;

        public FxInfo(FxClips ClipTitle, AudioClip[] Clips)
        {
            clipTitle = ClipTitle;
            clips = Clips;
        }
    }
    /// <summary>
    /// One inspector entry mapping a music title to the tracks MusicLoop cycles through.
    /// </summary>
    [System.Serializable]
    public class MusicInfo
    {
        public MusicClips clipName;

        public AudioClip[] tracks;

        public MusicInfo(MusicClips ClipName, AudioClip[] Tracks)
        {
            clipName = ClipName;
            tracks = Tracks;
        }

    }
}
