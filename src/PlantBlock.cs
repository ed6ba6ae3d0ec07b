/*
 * Runs one farmland block. It builds a 4×4 grid of dirt plots and registers each with the plant
 * union stored under this block's index. It reports player entry and exit as events. Every fifth
 * frame it shows the union's fruit icon when the player's block is one of this block's four index
 * neighbours, and hides it otherwise. The union decides the final show or hide from its own list
 * of surrounding blocks.
 */
using MEvent;
using UnityEngine;

//农田区域（种植区域）
public class PlantBlock : SceneBlock
{
    private readonly float DirtWidth = 1.25f;
    private readonly float DirtHight = 1.25f;

    private Transform _dirts;
    private AutoConfig.ePlantType _plantType;
    private bool triggerStay;
    private int _checkInterval;

    protected override void OnAwake()
    {
        base.OnAwake();
        // The Dirts child becomes the parent of every plot that InitDirts creates, so it must be
        // found before InitBlock runs.
        _dirts = transform.Find("Dirts");
    }

    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Plant;
    }

    protected override void InitBlock()
    {
        InitDirts();
    }

    private void Update()
    {
        CheckPlantIcon();
    }

    public AutoConfig.ePlantType GetPlantType()
    {
        return _plantType;
    }

    public void SetPlantType(AutoConfig.ePlantType plantType)
    {
        _plantType = plantType;
    }

    //在区块中初始化土地
    private void InitDirts()
    {
        var dirtRes = LoadHelper.LoadRes<GameObject>("Block", "Dirt");
        if (dirtRes == null)
        {
            return;
        }
        // Four rows and four columns of plots, sixteen in total, each registered with the union in
        // creation order.
        for (var i = 0; i < 4; i++)
        {
            for (var j = 0; j < 4; j++)
            {
                var dirt = Instantiate(dirtRes);
                dirt.transform.SetParent(_dirts, false);
                // Offsets of -1.5 to 1.5 steps centre the grid: with 1.25 spacing, the plots sit
                // at -1.875, -0.625, 0.625 and 1.875.
                dirt.transform.localPosition = new Vector3(DirtWidth * (j - 1.5f), 0, DirtHight * (i - 1.5f));
                // Plots alternate between 0 and 90 degrees in a checkerboard: (0,0) gets 0, while
                // (0,1) and (1,0) get 90.
                dirt.transform.localEulerAngles = new Vector3(0, 90 * ((j + i % 2) % 2), 0);

                PlantUnionBlock block;
                // Without a union for this index, plots are still created but never registered, so
                // they get no id, union or plant.
                if (Singleton<WorldMgr>.Instance.GetPlantUnionBlockById(_index, out block))
                {
                    var dirtBlock = dirt.GetComponent<DirtBlock>();
                    block.RegisterDirt(dirtBlock);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // triggerStay keeps repeated enter callbacks from firing the enter event again until the
        // player exits.
        if (other == null || triggerStay)
        {
            return;
        }

        ScenePlayer player;
        if (other.CompareTag("Player") && other.TryGetComponent(out player))
        {
            triggerStay = true;
            EventSystem.Instance.Fire(eEventType.PlayerEnterPlantBlock, _index);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == null)
        {
            return;
        }

        ScenePlayer player;
        if (other.CompareTag("Player") && other.TryGetComponent(out player))
        {
            triggerStay = false;
            EventSystem.Instance.Fire(eEventType.PlayerExitPlantBlock, _index);
        }
    }

    //检查是否可以显示植物Icon
    private void CheckPlantIcon()
    {
        // Limits the neighbour check to every fifth frame.
        if (++_checkInterval < 5)
        {
            return;
        }

        _checkInterval = 0;
        var playerBlockIndex = GameUtils.GetBlockIndex();
        // Checks only the four index neighbours: ±1 and ±MapWidth.
        if (playerBlockIndex == (_index - 1) || playerBlockIndex == (_index + 1) || playerBlockIndex == (_index - GlobalDefine.MapWidth) || playerBlockIndex == (_index + GlobalDefine.MapWidth))
        {
            ShowPlantIcon();
        }
        else
        {
            HidePlantIcon();
        }
    }

    private void ShowPlantIcon()
    {
        PlantUnionBlock plantUnionBlock;
        if (!Singleton<WorldMgr>.Instance.GetPlantUnionBlockById(_index, out plantUnionBlock))
        {
            return;
        }

        plantUnionBlock.ShowPlantIcon();
    }

    private void HidePlantIcon()
    {
        PlantUnionBlock plantUnionBlock;
        if (!Singleton<WorldMgr>.Instance.GetPlantUnionBlockById(_index, out plantUnionBlock))
        {
            return;
        }

        plantUnionBlock.HidePlantIcon();
    }
}
