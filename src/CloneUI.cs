/*
 * Shows one icon per clone counted by CloneManager. It rebuilds every icon when shown and whenever
 * the CloneCreated, CloneDestroyed or PlayerKilled events fire. The same handler is registered in
 * OnPostStart and removed in OnDestroy.
 */
using UnityEngine;

public class CloneUI : MonoBehaviour {
    public CloneUIIcon IconPrefab;

    public void Show() {
        gameObject.SetActive(true);
        recreateCloneIcons();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    private void OnPostStart() {
        recreateCloneIcons();
        Singleton<GlobalEventManager>.Instance.AddEventListener("CloneCreated", recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.AddEventListener("CloneDestroyed", recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerKilled", recreateCloneIcons);
    }

    private void OnDestroy() {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("CloneCreated", recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("CloneDestroyed", recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("PlayerKilled", recreateCloneIcons);
    }

    private void recreateCloneIcons() {
        // Clearing all children first keeps the icon count equal to the clone count. For example,
        // going from 3 clones to 2 removes three icons and then creates two.
        TransformUtils.DestroyAllChildren(transform);

        int numClones = Singleton<CloneManager>.Instance.GetNumClones();
        for (int i=0; i<numClones; i++) {
            CloneUIIcon icon = Instantiate(IconPrefab);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            icon.transform.SetParent(transform, false);
        }
    }
}
