/*
 * Runs a scripted gate tutorial as a step machine. Start loads nine localized lines, finds the dim
 * panel and the gate layer by scene path, and starts the first step. Each call to NextStep plays
 * the step for the current stepIndex and then advances stepIndex. A step moves the master
 * character with tweens, shows the speech box with that step's text and toggles the numbered step
 * overlays. At the last scripted step the gate layer's next-world button is pointed at NextStep,
 * so pressing it runs the final step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;

namespace Zenletia.World
{
    /// <summary>
    /// 문 튜토리얼 Class.
    /// </summary>
    public class GateTutorial : MonoBehaviour
    {
        public GameObject master;
        public GameObject desc;
        public UILabel text;
        public GameObject touch;
        public GameObject dim;
        public GameObject step;
        public GameObject body;

        public GameObject requestBtn;
        public GameObject openBtn;

        public GateLayer gateLayer;

        public GameObject[] check;
        public GameObject[] close;
        public GameObject[] open;

        /// <summary>
        /// Index of the step that the next NextStep call plays. It starts at 0 and goes up by one
        /// at the end of each call, after that step's waits, so each call plays the step after the
        /// previous one.
        /// </summary>
        private int stepIndex = 0;

        /// <summary>
        /// Local positions for the master tween. Step 0 moves it from entry 0 to 1, step 3 from 1
        /// to 2, step 7 plays that tween back toward 1, and step 8 returns it from 1 to 0.
        /// </summary>
        private Vector3[] masterPosition = new Vector3[] {
            new Vector3(-600.0f, -100.0f, 0.0f),
            new Vector3(-100.0f, -100.0f, 0.0f),
            new Vector3(-250.0f, 300.0f, 0.0f)
        };

        /// <summary>
        /// Speech box positions: entry 0 is used in steps 0 and 7, and entry 1 in step 3 while the
        /// master is raised.
        /// </summary>
        private Vector3[] descPosition = new Vector3[] {
			new Vector3(0.0f, 150.0f, 0.0f),
			new Vector3(80.0f, 370.0f, 0.0f)
		};

        private string[] tutorialText;

        // Use this for initialization
        void Start()
        {
            // Nine localized lines, one for each step from 0 to 8; each of those steps shows the
            // entry at its own stepIndex, while step 9 shows no text.
            tutorialText = new string[] {
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.1"),
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.2"),
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.3"),
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.4"),
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.5"),
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.6"),
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.7"),
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.8"),
                I2.Loc.ScriptLocalization.Get("Text.Tutorial.Gate.9")
            };

            // Both lookups replace any inspector value and depend on these exact hierarchy paths
            // under UI Root.
            dim = GameObject.Find("UI Root/Dim").gameObject;
            gateLayer = GameObject.Find("UI Root/Layers/GateOpenLayer").GetComponent<GateLayer>();

            // Plays step 0 at once; every later step needs another call to NextStep.
            StartCoroutine(NextStep());
        }

        /// <summary>
        /// Plays the one step selected by stepIndex, pausing between visual changes with
        /// WaitForSeconds, then increments stepIndex and waits another half second before ending.
        /// Steps 1, 2, 4 and 5 only swap the text, and stepIndex values above 9 reach the default
        /// case and change nothing but the index.
        /// </summary>
        IEnumerator NextStep()
        {
            switch (stepIndex)
            {
                case 0:
                    // Input is blocked for the first two seconds of step 0 and restored before the
                    // dim panel and the master are shown.
                    SceneManager.instance.DisableTouchScreen();

                    yield return new WaitForSeconds(2.0f);

                    SceneManager.instance.EnableTouchScreen();

                    // The dim panel's depth sets where it sorts among NGUI panels; step 8 lowers
                    // it to 74 before the gate checks play.
                    dim.GetComponent<UIPanel>().depth = 76;
                    yield return new WaitForSeconds(1.0f);

                    master.SetActive(true);
                    master.GetComponent<TweenPosition>().from = masterPosition[0];
                    master.GetComponent<TweenPosition>().to = masterPosition[1];
                    master.GetComponent<TweenPosition>().PlayForward();

                    yield return new WaitForSeconds(1.0f);

                    desc.SetActive(true);
                    text.text = tutorialText[stepIndex];
                    desc.transform.localPosition = descPosition[0];

					// The touch object appears once the text is in place; steps 3 and 7 likewise
					// hide it while the master moves and show it again afterwards.
					touch.SetActive(true);
                    break;
                case 1:
                    text.text = tutorialText[stepIndex];
                    break;
                case 2:
                    text.text = tutorialText[stepIndex];
                    break;
				case 3:
					desc.SetActive(false);
					touch.SetActive(false);

                    // Overlay children under step are named by step number; this shows the one
                    // named 3, which step 6 hides again.
                    step.transform.FindChild(stepIndex.ToString()).gameObject.SetActive(true);

                    // The tween is reset before its endpoints change, so PlayForward starts from
                    // the new from value instead of staying at the end of step 0's run.
                    master.GetComponent<TweenPosition>().ResetToBeginning();
                    master.GetComponent<TweenPosition>().from = masterPosition[1];
                    master.GetComponent<TweenPosition>().to = masterPosition[2];

                    master.GetComponent<TweenPosition>().PlayForward();
                    // The scale tween plays together with the move, and step 7 reverses both
                    // together.
                    master.GetComponent<TweenScale>().PlayForward();

                    yield return new WaitForSeconds(1.0f);

					desc.SetActive(true);
					text.text = tutorialText[stepIndex];
					desc.transform.localPosition = descPosition[1];

					touch.SetActive(true);

					break;
				case 4:
					text.text = tutorialText[stepIndex];
					break;
				case 5:
					text.text = tutorialText[stepIndex];
					break;
				case 6:
                    // Swaps overlay 3 for overlay 6, which step 7 then hides.
                    step.transform.FindChild("3").gameObject.SetActive(false);
                    step.transform.FindChild(stepIndex.ToString()).gameObject.SetActive(true);
					text.text = tutorialText[stepIndex];
					break;
				case 7:
                    desc.SetActive(false);
                    touch.SetActive(false);

                    // 방금 연 다이아몬드 문 비활성화
                    step.transform.FindChild("6").gameObject.SetActive(false);

                    // 마스터 내리기
                    master.GetComponent<TweenPosition>().PlayReverse();
                    master.GetComponent<TweenScale>().PlayReverse();

                    yield return new WaitForSeconds(1.0f);

                    desc.SetActive(true);
                    text.text = tutorialText[stepIndex];
                    desc.transform.localPosition = descPosition[0];

                    touch.SetActive(true);
					break;
                case 8:
                    touch.SetActive(false);

					// Switches the master sprite to another frame and shows the last line for one
					// second before the speech box is hidden.
					master.GetComponent<UISprite>().spriteName = "gate_ch_02";
					text.text = tutorialText[stepIndex];

					yield return new WaitForSeconds(1.0f);

					desc.SetActive(false);

                    // A temporary TweenPosition on the gate layer ping-pongs between x -15 and 15
                    // every 0.02 seconds, about 50 swings over the one-second wait, which makes
                    // the layer shake.
                    TweenPosition tp = gateLayer.gameObject.AddComponent<TweenPosition>();
                    tp.from = new Vector3(-15, 0, 0);
                    tp.to = new Vector3(15, 0, 0);
                    tp.duration = 0.02f;
                    tp.style = UITweener.Style.PingPong;

                    tp.PlayForward();

                    yield return new WaitForSeconds(1.0f);

                    // The tween is removed and the layer is put back at the origin, because the
                    // ping-pong can stop anywhere between -15 and 15.
                    Destroy(tp);

                    gateLayer.transform.localPosition = Vector3.zero;

					step.transform.FindChild(stepIndex.ToString()).gameObject.SetActive(true);

                    dim.GetComponent<UIPanel>().depth = 74;
                    master.GetComponent<TweenPosition>().from = masterPosition[1];
                    master.GetComponent<TweenPosition>().to = masterPosition[0];
                    master.GetComponent<TweenPosition>().PlayForward();

                    yield return new WaitForSeconds(0.5f);

                    // The three check marks start half a second apart. EventDelegate.Set replaces
                    // any earlier onFinished callbacks, so when check i finishes scaling, close i
                    // is hidden and open i is shown and scaled in.
                    check[0].SetActive(true);
					check[0].GetComponent<TweenScale>().PlayForward();
                    EventDelegate.Set(check[0].GetComponent<TweenScale>().onFinished, delegate() {
                        close[0].SetActive(false);
                        open[0].SetActive(true);
                        open[0].GetComponent<TweenScale>().PlayForward();
                    });

					yield return new WaitForSeconds(0.5f);

                    check[1].SetActive(true);
					check[1].GetComponent<TweenScale>().PlayForward();
					EventDelegate.Set(check[1].GetComponent<TweenScale>().onFinished, delegate () {
						close[1].SetActive(false);
						open[1].SetActive(true);
						open[1].GetComponent<TweenScale>().PlayForward();
					});

					yield return new WaitForSeconds(0.5f);

					check[2].SetActive(true);
					check[2].GetComponent<TweenScale>().PlayForward();
					EventDelegate.Set(check[2].GetComponent<TweenScale>().onFinished, delegate () {
						close[2].SetActive(false);
						open[2].SetActive(true);
						open[2].GetComponent<TweenScale>().PlayForward();
					});

					yield return new WaitForSeconds(0.5f);

                    // 다음 월드 버튼 활성화
                    gateLayer.ShowNextButton();
                    // Points the next-world button at NextStep on this object, so pressing it
                    // plays step 9.
                    gateLayer.nextWorldButton.GetComponent<UIButtonMessage>().target = gameObject;
                    gateLayer.nextWorldButton.GetComponent<UIButtonMessage>().functionName = "NextStep";
                    // Empties the close button's message name, which leaves it with nothing to
                    // send at this point.
                    gateLayer.closeBtn.GetComponent<UIButtonMessage>().functionName = string.Empty;

                    break;
                case 9:
                    // 다음 월드 버튼
                    gateLayer.NextWorld();
                    break;
                default:
                    break;
            }

            // Runs only after the step's waits have passed and its callbacks are set.
            stepIndex++;

            yield return new WaitForSeconds(0.5f);
        }
    }
}
