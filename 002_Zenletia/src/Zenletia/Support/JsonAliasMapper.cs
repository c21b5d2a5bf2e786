/*
 * Expands short JSON keys into full property names by plain text substitution, then has LitJson
 * build a typed object from the rewritten text. The static constructor runs once, before the first
 * use of any static member, and does two things that ToObject depends on: it registers value
 * converters with LitJson's shared JsonMapper, and it fills the alias table. ToObject rewrites
 * every aliased key with that table, then calls JsonMapper.ToObject, which uses the registered
 * converters wherever a JSON value's type differs from the target field's type. Because the
 * converters are registered on JsonMapper itself, they also apply to other JsonMapper calls in the
 * process once this class has been initialized.
 */
using System;
using Zenletia.Model;
using System.Collections.Generic;
using LitJson;
using System.Text;

using ICSharpCode.SharpZipLib.Zip;

namespace Zenletia.Support
{
    public static class JsonAliasMapper
    {
        /// <summary>
        /// Keys and values both include their surrounding double quotes, so a key matches only a
        /// whole quoted token: the text "amt" is replaced, but "amtX" is not. Because matching is
        /// on raw text, a quoted string value spelled exactly like a key is rewritten as well.
        /// </summary>
        private static Dictionary<String, String> aliasDic;

        /// <summary>
        /// Any exception thrown here, such as a duplicate key in Add, surfaces as a
        /// TypeInitializationException, and the class can't be used for the rest of the process.
        /// </summary>
        static JsonAliasMapper()
        {
            // Both integer widths arrive as tick counts. The int converter widens to long and
            // reuses the long one, so an int 0 and a long 0 both give DateTime.MinValue.
            LitJson.JsonMapper.RegisterImporter<int, DateTime>(intToDateTime);
            LitJson.JsonMapper.RegisterImporter<long, DateTime>(longToDateTime);
            // Lets JSON numbers that LitJson reads as int fill long fields. Without this, a small
            // number aimed at a long property would have no importer for the int-to-long
            // conversion.
            LitJson.JsonMapper.RegisterImporter<int, long>(intToLong);
            // Each enum type needs its own registration because LitJson looks up importers by
            // exact source and target type. All of them use StringToEnum, so a JSON string matches
            // a member name case-insensitively, and an unknown name yields the enum's zero value.
            LitJson.JsonMapper.RegisterImporter<string, TreasureBoxType>(StringToEnum<TreasureBoxType>);
            LitJson.JsonMapper.RegisterImporter<string, TreasureStageType>(StringToEnum<TreasureStageType>);
            LitJson.JsonMapper.RegisterImporter<string, TreasureSkillType>(StringToEnum<TreasureSkillType>);            
            LitJson.JsonMapper.RegisterImporter<string, TreasureType>(StringToEnum<TreasureType>);
            LitJson.JsonMapper.RegisterImporter<string, FRIEND_SKILL_TYPE>(StringToEnum<FRIEND_SKILL_TYPE>);
            LitJson.JsonMapper.RegisterImporter<string, FRIEND_GRADE>(StringToEnum<FRIEND_GRADE>);
            LitJson.JsonMapper.RegisterImporter<string, FRIEND_TYPE>(StringToEnum<FRIEND_TYPE>);
            LitJson.JsonMapper.RegisterImporter<string, FriendSlot>(StringToEnum<FriendSlot>);
            LitJson.JsonMapper.RegisterImporter<string, FRIEND_ACQUSITION>(StringToEnum<FRIEND_ACQUSITION>);
            LitJson.JsonMapper.RegisterImporter<string, BossType>(StringToEnum<BossType>);
            LitJson.JsonMapper.RegisterImporter<string, StageDetailType>(StringToEnum<StageDetailType>);
            LitJson.JsonMapper.RegisterImporter<string, BossBackGround>(StringToEnum<BossBackGround>);
            LitJson.JsonMapper.RegisterImporter<string, TutorialType>(StringToEnum<TutorialType>);
            LitJson.JsonMapper.RegisterImporter<string, FailRecommander.FailRecommandType>(StringToEnum<FailRecommander.FailRecommandType>);
            LitJson.JsonMapper.RegisterImporter<string, PuzzleType>(StringToEnum<PuzzleType>);
            LitJson.JsonMapper.RegisterImporter<string, WorldFallingEffectType>(StringToEnum<WorldFallingEffectType>);

            // With the current entries, no replacement text equals a different key. The
            // dictionary's enumeration order therefore doesn't change the result of ToObject. An
            // added entry whose value equals another key would make the output depend on that
            // order.
            aliasDic = new Dictionary<string, string>();
            aliasDic.Add("\"adv\"", "\"adventureModeProfile\"");
            aliasDic.Add("\"amt\"", "\"amount\"");
            aliasDic.Add("\"anm\"", "\"atlasName\"");
            aliasDic.Add("\"asg\"", "\"activeStage\"");
            aliasDic.Add("\"atk\"", "\"accessToken\"");
            aliasDic.Add("\"atv\"", "\"active\"");
            aliasDic.Add("\"awd\"", "\"activeWorld\"");
            aliasDic.Add("\"avl\"", "\"available\"");
            aliasDic.Add("\"apt\"", "\"activePet\"");
            aliasDic.Add("\"atr\"", "\"activeTreasures\"");
            aliasDic.Add("\"auf\"", "\"activeUserFriends\"");
            aliasDic.Add("\"bam\"", "\"bonusAmount\"");
            aliasDic.Add("\"bbt\"", "\"blackBombTime\"");
            aliasDic.Add("\"bga\"", "\"bundleGoodsAmount\"");
            aliasDic.Add("\"bgn\"", "\"begin\"");
            aliasDic.Add("\"bgt\"", "\"bundleGoodsType\"");
            aliasDic.Add("\"bft\"", "\"baseFactor\"");
            aliasDic.Add("\"bld\"", "\"blindItem\"");
            aliasDic.Add("\"dhm\"", "\"dailyHeartMileage\"");
            aliasDic.Add("\"bnm\"", "\"bundleName\"");
            aliasDic.Add("\"brk\"", "\"bestRanking\"");
            aliasDic.Add("\"brt\"", "\"bonusRate\"");
            aliasDic.Add("\"bcn\"", "\"bonusStageCount\"");
            aliasDic.Add("\"btr\"", "\"becameTopRanker\"");
            aliasDic.Add("\"acq\"", "\"acqusitions\"");
            aliasDic.Add("\"ccn\"", "\"clearCoin\"");
            aliasDic.Add("\"cgc\"", "\"clearGradeCoin\"");
            aliasDic.Add("\"cgr\"", "\"clearGrade\"");
            aliasDic.Add("\"cgs\"", "\"clearGrades\"");
            aliasDic.Add("\"cks\"", "\"checksum\"");
            aliasDic.Add("\"cld\"", "\"continualLoginDays\"");
            aliasDic.Add("\"clr\"", "\"cleared\"");
            aliasDic.Add("\"cnm\"", "\"contentTextureName\"");
            aliasDic.Add("\"cpb\"", "\"conWorldPlayableActiveStage\"");
            aliasDic.Add("\"cpm\"", "\"couponPopupMessage\"");
            aliasDic.Add("\"tsp\"", "\"tutorialStep\"");
            aliasDic.Add("\"chn\"", "\"channel\"");
            aliasDic.Add("\"cnt\"", "\"count\"");
            aliasDic.Add("\"cod\"", "\"code\"");
            aliasDic.Add("\"col\"", "\"color\"");
            aliasDic.Add("\"cpn\"", "\"companion\"");
            aliasDic.Add("\"crc\"", "\"companionShareRewardCoin\"");
            aliasDic.Add("\"csr\"", "\"challengeStageClearReward\"");
            aliasDic.Add("\"ctt\"", "\"content\"");
            aliasDic.Add("\"cur\"", "\"currentParam\"");
            aliasDic.Add("\"cwr\"", "\"challengeWorldClearReward\"");
            aliasDic.Add("\"dmt\"", "\"dailyMissionType\"");
            aliasDic.Add("\"dnm\"", "\"displayName\"");
            aliasDic.Add("\"drt\"", "\"discountRate\"");
            aliasDic.Add("\"eac\"", "\"errorAction\"");
            aliasDic.Add("\"ehr\"", "\"enableHeartRequest\"");
            aliasDic.Add("\"ehs\"", "\"enableHeartSend\"");
            aliasDic.Add("\"ekr\"", "\"enableKeyRequest\"");
            // Entries whose key equals their value, like this one, replace the text with itself
            // and change nothing.
            aliasDic.Add("\"end\"", "\"end\"");
            aliasDic.Add("\"edm\"", "\"endDtm\"");
            aliasDic.Add("\"erb\"", "\"expRemovedBlocks\"");
            aliasDic.Add("\"etp\"", "\"eventType\"");
            aliasDic.Add("\"fcl\"", "\"firstClear\"");
            aliasDic.Add("\"fcn\"", "\"freeCoin\"");
            aliasDic.Add("\"fdm\"", "\"freeDiamond\"");
            aliasDic.Add("\"fht\"", "\"freeHeart\"");
            aliasDic.Add("\"fsp\"", "\"freeSpade\"");
            aliasDic.Add("\"frk\"", "\"friendRankings\"");
            aliasDic.Add("\"gep\"", "\"gainExp\"");
            aliasDic.Add("\"gfa\"", "\"goodsFreeAmount\"");
            aliasDic.Add("\"gfp\"", "\"gameFreezerPurchased\"");
            aliasDic.Add("\"gfr\"", "\"gameFriend\"");
            aliasDic.Add("\"gfs\"", "\"gameFriends\"");
            aliasDic.Add("\"glt\"", "\"goodsList\"");
            aliasDic.Add("\"gmk\"", "\"gameKey\"");
            aliasDic.Add("\"goa\"", "\"gateOpenAvailable\"");
            aliasDic.Add("\"gpa\"", "\"goodsPaidAmount\"");
            aliasDic.Add("\"gpb\"", "\"gainPetBonusExp\"");
            aliasDic.Add("\"gpc\"", "\"giftPostCount\"");
            aliasDic.Add("\"gtp\"", "\"giftPurchased\"");
            aliasDic.Add("\"gts\"", "\"gatheredStars\"");
            aliasDic.Add("\"gty\"", "\"goodsType\"");
            aliasDic.Add("\"grd\"", "\"grade\"");
            aliasDic.Add("\"hdr\"", "\"hasNewDailyMissionReward\"");
            aliasDic.Add("\"hfp\"", "\"heartFreePassPeriod\"");
            aliasDic.Add("\"hfs\"", "\"heartFreePassRemainSec\"");
            aliasDic.Add("\"hmm\"", "\"hammerItem\"");
            aliasDic.Add("\"hnt\"", "\"hintItem\"");
            aliasDic.Add("\"hrs\"", "\"heartGenRemainSeconds\"");
            aliasDic.Add("\"hxd\"", "\"heartExtended\"");
            aliasDic.Add("\"ipc\"", "\"iapCount\"");
            aliasDic.Add("\"ipi\"", "\"iapProductId\"");
            aliasDic.Add("\"itm\"", "\"itemProducts\"");
            aliasDic.Add("\"ivc\"", "\"inviteCount\"");
            aliasDic.Add("\"ivt\"", "\"invited\"");
            aliasDic.Add("\"lfr\"", "\"lineFriend\"");
            aliasDic.Add("\"lfs\"", "\"lineFriends\"");
            aliasDic.Add("\"lft\"", "\"levelFactor\"");
            aliasDic.Add("\"lms\"", "\"limitedSales\"");
            aliasDic.Add("\"lnk\"", "\"link\"");
            aliasDic.Add("\"los\"", "\"lose\"");
            aliasDic.Add("\"lpf\"", "\"lineProfile\"");
            aliasDic.Add("\"lst\"", "\"limitedSaleType\"");
            aliasDic.Add("\"lsw\"", "\"lastStageInWorld\"");
            aliasDic.Add("\"lup\"", "\"levelUp\"");
            aliasDic.Add("\"lvl\"", "\"level\"");
            aliasDic.Add("\"lxp\"", "\"levelExp\"");
            aliasDic.Add("\"mch\"", "\"matchMode\"");
            aliasDic.Add("\"mck\"", "\"matchKey\"");
            aliasDic.Add("\"mcs\"", "\"maxClearedStage\"");
            aliasDic.Add("\"mgr\"", "\"matchGrade\"");
            aliasDic.Add("\"mkl\"", "\"matchSkills\"");
            aliasDic.Add("\"mgt\"", "\"masterGift\"");
            aliasDic.Add("\"mpa\"", "\"multiPlayAp\"");
            aliasDic.Add("\"mtc\"", "\"matchModeProfile\"");
            aliasDic.Add("\"mwr\"", "\"multiPlayWinningRate\"");
            aliasDic.Add("\"mwc\"", "\"multiPlayWinCount\"");
            aliasDic.Add("\"mlc\"", "\"multiPlayLooseCount\"");
            aliasDic.Add("\"mxp\"", "\"multiPlayXp\"");
            aliasDic.Add("\"mid\"", "\"mid\"");
            aliasDic.Add("\"mld\"", "\"monthlyLoginDays\"");
            aliasDic.Add("\"mne\"", "\"mine\"");
            aliasDic.Add("\"mpb\"", "\"matchPlayableActiveStage\"");
            aliasDic.Add("\"mpr\"", "\"maxProgress\"");
            aliasDic.Add("\"mrb\"", "\"matchRemovableBlocks\"");
            aliasDic.Add("\"mrk\"", "\"matchRanking\"");
            aliasDic.Add("\"msg\"", "\"msg\"");
            aliasDic.Add("\"msn\"", "\"minStageNum\"");
            aliasDic.Add("\"ngr\"", "\"nextGrade\"");
            aliasDic.Add("\"nld\"", "\"newUserLoginDays\"");
            aliasDic.Add("\"nlv\"", "\"nextLevel\"");
            aliasDic.Add("\"npa\"", "\"newPostArrived\"");
            aliasDic.Add("\"npp\"", "\"noticePop\"");
            aliasDic.Add("\"nsc\"", "\"normalPetSpinCoupon\"");
            aliasDic.Add("\"nso\"", "\"nextStageOpen\"");
            aliasDic.Add("\"odr\"", "\"orderId\"");
            aliasDic.Add("\"oga\"", "\"originalGoodsAmount\"");
            aliasDic.Add("\"opr\"", "\"originalPrice\"");
            aliasDic.Add("\"opy\"", "\"originalPriceYen\"");
            // Because the quotes are part of each key, "opy" does not match inside "opyIos". The
            // two entries can coexist, and each long key is rewritten as a whole.
            aliasDic.Add("\"opyIos\"", "\"originalPriceYenIos\"");
            aliasDic.Add("\"opd\"", "\"originalPriceDollar\"");
            aliasDic.Add("\"opdIos\"", "\"originalPriceDollarIos\"");
            aliasDic.Add("\"opw\"", "\"originalPriceTwd\"");
            aliasDic.Add("\"opwIos\"", "\"originalPriceTwdIos\"");
            aliasDic.Add("\"opt\"", "\"ownPets\"");
            aliasDic.Add("\"ors\"", "\"gradeOneRequiredStars\"");
            aliasDic.Add("\"orw\"", "\"gradeOneRewards\"");
            aliasDic.Add("\"ost\"", "\"gradeOneRewardStatus\"");
            aliasDic.Add("\"pas\"", "\"postAttachments\"");
            aliasDic.Add("\"pad\"", "\"promotionApplied\"");
            aliasDic.Add("\"pat\"", "\"attachmentType\"");
            aliasDic.Add("\"pbt\"", "\"purpleBombTime\"");
            aliasDic.Add("\"pcd\"", "\"petCode\"");
            aliasDic.Add("\"pcn\"", "\"paidCoin\"");
            aliasDic.Add("\"pdm\"", "\"paidDiamond\"");
            aliasDic.Add("\"pet\"", "\"pet\"");
            aliasDic.Add("\"pgp\"", "\"productGroup\"");
            aliasDic.Add("\"pht\"", "\"paidHeart\"");
            aliasDic.Add("\"pid\"", "\"productId\"");
            aliasDic.Add("\"pic\"", "\"postIconType\"");
            aliasDic.Add("\"pis\"", "\"pruductIds\"");
            aliasDic.Add("\"plt\"", "\"probList\"");
            aliasDic.Add("\"pmd\"", "\"purchaseMethod\"");
            aliasDic.Add("\"pmf\"", "\"factor\"");
            aliasDic.Add("\"pod\"", "\"postId\"");
            aliasDic.Add("\"pop\"", "\"popupRequired\"");
            aliasDic.Add("\"prd\"", "\"product\"");
            aliasDic.Add("\"prg\"", "\"progress\"");
            aliasDic.Add("\"psc\"", "\"premiumPetSpinCoupon\"");
            aliasDic.Add("\"psn\"", "\"progressSplitCount\"");
            aliasDic.Add("\"psp\"", "\"paidSpade\"");
            aliasDic.Add("\"psr\"", "\"petScore\"");
            aliasDic.Add("\"pst\"", "\"pastParam\"");
            aliasDic.Add("\"ptc\"", "\"petCoin\"");
            aliasDic.Add("\"ptp\"", "\"promotionType\"");
            aliasDic.Add("\"ptt\"", "\"persistent\"");
            aliasDic.Add("\"pty\"", "\"postType\"");
            aliasDic.Add("\"qfc\"", "\"questWorldFirstCleared\"");
            aliasDic.Add("\"qmd\"", "\"questMapId\"");
            aliasDic.Add("\"qrt\"", "\"questWorldClearRewardType\"");
            aliasDic.Add("\"qga\"", "\"questWorldClearGoodsAmount\"");
            aliasDic.Add("\"qgt\"", "\"questWorldClearGoodsType\"");
            aliasDic.Add("\"qpb\"", "\"questWorldPlayableActiveStage\"");
            aliasDic.Add("\"rbl\"", "\"remainBlocks\"");
            aliasDic.Add("\"rbs\"", "\"removableBlocks\"");
            aliasDic.Add("\"rbt\"", "\"redBombTime\"");
            aliasDic.Add("\"rcv\"", "\"received\"");
            aliasDic.Add("\"rda\"", "\"rewardedAmount\"");
            aliasDic.Add("\"rde\"", "\"rewardExists\"");
            aliasDic.Add("\"rdm\"", "\"rewardAmount\"");
            aliasDic.Add("\"rdp\"", "\"rewardPet\"");
            aliasDic.Add("\"rdy\"", "\"ready\"");
            aliasDic.Add("\"rgd\"", "\"rewardGoodsType\"");
            aliasDic.Add("\"rgs\"", "\"randomGoods\"");
            aliasDic.Add("\"rgt\"", "\"rewardedGoodsType\"");
            aliasDic.Add("\"rkg\"", "\"ranking\"");
            aliasDic.Add("\"rkm\"", "\"receiveKakaoMsg\"");
            aliasDic.Add("\"rks\"", "\"rankings\"");
            aliasDic.Add("\"rku\"", "\"rankUp\"");
            aliasDic.Add("\"rlm\"", "\"recieveLineMsg\"");
            aliasDic.Add("\"rnk\"", "\"rank\"");
            aliasDic.Add("\"rte\"", "\"rate\"");
            aliasDic.Add("\"rpm\"", "\"recievePushMsg\"");
            aliasDic.Add("\"rrc\"", "\"rankupShareRewardCoin\"");
            aliasDic.Add("\"rsc\"", "\"remainSeconds\"");
            aliasDic.Add("\"rsn\"", "\"reason\"");
            aliasDic.Add("\"rst\"", "\"result\"");
            aliasDic.Add("\"rtp\"", "\"rewardType\"");
            aliasDic.Add("\"rwd\"", "\"levelUpRewards\"");
            aliasDic.Add("\"rxp\"", "\"relativeExp\"");
            aliasDic.Add("\"sad\"", "\"stageArriveReward\"");
            aliasDic.Add("\"sam\"", "\"subAmount\"");
            aliasDic.Add("\"sar\"", "\"stageArriveRewards\"");
            aliasDic.Add("\"scr\"", "\"score\"");
            aliasDic.Add("\"sdt\"", "\"sendDtm\"");
            aliasDic.Add("\"sfl\"", "\"shuffleItem\"");
            aliasDic.Add("\"sfp\"", "\"spadeFreePassPeriod\"");
            aliasDic.Add("\"sfs\"", "\"spadeFreePassRemainSec\"");
            aliasDic.Add("\"sgn\"", "\"stageNum\"");
            aliasDic.Add("\"sgt\"", "\"specialGift\"");
            aliasDic.Add("\"sgr\"", "\"spadeGenRemainSeconds\"");
            aliasDic.Add("\"sgs\"", "\"specialGifts\"");
            aliasDic.Add("\"sif\"", "\"stagesInfo\"");
            aliasDic.Add("\"skl\"", "\"skill\"");
            aliasDic.Add("\"skt\"", "\"skillType\"");
            aliasDic.Add("\"slh\"", "\"salesHour\"");
            aliasDic.Add("\"smg\"", "\"statusMessage\"");
            aliasDic.Add("\"snd\"", "\"sender\"");
            aliasDic.Add("\"snk\"", "\"sessionKey\"");
            aliasDic.Add("\"spf\"", "\"showProfile\"");
            aliasDic.Add("\"spr\"", "\"salePrice\"");
            aliasDic.Add("\"sps\"", "\"specialSales\"");
            aliasDic.Add("\"spy\"", "\"salePriceYen\"");
            aliasDic.Add("\"spd\"", "\"salePriceDollar\"");
            aliasDic.Add("\"spp\"", "\"secondPetSlotPurchased\"");
            aliasDic.Add("\"tpp\"", "\"thirdPetSlotPurchased\"");
            aliasDic.Add("\"spw\"", "\"salePriceTwd\"");
            aliasDic.Add("\"srs\"", "\"gradeThreeRequiredStars\"");
            aliasDic.Add("\"srt\"", "\"subRewardType\"");
            aliasDic.Add("\"srw\"", "\"gradeThreeRewards\"");
            aliasDic.Add("\"sst\"", "\"gradeThreeRewardStatus\"");
            aliasDic.Add("\"sta\"", "\"state\"");
            aliasDic.Add("\"sdm\"", "\"startDtm\"");
            aliasDic.Add("\"stp\"", "\"shopType\"");
            aliasDic.Add("\"str\"", "\"star\"");
            aliasDic.Add("\"stt\"", "\"start\"");
            aliasDic.Add("\"tag\"", "\"termsAgreed\"");
            aliasDic.Add("\"tbe\"", "\"timeBlockEnable\"");
            aliasDic.Add("\"tcn\"", "\"totalCoin\"");
            aliasDic.Add("\"tdm\"", "\"totalDiamond\"");
            aliasDic.Add("\"tga\"", "\"totalGoodsAmount\"");
            aliasDic.Add("\"tht\"", "\"totalHeart\"");
            aliasDic.Add("\"tit\"", "\"title\"");
            aliasDic.Add("\"tkn\"", "\"token\"");
            aliasDic.Add("\"tnm\"", "\"titleTextureName\"");
            aliasDic.Add("\"tot\"", "\"total\"");
            aliasDic.Add("\"trd\"", "\"topRankShareRewardDiamond\"");
            aliasDic.Add("\"typ\"", "\"type\"");
            aliasDic.Add("\"trs\"", "\"gradeTwoRequiredStars\"");
            aliasDic.Add("\"trw\"", "\"gradeTwoRewards\"");
            aliasDic.Add("\"tsd\"", "\"totalSpade\"");
            aliasDic.Add("\"tst\"", "\"gradeTwoRewardStatus\"");
            aliasDic.Add("\"tx1\"", "\"timeExtend10Coupon\"");
            aliasDic.Add("\"tx2\"", "\"timeExtend20Coupon\"");
            aliasDic.Add("\"umr\"", "\"userMatchRecords\"");
            aliasDic.Add("\"umt\"", "\"userMatch\"");
            aliasDic.Add("\"unm\"", "\"userNum\"");
            aliasDic.Add("\"upt\"", "\"userPet\"");
            aliasDic.Add("\"url\"", "\"pictureUrl\"");
            aliasDic.Add("\"vsn\"", "\"version\"");
            aliasDic.Add("\"win\"", "\"win\"");
            aliasDic.Add("\"wnm\"", "\"worldNum\"");
            aliasDic.Add("\"wnr\"", "\"winner\"");
            aliasDic.Add("\"woc\"", "\"worldOpenCoupon\"");
            aliasDic.Add("\"xpa\"", "\"expireAt\"");

            // Add throws on a key that is already present. A new alias must use a key that appears
            // nowhere above, or type initialization fails.
            aliasDic.Add("\"cbd\"", "\"comebackUserLoginDays\"");
            aliasDic.Add("\"rut\"", "\"rankupTarget\"");
        }

        /// <summary>
        ///     Convert a Json string to a specific object type, regarding json alias naming.
        /// </summary>
        public static T ToObject<T>(string json)
        {
            // A null json gives an empty builder, because StringBuilder treats a null string as
            // empty.
            StringBuilder builder = new StringBuilder(json);
            foreach (var pair in aliasDic)
            {
                // Replace rewrites every occurrence in the whole text on each pass. The cost grows
                // with the number of entries times the length of the JSON. For example,
                // {"amt":5,"cnt":2} becomes {"amount":5,"count":2} after the two matching passes.
                builder.Replace(pair.Key, pair.Value);
            }
            // The rewritten keys must match the target type's member names. Values whose JSON type
            // differs from the member type go through the importers registered in the static
            // constructor.
            return LitJson.JsonMapper.ToObject<T>(builder.ToString());
        }


        /// <summary>
        /// Widening to long is lossless, so intToDateTime(v) equals longToDateTime(v) for every int
        /// v.
        /// </summary>
        public static DateTime intToDateTime(int value)
        {
            return longToDateTime(value);
        }

        public static DateTime longToDateTime(long value)
        {
            // The value is a count of 100-nanosecond ticks: 10,000,000 gives one second after
            // DateTime.MinValue. A negative count, or one above DateTime.MaxValue.Ticks, makes the
            // constructor throw ArgumentOutOfRangeException.
            return new DateTime(value);
        }

        /// <summary>
        /// Matches member names ignoring case. Enum.Parse also accepts numeric strings, so "3"
        /// becomes the value 3 even if no member has that value.
        /// </summary>
        public static T StringToEnum<T>(string value)
        {
            try
            {
                // The bare catch turns every parse failure into default(T), the enum's zero value.
                // Null, empty, unknown names and out-of-range numbers all end up there, so a bad
                // value is indistinguishable from a real zero member.
                return (T)Enum.Parse(typeof(T), value, true);
            }
            catch
            {
                return default(T);
            }
        }
        
        /// <summary>
        /// Implicit widening, lossless for every int.
        /// </summary>
        public static long intToLong(int value)
        {
            return value;
        }

        /// <summary>
        /// Any nonzero value is true: 0 gives false, while 1, 2 and -1 all give true.
        /// </summary>
        public static bool intToBool(int value)
        {
            return value != 0;
        }
    
    }

}
