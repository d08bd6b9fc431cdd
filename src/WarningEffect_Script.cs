using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Danger-mode effect: flashing backgrounds, doubled BGM pitch and drifting stars until reset.
/// </summary>
public class WarningEffect_Script : MonoBehaviour
{
	public struct StartEffectStruct
	{
		public Transform trm;

		public float moveSpeed;

		public float angleSpeed;
	}

	public SpriteRenderer m_forwardBG;

	public SpriteRenderer m_backwardBG;

	public Animator m_forward_anim;

	public Animator m_backward_anim;

	private int forwardWarningHash;

	private int backwardWarningHash;

	public SpriteRenderer m_NightModeBackwardBG;

	private Color OriginBackwardColor;

	public GameObject m_ClearBG;

	public GameObject m_StarEffect;

	private List<StartEffectStruct> m_StarList = new List<StartEffectStruct>();

	private bool isNightmode;

	private Transform thisTransform;

	private bool isWarning;

	private void Start()
	{
		thisTransform = base.transform;
		OriginBackwardColor = new Color32(65, 61, 73, byte.MaxValue);
		// NIGHT_STATE defaults to 1, so night mode is on unless the pref is changed.
		int @int = PlayerPrefs.GetInt("NIGHT_STATE", 1);
		if (@int == 1)
		{
			isNightmode = true;
		}
		else
		{
			isNightmode = false;
		}
		forwardWarningHash = Animator.StringToHash("ForwardingWarning");
		backwardWarningHash = Animator.StringToHash("BackwardWarning");
	}

	public void StartEffect()
	{
		// Guarded by isWarning so repeat calls do not stack stars or restart animations;
		// ResetEffect clears the flag.
		if (isWarning)
		{
			return;
		}
		isWarning = true;
		// Night state is read again here because it may have changed since Start.
		int @int = PlayerPrefs.GetInt("NIGHT_STATE", 1);
		if (@int == 1)
		{
			isNightmode = true;
		}
		else
		{
			isNightmode = false;
		}
		m_forward_anim.enabled = true;
		// Rebinds an uninitialized animator, since it was disabled at the last reset, before
		// playing by hash.
		if (!m_forward_anim.isInitialized)
		{
			m_forward_anim.Rebind();
		}
		m_forward_anim.Play(forwardWarningHash);
		// Night mode darkens the back background; day mode shows the clear layer and plays the
		// back animation.
		if (isNightmode)
		{
			m_NightModeBackwardBG.color = Color.black;
		}
		else
		{
			m_ClearBG.SetActive(value: true);
			m_backward_anim.enabled = true;
			if (!m_backward_anim.isInitialized)
			{
				m_backward_anim.Rebind();
			}
			m_backward_anim.Play(backwardWarningHash);
		}
		Data_Manager.Instance.AudioBGM.pitch = 2f;
		CreateStarEffect();
	}

	public void ResetEffect()
	{
		if (!isWarning)
		{
			return;
		}
		isWarning = false;
		// Colors are restored per mode because the warning animations may have changed them.
		m_NightModeBackwardBG.color = Color.white;
		if (PlayerPrefs.GetInt("NIGHT_STATE", 1) == 1)
		{
			m_forwardBG.color = new Color32(70, 77, 94, byte.MaxValue);
			m_NightModeBackwardBG.color = Color.white;
		}
		else
		{
			m_backwardBG.color = Color.white;
			m_forwardBG.color = new Color32(72, 69, 60, byte.MaxValue);
		}
		m_forward_anim.StopPlayback();
		m_forward_anim.enabled = false;
		m_ClearBG.SetActive(value: false);
		m_backward_anim.StopPlayback();
		m_backward_anim.enabled = false;
		Data_Manager.Instance.AudioBGM.pitch = 1f;
		RemoveStarEffect();
	}

	private void CreateStarEffect()
	{
		// Spawns 20 stars at random positions, rotations, sizes 2 to 4, alpha 0.2 to 0.9 and
		// speeds.
		int num = 20;
		for (int i = 0; i < num; i++)
		{
			float x = Random.Range(-3.2f, 3.2f);
			float y = Random.Range(-5.5f, 6.7f);
			float z = Random.Range(0f, 360f);
			Vector3 position = new Vector3(x, y, 0f);
			GameObject obj = Object.Instantiate(m_StarEffect, position, Quaternion.Euler(0f, 0f, z), thisTransform);
			float moveSpeed = Random.Range(0.03f, 0.08f);
			float angleSpeed = Random.Range(0.1f, 1.5f);
			float num2 = Random.Range(2f, 4f);
			obj.transform.localScale = new Vector3(num2, num2, num2);
			SpriteRenderer component = obj.GetComponent<SpriteRenderer>();
			Color color = component.color;
			float a = Random.Range(0.2f, 0.9f);
			component.color = new Color(color.r, color.g, color.b, a);
			StartEffectStruct item = default(StartEffectStruct);
			item.trm = obj.transform;
			item.moveSpeed = moveSpeed;
			item.angleSpeed = angleSpeed;
			m_StarList.Add(item);
		}
		StartCoroutine("StarRotationMove");
	}

	private IEnumerator StarRotationMove()
	{
		// Stars rise and spin each frame; above 6.7 they wrap down to -5.9.
		while (true)
		{
			for (int i = 0; i < m_StarList.Count; i++)
			{
				Transform transform = m_StarList[i].trm;
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + m_StarList[i].moveSpeed, transform.localPosition.z);
				transform.rotation *= Quaternion.Euler(0f, 0f, m_StarList[i].angleSpeed);
				if (transform.localPosition.y >= 6.7f)
				{
					transform.localPosition = new Vector3(transform.localPosition.x, -5.9f, transform.localPosition.z);
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private void RemoveStarEffect()
	{
		for (int i = 0; i < m_StarList.Count; i++)
		{
			Object.Destroy(m_StarList[i].trm.gameObject);
		}
		m_StarList.Clear();
		// Stopped by name, matching the string-based StartCoroutine call.
		StopCoroutine("StarRotationMove");
	}
}
