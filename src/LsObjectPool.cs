using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 이름으로 꺼내는 오브젝트 풀. arrayPrefab 의 prefab 이름이 키.
/// Take 는 비활성 오브젝트를 주고 (남는 게 없으면 prefab 을 복제), Return 은 비활성으로 돌려놓는다.
/// 스스로 꺼진 오브젝트도 다시 쓴다. 복제본은 현재 씬에 생겨 씬과 함께 사라진다.
/// </summary>
public class LsObjectPool : MonoBehaviour
{
    public static LsObjectPool Static = null;

    public GameObject[] arrayPrefab;

    Dictionary<string, List<LsPooledObject>> dicPool = new Dictionary<string, List<LsPooledObject>>();

    void Awake()
    {
        Static = this;
    }

    void OnDestroy()
    {
        if (Static == this)
            Static = null;
    }

    GameObject FindPrefab(string inName)
    {
        if (arrayPrefab != null)
        {
            foreach (GameObject prefab in arrayPrefab)
            {
                if (prefab && prefab.name == inName)
                    return prefab;
            }
        }
        return null;
    }

    /// <summary>
    /// 없는 이름이면 null. 꺼낸 뒤 아직 켜지지 않은 오브젝트는 다시 내주지 않는다.
    /// </summary>
    public GameObject Take(string inName)
    {
        if (string.IsNullOrEmpty(inName))
            return null;

        List<LsPooledObject> list;
        if (!dicPool.TryGetValue(inName, out list))
        {
            list = new List<LsPooledObject>();
            dicPool.Add(inName, list);
        }

        for (int i = list.Count - 1; i >= 0; i--)
        {
            LsPooledObject pooled = list[i];
            if (!pooled)
            {
                list.RemoveAt(i);
                continue;
            }
            if (pooled.gameObject.activeSelf || (pooled.reserved && !pooled.used))
                continue;

            pooled.Reserve();
            return pooled.gameObject;
        }

        GameObject prefab = FindPrefab(inName);
        if (!prefab)
        {
            Debug.LogWarning("LsObjectPool.Take - no prefab " + inName);
            return null;
        }

        // 비활성 상태로 복제해야 Awake/OnEnable 이 호출자가 켤 때 돈다
        bool prefabActive = prefab.activeSelf;
        if (prefabActive)
            prefab.SetActive(false);
        GameObject go = Instantiate(prefab) as GameObject;
        if (prefabActive)
            prefab.SetActive(true);

        go.name = inName;
        LsPooledObject added = go.AddComponent<LsPooledObject>();
        added.Reserve();
        list.Add(added);
        return go;
    }

    public void Return(GameObject go)
    {
        if (!go)
            return;

        LsPooledObject pooled = go.GetComponent<LsPooledObject>();
        if (pooled)
            pooled.reserved = false;

        if (go.activeSelf)
            go.SetActive(false);
    }

    /// <summary>
    /// inTime 초 뒤에 돌려놓는다. 그 사이 다시 꺼내 쓰인 오브젝트는 건드리지 않는다.
    /// </summary>
    public void ReturnAfter(GameObject go, float inTime)
    {
        LsPooledObject pooled = go ? go.GetComponent<LsPooledObject>() : null;
        if (pooled)
            StartCoroutine(CoroutineReturn(pooled, pooled.generation, inTime));
    }

    IEnumerator CoroutineReturn(LsPooledObject pooled, int generation, float inTime)
    {
        yield return new WaitForSeconds(inTime);
        if (pooled && pooled.generation == generation)
            Return(pooled.gameObject);
    }

    public int CountActive(string inName)
    {
        int count = 0;
        List<LsPooledObject> list;
        if (dicPool.TryGetValue(inName, out list))
        {
            foreach (LsPooledObject pooled in list)
            {
                if (pooled && pooled.gameObject.activeSelf)
                    count++;
            }
        }
        return count;
    }
}

/// <summary>
/// 풀이 붙이는 표식: 꺼내진 뒤 한 번이라도 켜졌는지 기록한다.
/// </summary>
public class LsPooledObject : MonoBehaviour
{
    [HideInInspector] public bool reserved;
    [HideInInspector] public bool used;
    [HideInInspector] public int generation;

    public void Reserve()
    {
        reserved = true;
        used = false;
        generation++;
    }

    void OnEnable()
    {
        used = true;
    }
}
