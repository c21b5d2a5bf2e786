/*
 * Settings popup. GetRefObject attaches a ToggleWithCallbackButton to each settings row.
 * Initialize reads the current values (GetInfo), binds them to the toggles (ShowInfo), sends
 * showProfile to the server and shows the layer. Each Toggle* callback flips its cached bool,
 * applies it through the sound manager, the SDK or the server API, and then sets the button from
 * the result. Logout and quit clear the user and return to the Intro scene. The nested
 * ToggleWithCallbackButton routes UIButtonMessage clicks to the callback it was given.
 */
using UnityEngine;
using System;
using System.Collections;
using I2.Loc;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Common;

namespace Zenletia.World {
public class SettingLayer : WorldPopupLayer {
	
	/// <summary>
	/// Stays true until ShowInfo has bound every toggle, and ServerUpdate does nothing while it is
	/// set.
	/// </summary>
	bool initializing = true;

	UILabel kakaoMemberNo;
	GameObject couponButton;
	GameObject customerButton;
	UILabel versionText;
	bool soundEffectEnable;
	ToggleWithCallbackButton sfxToggleButton;
	bool bgmEnable;
	ToggleWithCallbackButton bgmToggleButton;
	bool lineMessageEnable;
	ToggleWithCallbackButton msgToggleButton;
	bool pushMessageEnable;
	ToggleWithCallbackButton pushToggleButton;
	bool pushEventMessageEnable;
	ToggleWithCallbackButton pushEventToggleButton;
	bool pushNightMessageEnable;
	ToggleWithCallbackButton pushNightToggleButton;
	bool nicknameEnable;
	ToggleWithCallbackButton nicknameToggleButton;
	
	protected override void GetRefObject()
	{
		base.GetRefObject();
		
		// 리스트 버튼들
		sfxToggleButton = transform.Find("anchor/Body/top/01_sfx").gameObject.AddComponent<ToggleWithCallbackButton>();
		// The added components have no On/Off references or click routing until ShowInfo calls
		// their Initialize.
		bgmToggleButton = transform.Find("anchor/Body/top/02_bgm").gameObject.AddComponent<ToggleWithCallbackButton>();
		nicknameToggleButton = transform.Find("anchor/Body/top/03_shownick").gameObject.AddComponent<ToggleWithCallbackButton>();
		pushToggleButton = transform.Find("anchor/Body/top/04_push").gameObject.AddComponent<ToggleWithCallbackButton>();
		pushEventToggleButton = transform.Find("anchor/Body/top/05_push_event").gameObject.AddComponent<ToggleWithCallbackButton>();
		pushNightToggleButton = transform.Find("anchor/Body/top/06_push_night").gameObject.AddComponent<ToggleWithCallbackButton>();
		msgToggleButton = transform.Find("anchor/Body/top/07_message").gameObject.AddComponent<ToggleWithCallbackButton>();

		versionText = transform.FindChild("anchor/Body/middle/version/label").GetComponent<UILabel>();
        kakaoMemberNo = transform.FindChild("anchor/Body/middle/kakaoMemberId/label").GetComponent<UILabel>();
        couponButton = transform.FindChild("anchor/Body/middle/buttons/coupon").gameObject;
        customerButton = transform.FindChild("anchor/Body/middle/buttons/customer").gameObject;
	}
	
	public override void Initialize (params object[] param)
	{
		base.Initialize (param);
		
		// GetInfo must run before ShowInfo, because ShowInfo passes the fields it fills as each
		// toggle's starting state.
		GetInfo();
		
		// 화면에 설정값 반영
		versionText.text = Constant.appVersion;

		// Guests see a fixed label instead of the SDK user id.
		if(LineGameManager.instance.GetIsGuest())
        {
            kakaoMemberNo.text = "게스트유저";
        }
        else
        {
			kakaoMemberNo.text = SdkManager.instance.GetUserID( SdkManager.UserIdType.KAKAO_GAME_ID );
        }
		
		// ShowInfo clears initializing, so the ServerUpdate call that follows does send
		// showProfile to the server.
		ShowInfo();
		
		// 서버쪽 설정정보 업데이트
		ServerUpdate();
		
		Show();
	}
	
	private void GetInfo()
	{
		// The message toggle shows "on" when the SDK reports messages as not blocked.
		lineMessageEnable = !SdkManager.instance.IsMessageBlocked();
		
		pushMessageEnable = SdkManager.instance.IsPushEnable( SdkManager.PushType.LOCAL );
		pushEventMessageEnable = SdkManager.instance.IsPushEnable( SdkManager.PushType.EVENT );
		pushNightMessageEnable = SdkManager.instance.IsPushEnable (SdkManager.PushType.NIGHT);
		
		nicknameEnable = LineGameManager.instance.GetUser().showProfile;
		// The sound settings are stored as strings and read with bool.Parse. A missing key
		// defaults to "True", so sound starts enabled. A stored string other than True/False (any
		// case) makes bool.Parse throw a FormatException.
		soundEffectEnable = bool.Parse(PlayerPrefs.GetString("soundEffectEnable", "True"));
		bgmEnable = bool.Parse(PlayerPrefs.GetString("bgmEnable", "True"));
	}
	
	private void ShowInfo()
	{
		sfxToggleButton.Initialize(soundEffectEnable, ToggleSoundEffect);
		bgmToggleButton.Initialize(bgmEnable, ToggleBgm);
		msgToggleButton.Initialize(lineMessageEnable, ToggleLineMessage);
		pushToggleButton.Initialize(pushMessageEnable, TogglePushMessage);
		pushEventToggleButton.Initialize(pushEventMessageEnable, TogglePushEventMessage);
		pushNightToggleButton.Initialize(pushNightMessageEnable, TogglePushNightMessage);
		nicknameToggleButton.Initialize(nicknameEnable, ToggleNickname);
		
		initializing = false;

        // The coupon button is hidden on iPhone, while the app is in review, or for guests. The
        // customer button is hidden only in the last two cases.
        couponButton.SetActive(Application.platform != RuntimePlatform.IPhonePlayer && 
                               !SharedData.instance.appInReview &&
                               !LineGameManager.instance.GetIsGuest() );
        customerButton.SetActive(!SharedData.instance.appInReview && !LineGameManager.instance.GetIsGuest());
	}
	
	#region [ 각종 클릭 함수 ]

	void ShowTutorial()
	{
		// 튜토리얼 메뉴로 넘기기
		SceneManager.instance.ShowLayer("TutorialSelectionLayer", SceneManager.HidePrevLayerType.NONE);
	}
	
	void ShowNotice()
	{
		// Line의 Notice화면을 표시하기 위함
		SdkManager.instance.OpenNotice(null);
	}
	
	void ShowEventNoticeBanner()
    {
        // The notice lists are stored in SharedData before the layer opens, presumably so the
        // layer can read them. The error handler is empty, so on failure nothing is shown.
        ApiRequest.NoticeList().Call(result =>
        {
            SharedData.instance.bannerNotices = result.bannerNotice;
            SharedData.instance.fullNotices = result.fullNotice;
            SharedData.instance.fullNoticeUrl = result.fullNoticeUrl;
            SceneManager.instance.ShowLayer("EventNoticeFullLayer", SceneManager.HidePrevLayerType.NONE, true);
        },
        apiErrorType =>
		{
		});
    }
	
	/// <summary>
	/// All toggle handlers use the same guard. After each SetState, the cached bool and the button
	/// agree. The handler flips the bool before the button is updated, so a second click while an
	/// SDK or server call is pending finds them different and is ignored. Example: bgm true, button
	/// true → flip to false, then SetState(false).
	/// </summary>
	void ToggleSoundEffect(ToggleWithCallbackButton button)
	{
		// 버튼에서 버그가 발생하여 현재 값과 비교 후 중복일 경우 리턴
		if ( soundEffectEnable != button.GetCurrentState() )
			return;
		
		soundEffectEnable = !soundEffectEnable;
		// Applies the new value to the sound manager directly; no stored key is written in the
		// code shown.
		AlwaysOnMonoBehaviour<SoundManager>.instance.SfxOn = soundEffectEnable;
		
		// 클릭 버튼 스프라이트도 반대로 가도록
		button.SetState( soundEffectEnable );
	}
	
	void ToggleBgm(ToggleWithCallbackButton button)
	{
		// 버튼에서 버그가 발생하여 현재 값과 비교 후 중복일 경우 리턴
		if ( bgmEnable != button.GetCurrentState() )
			return;
		
		bgmEnable = !bgmEnable;
		AlwaysOnMonoBehaviour<SoundManager>.instance.BgmOn = bgmEnable;
		
		// 클릭 버튼 스프라이트도 반대로 가도록
		button.SetState( bgmEnable );
	}
	
	void ToggleLineMessage(ToggleWithCallbackButton button)
	{
		// 버튼에서 버그가 발생하여 현재 값과 비교 후 중복일 경우 리턴
		if ( lineMessageEnable != button.GetCurrentState() )
			return;
		
		// The flip is provisional. The SDK callback replaces it with the real blocked state, so a
		// refused change reverts both the field and the button.
		lineMessageEnable = !lineMessageEnable;

		SdkManager.instance.SetBlockMessage( !lineMessageEnable, blocked =>
		{
			lineMessageEnable = !blocked;;
		
			 // 클릭 버튼 스프라이트도 반대로 가도록
			button.SetState( lineMessageEnable );
		} );
	}
	
	void TogglePushMessage(ToggleWithCallbackButton button)
	{
		// 버튼에서 버그가 발생하여 현재 값과 비교 후 중복일 경우 리턴
		if ( pushMessageEnable != button.GetCurrentState() )
			return;
		
		pushMessageEnable = !pushMessageEnable;
		// The SDK callback reports the resulting push state, and both the field and the button
		// take that value rather than the requested one.
		SdkManager.instance.SetPushEnable( SdkManager.PushType.LOCAL, pushMessageEnable, enable =>
		{
			pushMessageEnable = enable;
		
		   	 // 클릭 버튼 스프라이트도 반대로 가도록
			button.SetState( pushMessageEnable );

			// Turning local pushes off also clears any already registered local pushes.
			if( !pushMessageEnable )
			{
				LocalPushManager.ClearRegistedPush();
			}
		});
	}
	
	void TogglePushEventMessage(ToggleWithCallbackButton button)
	{
		// 버튼에서 버그가 발생하여 현재 값과 비교 후 중복일 경우 리턴
		if ( pushEventMessageEnable != button.GetCurrentState() )
			return;
		pushEventMessageEnable = !pushEventMessageEnable;

		// Same pattern as the local push toggle, for event pushes.
		SdkManager.instance.SetPushEnable( SdkManager.PushType.EVENT, pushEventMessageEnable, enable => 
		{
			pushEventMessageEnable = enable;
		
			 // 클릭 버튼 스프라이트도 반대로 가도록
			button.SetState( pushEventMessageEnable );
		});
	}
	
	void TogglePushNightMessage(ToggleWithCallbackButton button)
	{
		// 버튼에서 버그가 발생하여 현재 값과 비교 후 중복일 경우 리턴
		if ( pushNightMessageEnable != button.GetCurrentState() )
			return;
		
		pushNightMessageEnable = !pushNightMessageEnable;

		// Same pattern for night pushes.
		SdkManager.instance.SetPushEnable( SdkManager.PushType.NIGHT, pushNightMessageEnable, enable => 
		{
			pushNightMessageEnable = enable;
		
			 // 클릭 버튼 스프라이트도 반대로 가도록
			button.SetState( pushNightMessageEnable );
		});
	}

	void ToggleNickname(ToggleWithCallbackButton button)
	{
		// 버튼에서 버그가 발생하여 현재 값과 비교 후 중복일 경우 리턴
		if ( nicknameEnable != button.GetCurrentState() )
			return;
		
		nicknameEnable = !nicknameEnable;
		
		#region [ 서버에 설정값 반영하기 ]
		Hashtable config = new Hashtable();
		config.Add("showProfile", nicknameEnable);
		// The button changes only after the server answers. On failure the flip is undone, so the
		// button keeps its old state.
		ApiRequest.SaveConfig(config).Call(
			obj =>
			{
				// 클릭 버튼 스프라이트도 반대로 가도록
				button.SetState( nicknameEnable );
			},
			obj =>
			{
				nicknameEnable = !nicknameEnable;
				
				// 클릭 버튼 스프라이트도 반대로 가도록
				button.SetState( nicknameEnable );
			}
		);
		#endregion
	}
	
	// 서버에 일괄 업데이트
	void ServerUpdate()
	{
		// Skips the save while the toggles are still being bound.
		if ( initializing )
			return;
		
		#region [ 서버에 설정값 반영하기 ]
		Hashtable config = new Hashtable();
		config.Add("showProfile", nicknameEnable);
		ApiRequest.SaveConfig(config).Call();
		#endregion
	}
	
	void Close()
	{
		base.Close();
	}

	public override bool Closeable
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// The close button goes through Close, which calls the base Close.
	/// </summary>
	public override void CloseByButton()
	{
		Close();
	}
	
	/// <summary>
	/// The confirm text warns guests that logging out deletes all of their data.
	/// </summary>
	void OnClickLogout()
	{
		SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE
		                                , LineGameManager.instance.GetIsGuest() ? "게스트 계정을 로그아웃할 경우 결제 및 게임 등의 전체 정보가 삭제됩니다. 로그아웃을 하시겠습니까?" : "로그아웃하시겠습니까?"
		                                , UIWidget.Pivot.Center
		                                , () =>
		                                {
			if(LineGameManager.instance.GetIsGuest())
			{
				// Guests have no SDK session. Deleting the stored guest key and saving is the
				// whole logout before the user is cleared and SharedData is destroyed.
				PlayerPrefs.DeleteKey("ZENLETIA_KAKAO_GUEST");
				PlayerPrefs.Save();
				
                LineGameManager.instance.ClearUser();
				
				UnityEngine.Object.Destroy(AlwaysOnMonoBehaviour<SharedData>.instance);
				SceneManager.instance.GoToScene("Intro");
			}
			else
			{
				// Success and failure run the same cleanup, so the player reaches Intro even when
				// the SDK logout fails.
				SdkManager.instance.Logout( ()=> 
				{
		            LineGameManager.instance.ClearUser();
			
					UnityEngine.Object.Destroy(AlwaysOnMonoBehaviour<SharedData>.instance);
		            SceneManager.instance.GoToScene("Intro");
				}
				, ( string status, string msg ) =>
				{
					 LineGameManager.instance.ClearUser();
			
					UnityEngine.Object.Destroy(AlwaysOnMonoBehaviour<SharedData>.instance);
		            SceneManager.instance.GoToScene("Intro");
				});
			}
		                                }
		                                , () =>
		                                {
			                                // Empty
		                                });
	}


	void OnClickQuit()
	{
		// Guests cannot unregister; they only get a message pointing them to logout.
		if( LineGameManager.instance.GetIsGuest() )
		{
			SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE
				, "게스트는 탈퇴할 수 없습니다.\n로그아웃 하시면 정보가 사라집니다.");
		}
		else
		{
	
			var popup = SceneManager.instance.ShowPopup(
				PopupLayer.PopupType.CONFIRM
                , SceneManager.HidePrevLayerType.NONE
                , ScriptLocalization.Get( "Text.Question.Unregist")
				, UIWidget.Pivot.Center
				, () =>
				{
					// The server Quit call runs only after the SDK unregister succeeds. The user
					// is cleared and Intro loads whether Quit succeeds or fails. The SDK failure
					// handler is empty, so the popup closes and nothing else happens.
					SdkManager.instance.Unregist(()=>
                    {
                        ApiRequest.Quit().Call( result =>
                        {
                            LineGameManager.instance.ClearUser();
                            
                            SceneManager.instance.GoToScene("Intro");
                        },
                        apiErrorType =>
						{
							LineGameManager.instance.ClearUser();
							
							SceneManager.instance.GoToScene("Intro");
						});
                    },
                    (status, msg) =>
					{
					});
				}
				, ()=>
				{
					// empty
				});
			
			// ShowPopup's return value is cast to PopupLayer to turn on the warning tag for this
			// confirm.
			var dialog = popup as PopupLayer;
			dialog.SetWarningTag(true);
		}
	}
	
	void ShowCustomerCenter()
	{
		SdkManager.instance.OpenCustomerCenter();
	}
	
	void ShowCoupon()
	{
		SdkManager.instance.OpenCoupon();
	}
	
	#endregion
	
	// on/off 토글되는 버튼에 대한 공용 컴포넌트
	protected internal class ToggleWithCallbackButton : MonoBehaviour
	{
		private bool enableState;
		/// <summary>
		/// Either child may be missing, in which case it stays null and SetState skips it.
		/// </summary>
		private GameObject onObject;
		private GameObject offObject;
		private Action<ToggleWithCallbackButton> toggleCallback;
		private UIButtonMessage buttonComponent;

		/// <summary>
		/// Finds the optional On/Off children and reuses or adds a UIButtonMessage. The message
		/// points at this object's OnToggleButton, so clicks reach the callback. SetState does not
		/// call the callback, so setting the start state before storing the callback fires nothing.
		/// </summary>
		public void Initialize(bool initValue, Action<ToggleWithCallbackButton> callback)
		{
			onObject = transform.Find("On") != null ? transform.Find("On").gameObject : null;
			offObject = transform.Find("Off") != null ? transform.Find("Off").gameObject : null;

			buttonComponent = GetComponent<UIButtonMessage>();
			if (buttonComponent == null)
			{
				buttonComponent = gameObject.AddComponent<UIButtonMessage>();
			}
			buttonComponent.target = gameObject;
			buttonComponent.functionName = "OnToggleButton";
			
			// Callback 초기기화
			SetState(initValue);
			toggleCallback = callback;
		}
		
		/// <summary>
		/// Only updates the stored state and which child is visible; it never invokes the callback.
		/// </summary>
		public void SetState(bool val)
		{
			enableState = val;
			if(onObject != null)
				onObject.SetActive(enableState);

			if(offObject != null)
				offObject.SetActive(!enableState);
		}

		// 오브젝트에 매핑된 스크립트에 이 함수를 명시하여 콜백함수를 강제로 호출하도록 한다.
		public void OnToggleButton()
		{
			// Before Initialize there is no callback, so a click does nothing.
			if (toggleCallback != null)
			{
				toggleCallback(this);
			}
		}
		
		/// <summary>
		/// Returns the state last passed to SetState; the setting handlers compare it with their
		/// cached bools.
		/// </summary>
		public bool GetCurrentState()
		{
			return enableState;
		}
	}
}
}
