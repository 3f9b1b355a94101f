/*
 * Motion component for clothes that dresses its model node with one randomly chosen mesh template.
 * The copy keeps its local pose under that node and is added to the shared mesh list.
 */
using DG.Tweening;
using UnityEngine;
using UnityFramework;

public class ClothesMotion : GoodsMotion
{

    [SerializeField]
    private Transform _model;

    public string GoodsName { get; set; }


    public void BeModel()
    {
        if(_model == null)
        {
            Debug.LogWarning("Model节点不存在");
            return;
        }
        int index = UnityEngine.Random.Range(0, _meshTemplate.Length);
        var mesh = Instantiate(_meshTemplate[index]);
        mesh.transform.SetParent(_model,false);
        _meshList.Add(mesh);
    }
}
