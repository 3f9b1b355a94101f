/*
 * Shows one card on a page. Init copies a card record into the labels and splits its prefab list.
 * PlayAudio plays the record's clip from the Chinese folder and then from the English one.
 * SpwanCardMesh assembles the cached goods under one root on the 3DMaskUI layer. Init must come
 * first, because the other methods read what it stores.
 */
using System; 
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI; 
using UnityFramework;

public class UILearningCardItem : UIMeshItem
{
    [SerializeField]
    private Text _chineseText;
    [SerializeField]
    private Text _englishText;
    [SerializeField]
    private Transform _cakePos;
    [SerializeField]
    private Transform _icePos;

    public string ChineseName { get; private set; }
    public string EnglishName { get; private set; }

    private CardData _data;
    private Callback _audioPlayDone;
    
    private string[] _prefabName;
    /// <summary>
    /// Clips still to finish: 2 until the Chinese one ends, 1 during the English one, 0 when both
    /// are done.
    /// </summary>
    private int _audioCnt;

    public void Init(CardData data)
    {
        _data = data;
        ChineseName = _data.ChineseName;
        EnglishName = _data.EnglishName;
        _prefabName = _data.PrefabName.Split(',');
        _chineseText.text = ChineseName;
        _englishText.text = EnglishName;
    }

    public void PlayAudio(Callback audioPlayDone)
    {
        _audioPlayDone = audioPlayDone;
        _audioCnt = 2;
        StartCoroutine(PlayAudioControl());
    }

    private IEnumerator PlayAudioControl()
    {
        WaitForFixedUpdate waitTimer = new WaitForFixedUpdate();
        GameStepBase.PlaySound("sound/chinese", _data.AudioName, false, ChineseAudioPlayDone);
        // The English clip starts only once ChineseAudioPlayDone has dropped the count below 2,
        // which is checked each fixed step.
        while (_audioCnt >= 2)
        {
            yield return waitTimer;
        }
        GameStepBase.PlaySound("sound/english", _data.AudioName, false, EnglishAudioPlayDone);
    }

    public void StopAudio()
    {
        // Stopping the coroutine keeps a pending English clip from starting; the done callback is
        // not called.
        StopAllCoroutines();
        AudioManager.Instance.StopSound(_data.AudioName);
    }

    private void ChineseAudioPlayDone(AudioClip clip)
    {
        clip.UnloadAudioData();
        --_audioCnt;
    }

    private void EnglishAudioPlayDone(AudioClip clip)
    {
        clip.UnloadAudioData();
        --_audioCnt;
        if (_audioPlayDone != null)
        {
            _audioPlayDone();
        }
    }

    public void SpwanCardMesh()
    {
        // The root is named after the first prefab name, which also decides the cake or ice
        // placement below.
        Transform cardRoot = new GameObject(_prefabName[0]).GetOrAddComponent<Transform>();
        for (int i = 0; i < _prefabName.Length; ++i)
        {
            GoodsMotion gm = GoodsCache.Instance.GetGoodsRes(_prefabName[i]);
            if (gm != null)
            {
                if(_prefabName[i].Equals("snack_candy"))
                {
                    gm.BeSingle(null,0);
                }
                else if(_prefabName[i].Equals("snack_cookie"))
                {
                    gm.BeSingle(null, 1);
                }
                else
                {
                    gm.BeSingle(null, -1);
                }
                // Names containing cake or ice skip SetUIShow; their roots are posed from anchors
                // below.
                if (!_prefabName[i].Contains("cake") && !_prefabName[i].Contains("ice"))
                {
                    gm.SetUIShow();
                }
               
                gm.transform.SetParent(cardRoot);
            }
        }
        SetMeshItem(cardRoot.gameObject);
        // Placement must follow SetMeshItem, which calls ResetLocal on the root after parenting
        // it.
        if (_prefabName[0].Contains("cake"))
        {
            Debug.Log("cake card");
            cardRoot.localPosition = _cakePos.localPosition;
            cardRoot.localEulerAngles =  _cakePos.localEulerAngles;
        }
        else if (_prefabName[0].Contains("ice"))
        {
            cardRoot.localPosition = _icePos.localPosition;
            cardRoot.localEulerAngles = _icePos.localEulerAngles;
            cardRoot.localScale = _icePos.localScale;
        }
    }

    /// <summary>
    /// Parents the object under the first goods slot, moves it and its children to the 3DMaskUI
    /// layer and records it. A null object is ignored, though the list is still created.
    /// </summary>
    public override void SetMeshItem(GameObject obj)
    {
        if (_meshItemList == null)
        {
            _meshItemList = new List<GameObject>();
        }
        if(obj != null)
        {
            obj.SetActive(true);
            obj.transform.SetParent(_goodsItems[0]);
            obj.transform.ResetLocal();
            GameObjectTool.ChangeChildrenLayerTo(obj, "3DMaskUI");
            _meshItemList.Add(obj);
        }
    }
}
