using UnityEngine;

/// <summary>
/// 유닛 공통 베이스: 트랜스폼/리지드바디/애니메이터 캐시와 체력. 상태 머신은 LsState 그대로.
/// InitHealth 는 Awake 전(풀에서 막 꺼낸 비활성 유닛)에도 불린다.
/// </summary>
public class N5Unit<T> : LsState<T>
{
    protected Transform transformCache;
    protected Rigidbody rigidBodyCache;
    protected Animator animatorCache;

    // 현재 체력과 최대 체력 (체력바 비율의 분모)
    protected int health;
    protected int healthBackup = 1;

    public void InitHealth(int inHealth)
    {
        health = inHealth;
        healthBackup = inHealth > 0 ? inHealth : 1;
    }

    protected void Awake()
    {
        transformCache = transform;
        rigidBodyCache = GetComponent<Rigidbody>();
        animatorCache = GetComponent<Animator>();
        if (animatorCache == null)
            animatorCache = GetComponentInChildren<Animator>();
    }

    protected void OnEnable()
    {
    }
}
