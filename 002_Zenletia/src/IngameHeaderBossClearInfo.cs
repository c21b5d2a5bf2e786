/*
 * Boss-stage header that binds the remaining-matches label inside a centered group, re-centers
 * that group after each match update, and shows boss health as a percent label with a bar and a
 * low-health alert bar.
 */
using UnityEngine;

public class IngameHeaderBossClearInfo : IngameHeaderClearInfo {
	UIProgressBar health;
	UIProgressBar healthAlert;
	UILabel healthLabel;
	public override void Initialize()
	{
		labelNumberOfMatchPairs = transform.FindChild("RemainMatches/child/text").GetComponent<UILabel>();
		centerer = transform.FindChild("RemainMatches/child").GetComponent<CenterAlign>();
		health = transform.FindChild("BossHealth/health").GetComponent<UIProgressBar>();
		healthLabel = transform.FindChild("BossHealth/health/title").GetComponent<UILabel>();
		healthAlert = transform.FindChild("BossHealth/health_alert").GetComponent<UIProgressBar>();
		healthAlert.gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	public override void UpdateNumberOfMatchesPairs (int remains)
	{
		base.UpdateNumberOfMatchesPairs(remains);
		
		if(centerer)
		{
			centerer.RecenterOnUpdate = true;
		}
	}

	public void UpdateHP(float t)
	{
		// Input is clamped to 0..1; e.g. 0.253 shows "25%", fills both bars to 0.253, and, being
		// above 0.25, keeps the alert bar hidden.
		t = Mathf.Clamp01(t);
		healthLabel.text = (t * 100f).ToString("N0") + "%";

		health.value = t;
		healthAlert.value = t;
		healthAlert.gameObject.SetActive(t <= 0.25f);
	}
}
