/*
 * Builds one list row for a help inquiry: the date, a title made from the question type and
 * subject, the user's message, an optional reply, and a status toggle. SetItem finds the child
 * widgets, fills them, and leaves the row collapsed. A click flips the collapsed flag, then
 * JungJae re-applies body visibility and moves the separator line, and then onToggleItem is raised
 * with this row.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class KakaoHelpItem : MonoBehaviour
{
	private UILabel title;
	private UILabel datetime;
	private UIToggle statusButton;
	private UILabel status;
	
	private UILabel myBody;
	private UILabel noticeBody;
	
	private UIAnchor lineAnchor;
	
	private GameObject noticeBalloon;
	private GameObject myBalloon;
	
	private bool isCollapsed = true;

	public event Action<KakaoHelpItem> onToggleItem;

	[HideInInspector]
	public KakaoHelp kakaoHelp { get; private set; }

	/// <summary>
	/// Display text for each status. SetStatus indexes this map directly, so a status with no entry
	/// throws KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<OperationStatus, string> operationStatusText = new Dictionary<OperationStatus, string>
	{
		{ OperationStatus.NONE, "문의접수" },
		{ OperationStatus.ING, "처리중" },
		{ OperationStatus.COMPLETE, "처리완료" },
	};
	
	/// <summary>
	/// Prefix text for each question type. SetItem indexes it directly, so a type with no entry
	/// throws.
	/// </summary>
	private readonly Dictionary<QuestionType, string> questionTypeText = new Dictionary<QuestionType, string>
	{
		{ QuestionType.NONE, 		"-" },
		{ QuestionType.PAYMENT, 	"결제,환불" },
		{ QuestionType.GAME, 		"게임내용" },
		{ QuestionType.BUG, 		"버그신고" },
		{ QuestionType.SUGGESTION, 	"건의사항" },
		{ QuestionType.ERROR, 		"장애관련" },
		{ QuestionType.ACCOUNT, 	"계정관련" },
		{ QuestionType.ETC, 		"기타" },
	};
	
	/// <summary>
	/// Looks up children by fixed names. If a child is renamed, Find returns null and the chained
	/// GetComponent call throws NullReferenceException.
	/// </summary>
	private void GetRefObject()
	{
		title = transform.Find("Title").GetComponent<UILabel>();
		myBody = transform.Find("MyBody").GetComponent<UILabel>();
		noticeBody = transform.Find("NoticeBody").GetComponent<UILabel>();
		datetime = transform.Find("DateTime").GetComponent<UILabel>();
		statusButton = transform.Find("Status").GetComponent<UIToggle>();
		status = transform.Find("Status/Label").GetComponent<UILabel>();
		lineAnchor = transform.Find("Line").GetComponent<UIAnchor>();
		noticeBalloon = transform.Find("NoticeBalloon").gameObject;
		
		myBalloon = transform.Find("MyBalloon").gameObject;
	}

	public void SetItem(KakaoHelp help) {
		// References are looked up again on every SetItem, so a reused row is refreshed before it
		// is filled.
		GetRefObject();

		kakaoHelp = help;

		DateTime startTime = kakaoHelp.StartDateTime;
		datetime.text = string.Format("{0}", startTime.ToString("yyyy-MM-dd"));

		// For example, type BUG with subject " crash " gives "[버그신고]crash", since the subject is
		// trimmed and no space is inserted.
		title.text = string.Format("[{0}]{1}", questionTypeText[help.QuestionType], kakaoHelp.subject.Trim());
		
		// Trim drops any trailing whitespace, including newlines, so the body ends up with exactly
		// one appended newline.
		string body = kakaoHelp.message.Trim();
		if (!Regex.IsMatch(body, "\n$"))
		{
			body = body + "\n";
		}
		myBody.text = body;

		// A null or empty reply hides the reply balloon and label. JungJae repeats this same test
		// on every toggle.
		if (!string.IsNullOrEmpty(kakaoHelp.replyMessage)) {
			body = kakaoHelp.replyMessage.Trim();
			if (!Regex.IsMatch(body, "\n$"))
			{
				body = body + "\n";
			}

			noticeBody.text = body;

			noticeBalloon.SetActive(true);
			noticeBody.gameObject.SetActive(true);
		} else {
			noticeBalloon.SetActive(false);
			noticeBody.gameObject.SetActive(false);
		}

		SetStatus(help.OperationStatus);

		// Every SetItem resets the row to collapsed. JungJae then hides the bodies that were just
		// activated above.
		isCollapsed = true;
		JungJae();
	}
	
	private void SetStatus(OperationStatus s)
	{
		// The toggle is on for NONE and ING and off only for COMPLETE.
		statusButton.value = (s != OperationStatus.COMPLETE);
		status.text = operationStatusText[s];
	}
	
	private void ToggleCollapsed()
	{
		isCollapsed = !isCollapsed;
		
		JungJae();
	}
	
	/// <summary>
	/// Bodies are shown only when expanded, and the reply parts also need a non-empty reply. The
	/// line anchors below the title at (95,-30) when collapsed. When expanded it anchors to the
	/// reply balloon at (22,-15), or to the user's balloon at (-22,-15) if there is no reply.
	/// </summary>
	private void JungJae()
	{
		bool existsNoticeMessage = !string.IsNullOrEmpty(kakaoHelp.replyMessage);
		
		myBody.gameObject.SetActive(!isCollapsed);
		myBalloon.SetActive(!isCollapsed);
		noticeBody.gameObject.SetActive(!isCollapsed && existsNoticeMessage);
		noticeBalloon.SetActive(!isCollapsed && existsNoticeMessage);
		
		lineAnchor.container = (isCollapsed) ? title.gameObject : (existsNoticeMessage) ? noticeBalloon : myBalloon;
		lineAnchor.pixelOffset = (isCollapsed) ? new Vector2(95, -30) : (existsNoticeMessage) ? new Vector2(22, -15) : new Vector2(-22, -15);
	}
	
	/// <summary>
	/// The row toggles first, so listeners see the new collapsed state.
	/// </summary>
	private void OnClickItem()	
	{
		ToggleCollapsed();
		
		if (onToggleItem != null) onToggleItem(this);
	}
}
