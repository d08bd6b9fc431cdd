/*
 * Drives a circular progress image from the playback position of a reference audio source. While a
 * sound is playing, it restarts the sound manager's audio if none of its listed sources is
 * playing.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class SoundTimer : MonoBehaviour
{
	public Image m_Timer;

	private Stopwatch timer = new Stopwatch();

	private float fillAmout = 0.0125f;

	public Sound_Manager m_Sound_Manager;

	public AudioSource m_MuteSound;

	private void Start()
	{
	}

	public void StartTimer()
	{
		// Stopping the coroutine by name before starting it means only one TimerOn loop runs at a
		// time.
		timer.Reset();
		timer.Start();
		StopCoroutine("TimerOn");
		StartCoroutine("TimerOn");
	}

	public void StopTImer()
	{
		StopCoroutine("TimerOn");
	}

	private IEnumerator TimerOn()
	{
		int count = 0;
		while (true)
		{
			// The fill is the elapsed fraction of the sound length: 3 seconds into a 12-second
			// sound gives 0.25. A fill of 1 or more resets to 0.
			fillAmout = m_MuteSound.time / Sound_Manager.GetSoundTime();
			m_Timer.fillAmount = fillAmout;
			if (m_Timer.fillAmount >= 1f)
			{
				m_Timer.fillAmount = 0f;
			}
			int playingCount = 0;
			for (int i = 0; i < m_Sound_Manager.m_AudioList.Count; i++)
			{
				// The loop stops at the first playing source, so playingCount ends as either 0 or
				// 1.
				if (m_Sound_Manager.m_AudioList[i].isPlaying)
				{
					playingCount++;
					break;
				}
			}
			if (playingCount == 0)
			{
				m_Timer.fillAmount = 0f;
				// When no listed source is playing, the fill clears and audio is restarted; the
				// check repeats every 0.1 seconds.
				m_Sound_Manager.StartAudioAnyway();
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
}
