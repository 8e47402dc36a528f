/*
 * Flies one claimed audience member to an enemy spawn point, spawns the enemy there, then flies
 * back and releases the member. StartFlyingToEnemySpawnPoint records the member's transform,
 * reparents it under Container so it moves with this animator, and tweens to the spawn position.
 * The tween callback starts the timed spawn coroutine, which ends by tweening back.
 * onMoveBackFinished returns the member to its section and reports completion, and Update sends
 * this animator back to its pool 0.25 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudienceSpawnEnemyAnimator : MonoBehaviour
{
    public ITweenHash MoveToSpawnPositionHash;
    public ITweenHash MoveBackHash;
    public ITweenHash RotateBackHash;

    public Transform Container;

    public float SpawnWaitAfterInstantiateTime;
    public float SpawnInstantiationTime;

    private AudienceSectionAnimated _ownerSection;
    private Transform _audienceMember;
    private Vector3 _originalPosition;
    private Vector3 _originalRotation;
    private Vector3 _originalScale;

    /// <summary>
    /// A negative value means no return to the pool is scheduled.
    /// </summary>
    private float _timeToDestroy = -1;
    private Vector3 _targetSpawnPosition;
    private TwitchSpawnRequestData _twitchSpawnRequestData;

    public void StartFlyingToEnemySpawnPoint(Transform audienceMember, AudienceSectionAnimated audienceSectionAnimated, Vector3 spawnPosition, TwitchSpawnRequestData twitchSpawnRequestData)
    {
        _ownerSection = audienceSectionAnimated;
        _audienceMember = audienceMember;
        _twitchSpawnRequestData = twitchSpawnRequestData;
        _targetSpawnPosition = spawnPosition;

        // These are recorded before reparenting and are the targets of the return tween and of the
        // reset in onMoveBackFinished.
        _originalPosition = _audienceMember.position;
        _originalRotation = _audienceMember.localEulerAngles;
        _originalScale = _audienceMember.localScale;

        // With worldPositionStays true, the member keeps its place in the world while now
        // following the animator's movement.
        _audienceMember.transform.SetParent(Container, true);

        transform.LookAt(spawnPosition);
        GetComponent<ITweenMover>().MoveTo(spawnPosition, MoveToSpawnPositionHash, onMoveToSpawnPositionFinished);
        GetComponent<Animator>().Play("Flying", 0, 0);
    }

    private void onMoveToSpawnPositionFinished()
    {
        GetComponent<Animator>().Play("Spawn", 0, 0);
        StartCoroutine(StartSpawnSequence());
    }

    IEnumerator StartSpawnSequence()
    {
        // The enemy appears SpawnInstantiationTime after the Spawn animation starts.
        yield return new WaitForSeconds(SpawnInstantiationTime);

        // Spawn the enemy
        Transform enemyTransform = Singleton<EnemyFactory>.Instance.SpawnEnemy(_twitchSpawnRequestData.EnemyPrefab.transform, _targetSpawnPosition, Singleton<CharacterTracker>.Instance.GetPlayerTransform().position);

        // The spawn manager is not notified here; it is notified when CharacterAdded fires for
        // this enemy's Character.
        MarkAsSpawnedOnceCharacterAdded(enemyTransform);
        Singleton<AIManager>.Instance.OnEnemySpawnedWhileCombatActive(enemyTransform);

        Transform enemyNameTagTransform = Singleton<TwitchEnemySpawnManager>.Instance.TwitchEnemyNameTagPool.InstantiateNewObject(false);
        enemyNameTagTransform.SetParent(Singleton<GameUIRoot>.Instance.transform, false);
        enemyNameTagTransform.GetComponent<EnemyNameTag>().Initialize(enemyTransform.GetComponent<Character>(), _twitchSpawnRequestData.UserName);

        // Wait a wee bit before they go for it
        yield return new WaitForSeconds(SpawnWaitAfterInstantiateTime);

        // Render their emote
        if(_twitchSpawnRequestData.EmoteData != null)
        {
            Singleton<TwitchAudienceEmoteManager>.Instance.StartEmoteForUser(_twitchSpawnRequestData.EmoteData, _twitchSpawnRequestData.UserName);
        }
        // The request is marked spawned only after SpawnWaitAfterInstantiateTime has passed, not
        // at the moment the enemy appears.
        _twitchSpawnRequestData.MarkSpawned();

        transform.LookAt(_originalPosition);
        GetComponent<ITweenMover>().MoveTo(_originalPosition, MoveBackHash, onMoveBackFinished);
        GetComponent<ITweenMover>().RotateTo(_originalRotation, RotateBackHash);
    }

    private static void MarkAsSpawnedOnceCharacterAdded(Transform enemyToWatchFor)
    {
        // The variable is declared before it is assigned so the lambda can capture it and pass
        // itself to RemoveEventListener.
        System.Action<Character> characterSpawnedAction = null;
        characterSpawnedAction = (Character character) =>
        {
            // A non-matching character leaves the listener subscribed. It unsubscribes after the
            // first match.
            if (character == enemyToWatchFor.GetComponent<Character>())
            {
                Singleton<TwitchEnemySpawnManager>.Instance.OnSpawnedEnemyFromAudience();
                Singleton<GlobalEventManager>.Instance.RemoveEventListener<Character>("CharacterAdded", characterSpawnedAction);
            }
        };
        Singleton<GlobalEventManager>.Instance. AddEventListener<Character>("CharacterAdded", characterSpawnedAction);
    }

    private void onMoveBackFinished()
    {
        // The member goes back under its section before the section is told it is finished,
        // because that call may return the section to its pool.
        _audienceMember.transform.SetParent(_ownerSection.transform, true);

        transform.position = _originalPosition;
        transform.localEulerAngles = _originalRotation;
        transform.localScale = _originalScale;

        _ownerSection.OnAudienceAnimationFinished(_audienceMember);
        GetComponent<Animator>().Play("Idle", 0, 0);
        // The return to the pool is deferred by 0.25 s and carried out in Update.
        _timeToDestroy = Time.time + 0.25f;
    }

    private void Update()
    {
        if(_timeToDestroy > 0 && Time.time > _timeToDestroy)
        {
            // The timer is cleared first so the object goes back to the pool only once.
            _timeToDestroy = -1;
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(this.gameObject, true);
        }
    }
}
