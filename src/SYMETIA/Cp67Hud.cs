/*
 * Draws the gameplay HUD with immediate-mode GUI and holds the text state that other scripts push
 * in through static methods on the single Instance. Notify starts a timed banner that Update
 * counts down. Prompt must be called again each frame, because OnGUI drops a prompt older than two
 * frames. ShowDialog queues subtitle lines that Enter advances in Update, calling the optional
 * callback after the last one. Health, medkits, ammo and crosshair are drawn only while
 * GameplayHudAllowed; prompts, banners and subtitles are drawn regardless.
 */
using System.Collections.Generic;
using UnityEngine;
using EvolveGames;

namespace SYMETIA
{
    /// <summary>HUD: здоровье, патроны, подсказки, уведомления, субтитры.
    /// Когда управление игроком отключено, здоровье/патроны скрыты — остаются подсказки, уведомления и субтитры.</summary>
    public class Cp67Hud : MonoBehaviour
    {
        /// <summary>
        /// Set by the last instance to run Awake; every static call silently does nothing while it
        /// is null.
        /// </summary>
        public static Cp67Hud Instance { get; private set; }
        /// <summary>
        /// Lines waiting behind the one on screen; a non-null _currentSubtitle is what marks a
        /// dialog as active.
        /// </summary>
        readonly Queue<string> _subtitles = new Queue<string>();
        string _currentSubtitle;
        System.Action _onSubtitlesDone;

        void Awake() { Instance = this; }

        string _notify;
        float _notifyTimer;
        string _prompt;
        /// <summary>
        /// Frame of the last Prompt call, compared with Time.frameCount in OnGUI to expire the
        /// prompt.
        /// </summary>
        int _promptFrame;

        public static void Notify(string msg, float seconds = 4f)
        {
            if (Instance == null) return;
            Instance._notify = msg;
            // A new notification replaces the old one and restarts the timer, so only one banner
            // shows at a time.
            Instance._notifyTimer = seconds;
        }

        public static void Prompt(string msg)
        {
            if (Instance == null) return;
            Instance._prompt = msg;
            Instance._promptFrame = Time.frameCount;
        }

        public static void ShowDialog(string[] lines, System.Action onDone = null)
        {
            if (Instance == null) return;
            // A new dialog discards the lines and the pending callback of one still running, so
            // that earlier callback never fires. An empty array leaves no subtitle, and its
            // callback is stored but never invoked by Update.
            Instance._subtitles.Clear();
            foreach (var l in lines) Instance._subtitles.Enqueue(l);
            Instance._currentSubtitle = Instance._subtitles.Count > 0 ? Instance._subtitles.Dequeue() : null;
            Instance._onSubtitlesDone = onDone;
        }

        public static bool DialogActive => Instance != null && Instance._currentSubtitle != null;

        void Update()
        {
            if (_notifyTimer > 0f)
            {
                _notifyTimer -= Time.deltaTime;
                // The banner is cleared on the frame the timer crosses zero.
                if (_notifyTimer <= 0f) _notify = null;
            }

            if (_currentSubtitle != null)
            {
                // Each press of Enter or keypad Enter shows the next queued line; after the last
                // line it closes the dialog.
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    if (_subtitles.Count > 0)
                        _currentSubtitle = _subtitles.Dequeue();
                    else
                    {
                        _currentSubtitle = null;
                        // The callback is detached before it runs, so a callback that calls
                        // ShowDialog again keeps the new dialog's callback.
                        var done = _onSubtitlesDone;
                        _onSubtitlesDone = null;
                        done?.Invoke();
                    }
                }
            }
        }

        public static bool GameplayHudAllowed
        {
            get
            {
                // With no health component there is no gameplay HUD. Otherwise the HUD follows
                // whether the player's controller is enabled, and a player without a
                // PlayerController counts as allowed.
                var hp = Cp67PlayerHealth.Instance;
                if (hp == null) return false;
                var pc = hp.GetComponent<PlayerController>();
                return pc == null || pc.enabled;
            }
        }

        void OnGUI()
        {
            var hp = Cp67PlayerHealth.Instance;
            var w = Cp67Weapons.Instance;
            var inv = Cp67Inventory.Instance;

            bool hudAllowed = GameplayHudAllowed;

            // Also hidden while the player object is inactive, as when it is inside the vehicle.
            if (hudAllowed && hp != null && hp.gameObject.activeInHierarchy)
            {
                float barW = 220f, barH = 16f;
                float x = 24f, y = Screen.height - 40f;
                GUI.color = new Color(0, 0, 0, 0.55f);
                GUI.DrawTexture(new Rect(x - 2, y - 2, barW + 4, barH + 4), Texture2D.whiteTexture);
                // The fill fraction, clamped to 0..1, sets both the bar width and a red-to-green
                // color; 30 of 100 health gives a 66-pixel bar.
                float t = Mathf.Clamp01(hp.health / hp.maxHealth);
                GUI.color = Color.Lerp(new Color(0.9f, 0.15f, 0.1f), new Color(0.15f, 0.9f, 0.5f), t);
                GUI.DrawTexture(new Rect(x, y, barW * t, barH), Texture2D.whiteTexture);
                GUI.color = Color.white;
                var hpStyle = new GUIStyle(GUI.skin.label) { fontSize = 12, normal = { textColor = Color.white } };
                // Rounded up, so any health above zero shows as at least 1.
                GUI.Label(new Rect(x + 4, y - 1, barW, barH + 4), "HP " + Mathf.CeilToInt(hp.health), hpStyle);

                if (inv != null && inv.medkits > 0)
                {
                    GUI.Label(new Rect(x + barW + 10, y - 1, 120, 20), "+ " + inv.medkits + " (Q)", hpStyle);
                }
            }

            if (hudAllowed && w != null && w.IsDrawn)
            {
                var ammoStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = 22,
                    fontStyle = FontStyle.Bold,
                    alignment = TextAnchor.LowerRight,
                    normal = { textColor = Color.white }
                };
                var nameStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = 13,
                    alignment = TextAnchor.LowerRight,
                    normal = { textColor = new Color(0.5f, 0.85f, 1f) }
                };
                GUI.Label(new Rect(Screen.width - 260, Screen.height - 70, 230, 24), w.CurrentName, nameStyle);
                string ammoText = w.Reloading ? Symetia.T("Перезарядка...", "Reloading...") : (w.ClipAmmo + " / " + w.ReserveAmmo);
                GUI.Label(new Rect(Screen.width - 260, Screen.height - 48, 230, 30), ammoText, ammoStyle);

                // The crosshair appears only while the cursor is locked: four 4-pixel strokes
                // around the screen center, with the middle left open.
                if (Cursor.lockState == CursorLockMode.Locked)
                {
                    float cx = Screen.width / 2f, cy = Screen.height / 2f;
                    GUI.color = new Color(0.3f, 0.95f, 1f, 0.9f);
                    GUI.DrawTexture(new Rect(cx - 6, cy - 1, 4, 2), Texture2D.whiteTexture);
                    GUI.DrawTexture(new Rect(cx + 2, cy - 1, 4, 2), Texture2D.whiteTexture);
                    GUI.DrawTexture(new Rect(cx - 1, cy - 6, 2, 4), Texture2D.whiteTexture);
                    GUI.DrawTexture(new Rect(cx - 1, cy + 2, 2, 4), Texture2D.whiteTexture);
                    GUI.color = Color.white;
                }
            }

            // Interaction prompt (bottom-center, above weapons area).
            if (_prompt != null && Time.frameCount - _promptFrame <= 2)
            {
                // Drawn only while the last Prompt call is at most two frames old. The box is the
                // text width plus 36 pixels and sits 110 pixels above the bottom.
                var ps = new GUIStyle(GUI.skin.label) { fontSize = 15, alignment = TextAnchor.MiddleCenter, normal = { textColor = Color.white } };
                var content = new GUIContent(_prompt);
                float pw = ps.CalcSize(content).x + 36f;
                float ph = 32f;
                float px = (Screen.width - pw) / 2f;
                float py = Screen.height - 110f;
                GUI.color = new Color(0.04f, 0.07f, 0.11f, 0.85f);
                GUI.DrawTexture(new Rect(px, py, pw, ph), Texture2D.whiteTexture);
                GUI.color = new Color(0.25f, 0.85f, 1f, 0.9f);
                GUI.DrawTexture(new Rect(px, py + ph - 2, pw, 2), Texture2D.whiteTexture);
                GUI.color = Color.white;
                GUI.Label(new Rect(px, py, pw, ph), content, ps);
            }
            else if (_prompt != null && Time.frameCount - _promptFrame > 2)
            {
                // A stale prompt is cleared here, so it disappears once callers stop sending it.
                _prompt = null;
            }

            // Notification banner (top).
            if (_notify != null)
            {
                var ns = new GUIStyle(GUI.skin.label)
                {
                    fontSize = 16,
                    alignment = TextAnchor.MiddleCenter,
                    wordWrap = true,
                    normal = { textColor = Color.white }
                };
                // At most 700 pixels wide, and narrower on small screens; the height follows the
                // wrapped text with 8 pixels of padding above and below.
                float nw = Mathf.Min(700f, Screen.width - 80f);
                var content = new GUIContent(_notify);
                float nh = ns.CalcHeight(content, nw - 24f) + 16f;
                float nx = (Screen.width - nw) / 2f;
                float ny = 90f;
                GUI.color = new Color(0.05f, 0.08f, 0.12f, 0.85f);
                GUI.DrawTexture(new Rect(nx, ny, nw, nh), Texture2D.whiteTexture);
                GUI.color = new Color(1f, 0.8f, 0.2f);
                GUI.DrawTexture(new Rect(nx, ny, 3, nh), Texture2D.whiteTexture);
                GUI.color = Color.white;
                GUI.Label(new Rect(nx + 12, ny + 8, nw - 24, nh - 16), content, ns);
            }

            // Dialog/subtitles panel (bottom, multi-line).
            if (_currentSubtitle != null)
            {
                var ss = new GUIStyle(GUI.skin.label)
                {
                    fontSize = 17,
                    alignment = TextAnchor.MiddleCenter,
                    wordWrap = true,
                    normal = { textColor = Color.white }
                };
                // Up to 860 pixels wide. The bottom edge stays 90 pixels above the screen bottom,
                // so taller wrapped text grows the panel upward.
                float sw = Mathf.Min(860f, Screen.width - 60f);
                var content = new GUIContent(_currentSubtitle);
                float sh = ss.CalcHeight(content, sw - 30f) + 20f;
                float sx = (Screen.width - sw) / 2f;
                float sy = Screen.height - sh - 90f;
                GUI.color = new Color(0f, 0f, 0f, 0.8f);
                GUI.DrawTexture(new Rect(sx, sy, sw, sh), Texture2D.whiteTexture);
                GUI.color = new Color(0.2f, 0.9f, 1f);
                GUI.DrawTexture(new Rect(sx, sy, sw, 2), Texture2D.whiteTexture);
                GUI.color = Color.white;
                GUI.Label(new Rect(sx + 15, sy + 10, sw - 30, sh - 20), content, ss);
                // hint
                var hintStyle = new GUIStyle(GUI.skin.label) { fontSize = 11, alignment = TextAnchor.MiddleRight, normal = { textColor = new Color(0.6f, 0.7f, 0.8f) } };
                // Small key hint at the panel's lower-right edge, naming the key that advances the
                // dialog.
                GUI.Label(new Rect(sx, sy + sh - 2, sw - 8, 18), "Enter", hintStyle);
            }
        }
    }
}
