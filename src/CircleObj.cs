/*
 * Sets up one stage marker on the circular stage map and tracks its angle. InitCircleObj turns a
 * zero-based index into a stage number, then picks a background icon by comparing that number with
 * the current stage. It may attach a photo, a customer character, a star badge or an unlock
 * preview, using CircleManager's dictionaries keyed by stage number. Rotation only moves m_Angle.
 */
using UnityEngine;

public class CircleObj : MonoBehaviour {

	public int m_StageID;
	public float m_Angle;
	
	void Start () {
	
	}
	
	void Update () {
		
	}


	//### [Function] Init ###
	public void InitCircleObj(int id, float angle, int cur_stage)
	{
		// The index is zero-based, so index 0 becomes stage 1 and the object is named "Stage_1".
		m_StageID = id + 1;
		m_Angle = angle;
		
		this.gameObject.name = "Stage_" + m_StageID;
		
		UISprite back = this.gameObject.GetComponentInChildren<UISprite>();
		
		
		// With cur_stage 5, stage 5 gets icon_2, stage 3 gets icon_1, and stage 7 gets icon_0.
		if (cur_stage == m_StageID) {
			back.spriteName = "icon_2";
		}
		else if (cur_stage > m_StageID) {
			back.spriteName = "icon_1";
		}
		else {
			back.spriteName = "icon_0";
		}
		
		UILabel label = this.gameObject.GetComponentInChildren<UILabel>();
		
		label.text = m_StageID.ToString();
		
		int star = ModelManager.GetInstance().GetStageModel().GetStage(m_StageID).STAR;

		// Only stages with an entry in m_PictureDic get a picture, loaded by Photo from the stored
		// string.
		if (CircleManager.GetPtr().m_PictureDic.ContainsKey(m_StageID))
		{
			GameObject pic = Instantiate(Resources.Load("Prefabs/CircleStage/StagePicture")) as GameObject;
			pic.transform.parent = this.gameObject.transform;
			pic.transform.localPosition = new Vector3(0.0f, -130.0f, 0.0f);
			pic.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			UITexture tex = pic.GetComponentInChildren<UITexture>();
			
			Photo photo = pic.AddComponent(typeof(Photo)) as Photo;
			
			photo.SetInfoFromUrl(CircleManager.GetPtr().m_PictureDic[m_StageID], tex, LayerMask.NameToLayer("Default"));
			
		}

		if (CircleManager.GetPtr().m_StageOpenDic.ContainsKey(m_StageID))
		{
			StageOpen open = CircleManager.GetPtr().m_StageOpenDic[m_StageID];
			
			// Only customer unlocks draw a character here. The character shifts to the side when a
			// star badge will appear and is centered otherwise.
			if (open.Type == STAGE_OPEN_TYPE.CUSTOMER)
			{
				GameObject liveObj = Instantiate(Resources.Load("Prefabs/CircleChar/Circle_" + open.ID)) as GameObject;
				SkeletonAnimation[] sa = liveObj.GetComponentsInChildren<SkeletonAnimation>();
				foreach (SkeletonAnimation ani in sa) {
					ani.state.SetAnimation(0, "wait_0", true);	
					ani.GetComponent<MeshRenderer>().sortingOrder = 1;
				}
				
				liveObj.transform.parent = this.gameObject.transform;
				if (star > 0) {
					liveObj.transform.localPosition = new Vector3(135.0f, -70.0f, 0.0f);
				}
				else {	
					liveObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				}
				liveObj.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);	
				
			}
		}
		
	
		if (star > 0)
		{
			GameObject starObj = (GameObject)GameObject.Instantiate(CircleManager.GetPtr().m_StarPrefab);
			UISprite starSpr = starObj.GetComponentInChildren<UISprite>();
			// The star count picks the sprite, so 2 stars gives "star_2".
			starSpr.spriteName = "star_" + star;
			starObj.transform.parent = this.gameObject.transform;
			
			starObj.transform.localPosition = new Vector3(0.0f, 100.0f, 0.0f);
			
			starObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			starObj.GetComponent<UIPanel>().depth = 3;

		}
		else
		{
			// Unstarred stages show an unlock preview. CUSTOMER was handled above and matches no
			// case here.
			if (CircleManager.GetPtr().m_StageOpenDic.ContainsKey(m_StageID))
			{
				StageOpen open = CircleManager.GetPtr().m_StageOpenDic[m_StageID];

				switch (open.Type)
				{
				case STAGE_OPEN_TYPE.STUFF:
				{
					GameObject tex = (GameObject) GameObject.Instantiate(CircleManager.GetPtr().m_OpenGoodsPrefab);
					UITexture openStuff = tex.GetComponentInChildren<UITexture>();

					// The texture name swaps "S_" for "open_", so "S_3007" becomes "open_3007".
					Texture t = MyAssetBundle.LoadTexture(GameExtern.GetPtr().GetAreaString(), open.ID.Replace("S_", "open_"));
					GameExtern.ChangeUITextures(openStuff, t, 1.0f, 1.0f);

					tex.transform.parent = this.gameObject.transform;
					

					tex.transform.localPosition = new Vector3(0.0f, 150.0f, 0.0f);

					// The preview moves linearly between y 150 and 170 every second and back,
					// repeating.
					TweenPosition tp = tex.AddComponent<TweenPosition>();
					tp.from = new Vector3(0.0f, 150.0f, 0.0f);
					tp.to = new Vector3(0.0f, 170.0f, 0.0f);
					tp.duration = 1.0f;
					tp.method = UITweener.Method.Linear;
					tp.style = UITweener.Style.PingPong;

				}
				break;
				case STAGE_OPEN_TYPE.EVENT:
				{
					GameObject tex = (GameObject)GameObject.Instantiate(CircleManager.GetPtr().m_OpenEventPrefab);
					
					SkeletonAnimation skeletonAnimation = tex.GetComponent<SkeletonAnimation>();
					skeletonAnimation.state.SetAnimation(0, "animation", true);
					
					tex.transform.parent = this.gameObject.transform;
					
					tex.transform.localPosition = new Vector3(0.0f, 80.0f, 0.0f);
					
					tex.GetComponent<MeshRenderer>().sortingOrder = 1;
				}
				break;	
				}
			}
		}
		
	}
	
	/// <summary>
	/// Subtracts for left and adds otherwise, with no wrap into 0–360.
	/// </summary>
	public void Rotation(float angle, bool left) {
		
		if (left) {
			m_Angle -= angle;
		}
		else {
			m_Angle += angle;
		}		
	}
	

}
