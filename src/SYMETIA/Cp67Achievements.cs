/*
 * Keeps achievement flags and integer stats in PlayerPrefs under two key prefixes, and shows each
 * newly unlocked id as a toast. Unlock stores the flag and queues the id on the single persistent
 * instance. Update takes queued ids one at a time, plays the jingle and runs a four-second
 * unscaled countdown. OnGUI draws the current toast with a slide and fade driven by that
 * countdown. Instance creates the object on first use, so the static calls work even when no copy
 * was placed in a scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYMETIA
{
    /// <summary>Achievement + secondary stat tracking with toast UI.</summary>
    public class Cp67Achievements : MonoBehaviour
    {
        public static Cp67Achievements Instance
        {
            get
            {
                // AddComponent runs Awake straight away, so _instance and the audio source are set
                // before the getter returns.
                if (_instance == null)
                {
                    GameObject go = new GameObject("SYMETIA_Achievements");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<Cp67Achievements>();
                }
                return _instance;
            }
        }

        private static Cp67Achievements _instance;
        private readonly Queue<string> _toastQueue = new Queue<string>();
        private float _toastTimer;
        private string _currentToast;
        private AudioSource _audio;
        private AudioClip _jingle;

        private const string PrefPrefix = "SYMETIA_ACH_";
        private const string StatPrefix = "SYMETIA_STAT_";

        private void Awake()
        {
            // A second copy destroys its whole GameObject, so only one toast queue ever exists.
            if (_instance != null && _instance != this) { Destroy(gameObject); return; }
            _instance = this;
            _audio = gameObject.AddComponent<AudioSource>();
            _audio.playOnAwake = false;
            _audio.spatialBlend = 0f;
            _jingle = Resources.Load<AudioClip>("SYMETIA/SFX/achievement");
        }

        public static bool IsUnlocked(string id) => PlayerPrefs.GetInt(PrefPrefix + id, 0) == 1;

        public static void Unlock(string id)
        {
            // An id that is already unlocked returns here, so repeated calls neither rewrite prefs
            // nor queue a second toast.
            if (IsUnlocked(id)) return;
            PlayerPrefs.SetInt(PrefPrefix + id, 1);
            PlayerPrefs.Save();
            Instance._toastQueue.Enqueue(id);
            Debug.Log("[SYMETIA] Achievement unlocked: " + id);
        }

        public static int Bump(string statId, int amount = 1)
        {
            // A missing stat counts as 0; the new total is stored and returned, but unlike Unlock
            // no Save is called here.
            int v = PlayerPrefs.GetInt(StatPrefix + statId, 0) + amount;
            PlayerPrefs.SetInt(StatPrefix + statId, v);
            return v;
        }

        public static int GetStat(string statId) => PlayerPrefs.GetInt(StatPrefix + statId, 0);

        private void Update()
        {
            // Only one toast shows at a time; the next is dequeued on the first frame after the
            // current one clears.
            if (_currentToast == null && _toastQueue.Count > 0)
            {
                _currentToast = _toastQueue.Dequeue();
                _toastTimer = 4f;
                if (_jingle) _audio.PlayOneShot(_jingle, 0.8f);
            }
            if (_currentToast != null)
            {
                // Unscaled time keeps the toast counting down even when Time.timeScale is 0.
                _toastTimer -= Time.unscaledDeltaTime;
                if (_toastTimer <= 0f) _currentToast = null;
            }
        }

        private void OnGUI()
        {
            if (_currentToast == null) return;
            float w = 380, h = 64;
            float x = Screen.width - w - 20;
            float y = 20;
            // Fades in over the first 0.5 s and out over the last 0.5 s; e.g. timer 3.75 gives
            // alpha 0.5 and timer 0.25 gives 0.5 too.
            float alpha = Mathf.Clamp01(_toastTimer > 3.5f ? (4f - _toastTimer) * 2f : (_toastTimer < 0.5f ? _toastTimer * 2f : 1f));
            // At alpha 0 the panel sits w + 30 = 410 pixels right of its resting x, past the
            // screen's right edge; at alpha 1 it rests at x.
            float slideX = x + (1f - alpha) * (w + 30f);

            // The dark panel is drawn first, then a 4-pixel accent strip on its left edge;
            // GUI.color is reset to white so the labels aren't tinted.
            GUI.color = new Color(0.05f, 0.08f, 0.12f, 0.92f);
            GUI.DrawTexture(new Rect(slideX, y, w, h), Texture2D.whiteTexture);
            GUI.color = new Color(0.2f, 0.9f, 1f, 1f);
            GUI.DrawTexture(new Rect(slideX, y, 4, h), Texture2D.whiteTexture);
            GUI.color = Color.white;

            GUIStyle smallStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 12,
                normal = { textColor = new Color(0.5f, 0.85f, 1f) }
            };
            GUIStyle boldStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 17,
                fontStyle = FontStyle.Bold,
                normal = { textColor = Color.white }
            };
            GUI.Label(new Rect(slideX + 16, y + 8, w - 24, 20), Symetia.T("Достижение получено!", "Achievement unlocked!"), smallStyle);
            GUI.Label(new Rect(slideX + 16, y + 28, w - 24, 30), Symetia.AchievementTitle(_currentToast), boldStyle);
        }

        private void OnDestroy() { }
    }
}
