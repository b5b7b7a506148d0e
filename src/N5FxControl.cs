using UnityEngine;
using System.Collections;

/// <summary>
/// 유닛 자식에 붙는 파티클 효과 제어. typeEffect 로 골라 Play/Stop 한다.
/// PlayOnce 는 풀에서 이름으로 꺼낸 효과를 한 번 재생하고 inTime 초 뒤 풀로 돌려놓는다.
/// </summary>
public class N5FxControl : MonoBehaviour
{
    public enum Type
    {
        NONE = 0,
        MOVE,
        HIT,
        THUNDER,
        END,
    }

    public delegate void delegateFxControlEnd();

    public Type typeEffect;
    // 재생 후 종료 콜백까지의 시간
    public float duration = 1.0f;

    Coroutine coroutineEnd;

    public void Play(delegateFxControlEnd inDelegate)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        PlayParticles(gameObject);

        if (coroutineEnd != null)
            StopCoroutine(coroutineEnd);
        coroutineEnd = null;

        if (gameObject.activeInHierarchy)
            coroutineEnd = StartCoroutine(CoroutineEnd(inDelegate));
        else if (inDelegate != null)
            inDelegate();
    }

    public void Stop()
    {
        if (coroutineEnd != null)
            StopCoroutine(coroutineEnd);
        coroutineEnd = null;

        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
            particle.Stop();
    }

    IEnumerator CoroutineEnd(delegateFxControlEnd inDelegate)
    {
        yield return new WaitForSeconds(duration);
        coroutineEnd = null;
        if (inDelegate != null)
            inDelegate();
    }

    static void PlayParticles(GameObject go)
    {
        foreach (ParticleSystem particle in go.GetComponentsInChildren<ParticleSystem>(true))
        {
            particle.Clear();
            particle.Play();
        }
    }

    /// <summary>
    /// 같은 이름이 이미 maxPlayOnceEffect 개 재생 중이면 건너뛰고 null.
    /// </summary>
    public static GameObject PlayOnce(string inName, Vector3 inPosition, float inTime)
    {
        LsObjectPool pool = LsObjectPool.Static;
        if (!pool)
            return null;

        int maxCount = N5Config.Static ? N5Config.Static.maxPlayOnceEffect : 3;
        if (pool.CountActive(inName) >= maxCount)
            return null;

        GameObject effect = pool.Take(inName);
        if (!effect)
            return null;

        effect.transform.position = inPosition;
        effect.SetActive(true);
        PlayParticles(effect);
        pool.ReturnAfter(effect, inTime);
        return effect;
    }
}
