/*
 * Holds shared data for recommendation entries and loads their pictures from a local cache folder
 * or by downloading into it. GetPic uses the URL's last path segment as the cache file name. A
 * cached texture goes straight to the callback, a zero-width one is deleted and fetched again, and
 * a missing one starts a download. Callbacks waiting on one file name are chained in
 * _loadPicCallBack, and RequestPic calls that chain and removes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class RecommendInfo {

    public int Id;

    public int Type;

    /// <summary>
    /// 标题
    /// </summary>
    public string Title;

    /// <summary>
    /// 副标题
    /// </summary>
    public string Info;

    /// <summary>
    /// 访问量
    /// </summary>
    public string ReadCount;


    #region 资源路径
    /// <summary>
    ///图片路径
    /// </summary>
    public string ImageURL;

    /// <summary>
    /// 视频路径
    /// </summary>
    public string VideoURL;

    /// <summary>
    /// 地址
    /// </summary>
    public string URL;
    #endregion

    /// <summary>
    /// 是否是新的
    /// </summary>
    public bool IsNew;
    
    public void GetPic(Callback<Texture2D> callBack = null)
    {
        // A null ImageURL answers the callback with null and downloads nothing.
        if(ImageURL == null)
        {
            if (callBack != null) callBack(null);
            return;
        }

        GetPic(ImageURL, callBack);
    }

    public void GetPic(string url,Callback<Texture2D> callBack = null)
    {
        string[] arr = url.Split('/');

        if(arr.Length == 0)
        {
            if(callBack!=null) callBack(null);

            return;
        }

        // For example, a url ending in /img/a.png caches as a.png, so URLs sharing a last segment
        // share one file.
        string lastFileName = arr[arr.Length - 1];

        Texture2D readTex = FileTool.LoadTextureFile(Define_Path.NetPicSavePath,lastFileName);

        if (readTex != null)
        {
           if(readTex.width != 0)
            {
                if (callBack != null) callBack(readTex);
            }
            else
            {
                FileTool.DeleteFile(Define_Path.NetPicSavePath, lastFileName);

                GetPic(url, callBack);
                return;
            }
        }
        else
        {
            if (callBack != null)
            {
                // A request for a file already waiting only joins the chain. A call without a
                // callback registers nothing and starts its own download.
                if (_loadPicCallBack.ContainsKey(lastFileName))
                {
                    _loadPicCallBack[lastFileName] += callBack;
                    return;
                }
                else
                    _loadPicCallBack.Add(lastFileName, callBack);
            }

            HttpHandle handle = NetworkManager.HttpLoadFileAction(url, Define_Path.NetPicSavePath,lastFileName, false, RequestPic);

            NetworkManager.Instance.HttpAction(handle);
        }
    }

    Dictionary<string, Callback<Texture2D>> _loadPicCallBack = new Dictionary<string, Callback<Texture2D>>();


    private void RequestPic(HttpHandle handle)
    {
        if (handle != null)
        {
            Texture2D PicTexture = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, handle.FileName);

            if(_loadPicCallBack.ContainsKey(handle.FileName))
            {
                // The texture is read from disk after the download, and the chain is then cleared
                // so the next GetPic starts fresh.
                _loadPicCallBack[handle.FileName](PicTexture);

                _loadPicCallBack.Remove(handle.FileName);
            }

            Debug.Log("Get Pic Success");
        }
        else
        {
            Debug.LogError("加载图片失败 URL = " + ImageURL);
        }
    }
}
