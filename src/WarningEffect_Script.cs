/*
 * Runs a warning effect. It plays warning animations, doubles the background music pitch, and
 * spawns 20 randomly placed, sized and faded star sprites that drift upward and spin until the
 * effect is reset. The isWarning flag makes StartEffect and ResetEffect each act only on a change
 * of state, so repeated calls do nothing. Night mode, read from NIGHT_STATE with 1 as the default,
 * picks which backgrounds are changed on start and restored on reset. Start caches the animator
 * hashes and transform, so it must run before StartEffect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarningEffect_Script : MonoBehaviour
{
	/// <summary>
	/// Per-star data: the star's transform plus the upward step and the degrees of spin applied on
	/// each pass of StarRotationMove.
	/// </summary>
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
		int nightState = PlayerPrefs.GetInt("NIGHT_STATE", 1);
		if (nightState == 1)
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
		if (isWarning)
		{
			return;
		}
		isWarning = true;
		// NIGHT_STATE is read again here, so a change made after Start still picks the right
		// backgrounds.
		int nightState = PlayerPrefs.GetInt("NIGHT_STATE", 1);
		if (nightState == 1)
		{
			isNightmode = true;
		}
		else
		{
			isNightmode = false;
		}
		m_forward_anim.enabled = true;
		// Rebind runs only for an animator not yet initialized, before the hashed state is played.
		if (!m_forward_anim.isInitialized)
		{
			m_forward_anim.Rebind();
		}
		m_forward_anim.Play(forwardWarningHash);
		// Night mode only turns the night backward background black. Day mode shows the clear
		// background and plays the backward animation.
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
		m_NightModeBackwardBG.color = Color.white;
		// Colours are restored according to the current NIGHT_STATE, not the mode read when the
		// effect started.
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
		// Both animators are stopped and disabled, and the clear background is hidden whatever the
		// mode.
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
		int starCount = 20;
		for (int i = 0; i < starCount; i++)
		{
			// Each star gets a random x in -3.2 to 3.2, y in -5.5 to 6.7, and spin angle. It is
			// parented to this object.
			float x = Random.Range(-3.2f, 3.2f);
			float y = Random.Range(-5.5f, 6.7f);
			float angle = Random.Range(0f, 360f);
			Vector3 position = new Vector3(x, y, 0f);
			GameObject star = Object.Instantiate(m_StarEffect, position, Quaternion.Euler(0f, 0f, angle), thisTransform);
			// Upward steps range from 0.03 to 0.08 units and spins from 0.1 to 1.5 degrees per
			// pass; scale is 2 to 4 and alpha 0.2 to 0.9.
			float moveSpeed = Random.Range(0.03f, 0.08f);
			float angleSpeed = Random.Range(0.1f, 1.5f);
			float scale = Random.Range(2f, 4f);
			star.transform.localScale = new Vector3(scale, scale, scale);
			SpriteRenderer starRenderer = star.GetComponent<SpriteRenderer>();
			Color color = starRenderer.color;
			float alpha = Random.Range(0.2f, 0.9f);
			starRenderer.color = new Color(color.r, color.g, color.b, alpha);
			StartEffectStruct starEffect = default(StartEffectStruct);
			starEffect.trm = star.transform;
			starEffect.moveSpeed = moveSpeed;
			starEffect.angleSpeed = angleSpeed;
			m_StarList.Add(starEffect);
		}
		// The coroutine is started by name so RemoveStarEffect can stop it by the same name.
		StartCoroutine("StarRotationMove");
	}

	private IEnumerator StarRotationMove()
	{
		while (true)
		{
			for (int i = 0; i < m_StarList.Count; i++)
			{
				Transform starTransform = m_StarList[i].trm;
				starTransform.localPosition = new Vector3(starTransform.localPosition.x, starTransform.localPosition.y + m_StarList[i].moveSpeed, starTransform.localPosition.z);
				starTransform.rotation *= Quaternion.Euler(0f, 0f, m_StarList[i].angleSpeed);
				// A star that reaches a local y of 6.7 wraps back to -5.9 and keeps its x, so the
				// stars flow in a loop.
				if (starTransform.localPosition.y >= 6.7f)
				{
					starTransform.localPosition = new Vector3(starTransform.localPosition.x, -5.9f, starTransform.localPosition.z);
				}
			}
			// Moves happen once per frame, so drift speed depends on frame rate.
			yield return new WaitForEndOfFrame();
		}
	}

	private void RemoveStarEffect()
	{
		for (int i = 0; i < m_StarList.Count; i++)
		{
			// The star objects are destroyed and the list cleared before the coroutine stops, so
			// the next StartEffect starts with an empty list.
			Object.Destroy(m_StarList[i].trm.gameObject);
		}
		m_StarList.Clear();
		StopCoroutine("StarRotationMove");
	}
}
