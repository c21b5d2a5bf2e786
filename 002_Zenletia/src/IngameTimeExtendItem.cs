/*
 * Time-extension item that adds stage time once, when Initialize runs; Ready, Go, Pause and Tick
 * do nothing.
 */
using UnityEngine;

public class IngameTimeExtendItem : IAdditionalTimeItem 
{
	const string name = "IngameTimeExtendItem";
	private Zenletia.Model.GoodsType extendItemType;
	public IngameTimeExtendItem(Zenletia.Model.GoodsType extendItemType)
	{
		this.extendItemType = extendItemType;
	}
	
	public static IAdditionalTimeItem GetInstance(Zenletia.Model.GoodsType extendItemType)
	{
		return new IngameTimeExtendItem(extendItemType);
	}
	
	public string TimeName
	{
		get
		{
			return name;
		}
	}
	
	public Zenletia.Model.GoodsType ItemType
	{
		get
		{
			return extendItemType;
		}
	}
	
	public IAdditionalTimeItem Initialize() 
	{
		int time = 0;
		switch(extendItemType)
		{
		// Each pair of goods types grants the same 10 or 20 seconds.
		case Zenletia.Model.GoodsType.ADHOC_TIME_EXTENDER_10:
		case Zenletia.Model.GoodsType.ADHOC_TIME_EXTENDER_2_10:
			time = 10;
			break;
			
		case Zenletia.Model.GoodsType.ADHOC_TIME_EXTENDER_20:
		case Zenletia.Model.GoodsType.ADHOC_TIME_EXTENDER_2_20:
			time = 20;
			break;
		}
		// Boss stages replace the item's value with 70% of the stage time rounded up; e.g.
		// GetTime() of 60 gives 42 seconds.
		if(AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.IsBossStage)
		{
			time = Mathf.CeilToInt(AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.GetTime() * 0.7f);
		}

		// Other goods types map to 0 and add nothing, except on boss stages.
		if(time > 0)
		{
			SingletonGameobject<IngameTimeManager>.instance.AdditionalTime(null, time);
		}
		return this;
	}
	
	public void Ready(bool first)
	{
	}
	
	public void Go()
	{
	}

	public void Pause()
	{
	}

	public void Tick(int remains)
	{
	}
}
