/*
 * Pooled coin that arcs out from where it spawns and then becomes a UI icon flying to the main
 * view's gold image, adding gold when that icon arrives. Start plays the arc once the object is
 * loaded, and setters called after Start begin it themselves. OnPlayOver ends the path by renting
 * the icon and giving the coin back to its pool.
 */
using DG.Tweening;
using UnityEngine;

public class CoinObj : PoolObject
{
    private readonly float DropOffset = 0.5f;
    private readonly float RangeSize = 2.5f;
    
	//播放动画按照角度砸下去
	//计算出角度下砸的位置和落地位置，弹出来的位置	
	
	private float _gold;

	/// <summary>
	/// Set in Start; tells SetGoldNum and OnPlayRewardAni whether Start has already run, so they
	/// know to start the arc themselves.
	/// </summary>
	private bool _isLoad;

	private bool _isReward;

	void Start()
	{
		_isLoad = true;
		if (_isReward)
		{
			PlayRewardAni();
		}
		else
		{
			PlayAni();
		}
	}
	
	
	private void PlayAni()
	{
		Singleton<AudioMgr>.Instance.PlayOneSound("gold", 1);
		Vector2 circle = Random.insideUnitCircle * RangeSize;
		// Example: a random offset of (2, 1) gives a midpoint 2 units up at (1, 0.5) and a landing
		// point at (2, 0) on the spawn height.
		Vector3 middlePoint = transform.position + new Vector3(circle.x / 2, DropOffset * 4, circle.y / 2);  
		Vector3 targetPos = transform.position + new Vector3(circle.x, 0, circle.y);
		Vector3[] paths = new Vector3[] { middlePoint , targetPos};
		transform.DOPath(paths, 1f, PathType.CatmullRom, PathMode.Full3D, 10).OnComplete(OnPlayOver);
	}

	private void PlayRewardAni()
	{
		Singleton<AudioMgr>.Instance.PlayOneSound("gold", 1);
		Vector2 circle = Random.insideUnitCircle * RangeSize;
		Vector3 middlePoint = transform.position + new Vector3(circle.x / 2, DropOffset * 4, circle.y / 2);  
		// Reward coins end 4 units above the spawn height instead of landing on it.
		Vector3 targetPos = transform.position + new Vector3(circle.x, DropOffset * 8, circle.y);
		Vector3[] paths = new Vector3[] { middlePoint , targetPos};
		transform.DOPath(paths, 1f, PathType.CatmullRom, PathMode.Full3D, 10).OnComplete(OnPlayOver);
	}

	public void SetGoldNum (ItemInfo itemInfo)
	{
		if(Singleton<AutoConfig>.Instance.o_config_shop_map.TryGetValue(itemInfo._itemId, out AutoConfig.o_config_shop o_config))
		{
			// Price times count: 10 × 3 = 30, and an active multiplier of 1.5 makes it floor(45) =
			// 45. An unknown id leaves _gold as it was.
			_gold = o_config.price * itemInfo._itemNum;
			if (Singleton<MoneyMgr>.Instance.GetSellMultiFlag())
			{
				float rate = Singleton<MoneyMgr>.Instance.GetSellMultiNum();
				_gold = Mathf.FloorToInt(_gold * rate);
			}
		}

		if (_isLoad)
		{
			PlayAni();
		}
	}

	public void OnPlayRewardAni(int goldNum)
	{
		_gold = goldNum;
		// Makes a later Start choose the reward arc.
		_isReward = true;
		if (_isLoad)
		{
			PlayRewardAni();
		}
	}

	//作用金币到钱袋上面去，然后回池子
	void OnPlayOver()
	{
		if(Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ItemIcon, out Pool itemIconPool))
		{
			if (Singleton<UIManager>.Instance.GetSingletonUi<MainView>(eUIType.MainView, out MainView mainView))
			{
				ItemIcon itemIcon = itemIconPool.RentObject<ItemIcon>();
				Vector3 wordPos = Camera.main.WorldToScreenPoint(transform.position);
				Singleton<UIManager>.Instance.AddUpperLayer (itemIcon.transform, wordPos);
				// Gold is added only when the icon reaches the wallet: the amount this coin carried, as
				// the coin is given back below and the next reward may rent it and set its own.
				float gold = _gold;
				itemIcon.OnInit(10000, mainView.ImgGold.position, (o) => { Singleton<MoneyMgr>.Instance.AddGold(gold); });
			}
		}
		
		if(Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.CoinObj, out Pool coinPool))
		{
			coinPool.GiveBackObject(this);
		}
	}
}
