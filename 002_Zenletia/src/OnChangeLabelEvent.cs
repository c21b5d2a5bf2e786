/*
 * Runs the `onChanged` delegates each time the label on this object processes text, after skipping
 * the first `ignoreSteps` times. It does this by installing itself as the label's custom modifier
 * and chaining any custom modifier already set.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnChangeLabelEvent : MonoBehaviour
{
	public int ignoreSteps = 1;

	public List<EventDelegate> onChanged = new List<EventDelegate>();

	int steps = 0;

	UILabel.ModifierFunc originalModifier;

	UILabel label;

	void Start ()
	{
		steps = ignoreSteps;
		label = GetComponent<UILabel>();

		if (label)
		{
			// A previous modifier is kept only in Custom mode; built-in modifier modes are
			// replaced.
			originalModifier = label.modifier == UILabel.Modifier.Custom ? label.customModifier : null;
			label.modifier = UILabel.Modifier.Custom;
			label.customModifier = CustomModifier;
		}
	}

	string CustomModifier (string s) 
	{
		// With `ignoreSteps` 1, the first processed text is skipped and every later one fires the
		// delegates.
		if (steps <= 0)
		{
			EventDelegate.Execute(onChanged);
		}
		else
		{
			--steps;
		}

		return originalModifier != null ? originalModifier(s) : s;
	} 
}
