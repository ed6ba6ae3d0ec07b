/*
 * Shows floating info boards over warehouses and animals in response to game events. InitEvent
 * subscribes four handlers and keeps their handles, and OnDestroy unsubscribes them. Warehouse
 * boards are created once per id, cached, and then only shown or hidden as the player comes near
 * or goes away. Animal boards are created when a chicken breeds and destroyed when its eggs are
 * collected, with one board per animal id. Every handler reads the id from the first event
 * argument.
 */
using System.Collections.Generic;
using UnityEngine;

public class BillboardView : LayerBase
{
    protected override void InitEvent()
    {
        // Each handle is kept so OnDestroy can UnBind the same subscription. Each handler casts
        // args[0] to int, so these events must pass the id first as a boxed int.
        _playerNearWarehouseEvent = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.PlayerNearWarehouse, OnPlayerNearWarehouse);
        _playerFarWarehouseEvent = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.PlayerFarWarehouse, OnPlayerFarWarehouse);
        _chickenBreedEvent = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.ChickenBreed, OnChickenBreed);
        _collectEggsEvent = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.CollectEggs, OnCollectEggs);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Without these calls the event system could still call handlers on a view that has been
        // destroyed.
        Singleton<MEvent.EventSystem>.Instance.UnBind(_playerNearWarehouseEvent);
        Singleton<MEvent.EventSystem>.Instance.UnBind(_playerFarWarehouseEvent);
        Singleton<MEvent.EventSystem>.Instance.UnBind(_chickenBreedEvent);
        Singleton<MEvent.EventSystem>.Instance.UnBind(_collectEggsEvent);
    }

    private void OnPlayerNearWarehouse(params object[] args)
    {
        int id = (int)args[0];
        ShowWarehouseInfo(id);
    }

    private void OnPlayerFarWarehouse(params object[] args)
    {
        int id = (int)args[0];
        HideWarehouseInfo(id);
    }

    // 显示仓库信息
    private void ShowWarehouseInfo(int id)
    {
        // Only ids that WorldMgr knows as blocks get a board.
        if (!Singleton<WorldMgr>.Instance.CheckBlockExist(id))
        {
            return;
        }
        WarehouseBillboard billboard;
        // A board that already exists is reactivated instead of rebuilt, because the far event
        // only deactivates it.
        if (_barnInfoMap.TryGetValue(id, out billboard))
        {
            billboard.gameObject.SetActive(true);
        }
        else
        {
            // If the prefab fails to load, nothing is cached, so the next near event for this id
            // tries again.
            GameObject obj = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.UIComponent, "WarehouseBillboard");
            if (obj != null)
            {
                GameObject inst = Instantiate(obj);
                // Passing false keeps the prefab's local transform values under this layer rather
                // than its world placement.
                inst.transform.SetParent(this.transform, false);
                billboard = inst.GetComponent<WarehouseBillboard>();
                billboard.SetAttachId(id);
                _barnInfoMap.Add(id, billboard);
            }
        }
    }

    // 隐藏仓库信息
    private void HideWarehouseInfo(int id)
    {
        WarehouseBillboard billboard;
        if (_barnInfoMap.TryGetValue(id, out billboard))
        {
            billboard.gameObject.SetActive(false);
        }
    }

    private void OnChickenBreed(params object[] args)
    {
        int id = (int)args[0];
        ShowAnimalBillboard(id);
    }

    private void OnCollectEggs(params object[] args)
    {
        int id = (int)args[0];
        AnimalBillboard billboard;
        if (_animalBillboardMap.TryGetValue(id, out billboard))
        {
            // The entry is removed before the object is destroyed, so a later breed event for the
            // same id can create a fresh board.
            _animalBillboardMap.Remove(id);
            Destroy(billboard.gameObject);
        }
    }

    // 显示动物状态板
    private void ShowAnimalBillboard(int id)
    {
        // Repeated breed events for an animal that already has a board are ignored.
        if (_animalBillboardMap.ContainsKey(id))
        {
            return;
        }
        SceneAnimal animal;
        // Ids that AnimalManager cannot resolve get no board.
        if (!Singleton<AnimalManager>.Instance.GetAnimal(id, out animal))
        {
            return;
        }
        GameObject obj = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.UIComponent, "AnimalBillboard");
        if (obj == null)
        {
            return;
        }
        GameObject inst = Instantiate(obj);
        inst.transform.SetParent(this.transform, false);
        AnimalBillboard billboard = inst.GetComponent<AnimalBillboard>();
        billboard.SetAttachObj(animal);
        _animalBillboardMap.Add(id, billboard);
    }

    private readonly Dictionary<int, WarehouseBillboard> _barnInfoMap = new Dictionary<int, WarehouseBillboard>();

    private readonly Dictionary<int, AnimalBillboard> _animalBillboardMap = new Dictionary<int, AnimalBillboard>();

    private MEvent.EventObject _playerNearWarehouseEvent;
    private MEvent.EventObject _playerFarWarehouseEvent;
    private MEvent.EventObject _chickenBreedEvent;
    private MEvent.EventObject _collectEggsEvent;
}
