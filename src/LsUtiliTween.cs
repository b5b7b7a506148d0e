/*
 * Builds iTween argument tables by nesting calls, with each AddHash_ result passed into the next.
 * For example, AddHash_time(AddHash_position(null, p), 1f) yields one table holding both
 * "position" and "time". It also stops every tween under an object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// iTween 인자 Hashtable 빌더. 모든 AddHash_* 는 ht 가 null 이면 새로 만들고 같은 이름의 키를 넣어 돌려준다.
/// </summary>
public static class LsUtiliTween
{
    /// <summary>
    /// The indexer overwrites a key that is already there, where Hashtable.Add would throw. Setting
    /// the same argument twice therefore keeps the last value.
    /// </summary>
    static Hashtable Add(Hashtable ht, string key, object value)
    {
        // Accepting null lets a chain start with no table.
        if (ht == null)
            ht = new Hashtable();
        ht[key] = value;
        return ht;
    }

    /// <summary>
    /// The key strings are iTween's argument names, and value types are boxed as object.
    /// </summary>
    public static Hashtable AddHash_position(Hashtable ht, Vector3 value) { return Add(ht, "position", value); }
    public static Hashtable AddHash_islocal(Hashtable ht, bool value) { return Add(ht, "islocal", value); }
    public static Hashtable AddHash_time(Hashtable ht, float value) { return Add(ht, "time", value); }
    public static Hashtable AddHash_looptype(Hashtable ht, iTween.LoopType value) { return Add(ht, "looptype", value); }
    public static Hashtable AddHash_easetype(Hashtable ht, iTween.EaseType value) { return Add(ht, "easetype", value); }
    /// <summary>
    /// The oncomplete group works together: a method name, the object that receives the call, and
    /// its argument.
    /// </summary>
    public static Hashtable AddHash_oncompleteparams(Hashtable ht, object value) { return Add(ht, "oncompleteparams", value); }
    public static Hashtable AddHash_oncompletetarget(Hashtable ht, GameObject value) { return Add(ht, "oncompletetarget", value); }
    public static Hashtable AddHash_oncomplete(Hashtable ht, string value) { return Add(ht, "oncomplete", value); }
    public static Hashtable AddHash_path(Hashtable ht, Vector3[] value) { return Add(ht, "path", value); }
    public static Hashtable AddHash_scale(Hashtable ht, Vector3 value) { return Add(ht, "scale", value); }
    public static Hashtable AddHash_y(Hashtable ht, float value) { return Add(ht, "y", value); }
    public static Hashtable AddHash_alpha(Hashtable ht, float value) { return Add(ht, "alpha", value); }
    public static Hashtable AddHash_amount(Hashtable ht, Vector3 value) { return Add(ht, "amount", value); }

    /// <summary>
    /// go 와 그 아래 모든 오브젝트의 트윈을 멈춘다 (OnEnable/OnDisable 안에서도 안전).
    /// </summary>
    public static void RemoveTweenRecursive(GameObject go)
    {
        // The Unity null check also catches an object that has been destroyed.
        if (!go)
            return;
        // The array includes go's own Transform and, because of true, its inactive descendants.
        foreach (Transform each in go.GetComponentsInChildren<Transform>(true))
            iTween.Stop(each.gameObject);
    }
}
