/*
 * Static helpers that move positions between the main game camera, the UI camera and world space.
 * RayHitTransform casts from a screen point and returns what it hits, GameObjInRangeScreenPos
 * compares distances on screen, GameObjectToUI places a 3D object on the UI camera's plane, and
 * GetGrayMaterial builds a tinted material. RayHitTransform and GameObjectToUI read the camera
 * from GameManager.Instance, so that camera must exist; the raycast returns null when it is
 * missing.
 */
using UnityEngine;
using UnityFramework;

public class CommonUtil
{
    //射线碰撞索引 -1为所有层
    public static Transform RayHitTransform(Vector2 clickPos, ref Vector3 hitPoint, int layerMask = -1)
    {
        // On a miss, or when there is no main camera, the method returns null and hitPoint keeps
        // the caller's value. The ray is cut off at 1400 units.
        var mainCam = GameManager.Instance.MainCamera;
        if (mainCam!=null)
        {
            Ray ray = mainCam.ScreenPointToRay(clickPos);
            RaycastHit hit;

            // A negative layerMask tests every layer. Any other value is a single layer index, not
            // a mask: it is shifted into a bit, so 3 becomes 1 << 3 = 8 and only layer 3 can be
            // hit.
            if (layerMask < 0)
            {
                if (Physics.Raycast(ray, out hit, 1400f))
                {
                    Debug.DrawLine(ray.origin, hit.point, Color.blue);
                    hitPoint = hit.point;
                    return hit.transform;
                }
            }
            else
            {
                if (Physics.Raycast(ray, out hit, 1400f, 1 << layerMask))
                {
                    Debug.DrawLine(ray.origin, hit.point, Color.blue);
                    hitPoint = hit.point;
                    return hit.transform;
                }
            }

        }
        return null;
    }

    public static bool GameObjInRangeScreenPos(Camera cam,Vector3 objPos, Vector3 targetPos, Vector3 offset )
    {
        // The Vector3 screen points are converted to Vector2 for Distance, so depth is dropped.
        // Example: the target projects to (100,100) and target+offset to (130,140), which gives a
        // radius of 50. An object at (120,130) is about 36 away, so the method returns true.
        var objScreenPos = cam.WorldToScreenPoint(objPos);
        var targetScreenPos = cam.WorldToScreenPoint(targetPos);
        //目标+偏移 转屏幕坐标
        var targetOffSetScreenPos = cam.WorldToScreenPoint(targetPos + offset);

        float tmp2Origin = Vector2.Distance(objScreenPos, targetScreenPos);
        float tmp2Offset = Vector2.Distance(targetScreenPos, targetOffSetScreenPos);

        return tmp2Origin <= tmp2Offset;
    }

    public static void GameObjectToUI(Vector3 uiObjPos,Vector3 gameCamPos, GameObject obj, Vector3 scale)
    {
        // The world point is projected through the main camera and then unprojected through the UI
        // camera at depth uiObjPos.z. Only the z of uiObjPos is used.
        var screenPos = GameManager.Instance.MainCamera.WorldToScreenPoint(gameCamPos);//3D

        var worldPos = UIManager.Instance.UICamera().ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, uiObjPos.z));
        
        // The layer is switched to "UI" so that the UI camera's culling renders the object.
        GameObjectTool.ChangeChildrenLayerTo(obj, "UI");
        obj.transform.position = worldPos;
        obj.transform.localScale = scale;
    }

    #region 复制3D模型变灰显示

    public static Material GetGrayMaterial(Texture tex)
    {
        // Each call creates a new Material, and the caller owns it. Shader.Find needs the shader
        // to be available at runtime.
        var newMaterial = new Material(Shader.Find("Unlit/GoodsGrayMask"));
        var tint = new Color(0.5f, 0.5f, 0.5f, 1);
        newMaterial.SetTexture("_MainTex", tex);
        newMaterial.SetColor("_Color", tint);
        return newMaterial;
    }
    #endregion

}
