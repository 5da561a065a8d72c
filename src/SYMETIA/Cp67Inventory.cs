/*
 * Keeps the player's medkits, ammo counts, weapon flags, semki count and found lore entries on the
 * single Instance. It loads them from PlayerPrefs in Awake and writes them back in Save. Lore
 * entries are saved joined by '|' and shown split at '~' into a Russian and an English part.
 * Update lets Tab toggle the panel and Q spend a medkit to heal by 50, both only while
 * Cp67Hud.GameplayHudAllowed. OnGUI draws the panel while it is open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Инвентарь: медкиты (Q — использовать), патроны, пистолет, автомат, семки
    /// (коллекция), найденные записи (формат «RU~EN»).
    /// Tab — открыть.
    /// </summary>
    public class Cp67Inventory : MonoBehaviour
    {
        public static Cp67Inventory Instance { get; private set; }

        public int medkits;
        public int energyAmmo;
        public int pulseAmmo;
        public bool hasPistol;
        public bool hasRifle;
        public int semki;
        /// <summary>
        /// Entries in RU~EN form, kept free of duplicates by AddLore. Load splits the saved string
        /// at '|', so a '|' inside an entry comes back as two entries.
        /// </summary>
        public readonly List<string> loreItems = new List<string>();

        bool _open;

        AudioSource _audio;
        AudioClip _pickupClip;
        AudioClip _healClip;

        void Awake()
        {
            Instance = this;
            _audio = gameObject.AddComponent<AudioSource>();
            _audio.playOnAwake = false;
            _audio.spatialBlend = 0f;
            _pickupClip = Resources.Load<AudioClip>("SYMETIA/SFX/pickup_item");
            _healClip = Resources.Load<AudioClip>("SYMETIA/SFX/pickup_health");
            // Loading in Awake replaces any Inspector values with the saved ones, or with zero and
            // false when nothing is saved.
            Load();
        }

        public void PlayPickup()
        {
            if (_pickupClip) _audio.PlayOneShot(_pickupClip, 0.8f);
        }

        public void AddLore(string idRuEn)
        {
            // A repeated entry is not added again, but it still plays the pickup sound and saves.
            if (!loreItems.Contains(idRuEn)) loreItems.Add(idRuEn);
            PlayPickup();
            Save();
        }

        public void Save()
        {
            // Each field has its own key. Changes made by other scripts reach PlayerPrefs only
            // when they call Save.
            PlayerPrefs.SetInt("SYMETIA_INV_MEDKITS", medkits);
            PlayerPrefs.SetInt("SYMETIA_INV_EAMMO", energyAmmo);
            PlayerPrefs.SetInt("SYMETIA_INV_PAMMO", pulseAmmo);
            PlayerPrefs.SetInt("SYMETIA_INV_PISTOL", hasPistol ? 1 : 0);
            PlayerPrefs.SetInt("SYMETIA_INV_RIFLE", hasRifle ? 1 : 0);
            PlayerPrefs.SetInt("SYMETIA_INV_SEMKI", semki);
            PlayerPrefs.SetString("SYMETIA_INV_LORE", string.Join("|", loreItems));
        }

        public void Load()
        {
            medkits = PlayerPrefs.GetInt("SYMETIA_INV_MEDKITS", 0);
            energyAmmo = PlayerPrefs.GetInt("SYMETIA_INV_EAMMO", 0);
            pulseAmmo = PlayerPrefs.GetInt("SYMETIA_INV_PAMMO", 0);
            hasPistol = PlayerPrefs.GetInt("SYMETIA_INV_PISTOL", 0) == 1;
            hasRifle = PlayerPrefs.GetInt("SYMETIA_INV_RIFLE", 0) == 1;
            semki = PlayerPrefs.GetInt("SYMETIA_INV_SEMKI", 0);
            loreItems.Clear();
            string lore = PlayerPrefs.GetString("SYMETIA_INV_LORE", "");
            // An empty saved string means no lore; splitting it would give one empty entry
            // instead.
            if (!string.IsNullOrEmpty(lore))
                loreItems.AddRange(lore.Split('|'));
        }

        void Update()
        {
            // While the gameplay HUD is off, the panel is forced closed and Tab and Q are ignored.
            if (!Cp67Hud.GameplayHudAllowed) { _open = false; return; }
            if (Input.GetKeyDown(KeyCode.Tab)) _open = !_open;
            // Q does nothing at full health, so no medkit is spent; healing is a flat 50 and the
            // new count is saved at once.
            if (Input.GetKeyDown(KeyCode.Q) && medkits > 0 && Cp67PlayerHealth.Instance != null
                && Cp67PlayerHealth.Instance.health < Cp67PlayerHealth.Instance.maxHealth)
            {
                medkits--;
                Cp67PlayerHealth.Instance.Heal(50f);
                if (_healClip) _audio.PlayOneShot(_healClip, 0.8f);
                Save();
            }
        }

        void OnGUI()
        {
            if (!_open) return;

            float w = 440f, h = 360f;
            // A fixed 440×360 panel centered on screen, with its rows placed by moving py down.
            float x = (Screen.width - w) / 2f, y = (Screen.height - h) / 2f;
            GUI.color = new Color(0.04f, 0.07f, 0.11f, 0.95f);
            GUI.DrawTexture(new Rect(x, y, w, h), Texture2D.whiteTexture);
            GUI.color = new Color(0.2f, 0.9f, 1f);
            GUI.DrawTexture(new Rect(x, y, w, 3), Texture2D.whiteTexture);
            GUI.color = Color.white;

            var title = new GUIStyle(GUI.skin.label)
            {
                fontSize = 20,
                fontStyle = FontStyle.Bold,
                normal = { textColor = new Color(0.2f, 0.9f, 1f) }
            };
            var line = new GUIStyle(GUI.skin.label)
            {
                fontSize = 15,
                normal = { textColor = Color.white }
            };
            var dim = new GUIStyle(GUI.skin.label)
            {
                fontSize = 12,
                normal = { textColor = new Color(0.6f, 0.7f, 0.8f) }
            };

            float py = y + 14f;
            GUI.Label(new Rect(x + 20, py, w - 40, 30), Symetia.T("ИНВЕНТАРЬ", "INVENTORY"), title);
            py += 38f;
            // An ammo count is appended only for an owned weapon: energyAmmo for the pistol and
            // pulseAmmo for the rifle.
            string gunLine = (Cp67Inventory.Instance.hasPistol ? "✓ " : "— ")
                + Symetia.T("ZH-9 «Жук» (энергопистолет)", "ZH-9 'Zhuk' (energy pistol)")
                + (Cp67Inventory.Instance.hasPistol ? "  [" + energyAmmo + "]" : "");
            GUI.Label(new Rect(x + 20, py, w - 40, 24), gunLine, line);
            py += 26f;
            GUI.Label(new Rect(x + 20, py, w - 40, 24), (Cp67Inventory.Instance.hasRifle ? "✓ " : "— ")
                + Symetia.T("АК-67 (импульсный автомат)", "AK-67 (pulse rifle)")
                + (Cp67Inventory.Instance.hasRifle ? "  [" + pulseAmmo + "]" : ""), line);
            py += 30f;
            GUI.Label(new Rect(x + 20, py, w - 40, 24), Symetia.T("Аптечки: ", "Medkits: ") + medkits + Symetia.T("   (Q — использовать)", "   (Q — use)"), line);
            py += 26f;
            GUI.Label(new Rect(x + 20, py, w - 40, 24), Symetia.T("Семки: ", "Semki: ") + semki + "/7", line);
            py += 30f;
            GUI.Label(new Rect(x + 20, py, w - 40, 24), Symetia.T("Найденные записи:", "Found records:"), line);
            py += 24f;
            if (loreItems.Count == 0)
            {
                GUI.Label(new Rect(x + 30, py, w - 60, 22), Symetia.T("(пока пусто)", "(empty for now)"), dim);
                py += 22f;
            }
            else
            {
                foreach (var item in loreItems)
                {
                    // An entry without '~' shows the same text in both languages.
                    string[] parts = item.Split('~');
                    GUI.Label(new Rect(x + 30, py, w - 60, 22), "• " + Symetia.T(parts[0], parts.Length > 1 ? parts[1] : parts[0]), dim);
                    py += 22f;
                    // The list stops once a row passes 50 pixels above the panel bottom, which
                    // keeps the close hint clear; later entries are not shown.
                    if (py > y + h - 50f) break;
                }
            }

            GUI.Label(new Rect(x + 20, y + h - 30, w - 40, 24), Symetia.T("Tab — закрыть", "Tab — close"), dim);
        }
    }
}
