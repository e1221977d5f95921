/*
 * Drives a mouse-aimed catapult through three states: idle aiming, charging and releasing a shot,
 * and an in-flight state that hands control straight back to idle. Unity's Update and FixedUpdate
 * are forwarded to whichever state is current, and the states read and write the actor's aim
 * angle, shot power and bend amount. Bend amount scrubs a paused PlayableDirector timeline every
 * frame to pose the catapult. A shot instantiates the game manager's current target furniture,
 * launches it with speed and spin taken from settings curves, and reports it back to the game
 * manager.
 */
using System;
using System.Collections;
using Cratesmith;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;

public class ACatapult : Actor
{
    public enum StateId
    {
        Idle,
        Shooting,
        InFlight
    }

    public ACatapultSettings.Reference settings = new ACatapultSettings.Reference();

    [SerializeField]
    private StateIdle m_stateIdle = new StateIdle();

    [SerializeField]
    private StateShooting m_stateShooting = new StateShooting();

    [SerializeField]
    private StateInFlight m_stateInFlight = new StateInFlight();

    private StateMachine m_stateMachine;
    private PlayableDirector m_director;

    public float localAimAngle { get; private set; }

    public float shotPower { get; private set; }

    public float bendAmount { get; private set; }

    public StateId stateId { get { return m_stateMachine.currentStateId; } }

    public Vector2 aimPos
    {
        get
        {
            // Point projectileSpawnHeight units along the catapult's local up axis, converted to
            // world space and flattened to 2D. Projectiles spawn here and aiming is measured from
            // here.
            return transform.TransformPoint(Vector3.up*settings.value.projectileSpawnHeight).XY();
        }
    }

    /// <summary>
    /// The stored angle is local, so converting it back to a world direction keeps the aim correct
    /// when the catapult itself is rotated.
    /// </summary>
    public Vector2 aimDir { get { return transform.TransformDirection(localAimAngle.AngleToVector2()); } }

    private CatapultAudio catapultSound;

    private void Awake()
    {
        if (transform.parent == null)
        {
            // An unparented catapult is moved under the side-on gameplay scene root found for this
            // object.
            transform.SetParent(SceneRoot<SideOnGameplay>.Get(this));
        }

        // The graph is built and played, then its root playable is set to speed zero. The timeline
        // therefore never advances on its own, and its time is set only by Update from bendAmount.
        m_director = GetComponentInChildren<PlayableDirector>();
        m_director.RebuildGraph();
        m_director.Play();
        m_director.playableGraph.GetRootPlayable(0).SetSpeed(0);

        // All three states are registered before Idle is entered.
        m_stateMachine = new StateMachine(this);
        m_stateMachine.AddState(StateId.Idle, m_stateIdle);
        m_stateMachine.AddState(StateId.Shooting, m_stateShooting);
        m_stateMachine.AddState(StateId.InFlight, m_stateInFlight);
        m_stateMachine.SetState(StateId.Idle);

        catapultSound = gameObject.GetOrAddComponent<CatapultAudio>();
    }

    private void Update()
    {
        // The current state runs first, so bend changes made this frame are shown by the timeline
        // scrub below in the same frame.
        m_stateMachine.Invoke(x => { x.Update(); });

       
        // bendAmount in 0..1 maps linearly onto the timeline, so 0.5 on a 2 s timeline poses it at
        // 1 s. Evaluate applies that pose without playback.
        m_director.time = bendAmount*m_director.duration;
        m_director.Evaluate();
    }

    private void FixedUpdate()
    {
        m_stateMachine.Invoke(x => { x.FixedUpdate(); });
    }

    private void UpdateAiming()
    {
        var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition).XY();
        // The direction from aimPos to the mouse's world point is taken into the catapult's local
        // space before being turned into an angle, so the angle stays relative to the catapult.
        localAimAngle = transform.InverseTransformDirection(mousePos - aimPos).normalized.XY().ToAngle();
    }

    private void DoFireShot()
    {
        var gameManager = SceneSingleton<GameManager>.Get(this, true);
        var projectilePrefab = gameManager.furnitureTarget;
        
        // With no current target set, nothing is spawned and the call only logs an error.
        if (projectilePrefab == null)
        {
            Debug.LogError("No projectile to fire!");
            return;
        }

        var projectile = Instantiate(projectilePrefab, aimPos, Quaternion.identity);
        // shotPower (0..1) is looked up on both curves. With the default linear speed curve from 5
        // to 10, a power of 0.5 gives 7.5.
        var shotPowerSpeed = settings.value.speedVsShotPower.Evaluate(shotPower);
        var spinSpeed = settings.value.spinVsShotPower.Evaluate(shotPower);
        
        // Launch velocity is aimDir × shotChargeTime × curve speed, so the default charge time of
        // 2 at power 0.5 gives a speed of 15. The prefab is passed as the piece the projectile is
        // scored against.
        projectile.FireProjectile(projectilePrefab, aimDir*settings.value.shotChargeTime*shotPowerSpeed, spinSpeed);
        
        gameManager.furnitureProjectile = projectile;
        gameManager.MarkProjectileFired(projectilePrefab);
    }

    #region States

    [Serializable]
    private abstract class State : Cratesmith.State<State, StateMachine>
    {
        public Transform transform
        {
            get { return actor.transform; }
        }

        public ACatapultSettings settings
        {
            get { return actor.settings.value; }
        }

        public ACatapult actor
        {
            get { return stateMachine.actor; }
        }

        public Coroutine StartCoroutine(IEnumerator coroutine)
        {
            return DontDestroySingleton<CoroutineManager>.Get(true).StartCoroutineWrapper(actor, coroutine);
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            DontDestroySingleton<CoroutineManager>.Get(true).StopCoroutineWrapper(coroutine);
        }

        /// <summary>
        /// These public wrappers let the actor's state machine call the protected per-state hooks.
        /// </summary>
        public void Update()
        {
            OnUpdate();
        }

        public void FixedUpdate()
        {
            OnFixedUpdate();
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnFixedUpdate()
        {
        }
    }

    private class StateIdle : State
    {
        protected override void OnUpdate()
        {
            actor.UpdateAiming();

            // Because of operator precedence this reads !down || (pointer over UI). A shot starts
            // only on the frame the left button goes down, and not while the pointer is over a UI
            // object. The UI check is skipped when there is no EventSystem.
            if (!Input.GetMouseButtonDown(0)||EventSystem.current && EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            var gameManager = SceneSingleton<GameManager>.Get(actor, true);
            // Once all furniture has been moved, clicks no longer start a shot.
            if (gameManager.allFurnitureMoved)
            {
                return;
            }

            stateMachine.SetState(StateId.Shooting);
        }
    }

    private class StateShooting : State
    {
        public override void OnEnter()
        {
            // Power is reset before the guard, so even an aborted shot leaves shotPower at 0.
            actor.shotPower = 0;

            var gameManager = SceneSingleton<GameManager>.Get(actor, true);
            // If everything is already moved, this returns to Idle at once and no charge coroutine
            // starts.
            if (gameManager.allFurnitureMoved)
            {
                stateMachine.SetState(StateId.Idle);
                return;
            }

            StartCoroutine(ShootingCoroutine());
        }

        protected override void OnUpdate()
        {
            actor.UpdateAiming();
        }

        private IEnumerator ShootingCoroutine()
        {
            actor.catapultSound.DrawCatapult();

            // startTime anchors the minimum 0.5 s between the start of the shot and the release.
            var startTime = Time.time;
            yield return new WaitForSeconds(0.1f);
            yield return new WaitForFixedUpdate();
            // Charging runs once per fixed step while the button is held and ends at power 1. Each
            // step adds fixedDeltaTime / shotChargeTime, so a 0.02 s step with a 2 s charge time
            // adds 0.01 and needs 100 steps to reach full power.
            while (Input.GetMouseButton(0) && actor.shotPower < 1)
            {
                actor.bendAmount = actor.shotPower = Mathf.Clamp01(actor.shotPower+Time.fixedDeltaTime/settings.shotChargeTime);
                yield return new WaitForFixedUpdate();
            }

            var speed = 0f;
            // The snap-back speed grows by deltaTime × snapBackAccelrate every frame and is
            // subtracted from bend once per frame. At 60 fps and a rate of 10, the first frame
            // removes about 0.17 and the next about 0.33, so the arm returns faster and faster.
            while (actor.bendAmount > 0)
            {
                yield return null;
                speed += Time.deltaTime*settings.snapBackAccelrate;
                actor.bendAmount = Mathf.Clamp01(actor.bendAmount - speed);
            }
            // This waits out whatever remains of 0.5 s since startTime, so the shot fires no
            // earlier than half a second after the coroutine began.
            yield return new WaitForSeconds(startTime-Time.time+0.5f);
            actor.DoFireShot();

            actor.catapultSound.FireCatapult();

            stateMachine.SetState(StateId.InFlight);
        }
    }

    private class StateInFlight : State
    {
        private Coroutine m_coroutine;

        public override void OnEnter()
        {
        }

        protected override void OnUpdate()
        {
            // InFlight returns to Idle on its first update, so the catapult can aim again right
            // after firing.
            stateMachine.SetState(StateId.Idle);
        }
    }

    private class StateMachine : StateMachineWithId<State, StateMachine, StateId>
    {
        /// <summary>
        /// Owning actor, given at construction, through which the states reach catapult data and
        /// methods.
        /// </summary>
        public ACatapult actor { get; private set; }

        public StateMachine(ACatapult owner)
        {
            actor = owner;
        }
    }

    #endregion
}
