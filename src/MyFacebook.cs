/*
 * Declares a bool-result callback and an internal state enum with IDLE = 0 as its default.
 */
using UnityEngine;
using Facebook.Unity;
using SimpleJSON;

public delegate void MyFaceBookFunc(bool isResult);
internal enum PAPER_STATE {


	IDLE = 0,
	ZOOM_IN,
	ZOOM_OUT,
	CHOICE,
	PLAY_BALL
}
