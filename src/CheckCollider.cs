/*
 * Hides this object's mesh and collider while too many colliders overlap a box beside it, polling
 * once per second. Start finds the components and launches the Check coroutine, which repeats the
 * query for as long as the object stays active. Check and OnDrawGizmos place the box the same way.
 * The box runs from position + _offset to position + _offset + _bounds, with no rotation.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CheckCollider : MonoBehaviour
{
    [SerializeField] private MeshRenderer _renderer;
    [SerializeField] private Collider _collider;
    [SerializeField] private Vector3 _bounds;
    [SerializeField] private Vector3 _offset;
    public int DefaultValue;
    public int Count;
    private readonly WaitForSeconds _second = new WaitForSeconds(1);
    /// <summary>
    /// The buffer holds three hits, so Count never exceeds 3.
    /// </summary>
    private Collider[] _colliders = new Collider[3];

    void Start()
    {
        // The component found here replaces any collider assigned in the inspector.
        if ((_collider = GetComponent<Collider>()))
            DefaultValue = 1;

        if (_renderer == null)
            _renderer = gameObject.GetComponent<MeshRenderer>();

        StartCoroutine(Check());
    }

    IEnumerator Check()
    {
        while (true)
        {
            // OverlapBoxNonAlloc takes half extents, hence _bounds / 2. A mask of -1 searches all
            // layers, and triggers are skipped.
            Count = Physics.OverlapBoxNonAlloc(transform.position + _bounds / 2 + _offset,
                _bounds / 2, _colliders, Quaternion.identity, -1, QueryTriggerInteraction.Ignore);
            // Take(Count) ignores entries left from earlier polls. A Player-tagged hit raises the
            // allowance to 2. For example, an own collider plus the player gives Count 2, which is
            // at most 2, so the object stays shown. An own collider plus a wall gives 2, which is
            // over 1, so it is hidden.
            DefaultValue = _colliders.Take(Count).Any(x => x != null && x.CompareTag("Player")) ? 2 : 1;
            _renderer.enabled = Count <= DefaultValue;
            _collider.enabled = Count <= DefaultValue;
            yield return _second;
        }
    }

    void OnDrawGizmos()
    {
        if (_renderer && _renderer.enabled)
        {
            // Subtracting 0.9 of black's alpha leaves a white with alpha 0.1.
            Gizmos.color = Color.white - Color.black * 0.9f;
            Gizmos.DrawCube(transform.position + _bounds / 2 + _offset, _bounds);
        }
    }
}
