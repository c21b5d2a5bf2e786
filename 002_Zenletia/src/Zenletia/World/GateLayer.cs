/*
 * Shows a gate window with three ways to open the next gate: paying coins, waiting out a timer (or
 * skipping it with diamonds), or meeting a condition such as stars, invites or hearts. Initialize
 * asks the server for the conditions through GetGateKey, which fills openCondDict and the current
 * progress and then sets isInit. The Show coroutine waits on that flag before drawing the options.
 * Each option goes through RequestOpenGate to a confirmation popup and an OpenGate call, whose
 * result shows either the market review layer or the world-open sequence. Returning from a layer
 * opened to work on the condition calls UpdateData, which fetches and redraws the condition again.
 */
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using I2.Loc;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenletia.World
{
	public class GateLayer : WindowBase
	{
		/// <summary>
		/// Server type numbers are cast straight to this enum, and the numeric value also forms
		/// localization keys such as "Text.GateOpen.Cond.2", so the member order has to match that
		/// numbering.
		/// </summary>
		public enum GateOpenType
		{
			NONE,
			COIN,
			TIME,
			STAR,
			INVITE,
			HEART_SEND,
			HEART_REQUEST,
			DIAMOND,
		}

		public GameObject closeBtn;

		private GameObject openCoinButton;
		private GameObject openTimeButton;
		private GameObject openCondButton;

		private UILabel openCoinTotal;
		private UILabel openTimeTotal;
		private UILabel openTimeTimer;
		private UILabel openCondLabel;
		private UILabel openCondCurrentLabel;
		private UILabel openCondTotalLabel;

		private GameObject condIconStar;
		private GameObject condIconSend;
		private GameObject condIconRequest;
		private GameObject condIconFriend;
		private GameObject condIconDiamond;

		/// <summary>
		/// Method chosen by the last button press; its enum name is sent to the server in
		/// RequestOpenGate.
		/// </summary>
		private GateOpenType selectedOpenType = GateOpenType.NONE;
		/// <summary>
		/// Which of STAR, INVITE, HEART_REQUEST or HEART_SEND the server requires; it stays NONE if
		/// none has a positive amount.
		/// </summary>
		private GateOpenType condOpenType = GateOpenType.NONE;

		private WorldInitializer worldInitializer;

		/// <summary>
		/// Required amount for each open type; it is rebuilt on every GetGateKey response.
		/// </summary>
		private Dictionary<GateOpenType, int> openCondDict;

		/// <summary>
		/// Seconds left on the gate timer, counted down in place by PlayTimer.
		/// </summary>
		private int remainTime = 0;
		private int condCurrentCount = 0;

		/// <summary>
		/// Set by the GetGateKey response; Show and UpdateCondData wait on it.
		/// </summary>
		private bool isInit = false;

		public GameObject nextWorldButton;

		public void OnDestroy()
		{
			closeBtn = null;

			openCondDict = null;

			isInit = false;
		}

		/// <summary>
		/// param[0] must be the WorldInitializer. The dictionary is created before GetGateKey
		/// because its callback fills it.
		/// </summary>
		public override void Initialize(params object[] param)
		{
			base.Initialize (param);

			openCondDict = new Dictionary<GateOpenType, int>();

			worldInitializer = (WorldInitializer)param[0];

			GetGateKey();

			StartCoroutine(Show());
		}

		/// <summary>
		/// Child objects are looked up by fixed paths under Body, so renaming that hierarchy breaks
		/// these lookups.
		/// </summary>
		protected override void GetRefObject ()
		{
			openCoinButton = transform.Find("Body/OpenCoin").gameObject;
			openTimeButton = transform.Find("Body/OpenTime").gameObject;
			openCondButton = transform.Find("Body/OpenCond").gameObject;
			openCoinTotal = transform.Find("Body/OpenCoin/Area/LabelCost").GetComponent<UILabel>();
			openTimeTotal = transform.Find ("Body/OpenTime/Area/Text").GetComponent<UILabel> ();
			openTimeTimer = transform.Find ("Body/OpenTime/Area/Timer").GetComponent<UILabel> ();
			openCondLabel = transform.Find ("Body/OpenCond/Area/Text").GetComponent<UILabel> ();
			openCondCurrentLabel = transform.Find ("Body/OpenCond/Area/LabelCurrent").GetComponent<UILabel> ();
			openCondTotalLabel = transform.Find ("Body/OpenCond/Area/LabelTotal").GetComponent<UILabel>();

			condIconStar = transform.Find ("Body/OpenCond/Area/Icon/Star").gameObject;
			condIconSend = transform.Find ("Body/OpenCond/Area/Icon/Send").gameObject;
			condIconRequest = transform.Find ("Body/OpenCond/Area/Icon/Request").gameObject;
			condIconFriend = transform.Find ("Body/OpenCond/Area/Icon/Friend").gameObject;
			condIconDiamond = transform.Find ("Body/OpenCond/Area/Icon/Diamond").gameObject;

			nextWorldButton = openCoinButton;
		}

		public void NextWorld ()
		{
		}

        public void ShowNextButton()
        {
        }

        
		void GetGateKey ()
		{
			ApiRequest.GateOpenCond ().Call (delegate (Result result) {
				SingletonGameobject<PopupManager>.instance.SetDimming(false);

				List<GateOpenCondition> list = result.gateOpenCondition.conditions;
				remainTime = result.gateOpenCondition.remainTime;
				// Cleared first because Dictionary.Add throws on an existing key, and this method
				// runs again from UpdateData.
				openCondDict.Clear();

				for (int i = 0; i < list.Count; ++i)
				{
					GateOpenType type = (GateOpenType)list[i].type;
					int count = list[i].amount;
					openCondDict.Add(type, count);

					// Only these four types with a positive amount count as the condition; if
					// several qualify, the later one in the list wins.
					if(type == GateOpenType.STAR || type == GateOpenType.INVITE || type == GateOpenType.HEART_REQUEST || type == GateOpenType.HEART_SEND)
					{
						if(count > 0)
						{
							condOpenType = type;
						}
					}

					// Re-evaluated on every pass, so after the loop the progress matches the final
					// condOpenType. Example: [COIN 500, STAR 30] gives STAR and gatheredStar. NONE
					// and DIAMOND leave condCurrentCount unchanged.
					switch(condOpenType)
					{
					case GateOpenType.STAR:
						condCurrentCount = result.gateOpenCondition.gatheredStar;
						break;
					case GateOpenType.INVITE:
						condCurrentCount = result.gateOpenCondition.inviteCount;
						break;
					case GateOpenType.HEART_REQUEST:
						condCurrentCount = result.gateOpenCondition.heartRequestCount;
						break;
					case GateOpenType.HEART_SEND:
						condCurrentCount = result.gateOpenCondition.heartSendCount;
						break;
					}
				}

				isInit = true;
			}, delegate(ApiErrorType apiErrorType) {
				Close ();
			});
		}

		IEnumerator Show ()
		{
			while (!isInit) {
				yield return new WaitForSeconds (0.01f);
			}

			UpdateOpenCoin ();
			UpdateOpenTime ();
			UpdateOpenCond (condOpenType);

			Show (null, true);
		}

		/// <summary>
		/// Without a COIN entry, the cost label and enable button keep their prefab state.
		/// </summary>
		void UpdateOpenCoin ()
		{
			if (openCondDict.ContainsKey (GateOpenType.COIN))
			{
				openCoinTotal.text = openCondDict[GateOpenType.COIN].ToString ();
				openCoinButton.transform.Find ("Button/Enable").gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// A remainTime of zero or less shows the completed text; otherwise the time is shown as
		/// hours:minutes:seconds, for example 3725 becomes 01:02:05.
		/// </summary>
		void UpdateOpenTime ()
		{
			openTimeTotal.text = string.Format (ScriptLocalization.Get("Text.GateOpen.Cond." + (int)GateOpenType.TIME));
			bool align = remainTime <= 0;
			openTimeButton.transform.Find ("Button/Enable").gameObject.SetActive (true);

			if (align)
			{
				openTimeTimer.text = ScriptLocalization.Get ("Text.GateOpen.Time.Complete");
			}
			else
			{
				TimeSpan t = TimeSpan.FromSeconds(remainTime);
				openTimeTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
			}
			
			StartCoroutine(PlayTimer());
		}

		/// <summary>
		/// Decrements before displaying, so the first frame already shows one second less. If
		/// remainTime is already zero, the loop is skipped and the ready state is set at once.
		/// </summary>
		IEnumerator PlayTimer()
		{
			while(remainTime > 0)
			{
				TimeSpan t = TimeSpan.FromSeconds(--remainTime);
				openTimeTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
				yield return new WaitForSeconds(1f);
			}
			
			openTimeTimer.text = ScriptLocalization.Get ("Text.GateOpen.Time.Complete");
			openTimeButton.transform.Find("Button/Enable").gameObject.SetActive(true);
			openTimeButton.transform.Find("Button/Disable").gameObject.SetActive(false);
			yield return null;
		}

		/// <summary>
		/// Returns without changes when there is no entry for the type, for example NONE. For STAR
		/// the text receives the user's activeWorld; other types receive the required amount. The
		/// enable button appears only when the current count reaches the requirement, so 12 of 30
		/// shows the disable button.
		/// </summary>
		void UpdateOpenCond (GateOpenType openType)
		{
			if (!openCondDict.ContainsKey (openType)) {
				return;
			}

			int cond = openCondDict [openType];

			openCondLabel.text = string.Format (ScriptLocalization.Get ("Text.GateOpen.Cond." + (int)openType), openType == GateOpenType.STAR ? LineGameManager.instance.GetUser ().activeWorld : cond);
			openCondCurrentLabel.text = condCurrentCount.ToString();
			openCondTotalLabel.text = string.Format ("/{0}", cond.ToString());

			bool align = (condCurrentCount >= cond);

			GameObject enableButton = openCondButton.transform.Find ("Button/Enable").gameObject;
			GameObject disableButton = openCondButton.transform.Find ("Button/Disable").gameObject;
			UILabel disableConditionLabel = disableButton.transform.FindChild ("Label").GetComponent<UILabel> ();

			// For STAR the disable button is greyed and not interactive; for other types it stays
			// enabled with a yellow sprite.
			disableButton.GetComponent<Zenletia.Common.Button> ().enable = (openType != GateOpenType.STAR) ? true : false;
			disableButton.GetComponent<UISprite> ().spriteName = openType == GateOpenType.STAR ? "ui_btn_disable_m" : "ui_btn_yellow_m";
			disableConditionLabel.effectColor = openType == GateOpenType.STAR ? new Color(0.49411765f, 0.45098039f, 0.39607844f) : new Color(0.768627451f, 0.443137255f, 0);

			enableButton.gameObject.SetActive (align);
			disableButton.gameObject.SetActive (!align);

			condIconStar.SetActive (openType == GateOpenType.STAR);
			condIconSend.SetActive (openType == GateOpenType.HEART_SEND);
			condIconRequest.SetActive (openType == GateOpenType.HEART_REQUEST);
			condIconFriend.SetActive (openType == GateOpenType.INVITE);
		}

		/// <summary>
		/// Expects a COIN entry, since the dictionary indexer throws KeyNotFoundException without
		/// one. Enough coins lead to a confirmation; otherwise the player is offered the shop.
		/// </summary>
		void OpenCoin ()
		{
			selectedOpenType = GateOpenType.COIN;
			bool isBuyCoin = openCondDict [GateOpenType.COIN] <= LineGameManager.instance.GetUser ().totalCoin;
			if (isBuyCoin)
			{
				string popupMsg = string.Format (ScriptLocalization.Get ("Text.GateOpen.Coin.Confirm"), openCondDict [GateOpenType.COIN]);
				RequestOpenGate(popupMsg);
			}
			else
			{
				// diamond가 아닌 샵으로 보낸다.
				string popupMsg = string.Format (ScriptLocalization.Get ("Text.GateOpen.Coin.Buy"), openCondDict [GateOpenType.COIN]);
				SceneManager.instance.ShowPopup (PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, popupMsg, UIWidget.Pivot.Center, delegate() {
					SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.COIN);
				});
			}
		}

		/// <summary>
		/// A finished timer opens by time. A pending timer with a positive DIAMOND cost offers a
		/// paid skip. Otherwise only a not-ready notice is shown.
		/// </summary>
		void OpenTime ()
		{
			if (remainTime <= 0)
			{
				selectedOpenType = GateOpenType.TIME;
				RequestOpenGate (ScriptLocalization.Get ("Text.GateOpen.Time.Confirm"));
			}
			else if (openCondDict.ContainsKey (GateOpenType.DIAMOND) && openCondDict [GateOpenType.DIAMOND] > 0)
			{
				selectedOpenType = GateOpenType.DIAMOND;
				string popupMsg = string.Format (ScriptLocalization.Get ("Text.GateOpen.Time.Skip"), openCondDict [GateOpenType.DIAMOND]);
				RequestOpenGate (popupMsg);
			}
			else
			{
				string popupMsg = ScriptLocalization.Get ("Text.GateOpen.Time.NotReady");
				SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, popupMsg);
			}
		}

		void OpenCond ()
		{
			selectedOpenType = condOpenType;
			string popupMsg = string.Empty;
			
			switch (condOpenType)
			{
			case GateOpenType.DIAMOND:
				popupMsg = ScriptLocalization.Get ("Text.GateOpen.Diamond.Confirm");
				break;
			default:
				popupMsg = ScriptLocalization.Get ("Text.GateOpen.Cond.Confirm");
				break;
			}

			RequestOpenGate (popupMsg);
		}

		/// <summary>
		/// Blocks touches and clears isInit so UpdateCondData waits for the new response; only the
		/// condition option is redrawn.
		/// </summary>
		void UpdateData ()
		{
			SceneManager.instance.DisableTouchScreen ();
			isInit = false;

			GetGateKey ();
			StartCoroutine (UpdateCondData());
		}

		IEnumerator UpdateCondData ()
		{
			while (!isInit) {
				yield return new WaitForSeconds (0.01f);
			}

			UpdateOpenCond (condOpenType);
			SceneManager.instance.EnableTouchScreen ();
		}

		/// <summary>
		/// Opens the layer where the condition can be advanced and refreshes when that layer
		/// returns to this one. The heart cases go through SwitchLineUserIfGuest first, while
		/// INVITE opens the friend layer directly.
		/// </summary>
		void OpenCondDisable ()
		{
			switch (condOpenType)
			{
			case GateOpenType.HEART_REQUEST:
				LineGameManager.instance.SwitchLineUserIfGuest(delegate {
					WindowBase created = SceneManager.instance.ShowLayer ("GameFriend_Layer", SceneManager.HidePrevLayerType.NONE, GAMEFRIENDLAYER_TYPE.REQUEST_HEART);
					created.OnActivatedFromBack = delegate {
						UpdateData();
					};
				});
				break;
			case GateOpenType.HEART_SEND:
				LineGameManager.instance.SwitchLineUserIfGuest(delegate {
					WindowBase created = SceneManager.instance.ShowLayer ("StageRankingLayer", SceneManager.HidePrevLayerType.NONE, worldInitializer, new List<string>(), StageRankingLayer.RankingType.Current);
					created.OnActivatedFromBack = delegate {
						UpdateData();
					};
				});
				break;
			case GateOpenType.INVITE:
				WindowBase friendLayer = SceneManager.instance.ShowLayer ("LineFriendLayer", SceneManager.HidePrevLayerType.NONE);
				friendLayer.OnActivatedFromBack = delegate {
					UpdateData();
				};
				break;
			}
		}

		/// <summary>
		/// After confirmation, a DIAMOND choice whose nonzero cost is higher than the user's
		/// diamonds leads to the diamond shop instead. Any other case sends OpenGate with the enum
		/// name, for example "COIN".
		/// </summary>
		void RequestOpenGate (string popupMsg)
		{
			SceneManager.instance.ShowPopup (PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, popupMsg, UIWidget.Pivot.Center, delegate {
				if (selectedOpenType == GateOpenType.DIAMOND && openCondDict.ContainsKey(GateOpenType.DIAMOND) && !(openCondDict[GateOpenType.DIAMOND] == 0) && openCondDict [GateOpenType.DIAMOND] > LineGameManager.instance.GetUser().totalDiamond) {
					string popupDiamondMsg = string.Format (ScriptLocalization.Get ("Text.GateOpen.Diamond.Buy"), openCondDict [GateOpenType.DIAMOND]);
					SceneManager.instance.ShowPopup (PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, popupDiamondMsg, UIWidget.Pivot.Center, delegate () {
						SceneManager.instance.ShowLayer ("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.DIAMOND);
					});
				} else {
					Hashtable parameters = new Hashtable();
					parameters.Add("gateOpenType", selectedOpenType.ToString());

					ApiRequest.OpenGate(parameters).Call (delegate(Result result) {
						GateOpen(result.marketReviewEvent);
					}, delegate(ApiErrorType apiErrorType) {
					});
			}
			});
		}

		/// <summary>
		/// A market review event with a non-empty MARKET_LINK shows the review layer in place of
		/// this one. Otherwise the layer hides, the active world's opening plays, and SharedData is
		/// flagged so the next stage opens.
		/// </summary>
		void GateOpen (Zenletia.Model.Event marketReviewEvent)
		{
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("result_global_ranking");

			if (marketReviewEvent != null && marketReviewEvent.eventType == Zenletia.Model.EventType.MARKET_REVIEW && !string.IsNullOrEmpty(Constant.MARKET_LINK))
			{

				SceneManager.instance.ShowLayer ("MarketReview_Layer", SceneManager.HidePrevLayerType.ONE, worldInitializer);
			}
			else
			{
				SceneManager.instance.HideLayer ();
				worldInitializer.ShowWorldOpen (LineGameManager.instance.GetUser().activeWorld);
				AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage = true;
			}
		}

		/// <summary>
		/// Also hides the world-open popup, so closing leaves neither window on screen.
		/// </summary>
		void Close ()
		{
			SceneManager.instance.HideLayer ();
			worldInitializer.HideWorldOpenPopup ();
		}

		/// <summary>
		/// Unlike GameFriendLayer, there is no collider gate here, so the close button always
		/// works.
		/// </summary>
		public override bool Closeable { get { return true; } }
		public override void CloseByButton ()
		{
			Close ();
		}
	}
}
