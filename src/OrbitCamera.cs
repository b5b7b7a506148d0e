using UnityEngine;
using System.Collections;

/// <summary>
/// 메인 카메라: target 주위를 _y(내려다보는 각도) 와 _distance(줌) 로 매 프레임 배치한다.
/// 꺼져 있으면 트랜스폼을 건드리지 않는다 (흔들기 트윈이 보이도록).
/// 보스 사망 연출(EVENT_ACTION_DEAD_CAMERA) 뒤 EVENT_END_OF_DEAD_CAMERA 를 그 블록에만 보낸다.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
    public Transform target;
    public float _y = 30.0f;
    public float _distance = 200.0f;
    public float deadCameraTime = 0.75f;

    void Awake()
    {
        LsEventListener.AddListener("EVENT_ACTION_DEAD_CAMERA", this);
        Apply();
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    void Update()
    {
        Apply();
    }

    void Apply()
    {
        Vector3 pivot = target ? target.position : Vector3.zero;
        Quaternion rotation = Quaternion.Euler(_y, 0.0f, 0.0f);
        transform.rotation = rotation;
        transform.position = pivot - rotation * Vector3.forward * _distance;
    }

    public float GetZoom()
    {
        return _distance;
    }

    public void SetZoom(float inZoom)
    {
        _distance = inZoom;
    }

    void EVENT_ACTION_DEAD_CAMERA(Transform inKnight, Transform inBlock, N5UnitBlock.DamagedBy inBy)
    {
        N5UnitBlock block = inBlock ? inBlock.GetComponent<N5UnitBlock>() : null;
        // 블록 자신 위에서 돌려야 카메라가 흔들기로 꺼져 있어도 끝난다
        if (block && block.gameObject.activeInHierarchy)
            block.StartCoroutine(CoroutineDeadCamera(block));
    }

    IEnumerator CoroutineDeadCamera(N5UnitBlock inBlock)
    {
        float timeStart = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - timeStart < deadCameraTime)
            yield return null;

        if (inBlock && inBlock.GetState() == N5UnitBlock.BlockState.DEAD_CAMERA)
            LsEventListener.BroadcastToTarget("EVENT_END_OF_DEAD_CAMERA", inBlock.gameObject);
    }
}
