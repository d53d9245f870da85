/*
 * Reuses GameObjects cloned from one or more prefabs instead of creating and destroying them. The
 * constructor makes poolInitialSize clones, parks them offscreen under the pool transform and
 * pushes them onto the available stack. Instantiate pops a clone (creating one if the stack is
 * empty), places it, records it in used and restarts its DOTween path or animation. Destroy
 * reverses this only for objects in used. New clones copy a prefab chosen by weight when weights
 * exist, otherwise chosen uniformly. The total number of clones only grows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[DisallowMultipleComponent]
public class ObjectPool {
    /// <summary>
    /// Read only by DumpChunkInfo.
    /// </summary>
    private int poolInitialSize;
    /// <summary>
    /// Copied from the caller. prefab[0] also supplies the default rotation for every clone.
    /// </summary>
    private List<GameObject> prefab;
    private readonly Vector3 offscreenPosition = new Vector3(-1000, 0, -1000);
    /// <summary>
    /// An empty list means a uniform prefab choice. Otherwise the index returned by WeightedRandom
    /// goes straight into prefab, so entries line up with prefab entries.
    /// </summary>
    private List<int> weights = new List<int>();

    /// <summary>
    /// A clone is in available or in used, never both. Together they hold every clone created.
    /// </summary>
    private Stack<GameObject> available;
    private HashSet<GameObject> used;

    private readonly Transform mainPoolTransform;

    public ObjectPool(GameObject prefab, int poolInitialSize, Transform mainPoolTransform): this(new List<GameObject>{prefab}, poolInitialSize, mainPoolTransform) { }

    public ObjectPool(List<GameObject> prefab, int poolInitialSize, Transform mainPoolTransform, List<int> weights = null) {
        this.prefab = new List<GameObject>(prefab);
        this.poolInitialSize = poolInitialSize;
        this.mainPoolTransform = mainPoolTransform;

        if (weights != null) {
            this.weights.AddRange(weights);
        }
        
        available = new Stack<GameObject>(poolInitialSize);
        used = new HashSet<GameObject>();
        // For example, a size of 20 makes 20 parked clones up front.
        for (var i = 0; i < poolInitialSize; i++) {
            TrueInstantiateNewObject();
        }
    }

    public GameObject Instantiate(Vector3 position, Transform parent = null) {
        // The first prefab's rotation is used even when the clone came from another variant.
        return Instantiate(position, prefab[0].transform.rotation, parent);
    }

    public GameObject Instantiate(Vector3 position, Quaternion rotation, Transform parent = null) {
        // The pool grows one clone at a time on demand.
        if (available.Count == 0) {
            TrueInstantiateNewObject();
        }

        var instantiatedObject = available.Pop();
        instantiatedObject.transform.position = position;
        instantiatedObject.transform.rotation = rotation;
        // A null parent puts the object at the scene root.
        instantiatedObject.transform.SetParent(parent);

        // Membership in used is what lets Destroy take the object back later.
        used.Add(instantiatedObject);

        // A pickup's SphereCollider is turned back on here, because collection in PlayerController
        // disables the hit collider.
        if (instantiatedObject.CompareTag("Pickup")) {
            instantiatedObject.GetComponent<SphereCollider>().enabled = true;
        }
        // DORestart(true) also replays the delay, so the random start delay set at creation
        // applies again on every reuse.
        if (instantiatedObject.GetComponentInChildren<DG.Tweening.DOTweenPath>() != null) {
            instantiatedObject.GetComponentInChildren<DG.Tweening.DOTweenPath>().DORestart(true);
        }
        if (instantiatedObject.GetComponentInChildren<DG.Tweening.DOTweenAnimation>() != null) {
            instantiatedObject.GetComponentInChildren<DG.Tweening.DOTweenAnimation>().DORestart(true);
        }

        return instantiatedObject;
    }

    public bool Destroy(GameObject gameObject) {
        // Returns false for objects this pool did not hand out, so WorldObjects can try each pool
        // in turn.
        if (used.Remove(gameObject)) {
            gameObject.transform.position = offscreenPosition;
            available.Push(gameObject);
            gameObject.transform.SetParent(mainPoolTransform);

            // Parked objects have their tweens paused so they do not keep animating offscreen.
            if (gameObject.GetComponentInChildren<DG.Tweening.DOTweenPath>() != null) {
                gameObject.GetComponentInChildren<DG.Tweening.DOTweenPath>().DOPause();
            }
            if (gameObject.GetComponentInChildren<DG.Tweening.DOTweenAnimation>() != null) {
                gameObject.GetComponentInChildren<DG.Tweening.DOTweenAnimation>().DOPause();
            }
            return true;
        }

        return false;
    }

    private void TrueInstantiateNewObject() {
        // The variant is chosen once per clone. A recycled clone keeps its variant, so the mix is
        // fixed when the pool grows.
        var debug_newlyInstantiated = 
            UnityEngine.Object.Instantiate(prefab[
                (weights.Count > 0)
                    ? weights.WeightedRandom()
                    : Random.Range(0, prefab.Count)
            ]);
        debug_newlyInstantiated.transform.position = offscreenPosition;
        debug_newlyInstantiated.transform.SetParent(mainPoolTransform);
        available.Push(debug_newlyInstantiated);

        if (debug_newlyInstantiated.GetComponentInChildren<DG.Tweening.DOTweenPath>() != null)
        {
            debug_newlyInstantiated.GetComponentInChildren<DG.Tweening.DOTweenPath>().DOPause();
            // Fixed update ties the tween to physics steps. A random 0 to 1 second delay offsets
            // identical objects so they do not move in lockstep.
            debug_newlyInstantiated.GetComponentInChildren<DG.Tweening.DOTweenPath>().updateType = DG.Tweening.UpdateType.Fixed;
            debug_newlyInstantiated.GetComponentInChildren<DG.Tweening.DOTweenPath>().delay = UnityEngine.Random.Range(0f, 1f);
        }
        if (debug_newlyInstantiated.GetComponentInChildren<DG.Tweening.DOTweenAnimation>() != null)
        {
            debug_newlyInstantiated.GetComponentInChildren<DG.Tweening.DOTweenAnimation>().DOPause();
            debug_newlyInstantiated.GetComponentInChildren<DG.Tweening.DOTweenAnimation>().updateType = DG.Tweening.UpdateType.Fixed;
            debug_newlyInstantiated.GetComponentInChildren<DG.Tweening.DOTweenAnimation>().delay = UnityEngine.Random.Range(0f, 1f);
        }
    }

    public void DumpChunkInfo() {
        // MAX is every clone ever created, since clones are recycled and never freed.
        Debug.Log($"{Time.time}: chunk info: initial size {poolInitialSize}; current free: {available.Count}; used {used.Count}; MAX: {available.Count + used.Count}");
    }

    //for pool testing
    private void SetCollider(GameObject go, bool state)
    {
        Collider col = go.GetComponent<BoxCollider>();
        if (col == null)
        {
            col = go.GetComponent<MeshCollider>();
        }
        if (col != null)
        {
            col.enabled = state;
        }
    }
}
