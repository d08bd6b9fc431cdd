/*
 * Drives the looping beat layer: twelve child AudioSources, each tied to one Cell_Count entry, are
 * restarted together on a fixed cycle, and each one plays only while its count is above zero. Init
 * gathers the sources, starts the beat loop and the idle-face loop, then loads the saved sound
 * set. ChangeSet and ChangeSetName swap all twelve clips from one of five clip arrays indexed in
 * step with the sources. Each beat pass also triggers panel animations and restarts a silent timer
 * source. Mixer snapshots switch between normal, pause and stop mixes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class Sound_Manager : MonoBehaviour
{

	public BlockCreate_Manager m_BlockCreateManager;
	public SoundTimer m_SoundTimer;
    public AudioSource m_MainBGM;
	public AudioSource m_MuteSoundForTimer;

	/// <summary>
	/// Each set array is read by index alongside m_AudioList, so it needs at least as many clips as
	/// there are sources (twelve after Init).
	/// </summary>
	public AudioClip[] Original;
	public AudioClip[] SetA;
	public AudioClip[] SetB;
	public AudioClip[] SetC;
	public AudioClip[] SetD;
	public AudioClip[] SetE;
    public AudioMixerSnapshot normal;
    public AudioMixerSnapshot pause;
    public AudioMixerSnapshot stop;
    /// <summary>
    /// Filled from the first twelve children in hierarchy order, so child i becomes source i and
    /// plays when Cell_Count[i] &gt; 0; the transform needs at least twelve children that carry an
    /// AudioSource.
    /// </summary>
    public List<AudioSource> m_AudioList = new List<AudioSource>();
	bool idleCheckTime;


    public void Init()
    {
        // Kept at zero volume so that its restart on every beat pass cannot be heard.
        m_MuteSoundForTimer.volume = 0;
        // Skipped when the list is already filled, so a second Init does not add duplicates.
        if (m_AudioList.Count == 0)
        {
            for (int i = 0; i < 12; i++)
            {
				m_AudioList.Add(this.transform.GetChild(i).GetComponent<AudioSource>());
            }
        }
        for (int i = 0; i < 12; i++)
        {
            m_AudioList[i].gameObject.SetActive(true);
        }
        
        // Started by string name because StopCoroutine with a string only stops coroutines started
        // that way; RestartSoundCheck, StartAudioAnyway and StopAllMusic rely on this.
        StartCoroutine("EightSecondCheck");
		StartCoroutine("IdleAnimation");

		// Restores the set saved under SELECTED_BEAT, defaulting to 0; this changes clips and
		// background but leaves Data_Manager's current set field as it was.
		ChangeSet((SOUND_SET)PlayerPrefs.GetInt("SELECTED_BEAT", 0));
    }

	/// <summary>
	/// 어떤 버튼도 누르지 않은 상태에서 자동으로 게임판에 생기는 블록들에게 주기적으로 말을 걸어라.
	/// "가만히 있지 말고 뭐라도 좀 해봐 ㅠㅠ"라고 힘차게(?) 꼬신다.
	/// </summary>
	IEnumerator IdleAnimation()
	{
		// After a 0.2 s start delay, every 0.5 s each active panel that is not in a beat animation
		// gets an idle face, so panels already animating are left alone.
		yield return new WaitForSeconds(0.2f);

		while (true)
		{
			for (int i = 0; i < Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
			{
				if (!Data_Manager.Instance.m_Game_Manager.panelList[i].isBeatAnimation &&
					Data_Manager.Instance.m_Game_Manager.panelList[i].gameObject.activeInHierarchy)
				{
					Data_Manager.Instance.m_Game_Manager.panelList[i].IdleFaceAnim();
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// IdleAnimation의 Force 버전! 아까는 뭐라도 좀 하라고 말을 걸었다면
	/// 이건 대놓고 니가 출연하는 노래가 나올 테니 준비하라고 친절하게 알려준다.
	/// </summary>
	/// <returns></returns>
	IEnumerator IdleAnimationForce()
	{
		// Same 0.5 s cadence as IdleAnimation but with no filter, so inactive and beat-animating
		// panels are prompted too.
		while (true)
		{
			for (int i = 0; i < Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
			{
				Data_Manager.Instance.m_Game_Manager.panelList[i].IdleFaceAnim();
				
			}
		
			yield return new WaitForSeconds(0.5f);
		}
	}



	public void RestartSoundCheck()
    {
        // Stopping and restarting realigns the cycle to now: the next pass comes after the 0.2 s
        // delay, and the timer is started again.
        StopCoroutine("EightSecondCheck");
        StartCoroutine("EightSecondCheck");
    }

    /// <summary>
    /// 입문 버전....
    /// 대 사운드 감지 시스템은 아니고 그냥 8초에 한번씩 
    /// 모든 사운드를 실행시킨다.
    /// </summary>
    /// <returns></returns>
    IEnumerator EightSecondCheck()
    {
		// 딜레이 안 주면 음악이 너무 빨리 나와서 게임오버 상태일 때 BGM이 안꺼짐. 혹시나 해서 커루틴으로 변경...
		yield return new WaitForSeconds(0.2f);

		// The timer starts once per run of this coroutine, before the first pass, not on every
		// cycle.
		m_SoundTimer.StartTimer();

        while (true)
        {
            // Read fresh on each pass, so a tier that appears or vanishes between passes starts or
            // stops only at the next cycle boundary; the array needs at least twelve entries.
            int[] cellCount = Data_Manager.Instance.Cell_Count;
            
			for (int i = 0; i < 12; i++)
            {
				// stop 안해주면 몇몇 효과음이 값이 겹쳐져서 소리가 너무 요상해짐.
                m_AudioList[i].Stop();
                // Every source is stopped first, so all playing tiers restart from the beginning
                // together; for example, counts {1,0,3,...} restart slots 0 and 2 and leave slot 1
                // silent.
                if (cellCount[i] > 0)
                {
                    m_AudioList[i].Play();
				}
			}

            //애니메이션도 같이 실행시킨다.
            for (int i = 0; i < Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
            {
                // Panels animate with Data_Manager's current set, which ChangeSetName updates and
                // ChangeSet does not.
                Data_Manager.Instance.m_Game_Manager.panelList[i].StartAnimation(Data_Manager.Instance.m_Current_Sound_Set);
            }

			// The silent source takes slot 0's clip from the current set and restarts in the same
			// frame as the beats.
			m_MuteSoundForTimer.clip = m_AudioList[0].clip;
			m_MuteSoundForTimer.Stop();
			m_MuteSoundForTimer.Play();

			// The wait between passes comes from GetSoundTime, so every restart is spaced by that
			// many seconds.
			yield return new WaitForSeconds(GetSoundTime());

        }

    }


    /// <summary>
    /// Same pass as EightSecondCheck but with no start delay and no timer start; StartAudioAnyway
    /// launches it and StopAllMusic ends it.
    /// </summary>
    IEnumerator InstantEightSecondCheck()
    {
        while (true)
        {
			int[] cellCount = Data_Manager.Instance.Cell_Count;
			for (int i = 0; i < 12; i++)
			{
				// stop 안해주면 몇몇 효과음이 값이 겹쳐져서 소리가 너무 요상해짐.
				m_AudioList[i].Stop();

				if (cellCount[i] > 0)
				{
					m_AudioList[i].Play();
				}
			}

			//애니메이션도 같이 실행시킨다.
			for (int i = 0; i < Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
			{
				Data_Manager.Instance.m_Game_Manager.panelList[i].StartAnimation(Data_Manager.Instance.m_Current_Sound_Set);
			}

			m_MuteSoundForTimer.clip = m_AudioList[0].clip;
			m_MuteSoundForTimer.Stop();
			m_MuteSoundForTimer.Play();

			yield return new WaitForSeconds(GetSoundTime());

		}
    }

    // 음악의 재생 시간에 따라 리턴 값을 다르게 한다.
    static public float GetSoundTime()
    {
        // Every set, listed here or not, yields 8 seconds, so both loops currently run on an 8 s
        // period.
        switch (Data_Manager.Instance.m_Current_Sound_Set)
        {
            case SOUND_SET.SET_C:
                {
                    return 8f;
                }
            case SOUND_SET.SET_D:
                {
                    return 8f;
                }
            case SOUND_SET.SET_E:
                {
					return 8f;
				}
        }
        return 8;
    }

    public void StartAudioAnyway()
    {
        // Both loops are stopped, so only the one started next drives the sources.
        StopCoroutine("EightSecondCheck");
        StopCoroutine("InstantEightSecondCheck");
        // StartCoroutine runs the first pass right away, up to its first yield, so the sources
        // have already been restarted once this frame; the loop below stops and starts them again.
        StartCoroutine("InstantEightSecondCheck");
        int[] cellCount = Data_Manager.Instance.Cell_Count;
        for (int i = 0; i < 12; i++)
        {
            // stop 안해주면 몇몇 효과음이 값이 겹쳐져서 소리가 너무 요상해짐.
            m_AudioList[i].Stop();

            if (cellCount[i] > 0)
            {
                m_AudioList[i].Play();
            }
        }
    }

    public void StopBeatSound(int index)
    {
        // After Init the index must be 0 to 11; the null check covers an empty or destroyed slot
        // but not an index out of range.
        if(m_AudioList[index] != null)
            m_AudioList[index].Stop();
    }

	/// <summary>
	/// 현재 숫자에서 몇번째 오디오 소스가 재생되어야하는지 찾아준다.
	/// </summary>
	/// <param name="blockNum"></param>
	/// <returns></returns>
    int GetAudioIndex(int blockNum)
    {
        // Maps a power of two to its exponent minus one: 2→0, 16→3, 4096→11; any other value also
        // yields 0.
        int audioIndex = 0;
        if (blockNum == 2)
        {
            audioIndex = 0;
        }
        else if (blockNum == 4)
        {
            audioIndex = 1;
        }
        else if (blockNum == 8)
        {
            audioIndex = 2;
        }
        else if (blockNum == 16)
        {
            audioIndex = 3;
        }
        else if (blockNum == 32)
        {
            audioIndex = 4;
        }
        else if (blockNum == 64)
        {
            audioIndex = 5;
        }
        else if (blockNum == 128)
        {
            audioIndex = 6;
        }
        else if (blockNum == 256)
        {
            audioIndex = 7;
        }
        else if (blockNum == 512)
        {
            audioIndex = 8;
        }
        else if (blockNum == 1024)
        {
            audioIndex = 9;
        }
        else if (blockNum == 2048)
        {
            audioIndex = 10;
        }
        else if(blockNum == 4096)
        {
            audioIndex = 11;
        }

        return audioIndex;
    }

    //사운드 변경용 함수(TimeAttackPopup에서 사용중)
    //변경된 SetXX 에 맞춰 사운드도 변경해주도록 처리 완료 기존엔 이름만 바꿔줬다.
    public void ChangeSetName(GameObject setButton)
    {
        // Chosen by the button object's name; a name other than SetA to SetE leaves the set, the
        // clips and the animations unchanged.
        string setName = setButton.transform.name;
        if (setName == "SetA")
        {
            // Unlike ChangeSet, this branch writes the current set and restarts animation on MALE2
            // panels only, and it leaves the background as it is.
            Data_Manager.Instance.m_Current_Sound_Set = SOUND_SET.SET_A;
            for(int i=0; i<m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetA[i];
            }
            for(int i=0; i<Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
            {
                if(Data_Manager.Instance.m_Game_Manager.panelList[i].m_BlockNum == (int)BLOCK.MALE2)
                {
                    Data_Manager.Instance.m_Game_Manager.panelList[i].StartAnimation(SOUND_SET.SET_A);
                }
            }
        }
        else if (setName == "SetB")
        {
            Data_Manager.Instance.m_Current_Sound_Set = SOUND_SET.SET_B;
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetB[i];
            }
            for (int i = 0; i < Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
            {
                if (Data_Manager.Instance.m_Game_Manager.panelList[i].m_BlockNum == (int)BLOCK.MALE2)
                {
                    Data_Manager.Instance.m_Game_Manager.panelList[i].StartAnimation(SOUND_SET.SET_B);
                }
            }
        }
        else if (setName == "SetC")
        {
            Data_Manager.Instance.m_Current_Sound_Set = SOUND_SET.SET_C;
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetC[i];
            }
            for (int i = 0; i < Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
            {
                if (Data_Manager.Instance.m_Game_Manager.panelList[i].m_BlockNum == (int)BLOCK.MALE2)
                {
                    Data_Manager.Instance.m_Game_Manager.panelList[i].StartAnimation(SOUND_SET.SET_C);
                }
            }
        }
        else if (setName == "SetD")
        {
            Data_Manager.Instance.m_Current_Sound_Set = SOUND_SET.SET_D;
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetD[i];
            }
            for (int i = 0; i < Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
            {
                if (Data_Manager.Instance.m_Game_Manager.panelList[i].m_BlockNum == (int)BLOCK.MALE2)
                {
                    Data_Manager.Instance.m_Game_Manager.panelList[i].StartAnimation(SOUND_SET.SET_D);
                }
            }
        }
        else if (setName == "SetE")
        {
            Data_Manager.Instance.m_Current_Sound_Set = SOUND_SET.SET_E;
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetE[i];
            }
            for (int i = 0; i < Data_Manager.Instance.m_Game_Manager.panelList.Count; i++)
            {
                if (Data_Manager.Instance.m_Game_Manager.panelList[i].m_BlockNum == (int)BLOCK.MALE2)
                {
                    Data_Manager.Instance.m_Game_Manager.panelList[i].StartAnimation(SOUND_SET.SET_E);
                }
            }
        }
    }

	/// <summary>
	/// 색인 번호에 따른 앨범 이름을 내놓는다.
	/// </summary>
	/// <param name="musicIdx"></param>
	/// <returns></returns>
	public string GetAlbumTitle(int musicIdx)
	{
		// musicIdx must be 0 to 4; any other value throws IndexOutOfRangeException.
		string[] localizationString = { "MUSIC_03", "MUSIC_04", "MUSIC_05", "MUSIC_06", "MUSIC_07" };

		return Lean.Localization.LeanLocalization.GetTranslation(localizationString[musicIdx]).Text;
	}

    //게임화면에 나가는 앨범명과 동기화하고자 만든 함수
    public void ChangeAlbumTitle(int musicIdx)
    {
        Data_Manager.Instance.m_GameSceneAlbumTitle.text = GetAlbumTitle(musicIdx);
    }

    public void ChangeSet(SOUND_SET set)
    {
        // The background is chosen by the set's integer value.
        Data_Manager.Instance.m_Button_Manager.ChangeBG((int)set);
        // A set value not matched below still changes the background but keeps the current clips.
        if ((int)set == (int)SOUND_SET.SET_A)
        {
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetA[i];
            }
        }
        else if (set == SOUND_SET.SET_B)
        {
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetB[i];
            }
        }
        else if (set == SOUND_SET.SET_C)
        {
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetC[i];
            }
        }
        else if (set == SOUND_SET.SET_D)
        {
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetD[i];
            }
        }
        else if (set == SOUND_SET.SET_E)
        {
            for (int i = 0; i < m_AudioList.Count; i++)
            {
                m_AudioList[i].clip = SetE[i];
            }
        }
    }

    // 타임어택 도중 종료??
    public void StopAllMusic()
    {
		// Ends the timer, silences every source and stops the three named coroutines, so nothing
		// restarts the beats until one of them is started again.
		m_SoundTimer.StopTImer();
        for (int i = 0; i < m_AudioList.Count; i++)
        {
            m_AudioList[i].Stop();
		}

		StopCoroutine("IdleAnimation");
		StopCoroutine("EightSecondCheck");
		StopCoroutine("InstantEightSecondCheck");
    }

    void Awake()
    {
        // Applies the normal snapshot at once with no fade, and resets the popup counter for the
        // new scene.
        normal.TransitionTo(0);
        PopupHelper.openPopupCount = 0;
    }

    public void SetLowPass(bool isSet)
    {
        if (isSet)
        {
            // Fades into the pause snapshot over 0.3 s; passing false fades back to normal over
            // the same time.
            pause.TransitionTo(0.3f);
        }
        else
        {
            normal.TransitionTo(0.3f);
        }
    }

    public void SetStop(bool isSet)
    {
        if (isSet)
        {
            stop.TransitionTo(0.3f);
        }
        else
        {
            // Leaving stop fades to pause over 2 s, not to normal; SetLowPass(false) is what
            // returns the mix to normal.
            pause.TransitionTo(2f);
        }
    }
}
