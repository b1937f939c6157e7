using UnityEngine;

///레일접시 클래스
class RAIL_DISH
{
    ///아이디
    public int m_ID;
    ///좌표
    public float m_Angle;
    ///이동시간
    public float m_Time;
    ///레일접시 프리팹
    public GameObject m_Dish;
    ///레일접시에 있는 아이템
    public GameObject m_Goods;
    ///아이템을 들고 있는 레일판
    public GameObject m_Parent;

    //밥을 찍으려는 순간..혹은 찍고 있는 순간
    //이동을 멈추는 기능이 없어서 만듬.
    public bool m_bCatch;

    ///레일접시 초기화
    public void InitRailDish(int id, float angle, GameObject prefab, GameObject parent, float max_time)
    {
        // m_Parent is kept so goods put on this dish can be given the same rail parent.
        m_ID = id;
        m_Parent = parent;

        //좌표
        m_Angle = angle;

        //이동시간
        m_Time = -(max_time * m_Angle / 360f); 

        //접시 생성
        m_Dish = (GameObject)GameObject.Instantiate(prefab);
        // Sets the draw depth before parenting; the dish then keeps this world position.
        m_Dish.transform.position = new Vector3(0, 0, -150);
        m_Dish.transform.parent = parent.transform;
        //접시에 스크립트 추가 - 칼라이더작성
        m_Dish.transform.localScale = new Vector3(1,1,1);
        m_Dish.AddComponent<RailDishCollider>();


        // 쉐이더
        MyAssetBundle.ChangeShader(m_Dish);
    }

    ///레일접시 위치 설정
    public void SetStartPos(Vector3 pos)
    {
        m_Dish.transform.position = pos;
    }

    ///레일접시그릇 스케일
    public void SetGoodsScale(Vector3 scale)
    {
        if (m_Goods)
            m_Goods.transform.localScale = scale;
    }

    ///레일접시 충돌 체크
    public bool Collision(GameObject obj)
    {
        // A dish holds only one item; an occupied dish rejects the bowl.
        if (m_Goods != null)
            return false;

        Bowl bowl = obj.GetComponent<Bowl>();
        // An empty m_CompleteGoods (value 0) means the bowl holds nothing finished, so it cannot
        // be placed on the dish.
        if ((int)bowl.m_CompleteGoods == 0)
            return false;

        string sPrefabKey = bowl.m_CompleteGoods.ToString();
        GameObject refPrefab = MyAssetBundle.LoadPrefab(GameExtern.GetPtr().GetAreaString(), sPrefabKey);
        m_Goods = (GameObject)GameObject.Instantiate(refPrefab);
        m_Goods.transform.parent = m_Dish.transform;
        m_Goods.name = sPrefabKey;
        m_Goods.transform.localPosition = new Vector3(0, 0, -1);

        //클릭 기능
        CallBack m_CallBack = m_Goods.AddComponent<CallBack>();
        m_CallBack.SetCallBack(Move);

        RailDish R = m_Goods.AddComponent<RailDish>();
        // Passing the rail parent on to the moving goods.
        R.InitRailDish(m_Parent);

        // 이미지 변경
        tk2dSprite sprite = m_Goods.GetComponent<tk2dSprite>();
        string imgName = GameExtern.GetPtr().GetGoodsItemImage(sPrefabKey);
        sprite.SetSprite(imgName);

        // The table bowl is removed only after the copy is on the dish.
        ThemeManager.GetPtr().m_ObjShop.SendMessage("DeleteBowl", bowl);
        return true;
    }

    ///레일접시 이동 체크
    void Move(string str)
    {
        if (str.Equals("catch") == true)
        {
            // A caught dish item is marked so the movement code can hold it in place.
            m_bCatch = true;
        }

        if (str.Equals("free") == true)
        {
            // "free" snaps the goods back onto the dish before moving resumes.
            m_Goods.transform.position = m_Dish.transform.position;
            m_bCatch = false;
        }
    }
}
