using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

/// <summary>
/// 인게임 상단 우측 아이템 버튼
/// </summary>
public class IngameItemButton : MonoBehaviour
{
    int countRemains; // 아이템 나머지 개수
    GoodsType goodsType; // 아이템의 종류

    UILabel countLabel; // 남은 개수 처리 라벨
    GameObject itemOver99; // 남은 개수 99개 제한용 오브젝트
    UISprite iconSprite; // 아이템 아이콘
    UISprite dimIconSprite; // 비활성화 시의 아이템 아이콘
    UISprite shopPlusSprite; // 아이템 구매 가능 시의 + 아이콘
    UISprite lockSprite; // 비활성화 시의 자물쇠 아이콘 
    bool isEnabled; // 아이템 버튼 활성화 여부
    bool isCooling; // 광클 방지(쿨타임 여부)
    float cooldownTime; // 쿨타임 설정 1.5나 5
    float cooldownStartTime;
    float cooldownEndTime;
    float p;
    Color originalCountColor;

    // 버튼 활성화 단계
    Dictionary<GoodsType, int> itemActiveStage = new Dictionary<GoodsType, int>() {
        { GoodsType.HINT_ITEM, 6 },
        { GoodsType.SHUFFLE_ITEM, 6 },
        { GoodsType.HAMMER_ITEM, 6 },
        { GoodsType.MISSILE_ITEM, 6 }
    };

    // 버튼 쿨타임 설정
    Dictionary<GoodsType, float> itemCoooldownTime = new Dictionary<GoodsType, float>() {
        { GoodsType.HINT_ITEM, 1.5f },
        { GoodsType.SHUFFLE_ITEM, 1.5f },
        { GoodsType.HAMMER_ITEM, 1.5f },
        { GoodsType.MISSILE_ITEM, 5f }
    };

    // 버튼 사용 횟수 제한 설정
    Dictionary<GoodsType, int> limitAmount = new Dictionary<GoodsType, int>() {
        { GoodsType.HINT_ITEM, 2 },
        { GoodsType.SHUFFLE_ITEM, 0 },
        { GoodsType.HAMMER_ITEM, 0 },
        { GoodsType.MISSILE_ITEM, 0 }
    };

    IngameFooter parentFooter;


    /// <summary>
    /// 아이템 종류와 개수 받아서 초기화
    /// </summary>
    public IngameItemButton Initialize(IngameFooter parentFooter, GoodsType type, int remains) {
        isEnabled = true;
        countRemains = remains;
        goodsType = type;
        this.parentFooter = parentFooter;
        // Types with no cooldown entry use 1 second.
        cooldownTime = itemCoooldownTime.ContainsKey(type) ? itemCoooldownTime[type] : 1f;

        InitializeObjectRefs();
        UpdateStatus(remains);

        return this;
    }

    public bool IsCooling {
        get { return isCooling; }
    }

    /// <summary>
    /// 쿨타임이 0보다 크면 쿨다운을 시작한다.
    /// </summary>
    private void StartCooling() {
        if (cooldownTime > 0f) {
            isCooling = true;
            p = cooldownStartTime = Time.time;
            cooldownEndTime = Time.time + cooldownTime;
            StartCoroutine(Cooldown());
        }
    }

    /// <summary>
    /// coolDown작업
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator Cooldown() {
        while (isCooling) {
            p += Time.deltaTime;
            // Fill goes from 1 to 0 across the cooldown. For example, with 1.5 s, it is 0.5 after
            // 0.75 s.
            float t = 1f - Mathf.Clamp01(Mathf.InverseLerp(cooldownStartTime, cooldownEndTime, p));
            dimIconSprite.fillAmount = t;

            if (t <= 0f) {
                isCooling = false;
            }
            yield return null;

            // Time only advances while the board is playing, so cooldowns freeze when the game is
            // paused.
            while(!SingletonGameobject<BoardController>.instance.IsPlaying)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// 아이템 개수에 따라 버튼 상태 업데이트 처리
    /// </summary>
    /// <param name="remains">아이템 개수</param>
    public void UpdateStatus(int remains) {
        remains = Mathf.Max(0, remains);
        countRemains = remains;

        SetCountLabel(remains);

        int activeStage = itemActiveStage.ContainsKey(goodsType) ? itemActiveStage[goodsType] : 0;

        // A limit of 0 means unlimited. Hint stops after 2 uses per game, counted by
        // BoardController.
        bool useLimit = limitAmount.ContainsKey(goodsType) && limitAmount[goodsType] > 0
                        && SingletonGameobject<BoardController>.instance.GetItemAmountUsed(goodsType) >= limitAmount[goodsType];

        // Below the unlock stage, an empty button shows a lock and cannot be bought.
        if (LineGameManager.instance.GetUser().activeStage < activeStage && remains <= 0) {
            SetDisabled(false);
            return;
        }

        // Hint is never buyable here, so when it runs out or hits its limit it shows a lock rather
        // than a plus.
        bool buyable = LineGameManager.instance.GetUser().activeStage >= activeStage && goodsType != GoodsType.HINT_ITEM;

        // 개수를 넘었을 경우 활성화 X
        if (remains <= 0 || useLimit) {
            SetDisabled(buyable);
        }
        else {
            isEnabled = true;

            if (!isCooling && dimIconSprite) {
                dimIconSprite.fillAmount = 0;
            }

            shopPlusSprite.gameObject.SetActive(false);
            lockSprite.gameObject.SetActive(false);

            countLabel.color = originalCountColor;
            countLabel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 비활성화 상태 표시 + 회색으로 표시됨
    /// </summary>
    private void SetDisabled(bool buyable) {
        // Buyable buttons stay enabled, so pressing them still reaches the footer, for example to
        // make a purchase.
        isEnabled = buyable;

        StopCoroutine(Cooldown());
        isCooling = false;

        if (dimIconSprite) {
            dimIconSprite.fillAmount = isEnabled ? 0 : 1;
        }

        shopPlusSprite.gameObject.SetActive(buyable);
        lockSprite.gameObject.SetActive(!buyable);

        countLabel.gameObject.SetActive(false);

    }

    /// <summary>
    /// 버튼 주위 나머지 갯수 표시
    /// </summary>
    /// <param name="remains"></param>
    private void SetCountLabel(int remains) {
        // The label tops out at 99; above that, the 99+ marker is shown as well.
        int cutCount = Mathf.Clamp(remains, 0, 99);

        countLabel.text = cutCount.ToString();
        itemOver99.SetActive(remains > 99);
    }

    /// <summary>
    /// 필수 오브젝트 초기화
    /// </summary>
    private void InitializeObjectRefs() {
        iconSprite = transform.Find("Icon").GetComponent<UISprite>();
        dimIconSprite = transform.Find("Icon_disabled").GetComponent<UISprite>();
        dimIconSprite.fillAmount = 0;
        dimIconSprite.gameObject.SetActive(true);

        countLabel = transform.Find("Count/Label").GetComponent<UILabel>();
        originalCountColor = countLabel.color;
        itemOver99 = transform.Find("Count/99+").gameObject;

        shopPlusSprite = transform.Find("Plus").GetComponent<UISprite>();
        lockSprite = transform.Find("Lock").GetComponent<UISprite>();

        UIEventListener eventListener = UIEventListener.Get(gameObject);
        eventListener.onPress += onPressButton;
    }

    /// <summary>
    /// 버튼 이벤트 추가 사항.
    /// </summary>
    private void onPressButton(GameObject go, bool state) {
        // Presses are dropped while cooling; only press-down, not release, calls the footer.
        if (isCooling || !isEnabled) {
            return;
        }

        if (state && parentFooter != null) {
            bool shouldStartCooling = parentFooter.OnClickItemButton(goodsType);

            // The footer's return value decides whether a cooldown runs; isEnabled is checked
            // again because the footer call may have disabled the button.
            if (shouldStartCooling && isEnabled) {
                StartCooling();
            }
        }
    }
}
