/*
 * Scrolls the camera horizontally across a map by mouse or touch drag, then lets it coast after
 * release. ScrollMap moves the camera opposite the pointer and records drag samples. On release,
 * DoneScroll either springs the camera back inside the map bounds with iTween or passes the last
 * two samples to SetPower, which sets a fling speed and direction. MoveToPower then moves the
 * camera each frame while reducing that speed. Both paths shift the background texture offset so
 * it appears to scroll, and all input is ignored while a popup or tutorial is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScrollCameraManager : MonoBehaviour
{
	private int m_MapSize;
	private Vector3 m_StartPos = Vector3.zero;
	private Vector3 m_CameraPos = Vector3.zero;
	private Vector3 m_MovePos = Vector3.zero;
	private List<Vector3> m_MoveList = new List<Vector3>();
	private GameObject m_ScrollBg;
	private float pos = 0.0f;
	private float old_x;
	private float m_Power;
	private bool m_PowerMove;

	private CAMERA_DIR m_Dir;
	private SCENE_TYPE m_SceneType;
	private int m_Dummy;
	private int m_CameraYpos;
	#region SINGLETON
	private static ScrollCameraManager m_Ptr = null;
	/// <summary>
	/// Returns the instance in the scene, or creates a GameObject with this component if none
	/// exists.
	/// </summary>
	public static ScrollCameraManager GetPtr(){
		if(m_Ptr == null){
			m_Ptr = FindObjectOfType(typeof(ScrollCameraManager)) as ScrollCameraManager;
			if (m_Ptr == null){
				var go = new GameObject("ScrollCameraManager");
				m_Ptr = go.AddComponent(typeof(ScrollCameraManager)) as ScrollCameraManager;
			}
		}
		return m_Ptr;
	}
	#endregion


	void Start ()
	{
	}
	
	void Update ()
	{
		if(PopupUIManager.Instance.IsShowPopup()){
			return;
		}
		if(UITutorialManager.GetPtr().m_IsTutorial){
			return;
		}
		ScrollMap();
		MoveToPower();
	}

	public void InitScrollMap(int size, int ypos, SCENE_TYPE type){
		m_MapSize = size;
		m_SceneType = type;
		m_CameraYpos = ypos;
		m_ScrollBg = GameObject.Find("Quad_BG");
		// Sets the overscroll allowance past either map edge: none in the world scene, 150 units
		// elsewhere.
		if(m_SceneType == SCENE_TYPE.WORLD){
			m_Dummy = 0;
		}else{
			m_Dummy = 150;
		}
	}

	public int GetMapSize(){
		return m_MapSize;
	}

	void ScrollMap(){
		if (Input.GetMouseButtonDown (0)) {
			m_PowerMove = false;
			// Starting a press cancels any fling and stores the screen point and camera position
			// that the drag is measured from.
			m_MovePos = m_StartPos = Input.mousePosition;
			m_CameraPos = gameObject.transform.position;
		}

		if (Input.GetMouseButtonUp (0)) {
			DoneScroll(true);
			return;
		}

		// A zero start position means no drag is in progress, because DoneScroll resets it after
		// every release.
		if (m_StartPos.x == 0.0f && m_StartPos.y == 0.0f) {
			return;
		}
		
		if (Input.GetMouseButton (0)) {
			m_MovePos = Input.mousePosition;
			m_MoveList.Add(m_MovePos);
			// The camera moves opposite the pointer: dragging 50 pixels right from a camera at
			// x=400 puts it at x=350.
			float camera_x = m_CameraPos.x - (m_MovePos.x - m_StartPos.x);
			bool isColision = true;
			if(camera_x <= GetLeft()){
				isColision = false;
			}
			if(camera_x >= GetRight()){
				isColision = false;
			}
			// The background scrolls only while the camera is strictly inside the map bounds.
			if(isColision){
				if(camera_x - old_x > 0){
					LoopBg(0.002f);
				}else if(camera_x - old_x < 0){
					LoopBg(-0.002f);
				}
			}
			if(camera_x < GetLeft() - m_Dummy){
				camera_x = GetLeft() - m_Dummy;
			}
			
			if(camera_x > GetRight() + m_Dummy){
				camera_x = GetRight() + m_Dummy;
			}
			
			gameObject.transform.position = new Vector3(camera_x, m_CameraYpos, m_CameraPos.z);  
			old_x = camera_x;
		}
	}
	
	void LoopBg(float speed){
		if (m_ScrollBg != null) {
			m_ScrollBg.GetComponent<Renderer>().material.mainTextureOffset = new Vector2 (pos, 0f);
			pos += speed;
			if (pos >= 1f) {
				pos = 0f;
			}
		}
	}
	
	void DoneScroll(bool flag){
		if(flag == false){
			m_Dir = CAMERA_DIR.STOP;
			m_PowerMove = false;
		}
		
		// Outside the bounds, the camera springs back over 0.4 s and the drag samples are dropped.
		// Inside them, a release starts a fling.
		m_CameraPos = gameObject.transform.position;
		bool isMove = false;
		if (m_CameraPos.x < GetLeft()) {
			m_CameraPos.x = GetLeft ();
			isMove = true;
		}
		
		if (m_CameraPos.x > GetRight()) {
			m_CameraPos.x = GetRight();
			isMove = true;
		}
		
		if(isMove){
			Hashtable hash = new Hashtable();
			hash.Add( "x", m_CameraPos.x);
			hash.Add( "y", m_CameraPos.y);
			hash.Add( "time", 0.4f);
			hash.Add("easetype",iTween.EaseType.spring);
			iTween.MoveTo(gameObject, hash);
			m_MoveList.Clear();
		}else if(flag){
			SetPower();
		}
		m_StartPos = Vector3.zero;
		old_x = 0;
	}
	
	void SetPower(){
		// Speed comes only from the last two samples: an x difference of 30 pixels gives 600, and
		// 200 pixels gives 4000, capped at 3000.
		if(m_MoveList.Count <= 1){
			m_Dir = CAMERA_DIR.STOP;
			m_Power = 0.0f;
		}else{
			Vector3 lastPos = m_MoveList[ m_MoveList.Count -1 ];
			Vector3 olderPos = m_MoveList[ m_MoveList.Count -2 ];
			int length = (int)Mathf.Abs(lastPos.x - olderPos.x);
			m_Power = length * 20;
			if(m_Power >= 3000.0f){
				m_Power = 3000.0f;
			}
			m_PowerMove = true;
			// A pointer moving left means the camera travels right, matching the drag direction in
			// ScrollMap.
			if(olderPos.x - lastPos.x > 0){
				m_Dir = CAMERA_DIR.RIGHT;
			}else if(olderPos.x - lastPos.x < 0){
				m_Dir = CAMERA_DIR.LEFT;
			}else{
				m_Dir = CAMERA_DIR.STOP;
			}
		}
		m_MoveList.Clear();
	}

	public void SetPower(CAMERA_DIR dir){
		m_Power = 3000.0f;
		m_PowerMove = true;
		m_Dir = dir;
	}

	void MoveToPower(){
		if(m_PowerMove == false){
			return;
		}
		
		Vector3 pos = gameObject.transform.position;
		
		// Each frame moves the camera by a thirtieth of the remaining power and subtracts that
		// step, so power 600 moves 20 units, then 19. The fling ends once the step drops to 3 or
		// less, which means power below 120.
		int move_power = (int)(m_Power / 30.0f);
		
		if(move_power <= 3){
			DoneScroll(false);
			return;
		}
		
		float mp = (float)move_power;
		// Since move_power is at least 4 here, mp is always capped at 0.002, the same background
		// speed as a drag.
		mp = mp * 0.001f;
		if(mp >= 0.002f){
			mp = 0.002f;
		}
		
		if(m_Dir == CAMERA_DIR.RIGHT){
			pos.x += move_power;
			if(move_power >= 2){
				LoopBg(mp);
			}
		}else if(m_Dir == CAMERA_DIR.LEFT){
			pos.x -= move_power;
			if(move_power >= 2){
				LoopBg(-mp);
			}
		}
		
		m_Power -= move_power;
		
		// Reaching the overscroll limit clamps the camera and ends the fling through
		// DoneScroll(false).
		if(pos.x < GetLeft() - m_Dummy){
			pos.x = GetLeft() - m_Dummy;
			DoneScroll(false);
		}
		
		if(pos.x > GetRight() + m_Dummy){
			pos.x = GetRight() + m_Dummy;
			DoneScroll(false);
		}
		
		gameObject.transform.position = pos;
	}

	float GetLeft(){
		return 0.0f;
	}

	float GetRight(){
		return (float)m_MapSize;
	}

}
