/*
 * The pause window. Initialize optionally takes an Action for continuing, binds the sound-effect
 * and BGM toggles, reads their saved state and shows the window. Toggle changes are pushed to
 * SoundManager. GoWorld, Continue and Retry all hide the layer first and act in the hide callback.
 * In the "MoleGame" scene the retry button is hidden, and Continue runs the supplied Action
 * instead of resuming the board.
 */
using UnityEngine;
using System;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.Game
{
    public class PauseLayer : WindowBase
    {
        private UIToggle seStatus;
        private UIToggle bgmStatus;

        private bool onSE;
        private bool onBGM;

        Action continueAction;

        public override void Initialize(params object[] param)
        {
            if (param != null && param.Length > 0)
            {
                // The first parameter must be an Action or null; any other type throws
                // InvalidCastException.
                continueAction = (Action)param[0];
            }

            // Must run before GetInfo and Show, because ShowInfo writes to these toggles.
            SetRefObject();

            base.Initialize(param);

            GetInfo();
            Show();
        }

        void SetRefObject()
        {
            seStatus = transform.Find("anchor/se").GetComponent<UIToggle>();
            bgmStatus = transform.Find("anchor/bgm").GetComponent<UIToggle>();
        }

        void Show()
        {
            ShowInfo();
            Show(null, true);
        }

        void GetInfo()
        {
            // A missing or empty pref defaults to on. A stored value is read with bool.Parse,
            // which accepts "True" or "False" in any letter case and throws FormatException on
            // other text.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("soundEffectEnable")) == true)
            {
                onSE = true;
            }
            else
            {
                onSE = bool.Parse(PlayerPrefs.GetString("soundEffectEnable"));
            }

            if (string.IsNullOrEmpty(PlayerPrefs.GetString("bgmEnable")) == true)
            {
                onBGM = true;
            }
            else
            {
                onBGM = bool.Parse(PlayerPrefs.GetString("bgmEnable"));
            }
        }

        void ShowInfo()
        {
            // The change handlers are attached after the initial Set, so restoring the saved state
            // does not reach ToggleSE or ToggleBGM.
            seStatus.Set(onSE, true);
            EventDelegate.Add(seStatus.onChange, ToggleSE);

            bgmStatus.Set(onBGM, true);
            EventDelegate.Add(bgmStatus.onChange, ToggleBGM);

            if (Application.loadedLevelName == "MoleGame")
            {
                transform.Find("anchor/ButtonGrid/retry").gameObject.SetActive(false);
                // The grid is repositioned after the retry button is hidden, so the remaining
                // buttons are laid out again.
                transform.Find("anchor/ButtonGrid").GetComponent<UIGrid>().Reposition();
            }
        }

        void GoWorld()
        {
            Close(() => {

                // Returning from a bonus stage resets the current stage to the stage it was
                // entered from before the scene changes.
                if (AlwaysOnMonoBehaviour<SharedData>.instance.backToBonusStageEntryPoint)
                {
                    AlwaysOnMonoBehaviour<SharedData>.instance.stage = AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageEntryStageNum;
                }

                // Goes to "QuestWorld" when the current stage belongs to a quest world or when the
                // previous world scene was "QuestWorld"; otherwise it goes to "World".
                if (ZenleTiaUtils.IsQuestWorld() == true)
                {
					SceneManager.instance.GoToScene("QuestWorld", null);
                }
                else
                {
                    if(AlwaysOnMonoBehaviour<SharedData>.instance.beforeWorldSceneName == "QuestWorld")
                    {
						SceneManager.instance.GoToScene("QuestWorld", null);
                    }
                    else
                    {
						SceneManager.instance.GoToScene("World", null);
                    }
                }
            });
        }

        void Continue()
        {
            Close(() => {

                if (Application.loadedLevelName == "MoleGame")
                {
                    if (continueAction != null)
                    {
                        continueAction();
                    }
                }
                else
                {
                    // Resumes with GoodsType.NONE, unlike NoMatchLayer, which resumes with
                    // HAMMER_ITEM.
                    SingletonGameobject<BoardController>.instance.Resume(GoodsType.NONE);
                }
            });
        }

        public override bool Closeable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The close button behaves exactly like Continue, so closing resumes play instead of just
        /// dismissing the window.
        /// </summary>
        public override void CloseByButton()
        {
            Continue();
        }

		void Retry()
		{
			Close(() => {
				// Opens the stage info layer with HidePrevLayerType.ONE once this layer is hidden.
				SceneManager.instance.ShowLayer("StageInfo_Layer", SceneManager.HidePrevLayerType.ONE, null);
			});
		}

        void ToggleSE()
        {
            // The local flag and SoundManager are updated together from the toggle's current
            // value.
            onSE = seStatus.value;
            AlwaysOnMonoBehaviour<SoundManager>.instance.SfxOn = onSE;
        }

        void ToggleBGM()
        {
            onBGM = bgmStatus.value;
            AlwaysOnMonoBehaviour<SoundManager>.instance.BgmOn = onBGM;
        }

        /// <summary>
        /// Accepts null, in which case it only hides the layer.
        /// </summary>
        void Close(Action action)
        {
			SceneManager.instance.HideLayer(() => {
                if (action != null)
                {
                    action();
                }
			});
        }
    }
}
