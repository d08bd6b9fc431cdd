/*
 * Exposes a public Play method that passes a sound effect to the data manager's player.
 */
using UnityEngine;

public class SFXPlayerAnimator : MonoBehaviour
{
	public void Play(SFX sfx)
	{
		Data_Manager.Instance.Play_SFX(sfx);
	}
}
