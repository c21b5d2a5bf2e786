/*
 * Most helpers get or add one tween component on the object, configure it, then rewind or play it.
 * The matching Stop, Reset and Destroy helpers look up the same component type, so pet animations
 * use the object's TweenScale and rare animations its TweenPosition. The slopping pair marks its
 * TweenScale with tweenGroup 8001 so it can find it again. The rest copy or set positions, shuffle
 * lists in place, set a self-destroy timer and rotate 2D vectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenleTia.Extensions
{
    public static class GameObjectExtension
    {
        public static GameObject SetPositionSame(this GameObject go, GameObject t)
        {
            // Copies the world position, not the local one, so the two objects may have different
            // parents.
            go.transform.position = t.transform.position;
            return go;
        }

        /// <summary>
        /// Returns the transform so calls can be chained; the Y variant returns nothing.
        /// </summary>
        public static Transform SetLocalpositionX(this Transform t, float x)
        {
            Vector3 position = t.localPosition;
            position.x = x;
            t.localPosition = position;

            return t;
        }

        public static void SetLocalpositionY(this Transform t, float y)
        {
            Vector3 position = t.localPosition;
            position.y = y;
            t.localPosition = position;
        }

        /// <summary> 트위너동작 리셋도 자동 호출 </summary>
        public static void ResetPlayTweeners(this GameObject gameObject, bool forward = true)
        {
            // Only tweeners on this object itself; the Child variant also covers children,
            // inactive ones included.
            var tweeny = gameObject.GetComponents<UITweener>();
            if (tweeny != null)
            {
                foreach (var iter in tweeny)
                {
                    // 먼저 시작 시점으로 되돌린 후 플레이
                    iter.ResetToBeginning();
                    iter.Play(forward);
                }
            }
        }

        /// <summary> 자식오브젝트 포함하여 트위너동작 리셋도 자동 호출 </summary>
        public static void ResetPlayTweenersChild(this GameObject gameObject, bool forward = true)
        {
            var tweeny = gameObject.GetComponentsInChildren<UITweener>(true);
            if (tweeny != null)
            {
                foreach (var iter in tweeny)
                {
                    // 먼저 시작 시점으로 되돌린 후 플레이
                    iter.ResetToBeginning();
                    iter.Play(forward);
                }
            }
        }

        public static void SetPetAni(this GameObject obj, UIWidget.Pivot pivot, float fromX, float fromY, float toX, float toY)
        {
            // Reuses an existing TweenScale or adds one; each call overwrites its settings.
            TweenScale ts = obj.GetComponent<TweenScale>();
            if (null == ts)
            {
                ts = obj.AddComponent<TweenScale>();
            }

            UIWidget widget = obj.GetComponent<UIWidget>();
            if (null != widget)
            {
                widget.pivot = pivot;
            }

            ts.enabled = true;
            // The two-argument Vector3 constructor sets z to 0, so SetPetAni(p, pivot, 1, 1, 1.1f,
            // 0.9f) ping-pongs between (1, 1, 0) and (1.1, 0.9, 0) every half second.
            ts.from = new Vector3(fromX, fromY);
            ts.to = new Vector3(toX, toY);
            ts.style = UITweener.Style.PingPong;
            ts.duration = 0.5f;
            ts.delay = 0;
            // Rewinding before PlayForward makes every call restart from the from value.
            ts.ResetToBeginning();
            ts.PlayForward();
        }

        public static void SetRareAni(this GameObject obj, float fromX, float fromY, float toX, float toY)
        {
            TweenPosition tp = obj.GetComponent<TweenPosition>();
            if (null == tp)
            {
                tp = obj.AddComponent<TweenPosition>();
            }

            tp.enabled = true;
            tp.from = new Vector3(fromX, fromY);
            tp.to = new Vector3(toX, toY);
            tp.style = UITweener.Style.PingPong;
            tp.duration = 0.5f;
            tp.delay = 0;
            // Configured, enabled and rewound; unlike SetPetAni there is no explicit play call
            // here.
            tp.ResetToBeginning();
        }

        public static void DestroyPetAni(this GameObject obj)
        {
            obj.ResetPetAni();
            // The rewind comes first so the object is left at the tween's start values when the
            // component is removed.
            UnityEngine.Object.Destroy(obj.GetComponent<TweenScale>());
        }

        public static void DestroyRareAni(this GameObject obj)
        {
            obj.ResetRareAni();
            UnityEngine.Object.Destroy(obj.GetComponent<TweenPosition>());
        }

        public static void ResetPetAni(this GameObject obj)
        {
            TweenScale ts = obj.GetComponent<TweenScale>();
            if (null != ts)
            {
                ts.ResetToBeginning();
            }
        }

        public static void ResetRareAni(this GameObject obj)
        {
            TweenPosition tp = obj.GetComponent<TweenPosition>();
            if (null != tp)
            {
                tp.ResetToBeginning();
            }
        }

        public static void StopPetAni(this GameObject obj)
        {
            TweenScale ts = obj.GetComponent<TweenScale>();
            if (null != ts)
            {
                ts.enabled = false;
            }
        }

        public static void StopRareAni(this GameObject obj)
        {
            TweenPosition tp = obj.GetComponent<TweenPosition>();
            if (null != tp)
            {
                tp.enabled = false;
            }
        }

        public static void MakeObjectSlopping(this GameObject gameObject)
        {
            TweenScale[] components = gameObject.GetComponents<TweenScale>();

            foreach (TweenScale component in components)
            {
                // Group 8001 marks a tween made by this method; if one exists it is replayed
                // instead of a second one being added.
                if (component.tweenGroup == 8001)
                {
                    component.PlayForward();
                    return;
                }
            }

            UISprite uiSprite = gameObject.GetComponent<UISprite>();
            if (uiSprite != null)
            {
                // A bottom pivot keeps the sprite's base fixed while it stretches.
                uiSprite.pivot = UIWidget.Pivot.Bottom;
            }

            var ratio = 0.025f;
            var scale = gameObject.transform.localScale;
            var scaleTween = gameObject.AddComponent<TweenScale>();
            // Example with scale (2, 2): from (2.05, 1.95, 1) to (1.95, 2.05, 1), so width and
            // height trade 2.5% back and forth every 0.5 s; z is always 1.
            scaleTween.from = new Vector3(scale.x * (1 + ratio), scale.y * (1 - ratio), 1);
            scaleTween.to = new Vector3(scale.x * (1 - ratio), scale.y * (1 + ratio), 1);
            scaleTween.duration = 0.5f;
            scaleTween.style = UITweener.Style.PingPong;
            scaleTween.tweenGroup = 8001;
            scaleTween.PlayForward();
        }

        public static void DisableObjectSlopping(this GameObject gameObject)
        {
            TweenScale[] components = gameObject.GetComponents<TweenScale>();

            foreach (TweenScale component in components)
            {
                if (component.tweenGroup == 8001)
                {
                    // Only the first tween with group 8001 is disabled and destroyed; other
                    // TweenScale components remain.
                    component.enabled = false;
                    UnityEngine.Object.Destroy(component);
                    return;
                }
            }
        }

        /// <summary> IList 확장 함수 </summary>
        /// <typeparam name="T"> 내부 구조 </typeparam>
        /// <param name="list"> IList 구조 </param>
        public static IList<T> Shuffle<T> (this IList<T> list)
        {
            // Fisher–Yates shuffle in place: as n walks down from the end, each slot swaps with a
            // random slot at or below it. Example with 3 items: n=2 picks k in 0..2, then n=1
            // picks k in 0..1.
            System.Random rng = new System.Random();
            var n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }

            return list;
        }

        /// <summary> IList 확장 함수 </summary>
        /// <typeparam name="T"> 내부 구조 </typeparam>
        /// <param name="list"> IList 구조 </param>
        public static void ShuffleNotDuplicate<T> (this IList<T> list) {
            var n = list.Count;
            System.Random rng = new System.Random();
            while ( n > 1) {
                // k is drawn from 0..n-1 before n drops by one, so the slot swapped into position
                // n can be n itself, as in Shuffle.
                int k = rng.Next(0, n) % n;

                n--;

                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary> 셀프 파괴 타이머 설정 </summary>
        public static GameObject SetDestroyTimer(this GameObject gameObject, float time)
        {
            // Reuses an existing SelfDestroyObject, so repeat calls pass the new time to the same
            // component's ResetTimer instead of adding a second one.
            SelfDestroyObject selfDestroyObject = gameObject.GetComponent<SelfDestroyObject>();

            if (selfDestroyObject == null)
            {
                selfDestroyObject = gameObject.AddComponent<SelfDestroyObject>();
            }

            if (selfDestroyObject != null)
            {
                selfDestroyObject.ResetTimer(time);
            }

            return gameObject;
        }

        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            float radians = degrees * Mathf.Deg2Rad;
            float sin = Mathf.Sin(radians);
            float cos = Mathf.Cos(radians);
            float tx = v.x;
            float ty = v.y;
            // Counter-clockwise rotation by the standard 2D rotation matrix; for example, (1, 0)
            // rotated by 90 gives about (0, 1).
            return new Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
        }

        public static Vector2 RotateRad(this Vector2 v, float r)
        {
            // Same rotation, with the angle already given in radians.
            float radians = r;
            float sin = Mathf.Sin(radians);
            float cos = Mathf.Cos(radians);
            float tx = v.x;
            float ty = v.y;
            return new Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
        }
    }
}
