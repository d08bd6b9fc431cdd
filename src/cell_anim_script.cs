/*
 * Drives a cell's face, eye and mouth animators in step with a shared muted timer sound kept by
 * Data_Manager's sound manager. AnimationStart first gives each animator the controller set picked
 * by the sound-set value. It then converts the block value to an array index and plays the
 * matching named states from Data_Manager. Each state starts at the same fraction of its length as
 * the timer sound has reached in its clip. SetupAnimatorController does only the controller swap,
 * with no playback.
 */
using UnityEngine;

public class Cell_Anim_Script : MonoBehaviour
{
	public Animator m_FaceAnimator;

	public Animator m_EyeAnimator;

	public Animator m_NoseAnimator;

	public Animator m_MouthAnimator;

	public Animator m_ETCAnimator;

	/// <summary>
	/// Set A controllers; any SOUND_SET value other than SET_B also uses these.
	/// </summary>
	public RuntimeAnimatorController Face_SET_A;

	public RuntimeAnimatorController Eye_SET_A;

	public RuntimeAnimatorController Mouth_SET_A;

	public RuntimeAnimatorController Face_SET_B;

	public RuntimeAnimatorController Eye_SET_B;

	public RuntimeAnimatorController Mouth_SET_B;

	private int eye4;

	private int mouth4;

	private int face4;

	private void Start()
	{
		// Computed once at startup; before Start runs, these fields hold 0.
		this.eye4 = Animator.StringToHash("Eye_4");
		this.mouth4 = Animator.StringToHash("Mouth_4");
		this.face4 = Animator.StringToHash("Face_4");
	}

	public void AnimationStart(int BlockNum, bool isSuperCell, SOUND_SET soundSet)
	{
		// Block values not listed in returnArrayNum map to index 0, the same as 2, so they play
		// the first names.
		int animIndex = this.returnArrayNum(BlockNum);
		if (soundSet == SOUND_SET.SET_A)
		{
			// Reassigning a controller rebinds the animator, so each assignment is skipped when
			// that set is already in place.
			if (this.m_FaceAnimator.runtimeAnimatorController != this.Face_SET_A)
			{
				this.m_FaceAnimator.runtimeAnimatorController = this.Face_SET_A;
			}
			if (this.m_EyeAnimator.runtimeAnimatorController != this.Eye_SET_A)
			{
				this.m_EyeAnimator.runtimeAnimatorController = this.Eye_SET_A;
			}
			if (this.m_MouthAnimator.runtimeAnimatorController != this.Mouth_SET_A)
			{
				this.m_MouthAnimator.runtimeAnimatorController = this.Mouth_SET_A;
			}
			float time = Data_Manager.Instance.m_Sound_Manager.m_MuteSoundForTimer.time;
			float length = Data_Manager.Instance.m_Sound_Manager.m_MuteSoundForTimer.clip.length;
			// The sound's position as a fraction of its clip, e.g. time 1.5 over length 3.0 gives
			// 0.5, so every state starts halfway through.
			float normalizedTime = time / length;
			// Layer -1 plays the first state with that name; all three animators share one index
			// and one normalized time, so they start together.
			this.m_FaceAnimator.Play(Data_Manager.Instance.m_Face_Anim_Name[animIndex], -1, normalizedTime);
			this.m_EyeAnimator.Play(Data_Manager.Instance.m_Eye_Anim_Name[animIndex], -1, normalizedTime);
			this.m_MouthAnimator.Play(Data_Manager.Instance.m_Mouth_Anim_Name[animIndex], -1, normalizedTime);
		}
		else if (soundSet == SOUND_SET.SET_B)
		{
			if (this.m_FaceAnimator.runtimeAnimatorController != this.Face_SET_B)
			{
				this.m_FaceAnimator.runtimeAnimatorController = this.Face_SET_B;
			}
			if (this.m_EyeAnimator.runtimeAnimatorController != this.Eye_SET_B)
			{
				this.m_EyeAnimator.runtimeAnimatorController = this.Eye_SET_B;
			}
			if (this.m_MouthAnimator.runtimeAnimatorController != this.Mouth_SET_B)
			{
				this.m_MouthAnimator.runtimeAnimatorController = this.Mouth_SET_B;
			}
			float time = Data_Manager.Instance.m_Sound_Manager.m_MuteSoundForTimer.time;
			float length = Data_Manager.Instance.m_Sound_Manager.m_MuteSoundForTimer.clip.length;
			float normalizedTime = time / length;
			// The B name arrays are read with the same index as the A arrays, so each needs at
			// least 14 entries to cover index 13.
			this.m_FaceAnimator.Play(Data_Manager.Instance.m_Face_Anim_Name_B[animIndex], -1, normalizedTime);
			this.m_EyeAnimator.Play(Data_Manager.Instance.m_Eye_Anim_Name_B[animIndex], -1, normalizedTime);
			this.m_MouthAnimator.Play(Data_Manager.Instance.m_Mouth_Anim_Name_B[animIndex], -1, normalizedTime);
		}
		else
		{
			// Any other SOUND_SET value behaves exactly like SET_A, both for controllers and for
			// name arrays.
			if (this.m_FaceAnimator.runtimeAnimatorController != this.Face_SET_A)
			{
				this.m_FaceAnimator.runtimeAnimatorController = this.Face_SET_A;
			}
			if (this.m_EyeAnimator.runtimeAnimatorController != this.Eye_SET_A)
			{
				this.m_EyeAnimator.runtimeAnimatorController = this.Eye_SET_A;
			}
			if (this.m_MouthAnimator.runtimeAnimatorController != this.Mouth_SET_A)
			{
				this.m_MouthAnimator.runtimeAnimatorController = this.Mouth_SET_A;
			}
			float time = Data_Manager.Instance.m_Sound_Manager.m_MuteSoundForTimer.time;
			float length = Data_Manager.Instance.m_Sound_Manager.m_MuteSoundForTimer.clip.length;
			float normalizedTime = time / length;
			this.m_FaceAnimator.Play(Data_Manager.Instance.m_Face_Anim_Name[animIndex], -1, normalizedTime);
			this.m_EyeAnimator.Play(Data_Manager.Instance.m_Eye_Anim_Name[animIndex], -1, normalizedTime);
			this.m_MouthAnimator.Play(Data_Manager.Instance.m_Mouth_Anim_Name[animIndex], -1, normalizedTime);
		}
	}

	/// <summary>
	/// Same controller selection as AnimationStart, without starting playback, so later Play calls
	/// use the chosen set.
	/// </summary>
	public void SetupAnimatorController(SOUND_SET soundSet)
	{
		if (soundSet == SOUND_SET.SET_A)
		{
			if (this.m_FaceAnimator.runtimeAnimatorController != this.Face_SET_A)
			{
				this.m_FaceAnimator.runtimeAnimatorController = this.Face_SET_A;
			}
			if (this.m_EyeAnimator.runtimeAnimatorController != this.Eye_SET_A)
			{
				this.m_EyeAnimator.runtimeAnimatorController = this.Eye_SET_A;
			}
			if (this.m_MouthAnimator.runtimeAnimatorController != this.Mouth_SET_A)
			{
				this.m_MouthAnimator.runtimeAnimatorController = this.Mouth_SET_A;
			}
		}
		else if (soundSet == SOUND_SET.SET_B)
		{
			if (this.m_FaceAnimator.runtimeAnimatorController != this.Face_SET_B)
			{
				this.m_FaceAnimator.runtimeAnimatorController = this.Face_SET_B;
			}
			if (this.m_EyeAnimator.runtimeAnimatorController != this.Eye_SET_B)
			{
				this.m_EyeAnimator.runtimeAnimatorController = this.Eye_SET_B;
			}
			if (this.m_MouthAnimator.runtimeAnimatorController != this.Mouth_SET_B)
			{
				this.m_MouthAnimator.runtimeAnimatorController = this.Mouth_SET_B;
			}
		}
		else
		{
			if (this.m_FaceAnimator.runtimeAnimatorController != this.Face_SET_A)
			{
				this.m_FaceAnimator.runtimeAnimatorController = this.Face_SET_A;
			}
			if (this.m_EyeAnimator.runtimeAnimatorController != this.Eye_SET_A)
			{
				this.m_EyeAnimator.runtimeAnimatorController = this.Eye_SET_A;
			}
			if (this.m_MouthAnimator.runtimeAnimatorController != this.Mouth_SET_A)
			{
				this.m_MouthAnimator.runtimeAnimatorController = this.Mouth_SET_A;
			}
		}
	}

	public void AnimationStop()
	{
	}

	/// <summary>
	/// Maps powers of two from 2 to 4096 onto 0 to 11 (log2 minus one, e.g. 64 gives 5), and 10000
	/// and 10002 onto 12 and 13.
	/// </summary>
	private int returnArrayNum(int blockNum)
	{
		// Also the result for any unlisted input, including 0, negatives and non-powers such as 3.
		int result = 0;
		switch (blockNum)
		{
		case 2:
			result = 0;
			break;
		case 4:
			result = 1;
			break;
		case 8:
			result = 2;
			break;
		case 16:
			result = 3;
			break;
		case 32:
			result = 4;
			break;
		case 64:
			result = 5;
			break;
		case 128:
			result = 6;
			break;
		case 256:
			result = 7;
			break;
		case 512:
			result = 8;
			break;
		case 1024:
			result = 9;
			break;
		case 2048:
			result = 10;
			break;
		case 4096:
			result = 11;
			break;
		case 10000:
			result = 12;
			break;
		case 10002:
			result = 13;
			break;
		}
		return result;
	}
}
