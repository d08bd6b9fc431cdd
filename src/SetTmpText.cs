/*
 * Sets the text of an assigned TextMeshPro component through a public method.
 */
using TMPro;
using UnityEngine;

public class SetTmpText : MonoBehaviour
{
	public TextMeshPro tmpComponent;

	public void SetText(string value)
	{
		tmpComponent.text = value;
	}
}
