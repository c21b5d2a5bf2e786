/*
 * Types two localized intro paragraphs into a label one character at a time, as a coroutine that
 * the caller runs and can wait on. OnClickSkip stops the typing where it is.
 */
using System.Collections;
using UnityEngine;

public class IntroText : MonoBehaviour
{
	public UILabel textLabel;
	private bool skipped;

	public IEnumerator PlayIntroText()
	{
		base.gameObject.SetActive(true);
		yield return new WaitForSeconds(1f);
		string[] msg = new string[2]
		{
			I2.Loc.ScriptLocalization.Get("Text.Intro.Text.1"),
			I2.Loc.ScriptLocalization.Get("Text.Intro.Text.2")
		};
		if (msg != null)
		{
			foreach (string text in msg)
			{
				for (int j = 0; j < text.Length; j++)
				{
					char c = text[j];
					// A skip ends the coroutine at the next character and leaves the partly typed
					// text in place.
					if (skipped)
					{
						yield break;
					}
					textLabel.text += c;
					// Spaces are added without a delay, while every other character waits 0.02 s.
					if (c != ' ')
					{
						yield return new WaitForSeconds(0.02f);
					}
				}
				// Paragraphs are separated by a blank line and a half-second pause.
				textLabel.text += "\n\n";
				yield return new WaitForSeconds(0.5f);
			}
		}
		yield return new WaitForSeconds(0.5f);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	private void OnClickSkip()
	{
		skipped = true;
	}
}
