/*
 * Runs the player hero, which is either a walking robot or a flying dragon (the object held in the
 * field named helicopter). It switches between the two through a three-state machine whose Begin,
 * Update and FixedUpdate callbacks are wired in Awake. Update reads joystick axes and one free
 * touch drag as look input, then runs the current state's frame step and energy regen; FixedUpdate
 * runs the state's physics step. Buttons and animation events share isAnimating as a lock: attack
 * buttons set it, and OnAnimationEnd, BecameDragon and BecameRobot clear it. Health, shield and
 * energy are pools that Hit and the attacks spend and the Add methods refill; Awake loads upgrade
 * levels before Start fills them, and a lethal Hit starts LoseCoroutine.
 */
using Gamelogic.Extensions;
using Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Controllers
{
    /// <summary>
    /// Implementing IHitable lets enemy attacks, and this class's own area attacks, deliver damage
    /// through Hit.
    /// </summary>
    public class PlayerController : MonoBehaviour, IHitable
    {
        public enum State
        {
            Walking,
            Transformating,
            Flying
        }

        /// <summary>
        /// Set in Awake, so it holds whichever PlayerController woke last.
        /// </summary>
        public static PlayerController instance;
        public float Health { get { return health; } }
        public int HealthMax { get { return healthMax; } }
        public float Shield { get { return shield; } }
        public int ShieldMax { get { return shieldMax; } }
        public float Energy { get { return energy; } }
        public int EnergyMax { get { return energyMax; } }
        /// <summary>
        /// Comes from the state machine, so it reads Transformating during the whole morph
        /// animation.
        /// </summary>
        public State CurrentState { get { return state.CurrentState; } }

        [Header("Управление")]
        float xSensitivity = 0.7f;
        float ySensitivity = 0.3f;

        [Header("Настройки камеры")]
        [SerializeField]
        Transform cameraTransform;
        [SerializeField]
        Transform wallCameraTransform;
        [SerializeField]
        DeathCameraController deathCamera;
        [SerializeField]
        CameraController cam;
        /// <summary>
        /// Captured in Start and restored each time the walking or flying state begins, which
        /// undoes any pitch left over from looking around.
        /// </summary>
        Quaternion originalRotation;
        [SerializeField]
        float maxSpeed;
        /// <summary>
        /// Pitch limits in degrees for ClampAngle; negative values are allowed, because ClampAngle
        /// wraps them into 0 to 360.
        /// </summary>
        [SerializeField] float minX, maxX;

        [SerializeField]
        Joystick joystick;
        [SerializeField]
        GameObject ropeHeroObject;

        /// <summary>
        /// Time after which the next ground raycast may run. Jumping pushes it 0.5 s further, and
        /// both ground checks throttle themselves with it.
        /// </summary>
        float nextGroundCheck;

        float health;
        float shield;
        int shieldMax;
        float energy;

        float regenTimer;
        int energyMax;
        float lastDamageTime;
        float nextRegenTime;

        [SerializeField]
        CrosshairTrigger crosshairTrigger;

        [Header("Герой")]
        [SerializeField] float jumpForce = 5;
        [SerializeField] int jumpEnergyCost = 10;
        [SerializeField] int jumpDamage = 10;
        [SerializeField] float groundCheckDelay = 0.3f;
        [SerializeField] float kickImpulse = 1000;
        [SerializeField] float kickRadius = 1f;
        public int kickDamage = 25;
        [SerializeField] int punchDamage = 25;
        [SerializeField] int punchEnergyCost = 5;
        [SerializeField] int healthMax = 100;
        [SerializeField] int shootDamage = 5;
        [SerializeField] int shootEnergyCost = 5;

        [Header("Оружие")]
        [SerializeField]
        Weapons.Weapon machineGun;
        [SerializeField]
        Weapons.Weapon rocketLauncher;
        [SerializeField]
        Weapons.Weapon helicopterMachinegun;
        [SerializeField]
        Weapons.Weapon helicopterRocketLauncher;
        [SerializeField]
        Weapons.Weapon weapon;
        [SerializeField]
        LayerMask shootLayerMask;
        [SerializeField]
        Sprite kickIcon;
        [SerializeField]
        CapsuleCollider capsuleCollider;
        [SerializeField]
        GameObject transformEffect;

        float speed;
        float sideSpeed;
        float mouseX;
        float mouseY;
        private float horizAxis;
        private float vertAxis;
        /// <summary>
        /// Set by ButtonJump and consumed by the next walking physics step.
        /// </summary>
        bool jump;
        /// <summary>
        /// Stays true for the whole airtime and is cleared when GroundedCheck sees the landing,
        /// which is when the landing wave fires.
        /// </summary>
        bool jumpAttack;
        bool mouseDownL;
        bool mouseDownR;
        bool isFlyingUp;
        bool isFlyingDown;
        /// <summary>
        /// Shared by both forms. For the robot it means a 1.92-unit down ray from the body hits;
        /// for the dragon, a 1-unit ray from the dragon.
        /// </summary>
        private bool isGrounded = true;
        float fallTime;
        /// <summary>
        /// Action lock: while true, walking input, jumps, attacks and transforms are ignored until
        /// an animation event or a form switch clears it.
        /// </summary>
        private bool isAnimating;
        bool isHelicopterMachineGunShooting;
        bool isMachineGunShooting;

        Collider wallInTarget;

        StateMachine<State> state;

        Rigidbody rigid;
        [SerializeField]
        Rigidbody helicopterRigid;
        /// <summary>
        /// Dragon roll in degrees, kept within -10 to 10 while airborne and reset to 0 near the
        /// ground.
        /// </summary>
        float zAngleHelicopter = 0;
        Animator animator;
        [SerializeField]
        Animator dragonAnimator;
        [SerializeField]
        GameObject jumpWaveParticle, punchWaveParticle;
        [SerializeField]
        GameObject robotBot, helicopter, transformingBot;
        [SerializeField]
        Animator transformingBotAnimator;
        [SerializeField]
        GameObject car;
        [SerializeField]
        SkinnedMeshRenderer robotMeshRenderer, dragonMeshRenderer;
        [SerializeField]
        Material[] skinMaterials;
        [SerializeField]
        Material BurnedMaterial;
        [SerializeField]
        GameObject burnParticle;

        /// <summary>
        /// Per-level stat tables indexed by upgrade level. LoadPrefs overwrites their leading
        /// entries from ShopManager.upgradesData, so each table must be at least that long.
        /// </summary>
        [SerializeField]
        int[] healthLevels;
        [SerializeField]
        int[] shieldLevels;
        [SerializeField]
        int[] energyLevels;
        [SerializeField]
        int[] gunPowerLevels;
        [SerializeField]
        int[] kickPowerLevels;
        [SerializeField]
        int[] punchPowerLevels;
        [SerializeField]
        int[] jumpPowerLevels;
        [SerializeField]
        float[] speedPowerLevels;

        /// <summary>
        /// Registers the singleton, builds the state machine and shows the robot form. Stats load
        /// here, so Start can fill the pools to the loaded maxima.
        /// </summary>
        void Awake()
        {
            instance = this;
            animator = GetComponentInChildren<Animator>();
            rigid = GetComponentInChildren<Rigidbody>();
            state = new StateMachine<State>();
            state.AddState(State.Walking, WalkingStateBegin, WalkingStateUpdate, WalkingStateFixedUpdate);
            state.AddState(State.Flying, FlyingStateBegin, null, FlyingStateFixedUpdate);
            // This state has no callbacks, so nothing runs per frame during a morph. Leaving it
            // relies on the animation calling BecameDragon or BecameRobot.
            state.AddState(State.Transformating, null, null, null);

            robotBot.SetActive(true);
            helicopter.SetActive(false);

            LoadPrefs();
        }

        /// <summary>
        /// Copies the shop's upgrade tables into the level arrays, applies the selected skin, then
        /// picks each stat from its table by the upgrade level stored for that skin.
        /// </summary>
        void LoadPrefs()
        {
            for (int i = 0; i < ShopManager.upgradesData.Length; i++)
            {
                healthLevels[i] = ShopManager.upgradesData[i].structureval;
                shieldLevels[i] = ShopManager.upgradesData[i].shieldval;
                energyLevels[i] = ShopManager.upgradesData[i].energyval;
                gunPowerLevels[i] = ShopManager.upgradesData[i].gunval;
                kickPowerLevels[i] = ShopManager.upgradesData[i].kickval;
                punchPowerLevels[i] = ShopManager.upgradesData[i].punchval;
                jumpPowerLevels[i] = ShopManager.upgradesData[i].jumpval;
                speedPowerLevels[i] = ShopManager.upgradesData[i].speedval;
            }

            // The skin index picks both the material and the upgrade keys, so it must be a valid
            // index into skinMaterials.
            int skin = PlayerPrefs.GetInt("selectedItem", 0);
            // Keeps the renderer's first material slot and puts the skin in the second.
            robotMeshRenderer.sharedMaterials = new Material[] { robotMeshRenderer.sharedMaterials[0], skinMaterials[skin] };

            // Keys have the form "Item{skin}Upgrade{n}", with n from 0 to 7 in the order health,
            // shield, energy, gun, kick, punch, jump, speed. For skin 2 with stored level 3,
            // "Item2Upgrade0" gives healthLevels[3]. A missing key means level 0.
            healthMax = healthLevels[PlayerPrefs.GetInt("Item" + skin + "Upgrade" + (0), 0)];
            shieldMax = shieldLevels[PlayerPrefs.GetInt("Item" + skin + "Upgrade" + (1), 0)];
            energyMax = energyLevels[PlayerPrefs.GetInt("Item" + skin + "Upgrade" + (2), 0)];
            shootDamage = gunPowerLevels[PlayerPrefs.GetInt("Item" + skin + "Upgrade" + (3), 0)];
            kickDamage = kickPowerLevels[PlayerPrefs.GetInt("Item" + skin + "Upgrade" + (4), 0)];
            punchDamage = punchPowerLevels[PlayerPrefs.GetInt("Item" + skin + "Upgrade" + (5), 0)];
            jumpDamage = jumpPowerLevels[PlayerPrefs.GetInt("Item" + skin + "Upgrade" + (6), 0)];
            maxSpeed = speedPowerLevels[PlayerPrefs.GetInt("Item" + skin + "Upgrade" + (7), 0)];
        }

        /// <summary>
        /// Starts every pool full and enters Walking, which runs WalkingStateBegin's camera setup.
        /// </summary>
        void Start()
        {
            UiManager.Instance.CrosshairPos(Vector3.zero, false);
            AudioManager.PlayMusic("Game", 0.5f);
            health = healthMax;
            energy = energyMax;
            shield = shieldMax;
            originalRotation = cameraTransform.localRotation;
            state.CurrentState = State.Walking;
        }

        /// <summary>
        /// Adds a percentage of the maximum, not a flat amount: with shieldMax 80, 25 percent adds
        /// 20, capped at shieldMax.
        /// </summary>
        public void AddShield(int percents)
        {
            shield += shieldMax / 100f * percents;
            if (shield > shieldMax) shield = shieldMax;
        }

        private void SpentShield(int amount)
        {
            // Plays the warning only when this hit crosses the 25% line. With shieldMax 80 the
            // line is 20: going from 30 to 15 plays it; going from 18 to 13 does not, since shield
            // was already below.
            if (shield > shieldMax / 100f * 25f && shield - amount < shieldMax / 100f * 25f) AudioManager.PlaySound("lowShield", 1f);
            // Shield may go negative here; Hit moves that negative remainder onto health.
            shield -= amount;
        }

        public void AddEnergy(int percents)
        {
            energy += energyMax / 100f * percents;
            if (energy > energyMax) energy = energyMax;
        }

        /// <summary>
        /// The int overloads serve fixed action costs; the float overloads serve the machine gun's
        /// per-frame cost.
        /// </summary>
        private bool CheckEnergy(int amount)
        {
            return energy >= amount;
        }

        private bool CheckEnergy(float amount)
        {
            return energy >= amount;
        }

        private void SpentEnergy(int amount)
        {
            energy -= amount;
        }

        private void SpentEnergy(float amount)
        {
            energy -= amount;
        }

        public void AddHP(int percents)
        {
            // Float division, as in AddShield: with healthMax 150 and 10 percent the gain is 15.
            health += healthMax / 100f * percents;
            if (health > healthMax) health = healthMax;
        }

        private void SpentHp(int amount)
        {
            // Same crossing test as the shield warning. For healthMax 150 the line is 37.5.
            if (health > healthMax / 100f * 25 && health - amount < healthMax / 100f * 25) AudioManager.PlaySound("lowHp", 1f);
            health -= amount;
        }


        /// <summary>
        /// Points the follow camera at the robot and moves the look rig to the follow camera's
        /// current pose, so switching out of flight does not jump the view. It also moves the
        /// MainCamera tag from the wall camera to cameraTransform.
        /// </summary>
        void WalkingStateBegin()
        {
            cam.target = transform;
            wallCameraTransform.gameObject.SetActive(false);
            wallCameraTransform.tag = "Untagged";

            cameraTransform.parent.gameObject.SetActive(true);
            cameraTransform.parent.position = cam.transform.position;
            cameraTransform.parent.rotation = cam.transform.rotation;
            cameraTransform.localRotation = originalRotation;
            cameraTransform.tag = "MainCamera";

            // Reported as airborne until the next ground check, which sets Grounded true again if
            // the ray hits.
            animator.SetBool("Grounded", false);
            ropeHeroObject.SetActive(true);
            rigid.isKinematic = false;
            rigid.useGravity = true;
            isAnimating = false;
            // Clears pitch and roll carried over from flight but keeps the heading.
            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);

            UiManager.Instance.UpdateGui();
            capsuleCollider.enabled = true;
            crosshairTrigger.ResetTarget();
            crosshairTrigger.gameObject.SetActive(true);
        }

        /// <summary>
        /// The held machine gun fires every frame before the isAnimating test, because
        /// ShootMachinegun sets isAnimating while the trigger is held.
        /// </summary>
        void WalkingStateUpdate()
        {
            if (isMachineGunShooting)
            {
                ButtonMachinegun();
            }

            if (isAnimating) return;
            if (isGrounded)
            {
                // Touch yaw turns the body and touch pitch turns the camera, at 100 degrees per
                // second per unit. A 10-pixel drag gives mouseX 7, which at a deltaTime of 1/60
                // turns about 11.7 degrees.
                transform.Rotate(Vector3.up, mouseX * Time.deltaTime * 100);
                cameraTransform.Rotate(Vector3.right, mouseY * Time.deltaTime * -100);
                cameraTransform.localRotation = Quaternion.Euler(ClampAngle(cameraTransform.localRotation.eulerAngles.x, minX, maxX), 0, 0);
                // speed and sideSpeed only mirror the axes; the physics step reads vertAxis and
                // horizAxis directly.
                speed = vertAxis;
                sideSpeed = horizAxis;
            }
            else
            {
                speed = 0;
                sideSpeed = 0;
            }
        }

        /// <summary>
        /// Clamps an angle to the arc running from min up to max across the 0/360 wrap. Each bound
        /// is tested in a half circle: when exactly one of the two angles lies above 180, the
        /// comparison is inverted. With min -30 (330) and max 60, 300 becomes 330, 90 becomes 60,
        /// and 10 stays 10.
        /// </summary>
        float ClampAngle(float angle, float min, float max)
        {
            // Repeat maps any input into [0, 360), so -30 becomes 330 before the comparisons.
            angle = Mathf.Repeat(angle, 360);
            min = Mathf.Repeat(min, 360);
            max = Mathf.Repeat(max, 360);
            bool inverse = false;
            float tmin = min;
            float tangle = angle;

            if (min > 180)
            {
                inverse = !inverse;
                tmin -= 180;
            }
            if (angle > 180)
            {
                inverse = !inverse;
                tangle -= 180;
            }
            bool result = !inverse ? tangle > tmin : tangle < tmin;
            if (!result)
                angle = min;
            inverse = false;
            tangle = angle;
            float tmax = max;
            if (angle > 180)
            {
                inverse = !inverse;
                tangle -= 180;
            }
            if (max > 180)
            {
                inverse = !inverse;
                tmax -= 180;
            }
            result = !inverse ? tangle < tmax : tangle > tmax;
            if (!result)
                angle = max;
            return angle;
        }

        /// <summary>
        /// Refuses while an action plays or while the robot is airborne. Both directions play the
        /// animations, align the form that is about to appear with the current one, and enter
        /// Transformating until the animation calls BecameDragon or BecameRobot.
        /// </summary>
        public void Transformating()
        {
            if (isAnimating || (!isGrounded && state.CurrentState == State.Walking)) return;

            switch (CurrentState)
            {
                case State.Walking:
                    animator.SetTrigger("TransformToDragon");

                    // The dragon object is hidden at this point; it takes the robot's pose so it
                    // appears in the same place.
                    helicopter.transform.position = transform.position;
                    helicopter.transform.rotation = transform.rotation;

                    TransformEffect();
                    AudioManager.PlaySound("transformation", 1);
                    state.CurrentState = State.Transformating;
                    break;
                case State.Flying:
                    dragonAnimator.SetTrigger("TransformToRobot");
                    animator.SetTrigger("TransformToRobot");

                    // The robot returns at the dragon's current position and rotation.
                    transform.position = helicopter.transform.position;
                    transform.rotation = helicopter.transform.rotation;

                    TransformEffect();
                    AudioManager.PlaySound("transformation", 1);
                    state.CurrentState = State.Transformating;
                    break;
                case State.Transformating:
                    break;
            }
        }

        /// <summary>
        /// The crosshair updates even during an action, but movement and ground checks wait for
        /// isAnimating to clear.
        /// </summary>
        void WalkingStateFixedUpdate()
        {
            UpdateCrosshair();
            if (isAnimating) return;

            GroundedCheck();
            if (isGrounded)
            {
                if (jump)
                {
                    jump = false;
                    isGrounded = false;
                    animator.SetTrigger("Jump");

                    // Only the vertical speed is replaced, so the jump keeps the current
                    // horizontal motion.
                    rigid.velocity = new Vector3(rigid.velocity.x, jumpForce, rigid.velocity.z);
                    // Delays the next ground ray, so the body, still within 1.92 units of the
                    // floor at take-off, is not read as grounded again at once.
                    nextGroundCheck += 0.5f;
                }
                else
                {
                    // Velocity is overwritten each step, with sideways motion at half speed: for
                    // maxSpeed 10 and full forward and right input, that is 10 forward plus 5
                    // right.
                    rigid.velocity = transform.forward * vertAxis * maxSpeed + transform.right * horizAxis * maxSpeed * 0.5f;
                    // Strafing always adds to Speed, while walking backward with no strafe makes
                    // it negative.
                    animator.SetFloat("Speed", vertAxis + Math.Abs(horizAxis));
                    animator.SetBool("Grounded", true);
                    fallTime = 0;
                }
            }
            else
            {
                // Airtime, counted in physics steps and reset on the first grounded step.
                fallTime += Time.fixedDeltaTime;
                animator.SetBool("Grounded", false);
            }
        }

        /// <summary>
        /// Makes the robot's body kinematic so it can follow the dragon through the transform
        /// writes in FlyingStateFixedUpdate, and hides the crosshair trigger.
        /// </summary>
        void FlyingStateBegin()
        {
            zAngleHelicopter = 0;
            UiManager.Instance.UpdateGui();
            cam.target = helicopter.transform;
            helicopter.transform.rotation = transform.rotation;
            rigid.isKinematic = true;
            crosshairTrigger.ResetTarget();
            cameraTransform.localRotation = originalRotation;
            crosshairTrigger.ResetTarget();
            crosshairTrigger.gameObject.SetActive(false);
        }

        void FlyingStateFixedUpdate()
        {
            // The dragon's gun fires each step while held, as the robot's does in WalkingStateUpdate.
            if (isHelicopterMachineGunShooting) ButtonMachinegun();
            UpdateCrosshair();
            // For the dragon, "grounded" means something lies within 1 unit below it.
            GroundedCheckDragon();
            if (isGrounded)
            {
                // Up and down flags add full speed and cancel each other when both are held.
                // Forward speed is half speed near the ground and 1.5 times speed in the air: 5
                // against 15 for maxSpeed 10.
                helicopterRigid.velocity =
                    (isFlyingUp ? helicopter.transform.up * maxSpeed : Vector3.zero) +
                    (isFlyingDown ? -helicopter.transform.up * maxSpeed : Vector3.zero) +
                    helicopter.transform.forward * maxSpeed * 0.5f * vertAxis;
                // Normalised by the ground forward speed, so full stick on the ground gives 1.
                dragonAnimator.SetFloat("Speed", helicopterRigid.velocity.magnitude / (maxSpeed * 0.5f));
                dragonAnimator.SetBool("Grounded", true);
                zAngleHelicopter = 0;
            }
            else
            {
                dragonAnimator.SetBool("Grounded", false);
                helicopterRigid.velocity =
                    (isFlyingUp ? helicopter.transform.up * maxSpeed : Vector3.zero) +
                    (isFlyingDown ? -helicopter.transform.up * maxSpeed : Vector3.zero) +
                    helicopter.transform.forward * maxSpeed * 1.5f * vertAxis;
                Vector3 pos = helicopter.transform.position;
                // Altitude is capped at 100 by moving the dragon back down.
                if (pos.y > 100f)
                {
                    helicopter.transform.position = new Vector3(helicopter.transform.position.x, 100f, helicopter.transform.position.z);
                }
                // Inside a 0.01 dead zone the roll eases back toward 0 at 10 degrees per second.
                // Otherwise it moves opposite to the stick by horizAxis degrees per step, and it
                // is clamped to ±10.
                if (horizAxis < 0.01f && horizAxis > -0.01f)
                {
                    zAngleHelicopter += 10 * Time.deltaTime * (zAngleHelicopter < 0 ? 1 : -1);
                }
                else
                {
                    zAngleHelicopter -= horizAxis;
                }
                zAngleHelicopter = Mathf.Clamp(zAngleHelicopter, -10, 10);
            }

            // Yaw turns at horizAxis × maxSpeed × 5 degrees per second: with full stick and
            // maxSpeed 10, that is 1 degree per 0.02 s step.
            helicopter.transform.eulerAngles = new Vector3(helicopter.transform.eulerAngles.x, helicopter.transform.eulerAngles.y + horizAxis * maxSpeed * Time.fixedDeltaTime * 5, zAngleHelicopter);
            // The hidden robot trails the dragon, so switching back and the death camera both
            // start from the dragon's place.
            transform.position = helicopter.transform.position;
            transform.rotation = new Quaternion(helicopter.transform.rotation.x, helicopter.transform.rotation.y, 0, helicopter.transform.rotation.w);
        }

        /// <summary>
        /// FlyUp and FlyDown set held-button flags that the flying physics step reads; the Stop
        /// methods clear them.
        /// </summary>
        public void FlyUp()
        {
            isFlyingUp = true;
        }

        public void StopFlyUp()
        {
            isFlyingUp = false;
        }

        public void FlyDown()
        {
            isFlyingDown = true;
        }

        public void StopFlyDown()
        {
            isFlyingDown = false;
        }

        /// <summary>
        /// Health at or below zero. It stops the state updates, physics steps and further hits.
        /// </summary>
        public bool IsDead
        {
            get { return health <= 0; }
        }

        /// <summary>
        /// Look input is read before the death check, so it stays current; state logic and regen
        /// stop once the hero is dead.
        /// </summary>
        void Update()
        {
            horizAxis = CrossPlatformInputManager.GetAxis("Horizontal");
            vertAxis = CrossPlatformInputManager.GetAxis("Vertical");

            bool firstTouch = false;
            // The first touch that is not over UI and is not the joystick's drag finger drives the
            // look; with no such touch, look input is zeroed.
            foreach (Touch touch in Input.touches)
            {
                if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId) && touch.fingerId != joystick.dragTouchId)
                {
                    mouseX = touch.deltaPosition.x * xSensitivity;
                    mouseY = touch.deltaPosition.y * ySensitivity;
                    firstTouch = true;
                    break;
                }
            }
            if (!firstTouch)
            {
                mouseX = 0;
                mouseY = 0;
            }

            if (IsDead) return;

            state.Update();
            // Regenerates 1% of energyMax per second: energyMax 150 gains 1.5 per second. Energy
            // can pass energyMax by one frame's worth.
            if (energy < energyMax) energy += energyMax / 100f * Time.deltaTime;
            UiManager.Instance.UpdateInfoPanel();
        }

        void FixedUpdate()
        {
            if (IsDead) return;
            state.FixedUpdate();
        }

        /// <summary>
        /// Runs the ray at most once per groundCheckDelay. When the hero was airborne and the ray
        /// now hits after a jump, the landing wave is spawned with the jump damage.
        /// </summary>
        void GroundedCheck()
        {
            if (nextGroundCheck < Time.time)
            {
                nextGroundCheck = Time.time + groundCheckDelay;
                if (!isGrounded)
                {
                    isGrounded = Physics.Raycast(transform.position, Vector3.down, 1.9200001f);
                    if (isGrounded && jumpAttack)
                    {
                        // The mask leaves out the Triggers, Ignore Raycast, PlayerCarTrigger and
                        // Player layers.
                        Explosion.Explode(jumpWaveParticle, transform.position, 15, jumpDamage, 25, ~LayerMask.GetMask("Triggers", "Ignore Raycast", "PlayerCarTrigger", "Player"));
                        AudioManager.PlaySound("Jumpend", 1);
                        jumpAttack = false;
                    }
                }
                isGrounded = Physics.Raycast(transform.position, Vector3.down, 1.9200001f);
            }
        }

        void GroundedCheckDragon()
        {
            if (nextGroundCheck < Time.time)
            {
                nextGroundCheck = Time.time + groundCheckDelay;
                if (!isGrounded)
                {
                    isGrounded = Physics.Raycast(helicopter.transform.position, Vector3.down, 1f);
                }
                isGrounded = Physics.Raycast(helicopter.transform.position, Vector3.down, 1f);
            }
        }

        /// <summary>
        /// A target from the crosshair trigger must carry an ITargetable; the crosshair is placed
        /// on its center's screen point, or hidden when there is none.
        /// </summary>
        void UpdateCrosshair()
        {
            var target = crosshairTrigger.GetTarget();
            if (target != null)
            {
                UiManager.Instance.CrosshairPos(Camera.main.WorldToScreenPoint(target.GetComponent<ITargetable>().GetCenter()), true);
            }
            else
            {
                UiManager.Instance.CrosshairPos(Vector3.zero, false);
            }
        }

        /// <summary>
        /// One frame of held fire. It costs 2 energy per second and picks the gun by form. It aims
        /// along the crosshair ray, or along the camera's forward when there is none. A target is
        /// hit only when Fire returns true, since fired holds its negation, and each hit heals a
        /// quarter of the damage, at least 1: damage 10 heals 2, damage 6 heals 1.
        /// </summary>
        public void ButtonMachinegun()
        {
            bool fired = false;

            Ray ray;
            RaycastHit hit;
            Vector3 normal = Vector3.zero;
            if (CheckEnergy(2 * Time.deltaTime))
            {
                SpentEnergy(2 * Time.deltaTime);
                Weapons.Weapon weapon = state.CurrentState == State.Walking ? machineGun : helicopterMachinegun;
                if (!UiManager.Instance.CrosshairRay(out ray))
                    ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
                if (Physics.Raycast(ray, out hit, weapon.Range, shootLayerMask))
                {
                    normal = hit.normal;
                    fired = !weapon.Fire(hit.point, true, normal);
                    // Looks on the attached rigidbody first, so a hit on a child collider reaches
                    // the component on the body.
                    IHitable hitable = hit.collider.attachedRigidbody != null ? hit.collider.attachedRigidbody.GetComponent<IHitable>() : hit.collider.GetComponent<IHitable>();
                    if (hitable != null && !fired)
                    {
                        hitable.Hit(weapon.Damage, Camera.main.transform.forward * weapon.Impulse);
                        AddHP((int)(weapon.Damage * 0.25f) <= 1 ? 1 : (int)(weapon.Damage * 0.25f));
                    }
                }
                else
                {
                    fired = !weapon.Fire(ray.GetPoint(weapon.Range), false, normal);
                }
            }
        }

        /// <summary>
        /// Type codes: 0 kick (free), 1 punch, 2 laser shot, 3 one frame of machine gun, 4 a
        /// 10-energy shot in either form. Kick, punch and shots only start animations; their
        /// effects come from the OnAnimation events.
        /// </summary>
        public void ButtonAttack(int type)
        {
            if (isAnimating) return;
            bool fired = false;
            switch (type)
            {
                case 0:
                    animator.SetTrigger("Kick");
                    AudioManager.PlaySound("Kick", 1f);
                    isAnimating = true;
                    break;
                case 1:
                    if (CheckEnergy(punchEnergyCost))
                    {
                        SpentEnergy(punchEnergyCost);
                        animator.SetTrigger("Punch");
                        AudioManager.PlaySound("Kick" + UnityEngine.Random.Range(1, 3), 1f);
                        isAnimating = true;
                    }
                    break;
                case 2:
                    if (CheckEnergy(shootEnergyCost))
                    {
                        SpentEnergy(shootEnergyCost);
                        animator.SetTrigger("Shoot");
                        isAnimating = true;
                    }
                    break;
                case 3:
                    Ray ray;
                    RaycastHit hit;
                    Vector3 normal = Vector3.zero;
                    // The same frame of fire as ButtonMachinegun, with the same cost, aim and
                    // healing.
                    if (CheckEnergy(2 * Time.deltaTime))
                    {
                        SpentEnergy(2 * Time.deltaTime);
                        Weapons.Weapon weapon = state.CurrentState == State.Walking ? machineGun : helicopterMachinegun;
                        if (!UiManager.Instance.CrosshairRay(out ray))
                            ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
                        if (Physics.Raycast(ray, out hit, weapon.Range, shootLayerMask))
                        {
                            normal = hit.normal;
                            fired = !weapon.Fire(hit.point, true, normal);
                            IHitable hitable = hit.collider.attachedRigidbody != null ? hit.collider.attachedRigidbody.GetComponent<IHitable>() : hit.collider.GetComponent<IHitable>();
                            if (hitable != null && !fired)
                            {
                                hitable.Hit(weapon.Damage, Camera.main.transform.forward * weapon.Impulse);
                                AddHP((int)(weapon.Damage * 0.25f) <= 1 ? 1 : (int)(weapon.Damage * 0.25f));
                            }
                        }
                        else
                        {
                            fired = !weapon.Fire(ray.GetPoint(weapon.Range), false, normal);
                        }
                    }
                    break;
                case 4:
                    if (CheckEnergy(10))
                    {
                        SpentEnergy(10);
                        isAnimating = true;
                        if (state.CurrentState == State.Walking)
                        {
                            animator.SetTrigger("Shoot");
                        }
                        else
                        {
                            dragonAnimator.SetTrigger("Shoot");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Fired by the shoot animation. Walking uses the weapon field with shootDamage and an
        /// impulse of 10 along the camera; flying launches a rocket at a point 50 units along the
        /// camera's forward.
        /// </summary>
        public void OnAnimationShoot()
        {
            if (state.CurrentState == State.Walking)
            {
                bool fired = false;

                Ray ray;
                RaycastHit hit;
                Vector3 normal = Vector3.zero;
                if (!UiManager.Instance.CrosshairRay(out ray))
                    ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
                if (Physics.Raycast(ray, out hit, weapon.Range, shootLayerMask))
                {
                    normal = hit.normal;
                    fired = !weapon.Fire(hit.point, true, normal);
                    IHitable hitable = hit.collider.attachedRigidbody != null ? hit.collider.attachedRigidbody.GetComponent<IHitable>() : hit.collider.GetComponent<IHitable>();
                    if (hitable != null && !fired)
                    {
                        hitable.Hit(shootDamage, Camera.main.transform.forward * 10);
                    }
                }
                else
                {
                    fired = !weapon.Fire(ray.GetPoint(weapon.Range), false, normal);
                }
                AudioManager.PlaySound("laserShoot", 1);
            }
            else if (state.CurrentState == State.Flying)
            {
                Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
                helicopterRocketLauncher.Fire(ray.GetPoint(50), false, Vector3.forward);
            }
        }

        /// <summary>
        /// Energy is spent on the press, but the jump itself happens on the next walking physics
        /// step.
        /// </summary>
        public void ButtonJump()
        {
            if (isAnimating || !isGrounded) return;
            if (CheckEnergy(jumpEnergyCost))
            {
                SpentEnergy(jumpEnergyCost);
                AudioManager.PlaySound("Jumpstart", 1f);
                jump = true;
                jumpAttack = true;
            }
        }

        /// <summary>
        /// Called by animations to release the action lock.
        /// </summary>
        public void OnAnimationEnd()
        {
            isAnimating = false;
        }

        /// <summary>
        /// The effect spawns 2 units above the hero and is destroyed after 3 seconds.
        /// </summary>
        public void TransformEffect()
        {
            Destroy(Instantiate(transformEffect, transform.position + Vector3.up * 2, transform.rotation), 3);
        }

        /// <summary>
        /// Called when the morph to the dragon ends: enters Flying, releases the lock and swaps
        /// which form is visible.
        /// </summary>
        public void BecameDragon()
        {
            state.CurrentState = State.Flying;
            isAnimating = false;
            robotBot.SetActive(false);
            helicopter.SetActive(true);
        }

        public void BecameRobot()
        {
            state.CurrentState = State.Walking;
            isAnimating = false;
            robotBot.SetActive(true);
            helicopter.SetActive(false);
        }

        /// <summary>
        /// Checks a sphere one unit in front of the hero. Only the first IHitable found, skipping
        /// the hero itself, is hit, because the loop breaks after it.
        /// </summary>
        public void OnAnimationKick()
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position + transform.forward, kickRadius);
            if (colliders.Length > 0)
            {
                foreach (Collider c in colliders)
                {
                    IHitable hitable = c.attachedRigidbody != null ? c.attachedRigidbody.GetComponent<IHitable>() : c.GetComponent<IHitable>();
                    if (hitable == null) continue;
                    if (hitable as PlayerController == this) continue;
                    hitable.Hit(kickDamage, transform.forward * kickImpulse);
                    break;
                }
            }
        }

        public void OnAnimationPunch()
        {
            // Like the landing wave, this mask leaves out the Player layer, so the hero is not hit.
            Explosion.Explode(punchWaveParticle, transform.position, 10, punchDamage, 15, ~LayerMask.GetMask("Triggers", "Ignore Raycast", "PlayerCarTrigger", "Player"));
        }

        /// <summary>
        /// Called by an animation to clear the KnockedOut flag.
        /// </summary>
        public void OnAnimationRecover()
        {
            animator.SetBool("KnockedOut", false);
        }

        /// <summary>
        /// The shield absorbs damage first, and any excess passes to health: a shield of 5 taking
        /// 12 leaves the shield at 0 and takes 7 health.
        /// </summary>
        public void Hit(int damage, Vector3 impulse, bool isPlayerDamager = true)
        {
            if (IsDead) return;

            if (shield > 0)
            {
                SpentShield(damage);
                if (shield < 0)
                {
                    SpentHp((int)-shield);
                    shield = 0;
                }
            }
            else
            {
                SpentHp(damage);
            }

            lastDamageTime = Time.time;
            // The death blast does 0 damage, and unlike the attack waves its mask does not leave
            // out the Player layer.
            if (IsDead)
            {
                Explosion.Explode(jumpWaveParticle, transform.position, 15, 0, 30, ~LayerMask.GetMask("Triggers", "Ignore Raycast", "PlayerCarTrigger"));
                StartCoroutine(LoseCoroutine());
            }
            // The UI shows the full damage even when the shield absorbed it.
            UiManager.Instance.HealthChangeAnim(-damage);
            UiManager.Instance.UpdateInfoPanel();
        }

        /// <summary>
        /// Holding the trigger locks other actions through isAnimating and makes WalkingStateUpdate
        /// fire each frame. The animator flag is set only when it changes.
        /// </summary>
        public void ShootMachinegun(bool turnOn)
        {
            isAnimating = turnOn;
            if (animator.GetBool("machinegun") != turnOn) animator.SetBool("machinegun", turnOn);
            isMachineGunShooting = turnOn;
            machineGun.EndFire(turnOn);
        }

        /// <summary>
        /// The dragon's version: holding the trigger makes FlyingStateFixedUpdate fire each step.
        /// </summary>
        public void ShootMachinegunHelicopter(bool turnOn)
        {
            isAnimating = turnOn;
            animator.SetBool("machinegun", turnOn);
            isHelicopterMachineGunShooting = turnOn;
            helicopterMachinegun.EndFire(turnOn);
        }
        /// <summary>
        /// Hands the view to the death camera: at the robot camera's pose when walking, or 2 units
        /// above the body otherwise. It burns the robot's materials, sets the active body spinning,
        /// waits 3 seconds, then pauses, shows the lose panel, reports a lose event and calls
        /// GBNHZshow.Show.
        /// </summary>
        IEnumerator LoseCoroutine()
        {
            FindObjectOfType<RadarCamera>().StopCamera();
            deathCamera.gameObject.SetActive(true);
            cam.gameObject.SetActive(false);
            cameraTransform.gameObject.SetActive(false);
            wallCameraTransform.gameObject.SetActive(false);
            rigid.isKinematic = false;
            deathCamera.transform.position = state.CurrentState != State.Walking ? transform.position + 2 * Vector3.up : cameraTransform.GetComponentInChildren<Camera>(true).transform.position;
            deathCamera.transform.rotation = state.CurrentState != State.Walking ? Quaternion.identity : cameraTransform.GetComponentInChildren<Camera>(true).transform.rotation;
            robotMeshRenderer.sharedMaterials = new Material[] { BurnedMaterial, BurnedMaterial };
            Instantiate(burnParticle, transform.position, Quaternion.identity, transform);

            if (CurrentState == State.Walking)
            {
                // Clearing the constraints lets the set spin actually tumble the body.
                rigid.constraints = RigidbodyConstraints.None;
                rigid.angularVelocity = new Vector3(1, 0.5f, 0.5f);
                animator.Stop();
            }
            else
            {
                helicopter.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                helicopter.GetComponent<Rigidbody>().angularVelocity = new Vector3(1, 0.5f, 0.5f);
                dragonAnimator.Stop();
            }

            // Waits in scaled time, so the wreck keeps tumbling until the pause that follows.
            yield return new WaitForSeconds(3f);
            GameManager.Instance.SetPause(true);
            UiManager.Instance.ShowLosePanel(true);
            
			FlurryEvents.Instance.StringEvent("Lose Level 1");
            GBNHZshow.Show("lose");
        }
    }
}
