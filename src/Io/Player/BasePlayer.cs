/*
 * Runs a snake-like player made of a head Rigidbody2D, a chain of tail segments, weapons and
 * particle effects built from character data. Awake gathers renderers and routes child triggers to
 * OnTriggerEnter2D. Start makes per-player hue-shifted material copies, builds the character
 * through InitializeCharacter and sets up the name label. FixedUpdate pushes the head toward the
 * movement input and drags the tail behind it. Weapon contacts go through OnWeaponHit into
 * DoKillBy, which spawns stars, raises the events and hands off to the abstract members, while
 * Init shows or hides the player on respawn and death. The static allPlayers, localPlayer and
 * topPlayer are shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Io.Assets.Scripts.Helpers;
using Io.Assets.Scripts.Location.Arenas;
using Io.Assets.Scripts.Props;
using Io.Helpers;
using Io.Helpers.SaveSystem;
using Io.ImageEffects;
using Io.Location;
using Io.Location.Arenas;
using Io.Network;
using Io.Player.Properies;
using Io.Props;
using Io.Sounds;
using Io.UI;
using UnityEngine;

namespace Io.Player
{
    public abstract class BasePlayer : MonoBehaviour
    {
        /// <summary>
        /// Both events start with an empty handler, so DoKillBy can raise them without a null check
        /// even when nobody subscribed. OnPlayerKill is raised on the killer with the victim as
        /// argument, and OnPlayerDead is raised on the victim with the killer.
        /// </summary>
        public event Action<BasePlayer> OnPlayerDead = a => { }, OnPlayerKill = a => { };

        #region Variables

        [SerializeField] protected Material staticWeaponMaterial;
        /// <summary>
        /// Template for the fading weapon material. Start instantiates a copy for each player, so
        /// changing its _HueShift, _Cutoff or _Blink touches this player only.
        /// </summary>
        [SerializeField] protected Material staticWeaponMaterialFade;
        public static PlayerController localPlayer;
        /// <summary>
        /// The player that currently wears the crown. Within this class it changes only in
        /// SetIsTopPlayer, and ToggleCrown checks for a destroyed object because this static
        /// reference can outlive its player.
        /// </summary>
        public static BasePlayer topPlayer;
        /// <summary>
        /// True while any player runs the Escape animation; Escape sets it at the start and clears
        /// it after the final one-second wait.
        /// </summary>
        public static bool topIsAnimated;

        /// <summary>
        /// Filled lazily by the first isIero player in Start and then reused by every later one;
        /// simpleFont keeps the label's original font.
        /// </summary>
        protected static Font ierogliphFont;
        protected static Font simpleFont;
        [SerializeField] protected int colorType;

        [SerializeField] protected Rigidbody2D rigidbody2D;
        [SerializeField] protected Material fadeMaterial;

        [SerializeField] protected TextMesh nameText;
        [SerializeField] protected Renderer crown;
        /// <summary>
        /// Tail segments ordered outward from the head, so index 0 follows the head and the last
        /// one carries the tail-attached weapons and particles. InitializeCharacter replaces the
        /// array to match the character's tail length.
        /// </summary>
        [SerializeField] protected Rigidbody2D[] tails;

        [SerializeField] protected PlayerProperties playerProperties;
        [SerializeField] protected NetworkPlayerProperties networkProperties;
        [SerializeField] public RevengeFlag revengeFlag;
        [SerializeField] public TeamFlag teamFlag;

        [SerializeField] protected CircleCollider2D lightCollider;
        protected Material fadeMaterialCopy;
        /// <summary>
        /// Per-player material copies. The fade copy is used while dying and while the immortality
        /// blink runs; the default copy is restored when immortality ends.
        /// </summary>
        protected Material defaultMaterialCopy;

        protected Material fadeWeaponMaterialCopy;
        protected Material defaultWeaponMaterialCopy;

        /// <summary>
        /// Found in Awake. IsVisible decides between the animated paths (fade, crown coroutine) and
        /// the instant paths that just toggle renderers.
        /// </summary>
        protected VisualStatus visualStatus;
        /// <summary>
        /// Crown fade state from 0 (hidden) to 1 (shown), written to the crown's _Cutoff. It is
        /// kept between calls so an interrupted toggle resumes from where it stopped.
        /// </summary>
        protected float currentCrountState;
        /// <summary>
        /// Holds the running crown coroutine. ToggleCrown stops it before starting another, so two
        /// fades never write _Cutoff at the same time.
        /// </summary>
        protected IEnumerator currentToggleCorutine;
        protected Transform[] weaponTransforms;
        protected CircleCollider2D[] weaponColliders;
        /// <summary>
        /// These three arrays are parallel to character.weapons; IncreaseWeapon and Escape address
        /// all of them with the same index.
        /// </summary>
        protected MaterialPropertyBlock[] weaponProperties;

        protected CharacterDatabase.Character character;
        protected Transform nameTransform;
        protected Vector2 serverVelocity;
        protected float serverAngularVelocity;
        protected Vector2 serverPosition;
        protected Vector2 serverUp;


        /// <summary>
        /// Steering input. Its direction sets the target heading and its length scales the thrust;
        /// inputs shorter than 0.1 (squared length 0.01) are ignored in FixedUpdate.
        /// </summary>
        protected Vector2 movement;
        protected bool isSprint;
        protected float sprintCoef;
        /// <summary>
        /// sprintCoef is the thrust multiplier and is fixed when a sprint starts. sprintFill is the
        /// 0..1 stamina bar: it drains while sprinting and refills otherwise.
        /// </summary>
        protected float sprintFill;
        /// <summary>
        /// Smoothed spacing factor for the tail. MoveTail eases it toward 0.75 while sprinting and
        /// back to 1 afterwards, so the tail tightens during a sprint.
        /// </summary>
        private float sprintCoefLerp = 1f;
        protected float lastSprintTime = float.MinValue;


        protected Vector2 oldMovement;
        protected bool oldIsSprint;

        protected Vector2 lastHeadPosition;
        /// <summary>
        /// Written at the end of each MoveTail. The first segment turns toward this angle, so it
        /// follows the head's heading one physics step behind.
        /// </summary>
        protected float lastHeadRotation;

        protected List<SpriteRenderer> renderers;
        protected List<MeshRenderer> weaponRenderers;

        protected float additionalRotation;

        protected List<ParticleSystem> particles;
        protected Transform[] particleTransfroms;

        public bool isDead;

        protected float HUE;
        /// <summary>
        /// Particle colours are shifted by HUE - lastHUE. HUE starts at 0, so on the first Start
        /// lastHUE is 0 and the full random hue is applied. InitChar resets lastHUE to 0 for the
        /// same reason.
        /// </summary>
        protected float lastHUE;

        public abstract int Score { get; set; }
        public abstract int StartLevel { get; set; }

        public abstract void LostEnemy();
        protected abstract void WasKillBy(BasePlayer killer);
        public abstract void UpdateWeapon(bool increaseScore);

        /// <summary>
        /// Registry of live players: added in Awake and removed in OnDestroy. DoEscape walks it to
        /// notify every player.
        /// </summary>
        public static List<BasePlayer> allPlayers = new List<BasePlayer>();

        #endregion

        protected BasePlayer()
        {
        }

        public Transform HeadTransform
        {
            get { return rigidbody2D.transform; }
        }

        public Vector2 Velosity
        {
            get { return rigidbody2D.velocity; }
        }

        public BasePlayerInfo PlayerInfo { get; protected set; }

        public CharacterDatabase.Sector[] Sectors
        {
            get { return character.sectors; }
        }

        public bool IsImmortal { get; protected set; }
        public bool IsAnimated { get; protected set; }
        public bool IsInit { get; protected set; }

        public bool IsVisible
        {
            get { return visualStatus.IsVisible; }
        }

        public bool ControllLocal { get; protected set; }

        public Vector2 Position
        {
            get { return rigidbody2D.position; }
        }

        public float Rotation
        {
            get { return rigidbody2D.rotation; }
        }

        /// <summary>
        /// Midpoint between the head and the last tail segment. For example, a head at (0,0) and a
        /// last tail at (4,2) give (2,1). While the player is hidden, the head position is returned
        /// instead.
        /// </summary>
        public Vector2 MiddlePosition
        {
            get
            {
                if (!IsVisible)
                    return rigidbody2D.position;
                return rigidbody2D.position +
                       (tails[tails.Length - 1].position - rigidbody2D.position) * 0.5f;
            }
        }

        public Vector2 LastTailPosition
        {
            get
            {
                if (!IsVisible)
                    return rigidbody2D.position;
                return tails[tails.Length - 1].position;
            }
        }

        public Vector2 Direction
        {
            get { return rigidbody2D.transform.up; }
        }

        #region Unity callbacks

        /// <summary>
        /// Gathers every child SpriteRenderer (head and tails) into renderers. weaponRenderers
        /// starts empty and is filled by InitializeCharacter. The tail spacing copied here is
        /// unscaled until InitializeCharacter rescales it for the character's sprite.
        /// </summary>
        protected virtual void Awake()
        {
            allPlayers.Add(this);
            visualStatus = GetComponentInChildren<VisualStatus>();
            renderers = new List<SpriteRenderer>();
            renderers.AddRange(GetComponentsInChildren<SpriteRenderer>());
            weaponRenderers = new List<MeshRenderer>();
            lastHeadPosition = rigidbody2D.transform.position;
            lastHeadRotation = rigidbody2D.transform.eulerAngles.z;
            // Each Trigger2DBridge forwards trigger events from its own collider, so contacts on
            // any body part reach this player's OnTriggerEnter2D.
            var triggers = GetComponentsInChildren<Trigger2DBridge>();
            foreach (var trigger2DBridge in triggers)
                trigger2DBridge.OnTriggerEnter2DEvent += OnTriggerEnter2D;
            nameText.GetComponent<MeshRenderer>().sortingLayerName = "Name";
            nameTransform = nameText.transform;
            tailChainDistanceMin = playerProperties.tailChainDistanceMin;
            tailChainDistanceMax = playerProperties.tailChainDistanceMax;
        }

        /// <summary>
        /// The order matters here. The material copies and HUE must exist before
        /// InitializeCharacter, because it gives each weapon defaultWeaponMaterialCopy and tints
        /// particles by HUE - lastHUE. PlayerInfo must already be set through SetPlayerInfo, since
        /// its name, characterId and isIero flag are read here.
        /// </summary>
        protected virtual void Start()
        {
            fadeMaterialCopy = Instantiate(fadeMaterial);
            // A random number from 0 to 999 used only as the material's name; it is not guaranteed
            // to be unique.
            fadeMaterialCopy.name = UnityEngine.Random.Range(0, 1000).ToString();
            lastHUE = HUE;
            HUE = ColorHelper.GetRandomColor();


            defaultMaterialCopy = ColorHelper.GetMaterialForColor(HUE, renderers[0].sharedMaterial, staticWeaponMaterial,
                out defaultWeaponMaterialCopy, this == localPlayer);

            defaultMaterialCopy.SetFloat("_HueShift", HUE);
            fadeMaterialCopy.SetFloat("_HueShift", HUE);

            fadeWeaponMaterialCopy = Instantiate(staticWeaponMaterialFade);
            fadeWeaponMaterialCopy.name = UnityEngine.Random.Range(0, 1000).ToString();

            fadeWeaponMaterialCopy.SetFloat("_HueShift", HUE);
            defaultWeaponMaterialCopy.SetFloat("_HueShift", HUE);

            InitializeCharacter();
            // The crown is raised by the character's crounMover offset. This can only happen after
            // InitializeCharacter, which assigns character.
            crown.transform.localPosition += new Vector3(0, character.crounMover, 0);

            SetMaterial(defaultMaterialCopy, defaultWeaponMaterialCopy);
            IsInit = true;
            gameObject.name = PlayerInfo.name;

            sprintFill = 1f;
            nameText.transform.rotation = Quaternion.identity;

            // Names flagged isIero switch to the built-in Arial font at a fixed size of 150. The
            // label renderer also takes that font's material so the glyphs come from the matching
            // atlas.
            if (PlayerInfo.isIero)
            {
                if (ierogliphFont == null)
                {
                    ierogliphFont = Resources.GetBuiltinResource(typeof (Font), "Arial.ttf") as Font;
                    simpleFont = nameText.font;
                }

                nameText.font = ierogliphFont;
                nameText.fontSize = 150;
                nameText.GetComponent<Renderer>().sharedMaterial = ierogliphFont.material;
            }
            nameText.text = PlayerInfo.name;
        }

        #endregion

        #region API

        public void SetPlayerInfo(BasePlayerInfo info)
        {
            PlayerInfo = info;
            // The back-reference lets code holding only the info object reach this player.
            PlayerInfo.basePlayer = this;
        }

        /// <summary>
        /// ControllLocal makes UpdateSprint read playerProperties instead of ArenaHelper.Settings.
        /// Outside Duel, the saved boostLevel becomes the rollback modifier, which divides the
        /// refill time; a level of 2 halves it.
        /// </summary>
        public void SetLocalPlayer()
        {
            ControllLocal = true;
            if (ArenaHelper.currentMode != Mode.Duel)
                boostRollbackModificator = Helpers.SaveSystem.Saver.GetCurrenetSave().boostLevel;
        }

        /// <summary>
        /// Does nothing if this player already has the crown. Otherwise the previous holder's crown
        /// is hidden before this player takes over and shows its own.
        /// </summary>
        public virtual void SetIsTopPlayer()
        {
            if (topPlayer != null)
            {
                if (topPlayer != this)
                {
                    topPlayer.ToggleCrown(false);
                    topPlayer = this;
                    ToggleCrown(true);
                }
            }
            else
            {
                topPlayer = this;
                ToggleCrown(true);
            }
        }

        public void SetPlayerTeam()
        {
            var flagRenderer = teamFlag.GetComponent<SpriteRenderer>();
            // PlayerInfo.team is used directly as an index into networkProperties.teams, so it
            // must lie within that array.
            flagRenderer.sprite = networkProperties.teams[PlayerInfo.team].sprite;
            teamFlag.IsVisible = true;
        }

        /// <summary>
        /// Every registered player, this one included, gets LostEnemy before the teleport coroutine
        /// starts.
        /// </summary>
        public void DoEscape()
        {
            foreach (var player in allPlayers)
                player.LostEnemy();

            StartCoroutine(Escape());
        }

        /// <summary>
        /// Sprint boost factors, where 1 means no change. Speed multiplies sprintCoef, time
        /// multiplies the drain duration, and rollback divides the refill duration.
        /// </summary>
        public float boostRollbackModificator = 1f;
        public float boostSpeedModificator = 1f;
        public float boostTimeModificator = 1f;

        public void DisableCrown()
        {
            ((SpriteRenderer) crown).sprite = null;
        }

        /// <summary>
        /// Runs on the victim. Stars spawn only when the arena uses physical stars and, in
        /// KillTheKing, only when the victim is not the king. The count is the weapon-count entry
        /// plus the level entry, plus a rare revenge bonus.
        /// </summary>
        public void DoKillBy(BasePlayer killer)
        {
            if (ArenaHelper.IsPhysicStars)
                if (ArenaHelper.currentMode != Mode.KillTheKing || topPlayer != this)
                {
                    // обчисляємо кількість зірок
                    int stars = 1;
                    // Indexed by the victim's weapon count and clamped to the last entry. With a
                    // 3-entry table, 2 weapons read index 1 and 5 weapons read index 2.
                    if (character.weapons.Length >= GameSettings.Loaded.rewardForKillToWeapons.Length) 
                        stars = GameSettings.Loaded.rewardForKillToWeapons[GameSettings.Loaded.rewardForKillToWeapons.Length - 1];
                    else 
                        stars = GameSettings.Loaded.rewardForKillToWeapons[character.weapons.Length - 1];
                    
                    // The level is Score / 10, truncated when used as an index. For example, Score
                    // 37 gives 3.7 and reads entry 3; once the value reaches the table length, the
                    // last entry is used.
                    float score = Score / 10f;
                    if (score >= GameSettings.Loaded.rewardForKillToLevel.Length)
                        stars += GameSettings.Loaded.rewardForKillToLevel[GameSettings.Loaded.rewardForKillToLevel.Length - 1];
                    else
                        stars += GameSettings.Loaded.rewardForKillToLevel[(int) score];

                    // The 5% revenge bonus applies only when neither the killer nor the victim is
                    // the locally controlled player.
                    if (!killer.ControllLocal && !ControllLocal)
                        if (UnityEngine.Random.value < 0.05f)
                            stars += GameSettings.Loaded.rewardForRevenge;

                    StarPool.Current.InitStars(Position, stars);
                }

            // Marking the player dead and immortal first makes OnTriggerEnter2D and OnWeaponHit
            // ignore any further contacts during the same step.
            IsImmortal = isDead = true;
            if (ControllLocal)
                ShiftButton.instance.SetEnable(false);

            // The events fire before WasKillBy, so subscribers react first. The killer then
            // refreshes its weapons with increaseScore set to true.
            killer.OnPlayerKill(this); // вызываем у когось кто поіймал цю подію
            teamFlag.OnCurrentDeath(true);
            revengeFlag.OnCurrentDeath();
            OnPlayerDead(killer);

            WasKillBy(killer);
            killer.UpdateWeapon(true);
        }

        /// <summary>
        /// Death without a killer: no stars and no kill events. The arena receives the death status
        /// and bubble statistics, then decides through a callback whether to respawn.
        /// </summary>
        public void DoKill(bool isTutorial = false)
        {
            IsImmortal = isDead = true;
            if (ControllLocal)
                ShiftButton.instance.SetEnable(false);
            teamFlag.OnCurrentDeath(true);
            
            ArenaHelper.currentArena.ReportStatus(PlayerInfo, false);
            var stats = new Io.Assets.Scripts.Location.EndGameInfo.BubbleEndGameStatistic();

            if (!isTutorial)
            {
                // This path casts the current arena to BubblesArena, and the cast throws for any
                // other arena type.
                stats.ballon1 = ((BubblesArena)ArenaHelper.currentArena).GetBubble();
                stats.money = ((BubblesArena)ArenaHelper.currentArena).GetMoney();

                // The callback decides what happens next. On respawn it optionally renames, picks
                // a random spawn point and an integer angle from 0 to 359, re-inits and snaps the
                // camera. Otherwise it destroys the object after 3 seconds.
                ArenaHelper.currentArena.CalculateRespawn(PlayerInfo, stats, (respawn, changeName) =>
                {
                    if (respawn)
                    {
                        if (changeName)
                            ChangeName();
                        Vector2 point = Spawner.Current.GetRandomSpawnPoint(PlayerInfo);
                        float rotation = UnityEngine.Random.Range(0, 360);
                        Init(true, true, point, rotation);
                        PlayerCameraController.playerCameraController.MoveInstant();
                    }
                    else
                    {
                        Destroy(gameObject, 3);
                    }
                });

                // Hides the player straight away with the default fade effect while the respawn
                // decision is pending.
                Init(false); // hide immadetly
            }
            else
            {
                // Tutorial path: the player hides at once, and the object named "Goal" stays
                // inactive until the TryAgain animation ends. Only then is the arena asked about a
                // respawn. Unlike the normal path, a rename is applied even when no respawn
                // follows.
                Init(false);

                var goal = GameObject.Find("Goal");
                goal.SetActive(false);

                AnimationUI.Play("TryAgain", () =>
                {
                    goal.SetActive(true);

                    ArenaHelper.currentArena.CalculateRespawn(PlayerInfo, stats, (respawn, changeName) =>
                    {
                        if (changeName)
                            ChangeName();

                        if (respawn)
                        {
                            Vector2 point = Spawner.Current.GetRandomSpawnPoint(PlayerInfo);
                            float rotation = UnityEngine.Random.Range(0, 360);
                            Init(true, true, point, rotation);
                            PlayerCameraController.playerCameraController.MoveInstant();
                        }
                        else
                            Destroy(gameObject, 3);
                    });
                });
            }
        }

        /// <summary>
        /// With doInit true the player respawns: dynamic body, flags, arena report, immortality,
        /// renderers on, children re-centred and placed, weapons refreshed and tails collapsed.
        /// With false the body turns static, the crown and sprint are reset and the player hides.
        /// The hide is instant when showEffect is false or the player is not visible; otherwise it
        /// fades.
        /// </summary>
        protected virtual void Init(bool doInit, bool showEffect = true, Vector2? position = null,
            float? rotation = null)
        {
            IsInit = doInit;


            rigidbody2D.bodyType = doInit ? RigidbodyType2D.Dynamic : RigidbodyType2D.Static;
            if (doInit)
            {
                // The local player never shows its own revenge flag.
                if (localPlayer != this)
                    revengeFlag.OnCurrentRespawn();
                // In KillTheKing the team flag returns only when no crown is active, because
                // showing the crown hides the team flag in ToggleCrown.
                if (ArenaHelper.currentMode == Mode.KillTheKing)
                {
                    if (!crown.gameObject.activeSelf)
                        teamFlag.OnCurrentRespawn();
                }
                else
                    teamFlag.OnCurrentRespawn();

                ArenaHelper.currentArena.ReportStatus(PlayerInfo, true);
                // SetImmortal also clears isDead and runs the blink for
                // networkProperties.immortalTime.
                StartCoroutine(SetImmortal());
                nameText.gameObject.SetActive(true);
                for (int i = 0; i < renderers.Count; i++)
                    renderers[i].enabled = true;
                for (int i = 0; i < weaponRenderers.Count; i++)
                    weaponRenderers[i].enabled = true;
                for (int i = 0; i < particles.Count; i++)
                    particles[i].Play();

                // Every direct child is shifted by the head's local offset, so the head's old
                // local position becomes the new origin. For example, a head at local (3,1) moves
                // all children by (-3,-1). The root can then be placed at the requested position
                // and rotation.
                var worldPosCenter = rigidbody2D.transform.localPosition;
                for (int i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i);
                    child.localPosition = child.localPosition - worldPosCenter;
                }

                if (position != null)
                    transform.position = position.Value;
                if (rotation != null)
                    transform.eulerAngles = new Vector3(0, 0, rotation.Value);

                // Refreshes weapons for the current score without increasing it.
                UpdateWeapon(false);

                // The tail container and every segment return to local zero, so the tail starts
                // collapsed and MoveTail spreads it out over the following physics steps.
                tails[0].transform.parent.localPosition = new Vector3(0, 0, 0);
                tails[0].transform.parent.localRotation = Quaternion.identity;

                for (int i = 0; i < tails.Length; i++)
                    tails[i].transform.localPosition = Vector3.zero;

                // Resetting these stops the first segment from turning toward the heading the
                // player had before death.
                lastHeadPosition = rigidbody2D.transform.position;
                lastHeadRotation = rigidbody2D.transform.eulerAngles.z;

                nameTransform.rotation = Quaternion.identity;
                // The same offset as LateUpdate: 2 units above the head and 0.5 toward the camera
                // on z, never rotated.
                nameTransform.position = (Vector3) rigidbody2D.position + new Vector3(0, 2, -0.5f);
            }
            else
            {
                // The dying top player loses its visible crown, but topPlayer itself is left
                // unchanged.
                if (topPlayer == this)
                    ToggleCrown(false);
                sprintFill = 1f;
                isSprint = false;
                if (showEffect)
                {
                    // The fade materials go on before hiding. If the player is off-screen, the
                    // animation is skipped and everything is switched off immediately.
                    SetMaterial(fadeMaterialCopy, fadeWeaponMaterialCopy);
                    if (!(visualStatus.IsVisible))
                    {
                        nameText.gameObject.SetActive(false);
                        for (int i = 0; i < renderers.Count; i++)
                            renderers[i].enabled = false;
                        for (int i = 0; i < weaponRenderers.Count; i++)
                            weaponRenderers[i].enabled = false;
                        for (int i = 0; i < particles.Count; i++)
                            particles[i].Stop();
                    }
                    else
                        StartCoroutine(Fade(true));
                }
                else
                {
                    nameText.gameObject.SetActive(false);
                    for (int i = 0; i < renderers.Count; i++)
                        renderers[i].enabled = false;
                    for (int i = 0; i < weaponRenderers.Count; i++)
                        weaponRenderers[i].enabled = false;
                    for (int i = 0; i < particles.Count; i++)
                        particles[i].Stop();
                }
            }
        }

        /// <summary>
        /// Receives triggers from this object and from every bridged child collider. Contacts are
        /// ignored while the game is not running, while uninitialised or immortal, and when they
        /// come from this player's own light collider or weapons. Everything else goes to
        /// OnWeaponHit.
        /// </summary>
        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            if (!ArenaHelper.IsGameRun)
                return;

            if ((!IsInit) || (IsImmortal))
                return;

            if (other == lightCollider)
                return;

            for (int i = 0; i != weaponColliders.Length; i++)
                if (other == weaponColliders[i])
                    return;

            OnWeaponHit(other);
        }

        /// <summary>
        /// The tail keeps following the head even when the game is not running. It is skipped only
        /// while InternetStatusManager.IsSpeedUp is set, and MoveTail itself returns during
        /// animations.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            if (!IsInit)
                return;

            if (!InternetStatusManager.IsSpeedUp)
                MoveTail();
            if (!ArenaHelper.IsGameRun || IsAnimated)
                return;

            if (movement.sqrMagnitude > 0.01f)
            {
                // Thrust always points along the head's facing, not along the input; the heading
                // turns through MoveRotation below. For example, input length 1, speed 2 and
                // sprintCoef 1.5 give a force of 30.
                rigidbody2D.AddForce(rigidbody2D.transform.up * movement.magnitude * playerProperties.speed *
                                     (isSprint ? sprintCoef : 1) * 10);
                // Atan2(-x, y) measures the angle from straight up, counter-clockwise positive,
                // matching Rigidbody2D rotation. For example, input (1,0) to the right gives -90
                // degrees.
                float angle = Mathf.Atan2(-movement.x, movement.y) * Mathf.Rad2Deg;
                // The turn fraction per step is the normal or sprint rotation speed plus
                // additionalRotation, capped at 0.55 of the remaining angle.
                rigidbody2D.MoveRotation(Mathf.LerpAngle(rigidbody2D.rotation, angle,
                    Mathf.Min((isSprint
                        ? playerProperties.rotationSprintSpeed
                        : playerProperties.rotationSpeed) + additionalRotation, 0.55f)));
            }
        }

        /// <summary>
        /// Range of segment spacing in world units. Awake copies the raw values, and
        /// InitializeCharacter rescales them for the head sprite and the tail count.
        /// </summary>
        private float tailChainDistanceMin;
        private float tailChainDistanceMax;

        /// <summary>
        /// Spacing blends from min to max as (speed + |angular speed in radians| / 4) / 20 goes
        /// from 0 to 1; Mathf.Lerp clamps values above 1. For example, speed 10 with no spin gives
        /// 0.5, halfway between the two.
        /// </summary>
        protected virtual void MoveTail()
        {
            if (IsAnimated)
                return;

            if (tails != null && tails.Length >= 1)
            {
                float tailDistance = Mathf.Lerp(tailChainDistanceMin, tailChainDistanceMax,
                    (rigidbody2D.velocity.magnitude +
                     Mathf.Abs(rigidbody2D.angularVelocity * Mathf.Deg2Rad) / 4f)
                    /
                    20);

                sprintCoefLerp = Mathf.Lerp(sprintCoefLerp, isSprint ? .75f : 1, isSprint ? .1f : .15f);
                // rotation * (0,1,0) is the head's up vector. The first segment sits only a sixth
                // of the spacing behind the head, while later segments use the full spacing.
                Vector2 segmentPosition = rigidbody2D.position -
                            (Vector2) ((rigidbody2D.transform.rotation*new Vector3{y = 1})*tailDistance*sprintCoefLerp/6f);

                tails[0].MovePosition(segmentPosition);
                // Each segment turns toward the angle ahead of it by at most maxTailAngle degrees
                // per physics step, which keeps the chain from snapping around.
                tails[0].MoveRotation(Mathf.MoveTowardsAngle(tails[0].rotation, lastHeadRotation,
                    playerProperties.maxTailAngle));

                for (int i = 1; i < tails.Length; i++)
                {
                    Rigidbody2D tail = tails[i];
                    Rigidbody2D pre = tails[i - 1];


                    // Each later segment is placed one spacing behind the previous one, along that
                    // segment's own up direction, so the chain follows the curve of the body.
                    segmentPosition -= (Vector2) ((pre.transform.rotation*new Vector3{y = 1})*tailDistance*sprintCoefLerp);
                    tail.MovePosition(segmentPosition);
                    tail.MoveRotation(Mathf.MoveTowardsAngle(tails[i].rotation, pre.rotation,
                        playerProperties.maxTailAngle));
                }
            }
            lastHeadPosition = rigidbody2D.position;
            lastHeadRotation = rigidbody2D.rotation;
        }

        /// <summary>
        /// The fill changes by Time.deltaTime per call. A sprint can start only when the fill is
        /// above 0.3, and once started it runs until the bar is empty, because startSprint is read
        /// only while not sprinting.
        /// </summary>
        protected void UpdateSprint(bool startSprint)
        {
            sprintFill = Mathf.Clamp01(sprintFill);
            if (!isSprint)
            {
                if (sprintFill > 0.3f)
                    isSprint = startSprint;

                // The multiplier is fixed at the start as max(1, fill * coef * boost). For
                // example, fill 0.5 with coef 3 gives 1.5, while fill 0.31 with coef 2 gives 0.62
                // and is raised to 1.
                if (isSprint)
                    sprintCoef = Mathf.Max(1,
                        sprintFill*
                        (ControllLocal ? playerProperties.sprintCoef : ArenaHelper.Settings.sprintCoef) *
                        boostSpeedModificator);


                // In a BubblesArena the refill uses a quarter of the rollback time and ignores the
                // boost. With a rollback of 8 s, an empty bar refills in 2 s there, or in 8 /
                // boostRollbackModificator s elsewhere.
                if (ArenaHelper.currentArena is BubblesArena)
                {
                    if (sprintFill < 1)
                        sprintFill += Time.deltaTime/
                                      ((ControllLocal ? playerProperties.sprintRollback : ArenaHelper.Settings.sprintRollback)/4);
                } else
                    if (sprintFill < 1)
                        sprintFill += Time.deltaTime/
                                      ((ControllLocal ? playerProperties.sprintRollback : ArenaHelper.Settings.sprintRollback)/
                                       boostRollbackModificator);
            }
            else
            {
                // A full bar drains over sprintTime * boostTimeModificator seconds. The call that
                // finds it empty clamps it to 0 and ends the sprint.
                if (sprintFill > 0)
                    sprintFill -= Time.deltaTime/
                                  ((ControllLocal ? playerProperties.sprintTime : ArenaHelper.Settings.sprintTime)*
                                   boostTimeModificator);
                else
                {
                    sprintFill = 0;
                    isSprint = false;
                }
            }
        }

        /// <summary>
        /// info is the player owning the collider that touched this one, and this player is the
        /// victim. The arena's IsFirstKillSecond(info, this) has the final say, and both players
        /// must be vulnerable.
        /// </summary>
        private void OnWeaponHit(Collider2D other)
        {
            var info = other.GetComponentInParent<BasePlayer>();
            if (info != null)
            {
                if (info.IsInit && (!info.IsImmortal) && (!IsImmortal) &&
                    ArenaHelper.currentArena.IsFirstKillSecond(info.PlayerInfo, PlayerInfo))
                {
                    // Outside KillTheKing, a killed top player drops rewardForKillTop extra stars
                    // on top of those spawned in DoKillBy.
                    if (this == topPlayer && ArenaHelper.currentMode != Mode.KillTheKing && ArenaHelper.IsPhysicStars)
                    {
                        StarPool.Current.InitStars(Position, GameSettings.Loaded.rewardForKillTop);
                    }

                    if (info == localPlayer)
                    {
                        SoundManager.Play(SoundType.OnKill);
                        if (this == topPlayer)
                        {
                            SoundManager.Play(SoundType.OnKillTop);
                        }
                    }

                    DoKillBy(info);
                    // After the kill is processed, a local killer is told the victim's name.
                    if (info == localPlayer)
                    {
                        ((PlayerController) info).KillBot(PlayerInfo.name);
                    }
                }
            }
        }

        protected virtual void Update()
        {
            
        }

        /// <summary>
        /// Runs after physics so the label tracks the head's final position for the frame, but only
        /// while the player is visible.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (visualStatus.IsVisible)
                nameTransform.position = rigidbody2D.transform.position + new Vector3(0, 2, -0.5f);
        }

        /// <summary>
        /// Assigning sharedMaterial points every renderer at the same per-player copy, so a single
        /// SetFloat on that copy (as in Fade) changes the whole body at once.
        /// </summary>
        protected virtual void SetMaterial(Material newMaterial, Material newWeaponMaterial)
        {
            for (int i = 0; i < renderers.Count; i++)
                renderers[i].sharedMaterial = newMaterial;
            for (int i = 0; i < weaponRenderers.Count; i++)
                weaponRenderers[i].sharedMaterial = newWeaponMaterial;
        }

        /// <summary>
        /// Unity's overloaded equality makes this true once the object is destroyed, which matters
        /// because the static topPlayer can point to a destroyed player.
        /// </summary>
        protected void ToggleCrown(bool show)
        {
            if (this == null)
                return;

            if (currentToggleCorutine != null)
                StopCoroutine(currentToggleCorutine);

            if (visualStatus.IsVisible)
            {
                currentToggleCorutine = ToggleCrownCorutine(show);
                StartCoroutine(currentToggleCorutine);
                if (ArenaHelper.currentMode == Mode.KillTheKing && show == true)
                    teamFlag.Show(false);
            }
            else
            {
                // When the player is not visible, the state jumps straight to 0 or 1 and the
                // crown's active flag is set directly, with no animation.
                currentCrountState = show ? 1 : 0;
                if (crown != null)
                {
                    crown.material.SetFloat("_Cutoff", currentCrountState);
                    crown.gameObject.SetActive(show);                    
                }
                
                if (ArenaHelper.currentMode == Mode.KillTheKing && show == true)
                    teamFlag.Show(false);
            }
        }

        /// <summary>
        /// Finds the character by id with a linear search, then builds the player's body from it:
        /// head sprite, tail count and sprites, collision mode, weapons, tail spacing, head
        /// collider scale and particles. Weapons must be built before particles, because
        /// weapon-attached particles index weaponTransforms.
        /// </summary>
        protected void InitializeCharacter()
        {
            var characters = CharacterDatabase.Database;

            for (int i = 0; i < characters.characters.Length; i++)
                if (characters.characters[i].id == PlayerInfo.characterId)
                {
                    character = characters.characters[i];
                    break;
                }

            // The exception message lists every known id, separated by commas, to help spot a
            // mismatched characterId.
            if (character == null)
            {
                string allId = string.Join(",",
                    characters.characters.Select(c => c.id).ToArray());
                throw new KeyNotFoundException("Character with " + PlayerInfo.characterId + " not found. (" + allId + ")");
            }

            rigidbody2D.GetComponent<SpriteRenderer>().sprite = character.head;

            //tails init
            if (character.tailsLengt > 0)
            {
                // Serialized tails beyond the character's length are destroyed and removed from
                // renderers. If tailsLengt is larger than the current count, the extra slots get
                // copies of the first tail.
                var newTails = new Rigidbody2D[character.tailsLengt];
                for (int i = 0; i < tails.Length; i++)
                    if (i < character.tailsLengt)
                        newTails[i] = tails[i];
                    else
                    {
                        renderers.Remove(tails[i].GetComponent<SpriteRenderer>());
                        Destroy(tails[i].gameObject);
                    }
                for (int i = tails.Length; i < newTails.Length; i++)
                {
                    newTails[i] = Instantiate(tails[0], tails[0].transform.parent);
                    newTails[i].GetComponent<Trigger2DBridge>().OnTriggerEnter2DEvent += OnTriggerEnter2D;
                }
                tails = newTails;
            }

            //collisions modes
            //хвости разного размера, человек попав в зазор между хвостами, не может его проскочить и только в ручную выбраться
            if (ArenaHelper.currentMode == Mode.Classic1)
            {
                rigidbody2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            }

            // The last segment is left out of this loop: it gets the lastTail sprite below and
            // keeps its collision mode.
            for (int i = 0; i < tails.Length - 1; i++)
            {
                if (ArenaHelper.currentMode == Mode.Classic1)
                {
                    tails[i].collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                }
                tails[i].GetComponent<SpriteRenderer>().sprite = character.tail;
            }


            tails[tails.Length - 1].GetComponent<SpriteRenderer>().sprite = character.lastTail;

            //weapons init
            weaponTransforms = new Transform[character.weapons.Length];
            weaponColliders = new CircleCollider2D[character.weapons.Length];
            weaponProperties = new MaterialPropertyBlock[character.weapons.Length];
            for (int i = 0; i < character.weapons.Length; i++)
            {
                CharacterDatabase.Weapon weapon = character.weapons[i];
                

                // Each weapon is a fresh instance of the "WeaponNew" prefab from Resources, with
                // its index appended to the name.
                GameObject instWeapon = Instantiate(Resources.Load<GameObject>("WeaponNew"));
                instWeapon.name = instWeapon.name + i;
                weaponTransforms[i] = instWeapon.transform;
                instWeapon.transform.SetParent(weapon.connectTo == CharacterDatabase.Weapon.ConnectTo.Head
                    ? rigidbody2D.transform
                    : tails[tails.Length - 1].transform);
                instWeapon.transform.localEulerAngles = new Vector3(0, 0, weapon.rotation);
                // Number of weapon pieces: the initial count plus a score-based extra. The local
                // player's extra comes from Score alone; other players' extra comes from Score +
                // StartLevel.
                int maxNeedWeapon = weapon.initialCount + (localPlayer == this
                    ? WeaponHelper.GetCurrentLenghtForPlayer(Score)
                    : WeaponHelper.GetCurrentLenght(Score + StartLevel));

                var rend = instWeapon.GetComponentInChildren<MeshRenderer>();
                rend.sharedMaterial = defaultWeaponMaterialCopy;

                // Head weapons use the "Weapon" layer at order 0, while tail weapons use the
                // "Tail" layer at order -100 so they draw behind.
                if (weapon.connectTo == CharacterDatabase.Weapon.ConnectTo.Head)
                {
                    rend.sortingLayerName = "Weapon";
                    rend.sortingOrder = 0;
                }
                else
                {
                    rend.sortingLayerName = "Tail";
                    rend.sortingOrder = -100;
                }
                weaponRenderers.Add(rend);
                // Sprite height in world units, capped at 1. For example, 64 px at 100 ppu gives
                // 0.64, and 200 px gives 1.
                float texsizeY = Mathf.Min(1.0f, weapon.sprite.rect.height/weapon.sprite.pixelsPerUnit);
                // The weapon is pulled back by half its visible height along its own rotation,
                // then scaled by 100 / head ppu. A head at 50 ppu doubles the offset.
                instWeapon.transform.localPosition = (weapon.position - (Vector2)
                        (Quaternion.Euler(0, 0, weapon.rotation)*Vector3.up*texsizeY/2))*
                                                     (100/character.head.pixelsPerUnit);

                // The X scale keeps the sprite's aspect ratio for one piece and is capped at 0.7.
                // The Y scale grows linearly with the piece count.
                float sizeX = Mathf.Min(0.7f,
                    (weapon.sprite.rect.width*weapon.size.y*texsizeY/weapon.sprite.rect.height));
                instWeapon.transform.localScale = new Vector3(sizeX, weapon.size.y*texsizeY*maxNeedWeapon,
                    transform.localScale.z);

                // A property block per renderer lets weapons that share one material differ in
                // texture, count, flip and UV rect. _Offset holds the sprite's rect inside its
                // texture, normalised to 0..1. For example, x from 128 to 192 in a 256-wide
                // texture gives x 0.5 and z 0.75.
                var propBlock = new MaterialPropertyBlock();
                weaponProperties[i] = propBlock;
                var weaponSprite = weapon.sprite;
                propBlock.SetTexture("_MainTex", weaponSprite.texture);
                propBlock.SetFloat("_Count", weapon.initialCount);
                propBlock.SetFloat("_On", weapon.distance/texsizeY);
                propBlock.SetFloat("_FlipX", weapon.flipX ? 1: 0);
                propBlock.SetVector("_Offset",
                    new Vector4
                        {
                            x = weaponSprite.textureRect.xMin/weaponSprite.texture.width,
                            y = weaponSprite.textureRect.yMin/weaponSprite.texture.height,
                            z = weaponSprite.textureRect.xMax/weaponSprite.texture.width,
                            w = weaponSprite.textureRect.yMax/weaponSprite.texture.height,
                        });
                rend.SetPropertyBlock(propBlock);

                var collider = instWeapon.gameObject.GetComponent<CircleCollider2D>();
                weaponColliders[i] = collider;
                collider.offset = new Vector2(0, maxNeedWeapon/(maxNeedWeapon*weapon.distance/texsizeY));
                // The radius is divided by the Y scale just set, cancelling the length scaling.
                // For example, at Y scale 2 the radius is 0.1125, and at 4 it is 0.05625.
                collider.radius = 0.1f/instWeapon.transform.localScale.y*2.25f;

                instWeapon.gameObject.layer = LayerMask.NameToLayer("Weapon");
            }

            // Spacing is scaled for the head sprite: 100 ppu keeps it and 50 ppu doubles it. The
            // max is then divided by 0.2 * tailsLengt, so 10 tails halve it, 5 keep it and 2
            // multiply it by 2.5.
            tailChainDistanceMin = playerProperties.tailChainDistanceMin*100/character.head.pixelsPerUnit;
            tailChainDistanceMax = playerProperties.tailChainDistanceMax*100/character.head.pixelsPerUnit;


            if (character.tailsLengt > 0)
                tailChainDistanceMax /= 0.2f*character.tailsLengt;


            // This multiplies the current size; InitChar first divides out the previous
            // character's factor.
            HeadTransform.GetComponentInChildren<BoxCollider2D>().size *= 100/character.head.pixelsPerUnit;
            HeadTransform.GetComponentInChildren<CircleCollider2D>().radius *= 100/character.head.pixelsPerUnit;

            // Recreated on every build. When particles are disabled, both collections stay empty
            // and the particle loops elsewhere do nothing.
            particles = new List<ParticleSystem>();
            if (GameSettings.Loaded.useParticles)
            {
                particleTransfroms = new Transform[character.characterParticles.Length];
                for (int i = 0; i < character.characterParticles.Length; i++)
                {
                    CharacterDatabase.CharacterParticle characterParticle = character.characterParticles[i];

                    GameObject inst;
                    // Anchors the effect to the head, the last tail or the weapon at weponIndex.
                    // Any other connectTo value throws ArgumentOutOfRangeException.
                    switch (characterParticle.connectTo)
                    {
                        case CharacterDatabase.CharacterParticle.ConnectTo.Head:
                            inst = Instantiate(characterParticle.particles, HeadTransform);
                            break;
                        case CharacterDatabase.CharacterParticle.ConnectTo.Tail:
                            inst = Instantiate(characterParticle.particles, tails[tails.Length - 1].transform);
                            break;
                        case CharacterDatabase.CharacterParticle.ConnectTo.Weapon:
                            inst = Instantiate(characterParticle.particles,
                                weaponTransforms[characterParticle.weponIndex]);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    particleTransfroms[i] = inst.transform;
                    inst.name = inst.name + i;
                    inst.transform.localPosition = characterParticle.particlesPosition;
                    inst.transform.localRotation = Quaternion.Euler(characterParticle.particlesRotation);

                    ParticleSystem[] ps = inst.GetComponentsInChildren<ParticleSystem>();

                    for (int j = 0; j < ps.Length; j++)
                    {
                        ParticleSystem.MainModule main = ps[j].main;
                        // Start and end colours are shifted by HUE - lastHUE, so freshly
                        // instantiated particle prefabs end up in this player's hue.
                        main.startColor = ColorHelper.ConvertMinMaxGradient(main.startColor, HUE - lastHUE);
                        ParticleSystem.ColorOverLifetimeModule coll = ps[j].colorOverLifetime;
                        coll.color = ColorHelper.ConvertMinMaxGradient(coll.color, HUE - lastHUE);
                        ps[j].Play();
                    }

                    particles.AddRange(ps);
                }
            }
            else
                particleTransfroms = new Transform[0];
        }

        /// <summary>
        /// Shows initialCount + maxNeedWeapon pieces for one weapon, using the same scale and
        /// collider formulas as InitializeCharacter. If the renderer has been destroyed, only the
        /// stored property block is updated.
        /// </summary>
        protected void IncreaseWeapon(int index, int maxNeedWeapon)
        {
            CharacterDatabase.Weapon weapon = character.weapons[index];
            weaponProperties[index].SetFloat("_Count", weapon.initialCount + maxNeedWeapon);
            if (weaponRenderers[index] == null) return;
            weaponRenderers[index].SetPropertyBlock(weaponProperties[index]);

            float texsizeY = Mathf.Min(1.0f, weapon.sprite.rect.height/weapon.sprite.pixelsPerUnit);
            float sizeX = Mathf.Min(0.7f,
                (weapon.sprite.rect.width*weapon.size.y*texsizeY/weapon.sprite.rect.height));
            weaponTransforms[index].localScale = new Vector3(sizeX,
                weapon.size.y*texsizeY*(weapon.initialCount + maxNeedWeapon), transform.localScale.z);
            weaponColliders[index].radius = 0.1f/weaponTransforms[index].localScale.y*2.25f;
            // As in InitializeCharacter, the count cancels out, leaving texsizeY / distance.
            weaponColliders[index].offset = new Vector2(0,
                (weapon.initialCount + maxNeedWeapon)/
                ((weapon.initialCount + maxNeedWeapon)*weapon.distance/texsizeY));
        }

        protected virtual void ChangeName()
        {
        }

        /// <summary>
        /// Switches character at runtime. It clears the renderer lists, destroys the particles and
        /// weapons, and undoes the old head-collider scaling. It then rebuilds everything and
        /// refills renderers from the head and the tails.
        /// </summary>
        public void InitChar(string newChar)
        {
            PlayerInfo.characterId = newChar;
            nameText.text = PlayerInfo.name;
            renderers.Clear();
            weaponRenderers.Clear();
            for (int i = 0; i < particleTransfroms.Length; i++)
                Destroy(particleTransfroms[i].gameObject);
            particles.Clear();
            particleTransfroms = new Transform[0];

            for (int i = 0; i < weaponTransforms.Length; i++)
                Destroy(weaponTransforms[i].gameObject);
            // This must run before InitializeCharacter, because it divides by the old character's
            // ppu that was multiplied in earlier.
            HeadTransform.GetComponentInChildren<BoxCollider2D>().size /= 100/character.head.pixelsPerUnit;
            HeadTransform.GetComponentInChildren<CircleCollider2D>().radius /= 100/character.head.pixelsPerUnit;

            // New particle prefabs carry their base colours, so the shift must again be the full
            // HUE.
            lastHUE = 0;
            InitializeCharacter();
            // renderers is still empty after the Clear above, so here only the weapon renderers
            // rebuilt by InitializeCharacter receive a material.
            SetMaterial(HeadTransform.GetComponent<SpriteRenderer>().sharedMaterial, fadeWeaponMaterialCopy);
            renderers.Add(HeadTransform.GetComponent<SpriteRenderer>());
            for (int i = 0; i < tails.Length; i++)
                renderers.Add(tails[i].GetComponent<SpriteRenderer>());
        }

        public void SetPlayerProperties(PlayerProperties properties)
        {
            playerProperties = properties;
        }


        #endregion

        #region Corutines

        /// <summary>
        /// With fadeIn true, _Cutoff runs from 1 down to 0 over fadeTime; Init(false) uses this on
        /// death. For example, with fadeTime 0.5 the value is 0.5 after 0.25 s. If no respawn
        /// happened in the meantime, the name and renderers are switched off at the end.
        /// </summary>
        private IEnumerator Fade(bool fadeIn)
        {
            if (!IsInit)
                for (int i = 0; i < particles.Count; i++)
                    particles[i].Stop();
            float startFadeTime = Time.time;
            while (Time.time - startFadeTime < playerProperties.fadeTime)
            {
                if (fadeIn)
                {
                    fadeMaterialCopy.SetFloat("_Cutoff", 1 - (Time.time - startFadeTime)/playerProperties.fadeTime);
                    fadeWeaponMaterialCopy.SetFloat("_Cutoff", 1 - (Time.time - startFadeTime)/playerProperties.fadeTime);
                }
                else
                {
                    fadeMaterialCopy.SetFloat("_Cutoff", (Time.time - startFadeTime)/playerProperties.fadeTime);
                    fadeWeaponMaterialCopy.SetFloat("_Cutoff", (Time.time - startFadeTime)/playerProperties.fadeTime);
                }
                yield return new WaitForEndOfFrame();
            }
            if (!IsInit)
            {
                nameText.gameObject.SetActive(false);
                for (int i = 0; i < renderers.Count; i++)
                    renderers[i].enabled = false;
                for (int i = 0; i < weaponRenderers.Count; i++)
                    weaponRenderers[i].enabled = false;
            }
        }

        /// <summary>
        /// Turns on _Blink on the fade copies for immortalTime seconds. Afterwards the default
        /// copies go back onto the body and weapons, and the player becomes vulnerable.
        /// </summary>
        protected IEnumerator SetImmortal()
        {
            if (ControllLocal)
                ShiftButton.instance.SetEnable(true);

            isDead = false;
            IsImmortal = true;
            fadeMaterialCopy.SetFloat("_Blink", 1);
            fadeWeaponMaterialCopy.SetFloat("_Blink", 1);
            yield return new WaitForSeconds(networkProperties.immortalTime);
            fadeMaterialCopy.SetFloat("_Blink", 0);
            fadeWeaponMaterialCopy.SetFloat("_Blink", 0);
            SetMaterial(defaultMaterialCopy, defaultWeaponMaterialCopy);
            IsImmortal = false;
        }

        /// <summary>
        /// The "on top" sound plays only when the crown was inactive and the player is local and
        /// vulnerable. Showing activates the crown at once, while hiding deactivates it only after
        /// the fade.
        /// </summary>
        protected IEnumerator ToggleCrownCorutine(bool show)
        {
            if (!crown.gameObject.activeSelf)
                if (ControllLocal && !IsImmortal)
                    SoundManager.Play(SoundType.OnTop);
            if (show)
                crown.gameObject.SetActive(true);
            // Resuming partway through shortens the remaining fade. For example, with fadeTime 1
            // and the state at 0.4, showing takes only 0.6 s from 0.4; the time used is 0.4 here.
            float additionalTime = playerProperties.fadeTime*(show ? currentCrountState : (1 - currentCrountState));
            float startFadeTime = Time.time;
            
            while (Time.time - startFadeTime < playerProperties.fadeTime - additionalTime)
            {
                if (show)
                {
                    currentCrountState = ((Time.time - startFadeTime + additionalTime)/
                                          playerProperties.fadeTime);
                    crown.material.SetFloat("_Cutoff", currentCrountState);
                }
                else
                {
                    currentCrountState = 1 - ((Time.time - startFadeTime + additionalTime)/
                                              playerProperties.fadeTime);
                    crown.material.SetFloat("_Cutoff", currentCrountState);
                }
                yield return new WaitForEndOfFrame();
            }

            currentCrountState = show ? 1 : 0;
            crown.material.SetFloat("_Cutoff", currentCrountState);

            if (!show)
                crown.gameObject.SetActive(false);
        }

        /// <summary>
        /// Teleport animation. Motion is frozen and the player is marked immortal and animated,
        /// which stops FixedUpdate and MoveTail. The tail collapses into the head while the
        /// weapons' _On shrinks, then the player jumps to an empty point and unfolds again. Finally
        /// the saved velocity and particles return, and the player stays immortal for one more
        /// second.
        /// </summary>
        private IEnumerator Escape()
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].Stop();
            Vector2 vel = rigidbody2D.velocity;
            float velA = rigidbody2D.angularVelocity;
            rigidbody2D.velocity = Vector2.zero;
            rigidbody2D.angularVelocity = 0;
            topIsAnimated = true;
            IsImmortal = true;
            IsAnimated = true;

            // The collapse takes 0.5 s for the local player and 1 s for others; the unfold always
            // takes 0.5 s.
            float startAnimTime = .5f*(ControllLocal ? 1 : 2);
            float endAnimTime = .5f;

            var oldTailPosition = new Vector2[tails.Length];
            for (int i = 0; i < tails.Length; i++)
                oldTailPosition[i] = tails[i].transform.position;

            // The root moves onto the head and the head goes to local zero. The tails' world
            // positions are then restored, so nothing visibly moves.
            transform.position = HeadTransform.position;
            HeadTransform.localPosition = Vector3.zero;
            for (int i = 0; i < tails.Length; i++)
                tails[i].transform.position = oldTailPosition[i];

            // Waits one frame before the animation starts.
            yield return null;
            float spendTime = 0;

            Camera cam = Camera.main;
            if (cam == null)
                cam = OldImageEffect.camera;

            // Falls back to 11 when neither the main camera nor OldImageEffect.camera exists; the
            // value is passed to GetMaxEmptyPoint with the current position.
            float ortSize = (cam == null ? 11 : cam.orthographicSize);
            int currentTail = tails.Length - 1;
            var percentPerTail = 1/(float) tails.Length;
            var tailsTrans = tails.Select(t => t.transform).ToArray();
            // Tail local positions are recorded so UnmoveChain can lay the segments back out after
            // the jump.
            oldTailPosition = tailsTrans.Select(t => (Vector2) t.localPosition).ToArray();

            var startWeaponCount = new float[weaponProperties.Length];
            for (int i = 0; i < startWeaponCount.Length; i++)
                startWeaponCount[i] = weaponProperties[i].GetFloat("_On");

            while (spendTime < startAnimTime)
            {
                yield return null;
                spendTime += Time.deltaTime;
                // The first half of each phase holds still, and the second half is remapped to
                // 0..1. For example, 0.75 of the duration gives 0.5. The clamp keeps the state at
                // or below 0.998, so the chain index never steps past the first or last segment.
                float state = Mathf.Clamp(spendTime/startAnimTime, 0.001f, 0.999f);
                if (state > .5f)
                {
                    state = (state - .5f)/.5f;
                    MoveChain(ref tailsTrans, ref currentTail, ref percentPerTail, ref state, HeadTransform.position);

                    for (int i = 0; i < startWeaponCount.Length; i++)
                    {
                        weaponProperties[i].SetFloat("_On", startWeaponCount[i]*(1 - state));
                        weaponRenderers[i].SetPropertyBlock(weaponProperties[i]);
                    }
                }
            }

            // The root jumps to the point Spawner returns, and the unfold then starts from segment
            // 0.
            var newPos = Spawner.Current.GetMaxEmptyPoint(transform.position, ortSize);
            transform.position = newPos;
            currentTail = 0;

            spendTime = 0;
            while (spendTime < endAnimTime)
            {
                yield return null;
                spendTime += Time.deltaTime;
                float state = Mathf.Clamp(spendTime/endAnimTime, 0.001f, 0.999f);
                if (state > .5f)
                {
                    state = (state - .5f)/.5f;
                    UnmoveChain(ref tailsTrans, ref currentTail, ref percentPerTail, ref state, oldTailPosition);
                    for (int i = 0; i < startWeaponCount.Length; i++)
                    {
                        weaponProperties[i].SetFloat("_On", startWeaponCount[i]*state);
                        weaponRenderers[i].SetPropertyBlock(weaponProperties[i]);
                    }
                }
            }
            IsAnimated = false;

            rigidbody2D.velocity = vel;
            rigidbody2D.angularVelocity = velA;
            for (int i = 0; i < particles.Count; i++)
                particles[i].Play();
            yield return new WaitForSeconds(1);

            IsImmortal = false;
            topIsAnimated = false;
        }


        /// <summary>
        /// Collapses the chain from the far end. Each segment gets an equal share of the state and
        /// lerps from its current position toward the next segment inward, with segment 0 heading
        /// for toPos. Segments already collapsed are stacked on the current one. With 4 tails each
        /// share is 0.25, and the index moves from 3 to 2 once the state passes 0.25.
        /// </summary>
        void MoveChain(ref Transform[] transforms, ref int currentTransform, ref float percentPerLevel,
            ref float currentState, Vector2 toPos)
        {
            if (currentTransform > 0)
            {
                transforms[currentTransform].position = Vector2.Lerp(transforms[currentTransform].position,
                    transforms[currentTransform - 1].position,
                    (currentState - (transforms.Length - 1 - currentTransform)*percentPerLevel)/
                    percentPerLevel);
                for (int i = currentTransform + 1; i < transforms.Length; i++)
                    transforms[i].position = transforms[currentTransform].position;
            }
            else
            {
                transforms[0].position = Vector2.Lerp(transforms[0].position, toPos,
                    (currentState - (transforms.Length - 1 - currentTransform)*percentPerLevel)/
                    percentPerLevel);
                for (int i = 1; i < transforms.Length; i++)
                    transforms[i].position = transforms[0].transform.position;
            }


            if ((percentPerLevel*(transforms.Length - 1 - currentTransform + 1) < currentState))
                currentTransform = currentTransform - 1;
        }

        /// <summary>
        /// The reverse of MoveChain, going outward from segment 0. The current segment lerps in
        /// local space toward its recorded position, the rest stay stacked on it, and the index
        /// advances once the state passes (index + 1) * share.
        /// </summary>
        void UnmoveChain(ref Transform[] transforms, ref int currentTransform, ref float percentPerLevel,
            ref float currentState, Vector2[] toPos)
        {
            transforms[currentTransform].localPosition = Vector2.Lerp(transforms[currentTransform].localPosition,
                toPos[currentTransform], (currentState - currentTransform*percentPerLevel)/percentPerLevel);
            for (int i = currentTransform + 1; i < transforms.Length; i++)
                transforms[i].localPosition = transforms[currentTransform].localPosition;

            if (percentPerLevel*(currentTransform + 1) < currentState)
                currentTransform = currentTransform + 1;
        }

        #endregion

        /// <summary>
        /// Removes the player from the shared registry so DoEscape never reaches a destroyed
        /// player.
        /// </summary>
        protected virtual void OnDestroy()
        {
            allPlayers.Remove(this);
        }

        public virtual void AddStars(int starCount)
        {
        }

        /// <summary>
        /// Picks a weapon at random and returns the distance from the head to that weapon
        /// collider's offset point in world space. TransformPoint applies the weapon's scale, so
        /// longer weapons give larger values.
        /// </summary>
        public float GetWeaponRadius()
        {
            var weapon = weaponColliders[UnityEngine.Random.Range(0, weaponColliders.Length)];
            var weaponPos = weapon.transform.TransformPoint(new Vector3{x = weapon.offset.x, y = weapon.offset.y});
            return (weaponPos - HeadTransform.position).magnitude;
        }
    }
}
