/*
 * Drives a NavMesh creature that picks up a Player-tagged collider entering its trigger sphere.
 * Each frame it picks a state from distance and flags, plays matching legacy Animation clips or
 * Animator parameters, and moves or stops the agent. Update runs the chain only while a target is
 * set, in this order: SetState (when AutoSetState is true), SwitchAnimation, then SetAction. That
 * way, animation and movement follow the state chosen in the same frame. Attacks repeat through a
 * self-restarting coroutine. The creature disables itself in Start until SetActiveCreep(true) is
 * called. At zero health, Update spawns drop prefabs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

namespace OLD
{
    [RequireComponent(typeof(NavMeshAgent))]
    public class AnimatorCreeps : EnvironmentObject
    {
        public enum CreepState
        {
            WalkToPlayer,
            Attack,
            Idle,
            Death,
            RunAway
        };

        public enum Animal
        {
            defaultAnimal,
            Lion,
            Cow,
            Elephant
        }

        /// <summary>
        /// When false, Update keeps the externally set _creepState and only applies animation and
        /// movement for it.
        /// </summary>
        public bool AutoSetState = true;
        public Animal _animals = Animal.defaultAnimal;
        public GameObject[] dropPrefab;
        /// <summary>
        /// This is set after the first zero-health drop in Update, so later frames do not spawn
        /// drops again.
        /// </summary>
        bool isDroped;

        /// <summary>
        /// This is set once the death clip starts, so later frames in the Death state do not
        /// restart it.
        /// </summary>
        bool isDead = false;
        Animation animation;
        /// <summary>
        /// The getter looks on this object first, then in children. The result is cached only once
        /// it is found, so a missing component is searched for again on every access.
        /// </summary>
        public Animation _animation
        {
            get
            {
                if (animation == null)
                {
                    animation = GetComponent<Animation>();
                }
                if (animation == null)
                {
                    animation = GetComponentInChildren<Animation>();
                }
                return animation;
            }
            set
            {
                animation = value;
            }
        }
        public AnimationClip[] animationsAttack;
        Animator animator;
        public Animator _animator
        {
            get
            {
                if (animator == null)
                {
                    animator = GetComponent<Animator>();
                }
                return animator;
            }
            set
            {
                animator = value;
            }
        }
        public bool isCanAttack = true;
        public bool isAnimationUsed = true;
        public int damageScore = 10;
        public float attackDistance = 2;
        public float distanceToTarget;
        public float reactionDistance = 15;
        public NavMeshAgent _nav;
        Transform thisTransform;
        CreepSpawnSpot spawnSpot;

        Collider _colldier;
        /// <summary>
        /// The getter caches the first MeshCollider under the first child, so that child must
        /// exist.
        /// </summary>
        public Collider colide
        {
            get
            {
                if (_colldier == null)
                {
                    _colldier = transform.GetChild(0).GetComponentInChildren<MeshCollider>();
                }
                return _colldier;
            }
            set
            {
                _colldier = value;
            }
        }
        public Vector3 randomPoint;
        /// <summary>
        /// Holds the attack clip name that the legacy Animation path checks and plays. It is
        /// re-picked at random from animationsAttack and stays "attack" when that array is empty.
        /// </summary>
        string animRandomAttack = "attack";
        public CreepState _creepState;
        public Transform toRotate;
        public Transform target;
        /// <summary>
        /// Spawns every drop prefab around a point one unit up and returns the object to the pool
        /// after 60 to 119 seconds. It also disables the collider.
        /// </summary>
        public override bool Destroy()
        {
            for (int i = 0; i < dropPrefab.Length; i++)
            {
                SmartPool.Instance.Spawn(dropPrefab[i], transform.position
                    + Vector3.up + Random.insideUnitSphere,
                    Quaternion.identity);
            }
            SmartPool.Instance.Despawn(this.gameObject, Random.Range(60, 120));
            colide.enabled = false;
            return true;
        }
        public void refreshPoint()
        {
            // Picks a point 200 to 299 units away in an upward-biased random direction, then snaps
            // it to the first Terrain-tagged hit below. With no such hit, the point stays in the
            // air. For example, a sphere sample of (0,-0.5,0) plus up gives (0,0.5,0), and times
            // 250 that puts the point 125 units above.
            randomPoint = thisTransform.position + (Random.insideUnitSphere + Vector3.up) * Random.Range(200, 300);

            RaycastHit[] hits = Physics.RaycastAll(randomPoint, Vector3.down);
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.CompareTag("Terrain"))
                {
                    randomPoint = hit.point;
                    break;
                }
            }
        }

        /// <summary>
        /// Toggles only the animation system in use, plus the skinned mesh, the agent and this
        /// script. A disabled creep therefore skips Update entirely.
        /// </summary>
        public void SetActiveCreep(bool state)
        {
            if (!isAnimationUsed)
                _animator.enabled = state;
            else
                _animation.enabled = state;

            GetComponentInChildren<SkinnedMeshRenderer>().enabled = state;
            _nav.enabled = state;
            this.enabled = state;
        }
        void Start()
        {
            // Scaling by 1.5 makes SetState's entry check (attackDistance / 1.5) use the inspector
            // value, while the check for leaving the attack uses the larger value. For example, an
            // inspector value of 2 becomes 3: attacking starts under 2 units and stops beyond 3.
            attackDistance *= 1.5f;
            // The trigger radius is set to reactionDistance, so OnTriggerEnter sets the target at
            // roughly the range SetState reacts to.
            GetComponent<SphereCollider>().radius = reactionDistance;
            toRotate = transform.GetChild(0);
            thisTransform = GetComponent<Transform>();
            refreshPoint();
            spawnSpot = GetComponentInParent<CreepSpawnSpot>();
            SetActiveCreep(false);
        }
        public void SetState()
        {
            // Death is terminal here: once it is set, this method never leaves it.
            if (_creepState != CreepState.Death)
            {
                if (reactionDistance >= distanceToTarget)
                {
                    if (isCanAttack)
                    {
                        if (_creepState == CreepState.Attack)
                        {
                            if (distanceToTarget > attackDistance)
                            {
                                _creepState = CreepState.WalkToPlayer;
                            }
                        }
                        else
                        {
                            if (distanceToTarget < attackDistance / 1.5f)
                            {
                                _creepState = CreepState.Attack;
                            }
                            else
                            {
                                _creepState = CreepState.WalkToPlayer;
                            }
                        }
                    }
                    else
                    {
                        // A creep that cannot attack flees toward its spawn spot whenever the
                        // target is within reaction range.
                        _creepState = CreepState.RunAway;
                    }
                }
                else
                {
                    _creepState = CreepState.Idle;
                }
            }
        }
        public void SwitchAnimation()
        {
            if (isAnimationUsed)
            {
                switch (_creepState)
                {
                    case CreepState.Attack:
                        // A new attack starts only when the current attack clip is not playing.
                        // StopAllCoroutines ends any earlier Attack loop before a new one begins.
                        if (!_animation.IsPlaying(animRandomAttack))
                        {
                            if (animationsAttack.Length > 0)
                            {
                                animRandomAttack = animationsAttack[Random.Range(0, animationsAttack.Length)].name;
                            }
                            StopAllCoroutines();
                            StartCoroutine(Attack(0.9f));
                            _animation.Play(animRandomAttack);
                        }
                        break;
                    case CreepState.Idle:
                        StopAllCoroutines();
                        _animation.Play("idle");
                        break;

                    case CreepState.WalkToPlayer:
                        StopAllCoroutines();
                        // Cows and elephants walk toward the player. The RunAway case checks only
                        // Cow, so an elephant runs when fleeing.
                        if (_animals != Animal.Cow && _animals != Animal.Elephant)
                        {
                            _animation.Play("run");
                        }
                        else
                        {
                            _animation.Play("walk");
                        }
                        break;
                    case CreepState.RunAway:
                        StopAllCoroutines();
                        if (_animals != Animal.Cow)
                        {
                            _animation.Play("run");
                        }
                        else
                        {
                            _animation.Play("walk");
                        }
                        break;
                    case CreepState.Death:
                        StopAllCoroutines();
                        if (!isDead)
                        {
                            _animation.Play("death");
                            isDead = true;
                        }
                        break;
                }
            }
            else
            {
                // Once the Die parameter reads true, state changes are no longer applied to the
                // animator. RunAway has no case here, so the parameters keep their previous
                // values.
                if (!_animator.GetBool("Die"))
                    switch (_creepState)
                    {
                        case CreepState.Attack:

                            if (_nav.isOnNavMesh)
                            {
                                _nav.Stop();

                            }

                            _animator.ResetTrigger("Fly Forward");
                            _animator.ResetTrigger("Bite Attack");
                            _animator.SetTrigger("Bite Attack");
                            break;
                        case CreepState.Idle:
                            _animator.ResetTrigger("Bite Attack");
                            _animator.ResetTrigger("Fly Forward");
                            _animator.SetInteger("Walk", 0);
                            break;

                        case CreepState.WalkToPlayer:
                            _animator.ResetTrigger("Bite Attack");
                            _animator.SetInteger("Walk", 1);
                            break;

                        case CreepState.Death:
                            _animator.SetTrigger("Die");
                            break;
                    }
            }
        }

        void SetAction()
        {
            switch (_creepState)
            {
                case CreepState.Attack:

                    if (_nav.isOnNavMesh)
                    {
                        _nav.Stop();
                    }
                    // Uses the full vector to the target, so a height difference also tilts the
                    // creature.
                    transform.rotation = Quaternion.LookRotation(target.position - transform.position);
                    break;

                case CreepState.Idle:
                    if (_nav.isOnNavMesh)
                    {
                        _nav.Stop();
                    }
                    break;

                case CreepState.WalkToPlayer:
                    // Resume is needed because the Attack, Idle and Death cases stop the agent.
                    // The destination is refreshed every frame while walking.
                    _nav.Resume();
                    _nav.SetDestination(target.position);
                    break;

                case CreepState.RunAway:
                    _nav.Resume();
                    _nav.SetDestination(spawnSpot.transform.position);
                    break;

                case CreepState.Death:
                    if (_nav.isOnNavMesh)
                    {
                        _nav.Stop();
                    }
                    break;
            }
        }

        void ToSyncRotation()
        {
            RaycastHit hit;
            // Casts a thin sphere down from just above the feet, then tilts the model child so it
            // leans with the ground normal it hits.
            Physics.SphereCast(transform.position + Vector3.up * 0.2f, 0.1f, Vector3.down, out hit);
            toRotate.rotation = Quaternion.FromToRotation(toRotate.up, hit.normal) * toRotate.rotation;
        }

        /// <summary>
        /// Only Player-tagged colliders entering the reaction sphere become the target. Leaving
        /// clears the target, which halts Update's state logic.
        /// </summary>
        void OnTriggerEnter(Collider _Collider)
        {
            if (_Collider.CompareTag("Player"))
            {
                target = _Collider.transform;
            }
        }

        void OnTriggerExit(Collider _Collider)
        {
            if (_Collider.CompareTag("Player"))
            {
                target = null;
            }
        }

        void Update()
        {
            ToSyncRotation();
            if (target != null)
            {
                // Distance is measured from the root transform, not from the tilted model child.
                distanceToTarget = Vector3.Distance(target.transform.position, thisTransform.position);
                if (AutoSetState)
                {
                    SetState();
                }
                SwitchAnimation();
                SetAction();
                if (Health.CurrentValue <= 0)
                {
                    if (!isDroped)
                    {

                        // On zero health, child BoxColliders are disabled and drops spawn within
                        // 1.5 units of a point 1.5 units up. This happens only on the first such
                        // frame.
                        BoxCollider[] cols = GetComponentsInChildren<BoxCollider>();

                        foreach (BoxCollider col in cols)
                        {
                            col.enabled = false;
                        }

                        for (int i = 0; i < dropPrefab.Length; i++)
                        {
                            SmartPool.Instance.Spawn(dropPrefab[i], transform.position
                                + (Random.insideUnitSphere + Vector3.up) * 1.5f,
                                Quaternion.identity);
                        }
                        isDroped = true;
                    }
                }
            }
        }

        /// <summary>
        /// Waits attackRate seconds, then damages the target only if it is within attackDistance
        /// plus one unit. It then re-picks a clip and restarts itself, so it repeats until
        /// StopAllCoroutines runs. For example, an attackDistance of 3 allows hits up to 4 units
        /// away.
        /// </summary>
        IEnumerator Attack(float attackRate)
        {
            if (_animals == Animal.Lion)
            {
                SoundSystem.instance.playLionAttackSound();
            }

            yield return new WaitForSeconds(attackRate);
            if (distanceToTarget <= attackDistance + 1)
            {
                target.GetComponent<PlayerStats>().GetDamage(damageScore, GameItems.DamageType.Null, null, Vector3.zero, null);
            }
            if (animationsAttack.Length > 0)
            {
                animRandomAttack = animationsAttack[Random.Range(0, animationsAttack.Length)].name;
            }
            StartCoroutine(Attack(attackRate));
        }
    }
}
