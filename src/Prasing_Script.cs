/*
 * Destroys its own GameObject 1.5 seconds after Start, through Invoke.
 */
using UnityEngine;

public class Prasing_Script : MonoBehaviour
{
	private void Start()
	{
		Invoke("Des", 1.5f);
	}

	private void Des()
	{
		Object.Destroy(base.gameObject);
	}

	private void OnEnable()
	{
	}
}
