/*
 * Runs an animal creature through a finite state machine (Idle, Patrol, Run, Attack, Die) that
 * SetActiveCreep builds and Update ticks while the agent is on the NavMesh. The FindEnemyes
 * coroutine rebuilds the enemy list every three seconds from recent attackers and physics overlap
 * queries, then targets the closest hitable one. Pack followers copy their leader's target. Damage
 * taken is passed up to the pack leader through AddEnemyByDamage, and each attack is a timed
 * coroutine that halts the agent and then hits the target only if it is still in reach. Creatures
 * from a spawn group slowly grow, and past a scale limit they lose health each second; fights with
 * the player are reported to analytics.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using System.Linq;
using GameItems;
using Serialization;

namespace AI
{
    public class SmartAI : EnvironmentItemSource
    {
        /// <summary>
        /// Identifiers the FSM uses to switch between the serialized behaviour state objects;
        /// ChangeState also copies the name into the public state string.
        /// </summary>
        public enum States
        {
            Idle,
            Patrol,
            Run,
            Attack,
            Die
        }
        private const string PLAYER_TAG = "Player";
        
        /// <summary>
        /// Candidates for ClosestEnemy. FindEnemyes clears and refills this list on every pass,
        /// starting with recent attackers, and AddEnemyByDamage also appends to it directly.
        /// </summary>
        public List<EnvironmentObject> enemies = new List<EnvironmentObject>();
        /// <summary>
        /// Created anew each time SetActiveCreep(true) runs, so Update and ChangeState depend on
        /// Start having run first.
        /// </summary>
        FiniteStateMachine<SmartAI, States> FSM;
        public float PatrolDistance = 20f;
        /// <summary>
        /// Seconds that AttackForTime holds the agent still before a hit; overwritten from balance
        /// data.
        /// </summary>
        public float attackRate = 1;
        [SerializeField]
        string randomAttackName = "attack";
        private NavMeshAgent _navAgent;
        private Animation _animation;
        private Transform _selfTransform;
        private AudioSource _audioSource;
        private Collider _rigidCollider;
        public SmartAIGroup spawnSpot;
        public bool updateSources = true;
        public Collider[] enemyesDirty;
        public int damageScores;
        [SerializeField]
        EnvironmentObject _targetObject;
        [SerializeField]
        AnimationClip[] attackAnimations;
        [SerializeField]
        AudioClip[] attackSounds;
        public bool isCanAttack;
        public float walkSpeed;
        public float runSpeedFactor;
        [Space(20)]
        public float attackDistance;
        /// <summary>
        /// Base reach from balance data, before scale and target size are added.
        /// </summary>
        private float attackDistanceDefault;
        [Space(20)]
        [SerializeField]
        private float _reactionDistance;
        [Space(20)]
        [SerializeField]
        private IdleBehaviourState _idleState = new IdleBehaviourState();
        [SerializeField]
        private PatrolBehaviourState _patrolState = new PatrolBehaviourState();
        [SerializeField]
        private RunBehaviourState _runState = new RunBehaviourState();
        [SerializeField]
        private AttackBehaviourState _attackState = new AttackBehaviourState();
        [SerializeField]
        private DieBehaviourState _dieState = new DieBehaviourState();
        [Space(20)]
        public string state;
        /// <summary>
        /// Null means not resolved yet; the leader getter then asks the spawn group and falls back
        /// to this creature.
        /// </summary>
        private Transform _leader;
        /// <summary>
        /// Cached SmartAI of the leader; the leader setter nulls it so it is looked up again for
        /// the new leader.
        /// </summary>
        private SmartAI _leaderAI;
        /// <summary>
        /// Handles of running coroutines. A non-null handle marks that coroutine as running and is
        /// used to stop it or to avoid starting a second copy.
        /// </summary>
        IEnumerator clearAttaingEnemies, attackForTime, growChange, findEnemyes, growDeath;
        RaycastHit hit;
        /// <summary>
        /// Attackers recorded by AddEnemyByDamage. They are copied into enemies on every
        /// FindEnemyes pass and cleared 15 seconds after the last hit.
        /// </summary>
        List<EnvironmentObject> damageEnemies = new List<EnvironmentObject>();
        /// <summary>
        /// Wait objects cached once and reused by the growth and search loops instead of being
        /// allocated on every iteration.
        /// </summary>
        WaitForSeconds growWait = new WaitForSeconds(5f), enemyesFindWait = new WaitForSeconds(3f);
        public NavMeshAgent navAgent
        {
            get
            {
                return _navAgent ?? (_navAgent = gameObject.GetComponent<NavMeshAgent>());
            }
            set
            {
                _navAgent = value;
            }
        }
        public Animation animation
        {
            get
            {
                return _animation ?? (_animation = gameObject.GetComponentInChildren<Animation>());
            }
            set
            {
                _animation = value;
            }
        }
        public Transform selfTransform
        {
            get
            {
                return _selfTransform ?? (_selfTransform = transform);
            }
            set
            {
                _selfTransform = value;
            }
        }
        public AudioSource audioSource
        {
            get
            {
                return _audioSource ?? (_audioSource = gameObject.GetComponent<AudioSource>());
            }
            set
            {
                _audioSource = value;
            }
        }
        public Collider rigidCollider
        {
            get
            {
                if (!_rigidCollider)
                {
                    // Takes the first non-trigger collider among the children, inactive ones
                    // included; this body collider is what SetActiveCreep toggles. The search
                    // repeats on each read while none is found.
                    _rigidCollider = GetComponentsInChildren<Collider>(true).FirstOrDefault(x => !x.isTrigger);
                }
                return _rigidCollider;
            }
        }
        public EnvironmentObject TargetObject
        {
            get
            {
                return _targetObject;
            }
        }
        public float reactionDistance
        {
            get
            {
                return _reactionDistance;
            }
            set
            {
                _reactionDistance = value;
            }
        }
        /// <summary>
        /// Copies balance stats for SourceId. With no record, the inspector values stay. The agent
        /// radius is only replaced when the record gives a nonzero value, and
        /// RecalculateAttackDistance comes last because it reads both the radius and the new base
        /// reach.
        /// </summary>
        void SetAnimalConfig()
        {
            BeastRecord data = BalanceManager.GetAnimalData(SourceId);
            if (data == null)
            {
                return;
            }            
            isCanAttack = data.isCanAttack;
            attackRate = data.attackRate;
            PatrolDistance = data.patrolDistance;
            damageScores = data.damageScore;
            if (data.navAgentRadius != 0f)
            {
                navAgent.radius = data.navAgentRadius;
            }
            attackDistanceDefault = data.attackDistance;
            reactionDistance = data.reactionDistance;
            walkSpeed = data.baseSpeed;
            runSpeedFactor = data.addSpeed;
            RecalculateAttackDistance();
        }
        /// <summary>
        /// Setting the same instance again is a no-op and sends no statistics. Null always passes
        /// through. OnTargetChangedStatistic must run before the assignment because it reads the
        /// previous target.
        /// </summary>
        public void SetTarget(EnvironmentObject newTarget)
        {
            if (newTarget != null && _targetObject != null && _targetObject.GetInstanceID() == newTarget.GetInstanceID())
            {
                return;
            }
            OnTargetChangedStatistic(newTarget);
            _targetObject = newTarget;
        }

        /// <summary>
        /// SetActiveCreep builds the FSM and starts the coroutines before the balance config is
        /// applied; the first enemy search waits three seconds, so it already sees the configured
        /// distances.
        /// </summary>
        public override void Start()
        {
            if (updateSources)
                base.Start();
            reactionDistance = _reactionDistance;
            SetActiveCreep(true);
            SetAnimalConfig();
        }

        public void ChangeState(States newState)
        {
            state = newState.ToString();
            FSM.ChangeState(newState);
        }

        /// <summary>
        /// Reads the backing field, which the navAgent getter filled during Start; while the agent
        /// is off the NavMesh the state machine is frozen.
        /// </summary>
        void Update()
        {
            if (!_navAgent.isOnNavMesh)
            {
                return;
            }
            FSM.Update();
        }

        /// <summary>
        /// Samples a random point in a sphere around origin, snaps it to any NavMesh area within
        /// twice the distance, and requires it to be above waterLevel. With distance 20, the snap
        /// radius is 40. After 102 failed samples it returns origin unchanged.
        /// </summary>
        public Vector3 NewDestPoint(Vector3 origin, float distance)
        {
            NavMeshHit navHit = new NavMeshHit();

            Vector3 newPos = GetRandomPoint(origin, distance);


            int count = 0;
            while (
                   !NavMesh.SamplePosition(newPos, out navHit, distance * 2, -1) ||
                   !IsPointAboveWater(navHit.position)
                  )
            {
                if (count > 100)
                    return origin;
                newPos = GetRandomPoint(origin, distance);
                ++count;
            }
            return navHit.position;
        }

        public bool IsPointAboveWater(Vector3 point)
        {
            return point.y > waterLevel;
        }

        Vector3 GetRandomPoint(Vector3 origin, float maxDistance)
        {
            // The sphere offset includes height, so the raw point may be in the air or
            // underground; NavMesh.SamplePosition projects it.
            return origin + Random.insideUnitSphere * maxDistance;
        }

        /// <summary>
        /// Only one attack can be pending. Calls made during the wind-up are ignored until
        /// AttackForTime clears its handle.
        /// </summary>
        public void Attack()
        {
            if (attackForTime != null)
            {
                return;
            }
            attackForTime = AttackForTime(attackRate);
            StartCoroutine(attackForTime);
        }
        public Transform leader
        {
            get
            {
                if (_leader == null && spawnSpot != null)
                {
                    // The spawn group is asked to choose a leader first; if _leader is still null
                    // afterwards, the creature leads itself.
                    spawnSpot.NewLeader();
                }
                if (_leader == null)
                {
                    _leader = selfTransform;
                }
                return _leader;
            }
            set
            {
                _leaderAI = null;
                _leader = value;
            }
        }
        SmartAI leaderAI
        {
            get
            {
                if (_leaderAI == null)
                {
                    _leaderAI = leader.GetComponent<SmartAI>();
                }
                return _leaderAI;
            }
        }        
        /// <summary>
        /// Walks up the pack until it reaches a creature that leads itself, or whose leader is the
        /// player, inactive, or not a SmartAI, and records the attacker there. That way the whole
        /// pack shares one damage list through the leader's targeting.
        /// </summary>
        void AddEnemyByDamage(EnvironmentObject eo)
        {
            if (!leader.gameObject.activeInHierarchy)
            {
                spawnSpot.NewLeader();
            }
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            if (!leader.gameObject.CompareTag(PLAYER_TAG) &&
                leader.gameObject.activeInHierarchy &&
                leader != selfTransform &&
                leaderAI != this &&
                leaderAI)
            {
                leaderAI.AddEnemyByDamage(eo);
                return;
            }
            // Each attacker is recorded once, and the leader itself is never recorded, e.g. a
            // player who leads this creature.
            if (eo != null && !damageEnemies.Contains(eo) && eo.transform != leader)
            {
                damageEnemies.Add(eo);
                enemies.Add(eo);
            }
            // Restarting the timer means the list clears 15 seconds after the most recent hit, not
            // the first.
            if (clearAttaingEnemies != null)
            {
                StopCoroutine(clearAttaingEnemies);
            }
            clearAttaingEnemies = ClearAttaingEnemies();
            StartCoroutine(clearAttaingEnemies);
        }
        IEnumerator ClearAttaingEnemies()
        {
            yield return new WaitForSeconds(15);
            damageEnemies.Clear();
        }
        /// <summary>
        /// Sets the agent's speed to zero for attackRate seconds, restores it, then deals damage
        /// only if this creature is still hitable and the target exists, is hitable and is within
        /// attackDistance. Example: with attackRate 1 and attackDistance 2.5, a target that moves 3
        /// units away during the wait takes no damage. Every exit clears attackForTime so Attack
        /// can start again.
        /// </summary>
        IEnumerator AttackForTime(float attackRate)
        {
            float speed = navAgent.speed;
            navAgent.speed = 0;
            yield return new WaitForSeconds(attackRate);
            navAgent.speed = speed;
            if (!IsHitable)
            {
                attackForTime = null;
                yield break;
            }
			if (TargetObject != null)
			{
				if (!TargetObject.IsHitable)
				{
					attackForTime = null;
					yield break;
				}
				if (Vector3.Distance(transform.position, TargetObject.transform.position) > attackDistance)
				{
					attackForTime = null;
					yield break;
				}
			}
			else
			{
				attackForTime = null;
				yield break;
			}

            if (TargetObject != null)
            TargetObject.GetDamage(damageScores,DamageType.Animal,transform,new Vector3(),null);
            // The attack sound plays only when sound is enabled in settings.
            if (attackSounds.Length > 0 && SettingsController.Instance.ss.Sound)
            {
                audioSource.PlayOneShot(attackSounds[Random.Range(0, attackSounds.Length)]);
            }
            if (attackAnimations.Length > 0)
            {
                // Stores the name of a randomly chosen attack clip after a hit lands.
                randomAttackName = attackAnimations[Random.Range(0, attackAnimations.Length)].name;
            }
            attackForTime = null;
        }
        /// <summary>
        /// Draws the reaction radius, the attack radius when the creature can attack, a vertical
        /// line over the target, a marker above the leader, and the forward search sphere.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.color = Color.blue + Color.white / 3f;
            Gizmos.DrawWireSphere(transform.position, reactionDistance);
            if (isCanAttack)
            {
                Gizmos.color = Color.red + Color.white / 3f;
                Gizmos.DrawWireSphere(transform.position, attackDistance);
            }
            if (TargetObject != null)
            {
                Gizmos.DrawLine(TargetObject.transform.position, TargetObject.transform.position + Vector3.up * 2f);
            }
            Gizmos.color = Color.yellow - Color.black / 2;
            float sphereSize = 0.5f;
            Gizmos.DrawSphere(leader.position + Vector3.up * (navAgent.height + sphereSize), sphereSize);
            Gizmos.DrawIcon(leader.position, "asdasdasd");
            // Uses the same geometry as the forward overlap in FindEnemyes. With reactionDistance
            // 18 and agent radius 0.5, the centre is 9.5 ahead and the radius is 12.
            Gizmos.DrawSphere(selfTransform.position + selfTransform.forward * (reactionDistance / 1.8f - navAgent.radius), reactionDistance / 1.5f);
        }
        public override void GetDamage(float damage, DamageType damageType = DamageType.Null, Transform sender = null, Vector3 hitPoint = default(Vector3), Collider hitCollider = null)
        {
            // Larger creatures take less damage: 10 damage at scale 1.2 gives 8.33, which rounds
            // to 8.
            damage = Mathf.RoundToInt(damage / transform.lossyScale.x);
            if (sender && sender != selfTransform)
            {
                AddEnemyByDamage(sender.GetComponentInParent<EnvironmentObject>());
            }
            // Captured before the base class applies damage, so GetExp knows whether the creature
            // was alive before this hit.
            bool hitable = IsHitable;
            base.GetDamage(damage, damageType, sender, hitPoint, hitCollider);
            if (sender)
            {
                SmartAI sAI = sender.GetComponent<SmartAI>();
                if (
                 sender.CompareTag(PLAYER_TAG) ||
                 (sAI && sAI.leader.CompareTag(PLAYER_TAG))
                    )
                {
                    // Experience is granted for hits by the player, or by a creature led by the
                    // player, unless this creature is itself led by the player.
                    if (!leader.CompareTag(PLAYER_TAG))
                    {
                        GetExp(hitable);
                    }
                }
                if (sender.CompareTag(PLAYER_TAG) && Health.CurrentValue <= 0)
                {
                    SendBattleOutcomeEvent("win");
                    // If the target was the player and the player still has health,
                    // OnTargetChangedStatistic returns without a second event, because this
                    // creature's health is now zero or less.
                    SetTarget(null);
                }
            }
        }
        void Respawn()
        {
            if (spawnSpot != null)
            {
                spawnSpot.SpawnAi(spawnSpot.activeCreep, 1, 0.5f);
            }


        }
        /// <summary>
        /// Switches the state machine to the die state instead of removing the object, and reports
        /// success.
        /// </summary>
        public override bool Destroy()
        {
            FSM.ChangeState(_dieState);
            return true;
        }
        public static float waterLevel 
        {
            get 
            {
                // Half a unit above the water surface, so points just above the water still count
                // as underwater.
                return GameWater.WaterLevel + 0.5f;
            }
        }
        /// <summary>
        /// Example: agent radius 0.5, base reach 2, scale 1.1 and a SmartAI target with radius 0.4
        /// at scale 1 give 0.5 + 2.2 + 0.4 = 3.1.
        /// </summary>
        [ContextMenu("RecalculateAttackDistance")]
        public void RecalculateAttackDistance()
        {
            attackDistance = navAgent.radius + attackDistanceDefault * transform.lossyScale.x + AttackDistanceBonus();
        }
        public float AttackDistanceBonus()
        {
            // Zero for targets that are not SmartAI, such as the player.
            return TargetObject as SmartAI == null ? 0 : (TargetObject as SmartAI).navAgent.radius * (TargetObject as SmartAI).transform.lossyScale.x;
        }
        /// <summary>
        /// Runs only for creatures that belong to a spawn group. Every five seconds the scale grows
        /// by 0.3% and the reach is recomputed. Starting at scale 1, it takes about 61 steps,
        /// roughly five minutes, to pass 1.2, and the next check starts GrowDeath.
        /// </summary>
        IEnumerator GrowChange()
        {
			if (spawnSpot == null)
            {
                yield break;
            }
            while (IsHitable)
            {
                yield return growWait;
                if (transform.localScale.x > 1.2f)
                {
                    GrowDeathStart();
                    StopCoroutine(growChange);
                    growChange = null;
                }
                else
                {
                    transform.localScale = transform.localScale * 1.003f;
					RecalculateAttackDistance();
                }
            }
            growChange = null;
        }
        /// <summary>
        /// Every three seconds while hitable, takes one of four branches. If the leader is the
        /// player, it scans around the player. If the leader is beyond the group's patrolDistance
        /// from the spawn point, it drops the target. If the creature leads itself, it scans around
        /// each pack member. A follower copies the leader's target and keeps its own when the
        /// leader has none.
        /// </summary>
        IEnumerator FindEnemyes()
        {
            while (IsHitable)
            {
                yield return enemyesFindWait;
                colliderList.Clear();
                enemies.Clear();
				enemies.AddRange(damageEnemies);
                if (leader.CompareTag(PLAYER_TAG))
                {
                    Debug.Log("PET!!!");
                    enemyesDirty = Physics.OverlapSphere(leader.position, reactionDistance, Physics.AllLayers, QueryTriggerInteraction.Collide);
                    EnemyesClearing(enemyesDirty);
                    SetTarget(ClosestEnemy());
                    RecalculateAttackDistance();
                }
                else
                {
                    if (spawnSpot != null && Vector3.Distance(spawnSpot.transform.position, leader.position) > spawnSpot.patrolDistance)
                    {
                        SetTarget(null);
                    }
                    else
                    {
                        if (leader == selfTransform)
                        {
                            List<SmartAI> pack = spawnSpot != null ? spawnSpot.Ai : new List<SmartAI> { this };
                            for (int i = 0; i < pack.Count; ++i)
                            {
                                // Layer mask 1 selects only layer 0.
                                colliderList.AddRange(Physics.OverlapSphere(pack[i].selfTransform.position, reactionDistance, 1, QueryTriggerInteraction.Collide));
                                // A second, larger sphere ahead of each member, using another
                                // layer mask, adds colliders not already collected.
                                Collider[] col = Physics.OverlapSphere(pack[i].selfTransform.position + pack[i].selfTransform.forward * (reactionDistance / 1.8f - navAgent.radius), reactionDistance / 1.5f, 8192, QueryTriggerInteraction.Collide);
                                foreach (Collider c in col)
                                {
                                    Debug.Log(c.gameObject.name);
                                    if (!colliderList.Contains(c))
                                    {
                                        Debug.Log("Add");
                                        colliderList.Add(c);
                                    }
                                }
                                // colliderList grows across pack members and is filtered after
                                // each one, so enemies can hold repeats; ClosestEnemy only takes
                                // the minimum, so repeats don't change its result.
                                EnemyesClearing(colliderList.ToArray());
                            }                            
                            SetTarget(ClosestEnemy());
                        }
                        else if(leaderAI.TargetObject != null)
                        {
                            SetTarget(leaderAI.TargetObject);
                        }
						RecalculateAttackDistance();
                    }

                }
            }
            findEnemyes = null;
        }
        /// <summary>
        /// Keeps SmartAI creatures from a different spawn group, and player-tagged colliders unless
        /// this creature is led by the player, in both cases only when they are above waterLevel.
        /// Two creatures that both have no spawn group count as the same group and never target
        /// each other.
        /// </summary>
        public void EnemyesClearing(Collider[] enemyesDirty)
        {
            
            for (int i = 0; i < enemyesDirty.Length; ++i)
            {
                SmartAI enemy = enemyesDirty[i].GetComponentInParent<SmartAI>();
                if (enemy != null && enemy.spawnSpot != spawnSpot)
                {                    
                    var pos = enemy.selfTransform.position;
                    if (pos.y > waterLevel)
                    {
                        enemies.Add(enemy);
                        continue;
                        
                    }
                }
                if (!leader.CompareTag(PLAYER_TAG) && enemyesDirty[i].CompareTag(PLAYER_TAG))                
                {
                    if (enemyesDirty[i].transform.position.y > waterLevel)
                    {
                        enemies.Add(enemyesDirty[i].GetComponentInParent<EnvironmentObject>());
                    }
                }
            }
        }
        /// <summary>
        /// Returns the nearest hitable enemy, or null when the list is empty or none is hitable; on
        /// equal distance the earlier entry is kept.
        /// </summary>
        public EnvironmentObject ClosestEnemy()
        {
            float min = Mathf.Infinity;
            EnvironmentObject Closest = null;
            foreach (EnvironmentObject enemy in enemies)
            {
                float dist = Vector3.Distance(enemy.transform.position, selfTransform.position);
                if (min > dist && enemy.IsHitable)
                {
                    Closest = enemy;
                    min = dist;
                }

            }
            return Closest;
        }

        /// <summary>
        /// Resets the enemy lists, the damage total, health and target, and shows or hides the
        /// first child and this component. On activation it builds a fresh state machine starting
        /// in Idle and restarts the search coroutine and, for group members, the growth coroutine.
        /// </summary>
        public void SetActiveCreep(bool state)
        {
            enemies.Clear();
            damageEnemies.Clear();
            transform.GetChild(0).gameObject.SetActive(state);
            summaryDMG = 0;
            enabled = state;
            Health.SetCurrentToMax();
            // Clearing the target can send a leave or lose event for a fight with the player.
            SetTarget(null);
            if (state)
            {
                FSM = new FiniteStateMachine<SmartAI, States>(this);

                FSM.RegisterState(_idleState);
                FSM.RegisterState(_patrolState);
                FSM.RegisterState(_runState);
                FSM.RegisterState(_attackState);
                FSM.RegisterState(_dieState);

                FSM.ChangeState(_idleState.StateID);
                if (findEnemyes != null)
                {
                    StopCoroutine(findEnemyes);
                }
                findEnemyes = FindEnemyes();
                StartCoroutine(findEnemyes);
                if (spawnSpot != null)
                {
                    if (growChange != null)
                    {
                        StopCoroutine(growChange);
                    }
                    growChange = GrowChange();
                    StartCoroutine(growChange);
                }                
            }
            try
            {
                navAgent.stoppingDistance = 0.15f;

                // The agent is switched to the opposite state and back, so on activation it is
                // freshly enabled at the current position.
                navAgent.enabled = !state;
                navAgent.enabled = state;
                rigidCollider.enabled = state;
            }
            catch (System.Exception ex)
            {
                // The object name is logged with the error before it is rethrown.
                Debug.LogError(gameObject.name + ex);
                throw;
            }
        }
        public void CheckTreeLader(Vector3 newDestPos)
        {
            // Compares the height difference with three times the absolute value of dx + dz.
            // Example: dx 1, dz 1, dy 7 gives 7 > 6, so Idle. Opposite dx and dz cancel, e.g. 2
            // and -2, so any height change counts as steep.
            if (Mathf.Abs((newDestPos - selfTransform.position).y) > Mathf.Abs((newDestPos - selfTransform.position).x + (newDestPos - selfTransform.position).z) * 3)
            {
                ChangeState(States.Idle);
            }
        }
        /// <summary>
        /// Starts the decay coroutine once; later calls do nothing while it runs.
        /// </summary>
        public void GrowDeathStart()
        {
            if (growDeath == null)
            {
                growDeath = GrowDeath();
                StartCoroutine(growDeath);
            }
        }
        /// <summary>
        /// Deals 1 damage per second through this creature's own GetDamage, which scales it: at
        /// scale 1.2 that is 0.83, rounded to 1. The loop ends once the creature is no longer
        /// hitable.
        /// </summary>
        IEnumerator GrowDeath()
        {
            while (IsHitable)
            {
                yield return new WaitForSeconds(1f);
                GetDamage(1f);
            }
            growDeath = null;
        }
        public float scale
        {
            get
            {
                return transform.localScale.x;
            }
            set
            {
                transform.localScale = Vector3.one * value;
            }
        }        
        void SyncRotation()
        {
            // Casts down from just above the pivot and eases the first child's tilt toward the
            // ground normal, by a fraction of deltaTime per frame.
            Physics.Raycast(transform.position + Vector3.up * 0.2f, -Vector3.up, out hit);
            transform.GetChild(0).rotation = Quaternion.Lerp(transform.GetChild(0).rotation, Quaternion.LookRotation(transform.forward, hit.normal), Time.deltaTime);
        }
        /// <summary>
        /// Scratch list for FindEnemyes, cleared at the start of each pass.
        /// </summary>
        List<Collider> colliderList = new List<Collider>();

        /// <summary>
        /// Acts only when an attacking creature with a player target has that target cleared. If
        /// the player has no health left, it sends lose. If both are alive, it sends leave. If the
        /// player is alive but this creature is dead, it sends nothing, since GetDamage already
        /// sent win.
        /// </summary>
        void OnTargetChangedStatistic(EnvironmentObject newTarget)
        {
            if (_targetObject == null)
            {
                return;
            }
            if (!isCanAttack)
            {
                return;
            }
            if (_targetObject.CompareTag(PLAYER_TAG) && newTarget == null)
            {
                string battleOutcome = "lose";
                if (_targetObject.Health.CurrentValue > 0)
                {
                    if (Health.CurrentValue > 0)
                    {
                        battleOutcome = "leave";
                    }
                    else
                    {
                        return;
                    }
                }
                SendBattleOutcomeEvent(battleOutcome);
            }
        }

        /// <summary>
        /// The weapon name comes from the id of the first equipped item, read as an AllItems value,
        /// and is "None" when nothing is equipped. The event carries the creature name with
        /// brackets removed, the weapon, the player level and the outcome, and is sent both as a
        /// one-time first-fight event and as a regular Fight event.
        /// </summary>
        void SendBattleOutcomeEvent(string battleOutcome)
        {
            string usedWeapon = "None";
            DB_Core gameWeapon = EquipSystem.Instance.db_item;
            if(gameWeapon != null && gameWeapon.items != null)
            {
                usedWeapon = ((AllItems)gameWeapon.items[0].id).ToString();
            }                
            DevToDev.CustomEventParams eventBattleOutcomeAnimals = new DevToDev.CustomEventParams();
            eventBattleOutcomeAnimals.AddParam( "animal", GALMEZA.Utils.RemoveBracketsInText(name));
            eventBattleOutcomeAnimals.AddParam( "used weapon", usedWeapon);
            eventBattleOutcomeAnimals.AddParam( "level", PlayerStats.CurrentLevel);
            eventBattleOutcomeAnimals.AddParam( "battle outcome", battleOutcome);
            new DevToDev.DevToDevOneTimeEvent("first_fight", "First fight", eventBattleOutcomeAnimals).Send();
            DevToDev.Analytics.CustomEvent( "Fight", eventBattleOutcomeAnimals);
        }
    }
}
