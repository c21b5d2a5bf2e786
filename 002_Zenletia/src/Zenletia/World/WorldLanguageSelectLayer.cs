/*
 * Lets the player pick the display language from Japanese, English and Chinese and stores the
 * choice in PlayerPrefs under "LANGUAGE". Initialize reads the stored value and highlights the
 * matching option, with English as the fallback. The Select methods record the new choice and call
 * the matching Active method, which only toggles the on and off objects and the three selection
 * flags. Ok saves and restarts from the Intro scene only when the choice differs from the stored
 * one; otherwise it just hides the layer.
 */
using Zenletia.Common;
using UnityEngine;

namespace Zenletia.World {
    public class WorldLanguageSelectLayer
         : Zenletia.Support.WindowBase {
        public GameObject japaneseActive;
        public GameObject japaneseDeActive;
        public GameObject englishActive;
        public GameObject englishDeActive;
        public GameObject chineseActive;
        public GameObject chineseDeActive;

        /// <summary>
        /// Exactly one flag is true after any Active call; Ok reads these flags, not
        /// modifyLanguageStr, to pick the value it saves.
        /// </summary>
        bool isJapaneseSelect = false;
        bool isEngllishSelect = false;
        bool isChineseSelect = false;

        string initLanguageStr;
        /// <summary>
        /// Stays null until a Select method runs, which is how Ok tells "nothing changed" apart
        /// from a real choice.
        /// </summary>
        string modifyLanguageStr;
        public override void Initialize(params object[] param)
        {
            base.Initialize(param);
            // Places the window at a fixed offset of 290 units up in its parent.
            gameObject.transform.localPosition = new Vector3(0f, 290f, 0f);

            // PlayerPrefs.GetString returns an empty string for a missing key, so a first run
            // falls into the English branch below.
            initLanguageStr = PlayerPrefs.GetString("LANGUAGE");

            if (initLanguageStr.Equals(SystemLanguage.Japanese.ToString()))
            {
                ActiveJapanese();   
            }
            else if (initLanguageStr.Equals(SystemLanguage.Chinese.ToString()))
            {
                ActiveChinese(); 
            }
            else
            {
                ActiveEnglish();  
            }

            Show(null, true);
        }

        /// <summary>
        /// Select methods set the pending choice; Active methods only update visuals and flags,
        /// which lets Initialize show the stored language without marking a change.
        /// </summary>
        private void SelectEnglish()
        {
            modifyLanguageStr = SystemLanguage.English.ToString();
            ActiveEnglish();
        }

        private void ActiveEnglish()
        {
            japaneseActive.SetActive(false);
            japaneseDeActive.SetActive(true);

            englishActive.SetActive(true);
            englishDeActive.SetActive(false);

            chineseActive.SetActive(false);
            chineseDeActive.SetActive(true);

            isJapaneseSelect = false;
            isEngllishSelect = true;
            isChineseSelect = false;
        }

        private void SelectJapanese()
        {
            modifyLanguageStr = SystemLanguage.Japanese.ToString();
            ActiveJapanese();
        }

        private void ActiveJapanese()
        {
            japaneseActive.SetActive(true);
            japaneseDeActive.SetActive(false);

            englishActive.SetActive(false);
            englishDeActive.SetActive(true);

            chineseActive.SetActive(false);
            chineseDeActive.SetActive(true);

            isJapaneseSelect = true;
            isEngllishSelect = false;
            isChineseSelect = false;
        }

        private void SelectChinese()
        {
            modifyLanguageStr = SystemLanguage.Chinese.ToString();
            ActiveChinese();
        }

        private void ActiveChinese()
        {
            japaneseActive.SetActive(false);
            japaneseDeActive.SetActive(true);

            englishActive.SetActive(false);
            englishDeActive.SetActive(true);

            chineseActive.SetActive(true);
            chineseDeActive.SetActive(false);

            isJapaneseSelect = false;
            isEngllishSelect = false;
            isChineseSelect = true;
        }

        private void Ok()
        { 
            // Example: stored "Japanese", the player taps English, so modifyLanguageStr is
            // "English", which differs, so English is saved and Intro is loaded. Tapping Japanese
            // again gives equal strings and only hides the layer.
            if (!string.IsNullOrEmpty(modifyLanguageStr) && !modifyLanguageStr.Equals(initLanguageStr))
            {
                if (isJapaneseSelect)
                {
                    PlayerPrefs.SetString("LANGUAGE", SystemLanguage.Japanese.ToString()); 
                }
                else if (isChineseSelect)
                {
                    PlayerPrefs.SetString("LANGUAGE", SystemLanguage.Chinese.ToString());
                }
                else
                {
                    PlayerPrefs.SetString("LANGUAGE", SystemLanguage.English.ToString());
                }

                // Saving before the scene change makes the new language persist before Intro
                // loads.
                PlayerPrefs.Save();
                // Going back to Intro reloads the game under the new language instead of updating
                // this screen in place.
                SceneManager.instance.GoToScene("Intro", null);
            }
            else
            {
                SceneManager.instance.HideLayer(null);
            }
        }

        private void Close()
        {
            SceneManager.instance.HideLayer(null);
        }
    }
}
