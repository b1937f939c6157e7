/*
 * Runs one toast oven for cookies or bagels as a state machine driven by drag-and-drop, clicks,
 * the ends of Spine animations and a per-frame timer. From WAIT, Selected moves the oven to READY,
 * and Collision loads the dropped stuff into the machine and closes the oven. The end of the
 * closing animation starts PLAY, and the timer turns PLAY into COMPLETE after the operation time.
 * COMPLETE turns into OPEN on a click or when certain items are in use, or into OPEN_FAIL once the
 * burn time passes. The end of either open animation spawns a bowl of the product or the waste,
 * whose callback sends the oven back to WAIT or to its previous motion.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public
class
		ToastOven
		:
		MonoBehaviour
{
		private
		int
		m_SlotID;
		private
		SkeletonAnimation
		m_Ani;

		private
		enum
		TOASTOVEN_MOTION
		{
				NONE,
				READY,
				CLOSED,
				PLAY,
				COMPLETE,
				OPEN,
				OPEN_FAIL,
				WAIT_SUCCESS,
				WAIT_FAIL,
				WAIT,
		}

		private
		TOASTOVEN_MOTION
		m_CurMotion;

		/// <summary>
		/// The motion in force before the last SetToastOvenMotion call; Complete returns to it on
		/// "fail".
		/// </summary>
		private
		TOASTOVEN_MOTION
		m_OldMotion;

		private
		float
		m_Time;

		private
		int
		m_MakeTime;
		
		/// <summary>
		/// Seconds the product may stay in COMPLETE before burning, filled in by MachineInfo.Making
		/// inside Collision.
		/// </summary>
		private
		int
		m_BurnTime;

		private
		StuffItems
		m_SelectItem;

		private
		MachineInfo
		m_MachineInfo;

		/// <summary>
		/// Indexed by slot, so InitToastOven accepts slot 0 or 1 only.
		/// </summary>
		private
		Vector3[]
		m_OvenPos = {
				new Vector3 (640f, -280f, -150f),
				new Vector3 (663f, -182f, -160f)
		};

		/// <summary>
		/// Keyed by stuff ID string, so CreateGoods can only spawn stuff whose ID is one of the
		/// four keys loaded in LoadGoodsPrefabs.
		/// </summary>
		private
		Dictionary<string, GameObject>
		m_GoodsPrefabsDic = new Dictionary<string, GameObject> ();

		private
		GameObject
		m_FxEffect;

		private
		BoxCollider2D
		m_BoxCollider;

		private
		GameObject
		m_EffectPrefab;
		// Use this for initialization
		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (GameManager.GetPtr ().m_bPause || GameManager.GetPtr ().m_bGameOver)
						return;
				CheckOvenTimer ();
				// A zero-length raycast at the click's world point hits the collider under the
				// pointer. Only a hit on this oven counts, and its collider is off from OPEN until
				// WAIT.
				if (Input.GetMouseButtonDown (0)) {
						Vector3 wp = Camera.main.ScreenToWorldPoint (Input.mousePosition);
						RaycastHit2D hit = Physics2D.Raycast (wp, Vector2.zero);
						if (hit.collider != null) {
								if (hit.collider.gameObject == gameObject) {
										ClickToastOven ();
								}
						}
				}
		}

		public
		void
		InitToastOven (MachineInfo info, int slot)
		{
				m_MachineInfo = info;
				m_SlotID = slot;
				m_Time = 0f;        
				m_MakeTime = info.OperationTime;
				name = "" + info.ID;
				gameObject.transform.position = m_OvenPos [m_SlotID];
        
				m_BoxCollider = gameObject.GetComponent<BoxCollider2D> ();
				m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation> ();
				// Every finished animation, loop ends included, reaches EndToastOvenMotion, which
				// acts only on CLOSED, OPEN and OPEN_FAIL.
				m_Ani.state.Complete += EndToastOvenMotion;
				SetToastOvenMotion (TOASTOVEN_MOTION.WAIT);
				MyAssetBundle.ChangeShader (gameObject);
				// Dictionary.Add throws on a repeated key, so this must run only once per
				// instance.
				LoadGoodsPrefabs ();
				m_EffectPrefab = Resources.Load ("Prefabs/Effect/WhiteSteam") as GameObject;
		}

		void
		LoadGoodsPrefabs ()
		{
				string[]
				str = {
						"S_1010",
						"S_1011",
						"S_1013",
						"S_1014"
				};
				for (int i = 0; i < str.Length; i++) {
						GameObject
						go = MyAssetBundle.LoadPrefab (GameExtern.GetPtr ().GetAreaString (), str [i]);
						m_GoodsPrefabsDic.Add (str [i], go);
				}
		}
        
		void
		SetToastOvenMotion (TOASTOVEN_MOTION motion)
		{
				m_Ani.skeleton.SetToSetupPose ();
				m_OldMotion = m_CurMotion;
				m_CurMotion = motion;
				string
				name = string.Empty;
				// Only cookie and bagel have animations. For any other selected item, every motion
				// except WAIT returns here with no animation set, after m_CurMotion has already
				// changed.
				if (m_SelectItem == StuffItems.S_1009)
						name = "cookie";
				else if (m_SelectItem == StuffItems.S_1012)
						name = "bagel";
				else if (m_CurMotion != TOASTOVEN_MOTION.WAIT)
						return;

				int
				lv = 1;
				// The level of the selected stuff picks the animation set, so a level 2 cookie
				// plays "lv2_1_cookie_closed" when it closes.
				if (m_SelectItem != StuffItems.None)
						lv = GameManager.GetPtr ().m_Info.GetInfo (m_SelectItem).Lv;
                
				switch (m_CurMotion) {
				case TOASTOVEN_MOTION.WAIT:
						// WAIT empties the machine and turns clicks and drops back on.
						m_MachineInfo.Clear ();
						m_BoxCollider.enabled = true;
						m_Ani.state.SetAnimation (0, "wait", false);
						break;
				case TOASTOVEN_MOTION.READY:
						m_Ani.state.SetAnimation (0, "0_ready", false);
						break;
				case TOASTOVEN_MOTION.CLOSED:
						m_Ani.state.SetAnimation (0, "lv" + lv + "_1_" + name + "_closed", false);
						break;
				case TOASTOVEN_MOTION.PLAY:
						m_Ani.state.SetAnimation (0, "lv" + lv + "_2_" + name + "_play", true);
						break;
				case TOASTOVEN_MOTION.COMPLETE:
						CreateFxEffect ("WhiteSteam");
						m_Ani.state.SetAnimation (0, "lv" + lv + "_3_" + name + "_complete", false);
						break;
				case TOASTOVEN_MOTION.OPEN:
						Destroy (m_FxEffect);
						m_BoxCollider.enabled = false;
						m_Ani.state.SetAnimation (0, "lv" + lv + "_4_" + name + "_open", false);
						break;
				case TOASTOVEN_MOTION.OPEN_FAIL:
						Destroy (m_FxEffect);
						m_Ani.state.SetAnimation (0, "lv" + lv + "_5_" + name + "_open_fail", false);
						break;                
				case TOASTOVEN_MOTION.WAIT_SUCCESS:
						m_Ani.state.SetAnimation (0, "6_complete_wait", false);
						break;
				case TOASTOVEN_MOTION.WAIT_FAIL:
						m_Ani.state.SetAnimation (0, "6_complete_wait", false);
						break;
				}
		}
    
		void
		EndToastOvenMotion (AnimationState state, int trackIndex, int loopcnt)
		{
				switch (m_CurMotion) {
				case TOASTOVEN_MOTION.CLOSED:
						// Closing leads straight into the looping play animation, so the bake
						// timer starts only once the lid is shut.
						SetToastOvenMotion (TOASTOVEN_MOTION.PLAY);
						break;
				case TOASTOVEN_MOTION.OPEN:
						CreateGoods (m_MachineInfo.Output [0]);
						SetToastOvenMotion (TOASTOVEN_MOTION.WAIT_SUCCESS);
						break;
				case TOASTOVEN_MOTION.OPEN_FAIL:
						// A burnt batch produces the machine's waste stuff instead of the output.
						CreateGoods (m_MachineInfo.Waste);
						SetToastOvenMotion (TOASTOVEN_MOTION.WAIT_FAIL);
						Sound.Play (SND.BURNING_SND, false);
						break;
				}
		}

		void
		CreateFxEffect (string name)
		{
		
				// Only one steam effect exists at a time, and OPEN and OPEN_FAIL destroy it.
				if (m_FxEffect) {
						Destroy (m_FxEffect);
				}
				m_FxEffect = (GameObject)GameObject.Instantiate (m_EffectPrefab);
				m_FxEffect.transform.parent = gameObject.transform;
				// The effect sits one unit lower on z than the oven's own local z.
				m_FxEffect.transform.localPosition = new Vector3 (30f, 20f, gameObject.transform.localPosition.z - 1);
		}

		void
		CheckOvenTimer ()
		{
				if (m_CurMotion == TOASTOVEN_MOTION.PLAY) {
						m_Time += Time.deltaTime;
						if (m_Time >= m_MakeTime) {
								// Reset so that the burn time in COMPLETE counts from zero.
								m_Time = 0f;
								SetToastOvenMotion (TOASTOVEN_MOTION.COMPLETE);
								Sound.Play (SND.OVEN_MACHINE_SND, false);
						}
				} else if (m_CurMotion == TOASTOVEN_MOTION.COMPLETE) {
						// If either of these two items is in use, the oven opens by itself on the
						// next frame and cannot burn.
						if (!GameExtern.GetPtr ().m_UseItemList.Contains (InGameItems.IT_0007) && !GameExtern.GetPtr ().m_UseItemList.Contains (InGameItems.ITI_0007)) {
								m_Time += Time.deltaTime;
								// With a burn time of 3, the batch burns 3 seconds after COMPLETE
								// begins unless it is clicked first.
								if (m_Time >= m_BurnTime) {
										m_Time = 0f;
										SetToastOvenMotion (TOASTOVEN_MOTION.OPEN_FAIL);
								}
						} else {
								SetToastOvenMotion (TOASTOVEN_MOTION.OPEN);
						}
				}
		}
        
		public
		bool
		Collision (string name)
		{
				// Stuff is accepted only while READY. A false result from Making leaves the oven
				// in READY.
				if (m_CurMotion == TOASTOVEN_MOTION.READY) {
						m_SelectItem = (StuffItems)System.Enum.Parse (typeof(StuffItems), name);
						StuffInfo
						stuff = GameExtern.InputSutff (m_SelectItem);
						m_MachineInfo.AddStuff (stuff);
						if (!m_MachineInfo.Making (out m_BurnTime)) {
								return false;
						}
						SetToastOvenMotion (TOASTOVEN_MOTION.CLOSED);
						return true;
				}
				return false;
		}

		void
		OnTriggerEnter2D (Collider2D
				col)
		{
				// Only objects whose names contain "S_" are considered, and the name must parse as
				// a StuffItems value.
				if (!col.name.Contains ("S_"))
						return;
				if (m_CurMotion == TOASTOVEN_MOTION.WAIT) {
						m_SelectItem = (StuffItems)System.Enum.Parse (typeof(StuffItems), col.gameObject.name);
						if (m_MachineInfo.IsAddStuff (m_SelectItem)) {
								// Reports the oven as a drop target only while it waits, and only
								// for stuff the machine accepts.
								GameManager.GetPtr ().TriggerEnter (col.gameObject, this.gameObject);
						}
				}
		}

		void
		OnTriggerExit2D (Collider2D
				col)
		{
				GameManager.GetPtr ().TriggerExit (this.gameObject);
		}

		void
		OnTriggerStay2D (Collider2D
				col)
		{
				// Stay repeats the enter check until GameManager records this oven as the
				// collision object.
				if (GameManager.GetPtr ().m_CollisionObj == this.gameObject)
						return;
				OnTriggerEnter2D (col);
		}

		void
		Selected ()
		{
				if (m_CurMotion == TOASTOVEN_MOTION.WAIT) {
						SetToastOvenMotion (TOASTOVEN_MOTION.READY);                

				}
		}

		void
		UnSelected ()
		{
				if (m_CurMotion == TOASTOVEN_MOTION.READY) {
						SetToastOvenMotion (TOASTOVEN_MOTION.WAIT);                
				}
		}

		void
		ClickToastOven ()
		{
				if (m_CurMotion == TOASTOVEN_MOTION.COMPLETE) {
						// A click during COMPLETE collects the product before the burn timer
						// expires.
						m_Time = 0f;
						SetToastOvenMotion (TOASTOVEN_MOTION.OPEN);
				}
		}

		void
		CreateGoods (StuffInfo stuff)
		{
				GameObject
				go = Instantiate (m_GoodsPrefabsDic ["" + stuff.ID]) as GameObject;
				// These two IDs get the black fx shader; the others get the normal shader.
				if (stuff.ID == StuffItems.S_1011 || stuff.ID == StuffItems.S_1014) {
						MyAssetBundle.ChangeFxEffectShaderBlack (go);
				} else {
						MyAssetBundle.ChangeShader (go);
				}
				go.transform.parent = gameObject.transform;
				go.transform.localPosition = new Vector3 (19f, -5f, -10f);
				Bowl
				bowl = go.AddComponent<Bowl> ();
				// The bowl is on no table, uses slot 0, sits at the oven, is scaled to 0.9 and
				// gets the suffix "_off".
				bowl.InitBowl (
						stuff, 
						TABLE_TYPE.NONE, 
						0, 
						go.transform.position, 
						new Vector3 (0.9f, 0.9f, 1f), 
						"_off");

				ThemeManager.GetPtr ().m_ObjShop.SendMessage ("AddBowlList", bowl);

				CallBack
				call = go.AddComponent<CallBack> ();
				// The bowl's CallBack reports back to the oven through Complete.
				call.SetCallBack (Complete);
		}

		void
		Complete (string str)
		{
				// "fail" restores m_OldMotion. While in WAIT_SUCCESS that motion is OPEN, whose
				// animation end spawns another bowl. "success" returns to WAIT, which clears the
				// machine, and any other string is ignored.
				if (str.Equals ("fail"))
						SetToastOvenMotion (m_OldMotion);
				if (str.Equals ("success"))
						SetToastOvenMotion (TOASTOVEN_MOTION.WAIT);
		}
}
