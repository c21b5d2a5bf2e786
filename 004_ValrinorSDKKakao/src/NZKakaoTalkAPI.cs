using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Valrinor.Base;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK.Kakao
{
    ///카카오톡 공유 기능을 제공하는 API
    public class NZKakaoTalkAPI
    {
        /// <summary>
        /// 키지 이미지 타입 (매거진)1
        /// </summary>
        public static readonly string ImageTypeMagazine1 = "MAGAZINE1";
        /// <summary>
        /// 키지 이미지 타입 (매거진)2
        /// </summary>
        public static readonly string ImageTypeMagazine2 = "MAGAZINE2";
        /// <summary>
        /// 키지 이미지 타입 (매거진)3
        /// </summary>
        public static readonly string ImageTypeMagazine3 = "MAGAZINE3";
        /// <summary>
        /// 키지 이미지 타입 (매거진)4
        /// </summary>
        public static readonly string ImageTypeMagazine4 = "MAGAZINE4";

        /// <summary>
        /// 카카오톡 피드 메시지를 전송. blocking 방식
        /// </summary>
        /// <param name="feedId">피드 ID</param>
        /// <param name="title">제목</param>
        /// <param name="description">설명</param>
        /// <param name="imageUrl">이미지 URL</param>
        /// <param name="execParams">실행 인자</param>
        /// <param name="webUrl">웹 URL</param>
        /// <param name="extras">추가 필드</param>
        /// <returns>result</returns>
        public static NZResult<string> PostFeed(string feedId, string title, string description, string imageUrl, Dictionary<string, string> execParams, string webUrl, Dictionary<string, string>extras)
        {
            using (new Logger())
            {
                // The subScheme string routes the request to the native handler; it must match the
                // name the native side registers.
                string subScheme = "Valrinor://KakaoTalkAPI.postFeed";
                // The payload is built lazily by the broker; null arguments are added as null
                // values rather than left out.
                Func<Dictionary<string, object>> fromData = () =>
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("feedId", feedId);
                    dic.Add("title", title);
                    dic.Add("description", description);
                    dic.Add("imageUrl", imageUrl);
                    dic.Add("execParams", execParams);
					dic.Add("webUrl", webUrl);
					dic.Add("extras", extras);
                    return dic;
                };
                // On success the response must hold "feedId", or the indexer throws
                // KeyNotFoundException; on failure the content is null.
                Func<int,string,Dictionary<string,object>,string> onResponse = (code, _description, contents) =>
                {
                    if (code == NZResult.NZResultCode.Success)
                    {
                        return (string)contents["feedId"];
                    }

                    return null;
                };

                // Acquire blocks the caller until the native side answers, so do not call this on
                // the main thread; use the callback overloads instead.
                return InterfaceBroker.Request(subScheme, fromData, onResponse).Acquire();
            }
        }


        /// <summary>
        /// 카카오톡 피드 메시지를 전송. async 방식
        /// </summary>
        /// <param name="feedId">피드 ID</param>
        /// <param name="title">제목</param>
        /// <param name="description">설명</param>
        /// <param name="imageUrl">이미지 URL</param>
        /// <param name="execParams">실행 인자</param>
        /// <param name="webUrl">웹 URL</param>
        /// <param name="extras">추가 필드</param>
        /// <param name="callback">콜백</param>
        public static void PostFeed(string feedId, string title, string description, string imageUrl, Dictionary<string, string> execParams, string webUrl, Dictionary<string, string>extras, Action<NZResult<string>> callback)
        {
            // Runs the blocking overload off the caller and hands the result to callback.
            Async.RunAsync(() =>
            {
                return PostFeed(feedId, title, description, imageUrl, execParams, webUrl, extras); 
            }, callback);
        }


        /// <summary>
        /// 카카오톡 피드 메시지를 전송. async 방식
        /// </summary>
        /// <param name="feedId">피드 ID</param>
        /// <param name="title">제목</param>
        /// <param name="description">설명</param>
        /// <param name="imageUrl">이미지 URL</param>
        /// <param name="execParams">실행 인자</param>
        /// <param name="webUrl">웹 URL</param>
        /// <param name="extras">추가 필드</param>
        /// <param name="callback">콜백</param>
        public static void PostFeed(string feedId, string title, string description, string imageUrl, Dictionary<string, string> execParams, string webUrl, Dictionary<string, string>extras, Action<NZResult, string>callback)
        {
            // Same as the other async overload, but the callback gets the result and its content
            // as two separate arguments.
            Async.RunAsync(delegate
            {
                return PostFeed(feedId, title, description, imageUrl, execParams, webUrl, extras);
            },callback);
        }
        /// <summary>
        /// 배지 정보를 업데이트하고 알림 센터에서 알림을 띄움 blocking 방식
        /// </summary>
        /// <param name="badgeId">배지 ID</param>
        /// <param name="title">제목</param>
        /// <param name="subTitle">부제목</param>
        /// <param name="badgeImages">이미지 URL</param>
        /// <param name="execParams">실행 인자</param>
        /// <param name="webUrl">웹 URL</param>
        /// <param name="extras">추가 필드</param>
        public static NZResult PostBadge(string badgeId, string title, string subTitle, Dictionary<string, string> badgeImages, Dictionary<string, string> execParams, string webUrl, Dictionary<string, string> extras)
        {
            using (new Logger())
            {
                string subScheme = "Valrinor://KakaoTalkAPI.postBadge";
                Func<Dictionary<string, object>> fromData=()=>
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("badgeId", badgeId);
                    dic.Add("title", title);
                    dic.Add("subTitle", subTitle);
                    dic.Add("badgeImages", badgeImages);
                    dic.Add("execParams", execParams);
					dic.Add("webUrl", webUrl);
					dic.Add("extras", extras);

                    return dic;
                };

                // No response mapper is passed because only the result code matters here.
                return InterfaceBroker.Request(subScheme, fromData).Acquire();
            }
        }

        /// <summary>
        /// 배지 정보를 업데이트하고 알림 센터에서 알림을 띄움 async 방식
        /// </summary>
        /// <param name="badgeId">배지 ID</param>
        /// <param name="title">제목</param>
        /// <param name="subTitle">부제목</param>
        /// <param name="badgeImages">이미지 URL</param>
        /// <param name="execParams">실행 인자</param>
        /// <param name="webUrl">웹 URL</param>
        /// <param name="extras">추가 필드</param>
        /// <param name="callback">콜백</param>
        public static void PostBadge(string badgeId, string title, string subTitle, Dictionary<string, string> badgeImages, Dictionary<string, string> execParams, string webUrl, Dictionary<string, string> extras, Action<NZResult> callback)
        {
            Async.RunAsync(()=>
            {
                return PostBadge(badgeId, title, subTitle, badgeImages, execParams, webUrl, extras);
            }, callback);
        }

        /// <summary>
        /// 배지 정보 변경 (notification은 띄우지 않음) blocking 방식
        /// </summary>
        /// <param name="badgeId">배지 ID</param>
        /// <param name="title">제목</param>
        /// <param name="subTitle">부제목</param>
        /// <param name="badgeImages">이미지 URL</param>
        /// <param name="execParams">실행 인자</param>
        /// <param name="webUrl">웹 URL</param>
        /// <param name="extras">추가 필드</param>
        public static NZResult UpdateBadge(string badgeId, string title, string subTitle, Dictionary<string, string> badgeImages, Dictionary<string, string> execParams, string webUrl, Dictionary<string, string> extras)
        {
            using (new Logger())
            {
                // This sends the same postBadge scheme and payload as PostBadge, so the native
                // side receives a request it cannot tell apart from PostBadge.
                string subScheme = "Valrinor://KakaoTalkAPI.postBadge";
                Func<Dictionary<string, object>> fromData = () =>
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("badgeId", badgeId);
                    dic.Add("title", title);
                    dic.Add("subTitle", subTitle);
                    dic.Add("badgeImages", badgeImages);
                    dic.Add("execParams", execParams);
					dic.Add("webUrl", webUrl);
					dic.Add("extras", extras);

                    return dic;
                };

                return InterfaceBroker.Request(subScheme, fromData).Acquire();
            }
        }

        /// <summary>
        /// 배지 정보 변경 (notification은 띄우지 않음) async 방식
        /// </summary>
        /// <param name="badgeId">배지 ID</param>
        /// <param name="title">제목</param>
        /// <param name="subTitle">부제목</param>
        /// <param name="badgeImages">이미지 URL</param>
        /// <param name="execParams">실행 인자</param>
        /// <param name="webUrl">웹 URL</param>
        /// <param name="extras">추가 필드</param>
        /// <param name="callback">콜백</param>
		public static void UpdateBadge(string badgeId, string title, string subTitle, Dictionary<string, string> badgeImages, Dictionary<string, string> execParams, string webUrl, Dictionary<string, string> extras, Action<NZResult> callback)
        {
            Async.RunAsync(()=>
            {
    			return UpdateBadge(badgeId, title, subTitle, badgeImages, execParams, webUrl, extras);
            },callback);
        }

        /// <summary>
        /// texture를 키지 이미지 타입으로 업로드 블로킹 방식
        /// 업로드한 이미지를 사용하는 FeedTemplate 및 BadgeTemplate을 빌더로 생성한 후 KakaoTalk Session 파라미터로 전달 할 수 있음.
        /// </summary>
        /// <param name="imageType">키지 이미지 타입. 이 값이 null인 경우 imagePath 할당</param>
        /// <param name="texture">업로드할 텍스쳐</param>
        public static NZResult<string> UploadKageImage(string imageType, Texture2D texture)
        {
            using (new Logger())
            {
                // Checked before any main-thread work so a null texture fails fast with
                // InvalidParameter.
                if (texture == null)
                {
                    return new NZResult<string>(NZResult.NZResultCode.InvalidParameter, "texture -> null");
                }

                string name = "";
                Future<byte[]> ft = new Future<byte[]>();
                // EncodeToPNG and Application.temporaryCachePath are Unity APIs that must run on
                // the main thread, so the work is queued there and this thread waits on the
                // future.
                NZApplication.asyncManager.QueueOnMainThread(delegate
                {
                    // A random file name avoids clashes between concurrent uploads; name is
                    // written on the main thread and only read after Acquire returns.
                    name = Path.Combine(Application.temporaryCachePath, Path.GetRandomFileName());
                    ft.Produce(texture.EncodeToPNG());
                });
                // Blocks until the main thread produces the PNG; if this method itself runs on the
                // main thread, the queued work cannot run while it waits.
                byte[] pngData = ft.Acquire();
                NZDebug.Verbose(name);
                // The image goes to the native layer as a file path, not bytes; the temp file is
                // not deleted here.
                File.WriteAllBytes(name, pngData);

                string subScheme = "Valrinor://KakaoTalkAPI.uploadKageImage";
                Func<Dictionary<string, object>> fromData = () =>
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("imageType", imageType);
                    dic.Add("imagePath", name);

                    return dic;
                };
                Func<int,string,Dictionary<string,object>,string> onResponse= (code,description,contents)=>
                {
                    if (code == NZResult.NZResultCode.Success)
                    {
                        // The response may hold "imageUrl" or only "imagePath"; per the doc
                        // comment, a null imageType gets the path back instead of a URL.
                        if (contents.ContainsKey("imageUrl"))
                            return (string)contents["imageUrl"];
                        else
                            return (string)contents["imagePath"];
                    }
                    return null;
                };
                return InterfaceBroker.Request(subScheme, fromData, onResponse).Acquire();
            }
        }

        /// <summary>
        /// texture를 키지 이미지 타입으로 업로드 비블로킹 방식
        /// 업로드한 이미지를 사용하는 FeedTemplate 및 BadgeTemplate을 빌더로 생성한 후 KakaoTalk Session 파라미터로 전달할 수 있음.
        /// </summary>
        /// <param name="imageType">키지 이미지 타입. 이 값이 null이면 imagePath 할당</param>
        /// <param name="texture">업로드할 텍스쳐</param>
        /// <param name="callback">콜백</param>
        public static void UploadKageImage(string imageType, Texture2D texture, Action<NZResult<string>> callback)
        {
            // Async wrapper; the PNG encoding still goes through the main thread inside the
            // blocking call.
            Async.RunAsync(delegate
            {
                return UploadKageImage(imageType, texture);
            }, callback);
        }


        /// <summary>
        /// texture를 키지 이미지 타입으로 업로드 비블로킹 방식
        /// 업로드한 이미지를 사용하는 FeedTemplate 및 BadgeTemplate을 빌더로 생성한 후 KakaoTalk Session 파라미터로 전달할 수 있음.
        /// </summary>
        /// <param name="imageType">키지 이미지 타입. 이 값이 null이면 imagePath 할당</param>
        /// <param name="texture">업로드할 텍스쳐</param>
        /// <param name="callback">콜백</param>
        public static void UploadKageImage(string imageType, Texture2D texture, Action<NZResult, string> callback)
        {
            Async.RunAsync(delegate
            {
                return UploadKageImage(imageType, texture);
            }, callback);
        }
    }
}
