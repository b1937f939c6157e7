/*
 * Declares the game's shared enumerations and no executable code: item and stock identifiers,
 * animation motion states, sound keys, scenes, currencies, quest and upgrade states, server
 * commands, error codes and build targets. A member without an initializer takes the previous
 * member's value plus one, and the first such member takes 0. Inserting or reordering members in
 * those enums therefore shifts every later number, which changes what any stored or transmitted
 * number means. Several types use -1 for their "none" member, so in those types the default value
 * 0 of an unassigned field is a real member rather than "none".
 */
using UnityEngine;

/// <summary>
/// Values 1 to 16 are set explicitly, so reordering the members keeps their numbers. NONE = 0 is
/// also the value an unassigned field of this type holds.
/// </summary>
public enum NORMA_MOTION
{
	NONE = 0,
	
    STAR_1 = 1,
	STAR_2 = 2,		
	STAR_3 = 3,
    ANGRY = 4,
    FAIL = 5,
    FIGHTING = 6,
    HELLO = 7,
    REFER_0 = 8,
    REFER_1 = 9,
    REFER_2 = 10,
    REFER_3 = 11,
    SURSPISE = 12,
    IDLE = 13,
    ANGRY_IDLE = 14,
    SURSPISE_IDLE = 15,
    FIGHTING_IDLE = 16
}

/// <summary>
/// Only None is set explicitly and the rest count up from it, so Machine is 1, Table is 4 and
/// Customer is 11.
/// </summary>
public enum ItemTypes
{
	None = 0,
	Machine,
	Product,
	Bowl_Product,
	Table,
	Bowl,
	Sauce,
	Goods,
	Interior,
	Waste,
	Area,
	Customer
}

/// <summary>
/// None is -1, so the count starts with IT_0001 = 0. An unassigned field of this type therefore
/// reads as IT_0001, not None. Counting on, IT_1000 is 12, IT_1001 is 13, ITI_0001 is 14 and
/// ITI_0012 is 25.
/// </summary>
public enum InGameItems
{
	None = -1,
	IT_0001,
    IT_0002,
   	IT_0003,
    IT_0004,
    IT_0005,
    IT_0006,
    IT_0007,
    IT_0008,
    IT_0009,
    IT_0010,
    IT_0011,
    IT_0012,
    IT_1000,
    IT_1001,
   	ITI_0001,
    ITI_0002,
   	ITI_0003,
    ITI_0004,
    ITI_0005,
    ITI_0006,
    ITI_0007,
    ITI_0008,
    ITI_0009,
    ITI_0010,
    ITI_0011,
    ITI_0012,
}

/// <summary>
/// Implicit values: GOOGLE 0, IOS 1, WEBGL 2. These differ from MARKET, where IOS is 2, so
/// converting between the two types by number does not keep the meaning.
/// </summary>
public enum Platforms
{
	GOOGLE,
	IOS,
    WEBGL
}

/// <summary>
/// Internal, so only code in the same assembly can use it. NONE = 0 is the default state.
/// </summary>
internal enum SOUND_STAGE
{
	NONE,
	PLAY,
	STOP,
	PAUSE
}

public enum SOUND_TYPE
{
	BGM,
	EFFECT
}

/// <summary>
/// No member has an initializer, so COFFEE_BGM_SND is 0 and the 91 members run to X_BT_SND = 90. A
/// sound inserted anywhere but the end renumbers every sound after it.
/// </summary>
public enum SND
{
    COFFEE_BGM_SND,
    CUP_SET_SND,
    ESPRESO_MACHINE_SND,
    ICE_DROP_SND,
    LIQUID_DROP_SND,
    MILKSTEAM_MACHINE_SND,
    MIXER_MACHINE_SND,
    OVEN_MACHINE_SND,
    WHIPPING_SND,
    BOIL_SND,
    DISH_SET_SND,
    PASTA_BGM_SND,
    PASTA_MAKE_SND,
    PASTA_WINE_SND,
    PIZZA_SND,
    SOUCE_MOVE_SND,
    PASTA_DISH_PLUS_SND,
    PASTA_DISH_IN_SND,
    GRILL_WINE_SND,
    ONION_FRY_SND,
    ONION_MAKE_SND,
    SOUCE_OUT_SND,
    STEAK_BGM_SND,
    STEAK_BURNING_SND,
    STEAK_DISH_SND,
    STEAK_GETIN_SND,
    STEAK_MOVE_SND,
    GRILL_DISH_PLUS_SND,
    FISH_EGG_SND,
    FISH_SND,
    GREEN_TEA_SND,
    LAVER_SND,
    RICE_MACHINE_FINISH_SND,
    RICE_MACHINE_START_SND,
    RICE_SND,
    SHRIMP_FRY_SND,
    SUSHI_BGM_SND,
    SUSHI_FINISH_SND,
    SUSHI_FRY_SND,
    SUSHI_MOVE_SND,
    WASABI_SND,
    BURNING_SND,
    CAN_SND,
    CLOSE_ALARM_SND,
    DAILY_CHECK_SND,
    DOG_SND,
    DOG_FAIL_SND,
    DOG_FEED_SND,
    DOG_GOOD_SND,
    DOG_HOUSE_SND,
    DOG_RUN_SNG,
    FOOD_SERVING_SND,
    GAME_START_SND,
    GIFT_GET_SND,
    GUEST_EVENT_1_SND,
    GUEST_EVENT_2_SND,
    GUEST_EVENT_3_SND,
    GUEST_EVENT_4_SND,
    GUEST_IN_SND,
    INTOR_STAGE_SND,
    ITEM_BUY_SND,
    ITEM_ON_OFF_SND,
    LACK_SND,
    LUCKYBALL_SND,
    LUCKYBALL_CHECK_SND,
    LUCKYBALL_MACHINE_SND,
    LUCKYBALL_PRIZE_SND,
    LUCKYBALL_ROLLING_SND,
    LUCKYBALL_SORRY_SND,
    MAIL_SND,
    MISS_SERVING_SND,
    MONEY_GET_SND,
    QUEST_SND,
    RECIPE_BT_SND,
    RESTAURANT_SND,
    RESTAURANT_BT_SND,
    REST_GET_MONEY_SND,
    REST_LEVELUP_SND,
    RESULT_COUNT_SND,
    RESULT_FALE_SND,
    RESULT_NEW_RECORD_SND,
    RESULT_STAR_SND,
    SELECT_BT_SND,
    STAGE_BT_SND,
    TIMEOVER_SND,
    TITLE_SND,
    UPGRADE_SND,
    UPGRADE_BT_SND,
    WASTE_SND,
    WORLD_MAP_SND,
    X_BT_SND
}

public enum SCENE_TYPE
{
	// 씬 타입
	NONE,
	WORLD,
	STAGE
}

/// <summary>
/// Implicit values from NONE = 0 up to RESUME = 6. SCENE.WORLD is 3 while SCENE_TYPE.WORLD is 1, so
/// the two types cannot be swapped by casting the number.
/// </summary>
public enum SCENE
{
	NONE,
    TITLE,
    INTRO,
    WORLD,
    GAME,
    CIRCLE_STAGE,
    RESUME
}

/// <summary>
/// NONE is -1, so FIRST through FOURTH take 0 to 3, and an unassigned field reads as FIRST.
/// </summary>
public enum TABLE_TYPE
{
	NONE = -1,
    FIRST = 0,
    SECOND,
    THIRD,
    FOURTH
}

public enum QUEST_ICON_MOTION
{
    NONE = 0,
    PROCEEDING,
    COMPLETE
}

public enum MC_MOTION
{
	NONE = 0,
    HI_1,
    HI_2,
    WAIT_0,
    WAIT_1,
    WAIT_2,
    TOUCH,
    TOUCH_WAIT,
    IN,
    OUT,
    GOOD,
    BAD
}

public enum LUCKMAN_MOTION
{
    NONE = 0,
    WAIT,
    FREE,
    TOUCH
}

/// <summary>
/// Same shape as LUCKMAN_MOTION but with START in place of FREE. Both give WAIT the value 1 in
/// LUCKMAN_MOTION and 2 here, so equal names do not mean equal numbers.
/// </summary>
public enum MONEY_MOTION
{
    NONE = 0,
    START,
    WAIT,
    TOUCH
}

public enum FREE_TICKET_MOTION
{
    NONE = 0,
    WAIT,
    TOUCH
}

public enum SaleState
{
    NotReady = 0,
    Sale,
    SoldOut
}

public enum MailTypes
{
    LOCAL = 0,
    SERVER = 1,
    CDN = 2,
}

public enum MentType
{
    None = 0,
    Normal = 1,
    Alert = 2,
    Praise = 3,
    Angry = 4,
    Wrong = 5,
}

public enum STUFF_TYPE
{
    NONE = 0,
    TK2DSPRITE,
    SPINE
}

/// <summary>
/// None is -1, so Gem is the default 0 of an unassigned field. ShopItems uses the opposite
/// numbering (Coin 0, Gem 1), so a number cast from one type into the other swaps Gem and Coin.
/// </summary>
public enum MoneyTypes
{
    None        = -1,
	Gem        	= 0,
    Coin       	= 1,
    Ticket   	= 2,
}

/// <summary>
/// NoQuest (-1) and None (0) are distinct states, and an unassigned field reads as None.
/// </summary>
public enum GuestQuestStatus
{
    NoQuest = -1,
    None = 0,
    NotEnought = 1,
    Complete = 2,
}

/// <summary>
/// NotEnought and Complete share the numbers 1 and 2 with GuestQuestStatus, but NoQuest is 0 here
/// and -1 there. A cast by number from this type therefore turns NoQuest into
/// GuestQuestStatus.None. OtherQuest (3) has no counterpart there.
/// </summary>
public enum QuestTriggerResult
{
    NoQuest = 0,
    NotEnought = 1,
    Complete = 2,
    OtherQuest = 3,
}

/// <summary>
/// None is -1, so OperationTime is 0 and is what an unassigned field holds. Bonus is 5.
/// </summary>
public enum UpgradeAttribute
{
    None = -1,
    OperationTime = 0,
    Slot = 1,
    Price = 2,
    PlayTime = 3,
    WaitTime = 4,
    Bonus = 5
}

public enum UpgradeType
{
    None = 0,
    Kitchen = 1,
    Interior = 2
}



/// <summary>
/// MAX is 7, equal to the count of members before it (NONE through WAIT_2).
/// </summary>
public enum WORLD_CHAR_MOTION
{
    NONE = 0,
    GOOD,
    HAPPY,
    MOVE,
    WAIT_0,
    WAIT_1,
    WAIT_2,
    MAX
}



/// <summary>
/// Implicit values put BALL_1 to BALL_4 at 3 to 6 and OUT at 7.
/// </summary>
public enum POWERBALL_MACHINE_MOTION
{
    NONE = 0,
    IN,
    START,
    BALL_1,
    BALL_2,
    BALL_3,
    BALL_4,
    OUT
}



/// <summary>
/// FREE is 0 and COIN is 1, which is the reverse of PowerBallItems, where SPIN_COIN is 0 and
/// SPIN_FREE is 1. A direct cast by number turns SPIN_KIND.FREE into PowerBallItems.SPIN_COIN.
/// </summary>
public enum SPIN_KIND
{
    FREE = 0,
    COIN,
    TICKET
}

/// <summary>
/// SPIN_TICKET is 2 in both this type and SPIN_KIND. MATCH_1 to MATCH_4 follow at 3 to 6.
/// </summary>
public enum PowerBallItems
{
    SPIN_COIN = 0,
    SPIN_FREE,
    SPIN_TICKET,
    MATCH_1,
    MATCH_2,
    MATCH_3,
    MATCH_4
}

/// <summary>
/// Values equal the digits in each name, from GB_0000 = 0 to GB_0003 = 3.
/// </summary>
public enum StageGiftBox
{
	GB_0000 = 0,
	GB_0001,
	GB_0002,
	GB_0003
}

public enum STAGE_OPEN_TYPE
{
    STUFF = 0,
    CUSTOMER,
    EVENT
}

/// <summary>
/// READY 1, BOIL 2, COMPLETE 3, END 4, with NONE as the default.
/// </summary>
public enum NOODLE_MOTION
{
    NONE = 0,
    READY,
    BOIL,
    COMPLETE,
    END
}

/// <summary>
/// WAIT is 1 and FAIL is 5. PASTAPAN_MOTION.COMPLETE is 4, while NOODLE_MOTION.COMPLETE is 3.
/// </summary>
public enum PASTAPAN_MOTION
{
    NONE = 0,
    WAIT,
    READY,
    COOKING,
    COMPLETE,
    FAIL
}

/// <summary>
/// ZERO to FOUR take the values 4 to 8, so each count is its member's number minus 4; for example,
/// TWO is 6.
/// </summary>
public enum WINNING_TABLE_MOTION
{
    NONE = 0,
    HI_1,
    HI_2,
    WAIT,
    ZERO,
    ONE,
    TWO,
    THREE,
    FOUR
}

public enum LocalMailSendCase
{
    STAGE = 0,
    FACEBOOK,
    ACHIVES
}

public enum LocalMailChecker
{
    NEW = 0,
    READ,
    REMOVE
}

/// <summary>
/// Up to MA_0021 = 20, each value is the name's digits minus one. MA_2001 continues at 21 and
/// MA_2005 ends at 25, so from there on the value cannot be read off the name.
/// </summary>
public enum LocalMailID
{
    MA_0001 = 0,
    MA_0002 = 1,
    MA_0003 = 2,
    MA_0004 = 3,
    MA_0005 = 4,
    MA_0006 = 5,
    MA_0007 = 6,
    MA_0008 = 7,
    MA_0009 = 8,
    MA_0010 = 9,
    MA_0011 = 10,
    MA_0012 = 11,
    MA_0013 = 12,
    MA_0014 = 13,
    MA_0015 = 14,
    MA_0016 = 15,
    MA_0017 = 16,
    MA_0018 = 17,
    MA_0019 = 18,
    MA_0020 = 19,
    MA_0021 = 20,
    MA_2001 = 21,
    MA_2002 = 22,
    MA_2003 = 23,
    MA_2004 = 24,
    MA_2005 = 25
}

public enum LOCAL_PUSH
{
    FREE_TICKET = 0,
    TAX = 1
}

public enum FEEL_EFFECT_TYPE
{
    NONE = 0,
    SONG,
    SCARE
}

public enum MONEY_EFFECT
{
    NOT_TIP = 0,
    TIP_50,
    TIP_100
}

/// <summary>
/// Every value is explicit, from Database 0 to FaceBookReciveRewardTicket 7.
/// </summary>
public enum SettingType
{
	Database					= 0,
	AdWatchCoolTime				= 1,
	TrashMaxCount				= 2,
	TrashGenerateTime			= 3,
	FaceBookSendCoolTime		= 4,
	FaceBookSendCount			= 5,
	FaceBookSendRewardCoin		= 6,
	FaceBookReciveRewardTicket	= 7
}

/// <summary>
/// Values are explicit and consecutive from None = 0 to G_4013 = 129, but the names skip numbers.
/// For example, G_1011 is 11 while G_1014 is 12, and G_4009 is 126 while G_4011 is 127, so a name's
/// digits do not give its value. C# accepts duplicate enum values, so a member inserted mid-list
/// with the next number would share that number with an existing member without any compile error.
/// </summary>
public enum GoodsItems {
    None = 0,
    G_1001 = 1,
    G_1002 = 2,
    G_1003 = 3,
    G_1004 = 4,
    G_1005 = 5,
    G_1006 = 6,
    G_1007 = 7,
    G_1008 = 8,
    G_1009 = 9,
    G_1010 = 10,
    G_1011 = 11,
    G_1014 = 12,
    G_1015 = 13,
    G_2001 = 14,
    G_2002 = 15,
    G_2003 = 16,
    G_2004 = 17,
    G_2005 = 18,
    G_2006 = 19,
    G_2007 = 20,
    G_2008 = 21,
    G_2009 = 22,
    G_2010 = 23,
    G_2011 = 24,
    G_2012 = 25,
    G_2013 = 26,
    G_2014 = 27,
    G_2015 = 28,
    G_2016 = 29,
    G_2017 = 30,
    G_2018 = 31,
    G_2019 = 32,
    G_2020 = 33,
    G_2021 = 34,
    G_2022 = 35,
    G_2023 = 36,
    G_2024 = 37,
    G_2025 = 38,
    G_2026 = 39,
    G_2027 = 40,
    G_2028 = 41,
    G_2029 = 42,
    G_2030 = 43,
    G_3001 = 44,
    G_3002 = 45,
    G_3003 = 46,
    G_3004 = 47,
    G_3005 = 48,
    G_3006 = 49,
    G_3007 = 50,
    G_3008 = 51,
    G_3009 = 52,
    G_3010 = 53,
    G_3011 = 54,
    G_3012 = 55,
    G_3013 = 56,
    G_3014 = 57,
    G_3015 = 58,
    G_3016 = 59,
    G_3017 = 60,
    G_3018 = 61,
    G_3019 = 62,
    G_3020 = 63,
    G_3021 = 64,
    G_3022 = 65,
    G_3023 = 66,
    G_3024 = 67,
    G_3025 = 68,
    G_3026 = 69,
    G_3027 = 70,
    G_3028 = 71,
    G_3029 = 72,
    G_3030 = 73,
    G_3031 = 74,
    G_3032 = 75,
    G_3033 = 76,
    G_3034 = 77,
    G_3035 = 78,
    G_3036 = 79,
    G_3037 = 80,
    G_3038 = 81,
    G_3039 = 82,
    G_3040 = 83,
    G_3041 = 84,
    G_3042 = 85,
    G_3043 = 86,
    G_3044 = 87,
    G_3045 = 88,
    G_3046 = 89,
    G_3047 = 90,
    G_3048 = 91,
    G_3049 = 92,
    G_3050 = 93,
    G_3051 = 94,
    G_3052 = 95,
    G_3053 = 96,
    G_3054 = 97,
    G_3055 = 98,
    G_3056 = 99,
    G_3057 = 100,
    G_3058 = 101,
    G_3059 = 102,
    G_3060 = 103,
    G_3061 = 104,
    G_3062 = 105,
    G_3063 = 106,
    G_3064 = 107,
    G_3065 = 108,
    G_3066 = 109,
    G_3067 = 110,
    G_3068 = 111,
    G_3069 = 112,
    G_3070 = 113,
    G_3071 = 114,
    G_3072 = 115,
    G_3073 = 116,
    G_3074 = 117,
    G_4001 = 118,
    G_4002 = 119,
    G_4003 = 120,
    G_4004 = 121,
    G_4005 = 122,
    G_4006 = 123,
    G_4007 = 124,
    G_4008 = 125,
    G_4009 = 126,
    G_4011 = 127,
    G_4012 = 128,
    G_4013 = 129
}

public enum GoodsType {
    None = 0,
    Combine = 1,
    Completion = 2
}

/// <summary>
/// Values equal the last two digits of each name, from GQ_1001 = 1 to GQ_1024 = 24.
/// </summary>
public enum GuestQuestItems {
    None = 0,
    GQ_1001 = 1,
    GQ_1002 = 2,
    GQ_1003 = 3,
    GQ_1004 = 4,
    GQ_1005 = 5,
    GQ_1006 = 6,
    GQ_1007 = 7,
    GQ_1008 = 8,
    GQ_1009 = 9,
    GQ_1010 = 10,
    GQ_1011 = 11,
    GQ_1012 = 12,
    GQ_1013 = 13,
    GQ_1014 = 14,
    GQ_1015 = 15,
    GQ_1016 = 16,
    GQ_1017 = 17,
    GQ_1018 = 18,
    GQ_1019 = 19,
    GQ_1020 = 20,
    GQ_1021 = 21,
    GQ_1022 = 22,
    GQ_1023 = 23,
    GQ_1024 = 24
}

/// <summary>
/// The groups follow on without gaps: C_0008 is 8, C_1001 is 9, C_1008 is 16 and C_2001 is 17.
/// </summary>
public enum GuestItems {
    None = 0,
    C_0001 = 1,
    C_0002 = 2,
    C_0003 = 3,
    C_0004 = 4,
    C_0005 = 5,
    C_0006 = 6,
    C_0007 = 7,
    C_0008 = 8,
    C_1001 = 9,
    C_1002 = 10,
    C_1003 = 11,
    C_1004 = 12,
    C_1005 = 13,
    C_1006 = 14,
    C_1007 = 15,
    C_1008 = 16,
    C_2001 = 17,
    C_2002 = 18,
    C_2003 = 19,
    C_2004 = 20,
    C_2005 = 21,
    C_2006 = 22
}

/// <summary>
/// Six members per group in sequence, so I_2001 is 7, I_3001 is 13 and I_4001 is 19.
/// </summary>
public enum InteriorItems {
    None = 0,
    I_1001 = 1,
    I_1002 = 2,
    I_1003 = 3,
    I_1004 = 4,
    I_1005 = 5,
    I_1006 = 6,
    I_2001 = 7,
    I_2002 = 8,
    I_2003 = 9,
    I_2004 = 10,
    I_2005 = 11,
    I_2006 = 12,
    I_3001 = 13,
    I_3002 = 14,
    I_3003 = 15,
    I_3004 = 16,
    I_3005 = 17,
    I_3006 = 18,
    I_4001 = 19,
    I_4002 = 20,
    I_4003 = 21,
    I_4004 = 22,
    I_4005 = 23,
    I_4006 = 24
}

/// <summary>
/// BP_4001 follows BP_1016 at 17, so values continue regardless of the jump in the names.
/// </summary>
public enum ProductItems {
    None = 0,
    BP_1001 = 1,
    BP_1002 = 2,
    BP_1003 = 3,
    BP_1004 = 4,
    BP_1005 = 5,
    BP_1006 = 6,
    BP_1007 = 7,
    BP_1008 = 8,
    BP_1009 = 9,
    BP_1010 = 10,
    BP_1011 = 11,
    BP_1012 = 12,
    BP_1013 = 13,
    BP_1014 = 14,
    BP_1015 = 15,
    BP_1016 = 16,
    BP_4001 = 17,
    BP_4002 = 18,
    BP_4003 = 19,
    BP_4004 = 20,
    BP_4005 = 21,
    BP_4006 = 22,
    BP_4007 = 23
}

/// <summary>
/// Group sizes are 4, 4, 3 and 6, so M_2001 is 5, M_3001 is 9 and M_4001 is 12.
/// </summary>
public enum MachineItems {
    None = 0,
    M_1001 = 1,
    M_1002 = 2,
    M_1003 = 3,
    M_1004 = 4,
    M_2001 = 5,
    M_2002 = 6,
    M_2003 = 7,
    M_2004 = 8,
    M_3001 = 9,
    M_3002 = 10,
    M_3003 = 11,
    M_4001 = 12,
    M_4002 = 13,
    M_4003 = 14,
    M_4004 = 15,
    M_4005 = 16,
    M_4006 = 17
}

public enum ShopItems {
    Coin = 0,
    Gem = 1,
    Energy = 2
}

/// <summary>
/// S_1017 follows S_1014 at 15, and S_4025 follows S_4016 at 68, so the names' digits skip while
/// the values do not.
/// </summary>
public enum StuffItems {
    None = 0,
    S_1001 = 1,
    S_1002 = 2,
    S_1003 = 3,
    S_1004 = 4,
    S_1005 = 5,
    S_1006 = 6,
    S_1007 = 7,
    S_1008 = 8,
    S_1009 = 9,
    S_1010 = 10,
    S_1011 = 11,
    S_1012 = 12,
    S_1013 = 13,
    S_1014 = 14,
    S_1017 = 15,
    S_1018 = 16,
    S_2001 = 17,
    S_2002 = 18,
    S_2003 = 19,
    S_2004 = 20,
    S_2005 = 21,
    S_2006 = 22,
    S_2007 = 23,
    S_2008 = 24,
    S_2009 = 25,
    S_2010 = 26,
    S_2011 = 27,
    S_2012 = 28,
    S_2013 = 29,
    S_2014 = 30,
    S_2015 = 31,
    S_2016 = 32,
    S_2017 = 33,
    S_2018 = 34,
    S_2019 = 35,
    S_2020 = 36,
    S_2021 = 37,
    S_3001 = 38,
    S_3002 = 39,
    S_3003 = 40,
    S_3004 = 41,
    S_3005 = 42,
    S_3006 = 43,
    S_3007 = 44,
    S_3008 = 45,
    S_3009 = 46,
    S_3010 = 47,
    S_3011 = 48,
    S_3012 = 49,
    S_3013 = 50,
    S_3014 = 51,
    S_4001 = 52,
    S_4002 = 53,
    S_4003 = 54,
    S_4004 = 55,
    S_4005 = 56,
    S_4006 = 57,
    S_4007 = 58,
    S_4008 = 59,
    S_4009 = 60,
    S_4010 = 61,
    S_4011 = 62,
    S_4012 = 63,
    S_4013 = 64,
    S_4014 = 65,
    S_4015 = 66,
    S_4016 = 67,
    S_4025 = 68,
    S_4026 = 69
}

/// <summary>
/// T_0000 is 1, not 0, because None takes 0.
/// </summary>
public enum TableItems {
    None = 0,
    T_0000 = 1,
    T_1001 = 2,
    T_2001 = 3,
    T_3001 = 4
}


/// <summary>
/// ANDROID 1, IOS 2, FACEBOOK 3, with NONE = 0 as the default.
/// </summary>
public enum MARKET
{
    NONE = 0,
    ANDROID,
    IOS,
    FACEBOOK
}

public enum FX_Effect
{
	None = 0,
    FX_B_1001 = 1,
    FX_B_1002 = 2,
    FX_B_1003 = 3,
    FX_B_1004 = 4
}

/// <summary>
/// Internal, and numbered unlike MentType: ALERT is 1 here but 2 there, and ANGRY is 3 here but 4
/// there. A number cannot be moved between the two types unchanged.
/// </summary>
internal enum MENT_TYPE
{
    NORMAL = 0,
    ALERT,
    HAPPY,
    ANGRY,
    MIS_SERVICE
}

/// <summary>
/// FAIL is 0, so an unassigned step reads as FAIL. STEP1 to STEP5 are 1 to 5 and COMPLATE is 6.
/// </summary>
internal enum GoodsMakingStep
{
    FAIL = 0,
    STEP1,
    STEP2,
    STEP3,
    STEP4,
    STEP5,
    COMPLATE
}

public enum FONT_TYPE
{
    None = 0,
    NANUMGOTHICBOLD,
    CHILDREN_DAY_M,
    NOTOSANS_KR
}

internal enum FACEBOOK_ID_STATE
{
	NONE = 0,
	MATCH, //maching fulladdress & same facebook id
	NEW_ID
}

/// <summary>
/// Ment 0, Action 1, CamaraMove 2, with Ment as the default.
/// </summary>
public enum TutorialTypes
{
	Ment,
	Action,
	CamaraMove
}

public enum TutorialCharPos
{
	Left,
	Right
}

/// <summary>
/// Values are explicit and run 0 to 6 in order.
/// </summary>
public enum HashItems
{
    AREAS    = 0,
    USER     = 1,
    QUEST    = 2,
    MAILBOX  = 3,
    POSTBOX  = 4,
    STAGES   = 5,
    ITEMS    = 6
}

/// <summary>
/// NO_ERROR = 0 is the default. Casting an int with no member here still yields an Errors value,
/// whose ToString is just the number; for example, 402 prints as "402".
/// </summary>
public enum Errors
{
    NO_ERROR = 0,
    
    // request parameters
    FIELD_EMPTY                                 = 1000,
    PARAMETER_INVALID_VALUE                     = 1001,
    LOST_CONNECTION								= 1002,
    MIS_MATCH_HASH								= 1003,
    
    // room handler
    NOT_JOIN                                    = 2000,
    ALREADY_JOINED                              = 2001,
    
    // action
    NOT_EXIST_AREA                              = 3000,
    NOT_EXIST_ITEM                              = 3010,
    ITEM_LEVEL_MAX                              = 3011,
    NOT_ACCEPT_MONEY                            = 3100,
    NOT_ENOUGHT_GEM                             = 3101,
    NOT_ENOUGHT_COIN                            = 3102,
    NOT_ENOUGHT_TICKET                          = 3103,
    NOT_ENOUGHT_STARS                           = 3104,
    NOT_TRY_PRE_STAGE                           = 3200,
    STAGE_INDEX_ERROR                           = 3201,
    SCORE_HACK                                  = 3203,
    AREA_OPENED                                 = 3300,
    AREA_NOT_OPENED                             = 3301,
    NOT_ACCEPT_QUEST                            = 3400,
    TODAY_QUEST_CANCLE                          = 3401,
    NOT_ENOUGHT_QUEST_COUNT                     = 3402,
    UNKNOWN_ACHIVES                             = 3500,
    UNKNOWN_FRIEND                              = 3600,
    NOT_FOUND_PRODUCT                           = 3700,
    NOT_FOUND_PAYLOAD                           = 3701,
    INVALID_ANDROID_PURCHASE_DATA               = 3702,
    INVALID_IOS_PURCHASE_DATA                   = 3703,
    INVALID_REWARD_CODE                         = 3800,
    NOT_FOR_MY_CODE                             = 3801,
    USED_REWARD_CODE                            = 3802,
    NOT_ENOUGHT_CLEARED_STAGE                   = 3900,
    BUYED_ITEM                                  = 3901,
    
    // Mini game
    POWERBALL_MISMATCH_COUNT                    = 4000,
    POWERBALL_NOT_ENOUGHT_TIME                  = 4001,
    POWERBALL_KIND_DENY                         = 4002,
    RESTAURANT_NOT_ENOUGHT_TIME                 = 4100,
    E_CANT_WATCH_ADS                            = 4101,
    
    // Ceremony
    QUEST_ACCEPT_FIRST                          = 4200,
    QUEST_MORE_COUNT                            = 4201,
    QUEST_TRIGGER_MISMATCH                      = 4202,
    
    // client local error code
    NOT_SELECTED_AREA							= 20001,
    UNSTABLE_NETWORK				            = 30002,
    DUPLECATION_CMD								= 30003,
    
    // http result & local client not connection code
    BAD_REQUEST                         =   400,    // (Bad Request) invalid or malformed request.
	UNAUTHORIZED                        =   401,    // (Unauthorized) authentication failed. Usually this means you missed include a valid access token in the request.
	FORBIDDEN                           =   403,    // (Forbidden) the request is refused. Check if the request is correctly formed, and you have appropriate permission to access the API.
	NOT_FOUND                           =   404,    // (Not Found) the requested resource Not Found on the server.
	METHOD_NOT_ALLOWED                  =   405,    // (Method Not Allowed) the request has a method which is not allowed on the API endpoint.
	NOT_ACCEPTABLE                      =   406,    // (Not Acceptable) the requested resource is capable of generating only content not acceptable according to the Accept headers sent in the request.
	INTERNAL_SERVER_ERROR               =   500,    // (Server Error) something is broken at server.
	NOT_IMPLEMENTED                     =   501,    // (Not Implemented)
	BAD_GATEWAY                         =   502,    // (Bad Gateway)
	SERVICE_UNAVAILABLE                 =   503,    // (Service Unavailable) API service temporarily unavailable. Try again later.
	GATEWAY_TIMEOUT                     =   504,    // (Timeout)
}

/// <summary>
/// Server commands; ModelManager.MakeUrl gives each its path, and CheckUrl wants exactly these.
/// </summary>
public enum Cmds
{
    /// <summary>
    /// No member has an initializer, so ACCOUNT_SESSION is 0 and the 33 commands run to POST_MAIL =
    /// 32. A command's number depends only on its position.
    /// </summary>
    ACCOUNT_SESSION,
    ACCOUNT_NEW,
    USER_INFO,
    ITEM_INFO,
    ITEM_UPGRADE,
    ITEM_UPGRADE_FREE,
    STAGE_INFO,
    STAGE_CLEAR,
    AREA_INFO,
    AREA_BUY,
    DAILY,
    INGAME_ITEM,
    FACEBOOK,
    FRIEND_SCORE,
    SHOP_INFO,
    SHOP_CANCLE,
    SHOP_TESTER,
    SHOP_ANDROID,
    SHOP_IOS,
    SHOP_FACEBOOK,
    SHOP_ITEM,
    REWARD_CODE,
    POWERBALL_SPIN,
    WATCH_ADS,
    STREET_CLEANING,
    FACEBOOK_SOCIAL,
    DAILY_INCOME,
    QUEST,
    QUEST_TRIGGER,
    QUEST_UPDATE,
    QUEST_REWARD,
    PUPPY,
    POST_MAIL
}

/// <summary>
/// Wire encoding of a packet: Base64 for the session request, Rijndael for the rest.
/// </summary>
public enum EncodingType
{
    /// <summary>
    /// Base64 is 0, so an unassigned EncodingType field reads as Base64.
    /// </summary>
    Base64,
    Rijndael
}

/// <summary>
/// Server target of the build; Network.SetIP picks the addresses by it.
/// </summary>
public enum COMPILE
{
    /// <summary>
    /// AWS_TEST is 0 and PRODUCT is 4, so an unassigned COMPILE field reads as AWS_TEST.
    /// </summary>
    AWS_TEST,
    AWS_DEV,
    AWS_CANVAS_DEV,
    AWS_CANVAS_PRODUCT,
    PRODUCT
}

/// <summary>
/// B_2001 is 4, B_3001 is 5 and B_4001 is 6.
/// </summary>
public enum BowlItems {
    None = 0,
    B_1001 = 1,
    B_1002 = 2,
    B_1003 = 3,
    B_2001 = 4,
    B_3001 = 5,
    B_4001 = 6,
}

public enum AchivementItems {
    /// <summary>
    /// None is the only member, so any other number cast to this type has no name.
    /// </summary>
    None = 0,
}

/// <summary>
/// Guest trait, compared as a number with the guest data's "hurdle" (0 = none).
/// </summary>
public enum CUSTOMER_FEATURE
{
    /// <summary>
    /// No member is 0, so the default value of this type matches no named trait. The values run 1
    /// to 12 without gaps.
    /// </summary>
    ALONE_WAITTIME_BUFF = 1,
    ALL_WAITTIME_DEBUFF = 2,
    ALONE_WAITTIME_DEBUFF = 3,
    ALL_WAITTIME_BUFF = 4,
    ALL_CLEAN_WAITTIME_BUFF = 5,
    EXTEND_TIME = 6,
    HIDE_ORDER = 7,
    ORDER_ALL = 8,
    ORDER_FIRST = 9,
    TWO_CHOICE = 10,
    TIP_2X = 11,
    PLAYTIME_BUFF = 12
}

/// <summary>
/// Price option of an area purchase, sent as "open_type"; 0 is the free first area.
/// </summary>
public enum AreaBuyTypes
{
    /// <summary>
    /// No member names 0, so the value 0 can only appear as an unnamed value of this type.
    /// </summary>
    AREA_BUY_1 = 1,
    AREA_BUY_2 = 2,
    AREA_BUY_3 = 3,
    AREA_BUY_4 = 4
}

public enum BALLOON_TYPE
{
    ORDER,
    MENT
}

public enum CAMERA_DIR
{
    STOP,
    LEFT,
    RIGHT
}

public enum CAN_MOTION
{
    WAIT,
    TOUCH,
    GET
}

/// <summary>
/// There is no NONE member, so an unassigned field reads as WAIT (0). LOG_OFF is 3.
/// </summary>
public enum BENCH_MOTION
{
    WAIT,
    TOUCH,
    GIFT,
    LOG_OFF
}

public enum BEEF_MOTION
{
    /// <summary>
    /// Each doneness level pairs two members, so BLUE_WAIT to WELLDONE_DANGRY take 1 to 8 and FAIL
    /// is 9.
    /// </summary>
    NONE,
    BLUE_WAIT,
    BLUE_ROTATE,
    RARE_WAIT,
    RARE_ROTATE,
    MEDIUM_WAIT,
    MEDIUM_ROTATE,
    WELLDONE_WAIT,
    WELLDONE_DANGRY,
    FAIL
}

public enum BALLBOX_MOTION
{
    WAIT,
    IN,
    OUT
}

public enum BOX_MOTION
{
    /// <summary>
    /// NONE 0, WAIT 1, OPEN 2, REWARD 3. BALLBOX_MOTION has no NONE, so its WAIT is 0.
    /// </summary>
    NONE,
    WAIT,
    OPEN,
    REWARD
}

namespace EnumTypes
{
}
