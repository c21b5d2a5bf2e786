/*
 * Shows a consent layer whose toggles all start unchecked. Once every toggle has been checked, the
 * layer hides itself and invokes the callback given to Show. Two click handlers open the terms and
 * privacy pages under the CDN base URL when one is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenletia.Support;
using UnityEngine;

public class LicenseAndTermLayer : MonoBehaviour
{
	private List<UIToggle> toggles;
	private Action onClosed;

	public void Show(Action callback)
	{
		onClosed = callback;
		// Inactive child toggles are included as well.
		toggles = new List<UIToggle>(base.transform.GetComponentsInChildren<UIToggle>(true));
		foreach (UIToggle toggle in toggles)
		{
			toggle.value = false;
			EventDelegate.Add(toggle.onChange, Toggle);
		}
		base.gameObject.SetActive(true);
	}

	private void Toggle()
	{
		// Returns at the first unchecked toggle, so closing requires all of them to be checked.
		foreach (UIToggle toggle in toggles)
		{
			if (!toggle.value)
			{
				return;
			}
		}
		base.gameObject.SetActive(false);
		if (onClosed != null)
		{
			onClosed();
		}
	}

	private void OnClickTermOfService()
	{
		string cdnBaseURL = Constant.CdnBaseURL;
		if (!string.IsNullOrEmpty(cdnBaseURL))
		{
			// Path.Combine adds a separator when the base URL has no trailing one.
			Application.OpenURL(Path.Combine(cdnBaseURL, "html/termofservice.html"));
		}
	}

	private void OnClickPrivacy()
	{
		string cdnBaseURL = Constant.CdnBaseURL;
		if (!string.IsNullOrEmpty(cdnBaseURL))
		{
			Application.OpenURL(Path.Combine(cdnBaseURL, "html/privacy.html"));
		}
	}
}
