/*
 * Declares the program's callback signatures: most take no arguments, while the rest receive a
 * JSON node, a Request, a name, or a JSON response paired with an Errors code.
 */
using UnityEngine;

public delegate void IapFunc(SimpleJSON.JSONNode node);

public delegate void CallbackNotice();

public delegate void CompleteDownLoadFunc();

public delegate void DeleFunc(Request req);

public delegate void DoneFunc(SimpleJSON.JSONNode response, Errors error);

public delegate void InitAssetBundleFunc();

public delegate void NumberCallBackFunc();

public delegate void PopupCallBackFunc();

public delegate void ScrollCameraFunc();

public delegate void SelectActionFunc(string name);

public delegate void StaticDataFunc();
