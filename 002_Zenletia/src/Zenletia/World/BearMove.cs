/*
 * Animates a UISprite by cycling its sprite name through eight frames, moving on when more than
 * 0.05 s has built up and wrapping back to the first frame.
 */
using UnityEngine;

namespace Zenletia.World
{
    public class BearMove : MonoBehaviour
    {
        private static string[] m_strSpriteNames = { "char_01", "char_02", "char_03", "char_04", "char_05", "char_06", "char_07", "char_08" };

        UISprite m_uiSprite;
        int m_iFrame;
        float m_fCurTime;

        void Start()
        {
            m_iFrame = 0;
            m_uiSprite = gameObject.GetComponent<UISprite>();
        }

        void Update()
        {
            // With no UISprite on the object, Update does nothing.
            if (m_uiSprite == null) return;

            m_fCurTime += Time.deltaTime;
            if (m_fCurTime > 0.05f)
            {
                m_iFrame++;
                // The timer resets to zero instead of subtracting 0.05, so at most one frame
                // advances per Update.
                m_fCurTime = 0.0f;
                if (m_iFrame >= m_strSpriteNames.Length)
                {
                    m_iFrame = 0;
                }
                m_uiSprite.spriteName = m_strSpriteNames[m_iFrame];
            }
        }
    }
}
