/*
 * Plays clips on one AudioSource as radio stations, with an extra off slot after the last clip. R
 * steps through the stations and off, and a station that ends on its own is replaced by a random
 * one without announcement. Each played index is recorded as a bit in a PlayerPrefs mask that
 * unlocks an achievement once every station has been heard.
 */
using UnityEngine;
using SYMETIA;

public class radio : MonoBehaviour
{
	public AudioSource mySource;
	public int rangeScan;
	public AudioClip[] myAudio;
	public int toPlay = 0;
	private bool noaudio = false;
	public int stop_radio;
    public bool restartradio = true;

    static AudioClip[] cp67Tracks;

    void Start()
	{
        // Loaded once per run into a static array shared by all instances and sorted by name with
        // ordinal comparison, so the station order does not depend on load order.
        if (cp67Tracks == null)
        {
            cp67Tracks = Resources.LoadAll<AudioClip>("SYMETIA/Radio");
            System.Array.Sort(cp67Tracks, (a, b) => string.Compare(a.name, b.name, System.StringComparison.Ordinal));
        }
        // Loaded clips replace any assigned in the Inspector; with none from either source the
        // component disables itself.
        if (cp67Tracks != null && cp67Tracks.Length > 0)
            myAudio = cp67Tracks;
        if (myAudio == null || myAudio.Length == 0)
        {
            noaudio = true;
            enabled = false;
        }
    }

    int OffIndex { get { return myAudio.Length; } }   // slot == count = radio off

    void PlayStation(int index, bool announce)
    {
        toPlay = index;
        mySource.Stop();
        if (index >= OffIndex || index < 0)
        {
            noaudio = true;
            if (announce) Announce(Symetia.T("Радио выключено", "Radio off"));
            return;
        }
        noaudio = false;
        mySource.clip = myAudio[index];
        mySource.volume = 0.9f;
        mySource.Play();
        if (announce) Announce(Symetia.T("Радио City 67 FM: ", "Radio City 67 FM: ") + TrackTitle(myAudio[index]));

        // index % 31 keeps the shift inside an int. With 5 clips, hearing every station means bits
        // 0b11111 = 31; with more than 31 clips the unlock is never called.
        int mask = PlayerPrefs.GetInt("SYMETIA_RADIO_MASK", 0) | (1 << (index % 31));
        PlayerPrefs.SetInt("SYMETIA_RADIO_MASK", mask);
        int all = (1 << myAudio.Length) - 1;
        if (myAudio.Length <= 31 && (mask & all) == all)
            Cp67Achievements.Unlock("ACH_RADIO");
    }

    static string TrackTitle(AudioClip clip)
    {
        return clip == null ? "?" : clip.name.Replace('_', ' ');
    }

    void Announce(string msg)
    {
        if (Cp67Hud.Instance != null) Cp67Hud.Notify(msg, 3f);
    }

    void Update()
    {
        if (myAudio == null || myAudio.Length == 0) return;
        if (restartradio == true)
        {
            restartradio = false;
            PlayStation(Random.Range(0, myAudio.Length), true);
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            int next = toPlay + 1;
            // With 3 clips R cycles 0, 1, 2, 3 (off), then back to 0.
            if (next > OffIndex) next = 0;
            PlayStation(next, true);
        }
        if (!noaudio && mySource.isPlaying == false && Time.timeScale > 0 && !AudioListener.pause)
            PlayStation(Random.Range(0, myAudio.Length), false);
    }
}
