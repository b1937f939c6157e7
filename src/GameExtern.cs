using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 영역을 나타낸다.
/// </summary>
public enum AreaItems
{
	None,
	A_0001,		//"A_0001";
	A_0002,		//"A_0002";
	A_0003,		//"A_0003";
	A_0004,		//"A_0004";
}

#if DUPLICATE_ENUMS // the build keeps the copy in Enum.cs
public enum SCENE
{
	NONE,
	START,
	INTRO,
	HOME,
	GAME,
	RESUME,
	LIST,
	BACK,
	NPK_UPGRADE,
};
#endif

/// <summary>
/// 게임 외적인 관리자
/// </summary>
public class GameExtern : MonoBehaviour 
{
	private static GameExtern m_Ptr = null;
	
	/// <summary>
	/// 싱글톤
	/// </summary>
	/// <returns></returns>
	public static GameExtern GetPtr()
	{	//포인터가 널이면
		if(m_Ptr == null)
		{	//포인터 재검색
			m_Ptr = FindObjectOfType(typeof(GameExtern)) as GameExtern;
			
			//그래도 널이면
			if(m_Ptr == null)
			{	//게임 오브젝트를 생성 후 붙이기
				GameObject newObj = new GameObject("GameExtern");
				m_Ptr = newObj.AddComponent(typeof(GameExtern)) as GameExtern;
				// Only a freshly created instance is kept across scene loads. An instance found in
				// the scene is not marked here.
				DontDestroyOnLoad(newObj);
			}
		}
		return m_Ptr;
	}

	/// <summary>
	/// 배경에 있는 시간
	/// </summary>
	private const int BACKGROUND_TIME = 600;
	private AreaItems m_AreaItem;
	private int m_Stage;

	//백그라운드로 들어간 시각
	private DateTime m_BackGroundTime = default(DateTime);

	//리뷰 시에 사용되는 값들
	public int m_IsReview;			
	public int m_LastAppVersion;

	public FacebookFriendMap m_FaceBookFriend;
	public bool m_IsUpgradeShop;

	public List<InGameItems> m_UseItemList = new List<InGameItems>();		//사용할 아이템 리스트

	//각 에리어의 값들을 셋팅해 놓은 Thema Seq
	AreaItems[] m_ThemaSeq = new AreaItems[]
		{
				AreaItems.A_0003, AreaItems.A_0004, 
				AreaItems.A_0001, AreaItems.A_0002,
		};

	void Start ()
	{
	}

	void Update ()
	{
	}

	/// <summary>
	/// 백그라운드 진입/복귀 처리
	/// </summary>
	/// <param name="pause"></param>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{	//백그라운드로 들어간 시각 저장
			m_BackGroundTime = Extern.GetCurTime();

			// Only an in-game pause opens the pause UI. Other scenes only record the time.
			if(Extern.m_CurScene == SCENE.GAME)
			{
				GameManager.GetPtr().m_GameUI.ClickPauseBtn();
			}
		}
		else if(m_BackGroundTime.Ticks > 0)
		{	//오래 백그라운드에 있었으면 재시작
			// Returning after 600 seconds or more in the background restarts through the resume
			// scene instead of continuing the paused round.
			if((Extern.GetCurTime() - m_BackGroundTime).TotalSeconds >= BACKGROUND_TIME)
			{
				Extern.GoScene(SCENE.RESUME, SCENE.NONE);
			}
		}
	}

	/// <summary>
	/// 종료 시 네트워크 정리
	/// </summary>
	void OnApplicationQuit()
	{
		GameObject obj = GameObject.Find("Network");
		if(obj)
		{
			Network network = obj.GetComponent<Network>();
			network.Clear();
			Destroy(network);
		}
	}

	/// <summary>
	/// 에리어의 값들을 셋팅해 놓은 Thema Seq
	/// </summary>
	/// <value>The thema seq.</value>
	public List<AreaItems> ThemaSeq	
	{
		// Returns a fresh copy each time, so callers cannot reorder m_ThemaSeq. Each use of
		// ThemaSeq in the loop below allocates again.
		get{	return new List<AreaItems>(m_ThemaSeq);	}
	}

	/// <summary>
	/// 이전 에리어의 값 GET
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	public AreaItems GetPreviousThemaID(AreaItems item)
	{	//현재 영역이 0의 영역이면 없다.
		// The first area in the sequence has no previous one.
		if(ThemaSeq[0] == item)
			return AreaItems.None;
		
		// An area missing from the sequence leaves the index at 0 and returns the first area.
		int preThemaID = 0;
		
		for(int i = 0; i < ThemaSeq.Count; i++)
		{	//테마가 같은 테마면
			if(ThemaSeq[i] == item)
			{	//이전 테마의 ID를 넣어준다.
				preThemaID = i-1;
				break;
			}
		}
		
		// Example: A_0001 sits at index 2, so this returns index 1, which is A_0004.
		return ThemaSeq[preThemaID];
	}

	/// <summary>
	/// 테마의 이름 GET
	/// </summary>
	/// <returns>The thema name.</returns>
	/// <param name="area">Area.</param>
	public string GetThemaName(AreaItems area)
	{
		string str = string.Empty;
		
		switch(area)
		{
		case AreaItems.A_0001:
			str = Extern.GetMsg("THEMA_NAME_A_0001");
			break;
		case AreaItems.A_0002:
			str = Extern.GetMsg("THEMA_NAME_A_0002");
			break;
		case AreaItems.A_0003:
			str = Extern.GetMsg("THEMA_NAME_A_0003");
			break;
		case AreaItems.A_0004:
			str = Extern.GetMsg("THEMA_NAME_A_0004");
			break;
		default:
			str = "GetThemaName 참조";
			break;
		}
		return str;
	}

	/// <summary>
	/// Get/Set Stage
	/// </summary>
	/// <value>The stage.</value>
	public int Stage
	{
		get { return m_Stage; 	}
		set { m_Stage = value;	}
	}

	/// <summary>
	/// 영역의 String GET
	/// </summary>
	/// <returns>The area.</returns>
	public string GetAreaString()
	{
		return m_AreaItem.ToString();
	}

	/// <summary>
	/// 영역 일반화
	/// </summary>
	/// <value>The area.</value>
	public AreaItems AreaItem
	{
		get { return m_AreaItem; }
		set { m_AreaItem = value; }
	}

	/// <summary>
	/// 영역 설정
	/// </summary>
	/// <param name="area">Area.</param>
	/// <param name="stage">Stage.</param>
	public void SetAreaInfo(string area, int stage)
	{
		// Enum.Parse throws when the text is not an AreaItems name.
		m_AreaItem = (AreaItems)Enum.Parse(
			typeof(AreaItems), area );
		
		Stage = stage;
	}

	/// <summary>
	/// 확인용 박스 팝업 호출
	/// </summary>
	/// <param name="str">String.</param>
	/// <param name="yes">Yes.</param>
	/// <param name="no">No.</param>
	public static void ConfirmBox(string str, PopupCallBackFunc yes, 
		PopupCallBackFunc no = null)
	{
		DefaultPopup msg = new GameObject().AddComponent<
			DefaultPopup>();
		msg.ShowYesNoBox( str, yes, no );
	}
	
	/// <summary>
	/// Ok 하나짜리 박스 팝업 호출
	/// </summary>
	/// <param name="str">String.</param>
	/// <param name="ok">Ok.</param>
	public static void OkBox(string str, PopupCallBackFunc ok = null)
	{
		DefaultPopup msg = new GameObject().AddComponent<
			DefaultPopup>();
		msg.ShowOkBox( str, ok );
	}
	
	/// <summary>
	/// 닫기 버튼이 하나 있는 박스 팝업 호출
	/// </summary>
	/// <param name="str">String.</param>
	public static void CloseBox(string str)
	{
		DefaultPopup msg = new GameObject().AddComponent<
			DefaultPopup>();
		msg.ShowCloseBox( str );
	}

	/// <summary>
	/// 박스 나타나는 에니메이션
	/// </summary>
	/// <param name="box"></param>
	public static void AppearBox(GameObject box)
	{
		// The curve overshoots to 1.2 times the scale halfway through and settles at 1, for a
		// bounce over 0.3 s.
		AnimationCurve curve = new AnimationCurve(
			new Keyframe(0f, 0.5f, 0.5f, 0f),
			new Keyframe(0.5f, 1.2f, 1.2f, 1f),
			new Keyframe(1f, 1f, 1f, 0f)
			);
		
		TweenScale bgSwell = box.AddComponent<TweenScale>();
		bgSwell.from = new Vector3( 0f, 0f, 0f );
		bgSwell.to = new Vector3( 1f, 1f, 1f );
		bgSwell.duration = .3f;
		bgSwell.animationCurve = curve;
	}
	
	//박스 사리지는 에니메이션
	/// <summary>
	/// 박스 사리지는 애니메이션
	/// </summary>
	/// <param name="box"></param>
	/// <param name="target"></param>
	/// <param name="func"></param>
	public static void DisAppearBox(GameObject box, GameObject target, 
		string func)
	{
		TweenScale tween = box.AddComponent<TweenScale>();
		tween.from = new Vector3( 1f, 1f, 1f );
		tween.to = new Vector3( 0f, 0f, 0f );
		tween.duration = 0.1f;
		tween.method = UITweener.Method.EaseInOut;
		// When the shrink finishes, NGUI calls func by name on target.
		tween.callWhenFinished = func;
		tween.eventReceiver = target;
		
	}
	
	/// <summary>
	/// 박스의 이미지 찾기
	/// </summary>
	/// <param name="name">Name.</param>
	public static GameObject FindBoxBg(GameObject obj, string name)
	{
		UI2DSprite[] sprites = obj.GetComponentsInChildren<UI2DSprite>();
		
		foreach(UI2DSprite tex in sprites)
		{
			if(tex.name.Equals(name))
			{
				return tex.gameObject;
			}
		}
		
		return null;
	}

	/// <summary>
	/// 텍스처의 크기 변환
	/// </summary>
	/// <param name="texture"></param>
	/// <param name="src"></param>
	/// <param name="percent"></param>
	/// <param name="alpha"></param>
	public static void ChangeUITextures(UITexture texture, 
		Texture src, 
		float percent, 
		float alpha = 1)
	{
		if(src == null)
			return;
		
		texture.mainTexture = src;
		// Scales from the texture's native size. Example: a 200x100 texture at 0.5 gives 100x50.
		// The cast truncates the fraction.
		texture.width = (int)(texture.mainTexture.width * percent);
		texture.height = (int)(texture.mainTexture.height * percent);
		texture.alpha = alpha;
	}

	/// <summary>
	/// 아이템의 타입 GET
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public static ItemTypes GetItemType(string id)
	{
		ItemTypes ret = ItemTypes.None;
		
		// Only the first character decides the type, except 'B', which also reads the second to
		// tell BP products from bowls. An empty id throws, and a lone "B" throws on id[1]. Unknown
		// prefixes return None.
		switch(id[0])
		{
		case 'S': ret = ItemTypes.Sauce; 			break;
		case 'I': ret = ItemTypes.Interior; 		break;
		case 'T': ret = ItemTypes.Table; 			break;
		case 'M': ret = ItemTypes.Machine; 			break;
		case 'P': ret = ItemTypes.Product; 			break;
		
		case 'G': ret = ItemTypes.Goods; 			break;
		case 'W': ret = ItemTypes.Waste; 			break;
		case 'A': ret = ItemTypes.Area; 			break;
		case 'C': ret = ItemTypes.Customer; 		break;
			
		case 'B': if (id[1] == 'P')
					ret = ItemTypes.Bowl_Product;
				 else
					ret = ItemTypes.Bowl;
				break;
		}
		return ret;
	}

	public static StuffInfo InputSutff(StuffItems item)
	{
		ModelManager model = ModelManager.GetInstance ();
		int level = model.GetItemData ().GetPriceLv(item.ToString());
		StuffInfo info = new StuffInfo(Extern.m_JsonParse.GetItemInfo(item,level));

		return info;
	}

	public static GoodsType GetGoodsType(GoodsItems item)
	{
		// Only the goods listed here are finished dishes. Everything else is treated as a combine
		// result built from layers.
		GoodsItems[] completion = new GoodsItems[] 
		{
			GoodsItems.G_1001, GoodsItems.G_1002, GoodsItems.G_1003, GoodsItems.G_1004,
			GoodsItems.G_1005, GoodsItems.G_1006, GoodsItems.G_1007, GoodsItems.G_1008,
			GoodsItems.G_1009, GoodsItems.G_1010, GoodsItems.G_1015, 
			
			GoodsItems.G_2028, GoodsItems.G_2029, GoodsItems.G_2030,
			
			GoodsItems.G_3038, GoodsItems.G_3039,
			
			GoodsItems.G_4001, GoodsItems.G_4002, GoodsItems.G_4003, GoodsItems.G_4004, 
			GoodsItems.G_4005, GoodsItems.G_4006, GoodsItems.G_4007, GoodsItems.G_4008,
			GoodsItems.G_4009, GoodsItems.G_4011, GoodsItems.G_4012, GoodsItems.G_4013,
		};
		
		if (completion.Contains (item)) 
		{
			return GoodsType.Completion;
		} 
		else 
		{
			return GoodsType.Combine;
		}
	}

	/// <summary>
	/// A_0001 완료 이미지 가져오기
	/// </summary>
	/// <param name="goods"></param>
	/// <param name="info"></param>
	/// <param name="item"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public GameObject GetCompletionImageFromA_0001(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject display = null;
		
		PrefabInfo pInfo = GameManager.GetPtr().m_Info.GetPrefabInfo(item);
		scale = pInfo.Scale;
		display = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(display);
		
		tk2dSprite sprite = display.GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(item.ToString());
		
		sprite.transform.localPosition = new Vector3(0,pInfo.Ypos,-2);

		return display;
	}
	
	/// <summary>
	/// A_0001 결합 이미지 가져오기
	/// </summary>
	/// <param name="goods"></param>
	/// <param name="info"></param>
	/// <param name="item"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public GameObject GetCombineImageFromA_0001(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject display = null;
		
		PrefabBowlInfo pInfo = GameManager.GetPtr().m_Info.GetPrefabInfo(info.BowlInfo.ID);
		scale = pInfo.Scale;
		display = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(display);

		GoodsInfo goodInfo = GameManager.GetPtr().m_Info.GetInfo(item);
		
		tk2dSprite[] sprites = display.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites)
		{
			List<StuffItems> itemList = pInfo.GetLayer(sprite.name);
			
			foreach(StuffInfo item2 in goodInfo.StuffInfoList)
			{
				if(itemList.Contains(item2.ID))
				{
					// Combine images in this area use the "_off" sprite variant of each
					// ingredient.
					string img = string.Format("{0}{1}_off",item2.ID,item2.Image);

					sprite.SetSprite(img);

					Vector3 locPos = sprite.transform.localPosition;
					locPos.y = pInfo.Ypos;
					sprite.transform.localPosition = locPos;
					// Each ingredient is removed from its layer once drawn, so it is not drawn
					// again on a later sprite with the same name.
					pInfo.RemoveLayer(sprite.name, item2.ID);
				}
			}
		}

		return display;
	}

	/// <summary>
	/// A_0002 완료 이미지 가져오기
	/// </summary>
	/// <param name="goods"></param>
	/// <param name="info"></param>
	/// <param name="item"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public GameObject GetCompletionImageFromA_0002(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject display = null;
		
		PrefabInfo pInfo = GameManager.GetPtr().m_Info.GetPrefabInfo(item);
		scale = pInfo.Scale;

		// Uses the first ingredient's image, so StuffInfoList must not be empty.
		StuffInfo sInfo = info.StuffInfoList[0];
		string img = string.Format ("{0}{1}", sInfo.ID, sInfo.Image);

		display = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader (display);
		
		tk2dSprite sprite = display.GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(img);
		
		sprite.transform.localPosition = new Vector3(0,pInfo.Ypos,-2);
		
		return display;
	}

	/// <summary>
	/// A_0002 결합 이미지 가져오기
	/// </summary>
	/// <param name="goods"></param>
	/// <param name="info"></param>
	/// <param name="item"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public GameObject GetCombineImageFromA_0002(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{	//모델 매니저
		ModelManager model = ModelManager.GetInstance ();
		GameObject display = null;

		PrefabBowlInfo pInfo = GameManager.GetPtr().m_Info.GetPrefabInfo(
			info.BowlInfo.ID);
		scale = pInfo.Scale;
		display = Instantiate(goods) as GameObject;	
		
		MyAssetBundle.ChangeShader(display);
		GoodsInfo goodInfo = GameManager.GetPtr().m_Info.GetInfo(item);
		
		tk2dSprite[] sprites = display.GetComponentsInChildren<tk2dSprite>();
		
		foreach(tk2dSprite sprite in sprites)
		{
			if(sprite.name.Contains("Layer_"))
			{
				List<StuffItems> itemList = pInfo.GetLayer(sprite.name);
				bool showFlag = false;
				foreach(StuffInfo item2 in goodInfo.StuffInfoList)
				{	//아이템 리스트 같으면
					if(itemList.Contains(item2.ID))
					{
						string img = string.Format("{0}{1}",item2.ID,item2.Image);
						
						sprite.SetSprite(img);
						pInfo.RemoveLayer(sprite.name, item2.ID);
						showFlag = true;
					}
				}
				
				// A layer is shown only if one of this dish's ingredients belongs to it. Otherwise
				// it stays hidden.
				sprite.GetComponent<MeshRenderer>().enabled = showFlag;
				
			} else if(sprite.name.Equals("Bowl"))
			{ //그릇 레벨
				// The bowl sprite follows the price level of B_2001, for example level 3 gives
				// "B_2001_3".
				int level = model.GetItemData().GetPriceLv("B_2001");
				sprite.SetSprite("B_2001_"+level);
			}
		}
		
		return display;
	}

	/// <summary>
	/// A_0003 완료 이미지 가져오기
	/// </summary>
	/// <param name="goods"></param>
	/// <param name="info"></param>
	/// <param name="item"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public GameObject GetCompletionImageFromA_0003(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject display = null;
		
		PrefabInfo pInfo = GameManager.GetPtr().m_Info.GetPrefabInfo(item);
		scale = pInfo.Scale;
		
		StuffInfo sInfo = info.StuffInfoList[0];
		string img = string.Format ("{0}{1}", sInfo.ID, sInfo.Image);
		
		display = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader (display);
		
		tk2dSprite sprite = display.GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(img);
		
		sprite.transform.localPosition = new Vector3(0,pInfo.Ypos,-2);
		
		return display;
	}

	/// <summary>
	/// A_0003 결합 이미지 가져오기
	/// </summary>
	/// <param name="goods"></param>
	/// <param name="info"></param>
	/// <param name="item"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public GameObject GetCombineImageFromA_0003(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{	//모델 매니저
		ModelManager model = ModelManager.GetInstance ();
		GameObject display = null;
		
		PrefabBowlInfo pInfo = GameManager.GetPtr().m_Info.GetPrefabInfo(
			info.BowlInfo.ID);
		scale = pInfo.Scale;
		display = Instantiate(goods) as GameObject;	
		
		MyAssetBundle.ChangeShader(display);
		GoodsInfo goodInfo = GameManager.GetPtr().m_Info.GetInfo(item);
		
		tk2dSprite[] sprites = display.GetComponentsInChildren<tk2dSprite>();
		
		foreach(tk2dSprite sprite in sprites)
		{
			if(sprite.name.Contains("Layer_"))
			{
				List<StuffItems> itemList = pInfo.GetLayer(sprite.name);
				bool showFlag = false;
				foreach(StuffInfo item2 in goodInfo.StuffInfoList)
				{	//아이템 리스트 같으면
					if(itemList.Contains(item2.ID))
					{
						string img = string.Format("{0}{1}",item2.ID,item2.Image);
						
						sprite.SetSprite(img);
						pInfo.RemoveLayer(sprite.name, item2.ID);
						showFlag = true;
					}
				}
				
				sprite.GetComponent<MeshRenderer>().enabled = showFlag;
				
			} else if(sprite.name.Equals("Bowl"))
			{ //그릇 레벨
				// The bowl sprite follows the price level of B_3001, for example level 2 gives
				// "B_3001_2".
				int level = model.GetItemData().GetPriceLv("B_3001");
				sprite.SetSprite("B_3001_"+level);
			}
		}
		
		return display;
	}

	/// <summary>
	/// A_0004 완료 이미지 가져오기
	/// </summary>
	/// <param name="goods"></param>
	/// <param name="info"></param>
	/// <param name="item"></param>
	/// <param name="scale"></param>
	/// <returns></returns>
	public GameObject GetCompletionImageFromA_0004(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject display = null;
		
		PrefabInfo pInfo = GameManager.GetPtr().m_Info.GetPrefabInfo(item);
		scale = pInfo.Scale;

		display = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader (display);
		
		GoodsInfo goodInfo = GameManager.GetPtr().m_Info.GetInfo(item);

		string img = GetGoodsItemImage (item.ToString ());
		
		tk2dSprite sprite = display.GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(img);

		sprite.transform.localPosition = new Vector3(0,pInfo.Ypos,-2);
		
		return display;
	}

	/// <summary>
	/// Goods Item Image GET
	/// </summary>
	/// <param name="str"></param>
	/// <returns></returns>
	public string GetGoodsItemImage(string str)
	{
		//기본 토핑의 경우 1의 이미지 사용
		int lv = 1;
		
		//Goods 아이템 GET
		GoodsItems tgi = (GoodsItems)Enum.Parse(typeof(GoodsItems), str);
		
		//토핑은 그릇에 넣으나 올리지 않고 다른 재료들과 결합하여 판매
		//그러나 완성물은 중요하기 때문에 break를 걸어 둠
		StuffItems tsi = StuffItems.None;
		switch(tgi)
		{
			//녹차빙수 연유 (4005 / 4001)
		case GoodsItems.G_4001:	
			tsi = StuffItems.S_4005;		
			break;
			
			//딸기빙수 연유 (4006 / 4002)
		case GoodsItems.G_4002:	
			tsi = StuffItems.S_4006;	
			break;

			//황도빙수 연유
		case GoodsItems.G_4003:	
			tsi = StuffItems.S_4007;	
			break;

			//애플망고빙수 연유 (4008 / 4004)
		case GoodsItems.G_4004:	
			tsi = StuffItems.S_4008;	
			break;

			//팥빙수 팥
		case GoodsItems.G_4005:	
			tsi = StuffItems.S_4009;	
			break;

			//팥빙수 연유
		case GoodsItems.G_4006:	
		case GoodsItems.G_4012:
			tsi = StuffItems.S_4010;	
			break;

			//팥빙수 팥 연유
		case GoodsItems.G_4007:	
		case GoodsItems.G_4013:
			tsi = StuffItems.S_4011;	
			break;

			//초코빙수 초콜릿 (4012 / 4008)
		case GoodsItems.G_4008:	
			tsi = StuffItems.S_4012;	
			break;

			//메론빙수 메론시럽
		case GoodsItems.G_4009:	
			tsi = StuffItems.S_4014;	
			break;

			//딸기 토마토 팥빙수 딸기
		case GoodsItems.G_4011:	
			tsi = StuffItems.S_4025;	
			break;
		}
		
		// Goods not listed above keep level 1. Listed goods take the level of their key
		// ingredient, for example G_4001 at S_4005 level 2 gives "G_4001_2".
		if(tsi != StuffItems.None)
		{
			StuffInfo item = GameManager.GetPtr().m_Info.GetInfo(tsi);
			lv = item.Lv;
		}
		
		//기본 토핑은 그릇에 넣으나 올리지 않고 다른 재료들과 결합하여 판매
		return string.Format("{0}_{1}", str, lv);
	}

	/// <summary>
	/// product Item Image GET
	/// </summary>
	/// <param name="str"></param>
	/// <returns></returns>
	public string GetProductItemImage(string str)
	{
		int lv = 1;
		
		ProductItems tpi = (ProductItems)Enum.Parse(typeof(ProductItems), str);
		StuffItems tsi = StuffItems.None;
		switch(tpi)
		{
		case ProductItems.BP_4004:	tsi = StuffItems.S_4006;		break;
			
		case ProductItems.BP_4005:	tsi = StuffItems.S_4008;	break;
		}
		
		// Only BP_4004 and BP_4005 follow an ingredient's level. Every other product uses "_1".
		if(tsi != StuffItems.None)
		{
			StuffInfo item = GameManager.GetPtr().m_Info.GetInfo(tsi);
			lv = item.Lv;
		}
		
		return string.Format("{0}_{1}", str, lv);
	}

}
