using UnityEngine;

public static class LsMath
{
    /// <summary>
    /// 정수 난수, max 포함. min 이 max 이상이면 min.
    /// </summary>
    public static int Random_RANGE(int min, int max)
    {
        if (max <= min)
            return min;
        return Random.Range(min, max + 1);
    }
}
