/*
 * Turns a world resource such as a tree or rock into a damageable source of drops. Its stats come
 * from the balance table, keyed by the first word of the GameObject's name. Hits add up in
 * summaryDMG, and each time the total passes DropPeriod the DB_Core component gives a drop, but
 * only to the player or to an AI whose leader is the player. After each hit AddEfector applies a
 * reaction by type: a depleted tree falls, either as a pooled copy or through the ReCombine top
 * check, and a rock sinks as its health drops. Removal then goes through EnvironmentObject's pool
 * despawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SmartLocalization;

using AI;
using GameItems;
using GALMEZA.Reusable;
using GALMEZA.Patterns;


[ExecuteInEditMode]
public class EnvironmentItemSource : EnvironmentObject
{
    public int SourceId;
    public string SourceName;

    private MeshChange meshChangeScript;

    public float summaryDMG = 0;

    private Rigidbody _rb;
    private CapsuleCollider _capsuleCollider;

    private YieldInstruction chackWait = new WaitForSeconds(5f);

    private const float TREE_TOP_RADIUS_CORRECTOR = 3.5f; //We should pass it, because object could have different height
    private const float TREE_TOP_HEIGHT_CORRECTOR = 0.25f; //We should pass it, because object could have different height

    public int DropPeriod = 20;
    public int DropsPerObj = 5;

    Vector3 startPosition = Vector3.zero;
    private float maxHigh = 0.5f;
    private float highDelta = 0f;

    [SerializeField]
    private DB_Core _core;

    /// <summary>
    /// Fills the fields from explicit values; the implicit conversion from a balance resource
    /// builds instances this way.
    /// </summary>
    public EnvironmentItemSource(int SourceId, string SourceName, int HP, int DropPeriod, int DropsPerObj, DamageType objectType)
    {
        this.SourceId = SourceId;
        this.SourceName = SourceName;
        Health.SetValues(0, HP, HP);
        this.DropPeriod = DropPeriod;
        this.DropsPerObj = DropsPerObj;
        this.objectType = objectType;
    }

    public EnvironmentItemSource()
    {
        this.SourceId = 0;
        this.SourceName = string.Empty;
        this.Health.SetValues(0, 0, 0);
        this.DropPeriod = 0;
        this.DropsPerObj = 0;
    }

    private void SetValues(int SourceId, string SourceName, int HP, int DropPeriod, int DropsPerObj)
    {
        this.SourceId = SourceId;
        this.SourceName = SourceName;
        Health.SetValues(0, HP, HP);
        this.DropPeriod = DropPeriod;
        this.DropsPerObj = DropsPerObj;
        // A zero HP leaves the object unhittable, and such objects get their drop core initialised
        // with true at once.
        if (!IsHitable)
            core.Init(true);
    }

    private void SetValues(BalanceManager.Resource source)
    {
        // A missing balance entry keeps whatever values were already set.
        if (source == null)
            return;

        SourceId = source.Id;
        SourceName = source.Name;
        Health.SetValues(0, source.HP, source.HP);
        DropPeriod = source.DropPeriod;
        DropsPerObj = source.DropsPerObj;
        // The balance table stores the type as a string, which is parsed into DamageType here.
        objectType = source.Type.StringToEnum<DamageType>();
        if (!IsHitable)
            core.Init(true);
    }

    private void SetValues(EnvironmentItemSource source)
    {
        if (source == null)
            return;

        SourceId = source.SourceId;
        SourceName = source.SourceName;
        Health.SetValues(0, source.Health.MaxValue, source.Health.MaxValue);
        DropPeriod = source.DropPeriod;
        DropsPerObj = source.DropsPerObj;
        objectType = source.objectType;
        if (!IsHitable)
            core.Init(true);
    }

    public static implicit operator EnvironmentItemSource(BalanceManager.Resource res)
    {
        return new EnvironmentItemSource(res.Id, res.Name, res.HP, res.DropPeriod, res.DropsPerObj, res.Type.StringToEnum<DamageType>());
    }

    /// <summary>
    /// Uses the cached body, then an existing Rigidbody, and adds one only when neither exists.
    /// </summary>
    Rigidbody rb { get { return _rb ?? (_rb = gameObject.GetComponent<Rigidbody>() ?? gameObject.AddComponent<Rigidbody>()); } }
    CapsuleCollider capsuleCollider
    {
        get
        {
            // Looks for a cached collider, then the first CapsuleCollider on this object or its
            // children, and only then adds a new one.
            if (_capsuleCollider != null) return _capsuleCollider;
            _capsuleCollider = GetComponentInChildren<CapsuleCollider>();
            if (_capsuleCollider != null) return _capsuleCollider;
            _capsuleCollider = gameObject.AddComponent<CapsuleCollider>();
            return _capsuleCollider;
        }
        set
        {
            _capsuleCollider = value;
        }
    }

    /// <summary>
    /// Clones the tree top and hides the original, then lets the clone fall. If the clone's space
    /// already overlaps terrain, the clone is dropped at once; otherwise it is removed after the
    /// five-second wait.
    /// </summary>
    IEnumerator CheckCollisionForTreeTop(ReCombine reCombine)
    {
        reCombine.ReCombineTops();

        var treeTop = reCombine.treeTopGO;
        var go = Instantiate(treeTop, treeTop.transform.position, treeTop.transform.rotation);

        var topRenderers = go.GetComponentsInChildren<MeshRenderer>();
        var treeRenderers = treeTop.GetComponentsInChildren<MeshRenderer>();

        // The clone has the same hierarchy, so renderers are paired by index to carry the baked
        // lightmap over.
        for (int i = 0; i < topRenderers.Length; i++)
        {
            topRenderers[i].lightmapIndex = treeRenderers[i].lightmapIndex;
            topRenderers[i].lightmapScaleOffset = treeRenderers[i].lightmapScaleOffset;
        }

        var col = go.GetComponentInChildren<CapsuleCollider>();

        treeTop.SetActive(false);

        //Make collider on top
        go.GetComponent<Rigidbody>().isKinematic = false;

        // Reaches along the top's axis by its collider height times this object's Y scale, e.g.
        // height 4 at scale 1.5 gives 6 units.
        var offset = col.transform.up.normalized * col.height * gameObject.transform.localScale.y;

        //Check colliders on the way
        var cs = Physics.CapsuleCastAll(go.transform.position + offset * TREE_TOP_HEIGHT_CORRECTOR, go.transform.position + offset, col.radius * TREE_TOP_RADIUS_CORRECTOR, Vector3.down, 0f);

        if (cs.Any(hit => hit.collider.CompareTag("Terrain")))
        {
            Destroy(go); //Cancel top destruction
            yield break;
        }

        //After a couple of seconds(when collider on top will fall on the ground, but will not explode)
        yield return chackWait;

        Destroy(go);
    }

    /// <summary>
    /// Turns the pooled falling tree into a heavy, damped physics body with zero health. It is
    /// despawned at once if a sphere of radius 3, one capsule height up its axis, already touches
    /// terrain.
    /// </summary>
    IEnumerator CheckCollision()
    {
        rb.useGravity = true;
        rb.isKinematic = false;
        rb.angularDrag = 8;
        rb.mass = 20;

        Health.CurrentValue = 0f;

        var cs = Physics.OverlapSphere(transform.position + transform.up * capsuleCollider.height, 3f);
        if (cs.Any(c => c.CompareTag("Terrain")))
        {
            SmartPool.Instance.Despawn(gameObject);
            yield break;
        }

        //After a couple of seconds (before it totally collides with the ground)
        yield return null;
    }

    void OnDrawGizmos()
    {
        if (_capsuleCollider)
        {
            // Marks the centre used by the CheckCollision overlap, but only once a collider has
            // been cached.
            Gizmos.DrawWireSphere(transform.position + transform.up * capsuleCollider.height, capsuleCollider.height / 3f);
        }
    }

    /// <summary>
    /// AddEfector returns false when a tree has handled its own removal, so Destroy runs only for
    /// other depleted objects that have a nonzero max health.
    /// </summary>
    public void ApplyEffector()
    {
        if (AddEfector())
        {
            if (Health.MaxValue != 0f)
                if (Health.CurrentValue <= 0f)
                    Destroy();
        }
    }

    /// <summary>
    /// Does not call the base method, so onGetDamage and updateHpBar are not raised here. Damage is
    /// reduced by type first.
    /// </summary>
    public override void GetDamage(float damage, DamageType damageType = DamageType.Null, Transform sender = null, Vector3 hitPoint = default(Vector3), Collider hitCollider = null)
    {
        if (!IsHitable)
            return;

        damage = ReduceDamage(damage, damageType);

        Health.CurrentValue -= damage;

        summaryDMG += damage;

        // A single drop is paid out per hit and the remainder carries over. E.g. with DropPeriod
        // 20, a total of 15 plus a hit of 30 gives 45, one drop, and 25 left, so the next hit pays
        // again.
        if (summaryDMG >= DropPeriod)
        {
            if (sender)
            {
                var senderAI = sender.GetComponent<SmartAI>();

                if (sender.gameObject.CompareTag("Player") || (senderAI && senderAI.leader.gameObject.CompareTag("Player")))
                {
                    // Init runs only the first time the core is created here; the core getter also
                    // loads its item list.
                    if (_core == null)
                        core.Init(Health.MaxValue == 0);
                    core.GetDrop(hitPoint);
                }
            }
            summaryDMG -= DropPeriod;
        }

        if (AddEfector())
            if (Health.MaxValue != 0f)
                if (Health.CurrentValue <= 0f)
                    Destroy();

        // The MeshChange lookup runs on every hit, and the mesh is updated from the remaining
        // health share.
        meshChangeScript = this.gameObject.GetComponent<MeshChange>();
        if (meshChangeScript)
            meshChangeScript.UpdateMesh(Health.Percents);

    }

    /// <summary>
    /// Works only for a hittable call on depleted health. It fires the shared destroy callback five
    /// times for animals (four in the loop, then once more) and once for anything else.
    /// </summary>
    public void GetExp(bool ishitable)
    {
        if (!ishitable)
            return;
        if (Health.CurrentValue > 0)
            return;
        Debug.Log((Health.CurrentValue > 0) + " GetEXP " + ishitable);
        if (objectType == DamageType.Animal)
            for (int i = 0; i < 4; i++)
            {
                if (destroy != null)
                    destroy();
            }
        if (destroy != null)
            destroy();
    }

    /// <summary>
    /// The return value tells callers whether they should still destroy the object themselves.
    /// </summary>
    private bool AddEfector()
    {
        var returnValue = true;
        switch (objectType)
        {
            case DamageType.Tree:
                // A tree with a ReCombine splits its top off. Otherwise a matching pooled tree is
                // spawned tilted 5 degrees about X to fall, and this one is removed.
                if (Health.Percents <= 0f)
                {
                    var reComb = gameObject.GetComponent<ReCombine>();
                    if (reComb != null)
                    {
                        StartCoroutine(CheckCollisionForTreeTop(reComb));
                    }
                    else
                    {
                        // Picks the TreeManager prefab whose name equals this object's name; with
                        // no match, Spawn gets null.
                        var go = SmartPool.Instance.Spawn(Singleton<TreeManager>.Instance.trees.FirstOrDefault(tree => tree.name == this.gameObject.name),
                            this.transform.position, this.transform.rotation * Quaternion.Euler(5, 0, 0));
                        if (go != null)
                        {
                            var fallingTree = go.GetComponent<EnvironmentItemSource>();
                            fallingTree.Health.CurrentValue = 0;
                            fallingTree.StartCoroutine(fallingTree.CheckCollision());
                        }
                        Destroy();
                    }

                    returnValue = false;
                }

                break;
            case DamageType.Rock:
                // Vector3.zero stands for "not yet recorded", so the resting position is captured
                // on the first rock hit.
                if (startPosition == Vector3.zero)
                {
                    startPosition = transform.position;
                }
                highDelta = maxHigh * Health.Percents;
                // Sinks the rock by maxHigh*(1 - Percents), e.g. a Percents of 0.5 lowers it 0.25
                // below its start.
                transform.position = startPosition - transform.up * (maxHigh - highDelta);
                break;
        }

        return returnValue;
    }

    /// <summary>
    /// Finds or adds a DB_Core, then fills its items from the balance drop files when SourceName
    /// has an item resource.
    /// </summary>
    public DB_Core core
    {
        get
        {
            if (_core != null) return _core;
            _core = GetComponent<DB_Core>() ?? gameObject.AddComponent<DB_Core>();
            if (BalanceManager.GetItemRes(SourceName) != null)
                _core.items = BalanceManager.Drops.getItems(BalanceManager.GetItemRes(SourceName).files.ToArray());
            return _core;
        }
    }

    /// <summary>
    /// Loads the values first, then removes any CapsuleCollider on this object itself; colliders on
    /// children stay.
    /// </summary>
    public virtual void Start()
    {
        UpdateValues();
        var _col = this.GetComponent<CapsuleCollider>();
        if (_col)
            DestroyImmediate(_col);
    }

    public override bool Destroy()
    {
        base.Destroy();
        return true;
    }


    [ContextMenu("Init")]
    public void UpdateValues()
    {
        // Cuts the name at the first space and then at the first '(', so "Oak (3)" and
        // "Oak(Clone)" both become "Oak".
        var name = this.gameObject.name.Split(' ')[0];
        name = name.Split('(')[0];
        SourceName = name;
        SetValues(BalanceManager.GetItemRes(SourceName));
        if (!IsHitable)
            core.Init(true);
    }

    /// <summary>
    /// Lets other code start the tree-top check, using this object's ReCombine.
    /// </summary>
    public void OutsideStartCheckCollision()
    {
        StartCoroutine(CheckCollisionForTreeTop(gameObject.GetComponent<ReCombine>()));
    }
}
