/*
 * Drives a support popup with a form for sending a new inquiry and a list of earlier inquiries
 * with their answers. Initialize resets the form, wires the change handlers that decide whether
 * submit is enabled, requests the list and shows the layer, while OnDisable unwires them so a
 * later Initialize does not stack handlers. Submitting posts a KakaoHelp built from the form, then
 * resets the form and reloads the list. List items are cloned from a hidden template, and table
 * repositioning is deferred to FixedUpdate through a flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.World;
using Zenletia.Common;
using Zentazo;
using System.IO;
using System;

public class KakaoHelpLayer : WorldPopupLayer
{
	// Tab
	private UIToggle toggleTab;

	// Forms
	private UIPopupList questionType;
	private UIInput title;
	private UIInput body;
	private UIToggle checkbox;
	private UIImageButton submitButton;

	// List
	private UITable table;
	private UIScrollView scrollview;
	private GameObject noListObject;
	private KakaoHelpItem helpItem;
	private bool repositionFlag;

	// Data
	private readonly Dictionary<string, string> questionTypeDictionary;

	/// <summary>
	/// Keys are the labels shown in the type popup and values are QuestionType member names;
	/// OnClickSubmit parses the value with Enum.Parse, so each value must stay a valid member name.
	/// </summary>
	public KakaoHelpLayer() : base() {
		// QuestionType Dictionary 초기화
		questionTypeDictionary = new Dictionary<string, string>();
		questionTypeDictionary.Add("선택해주세요.", "NONE");
		questionTypeDictionary.Add("결제,환불", "PAYMENT");
		questionTypeDictionary.Add("게임내용", "GAME");
		questionTypeDictionary.Add("버그신고", "BUG");
		questionTypeDictionary.Add("게임 건의사항", "SUGGESTION");
		questionTypeDictionary.Add("장애관련", "ERROR");
		questionTypeDictionary.Add("계정관련(정지,탈퇴)", "ACCOUNT");
		questionTypeDictionary.Add("기타문의", "ETC");
	}

	public override void Initialize(params object[] param)
	{
		base.Initialize(param);

		this.transform.localPosition = new Vector3(0, 525, 0);
		
		// 선택 초기화
		toggleTab.value = true;

		ClearForms();
		AddEventHandler();
		FetchHelpList();

		Show();
	}

	void OnDisable()
	{
		ClearEventHandler();
	}

	private void ClearForms()
	{
		title.value = string.Empty;
		body.value = string.Empty;
		checkbox.value = false;

		var keys = new string[questionTypeDictionary.Count];
		questionTypeDictionary.Keys.CopyTo(keys, 0);
		questionType.items = new List<string>(keys);

		submitButton.isEnabled = false;
	}

	private void AddEventHandler()
	{
		EventDelegate.Add (toggleTab.onChange, OnToggleTab);
		EventDelegate.Add (questionType.onChange, OnValueChanged);
		EventDelegate.Add (title.onChange, OnValueChanged);
		EventDelegate.Add (body.onChange, OnValueChanged);
		EventDelegate.Add (checkbox.onChange, OnValueChanged);
		table.onReposition += onRepositionTable;
	}

	private void ClearEventHandler()
	{
		EventDelegate.Remove (questionType.onChange, OnValueChanged);
		EventDelegate.Remove (title.onChange, OnValueChanged);
		EventDelegate.Remove (body.onChange, OnValueChanged);
		EventDelegate.Remove (checkbox.onChange, OnValueChanged);
		table.onReposition -= onRepositionTable;
	}

	private void OnValueChanged()
	{
		// Enabled only when the popup shows a known label other than the NONE placeholder, title
		// and body hold more than whitespace, and the checkbox is ticked; ContainsKey runs first
		// so the indexer never sees an unknown label.
		submitButton.isEnabled = 
			questionTypeDictionary.ContainsKey (questionType.value) &&
			questionTypeDictionary [questionType.value] != "NONE" &&        // 초기값은 서버로 전달하지 않는다.
			!string.IsNullOrEmpty (title.value.Trim ()) &&
				!string.IsNullOrEmpty (body.value.Trim ()) &&
				checkbox.value;
	}

	protected override void GetRefObject()
	{
		Transform content = transform.Find ("Content");

		toggleTab = content.Find ("TabForm").GetComponent<UIToggle>();

		questionType = content.Find ("ContentForm/Forms/QuestionType").GetComponent<UIPopupList>();
		title = content.Find ("ContentForm/Forms/Title").GetComponent<UIInput>();
		body = content.Find ("ContentForm/Forms/Body").GetComponent<UIInput>();
		checkbox = content.Find ("ContentForm/Forms/Checkbox").GetComponent<UIToggle>();
		submitButton = content.Find ("ContentForm/Forms/Button").GetComponent<UIImageButton>();

		scrollview = content.Find ("ContentList/Body/DragPanel").GetComponent<UIScrollView>();
		table = content.Find ("ContentList/Body/DragPanel/NoticeList").GetComponent<UITable>();
		helpItem = content.Find ("ContentList/Body/DragPanel/NoticeList/HelpItem").GetComponent<KakaoHelpItem>();
		noListObject = content.Find ("ContentList/Body/NoList").gameObject;

		// The template stays inactive so ClearItems, which destroys only active items, keeps it
		// for later clones; NoList stays hidden until a fetch finds nothing.
		helpItem.gameObject.SetActive (false);
		noListObject.SetActive (false);
	}

	private void OnToggleTab()
	{
	}

	/*
	 * Server Communication
	 */
	/// <summary>
	/// 문의 등록 리스트 받아오기
	/// </summary>
	private void FetchHelpList()
	{		
		ApiRequest.KakaoHelpList()
			.Call(onFetchList, onApiError);
	}

	/// <summary>
	/// 문의 등록 버튼 클릭
	/// </summary>
	private void OnClickSubmit()
	{		
		// 재호출
		OnValueChanged ();

		// OnValueChanged is rerun just above so this check reflects the current form even if no
		// change event fired since the last edit.
		if (!submitButton.isEnabled)
			return;

		// 문의내용 유형 확인
		var enumValue = Enum.Parse (typeof(QuestionType), questionTypeDictionary [questionType.value]);

		if (!(enumValue is QuestionType))
			return;

		var help = new KakaoHelp {
			questionType	= questionTypeDictionary[questionType.value],
			subject			= title.value.Trim(),
			message			= body.value.Trim(),
			appVersion		= Constant.appVersion,
			market			= "GOOGLE"
		};			

		// 중복 전송 방지 처리
		submitButton.isEnabled = false;

		ApiRequest.KakaoHelpSave(help)
			.Call(onSubmitData, onApiError);
	}

	/// <summary>
	/// A failure from either request closes the whole popup, discarding whatever was typed.
	/// </summary>
	private void onApiError(ApiErrorType type)
	{
		Close ();
	}

	private void onSubmitData(Zenletia.Model.Result result)
	{
		// The form reset, list reload and tab switch run in the callback handed to the
		// confirmation popup rather than immediately.
		SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "문의가 등록되었습니다!", UIWidget.Pivot.Center, 
			() => {

				ClearForms();
				FetchHelpList();

				// 문의하기 탭으로 이동
				toggleTab.value = false;			
			}
		);
	}

	/// <summary>
	/// 문의 리스트 결과 처리
	/// </summary>
	/// <param name="result">Result.</param>
	private void onFetchList(Zenletia.Model.Result result)
	{
		ClearItems ();

		noListObject.SetActive (false);

		// 데이터가 없을 경우 처리
		if (result.helpsMap == null || result.helpsMap.Count <= 0) {
			noListObject.SetActive (true);
			return;
		}
		            
		var helpList = result.helpsMap;

		// 답변은 질문의 replyMessage에 설정
		foreach (var h in helpList) {

			// A reply points to its question through parentId and its message is copied onto that
			// question's replyMessage, so with two replies to one parent the later one in the list
			// wins; replies with no matching parent or a parentId of zero or less are dropped.
			if (h.reply) {
				var parentId = h.parentId;

				if (parentId > 0) {
					var parentHelp = helpList.Find (c => c.id == parentId);

					if (parentHelp != null) {
						parentHelp.replyMessage = h.message;
					}
				}
			} 
		}

		// 질문 목록 가져오기
		var newHelpList = helpList.FindAll (h => !h.reply);

		if (newHelpList == null || newHelpList.Count <= 0) {
			noListObject.SetActive (true);
			return;
		}

		// ID로 내림차순 정렬
		newHelpList.Sort((x, y) => -x.id.CompareTo(y.id));

		// 도움말 전시 
		foreach (var help in newHelpList) {
			var helpItemObject = NGUITools.AddChild(table.gameObject, helpItem.gameObject);
			var helpItemClone = helpItemObject.GetComponent<KakaoHelpItem> ();

			helpItemClone.SetItem (help);
			// Each clone's toggle event sets the reposition flag, so the table is laid out again
			// whenever an item toggles.
			helpItemClone.onToggleItem += onToggleItem;

			helpItemObject.SetActive (true);
		}

		// 표시할 문의가 있는 경우 repos 처리		
		repositionFlag = true;
	}

	private void onToggleItem(KakaoHelpItem i)
	{
		// 표시 여부 처리
		repositionFlag = true;
	}

	/// <summary>
	/// The flag is consumed once per physics step, so several toggles between steps cause a single
	/// reposition.
	/// </summary>
	void FixedUpdate()
	{
		if (repositionFlag) {
			repositionFlag = false;
			table.repositionNow = true;
		}
	}

	private void onRepositionTable ()
	{
		// 재정렬될 때 x좌표 고정
		ResetChildLocalPosition();
	}
		
	private void ClearItems()
	{				
		// Passing true includes inactive children; the activeSelf check spares the template.
		// Destroy takes effect at the end of the frame.
		var helpItems = table.GetComponentsInChildren<KakaoHelpItem> (true);

		foreach (var i in helpItems) {

			if (i.gameObject.activeSelf)
				Destroy (i.gameObject);
		}
	}
	private void ResetChildLocalPosition()
	{
		// Sets every child's x to 0, including the inactive template, keeping the y and z the
		// table chose.
		var count = table.transform.childCount;

		for (var i = 0; i < count; i++) {
			var child = table.transform.GetChild (i);
			var childPosition = child.transform.localPosition;

			childPosition.x = 0.0f;

			child.transform.localPosition = childPosition;
		}
	}

	private void OnClickRefund()
	{
		var cdnBaseURL = Constant.CdnBaseURL;

		if (string.IsNullOrEmpty (cdnBaseURL))
			return;

		// Nothing opens when the CDN base is empty; otherwise Path.Combine joins it with the
		// relative page path.
		Application.OpenURL(Path.Combine (cdnBaseURL, "html/apple.html"));
	}

	private void OnClickPrivacy()
	{
		var cdnBaseURL = Constant.CdnBaseURL;
		Zentazo.Logger.LogWarning (cdnBaseURL);

		if (string.IsNullOrEmpty (cdnBaseURL))
			return;

		Application.OpenURL(Path.Combine (cdnBaseURL, "html/privacy.html"));
	}
}
