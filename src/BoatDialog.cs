/*
 * On Start, fills each serialized item with its boat config, looked up by the item's Id. Items
 * with no matching entry are left unchanged.
 */
using static AutoConfig;
using UnityEngine;
using UnityEngine.UI;

public class BoatDialog : DialogBase
{
    [SerializeField] private BoatDialogItem[] Items;

    private void Start()
    {
        var cfgs = Singleton<AutoConfig>.Instance.o_config_boat_map;
        for (int i = 0; i < Items.Length; i++)
        {
            var item = Items[i];
            if (cfgs.TryGetValue(item.Id, out var config))
            {
                item.SetConfig(config);
            }
        }
    }
}
