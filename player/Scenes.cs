using UnityEngine;

/// <summary>
/// The scenes' root objects: all that the player knows of the game's scenes.
/// </summary>
public static class Scenes
{
	public static void Build(string name)
	{
		if (name == "Resume")
		{
			new GameObject("ResumeManager", typeof(ResumeManager));
			return;
		}

		GameObject uiRoot = new GameObject("UI Root", typeof(UIPanel));
		uiRoot.layer = LayerMask.NameToLayer("NGUI");
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographic = true;
		// The scenes are laid out in 1920x1080 units: the camera shows 1080 of them in height.
		camera.GetComponent<Camera>().orthographicSize = 540f;

		switch (name)
		{
			case "Title":
				new GameObject("TitleManager", typeof(TitleManager));
				break;
			case "Intro":
				new GameObject("Caption", typeof(UILabel)).transform.parent = uiRoot.transform;
				GameObject skip = new GameObject("SkipBtn", typeof(UIButton), typeof(BoxCollider));
				skip.transform.parent = uiRoot.transform;
				new GameObject("IntroManager", typeof(IntroManager));
				break;
			case "World":
				camera.AddComponent<ScrollCameraManager>();
				// The sky behind the town, carried by the camera; ScrollCameraManager scrolls its texture.
				GameObject sky = new GameObject("Quad_BG", typeof(MeshRenderer));
				sky.transform.parent = camera.transform;
				sky.transform.localPosition = new Vector3(0f, 0f, 100f);
				new GameObject("WorldManager", typeof(WorldManager));
				break;
			case "CircleStage":
				new GameObject("CycleStageManager", typeof(CycleStageManager));
				break;
			case "Game":
				new GameObject("ThemeManager", typeof(ThemeManager));
				break;
			case "TestUI":
				// The debug screen (player option --test-ui): its OnGUI draws everything.
				new GameObject("TestUI", typeof(TestUI));
				break;
		}
	}
}
