/*
 * Coroutine helpers that send a GET or a JSON POST with UnityWebRequest and log either the error
 * or the response text. Nothing is returned to the caller, and each must be run with
 * StartCoroutine for the request to be sent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class RequestManager
{

    /// <summary>
    /// Waits for the request to finish before checking its result. ConnectionError and
    /// ProtocolError (an HTTP error status) log the error, and every other result logs the body.
    /// </summary>
    public static IEnumerator HttpGet(string url)
    {
        //请求url，并指定为GET请求
        UnityWebRequest webRequest = new UnityWebRequest(url, "GET");
        //buffer缓存
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        //发送请求
        yield return webRequest.SendWebRequest();
        //网络等异常处理
        if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.Log("~~~" + webRequest.error);
        }
        else//输出数据
        {
            Debug.Log("~~~" + webRequest.downloadHandler.text);
        }
        webRequest.Dispose();
    }

    public static IEnumerator HttpPost(string url, object rbody)
    {
        // The body object is serialized with Json.NET and sent as raw UTF-8 bytes, matching the
        // Content-Type header set below.
        string json = JsonConvert.SerializeObject(rbody);

        byte[] bytes = Encoding.UTF8.GetBytes(json);

        //连接URL，并指定为POST请求
        UnityWebRequest webRequest = new UnityWebRequest(url, "POST");
        //设置bady数据，进行上传数据
        webRequest.uploadHandler = new UploadHandlerRaw(bytes);
        //返回数据的下载类型
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        //设置上传的数据类型和编码
        webRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        //发送请求
        yield return webRequest.SendWebRequest();
        //网络异常处理
        if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.Log("~~~" + webRequest.error);
        }
        else//输出数据
        {
            Debug.Log("~~~" + webRequest.downloadHandler.text);
        }
        webRequest.Dispose();
    }

}
