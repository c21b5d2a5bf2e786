/*
 * Loading indicator that survives scene loads. Each time it is enabled, it rewinds the leaf
 * tweens, resets MGRRadioButtons, and starts a bamboo frame flip and a dot animation, each
 * stepping every tenth of a second in an endless loop.
 */
using System.Collections;
using UnityEngine;

namespace Zenletia.Common
{
    public class Loading : MonoBehaviour
    {
        public GameObject bamboo;
        public GameObject leaf;
        public GameObject[] dot;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void OnEnable()
        {
            foreach (UITweener tweenner in leaf.GetComponentsInChildren<UITweener>())
            {
                tweenner.ResetToBeginning();
            }

            MGRRadioButtons.Reset();

            StartCoroutine(StartBambooAnim());
            StartCoroutine(StartDotAnim());
        }

        private IEnumerator StartBambooAnim()
        {
            int index = 0;
            while (true)
            {
                // Produces 1, 2, 1, 2 so the sprite flips between its two frames.
                index = index % 2 + 1;
                bamboo.GetComponent<UISprite>().spriteName = "ld_panda_0" + index;
                yield return new WaitForSeconds(0.1f);
            }
        }

        private IEnumerator StartDotAnim()
        {
            int index = 0;
            while (true)
            {
                // Cycles 1, 2, 3, 4: steps 1 to 3 show the first three dots one at a time, and
                // step 4 hides them all. The dot array needs at least three entries.
                index = index % 4 + 1;
                if (index == 4)
                {
                    for (int i = 0; i < dot.Length; i++)
                    {
                        dot[i].SetActive(false);
                    }
                }
                else
                {
                    dot[index - 1].SetActive(true);
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
