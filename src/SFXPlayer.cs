/*
 * Plays the configured sound effect each time the object is enabled, but only once the main
 * scene's play count is above zero and the effect is not NONE.
 */
using System.Collections;
using UnityEngine;

public class SFXPlayer : MonoBehaviour
{
	public SFXPlayData sfxData;

	private void OnEnable()
	{
		if (MainSceneScript.playCount > 0 && sfxData.sfx != SFX.NONE)
		{
			Data_Manager.Instance.Play_SFX(sfxData);
		}
	}

	private IEnumerator PlaySfx()
	{
		yield return 0;
		if (MainSceneScript.playCount > 0 && sfxData.sfx != SFX.NONE)
		{
			Data_Manager.Instance.Play_SFX(sfxData);
		}
	}
}
