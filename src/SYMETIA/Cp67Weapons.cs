/*
 * Runs the player's two guns from keyboard and mouse input every frame: number keys draw, H
 * holsters, R reloads, and the left mouse button fires a hitscan ray from the camera. Both guns
 * share one clip counter. Reserve rounds live in Cp67Inventory, as energyAmmo for the pistol and
 * pulseAmmo for the rifle, and are saved after each transfer. Drawing builds a primitive gun model
 * under the camera with its own muzzle light and tracer; Fire lights them and Update fades them.
 * Update does nothing unless both the inventory instance and a camera exist.
 */
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Two-button SYMETIA weapon system for the player.
    /// 1 = ZH-9 sidearm, 2 = AK-67 rifle, H = holster, R = reload. Reserve ammo
    /// lives in the inventory. Hits damage enemies and push loose rigidbodies.
    /// </summary>
    public class Cp67Weapons : MonoBehaviour
    {
        /// <summary>
        /// Fixed tuning for one gun. fireInterval and reloadTime are in seconds, range is in world
        /// units, and spread is the largest sideways offset added to the unit aim direction.
        /// </summary>
        private class WeaponDef
        {
            public string nameRu, nameEn;
            public float damage, fireInterval, range, reloadTime, spread;
            public int clipSize;
            public bool auto;
            public Color flashColor;
            public string sfxName;
        }
        WeaponDef _pistol = new WeaponDef
        {
            nameRu = "ZH-9 «Жук»", nameEn = "ZH-9 'Zhuk'",
            damage = 25f, fireInterval = 0.35f, range = 60f, reloadTime = 1.2f,
            clipSize = 12, auto = false, spread = 0.01f,
            flashColor = new Color(0.3f, 0.9f, 1f), sfxName = "shot_energy"
        };
        WeaponDef _rifle = new WeaponDef
        {
            nameRu = "АК-67", nameEn = "AK-67",
            damage = 12f, fireInterval = 0.11f, range = 80f, reloadTime = 1.8f,
            clipSize = 30, auto = true, spread = 0.03f,
            flashColor = new Color(1f, 0.55f, 0.15f), sfxName = "shot_energy_2"
        };

        /// <summary>
        /// Also selects Cur: 0 picks the pistol and any other value picks the rifle, so Update
        /// returns while this is -1, before anything reads Cur.
        /// </summary>
        int _current = -1;   // -1 none, 0 pistol, 1 rifle
        /// <summary>
        /// Rounds in the drawn gun. The count is kept across switches and clamped to the new gun's
        /// clip size in Draw.
        /// </summary>
        int _clip;
        /// <summary>
        /// _reloadUntil is -1 while no reload is pending, so Reloading is false until the first
        /// reload and again once its refill is done.
        /// </summary>
        float _nextFire, _reloadUntil = -1f;

        /// <summary>
        /// Assigned in Awake, so the last instance to wake is the one exposed.
        /// </summary>
        public static Cp67Weapons Instance { get; private set; }
        public bool IsDrawn { get { return _current >= 0; } }
        bool _totalKillsCounted;

        private Camera _cam;
        private AudioSource _audio;
        private AudioClip _sfxPistol, _sfxRifle, _sfxReload, _sfxEmpty, _sfxHitMetal;
        private GameObject _weaponRoot;      // simple first-person gun model
        private Material _body, _accent;     // its materials, destroyed with the next rebuild
        private Light _muzzleLight;
        private LineRenderer _tracer;
        private float _tracerTimer;

        void Awake()
        {
            Instance = this;
            _audio = gameObject.AddComponent<AudioSource>();
            _audio.playOnAwake = false;
            // A spatial blend of zero plays the sounds as 2D, at the same volume wherever the
            // player is.
            _audio.spatialBlend = 0f;
            _sfxPistol = Resources.Load<AudioClip>("SYMETIA/SFX/shot_energy");
            _sfxRifle = Resources.Load<AudioClip>("SYMETIA/SFX/shot_energy_2");
            _sfxReload = Resources.Load<AudioClip>("SYMETIA/SFX/reload");
            _sfxEmpty = Resources.Load<AudioClip>("SYMETIA/SFX/empty_clip");
            _sfxHitMetal = Resources.Load<AudioClip>("SYMETIA/SFX/hit_metal");
        }

        void Start()
        {
            var pc = GetComponent<EvolveGames.PlayerController>();
            // Prefers the PlayerController's camera and falls back to any child camera. If neither
            // exists, Update does nothing.
            if (pc != null && pc.Camera != null) _cam = pc.Camera.GetComponent<Camera>();
            if (_cam == null) _cam = GetComponentInChildren<Camera>();
        }

        private WeaponDef Cur { get { return _current == 0 ? _pistol : _rifle; } }
        /// <summary>
        /// Writes go straight to the inventory field for the drawn gun, and callers call Save after
        /// changing it.
        /// </summary>
        private int Ammo
        {
            get { return _current == 0 ? Cp67Inventory.Instance.energyAmmo : Cp67Inventory.Instance.pulseAmmo; }
            set
            {
                if (_current == 0) Cp67Inventory.Instance.energyAmmo = value;
                else Cp67Inventory.Instance.pulseAmmo = value;
            }
        }

        // --- status data ---
        public int ClipAmmo { get { return _clip; } }
        public string CurrentName { get { return _current >= 0 ? Symetia.T(Cur.nameRu, Cur.nameEn) : ""; } }
        public int ReserveAmmo { get { return _current >= 0 ? Ammo : 0; } }
        /// <summary>
        /// True only while Time.time is before a pending deadline; the -1 sentinel keeps it false
        /// otherwise.
        /// </summary>
        public bool Reloading { get { return Time.time < _reloadUntil; } }

        void Update()
        {
            var inv = Cp67Inventory.Instance;
            if (inv == null || _cam == null) return;
            var pc = GetComponent<EvolveGames.PlayerController>();
            // A disabled PlayerController holsters the gun and skips all input for the frame.
            if (pc != null && !pc.enabled) { if (IsDrawn) Holster(); return; }

            if (Input.GetKeyDown(KeyCode.Alpha1) && inv.hasPistol) Draw(0);
            if (Input.GetKeyDown(KeyCode.Alpha2) && inv.hasRifle) Draw(1);
            if (Input.GetKeyDown(KeyCode.H)) Holster();

            if (_tracerTimer > 0f)
            {
                _tracerTimer -= Time.deltaTime;
                if (_tracerTimer <= 0f && _tracer) _tracer.enabled = false;
            }
            // Fire sets the muzzle light to 3.5, and it fades at 20 per second, reaching zero
            // after about 0.175 s.
            if (_muzzleLight && _muzzleLight.intensity > 0f)
                _muzzleLight.intensity = Mathf.Max(0f, _muzzleLight.intensity - Time.deltaTime * 20f);

            // shooting only while a gun is drawn and the cursor is locked
            if (_current < 0) return;
            if (Cursor.lockState != CursorLockMode.Locked) return;

            // A reload starts only when the clip is not full, reserve rounds exist, and no reload
            // is already running.
            if (Input.GetKeyDown(KeyCode.R) && _clip < Cur.clipSize && Ammo > 0 && !Reloading)
            {
                _reloadUntil = Time.time + Cur.reloadTime;
                if (_sfxReload) _audio.PlayOneShot(_sfxReload, 0.8f);
            }
            // A started reload stays pending until its refill, even when the frame that would
            // have done it was skipped or ran long.
            if (_reloadUntil >= 0f)
            {
                // Adding deltaTime finishes the refill on the first frame within one frame time of
                // the deadline. Example: a pistol with 5 in the clip and 4 in reserve takes
                // min(12-5, 4)=4, leaving 9 and 0.
                if (Time.time + Time.deltaTime >= _reloadUntil)
                {
                    int take = Mathf.Min(Cur.clipSize - _clip, Ammo);
                    _clip += take; Ammo -= take;
                    Cp67Inventory.Instance.Save();
                    _reloadUntil = -1f;
                }
                // While a reload is pending, the method returns here, so no shot can fire.
                return;
            }

            // The rifle fires while the button is held; the pistol needs a fresh press for each
            // shot.
            bool wantFire = Cur.auto ? Input.GetMouseButton(0) : Input.GetMouseButtonDown(0);
            if (wantFire && Time.time >= _nextFire)
            {
                if (_clip <= 0)
                {
                    // The empty click plays only on a fresh press, and the 0.25 s lockout stops a
                    // held trigger from retrying every frame.
                    if (Input.GetMouseButtonDown(0) && _sfxEmpty) _audio.PlayOneShot(_sfxEmpty, 0.7f);
                    _nextFire = Time.time + 0.25f;
                    return;
                }
                Fire();
            }
        }

        private void Draw(int idx)
        {
            // Drawing the gun already in hand does nothing, so the model is not rebuilt.
            if (_current == idx) return;
            _current = idx;
            // Switching keeps the shared clip count, capped at the new gun's size: a rifle clip of
            // 20 becomes 12 in the pistol.
            _clip = Mathf.Min(Cur.clipSize, Mathf.Max(_clip, 0));
            // An empty clip is filled straight from reserve on draw, with no reload time. For
            // example, 5 reserve rounds give a pistol clip of 5.
            if (_clip == 0 && Ammo > 0)
            {
                int take = Mathf.Min(Cur.clipSize, Ammo);
                _clip = take; Ammo -= take;
                Cp67Inventory.Instance.Save();
            }
            BuildWeaponModel();
        }

        /// <summary>Drawn weapon disappears out of the player's hand.</summary>
        public void Holster()
        {
            // Only the selection and model are cleared; _clip is kept for the next Draw.
            _current = -1;
            if (_weaponRoot) Destroy(_weaponRoot);
        }

        private void Fire()
        {
            // The next allowed shot is set from fireInterval, so the rifle's 0.11 s permits about
            // nine shots a second.
            _nextFire = Time.time + Cur.fireInterval;
            _clip--;
            AudioClip sfx = _current == 0 ? _sfxPistol : _sfxRifle;
            if (sfx) _audio.PlayOneShot(sfx, 0.65f);
            if (_muzzleLight) _muzzleLight.intensity = 3.5f;

            Vector3 dir = _cam.transform.forward;
            // Each axis gets its own random offset of up to ±spread. dir is not renormalized, so
            // the endpoint on a miss lies slightly beyond range.
            dir += _cam.transform.right * Random.Range(-Cur.spread, Cur.spread);
            dir += _cam.transform.up * Random.Range(-Cur.spread, Cur.spread);
            Vector3 endPoint = _cam.transform.position + dir * Cur.range;

            // Trigger colliders are ignored, and a hit shortens the tracer to the hit point.
            if (Physics.Raycast(_cam.transform.position, dir, out RaycastHit hit, Cur.range, ~0, QueryTriggerInteraction.Ignore))
            {
                endPoint = hit.point;
                // Searching parents lets a hit on any child collider damage the enemy that owns
                // it.
                var enemy = hit.collider.GetComponentInParent<Cp67EnemyBase>();
                if (enemy != null)
                {
                    enemy.TakeDamage(Cur.damage);
                    if (_sfxHitMetal) _audio.PlayOneShot(_sfxHitMetal, 0.35f);
                }
                else
                {
                    // push dynamic objects
                    var rb = hit.rigidbody;
                    // Only non-kinematic bodies are pushed, with a force of 220 along the shot
                    // direction at the hit point.
                    if (rb != null && !rb.isKinematic)
                        rb.AddForceAtPosition(dir * 220f, hit.point);
                }
            }
            ShowTracer(endPoint);
        }

        private void ShowTracer(Vector3 target)
        {
            // Without a model there is no muzzle to start the line from, so nothing is drawn.
            if (_tracer == null || _weaponRoot == null) return;
            // The muzzle point is converted to world space because the tracer uses world
            // coordinates.
            Vector3 muzzle = _weaponRoot.transform.TransformPoint(new Vector3(0f, 0.03f, 0.35f));
            _tracer.SetPosition(0, muzzle);
            _tracer.SetPosition(1, target);
            _tracer.enabled = true;
            _tracerTimer = 0.05f;
        }

        // ---------------------------------------------------------
        //  First-person gun model (parented to the camera)
        // ---------------------------------------------------------
        private void BuildWeaponModel()
        {
            // The model is rebuilt on every draw, so the previous gun, its light, tracer and
            // materials are dropped.
            if (_weaponRoot) Destroy(_weaponRoot);
            // Each build creates new materials through Cp67Util, so the previous pair is destroyed
            // here. Body and accent are always created together, so checking _body covers both.
            if (_body) { Destroy(_body); Destroy(_accent); }
            _weaponRoot = new GameObject("SYMETIA_WeaponModel");
            _weaponRoot.transform.SetParent(_cam.transform, false);
            // Offset right, down and forward of the camera, so the gun sits in the lower right of
            // the view and moves with it.
            _weaponRoot.transform.localPosition = new Vector3(0.28f, -0.22f, 0.45f);
            _weaponRoot.transform.localRotation = Quaternion.identity;

            Color flash = Cur.flashColor;
            Material body = _body = Cp67Util.FlatMaterial(new Color(0.12f, 0.13f, 0.15f), 0.6f, 0.7f);
            Material accent = _accent = Cp67Util.EmissiveMaterial(flash);

            // Each AddBox call takes a centre and a full size in weapon-local units, with +z
            // pointing away from the camera.
            if (_current == 0)
            {
                // pistol: compact energy sidearm
                AddBox(new Vector3(0f, 0f, 0.10f), new Vector3(0.05f, 0.09f, 0.24f), body);   // slide
                AddBox(new Vector3(0f, -0.09f, 0.02f), new Vector3(0.045f, 0.12f, 0.06f), body); // grip
                AddBox(new Vector3(0f, 0.028f, 0.26f), new Vector3(0.03f, 0.03f, 0.14f), body);  // barrel
                AddBox(new Vector3(0f, 0.028f, 0.335f), new Vector3(0.02f, 0.02f, 0.012f), accent); // emitter
                AddBox(new Vector3(0f, 0.058f, 0.1f), new Vector3(0.008f, 0.012f, 0.2f), accent);   // rail glow
            }
            else
            {
                // AK-67: longer body with a stock
                AddBox(new Vector3(0f, 0f, 0.16f), new Vector3(0.05f, 0.08f, 0.50f), body);   // receiver
                AddBox(new Vector3(0f, -0.1f, 0.05f), new Vector3(0.045f, 0.14f, 0.06f), body);  // grip
                AddBox(new Vector3(0f, -0.085f, 0.24f), new Vector3(0.04f, 0.1f, 0.05f), body);  // magazine
                AddBox(new Vector3(0f, 0.02f, 0.45f), new Vector3(0.025f, 0.025f, 0.16f), body); // barrel
                AddBox(new Vector3(0f, 0.02f, 0.535f), new Vector3(0.018f, 0.018f, 0.012f), accent);
                AddBox(new Vector3(0f, 0.05f, 0.16f), new Vector3(0.01f, 0.01f, 0.46f), accent); // top stripe
                AddBox(new Vector3(0f, -0.02f, -0.12f), new Vector3(0.04f, 0.1f, 0.1f), body);   // stock
            }

            // muzzle flash light + tracer
            var lg = new GameObject("MuzzleLight");
            lg.transform.SetParent(_weaponRoot.transform, false);
            lg.transform.localPosition = new Vector3(0f, 0.03f, 0.40f);
            _muzzleLight = lg.AddComponent<Light>();
            _muzzleLight.type = LightType.Point;
            _muzzleLight.color = flash;
            _muzzleLight.range = 6f;
            // Starts dark; Fire sets it to 3.5 and Update fades it.
            _muzzleLight.intensity = 0f;

            var tr = new GameObject("Tracer");
            tr.transform.SetParent(_weaponRoot.transform, false);
            _tracer = tr.AddComponent<LineRenderer>();
            _tracer.positionCount = 2;
            _tracer.startWidth = 0.015f;
            _tracer.endWidth = 0.004f;
            // Shares the emissive accent material, so the tracer glows in the gun's flash colour.
            _tracer.material = accent;
            _tracer.enabled = false;
            _tracer.useWorldSpace = true;
        }

        private void AddBox(Vector3 localPos, Vector3 size, Material mat)
        {
            var b = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // Removing the collider keeps the camera's shot ray from hitting the gun's own boxes.
            Destroy(b.GetComponent<Collider>());
            b.transform.SetParent(_weaponRoot.transform, false);
            b.transform.localPosition = localPos;
            b.transform.localScale = size;
            b.GetComponent<MeshRenderer>().sharedMaterial = mat;
        }
    }
}
