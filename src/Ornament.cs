/*
 * On Awake, registers each child with OrnamentMgr, keyed by the child's name parsed as an int, and
 * toggles its textId label. On destroy, it clears every block from the manager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 生成装饰模块
/// </summary>
public class Ornament : MonoBehaviour
{
    [SerializeField]
    private bool ShowText = true;

    void Awake()
    {
        RegisterOrnamentBlock();
    }

    private void OnDestroy()
    {
        Singleton<OrnamentMgr>.Instance.ClearAllBlock();
    }

    private void CreateOrnamentBlock()
    {
        var farmDic = Singleton<AutoConfig>.Instance.o_config_farm;
        var parent = Resources.Load<GameObject>("Temp");
        var enumer = farmDic.GetEnumerator();
        while (enumer.MoveNext())
        {
            var value = enumer.Current.Value;
            var go = Instantiate(parent);
            go.name = value._index.ToString();
            go.transform.SetParent(transform, false);
            // Lays out one Temp prefab per farm entry on a 5-unit grid. Example: column 2, row 3
            // gives (10, 0, 15).
            go.transform.localPosition = new Vector3(value._column * 5, 0, value._row * 5);
            var tm = go.GetComponentInChildren<TextMesh>();
            tm.text = value._index.ToString();
        }
    }

    private void RegisterOrnamentBlock()
    {
        for (var i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            // Every child needs a "textId" child and a purely numeric name, or Find or int.Parse
            // fails.
            child.Find("textId").gameObject.SetActive(ShowText);
            Singleton<OrnamentMgr>.Instance.AddOrnamentBlock(int.Parse(child.name), child);
        }
    }
}
