/*
 * Holds an upgrade attribute with its value at the current and next level.
 */
using UnityEngine;

public class UPGRADE_ITEM_ATTR
{
	public UPGRADE_ITEM_ATTR(UpgradeAttribute attr, int now, int next)
	{
        Attr = attr;
		Now = now;
		Next = next;
	}
	
	public UpgradeAttribute Attr
	{
		get;
		set;
	}
	
	public int Now
	{
		get;
		set;
	}
	
	public int Next
	{
		get;
		set;
	}
}
