/*
 * Shortens integer text by dividing it down and appending a metric suffix, either through the
 * static fixValue or by rewriting an attached UILabel every LateUpdate. additionalDigits
 * multiplies each threshold by a power of ten so more digits stay before switching suffix. Values
 * 0, 1 and -1 and any text that does not parse as an integer are left as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberPrefixCorrector : MonoBehaviour {
	private UILabel label;
    static string[] metricSimbolsUp = { "", "k", "M", "G"};
    static string[] metricSimbolsDown = { "", "m", "mi", "n"};
    static long[] metricMagnitudeUp = { 1L, 1000L, 1000000L, 1000000000L, 1000000000000L };
    static double[] metricMagnitudeDown = { 1.0, 0.001f, 0.000001f, 0.000000001f, 0.000000000001f };
    public int additionalDigits = 0;
    /// <summary>
    /// Holds 10 to the power additionalDigits; it is computed once in Awake, so changing
    /// additionalDigits later does not affect LateUpdate.
    /// </summary>
    int gap = 1;

    public static string fixValue(int valueToFix, int additionalDigits) {
        int gap = 1;
        for (int i = 0; i < additionalDigits; i++) {
            gap *= 10;
        }

        string value = valueToFix.ToString();
        bool negative = false;

        long valueOut;
        if (long.TryParse(value, out valueOut)) {
            if (valueOut < 0) {
                valueOut = -valueOut;
                negative = true;
            }
                
            if (valueOut == 1) {
                // don't modify it
                return value;
            } else if (valueOut > 1) {
                for (int counter = 1; counter < metricMagnitudeUp.Length; counter++) {
                    // Picks the first threshold above the value and divides by the one below. For
                    // 25000 with gap 1, 25000 < 1000000 gives 25000 / 1000 = "25k"; with
                    // additionalDigits 2 the first check 25000 < 100000 already passes and the
                    // text stays "25000". Integer division truncates, so 1999 becomes "1k".
                    if (valueOut < metricMagnitudeUp[counter] * gap) {
                        valueOut /= metricMagnitudeUp[counter-1];
                        value = valueOut.ToString() + metricSimbolsUp[counter-1];
                        break;
                    }
                }
            }

            // The sign was stripped before the lookup and is put back here, so -25000 becomes
            // "-25k".
            if (negative)
                value = "-" + value;
        }

        return value;
    }

	void Awake() {
		label = GetComponent<UILabel>();
        for (int i = 0; i < additionalDigits; i++) {
            gap *= 10;
        }
	}
	
	void LateUpdate() {
		string value = label.text;
        bool negative=false;

        long valueOut;
        // After one rewrite the text such as "25k" no longer parses, so the label is not processed
        // again until it gets new numeric text.
        if (long.TryParse(value, out valueOut)) {
            if (valueOut < 0) {
                valueOut = -valueOut;
                negative = true;
            }

            if (valueOut == 1) {
                // don't modify it
                return;
            } else if (valueOut > 1) {
                for (int counter = 1; counter < metricMagnitudeUp.Length; counter++) {
                    if (valueOut < metricMagnitudeUp[counter]*gap) {
                        valueOut /= metricMagnitudeUp[counter-1];
                        value = valueOut.ToString() + metricSimbolsUp[counter-1];
                        break;
                    }
                }
            }

            if (negative)
                value = "-" + value;

            label.text = value;
        }

        
	}
}
