/*
 * Fills and shows a character popup: SetCharacter draws the given block number and looks up the
 * title and description texts by localization keys offset from idx.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Lean.Localization;

public class AnimalPopup : MonoBehaviour
{
    public UICharacter character;

    public TextMeshProUGUI title;
    public TextMeshProUGUI description;

    public void SetCharacter(int blockNum, int idx)
    {
        character.defaultNum = blockNum;
        character.cellType = BlockType.Normal;
        character.SetCharacter(blockNum);

        // Keys are two-digit, so idx 0 gives MYPAGE_03 for the title and MYPAGE_15 for the
        // description.
        title.text = LeanLocalization.GetTranslation(string.Format("MYPAGE_{0:D2}", 3 + idx)).Text;
        description.text = LeanLocalization.GetTranslation(string.Format("MYPAGE_{0:D2}", 15 + idx)).Text;

        gameObject.SetActive(true);
    }

}
