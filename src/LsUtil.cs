using UnityEngine;

/// <summary>
/// 정적 도우미.
/// </summary>
public static class LsUtil
{
    /// <summary>
    /// 카메라에서 worldPos 로 가는 광선이 uiPlane 평면(법선 = uiPlane.forward)과 만나는 점.
    /// 3D 위치 위에 UI 를 띄울 때 쓴다. 평행이거나 뒤쪽이면 화면 좌표를 돌려준다.
    /// </summary>
    public static Vector3 CameraRayIntersectFromWorld(Camera cam, Transform uiPlane, Vector3 worldPos)
    {
        Vector3 origin = cam.transform.position;
        Vector3 direction = worldPos - origin;
        Vector3 normal = uiPlane.forward;
        float denom = Vector3.Dot(normal, direction);
        if (Mathf.Abs(denom) > 0.000001f)
        {
            float t = Vector3.Dot(uiPlane.position - origin, normal) / denom;
            if (t > 0.0f)
                return origin + direction * t;
        }
        return cam.WorldToScreenPoint(worldPos);
    }

    public static void SetLayerReculsively(GameObject go, int layer)
    {
        go.layer = layer;
        Transform parent = go.transform;
        for (int i = 0; i < parent.childCount; i++)
            SetLayerReculsively(parent.GetChild(i).gameObject, layer);
    }
}
