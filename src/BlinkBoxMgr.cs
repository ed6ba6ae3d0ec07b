/*
 * Records which blink box each block has yielded and answers whether a box's reward is already
 * owned. InitData loads the block-to-box map from storage, UnlockBlinkBox adds to it and marks
 * storage dirty, and SaveData writes it back. HasHolded looks up the box config and asks the
 * manager that matches its type.
 */
using System.Collections.Generic;

public class BlinkBoxMgr : Singleton<BlinkBoxMgr>
{
    public void InitData()
    {
        StorageData storageData = Singleton<StorageMgr>.Instance.sData;
        // The stored map is copied, so changes stay in this copy until SaveData assigns it back.
        _blinkBoxReward = new Dictionary<int, int>(storageData.BlinkBoxReward);
    }

    public void SaveData()
    {
        Singleton<StorageMgr>.Instance.sData.BlinkBoxReward = _blinkBoxReward;
    }

    public bool Hasencounter(int blockId, int blinkboxId)
    {
        return _blinkBoxReward.ContainsKey(blockId);
    }

    public void UnlockBlinkBox(int blockId, int blinkboxId)
    {
        // Only the first box recorded for a block is kept. Later unlocks leave that entry alone
        // but still flag the data as changed.
        if (!_blinkBoxReward.ContainsKey(blockId))
        {
            _blinkBoxReward.Add(blockId, blinkboxId);
        }
        Singleton<StorageMgr>.Instance.DataChange();
    }

    public bool GetBlinkBoxConfig(int blinkboxId, out AutoConfig.o_config_blinkBox configBlinkBox)
    {
        return Singleton<AutoConfig>.Instance.o_config_blinkBox_map.TryGetValue(blinkboxId, out configBlinkBox);
    }

    public bool HasHolded(int blinkboxId)
    {
        AutoConfig.o_config_blinkBox blinkBoxConfig;
        if (!GetBlinkBoxConfig(blinkboxId, out blinkBoxConfig))
        {
            return false;
        }
        // An unknown config id, or a type other than these four, gives false. The Strength case
        // ignores blinkId.
        if (blinkBoxConfig.blinkboxType == AutoConfig.eBlinkBoxType.Vehicle)
        {
            return Singleton<VehicleMgr>.Instance.HasVehicle(blinkBoxConfig.blinkId);
        }
        else if (blinkBoxConfig.blinkboxType == AutoConfig.eBlinkBoxType.Skin)
        {
            return Singleton<SkinMgr>.Instance.HasSkin(blinkBoxConfig.blinkId);
        }
        else if (blinkBoxConfig.blinkboxType == AutoConfig.eBlinkBoxType.Weapon)
        {
            return Singleton<WeaponMgr>.Instance.HasWeapon(blinkBoxConfig.blinkId);
        }
        else if (blinkBoxConfig.blinkboxType == AutoConfig.eBlinkBoxType.Strength)
        {
            return Singleton<PlayerMgr>.Instance.IsEnhance();
        }
        
        return false;
    }

    private Dictionary<int, int> _blinkBoxReward = new Dictionary<int, int>();
}
