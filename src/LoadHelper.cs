/*
 * Thin wrappers over Unity's Resources loading, using the path "path/name".
 */
using System.Collections;
using UnityEngine;

public class LoadHelper
{
    /// <summary>
    /// 读取本地资源，用于加载场景中的背景 资源管理器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static T LoadRes<T>(string path, string name) where T : Object
    {
        return Resources.Load<T>($"{path}/{name}");
    }

    public static IEnumerator LoadResAsync(string path, string name, System.Action<GameObject> OnCallback)
    {
        // Must be run as a coroutine. The callback fires only when the loaded asset is a
        // GameObject, so a missing asset gives no callback at all.
        ResourceRequest request = Resources.LoadAsync<GameObject>($"{path}/{name}");
        yield return request;
        while (!request.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (OnCallback != null && (request.asset is GameObject))
        {
            OnCallback(request.asset as GameObject);
        }
    }
}
