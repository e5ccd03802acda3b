/*
 * Shows a damage number by placing one sprite per decimal digit into a fixed row of sprite slots,
 * and shows a critical marker for critical hits. Pop drops the fraction from the damage and
 * chooses which slots get digits from the digit count. Unused slots are set to null so digits from
 * an earlier number do not linger. The critical marker is switched on only in Pop and switched off
 * only in OnDespawned.
 */
using UnityEngine;

public class DamageHUD : MonoBehaviour {

	/// <summary>
	/// Slots in display order. Pop always writes the first five, and writes a sixth only when the
	/// array has exactly six elements.
	/// </summary>
	public UI2DSprite[] digit;
    /// <summary>
    /// Indexed by digit value, so element k must be the sprite for digit k. That needs ten sprites,
    /// 0 through 9.
    /// </summary>
    public Sprite[] number;
    public GameObject crit;

    void OnDespawned()
    {
        // Clears the marker left by a critical hit, because Pop never switches it off and a later
        // non-critical Pop would otherwise still show it.
        if (crit) crit.SetActive(false);
    }

    public void Pop(float damage, bool critical)
    {
        // Zero or negative damage shows a single 0 in the centre slot and leaves the critical
        // marker untouched.
        if(damage <= 0)
        {
            digit[0].sprite2D = null;
            digit[1].sprite2D = null;
            digit[2].sprite2D = number[0];
            digit[3].sprite2D = null;
            digit[4].sprite2D = null;

            if (digit.Length == 6) digit[5].sprite2D = null;
        }
        else
        {
            if (critical && crit)
                crit.SetActive(true);

            // Flooring turns 0.4 into "0", which shows as a single centred 0 through case 1. It
            // turns 123.7 into "123", which is three digit characters.
            char[] charArray = Mathf.FloorToInt(damage).ToString().ToCharArray();

            // Odd lengths are centred on slot 2, while even lengths lean left: 123 fills slots
            // 1–3, 45 fills slots 1–2, and 4567 fills slots 0–3. Seven or more digits fall to
            // default, which leaves the previous sprites in place.
            switch (charArray.Length)
            {
                case 6:
                    digit[0].sprite2D = number[(int)char.GetNumericValue(charArray[0])];
                    digit[1].sprite2D = number[(int)char.GetNumericValue(charArray[1])];
                    digit[2].sprite2D = number[(int)char.GetNumericValue(charArray[2])];
                    digit[3].sprite2D = number[(int)char.GetNumericValue(charArray[3])];
                    digit[4].sprite2D = number[(int)char.GetNumericValue(charArray[4])];

                    // With only five slots, the sixth digit has nowhere to go and is not shown.
                    if (digit.Length == 6) digit[5].sprite2D = number[(int)char.GetNumericValue(charArray[5])];
                    break;
                case 5:
                    digit[0].sprite2D = number[(int)char.GetNumericValue(charArray[0])];
                    digit[1].sprite2D = number[(int)char.GetNumericValue(charArray[1])];
                    digit[2].sprite2D = number[(int)char.GetNumericValue(charArray[2])];
                    digit[3].sprite2D = number[(int)char.GetNumericValue(charArray[3])];
                    digit[4].sprite2D = number[(int)char.GetNumericValue(charArray[4])];

                    if (digit.Length == 6) digit[5].sprite2D = null;
                    break;
                case 4:
                    digit[0].sprite2D = number[(int)char.GetNumericValue(charArray[0])];
                    digit[1].sprite2D = number[(int)char.GetNumericValue(charArray[1])];
                    digit[2].sprite2D = number[(int)char.GetNumericValue(charArray[2])];
                    digit[3].sprite2D = number[(int)char.GetNumericValue(charArray[3])];
                    digit[4].sprite2D = null;

                    if (digit.Length == 6) digit[5].sprite2D = null;
                    break;
                case 3:
                    digit[0].sprite2D = null;
                    digit[1].sprite2D = number[(int)char.GetNumericValue(charArray[0])];
                    digit[2].sprite2D = number[(int)char.GetNumericValue(charArray[1])];
                    digit[3].sprite2D = number[(int)char.GetNumericValue(charArray[2])];
                    digit[4].sprite2D = null;

                    if (digit.Length == 6) digit[5].sprite2D = null;
                    break;
                case 2:
                    digit[0].sprite2D = null;
                    digit[1].sprite2D = number[(int)char.GetNumericValue(charArray[0])];
                    digit[2].sprite2D = number[(int)char.GetNumericValue(charArray[1])];
                    digit[3].sprite2D = null;
                    digit[4].sprite2D = null;

                    if (digit.Length == 6) digit[5].sprite2D = null;
                    break;
                case 1:
                    digit[0].sprite2D = null;
                    digit[1].sprite2D = null;
                    digit[2].sprite2D = number[(int)char.GetNumericValue(charArray[0])];
                    digit[3].sprite2D = null;
                    digit[4].sprite2D = null;

                    if (digit.Length == 6) digit[5].sprite2D = null;
                    break;
                default:
                    break;
            }
        }
    }
}
