/*
 * Animation-event handlers for an object: they destroy it, forward a popup-end notice to
 * Data_Manager, or reset a cell's transform and switch off its Animator.
 */
using UnityEngine;

public class AnimEndDestory : MonoBehaviour {

    public Animator thisAnimator;
    [HideInInspector]
    private Transform thisTransform;

    public Panel_Script parentScript;

	// Use this for initialization
	void Start () {
        thisTransform = transform;
	}

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void PopupAnimationEnd()
    {
        Data_Manager.Instance.PopupAnimationEnd();
    }

    public void CellAnimEnd() // 새로나온 셀 애니메이션 end후에
    {
        // An object named GameObject is left untouched; for others thisTransform is cached in
        // Start, so this must run after Start.
        if (transform.name == "GameObject")
            return;
        
        thisTransform.localPosition = Vector3.zero;
        thisTransform.localScale = new Vector3(1, 1, 1);
        thisAnimator.enabled = false;
    }

    public void MissionRewardEffect()
    {
        Destroy(this.gameObject);
    }
}
