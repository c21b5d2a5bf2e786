/*
 * Shows the bonus stage entry window with the best score, a tutorial button and three demo mole
 * holes that keep popping moles. Initialize reads an optional cancel callback from the first
 * parameter, wires up the tutorial button and shows the window. OnEnable sets up the holes and
 * starts the MoleDemo coroutine, while Update advances each hole by the frame time. GoToBonusStage
 * plays a coin animation, then requests map data for stage 30001 and starts the game scene. The
 * close button first opens a cancel popup; a second press calls the dismiss API once and closes.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;


namespace Zenletia.World
{
	public class MoleGameInfoLayer : WindowBase
	{
		private System.Action cancelAction = null;
		private bool isGoBonusStageButtonStatus = false;
		private bool invoked = false;

		private int stageNum = -1;

		private List<MoleHole> moles = new List<MoleHole>();

		public override void Initialize (params object[] param)
		{
			base.Initialize (param);

			// The first parameter must be a System.Action, or the cast throws.
			if (param != null && param.Length > 0) {
				cancelAction = (System.Action)param[0];
			}
			
			EventDelegate.Set (transform.Find ("TutorialButton").GetComponent<UIButton> ().onClick, delegate() {
				SimpleTutorialLayer.ShowTutorial(true, TutorialType.BONUS_STAGE);
			});

			transform.Find ("Top/BestScoreLabel").GetComponent<UILabel> ().text = SharedData.instance.bonusStageTopScore.ToString("N0");

			Show ();
		}

		private void OnEnable ()
		{
			InitializeMoleHole ();
		}

		private void InitializeMoleHole()
		{
			// The count check stops the holes from being added again each time the window is
			// enabled.
			if (moles.Count != 3) 
			{
				moles.Add(transform.Find("Body/MoleHole1").GetComponent<MoleHole>());
				moles[0].Init(0, 0, new Vector3(-110, 150, 0), true);
				
				moles.Add(transform.Find("Body/MoleHole2").GetComponent<MoleHole>());
				moles[1].Init(0, 0, new Vector3(0, 150, 0), true);
				
				moles.Add(transform.Find("Body/MoleHole3").GetComponent<MoleHole>());
				moles[2].Init(0, 0, new Vector3(110, 150, 0), true);

			}

			// Runs on every enable; Unity stops coroutines when the object is deactivated.
			StartCoroutine("MoleDemo");
		}

		private IEnumerator MoleDemo()
		{
			while (true)
			{
				for (int i = 0; i < moles.Count; i++)
				{
					if (moles[i].currentState == MoleHoleStateType.EMPTY)
					{
						// Each second, every empty hole gets a mole, with a 20% chance of the
						// special kind.
						moles[i].GenerateMole(Random.Range(0.0f, 1.0f) < 0.2f);
					}
				}

				yield return new WaitForSeconds(1.0f);
			}
		}

		private void Show()
		{
			Show (null, true);
		}

		void Update () 
		{	
			for (int i = 0; i < moles.Count; i++)
			{
				moles[i].MoleUpdate(Time.deltaTime);
			}
		}

		/// <summary>
		/// 보너스 스테이지 들어가기 버튼 눌렀을 때 동작
		/// </summary>
		private void GoToBonusStage()
		{
			// The flag makes later presses do nothing, so the animation handlers are registered
			// once.
			if (isGoBonusStageButtonStatus == false)
			{
				SharedData.instance.backToBonusStageEntryPoint = true;
				isGoBonusStageButtonStatus = true;
				transform.Find ("CancelPopup").gameObject.SetActive (false);

				var togarefUGUI = transform.Find ("Body/CoinSpine").GetComponent<Spine.Unity.SkeletonAnimation> ();
				togarefUGUI.gameObject.SetActive (true);

				// The particle and sound play on the animation event named particle_star.
				togarefUGUI.state.Event += delegate(Spine.AnimationState state, int trackIndex, Spine.Event e) {
					if (e.Data.name == "particle_star")
					{
						transform.Find("Body/CoinInsertParticle").GetComponent<ParticleSystem>().Play();
						SoundManager.instance.PlaySound("se_special_chance");
					}
				};
				
				// When the coin animation ends, it sets the stage, requests its map, and only with
				// map data starts the game and changes scene. Without map data it shows a popup,
				// and closing that dismisses the bonus stage.
				togarefUGUI.state.End += delegate(Spine.AnimationState state, int trackIndex) {
					SharedData.instance.stage = 30001;
					
					Hashtable map = new Hashtable ();
					map.Add("stageNum", SharedData.instance.stage);
					
					ApiRequest.Map(map).Call(resultMap =>{
						if (resultMap.playMap != null) {
							MapData.instance.LoadMapData(resultMap.playMap);
							
							Hashtable startparams = new Hashtable ();
							startparams.Add("stageNum", SharedData.instance.stage);
							
							ApiRequest.StartGame(startparams).Call(result => {
								SceneManager.instance.GoToScene ("MoleGame");
							});
						}
						else {
							SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "NO STAGE DATA!", UIWidget.Pivot.Center, () =>{
								CallDissMissApi();
							});
						}
					});

				};
			}
		}

		/// <summary>
		/// 보너스 스테이지 시작한 후에 취소 버튼을 눌렀을 때 동작
		/// </summary>
		private void CancelBonusStage()
		{
            // Moves the dim background under the cancel popup so it shows with it.
            transform.Find ("DimBgSprite").parent = transform.Find ("CancelPopup");
			transform.Find ("CancelPopup").gameObject.SetActive (true);
		}

		private void OnRetire()
		{
			// The invoked flag makes the dismiss API run at most once.
			if (invoked)
				return;

			invoked = true;

            CallDissMissApi();
        }

		public override bool Closeable {
			get {
				return true;
			}
		}

		public override void CloseByButton ()
		{
			// The first close press opens the cancel popup; a press while it is showing retires.
			if (transform.Find ("CancelPopup").gameObject.activeInHierarchy) {
				OnRetire ();
			} else {
				CancelBonusStage ();
			}
		}

        private void CallDissMissApi() {
            // On success it closes and runs the cancel callback. On an API error it only closes.
            ApiRequest.DissmissBonusStage().Call(result => {
                Close();
                if (cancelAction != null) {
                    cancelAction();
                }
            }, apiErrorType => {
                Close();
            });
        }

        private void Close()
        {
            SceneManager.instance.HideLayer(() => { });
        }
    }
}
