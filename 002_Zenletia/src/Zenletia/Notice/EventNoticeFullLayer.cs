/*
 * Shows full-screen event notices one at a time. The entries come from the shared fullNotices list
 * (image names) and the fullNoticeUrl list kept beside it, whose entries pair with fullNotices by
 * index. Unless showAll is set, notices the player marked "don't show" are removed first. The head
 * notice's image then comes from the shared noticeImage cache or is downloaded and cached. Each
 * close drops the head of both lists and shows the next notice, and the layer itself closes after
 * the last one.
 */
using Zentazo;
using Zenletia.Support;
using Zenletia.World;
using I2.Loc;
using UnityEngine;
using Valrinor.Audio;

namespace Zenletia.Notice
{
    public class EventNoticeFullLayer : WorldPopupLayer
    {
        /// <summary>
        /// Show closes a notice normally; DontShow also marks it so later filtering drops it.
        /// </summary>
        public enum CloseType
        {
            Show,
            DontShow
        }

        private UITexture noticeTexture;
        private GameObject emptyObject;
        private GameObject loading;
        private GameObject checkOn;

        /// <summary>
        /// When true, nothing is filtered and the "don't show" checkbox is hidden.
        /// </summary>
        private bool showAll;

        /// <summary>
        /// Link opened by tapping the image; taken from fullNoticeUrl[0] alongside the head notice.
        /// </summary>
        private string currentNoticeUrl;

        /// <summary>
        /// The flag is read only when the arguments are exactly one bool; otherwise showAll stays
        /// false.
        /// </summary>
        public override void Initialize(params object[] param)
        {
            if (param != null && param.Length == 1 && param[0] is bool)
                showAll = (bool) param[0];

            base.Initialize(param);

            Show();
        }

        protected override void GetRefObject()
        {
            noticeTexture = transform.Find("NoticeTexture").GetComponent<UITexture>();
            loading = transform.Find("Loading").gameObject;
            checkOn = transform.Find("DontShow/DontShowCheckbox/CheckOn").gameObject;
            emptyObject = transform.Find("EmptyLabel").gameObject;
        }

        /// <summary>
        /// The checkbox visibility is set before the base show, and the notice list is loaded after
        /// it.
        /// </summary>
        private void Show()
        {
            transform.Find("DontShow").gameObject.SetActive(!showAll);

            base.Show();
            GetEventList();
        }

        private void GetEventList()
        {
            ArrangeEventNoticeFullSize();
            AttachEventNoticeFullSizeItem();
        }

        /// <summary>
        /// With no notices, only the empty label is shown; Attach then closes the layer. With
        /// showAll, the list is left untouched.
        /// </summary>
        private void ArrangeEventNoticeFullSize()
        {
            if(AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices != null && AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count > 0)
            {
                if (showAll)
                    return;

                for (int i = 0; i < AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count; i++)
                {
                    // URLs are later removed by the index of their blanked notice, so a notice
                    // with an empty URL keeps its slot and later pairs stay aligned.
                    if (ZenleTiaUtils.IsDontShowNotice(AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[i]))
                    {
                        AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[i] = string.Empty;

                        if (AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl != null && AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl.Count > i)
                            AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl[i] = string.Empty;
                    }
                }
                // Example: notices [a,b,c] and urls [u1,u2,u3] with b marked become [a,"",c] and
                // [u1,"",u3]. The backward loop removes URL index 1, giving [u1,u3], and RemoveAll
                // leaves [a,c]. Going backwards keeps the lower indices valid while removing.
                if(AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl != null)
                    for (int i = AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl.Count - 1; i >= 0; i--)
                        if (i < AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count && string.IsNullOrEmpty(AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[i]))
                            AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl.RemoveAt(i);

                // Also drops notices whose names were already empty; their URLs were removed by
                // the loop above.
                AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.RemoveAll(m => string.IsNullOrEmpty(m) == true);
            }
            else
                emptyObject.SetActive(true);
        }

        /// <summary>
        /// Shows the loading spinner until an image is ready; a cached texture shows at once,
        /// otherwise LoadWebImage fills it in asynchronously. With an empty list the layer closes.
        /// </summary>
        private void AttachEventNoticeFullSizeItem()
        {
            loading.SetActive(true);
            noticeTexture.gameObject.SetActive(false);

            if(AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices != null && AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count > 0)
            {
                if(AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage != null && AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.ContainsKey(AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[0]))
                {
                    noticeTexture.mainTexture = AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage[AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[0]];
                    loading.SetActive(false);
                    noticeTexture.gameObject.SetActive(true);
                }
                else
                    LoadWebImage(AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[0]);

                // Read only from index 0, so it stays right only while both lists lose their heads
                // together.
                currentNoticeUrl = (AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl != null && AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl.Count > 0) ? AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl[0] : null;
            }
            else
            {
                base.Close();
            }
        }

        /// <summary>
        /// The request address comes from ZenleTiaUtils.GetLocalizeTextureName(noticeName). A
        /// failed reply falls back to a default image from the "Notice" bundle, and no reply at all
        /// skips the notice.
        /// </summary>
        private void LoadWebImage(string noticeName)
        {
            new BestHTTP.HTTPRequest(new System.Uri(ZenleTiaUtils.GetLocalizeTextureName(noticeName)),
                                     BestHTTP.HTTPMethods.Get,
                                     false,
                                     false,
                                    (request, response) =>
                                     {
                                         Logger.LogWarning(string.Format("--- EventNoticeFullLayer LoadWebImage : {0}, {1}", noticeName, (response != null && response.Data != null ? response.Data.Length : 0)));

                                         if (response != null)
                                         {
                                             if (response.IsSuccess)
                                             {
                                                 // Created at size 0×0; LoadImage resizes it to the
                                                 // decoded image.
                                                 Texture2D downloadedTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                                                 downloadedTexture.LoadImage(response.Data);

                                                 loading.SetActive(false);

                                                 SetNoticeTexture(noticeName, downloadedTexture);
                                             }
                                             else
                                             {
                                                 // The fallback is cached under the notice's name, so
                                                 // this notice is not downloaded again while the
                                                 // cache entry exists.
                                                 Texture2D texture = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture2D>("Notice", ZenleTiaUtils.GetLocalizeTextureName("event_full_default"));

                                                 loading.SetActive(false);

                                                 SetNoticeTexture(noticeName, texture);
                                             }
                                         }
                                         else
                                         {
                                             // Skips only when this notice is still at the head,
                                             // so a reply arriving after the player moved on does
                                             // not remove a different notice.
                                             if (AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices == null || AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count == 0 || AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[0] != noticeName)
                                                 return;

                                             AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.RemoveAt(0);

                                             if (AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl != null && AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl.Count > 0)
                                                 AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl.RemoveAt(0);

                                             if (AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count > 0)
                                                 AttachEventNoticeFullSizeItem();
                                             else
                                                 base.Close();
                                         }
                                     }).Send();
        }

        /// <summary>
        /// Shows the texture and caches it by notice name; an existing cache entry is kept, not
        /// replaced.
        /// </summary>
        private void SetNoticeTexture(string noticeName, Texture2D texture)
        {
            noticeTexture.mainTexture = texture;
            noticeTexture.gameObject.SetActive(true);

            if (!AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.ContainsKey(noticeName))
                AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.Add(noticeName, texture);
        }

        public void OnClickDontShowCheckbox()
        {
            DontShowClose();
        }

        /// <summary>
        /// Does nothing when the head notice has no URL.
        /// </summary>
        private void OnClickImage()
        {
            if (!string.IsNullOrEmpty(currentNoticeUrl))
                Application.OpenURL(currentNoticeUrl);
        }

        /// <summary>
        /// With more than one notice, it pops the head of both lists and shows the next one. The
        /// last notice nulls both shared lists, so later openings find nothing, and then closes the
        /// layer.
        /// </summary>
        private void FullSizeClose(CloseType closeType)
        {
            if (AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices != null && AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count > 0)
            {
                if (closeType == CloseType.DontShow)
                    ZenleTiaUtils.SetDontShowNotice(AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[0]);

                if (AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count > 1)
                {
                    AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.RemoveAt(0);
                    if (AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl != null && AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl.Count > 0)
                        AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl.RemoveAt(0);

                    AttachEventNoticeFullSizeItem();
                }
                else
                {
                    AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices = null;
                    AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl = null;

                    base.Close();
                }
            }
            else
                base.Close();
        }

        /// <summary>
        /// Advances to the next notice rather than closing the layer outright; the layer closes
        /// only after the last notice.
        /// </summary>
        public void Close()
        {
            NormalClose();
        }

        private void NormalClose()
        {
            FullSizeClose(CloseType.Show);
        }

        private void DontShowClose()
        {
            FullSizeClose(CloseType.DontShow);
        }

        public override bool Closeable
        {
            get { return true; }
        }

        public override void CloseByButton()
        {
            Close();
        }
    }
}
