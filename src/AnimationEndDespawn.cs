/*
 * Each LateUpdate, once the Animator's base layer is in the End state, returns this object to the
 * pool chosen by poolType plus poolTypeOffset.
 */
using UnityEngine;

public class AnimationEndDespawn : MonoBehaviour {
    public Animator animator;
    public OBJECTPOOL poolType;
    public int poolTypeOffset;

    private int animEndHash;

    void Awake() {
        animEndHash = Animator.StringToHash("End");
    }

    private void LateUpdate() {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("End")) {
            ObjectPooler.Get((int)poolType + poolTypeOffset).Despawn(gameObject, 0f);
        }
    }
}
