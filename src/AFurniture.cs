/*
 * Furniture pieces act either as kinematic trigger targets inside a house or as launched physics
 * projectiles, and a static set tracks every enabled piece. Firing sets velocity and spin,
 * switches the piece to projectile mode, and starts a coroutine that waits for the body to come to
 * rest or time out, then scores its distance to its target if it ended inside the house. Targets
 * show a target material and switch to a focused material while they are the game manager's
 * current target. The interior transition moves a piece into the interior and turns its side-on
 * velocity toward its target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cratesmith;
using UnityEngine;

public class AFurniture : Actor
{
    public enum FurnitureType
    {
        Projectile,
        Target
    }

    [Serializable]
    public struct MaterialOverride
    {
        public Renderer renderer;
        public Material defaultMaterial;
    }

    /// <summary>
    /// Entries are added in OnEnable and removed in OnDisable, so the set holds only enabled
    /// pieces.
    /// </summary>
    private static readonly HashSet<AFurniture> s_all = new HashSet<AFurniture>();
    public static IEnumerable<AFurniture> all { get { return s_all; } }

    #region Public Fields
    public AFurnitureSettings.Reference settings = new AFurnitureSettings.Reference();
    #endregion

    #region Serialized Private Fields
    [SerializeField]
    private List<MaterialOverride> m_defaultMaterials = new List<MaterialOverride>();
    #endregion

    #region Properties
    public Rigidbody rigidBody { get; private set; }
    public ProjectileAudio sounds { get; private set; }
    public AFurniture target { get; private set; }
    public bool settled { get; private set; }
    public bool isFocused { get; private set; }
    public bool inHouse;
    public FurnitureType furnitureType { get; private set; }
    #endregion

    #region Unity Event Functions
    private void OnEnable()
    {
        s_all.Add(this);
    }

    private void OnDisable()
    {
        s_all.Remove(this);
    }

    void Awake()
    {
        rigidBody = gameObject.GetOrAddComponent<Rigidbody>();
        rigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        // Only rotation about Z and movement in X and Y are allowed, which keeps pieces in the
        // side-on plane until the house interior clears these constraints.
        rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;
        sounds = gameObject.GetOrAddComponent<ProjectileAudio>();
    }

    void Start()
    {
        InitDefaultMaterials();
        foreach (var col in GetComponentsInChildren<Collider>())
        {
            // The settings' physics material is applied to every child collider.
            col.material = settings.value.physMaterial;
        }
    }

    private void InitDefaultMaterials()
    {
        // Materials are captured only when the list is empty, so inspector-set entries or an
        // earlier capture are kept. SetMaterialOverride calls this first so the originals are
        // saved before they are replaced.
        if (m_defaultMaterials.Count == 0)
        {
            foreach (var g in GetComponentsInChildren<Renderer>())
            {
                m_defaultMaterials.Add(new MaterialOverride() {renderer = g, defaultMaterial = g.sharedMaterial});
            }
        }
    }

    #endregion

    #region Public Functions
    public void FireProjectile(AFurniture target, Vector2 speed, float spinSpeed)
    {
        this.target = target;
        // The Vector2 speed becomes a 3D velocity with zero Z.
        rigidBody.velocity = speed;
        // Spin is given in degrees per second and turned into radians about Z, so the default spin
        // of -30 at power 0 becomes about -0.52 rad/s.
        rigidBody.angularVelocity = Vector3.forward*spinSpeed*Mathf.Deg2Rad;
        SetType(FurnitureType.Projectile);

        var sideOnGamemode = SceneRoot<SideOnGameplay>.Get(this);
        sideOnGamemode.AddToSideOn(this);

        ClearMaterialOverride();

        StartCoroutine(TrackLandedCoroutine());
    }

    IEnumerator TrackLandedCoroutine()
    {
        settled = false;
        var counter = 0f;
        var totalTime = 0f;
        // The piece counts as settled once both linear and angular speed stay below settleSpeed
        // for settledTime in a row, and any fast step resets the count. With 0.02 s steps and a
        // settledTime of 0.125 s, that takes 7 quiet steps. settleTimeout caps the total wait
        // either way.
        do
        {
            yield return new WaitForFixedUpdate();
            totalTime += Time.fixedDeltaTime;
            if (rigidBody.velocity.magnitude >= settings.value.settleSpeed || 
                rigidBody.angularVelocity.magnitude >= settings.value.settleSpeed)
            {
                counter = 0;
            }
            else
            {
                counter += Time.fixedDeltaTime;
            }

        } while (counter < settings.value.settledTime && totalTime < settings.value.settleTimeout);

        settled = true;
        MovedIn();
    }

    void MovedIn()
    {
        // if we fall out of the house the player doesn't get the score
        if (inHouse)
        {
            var restPos = transform.position.XZ();
            var targetPos = target.transform.position.XZ();

            var score = Vector2.Distance(restPos, targetPos);

            Debug.Log(string.Format("dist: {0}", score));
            
            var scoreManager = SceneSingleton<ScoreManager>.Get(this, true);
            scoreManager.AddPoints(score);
            Instantiate(SceneSingleton<GameManager>.Get(this, true).scoreUpSfx);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Impact strength is the squared relative speed divided by 100, so a 10 m/s hit gives 1.
        var impact = collision.relativeVelocity.sqrMagnitude/100f;

        sounds.PlayImpactSound(impact);
    }

    #region Piece Type
    public void SetType(FurnitureType furnitureType)
    {
        this.furnitureType = furnitureType;
        // Projectile mode makes the body dynamic with solid colliders and restores the original
        // materials. Target mode makes it kinematic with trigger colliders and the target
        // material. Any other value throws.
        switch (furnitureType)
        {
            case FurnitureType.Projectile:
                {
                    SetKinematicTriggerMode(false);
                    ClearMaterialOverride();

                    break;
                }

            case FurnitureType.Target:
                {
                    SetKinematicTriggerMode(true);
                    SetMaterialOverride(settings.value.targetMaterial);

                    break;
                }

            default:
                throw new ArgumentOutOfRangeException("furnitureType", furnitureType, null);
        }
    }

    private void SetMaterialOverride(Material material)
    {
        InitDefaultMaterials();

        // Every child renderer gets the material through sharedMaterial, not only the recorded
        // ones.
        foreach (var g in GetComponentsInChildren<Renderer>())
        {
            g.sharedMaterial = material;
        }
    }

    private void ClearMaterialOverride()
    {
        // Only renderers recorded in m_defaultMaterials are restored.
        foreach (var mat in m_defaultMaterials)
        {
            mat.renderer.sharedMaterial = mat.defaultMaterial;
        }
    }
    #endregion

    private void SetKinematicTriggerMode(bool isKinematicTrigger)
    {
        rigidBody.isKinematic = isKinematicTrigger;

        foreach (var col in GetComponentsInChildren<Collider>())
        {
            col.isTrigger = isKinematicTrigger;
        }
    }

    public void DoInteriorTransition(Vector3 interiorPos)
    {
        StartCoroutine(InteriorTransitionCoroutine(interiorPos));
    }

    void Update()
    {
        // Only targets react to focus. The material changes only on a focus transition, and
        // isFocused is updated afterwards so each change is applied once.
        if (furnitureType == FurnitureType.Target)
        {
            var gameManager = SceneSingleton<GameManager>.Get(this, true);
            var target = gameManager.furnitureTarget;
            if (target == this && !isFocused)
            {
                SetMaterialOverride(settings.value.focusedTargetMaterial);
            }
            else if (target != this && isFocused)
            {
                SetMaterialOverride(settings.value.targetMaterial);
            }

            isFocused = target == this;
        }
    }

    IEnumerator InteriorTransitionCoroutine(Vector3 interiorPos)
    {
        // The move waits for the end of the frame and then the next physics step.
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();

        rigidBody.MovePosition(interiorPos);

        if (target)
        {
            var dir = (target.transform.position - interiorPos).normalized;
            // The side-on x speed is laid along the horizontal direction to the target (via X_Z),
            // and the y speed is kept as upward speed.
            var newVelocity = rigidBody.velocity.x*dir.X_Z() + rigidBody.velocity.y*Vector3.up;

            Debug.Log(string.Format("2dVel {0} 3dvel {1}", rigidBody.velocity, newVelocity));
            rigidBody.velocity = newVelocity;
        }
    }
    #endregion
}
