/*
 * Lifts the nearest living enemy on a two-position mover and then releases it. When the move ends,
 * the enemy is parented back to the level world root, its AI is switched on, and it gets a jetpack
 * burst. The pillar returns to its start two seconds later.
 */
using UnityEngine;

public class DramaticPillar : MonoBehaviour {

    public TwoPositionMover PillarMover;
    public ParticleSystem ReleaseParticleSystem;
    public ITweenHash AlreadySeenOverrideHash;

    private Character _characterOnPillar;

    public void GrabNearestEnemyAndStartMoving () {
        _characterOnPillar = Singleton<CharacterTracker>.Instance.GetClosestLivingEnemyCharacter(transform.position);
        // worldPositionStays is true, so the enemy keeps its place and then rides along with the
        // mover.
        _characterOnPillar.transform.SetParent(PillarMover.transform, true);
        PillarMover.MoveToEndPosition(onMoveFinished, null);
    }

    public void GrabNearestEnemyAndStartMovingQuickly () {
        _characterOnPillar = Singleton<CharacterTracker>.Instance.GetClosestLivingEnemyCharacter(transform.position);
        _characterOnPillar.transform.SetParent(PillarMover.transform, true);
        // Same as the normal grab, but the move uses AlreadySeenOverrideHash instead of the
        // default tween.
        PillarMover.MoveToEndPosition(onMoveFinished, AlreadySeenOverrideHash);
    }

    void onMoveFinished () {
        _characterOnPillar.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
        // Clears the waiting flag set by disableEnemies and enables the AI, so the released enemy
        // starts fighting.
        _characterOnPillar.GetComponent<AIController>().SetWaitingOnTrigger(false);
        _characterOnPillar.GetComponent<AIController>().enabled = true;
        _characterOnPillar.GetComponent<AISwordsmanController>().TriggerJetpackBurst();

        Invoke("moveBackToStart", 2);
        ReleaseParticleSystem.Play();
    }

    void moveBackToStart () {
        PillarMover.MoveToStartPosition(null);
    }
}
