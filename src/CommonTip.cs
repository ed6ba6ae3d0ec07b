/*
 * A pooled tip label: SetContent sets its text, and PlayAni moves it up to local Y 300 over one
 * second, then hands it back to the CommonTip pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CommonTip : PoolObject
{
    [SerializeField]
    private Text textContent;

    public void SetContent(string str)
    {
        textContent.text = str;
    }

    public void PlayAni()
    {
        transform.DOLocalMoveY(300, 1.0f).OnComplete(() => {
            if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.CommonTip, out var pool))
            {
                pool.GiveBackObject(this);
            }
        });
    }
}
