/*
 * Spawns collectible pickups entirely from code and handles their collection. Spawn builds the
 * object: a colliderless primitive child named "Visual", a point light in the kind's color, a
 * trigger sphere and this component. Update spins and bobs that child. When a collider with a
 * PlayerController in its parents enters the trigger, OnTriggerEnter credits the Cp67Inventory
 * singleton by kind, shows a notice, plays a sound, saves, fires onCollected and destroys the
 * pickup. With no inventory instance the touch is ignored and the pickup stays in place.
 */
using EvolveGames;
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Floating, glowing pickups: medkit / ZH-9 ammo / AK-67 ammo / guns / semki stashes / lore.
    /// </summary>
    public class Cp67Pickup : MonoBehaviour
    {
        public enum Kind { EnergyAmmo, PulseAmmo, Medkit, Pistol, Rifle, Semki, Lore }

        public Kind kind;
        public string loreTextRu = "";
        public string loreTextEn = "";
        /// <summary>
        /// This is invoked once with the collected pickup, after the inventory is saved and before
        /// the object is destroyed.
        /// </summary>
        public System.Action<Cp67Pickup> onCollected;

        /// <summary>
        /// _bob is the elapsed time that drives the bob sine wave.
        /// </summary>
        private float _bob;

        /// <summary>
        /// loreRu and loreEn are read only when the kind is Lore.
        /// </summary>
        public static Cp67Pickup Spawn(Kind kind, Vector3 pos, string loreRu = "", string loreEn = "")
        {
            var go = new GameObject("SYMETIA_Pickup_" + kind);
            go.transform.position = pos;
            Color col;
            PrimitiveType body;
            float size = 0.35f;
            switch (kind)
            {
                case Kind.Medkit: col = new Color(0.2f, 1f, 0.4f); body = PrimitiveType.Cube; break;
                case Kind.EnergyAmmo: col = new Color(0.3f, 0.85f, 1f); body = PrimitiveType.Cylinder; size = 0.25f; break;
                case Kind.PulseAmmo: col = new Color(1f, 0.6f, 0.2f); body = PrimitiveType.Cylinder; size = 0.25f; break;
                case Kind.Pistol: col = new Color(0.3f, 0.85f, 1f); body = PrimitiveType.Cube; size = 0.4f; break;
                case Kind.Rifle: col = new Color(1f, 0.6f, 0.2f); body = PrimitiveType.Cube; size = 0.45f; break;
                case Kind.Semki: col = new Color(0.95f, 0.85f, 0.3f); body = PrimitiveType.Sphere; size = 0.3f; break;
                // The default branch covers Lore, which gets a purple cube of size 0.3. Medkit
                // keeps the initial size of 0.35.
                default: col = new Color(0.8f, 0.4f, 1f); body = PrimitiveType.Cube; size = 0.3f; break;
            }

            var vis = GameObject.CreatePrimitive(body);
            // The primitive's own collider is removed so that only the parent's trigger sphere
            // detects the player.
            Object.Destroy(vis.GetComponent<Collider>());
            vis.name = "Visual";
            vis.transform.SetParent(go.transform, false);
            vis.transform.localScale = Vector3.one * size;
            vis.GetComponent<MeshRenderer>().sharedMaterial = Cp67Util.EmissiveMaterial(col);

            var l = go.AddComponent<Light>();
            l.type = LightType.Point;
            l.color = col;
            l.range = 3.5f;
            l.intensity = 1.3f;

            // The trigger radius of 1.1 is much larger than the visual, so the player collects the
            // pickup from about a metre away.
            var trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 1.1f;

            var p = go.AddComponent<Cp67Pickup>();
            p.kind = kind;
            p.loreTextRu = loreRu;
            p.loreTextEn = loreEn;
            return p;
        }

        private void Update()
        {
            _bob += Time.deltaTime;
            // The child is looked up by name every frame; if it is renamed, the animation silently
            // stops.
            var v = transform.Find("Visual");
            if (v != null)
            {
                v.Rotate(0f, 60f * Time.deltaTime, 0f, Space.World);
                // The child spins at 60° per second, one turn every 6 s. Its height oscillates
                // between 0.07 and 0.23 with a period of π s, about 3.1 s.
                v.localPosition = Vector3.up * (0.15f + Mathf.Sin(_bob * 2f) * 0.08f);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<PlayerController>() == null) return;
            var inv = Cp67Inventory.Instance;
            // Returning here leaves the pickup alive, so it can be collected on a later entry once
            // an inventory exists.
            if (inv == null) return;
            switch (kind)
            {
                case Kind.Medkit:
                    inv.medkits++;
                    Cp67Hud.Notify(Symetia.T("Аптечка (+1). Q — использовать.", "Medkit (+1). Press Q to use."), 4);
                    break;
                case Kind.EnergyAmmo:
                    inv.energyAmmo += 12;
                    Cp67Hud.Notify(Symetia.T("Энергоячейки ZH-9 (+12)", "ZH-9 energy cells (+12)"), 4);
                    break;
                case Kind.PulseAmmo:
                    inv.pulseAmmo += 30;
                    Cp67Hud.Notify(Symetia.T("Импульсные патроны АК-67 (+30)", "AK-67 pulse rounds (+30)"), 4);
                    break;
                case Kind.Pistol:
                    inv.hasPistol = true;
                    inv.energyAmmo += 24;
                    Cp67Achievements.Unlock("ACH_GUN_FOUND");
                    Cp67Hud.Notify(Symetia.T("Получен ZH-9 «Жук»! Клавиша 1 — достать, ЛКМ — огонь, R — перезарядка, H — убрать.", "Got the ZH-9 'Zhuk'! Press 1 to draw, LMB to fire, R to reload, H to holster."), 6);
                    break;
                case Kind.Rifle:
                    inv.hasRifle = true;
                    inv.pulseAmmo += 60;
                    Cp67Achievements.Unlock("ACH_GUN_FOUND");
                    Cp67Hud.Notify(Symetia.T("Получен АК-67! Клавиша 2 — достать, ЛКМ — огонь (авто).", "Got the AK-67! Press 2 to draw, hold LMB for auto fire."), 6);
                    break;
                case Kind.Semki:
                    inv.semki++;
                    // The counter is shown against a goal of 7 stashes.
                    Cp67Hud.Notify(Symetia.T("Тайник с семками! (" + inv.semki + "/7)", "A stash of semki! (" + inv.semki + "/7)"), 4);
                    // Because the check is >= 7, Unlock is called on the seventh stash and again
                    // on every later one.
                    if (inv.semki >= 7) Cp67Achievements.Unlock("ACH_SEMKI");
                    break;
                case Kind.Lore:
                    // Lore is stored as one string, the Russian and English texts joined by "~".
                    inv.AddLore(loreTextRu + "~" + loreTextEn);
                    Cp67Hud.Notify(Symetia.T("Запись добавлена в инвентарь (Tab): ", "Record added to inventory (Tab): ") + Symetia.T(loreTextRu, loreTextEn), 5);
                    break;
            }
            // Save runs after the kind-specific credit so the new totals are written. Destroy is
            // deferred to the end of the frame, so the object is still valid inside onCollected.
            inv.PlayPickup();
            inv.Save();
            if (onCollected != null) onCollected(this);
            Destroy(gameObject);
        }
    }
}
