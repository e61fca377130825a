/*
 * Serves as the base for character movers: subclasses override Move, Raduis, isGrounded and
 * EnableCollision, and GetInstance returns the mover on a GameObject or adds a fitting one. The
 * base also pushes a character away from player- or enemy-layer triggers it overlaps, moving it
 * opposite the other collider by its current horizontal _motion length. A per-frame flag allows
 * one push per frame, and a wall flag set on entering a "wall" trigger stops pushes from
 * OnTriggerStay until any trigger exit clears it.
 */
using UnityEngine;

public class CharController : MonoBehaviour
{
    protected Transform _thisTransform;
    protected Vector3 _motion;

    /// <summary>
    /// Static, so every instance shares these layer indices, and each Awake sets them again.
    /// </summary>
    protected static int _playerLayer;
    protected static int _enemyLayer;

    virtual public float Raduis
    {
        get { return 0f; }
    }

    virtual public void Move(Vector3 motion)
    {

    }

    virtual public bool isGrounded()
    {
        return true;
    }

    public static CharController GetInstance(GameObject go)
    {
        CharController cc = go.GetComponent<CharController>();
        if (cc == null)
        {
            CharacterController unityCC = go.GetComponent<CharacterController>();

            if (unityCC != null)
            {
                // An existing Unity CharacterController gets SysCharController; otherwise
                // PlaneCharController is added.
                cc = go.AddComponent<SysCharController>();
            }
            else
            {
                cc = go.AddComponent<PlaneCharController>();
            }
        }
        return cc;
    }

    virtual public void EnableCollision(bool enabled)
    {

    }

    public void SimpleMove(Vector3 speed)
    {
        Move(speed * Time.deltaTime);
    }

    virtual protected void Init()
    {

    }

    void Awake()
    {
        _thisTransform = transform;
        _playerLayer = LayerMask.NameToLayer("player");
        _enemyLayer = LayerMask.NameToLayer("enemy");

        _motion = Vector3.zero;
        _isCollideWithWall = false;
        _isCollideWithOther = false;

        Init();
    }   

    void Start()
    {

    }

    private bool _isCollideWithWall;
    private bool _isCollideWithOther;

    private void ProcessCollision(Collider collision)
    {
        if (collision.gameObject.layer == CharController._playerLayer || collision.gameObject.layer == CharController._enemyLayer)
        {            
            float raduis = Raduis;

            Vector3 srcPos = _thisTransform.position;
            srcPos.y = 0;
            // The other body's radius is the mean of its x and z half-extents; extents of 0.4 and
            // 0.6 give 0.5.
            float othRaduis = 0.5f * (collision.bounds.extents.x + collision.bounds.extents.z);
            Vector3 othPos = collision.bounds.center;
            othPos.y = 0;
            float dis = Vector3.Distance(srcPos, othPos);

            // Radii of 0.5 and 0.5 at a ground distance of 0.8 give an overlap of 0.2.
            float penetrateDistance = raduis + othRaduis - dis;
            if (penetrateDistance > 0)
            {
                Vector3 direct = othPos - srcPos;
                direct.y = 0;
                direct.Normalize();

                Vector3 motion = _motion;
                motion.y = 0;
                float motionDis = motion.magnitude;
                               
                // The push length is this frame's horizontal motion, not the overlap, so a
                // character with zero _motion is not moved.
                Move(-direct * motionDis);

                _isCollideWithOther = true;
            }
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if (!_isCollideWithWall && collision.gameObject.tag == "wall")
        {
            _isCollideWithWall = true;
        }else
        if (!_isCollideWithOther)
        {
            ProcessCollision(collision);
        }
    }

    void OnTriggerStay(Collider collision)
    {
        if (!_isCollideWithWall && !_isCollideWithOther)
        {
            ProcessCollision(collision);
        }
    }

    void OnTriggerExit(Collider collision)
    {
        _isCollideWithWall = false;
    }

    void LateUpdate()
    {
        // Cleared every frame, so one push is allowed per frame.
        _isCollideWithOther = false;
    }
}
