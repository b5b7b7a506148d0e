/*
 * Fades the child Graphics in from transparent each time the object is enabled, and fades them out
 * on request before switching the object off. Timing uses real time, so the fade runs even when
 * the time scale is zero. Each fade stops the running coroutines first, so a fade-in and a
 * fade-out never run at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 켜질 때마다 자식 Graphic 들을 투명에서 원래 알파로 페이드인 (실시간).
/// FadeoutDeactive 는 페이드아웃 후 오브젝트를 끈다.
/// </summary>
public class LsUIFadein : MonoBehaviour
{
    public float fadeTime = 0.3f;

    Graphic[] arrayGraphic;
    float[] arrayAlpha;

    void Awake()
    {
        // Passing true also collects inactive children. The list is fixed here, so Graphics added
        // later are never faded.
        arrayGraphic = GetComponentsInChildren<Graphic>(true);
        // arrayAlpha is indexed in step with arrayGraphic and keeps each Graphic's alpha as it was
        // at Awake.
        arrayAlpha = new float[arrayGraphic.Length];
        for (int i = 0; i < arrayGraphic.Length; i++)
            arrayAlpha[i] = arrayGraphic[i].color.a;
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(CoroutineFade(0.0f, 1.0f, false));
    }

    public void FadeoutDeactive()
    {
        // An inactive object cannot start a coroutine, so it is switched off at once instead.
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }
        StopAllCoroutines();
        StartCoroutine(CoroutineFade(1.0f, 0.0f, true));
    }

    IEnumerator CoroutineFade(float inFrom, float inTo, bool deactivate)
    {
        float timeStart = Time.realtimeSinceStartup;
        while (true)
        {
            // A fadeTime of zero or less gives ratio 1, so the fade finishes in one frame with no
            // division by zero. For example, with fadeTime 0.3 and 0.15 s elapsed, ratio is 0.5.
            float ratio = fadeTime > 0.0f ? Mathf.Clamp01((Time.realtimeSinceStartup - timeStart) / fadeTime) : 1.0f;
            SetAlpha(Mathf.Lerp(inFrom, inTo, ratio));
            if (ratio >= 1.0f)
                break;
            yield return null;
        }

        if (deactivate)
            gameObject.SetActive(false);
    }

    void SetAlpha(float inRatio)
    {
        for (int i = 0; i < arrayGraphic.Length; i++)
        {
            if (!arrayGraphic[i])
                continue;
            Color color = arrayGraphic[i].color;
            // The alpha is scaled from the stored value, so a Graphic stored at 0.6 fades in to
            // 0.6, not to 1.
            color.a = arrayAlpha[i] * inRatio;
            arrayGraphic[i].color = color;
        }
    }
}
