/*
 * Handlers are named after the events they are registered for. The static dicRequest is shared by
 * every instance and keyed by EVENT, so a request sent while an effect is disabled is replayed in
 * OnEnable. Play stamps timePlay, and Update stops the effect once duration seconds of real time
 * have passed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UI 효과: EVENT_FXGUI_PLAY/STOP 에 typeEvent 가 맞으면 자식 오브젝트를 켜고 끈다.
/// duration 이 0 보다 크면 그만큼(실시간) 뒤 스스로 멈춘다. 꺼져 있을 때 온 요청은 켜질 때 반영한다.
/// </summary>
public class N5SkeletonAnimator : MonoBehaviour
{
    public enum EVENT
    {
        ENABLE_BUTTON_THUNDER = 0,
        ENABLE_BUTTON_SPEAR_TRAP,
        ENABLE_BUTTON_HEAL,
        NEW_RECORD,
        GAIN_GOLD,
        LEVEL_UP,
        END,
    }

    public EVENT typeEvent;
    public float duration;

    [HideInInspector]
    public bool isPlaying;

    // 이벤트별 마지막 PLAY 요청 시각 (STOP 이면 -1)
    static Dictionary<EVENT, float> dicRequest = new Dictionary<EVENT, float>();
    float timePlay;

    void Awake()
    {
        LsEventListener.AddListener("EVENT_FXGUI_PLAY", this);
        LsEventListener.AddListener("EVENT_FXGUI_STOP", this);
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    void OnEnable()
    {
        float timeRequest;
        // The effect replays only if a PLAY arrived, no later STOP cleared it, and the request is
        // still inside its window. For example, with duration 2, a request at 10.0 and enabling at
        // 11.5, 1.5 < 2 so it plays. Play then restamps timePlay, so it runs a full 2 s from
        // enabling.
        if (dicRequest.TryGetValue(typeEvent, out timeRequest) && timeRequest >= 0.0f
            && (duration <= 0.0f || Time.realtimeSinceStartup - timeRequest < duration))
            Play();
    }

    void Update()
    {
        // A duration of zero or less never stops on its own and needs a STOP event.
        if (isPlaying && duration > 0.0f && Time.realtimeSinceStartup - timePlay > duration)
            Stop();
    }

    void EVENT_FXGUI_PLAY(EVENT inEvent)
    {
        // Every event type is recorded, not just this instance's, because the dictionary is
        // shared.
        dicRequest[inEvent] = Time.realtimeSinceStartup;
        if (inEvent == typeEvent && gameObject.activeInHierarchy)
            Play();
    }

    void EVENT_FXGUI_STOP(EVENT inEvent)
    {
        // Storing -1 cancels any pending replay in OnEnable.
        dicRequest[inEvent] = -1.0f;
        if (inEvent == typeEvent)
            Stop();
    }

    public void Play()
    {
        isPlaying = true;
        timePlay = Time.realtimeSinceStartup;
        SetChildren(true);
    }

    public void Stop()
    {
        isPlaying = false;
        SetChildren(false);
    }

    void SetChildren(bool inActive)
    {
        // Only direct children are switched on or off.
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(inActive);
    }
}
