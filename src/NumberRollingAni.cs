/*
 * Moves curNumber from a start value toward start plus a change over a given number of seconds,
 * advanced by the owner calling Update each frame, and calls an optional callback once the end is
 * reached or SetEnd forces it.
 */
using UnityEngine;

public class NumberRollingAni 
{
	private bool isUpdate = false;	
	private float changeTime;

	public int startNumber;
	public int endNumber;
	public float curNumber;
	private int changeNumber;

	private NumberCallBackFunc _CallBackFunc = null;

	// 생성자
	public NumberRollingAni() 
	{
		isUpdate = false;
	}

	//start
	public void SetStart(int StartNumber, int ChangeNumber, NumberCallBackFunc CallBackFunc = null, float ChangeTime = 0.5f)
	{
		isUpdate = true;
		startNumber = StartNumber;
		endNumber = StartNumber + ChangeNumber;
		curNumber = startNumber;
		changeTime = ChangeTime;
		_CallBackFunc = CallBackFunc;
		changeNumber = ChangeNumber;
	}

	//stop
	public void SetEnd()
	{
		isUpdate = false;
		curNumber = endNumber;		
		if(_CallBackFunc != null)
			_CallBackFunc();
	}

	public void Start()
	{
		isUpdate = true;
	}
		
	public bool IsUpdate()
	{
		return isUpdate;
	}

	public void Update()
	{
		if(!isUpdate)
			return;
		// Example: from 100 by 50 over 0.5 s it adds 100 per second, then clamps to 150 and stops;
		// a change of 0 stops on the first call.
		curNumber += ( changeNumber * Time.deltaTime / changeTime );
		if(changeNumber > 0)
		{
			if( curNumber >= endNumber )
			{
				isUpdate = false;
				curNumber = endNumber;
			}
		}
		else
		{
			if( curNumber <= endNumber )
			{
				isUpdate = false;
				curNumber = endNumber;
			}
		}
		if(!isUpdate && _CallBackFunc != null)
			_CallBackFunc();
	}
}
