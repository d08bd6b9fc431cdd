/*
 * Shows an in-app product's localized price on the attached label when the object is enabled. If
 * the in-app manager has no product for inappItem yet, the label shows a dash and a coroutine
 * polls every 0.2 seconds until the product appears, then fills in the price.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;

public class ItemPriceText : MonoBehaviour
{
	public INAPPITEM inappItem;

	private TextMeshProUGUI text;

	private void Awake()
	{
		text = GetComponent<TextMeshProUGUI>();
	}

	private void OnEnable()
	{
		Product product = InApp_Manager.Instance.GetProduct(inappItem);
		if (product != null)
		{
			text.text = product.metadata.localizedPriceString;
			return;
		}
		text.text = "-";
		StartCoroutine(CheckPrice());
	}

	private IEnumerator CheckPrice()
	{
		// The product is looked up again on every pass, and the loop ends only once GetProduct
		// returns non-null.
		while (InApp_Manager.Instance.GetProduct(inappItem) == null)
		{
			yield return new WaitForSeconds(0.2f);
		}
		Product product = InApp_Manager.Instance.GetProduct(inappItem);
		text.text = product.metadata.localizedPriceString;
	}
}
