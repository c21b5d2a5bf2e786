/*
 * Shows one notice as a collapsible row. SetItem resolves the child widgets, fills the date, title
 * and body, and starts collapsed. A click flips the state and raises onToggleItem so the owning
 * list can lay out again. ApplyCollapsed is the one place that turns the flag into visibility and
 * line anchoring.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class KakaoNoticeItem : MonoBehaviour
{
	private UILabel title;
	private UILabel body;
	private UILabel datetime;
	private UIAnchor lineAnchor;
	private GameObject balloon;

	private bool isCollapsed = true;
	[HideInInspector]
	public KakaoNoticeLayer.KakaoNotice kakaoNotice { get; private set; }
	public event Action<KakaoNoticeItem> onToggleItem;

	/// <summary>
	/// Child names must match the prefab: Find returns null for a missing child, and the chained
	/// GetComponent call would then throw.
	/// </summary>
	private void GetRefObject()
	{
		title = transform.Find("Title").GetComponent<UILabel>();
		body = transform.Find("Body").GetComponent<UILabel>();
		datetime = transform.Find("DateTime").GetComponent<UILabel>();
		lineAnchor = transform.Find("Line").GetComponent<UIAnchor>();
		balloon = transform.Find("Balloon").gameObject;
	}

	public void SetItem(KakaoNoticeLayer.KakaoNotice notice)
	{
		GetRefObject();

		this.kakaoNotice = notice;
		DateTime start = kakaoNotice.StartDateTime;
		datetime.text = string.Format("{0}", start.ToString("yyyy-MM-dd"));
		title.text = kakaoNotice.title.Trim();

		string bodyContent = kakaoNotice.content.Trim();
		// Trim has already removed trailing whitespace, so the body ends with exactly one newline;
		// for example, "Hi \n" becomes "Hi\n".
		if (!Regex.IsMatch(bodyContent, "\n$"))
			bodyContent += "\n";
		body.text = bodyContent;

		isCollapsed = true;
		ApplyCollapsed();
	}

	private void ToggleCollapsed()
	{
		isCollapsed = !isCollapsed;

		ApplyCollapsed();
	}

	private void ApplyCollapsed()
	{
		balloon.SetActive(!isCollapsed);
		body.gameObject.SetActive(!isCollapsed);

		// When collapsed, the line hangs off the title at offset (95,-15); when expanded, it
		// follows the balloon at (-20,-15).
		lineAnchor.container = isCollapsed ? title.gameObject : balloon;
		lineAnchor.pixelOffset = isCollapsed ? new Vector2(95, -15) : new Vector2(-20, -15);
	}

	private void OnClickItem()
	{
		ToggleCollapsed();

		if (onToggleItem != null)
			onToggleItem.Invoke(this);
	}
}
